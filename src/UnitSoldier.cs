/*
 * Holds the logic shared by single soldier units. It wires the child Shooter to a DamageEvaluator,
 * applies fire rate and per-shot damage from unit config, and keeps a flat look direction for
 * orientation. During idle and hold updates it tests whether the agent is effectively stopped,
 * passes that to the subclass's OnUnitStationary for animation, then picks the look direction.
 * Each LateUpdate the visual model takes only the unit's yaw and is then tilted by -90 degrees
 * about its local x axis.
 */
using UnityEngine;

[RequireComponent(typeof(AnimMeshLODBase))]
public abstract class UnitSoldier : UnitSteerLand
{
    [SerializeField]
    protected Transform mModel;
    [SerializeField]
    Renderer mFlashMuzzle;

    DamageEvaluator mDmgEval = new DamageEvaluator();

    protected AnimMeshLODBase mAnimMeshComp;
    protected Shooter mShooter;

    /// <summary>
    /// Horizontal look direction kept across frames and fed to OrientationSetup in LateUpdate.
    /// </summary>
    Vector3 mLookDir = Vector3.forward;

    protected override void Awake()
    {
        base.Awake();

        mDmgEval.OnDamageRatingGet += DamageRatingGet;

        mAnimMeshComp = GetComponent<AnimMeshLODBase>();

        mShooter = GetComponentInChildren<Shooter>();
        // Hits go straight to the damage evaluator, which is set up to query DamageRatingGet.
        mShooter.mOnProjectileHit += mDmgEval.OnProjectileHit;
    }

    protected override void OnUnitAttrInit(CfgUnitInfo info, int attrLvl)
    {
        mShooter.shootRate = info.mRateOfFire;

        UnitAttr attr = info.AttrLvlGet(attrLvl);
        mShooter.damage = attr.mDmgPerShot;
    }

    protected virtual void Start()
    {
        mShooter.layerTarget = mTargetRangeChk.layerTarget;
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        // While moving to a destination or seeking a target, the look direction tracks velocity.
        if(stateMoveCur == STATE_MOVE.DEST_MOVE ||
            stateMoveCur == STATE_MOVE.TARGET_SEEK)
        {
            mLookDir = mAgentSteer.velocity;
            mLookDir.y = 0;
        }

        mOrientationSetup.baseOrientation = mGrounder.orientation;
        mOrientationSetup.lookDir = mLookDir;

        Vector3 rot = mTransform.rotation.eulerAngles;

        // Pitch and roll are dropped so the model stays upright whatever the ground orientation,
        // and it is then rotated -90 degrees about its own x axis.
        rot.x = 0f;
        rot.z = 0f;

        mModel.rotation = Quaternion.Euler(rot);
        mModel.Rotate(Vector3.right, -90f, Space.Self);
    }

    public override object ProcessMsg(RTS_ENTITY_MSG msg, object param)
    {
        var objReturn = base.ProcessMsg(msg, param);

        switch (msg)
        {
            case RTS_ENTITY_MSG.SHOOTER_INIT_PRI:
            mShooter.poolProjectile = (PoolProjectileBase)param;
            break;
        }

        return objReturn;
    }

    public override void BehaviourEnabled(bool enabled)
    {
        base.BehaviourEnabled(enabled);
        mShooter.enabled = enabled;
    }

    protected override void OnIdleUpdate()
    {
        base.OnIdleUpdate();
        bool isStationary = IsStationary();
        // The subclass picks its animation first, then the look direction is chosen for the same
        // stationary result.
        OnUnitStationary(isStationary);
        StationaryLookDirEval(isStationary);
    }

    protected override void OnTargetSeekHoldUpdate()
    {
        base.OnTargetSeekHoldUpdate();
        bool isStationary = IsStationary();
        OnUnitStationary(isStationary);
        StationaryLookDirEval(isStationary);
    }

    protected override void OnDeathEnter()
    {
        base.OnDeathEnter();
        // Death switches off steering, targeting, shooting and the muzzle flash, and zeroes the
        // rigidbody velocity.
        mAgentSteer.enabled = false;
        mTargetRangeChk.enabled = false;
        mShooter.enabled = false;
        mRigidbody.velocity = Vector3.zero;
        mFlashMuzzle.enabled = false;
    }

    protected override Vector3 OnSteerFollowPath()
    {
        return mAgentSteer.SteerFollowPathArriveConstant(40, 50, 100, mSteerForceMax);
    }

    protected abstract void OnUnitStationary(bool isStationary);

    protected bool IsStationary()
    {
        // Stopped means slower than 10% of max speed, for example below 0.8 when speedMax is 8.
        return mAgentSteer.speedCur < (0.1f * mAgentSteer.speedMax);
    }

    protected virtual void StationaryLookDirEval(bool isStationary)
    {
        if (!isStationary)
        {
            // Look at movement direction
            mLookDir = mAgentSteer.velocity;
        }
        else
        {
            if (mShooter.target != null)
            {
                // Turn to face shooting target
                mLookDir = mShooter.target.position - mTransform.position;
            }
            else
            {
                // Turn to face look direction
                mLookDir = mAgentSteer.velocity;
            }

        }

        // The direction is flattened in every case. When stationary without a target, the velocity
        // is small because speed is under 10% of max.
        mLookDir.y = 0f;
    }


    protected void AnimSpeedMatch()
    {
    }
}
