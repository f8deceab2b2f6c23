using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Base of every unit: its table stats, its group, its target and the move state machine. Each of
/// the move states (IDLE, DEST_MOVE, TARGET_SEEK, TARGET_SEEK_HOLD, DEATH) has an Enter, Update and
/// Exit step; the Enter/Exit steps and the death update belong to the subclasses, the other updates
/// are the steering of the subclasses and may call down to this empty one.
/// </summary>
[RequireComponent(typeof(AgentSteer))]
[RequireComponent(typeof(TargetRangeChk))]
[RequireComponent(typeof(NotifyMove))]
public abstract class UnitBase : AbstractRTSObject, IHasAgentSteer, IMovable
{
	public enum STATE_MOVE
	{
		IDLE,
		DEST_MOVE,
		TARGET_SEEK,
		TARGET_SEEK_HOLD,
		DEATH,
		MAX,
	}

	[SerializeField]
	private UNITS mUnitType = UNITS.NONE;
	[SerializeField]
	protected float mSteerForceMax = 100f;

	protected AgentSteer mAgentSteer;
	protected TargetRangeChk mTargetRangeChk;
	protected SteerPath mSteerPathCur;

	protected List<UnitBase> mUnitAll;
	protected List<UnitBase> mUnitGroup;
	protected List<UnitBase> mUnitOthers;

	private NotifyMove mNotifyMove;
	private StateMachineDelegate<STATE_MOVE> mStateMove;
	private AbstractRTSObject mTarget;
	private bool mIsSelected;

	public event Action<IMovable> OnMoved
	{
		add { mNotifyMove.OnMoved += value; }
		remove { mNotifyMove.OnMoved -= value; }
	}

	#region PROPERTIES
	public AgentSteer agentSteer { get { return mAgentSteer; } }
	public Vector3 velocity { get { return mAgentSteer.velocity; } }
	public float speedCur { get { return mAgentSteer.speedCur; } }
	public float speedMax { get { return mAgentSteer.speedMax; } }
	public virtual Vector3 groundPos { get { return position; } }
	public UNITS unitType { get { return mUnitType; } }
	public STATE_MOVE stateMoveCur { get { return mStateMove.curState; } }
	public bool isSelected { get { return mIsSelected; } }

	public LayerMask layerTarget
	{
		get { return mTargetRangeChk.layerTarget; }
		set { mTargetRangeChk.layerTarget = value; }
	}

	public List<UnitBase> unitsAll
	{
		get { return mUnitAll; }
		set { mUnitAll = value; }
	}
	#endregion

	#region UNITY MONO
	protected override void Awake()
	{
		base.Awake();

		mAgentSteer = GetComponent<AgentSteer>();
		mTargetRangeChk = GetComponentInChildren<TargetRangeChk>();
		mTargetRangeChk.mOnTargetEval += OnTargetRangeChkEval;
		mNotifyMove = GetComponent<NotifyMove>();

		mStateMove = new StateMachineDelegate<STATE_MOVE>((int)STATE_MOVE.MAX);
		mStateMove.StatePush(STATE_MOVE.IDLE, OnIdleEnter, OnIdleUpdate, OnIdleExit);
		mStateMove.StatePush(STATE_MOVE.DEST_MOVE, OnDestMoveEnter, OnDestMoveUpdate, OnDestMoveExit);
		mStateMove.StatePush(STATE_MOVE.TARGET_SEEK, OnTargetSeekEnter, OnTargetSeekUpdate, OnTargetSeekExit);
		mStateMove.StatePush(STATE_MOVE.TARGET_SEEK_HOLD, OnTargetSeekHoldEnter, OnTargetSeekHoldUpdate, OnTargetSeekHoldExit);
		mStateMove.StatePush(STATE_MOVE.DEATH, OnDeathEnter, OnDeathUpdate, OnDeathExit);
		mStateMove.nextState = STATE_MOVE.IDLE;
	}

	/// <summary>
	/// A seeking unit holds once its target is in range and seeks again when it leaves; a target
	/// that is gone or depleted sends it back to idle.
	/// </summary>
	protected virtual void Update()
	{
		STATE_MOVE cur = mStateMove.curState;
		if(mStateMove.nextState == cur && (cur == STATE_MOVE.TARGET_SEEK || cur == STATE_MOVE.TARGET_SEEK_HOLD))
		{
			if(mTarget == null || mTarget.isHpDepleted)
			{
				TargetSeek(null);
				mStateMove.nextState = STATE_MOVE.IDLE;
			}
			else
			{
				mStateMove.nextState = mTargetRangeChk.targetCurInRange != null ? STATE_MOVE.TARGET_SEEK_HOLD : STATE_MOVE.TARGET_SEEK;
			}
		}

		mStateMove.Update();
	}

	protected virtual void OnDestroy()
	{
	}
	#endregion

	#region PUBLIC
	/// <summary>
	/// Sets hit points, speed and range from the unit table at a level (1 = first entry), then the
	/// subclass sets its weapons.
	/// </summary>
	public void UnitAttrInit(CfgUnitInfo info, int attrLvl)
	{
		UnitAttr attr = info.AttrLvlGet(attrLvl);
		mHitPts = attr.mHP;
		mHitPtsMax = attr.mHP;
		mAgentSteer.speedMax = info.mSpd;
		mTargetRangeChk.range = info.mRange;

		OnUnitAttrInit(info, attrLvl);
	}

	public DMG_RATING DamageRatingGet(UNIT_CATEGORY cat)
	{
		return GlobalDataGame.Instance.UnitInfoGet(mUnitType).DamageRatingGet(cat);
	}

	/// <summary>
	/// Seeks the target until it is in range, then holds and fires; null lets the current target go.
	/// </summary>
	public void TargetSeek(AbstractRTSObject target)
	{
		mTarget = target;
		mTargetRangeChk.targetLock = target != null ? target.transform : null;
		OnTargetSeek(target);

		if(target != null)
		{
			mStateMove.nextState = STATE_MOVE.TARGET_SEEK;
		}
	}

	/// <summary>
	/// Moves to a point along a path that the subclass finds.
	/// </summary>
	public void MoveTo(Vector3 targetDest)
	{
		TargetSeek(null);
		OnMoveTo(targetDest);
		mStateMove.nextState = STATE_MOVE.DEST_MOVE;
	}

	/// <summary>
	/// Moves along the given points, first to last.
	/// </summary>
	public void PathFollow(Vector3[] pts)
	{
		mSteerPathCur = new SteerPath(pts);
		mAgentSteer.PathSet(mSteerPathCur, false, false);
		mStateMove.nextState = STATE_MOVE.DEST_MOVE;
	}

	/// <summary>
	/// Drops the path and stands where it is.
	/// </summary>
	public void Stop()
	{
		mSteerPathCur = null;
		mAgentSteer.PathSet(null, false, false);
		mAgentSteer.stop = true;

		if(mStateMove.nextState != STATE_MOVE.DEATH)
		{
			mStateMove.nextState = STATE_MOVE.IDLE;
		}
	}

	public void GroupAssign(List<UnitBase> group, List<UnitBase> others)
	{
		mUnitGroup = group;
		mUnitOthers = others;
	}

	/// <summary>
	/// A unit that is new to the scene is one of the others of a unit that has a group.
	/// </summary>
	public void UnitGroupAddUpdate(UnitBase unit)
	{
		if(unit == this || mUnitOthers == null || mUnitOthers.Contains(unit) || mUnitGroup.Contains(unit))
		{
			return;
		}
		mUnitOthers.Add(unit);
	}

	public void UnitGroupRemoveUpdate(UnitBase unit)
	{
		if(mUnitGroup != null) mUnitGroup.Remove(unit);
		if(mUnitOthers != null) mUnitOthers.Remove(unit);
	}

	public virtual void RotationUpdate(float rotUpd)
	{
		mTransform.Rotate(Vector3.up, rotUpd, Space.World);
	}

	public override void OnSelected()
	{
		mIsSelected = true;
	}

	public override void OnDeSelected()
	{
		mIsSelected = false;
	}

	public override void BehaviourEnabled(bool enabled)
	{
		mAgentSteer.enabled = enabled;
		mTargetRangeChk.enabled = enabled;
		if(!enabled)
		{
			Stop();
		}
	}
	#endregion

	#region OVERRIDABLES
	protected override void OnHitPtsDepleted()
	{
		TargetSeek(null);
		mStateMove.nextState = STATE_MOVE.DEATH;
	}

	protected abstract void OnUnitAttrInit(CfgUnitInfo info, int attrLvl);

	protected virtual void OnTargetSeek(AbstractRTSObject target)
	{
	}

	protected virtual void OnMoveTo(Vector3 targetDest)
	{
	}

	/// <summary>
	/// Whether the range check may pick this object as a target.
	/// </summary>
	protected virtual bool OnTargetRangeChkEval(GameObject curTargetToEval)
	{
		return true;
	}

	protected abstract void OnIdleEnter();
	protected virtual void OnIdleUpdate() {}
	protected abstract void OnIdleExit();

	protected abstract void OnDestMoveEnter();
	protected virtual void OnDestMoveUpdate() {}
	protected abstract void OnDestMoveExit();

	protected abstract void OnTargetSeekEnter();
	protected virtual void OnTargetSeekUpdate() {}
	protected abstract void OnTargetSeekExit();

	protected abstract void OnTargetSeekHoldEnter();
	protected virtual void OnTargetSeekHoldUpdate() {}
	protected abstract void OnTargetSeekHoldExit();

	protected abstract void OnDeathEnter();
	protected abstract void OnDeathUpdate();
	protected abstract void OnDeathExit();
	#endregion
}
