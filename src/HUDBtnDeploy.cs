using System;
using UnityEngine;

/// <summary>
/// The HUD units panel's button for a deployable of type T (a structure): pressing it picks the
/// type to drag into the world, and it shows how many are left to place. A disabled button takes
/// no press and is greyed. Unity attaches a closed subclass, as HUDBtnDeployStructure.
/// </summary>
[RequireComponent(typeof(tk2dUIItem))]
[RequireComponent(typeof(BoxCollider))]
public class HUDBtnDeploy<T> : MonoBehaviour
{
	[SerializeField] T mType;
	[SerializeField] tk2dSprite mSprite;
	[SerializeField] tk2dTextMesh mLblCount;

	public event Action<HUDBtnDeploy<T>> mOnDown;

	public T type { get { return mType; } }

	public int lblCount { set { mLblCount.text = "x" + value; } }

	void Awake()
	{
		GetComponent<tk2dUIItem>().OnDown += OnDown;
		OnAwake();
	}

	public virtual void Enabled(bool enable)
	{
		// the panel may set it before this button wakes
		GetComponent<tk2dUIItem>().enabled = enable;
		mSprite.color = enable ? Color.white : Color.grey;
	}

	protected virtual void OnAwake() { }

	void OnDown()
	{
		if (mOnDown != null) mOnDown(this);
	}
}
