using UnityEngine;

/// <summary>
/// An object that knows the pool it is claimed from, so it can release itself.
/// </summary>
public interface IPooledObject<T> where T : Component
{
	ObjectPooler<T> pooler { get; set; }
}
