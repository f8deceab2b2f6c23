using UnityEngine;

/// <summary>
/// An item with a size, for laying items out one after another.
/// </summary>
public interface IHasSize
{
	Vector2 size { get; }
}
