/*
 * Maps elapsed time to an eased 0-to-1 ratio. Update advances an x value by vel times deltaTime,
 * where vel is 1/duration. The static EvaluateRatio turns that x into a ratio on the chosen curve.
 * Looping is allowed only for the two sine curves; every other tween stops at x = 1.
 */
using UnityEngine;

public class Tween {
	public enum TYPE {
		LINEAR,
		LINEAR_SIN,
		PING_PONG,
		LOG_ACCEL,
		LOG_DEACCEL,
		EXP_ACCEL,
		EXP_DEACCEL,
		SIN_LOG_DECAY,
		QUADRATIC,
		CUBIC
	}
	TYPE mType = TYPE.LINEAR_SIN;

	float mVel;
	float mCurGraphX = 0.0f;
	float mCurRatio = 0.0f;

	bool mIsLoop = false;
	bool mIsReverse = false;

	/// <summary>
	/// isLoop is set after mType because its setter checks the type; isDone = true starts at the
	/// curve's end.
	/// </summary>
	public Tween(float durationInSecs, bool loop = false, TYPE type = TYPE.LINEAR_SIN, bool isDone = false) {
		mVel = 1.0f / durationInSecs;
		mType = type;
		isLoop = loop;
		if (isDone) {
			curGraphX = 1f;
		}
	}

	//** Properties
	public bool reverse {
		get { return mIsReverse; }
		set { mIsReverse = value; }
	}

	public float duration {
		get { return 1.0f/mVel; }
		set { mVel = 1.0f/value; }
	}

	public float vel {
		get { return mVel; }
	}

	public float curGraphX {
		get { return mCurGraphX; }
		set {
			mCurGraphX = value;
			EvaluateRatio();
		}
	}

	/// <summary>
	/// Looping tweens pass 1 and so report done from then on.
	/// </summary>
	public bool isDone {
		get { return (mCurGraphX >= 1.0f); }
	}

	/// <summary>
	/// Reverse mirrors only the reported ratio; the x position still moves forward.
	/// </summary>
	public float curRatio {
		get {
			float v = mCurRatio;
			if (mIsReverse)
				v = 1-v;
			return v;
		}
	}

	public bool isLoop {
		get { return mIsLoop; }
		// Looping is accepted only for LINEAR_SIN and PING_PONG, because their sine waves repeat
		// past x = 1.
		set {
			switch (mType) {
			case TYPE.LINEAR_SIN:
			case TYPE.PING_PONG:
				mIsLoop = value;
				break;
			default:
				mIsLoop = false;
				break;
			}
		}
	}

	public TYPE type {
		get { return mType; }
		set { mType = value; }
	}

	public void Reset () {
		mCurGraphX = 0.0f;
		mCurRatio = 0.0f;
	}

	public void Update (float deltaTime) {
		// A finished non-looping tween does nothing more.
		if ((mIsLoop==false) && (mCurGraphX>=1.0f))
			return;

		mCurGraphX += mVel*deltaTime;
		EvaluateRatio();
	}

	public static float EvaluateRatio (TYPE type, float graphX) {
		// LINEAR_SIN and PING_PONG are left unclamped so that looping continues the wave; every other
		// curve is held to 0..1.
		if (type != TYPE.LINEAR_SIN && type != TYPE.PING_PONG) {
			if (graphX > 1.0f) {
				graphX = 1.0f;
			} else if (graphX < 0) {
				graphX = 0;
			}
		}

		float curRatio = 0.0f;
		switch (type) {
			case TYPE.LINEAR: {
				curRatio = graphX;
			} break;
			case TYPE.LINEAR_SIN: {
				// Eases in and out: x = 0.5 gives sin(0) = 0, then (0+1)*0.5 = 0.5.
				curRatio = ( Mathf.Sin(Mathf.PI*graphX-Mathf.PI*0.5f) + 1 )*0.5f;
			} break;
			case TYPE.LOG_DEACCEL: {
				// These log and exp curves only approximate the 0 and 1 ends, so the ends are
				// returned exactly.
				if (graphX >= 1.0f) return 1.0f;
				if (graphX <= 0.0f) return 0.0f;
				curRatio = (Mathf.Log(graphX+0.01f)+5.0f)/5.0f;
			} break;
			case TYPE.LOG_ACCEL: {
				if (graphX >= 1.0f) return 1.0f;
				if (graphX <= 0.0f) return 0.0f;
				curRatio = -Mathf.Log(-graphX + 1.019f)/4.0f + 0.005f;
			} break;
			case TYPE.EXP_DEACCEL: {
				if (graphX >= 1.0f) return 1.0f;
				if (graphX <= 0.0f) return 0.0f;
				curRatio = -Mathf.Exp(-graphX*5.0f) + 1.008f;
			} break;
			case TYPE.EXP_ACCEL: {
				if (graphX >= 1.0f) return 1.0f;
				if (graphX <= 0.0f) return 0.0f;
				curRatio = Mathf.Clamp(Mathf.Exp((graphX-1.0f)*5.0f), 0.0f, 1.0f);
			} break;
			case TYPE.PING_PONG: {
				// Runs twice as fast as LINEAR_SIN: x = 0.5 gives sin(π/2) = 1, the peak, and x =
				// 1 gives back 0.
				curRatio = ( Mathf.Sin(Mathf.PI*graphX*2-Mathf.PI*0.5f) + 1 )*0.5f;
			} break;
			case TYPE.SIN_LOG_DECAY: {
				curRatio = Mathf.Sin(4.0f*Mathf.PI*graphX) * Mathf.Log(-2*graphX+3);
			} break;
			case TYPE.CUBIC: {
				curRatio = graphX*graphX*graphX;
			} break;
			case TYPE.QUADRATIC: {
				curRatio = graphX*graphX;
			} break;
		}
		return curRatio;
	}

	void EvaluateRatio () {
		// Holds a non-looping tween at exactly x = 1 so the ratio lands on the curve's end.
		if ((mIsLoop==false) && (mCurGraphX >= 1.0f)) {
			mCurGraphX = 1.0f;
		}
		mCurRatio = EvaluateRatio(mType, mCurGraphX);
	}
}
