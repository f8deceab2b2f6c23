/*
 * Plays a pixellate transition on the UI camera. A coroutine eases a ratio from 0 to 1 along half
 * a sine wave, and that ratio drives both the effect's cell count and this object's vertical
 * scale; the camera is restored afterwards. A flag blocks overlapping runs, and Start plays a
 * transition in automatically.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TransitionImgEffect : MonoBehaviour
{
    private Camera
        mUiCam;
	private float
		mTime;
	private bool
		mIsTransitioning = false;

    public float
        mVel = 1;

    //-------------------------------------------------------------
    void Awake()
    {
        mUiCam = tk2dUIManager.Instance.UICamera;
    }

    // Use this for initialization
    void Start()
    {
          StartTransition(true);
    }

    /// <summary>
    /// Ignored while a transition runs; the object is activated before the coroutine starts.
    /// </summary>
    public void StartTransition(bool transIn)
    {
		if(mIsTransitioning)
			return;
        
        gameObject.SetActive(true);
        StartCoroutine( OnTransPixellate( transIn ) );
    }

	IEnumerator OnTransPixellate(bool transIn = true)
	{
		mTime = 0;
		mIsTransitioning = true; 

		if(mUiCam == null)
		{ 
			Debug.LogError("PLEASE SELECT UI CAMERA");
		}

		// Colour clearing is used only while the effect runs; the camera goes back to skybox
		// clearing at the end.
		mUiCam.clearFlags = CameraClearFlags.Color;
		ImgEffectPixellate pixellate = mUiCam.GetComponent<ImgEffectPixellate>();
		pixellate.enabled = true;


        float curRatio = 0;

   		const int min = 5;
   		const int max = 200;

        Transform trans = gameObject.transform;

		while(mTime < 1 )
		{
 			//gradual increase on 3.14 sin wave
			curRatio = (Mathf.Sin(Mathf.PI*mTime - Mathf.PI * 0.5f) + 1) * 0.5f;

			if(!transIn)
				curRatio = 1-curRatio;

			// At mTime 0.5 the ratio is 0.5, which gives 5 + 100 = 105 cells and half height.
			// Passing transIn false flips the ratio.
			pixellate.mCellCount = (int)(min + (curRatio * max));
		 
			trans.localScale = new Vector3(1,curRatio,1);  

			// With a fixed step of 0.02 and mVel 1, the loop lasts about 50 frames whatever the
			// frame rate.
			mTime += Time.fixedDeltaTime * mVel;
			yield return null;
		}

		// Snaps to the end value, since the loop can stop before the ratio reaches exactly 1.
		if(transIn)
			pixellate.mCellCount = min + max;
		else
			pixellate.mCellCount = min;

		mUiCam.clearFlags = CameraClearFlags.Skybox;
		pixellate.enabled = false;

		mIsTransitioning = false;
	}

    //flip ratio of toal height move down
    public float RatioInv(float max, float min, float curRatio)
    {
        // Example: max 10, min 2 and ratio 0.25 give 2 + 0.75 × 8 = 8.
        float totalRange = max - min;

        return min + (1 - curRatio) * totalRange;
    }
}
