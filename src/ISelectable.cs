using UnityEngine;

/// <summary>
/// Anything a group selector can pick by its position.
/// </summary>
public interface ISelectable
{
	Vector3 position { get; }
	void OnSelected();
	void OnDeSelected();
}
