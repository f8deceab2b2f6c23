using System;
using UnityEngine;

/// <summary>
/// A HUDBtnDeploy with a dismiss button, which gives back one not yet placed. Both are off while
/// none is left to place. Unity attaches a closed subclass, as HUDBtnDeployRemoveStructure.
/// </summary>
public class HUDBtnDeployRemove<T> : HUDBtnDeploy<T>
{
	[SerializeField] tk2dUIItem mBtnDismiss;

	public event Action<HUDBtnDeploy<T>> mOnBtnDismiss;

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
