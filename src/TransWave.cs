/*
 * Drives a wave image effect added to the scene manager's object, with frequency 7 and speed 8.
 * Transition-in shrinks the horizontal amplitude from 0.2 to 0 as the overlay fades out.
 * Transition-out grows it from 0 to 0.2 as the overlay fades in. Both advance the wave time by the
 * capped frame delta.
 */
using UnityEngine;

public class TransWave : ITransition 
{
	private ImgEffectWave	mEffectWave;
	private float			mAmpMax = 0.2f;
 
	public TransWave() 
	{
		mEffectWave = SceneMgr.Instance.gameObject.AddComponent<ImgEffectWave>();
		mEffectWave.mAmpX = mAmpMax;
		mEffectWave.mFreqX = 7f;
		mEffectWave.mSpd = 8f;
	}

	public void OnTransitionInStart()
	{
		mEffectWave.enabled = true;
	}
	
	public void OnTransitionInUpdate(float curRatio)
	{
		// for fade --------
		float fadeRatio = Util.CalcRelativeRatio(0,0.6f, curRatio); // do fade at the first half of the transition
		fadeRatio = 1 - fadeRatio;
			
		Color overlayColor = SceneMgr.Instance.overlayColor;
		overlayColor.a = fadeRatio;
		mEffectWave.mColor = overlayColor;

		// for warping --------
		curRatio = 1-curRatio;
		
		mEffectWave.mAmpX = curRatio*mAmpMax;
		// Time scales with mSpd: 0.016 s of capped delta advances the wave time by 0.128.
		mEffectWave.mCurTime += SceneMgr.deltaTimeCapped * mEffectWave.mSpd;
	}

	public void OnTransitionInDone()
	{
		mEffectWave.enabled = false;
	}

	public void OnTransitionOutStart()
	{
		mEffectWave.enabled = true;
		
		// Zeroed so the out-transition starts with no wave, whatever value was left before.
		mEffectWave.mAmpX = 0;
	}
	
	public void OnTransitionOutUpdate(float curRatio)
	{
		// for fade --------
		float fadeRatio = Util.CalcRelativeRatio(0.2f,1, curRatio);
			
		Color overlayColor = SceneMgr.Instance.overlayColor;
		overlayColor.a = fadeRatio;
		mEffectWave.mColor = overlayColor;

		// for warping --------
		mEffectWave.mAmpX = curRatio*mAmpMax;
		mEffectWave.mCurTime += SceneMgr.deltaTimeCapped * mEffectWave.mSpd;
	}

	public void OnTransitionOutDone()
	{
	}

	public void UnInit()
	{
		MonoBehaviour.Destroy(mEffectWave);
		mEffectWave = null;
	}
}
