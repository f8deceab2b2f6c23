using UnityEngine;

/// <summary>
/// Added to each defending unit: guards the post where it last stood idle, by its stance.
/// NORMAL ("guard") engages attackers that come within its guard range of the post and goes back
/// once the target is gone or has left that range; AGGRESIVE engages attackers within its guard
/// range of itself and pursues them until one side is destroyed; HOLD stays put and fires only at
/// what is within its weapon range. The guard range is shown while the unit is selected.
/// </summary>
public class UnitBehaviourDefend : MonoBehaviour
{
	/// <summary>
	/// Saved layouts and the stance panel's toggles use this order.
	/// </summary>
	public enum STANCE
	{
		NORMAL,
		AGGRESIVE,
		HOLD,
	}

	private const float SEARCH_RATE = 0.5f;

	[SerializeField]
	private float mGuardRangeFactor = 2f;

	private STANCE mStance = STANCE.NORMAL;
	private UnitBase mUnit;
	private TargetRangeChk mRangeChk;
	private AbstractRTSObject mTarget;
	private Vector3 mPost;
	private bool mIsReturning;
	private float mSearchTime;

	private Material mLineMat;
	private LayerMask mSurfaceLayer;
	private LineRangeDisplay mRangeDisplay;

	public STANCE stance
	{
		get { return mStance; }
		set
		{
			mStance = value;
			mUnit.ProcessMsg(RTS_ENTITY_MSG.STANCE_SET_HOLD, mStance == STANCE.HOLD);
			if(mStance == STANCE.HOLD && mTarget != null)
			{
				Disengage();
			}
		}
	}

	public Material lineMat
	{
		set { mLineMat = value; }
	}

	public LayerMask surfaceLayer
	{
		set { mSurfaceLayer = value; }
	}

	private float guardRange
	{
		get { return mRangeChk.range * mGuardRangeFactor; }
	}

	void Awake()
	{
		mUnit = GetComponent<UnitBase>();
		mRangeChk = GetComponent<TargetRangeChk>();
		mPost = mUnit.position;
	}

	void Update()
	{
		if(mUnit.isHpDepleted)
		{
			return;
		}

		if(mTarget == null)
		{
			if(mUnit.stateMoveCur == UnitBase.STATE_MOVE.IDLE && !mIsReturning)
			{
				mPost = mUnit.position;
			}
			mIsReturning &= mUnit.stateMoveCur != UnitBase.STATE_MOVE.IDLE;

			if(mStance != STANCE.HOLD)
			{
				TargetSearch();
			}
		}
		else if(mTarget.isHpDepleted || (mStance == STANCE.NORMAL && !Util.WithinRadius(mTarget.position, mPost, guardRange)))
		{
			Disengage();
		}
	}

	void LateUpdate()
	{
		if(!mUnit.isSelected)
		{
			if(mRangeDisplay != null) mRangeDisplay.enabled = false;
			return;
		}

		if(mRangeDisplay == null)
		{
			mRangeDisplay = gameObject.AddComponent<LineRangeDisplay>();
		}
		float range = mStance == STANCE.HOLD ? mRangeChk.range : guardRange;
		mRangeDisplay.Init(range, mLineMat, Color.white, mSurfaceLayer);
		mRangeDisplay.enabled = true;
		mRangeDisplay.Draw(mStance == STANCE.NORMAL ? mPost : mUnit.position, range);
	}

	private void TargetSearch()
	{
		mSearchTime += Time.deltaTime;
		if(mSearchTime < SEARCH_RATE)
		{
			return;
		}
		mSearchTime = 0f;

		Vector3 center = mStance == STANCE.NORMAL ? mPost : mUnit.position;
		Transform found = mRangeChk.TargetFind(guardRange, center);
		AbstractRTSObject target = found != null ? found.GetComponent<AbstractRTSObject>() : null;
		if(target != null && !target.isHpDepleted)
		{
			mTarget = target;
			mIsReturning = false;
			mUnit.TargetSeek(target);
		}
	}

	private void Disengage()
	{
		mTarget = null;
		mUnit.TargetSeek(null);
		mUnit.MoveTo(mPost);
		mIsReturning = true;
	}
}
