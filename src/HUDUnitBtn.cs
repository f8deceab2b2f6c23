using System;
using UnityEngine;

/// <summary>
/// A unit button of the HUD units panel: pressing it picks its unit to drag into the world, and
/// it shows how many are left to place. A disabled button takes no press and is greyed.
/// </summary>
[RequireComponent(typeof(tk2dUIItem))]
[RequireComponent(typeof(BoxCollider))]
public class HUDUnitBtn : MonoBehaviour
{
	[SerializeField] UNITS mUnitType;
	[SerializeField] tk2dSprite mSprite;
	[SerializeField] tk2dTextMesh mLblCount;

	public event Action<HUDUnitBtn> mOnDown;

	public UNITS unitType { get { return mUnitType; } }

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
