// Stand-in for 2D Toolkit tk2dUIScrollableArea: a scrolled view over content longer than its visible
// area; Value is the scroll position from 0 (start) to 1 (end).
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
	[SerializeField] float mContentLength;
	[SerializeField] float mVisibleAreaLength;
	[SerializeField] float mValue;

	public float ContentLength
	{
		get { return mContentLength; }
		set { mContentLength = value; }
	}

	public float VisibleAreaLength
	{
		get { return mVisibleAreaLength; }
		set { mVisibleAreaLength = value; }
	}

	/// <summary>Clamped to 0..1; NaN (as from 0/0) gives 0.</summary>
	public float Value
	{
		get { return mValue; }
		set { mValue = float.IsNaN(value) ? 0f : Mathf.Clamp01(value); }
	}
}
