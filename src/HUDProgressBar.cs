using UnityEngine;

/// <summary>
/// A HUD bar of a value out of cap, with a "value/cap" label. The bar fills to value/cap, full at
/// the cap; an animated change runs over mAnimTime seconds.
/// </summary>
public class HUDProgressBar : MonoBehaviour
{
	[SerializeField] tk2dUIProgressBar mBar;
	[SerializeField] tk2dTextMesh mLbl;
	[SerializeField] float mAnimTime = 1f;

	int mCap = 1;
	float mValueCur;
	int mValueTarget;
	float mAnimVel;

	public int cap
	{
		get { return mCap; }
		set
		{
			mCap = value;
			Show(mValueCur);
		}
	}

	/// <summary>
	/// From the value shown now.
	/// </summary>
	public void ValueSet(int value, bool animate)
	{
		ValueSet((int)mValueCur, value, animate);
	}

	public void ValueSet(int valueFrom, int valueTo, bool animate)
	{
		mValueTarget = valueTo;
		mAnimVel = Mathf.Abs(valueTo - valueFrom) / mAnimTime;
		Show(animate ? valueFrom : valueTo);
	}

	void Update()
	{
		if (mValueCur != mValueTarget)
			Show(Mathf.MoveTowards(mValueCur, mValueTarget, mAnimVel * Time.deltaTime));
	}

	void Show(float value)
	{
		mValueCur = value;
		mBar.Value = value / mCap;
		mLbl.text = ((int)value).StrNumberFormat() + "/" + mCap.StrNumberFormat();
	}
}
