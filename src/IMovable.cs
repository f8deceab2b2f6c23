using UnityEngine;

/// <summary>
/// Anything that moves and tells when it has moved, so followers can lead or re-path to it.
/// </summary>
public interface IMovable
{
	event System.Action<IMovable> OnMoved;
	Vector3 position { get; }
	Vector3 velocity { get; }
	float speedCur { get; }
	float speedMax { get; }
	Transform transform { get; }
}
