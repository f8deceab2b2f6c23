/*
 * Translates touch-filter states into RTSInputContext values. The constructor subscribes to
 * swipes, sets the filter velocities to 1 and builds the state table. Evaluate, called once per
 * update, advances the filter and looks the state up, reporting INVALID for states the table
 * lacks. It also turns the tk2d UI manager off during the two-finger begin state. The swipe delta
 * persists until the next swipe or Reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputContextMobile : InputContext<RTSInputContext>
{
	InputFilterTouch mInputTouch;

	Dictionary<InputFilterTouch.TOUCH_STATE, RTSInputContext> mInputMap =
		new Dictionary<InputFilterTouch.TOUCH_STATE, RTSInputContext>();

	public InputContextMobile()
	{
		mInputTouch = new InputFilterTouch();
		// The delta the filter reports is stored and exposed through swipeVel.
		mInputTouch.mOnSwipe += OnSwipe;
		mInputTouch.velPinch = 1f;
		mInputTouch.velRotate = 1f;
		mInputTouch.velDrag = 1f;
		//unit selection
		mInputMap.Add(InputFilterTouch.TOUCH_STATE.IDLE,RTSInputContext.IDLE);
		mInputMap.Add(InputFilterTouch.TOUCH_STATE.HOLD_BEGIN,RTSInputContext.HOLD_BEGIN);
		mInputMap.Add(InputFilterTouch.TOUCH_STATE.DRAG_BEGIN,RTSInputContext.DRAG_BEGIN);
		mInputMap.Add(InputFilterTouch.TOUCH_STATE.DRAG,RTSInputContext.DRAG);
		mInputMap.Add(InputFilterTouch.TOUCH_STATE.DROP,RTSInputContext.DROP);
		//cam pan
		mInputMap.Add(InputFilterTouch.TOUCH_STATE.DOUBLE_DRAG,RTSInputContext.CAM_PAN);
		//cam zoom
		mInputMap.Add(InputFilterTouch.TOUCH_STATE.ROTATE,RTSInputContext.ROTATE);
		// Both two-finger gestures map to camera contexts: rotate to ROTATE and pinch to CAM_ZOOM.
		mInputMap.Add(InputFilterTouch.TOUCH_STATE.PINCH,RTSInputContext.CAM_ZOOM);
		//select
		mInputMap.Add(InputFilterTouch.TOUCH_STATE.HOLD_RELEASE,RTSInputContext.SELECT);
		// Releasing a hold and tapping both resolve to SELECT.
		mInputMap.Add(InputFilterTouch.TOUCH_STATE.TAP,RTSInputContext.SELECT);
		//h swipe
		mInputMap.Add(InputFilterTouch.TOUCH_STATE.TOUCH2SWIPE,RTSInputContext.SWIPE_RELEASE);

	}
	//http://unity3d.com/learn/tutorials/projects/mobile-rts/selecting-and-moving-units?playlist=17141
	//http://answers.unity3d.com/questions/7453/how-do-i-drag-an-object-with-the-mouse-with-ortho.html
	public override Vector2 scrnPosCur
	{
		get
		{
			return mInputTouch.tp0Pos;
		}
	}

	public override Vector2 deltaMove
	{
		get
		{
			return mInputTouch.deltaMove;
		}
	}

	public override float deltaRange
	{
		get
		{
			return mInputTouch.deltaRange;
		}
	}



	Vector2 mSwipeDelta = Vector2.zero;
	public override Vector2 swipeVel
	{
		get
		{	return mSwipeDelta;		}
		set
		{	mSwipeDelta = value;		}
	}

	public override void Evaluate()
	{
		mInputTouch.Update();
		// Cleared first so an unmapped state reads as INVALID; for example TOUCH2BEGIN has no
		// entry and yields INVALID.
		mContextCur = RTSInputContext.INVALID;
		if(mInputMap.ContainsKey(mInputTouch.curState))
			mContextCur = mInputMap[mInputTouch.curState];

		//OB2 specific, prevent slider responding when 2 finger TAPPING
		InputFilterTouch.TOUCH_STATE s = mInputTouch.curState;
		// The manager is re-enabled on every other state, so it stays off only while the state
		// remains TOUCH2BEGIN.
		if(s == InputFilterTouch.TOUCH_STATE.TOUCH2BEGIN)
			tk2dUIManager.Instance.enabled = false;
		else
			tk2dUIManager.Instance.enabled = true;

	}

	public override void Reset()
	{
		mContextCur = RTSInputContext.INVALID;
		// Unlike the PC context, Reset also clears the stored swipe.
		mSwipeDelta =Vector2.zero;
	}

	public override void OnGUIDebug()
	{
		base.OnGUIDebug();
		//only the higher level state result is printed
	}

	void OnSwipe(Vector2 swipeDelta)
	{
		mSwipeDelta = swipeDelta;
	}
}
