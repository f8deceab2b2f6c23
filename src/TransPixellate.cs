/*
 * Drives a pixellate image effect that is added to the scene manager's object. Transition-in
 * raises the cell count from 0 to 50 along a cubic curve while the overlay fades out.
 * Transition-out lowers it from 41 to 1 while the overlay fades in linearly.
 */
using UnityEngine;

public class TransPixellate : ITransition 
{
	private ImgEffectPixellate	mPixellate;
	private int					mMaxCellCount = 1;
 
	public TransPixellate() 
	{
		mPixellate = SceneMgr.Instance.gameObject.AddComponent<ImgEffectPixellate>();
	}

	public void OnTransitionInStart()
	{
		mMaxCellCount = 50;
		mPixellate.mCellCount = mMaxCellCount;
		mPixellate.enabled = true;
	}
	
	public void OnTransitionInUpdate(float curRatio)
	{
		// for fade --------
		float fadeRatio = Mathf.Clamp01( (1-curRatio) * 1.25f);
		
		Color overlayColor = SceneMgr.Instance.overlayColor;
		overlayColor.a = fadeRatio;
		mPixellate.mColor = overlayColor;

		// for warping --------
		float curvedVal = Tween.EvaluateRatio(Tween.TYPE.CUBIC, curRatio);
		
		mPixellate.mCellCount = (int)(curvedVal * mMaxCellCount);
	}

	public void OnTransitionInDone()
	{
		mPixellate.enabled = false;
	}

	public void OnTransitionOutStart()
	{
		mMaxCellCount = 40;
		mPixellate.enabled = true;
		
		mPixellate.mCellCount = mMaxCellCount;
	}
	
	public void OnTransitionOutUpdate(float curRatio)
	{
		// for fade --------
		float fadeRatio = curRatio;
			
		Color overlayColor = SceneMgr.Instance.overlayColor;
		overlayColor.a = fadeRatio;
		mPixellate.mColor = overlayColor;

		// for warping --------
		mPixellate.mCellCount = 1 + (int)((1-curRatio) * mMaxCellCount);
	}

	public void OnTransitionOutDone()
	{
	}

	public void UnInit()
	{
		// The component was added in the constructor, so it is removed here, and this instance
		// can't be used afterwards.
		MonoBehaviour.Destroy(mPixellate);
		mPixellate = null;
	}
}
