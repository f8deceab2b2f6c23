using UnityEngine;

/// <summary>
/// Base of placeable scene entities such as buildings.
/// </summary>
public class EntityBase : MonoBehaviour
{
	protected Transform mTransform;

	protected virtual void Awake()
	{
		mTransform = transform;
	}
}
