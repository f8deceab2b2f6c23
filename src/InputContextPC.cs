/*
 * Translates mouse and keyboard input into RTSInputContext values. Evaluate updates the
 * InputFilter and maps its state through the table, defaulting to INVALID. The scroll wheel then
 * overrides the context only when it is IDLE or INVALID, and the "Rotate" axis is checked last, so
 * it overrides anything. deltaRange carries the zoom or rotate amount for that frame only.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputContextPC : InputContext<RTSInputContext>
{
	//these are specific to this implementation
	float mDeltaRangeCur;

	InputFilter mInputFilter;
	Dictionary<InputFilter.INPUT_STATE, RTSInputContext> mInputMap =
		new Dictionary<InputFilter.INPUT_STATE, RTSInputContext>();


	public InputContextPC()
	{
		mInputFilter = new InputFilter();
		mInputFilter.dragVel = 1f;

		mInputMap.Add(InputFilter.INPUT_STATE.IDLE,RTSInputContext.IDLE);
		//unit selection
		mInputMap.Add(InputFilter.INPUT_STATE.HOLD_BEGIN,RTSInputContext.HOLD_BEGIN);
		mInputMap.Add(InputFilter.INPUT_STATE.DRAG_BEGIN,RTSInputContext.DRAG_BEGIN);
		mInputMap.Add(InputFilter.INPUT_STATE.DRAG,RTSInputContext.DRAG);
		mInputMap.Add(InputFilter.INPUT_STATE.DROP,RTSInputContext.DROP);

		//cam pan
		mInputMap.Add(InputFilter.INPUT_STATE.DRAG2,RTSInputContext.CAM_PAN);

		mInputMap.Add(InputFilter.INPUT_STATE.RELEASE,RTSInputContext.SELECT);

	}
	//http://unity3d.com/learn/tutorials/projects/mobile-rts/selecting-and-moving-units?playlist=17141
	//http://answers.unity3d.com/questions/7453/how-do-i-drag-an-object-with-the-mouse-with-ortho.html
	public override Vector2 scrnPosCur
	{
		get
		{
			return mInputFilter.scrnPosCur;
		}
	}

	public override Vector2 deltaMove
	{
		get
		{
			return mInputFilter.scrnMoveDelta;
		}
	}

	public override float deltaRange
	{
		get
		{
			return mDeltaRangeCur;
		}
	}


	public override void Evaluate()
	{
		mInputFilter.Update();
		mContextCur = RTSInputContext.INVALID;
		// Zeroed each call, so the range is non-zero only on frames when the wheel or rotate axis
		// moved.
		mDeltaRangeCur = 0;

		//the input filter output
		if(mInputMap.ContainsKey(mInputFilter.curState))
			mContextCur = mInputMap[mInputFilter.curState];


		if(mContextCur== RTSInputContext.IDLE || mContextCur == RTSInputContext.INVALID){
			//the cam zoom input can overwrite
			float val = Input.GetAxis("Mouse ScrollWheel");
			if(val!=0)
			{
				// Wheel input is scaled by 0.25; a wheel value of 0.1 gives a deltaRange of 0.025
				// with context CAM_ZOOM.
				mDeltaRangeCur = val*0.25f;
				mContextCur = RTSInputContext.CAM_ZOOM;
			}

		}

		//rotate cam
		float rot = Input.GetAxis("Rotate");
		// Rotation applies even during a drag and replaces any zoom delta; an axis value of 1
		// gives 0.01.
		if(rot!=0)
		{
			mDeltaRangeCur = rot*0.01f;
			mContextCur = RTSInputContext.ROTATE;
		}

	}

	public override void Reset()
	{
		// The range is not cleared here; the next Evaluate zeroes it.
		mContextCur = RTSInputContext.INVALID;
	}

	public override void OnGUIDebug()
	{
		base.OnGUIDebug();

		// Placed 25 pixels down, below the base context label.
		GUI.Label(new Rect(0,25, 400,50), "INPUT FILTER:" + mInputFilter.curState);
	}

}
