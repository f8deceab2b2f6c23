using System;
using UnityEngine;

/// <summary>
/// A HUD unit button with a dismiss button, which gives back a unit not yet placed. Both are off
/// while none is left to place.
/// </summary>
public class HUDUnitBtnRemove : HUDUnitBtn
{
	[SerializeField] tk2dUIItem mBtnDismiss;

	public event Action<HUDUnitBtn> mOnBtnDismiss;

	protected override void OnAwake()
	{
		mBtnDismiss.OnClick += OnDismiss;
	}

	public override void Enabled(bool enable)
	{
		base.Enabled(enable);
		mBtnDismiss.enabled = enable;
	}

	void OnDismiss()
	{
		if (mOnBtnDismiss != null) mOnBtnDismiss(this);
	}
}
