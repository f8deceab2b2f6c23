/*
 * Runs a squad as one steering land unit that owns a fixed array of separate infantry objects. The
 * squad itself follows paths, takes damage and fires through a single Shooter. Every LateUpdate it
 * pulls each infantry toward its formation slot, a local offset from the squad transform captured
 * in Start. Damage becomes a surviving-soldier count, and each drop removes a random infantry and
 * compacts the array so survivors shift into lower slots. Targets and look directions are pushed
 * from the squad to the remaining infantry, and projectile hits are relayed so infantry aim where
 * the squad's shots landed.
 */
using UnityEngine;

using Pathfinding;

public class UnitInfantrySquad : UnitSteerLand
{
    /// <summary>
    /// Infantry members. Removed ones become null and survivors are shifted toward the front, so
    /// every loop over this array skips null entries.
    /// </summary>
    [SerializeField]
    UnitInfantry[] mInfantries;

    DamageEvaluator mDmgEval = new DamageEvaluator();
    Shooter mShooter;

    /// <summary>
    /// Formation offsets in the squad's local space, indexed like mInfantries at Start. This array
    /// is never reordered, so a survivor that InfantryRemove shifts down takes the slot of its new
    /// index.
    /// </summary>
    Vector3[] mFormationLocalPos;

    /// <summary>
    /// Surviving-soldier count, last derived from hit points in ApplyDamage and checked by
    /// InfantryRemove.
    /// </summary>
    int mUnitsLeft;
    float mLifePerInfantry;

    /// <summary>
    /// Force weight for the per-infantry arrive steering in ApplySteerForInfantries.
    /// </summary>
    float INF_STEER_FACTOR = 300f;

    public override Vector3 position
    {
        get
        {
            return base.position;
        }
        set
        {
            base.position = value;

            // Moving the squad teleports every remaining infantry straight onto its formation slot
            // in world space instead of letting steering catch up. This needs mFormationLocalPos,
            // which Start fills.
            for (int j = 0; j < mInfantries.Length; j++)
            {
                UnitInfantry ent = mInfantries[j];
                if (ent == null) { continue; }

                AgentSteer entAgent = ent.agentSteer;

                // Inf formation is local to squad
                Vector3 posGoal = mTransform.TransformPoint(mFormationLocalPos[j]);
                entAgent.transform.position = posGoal;                
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // The squad's Shooter reports hits to OnProjectilHit, which feeds the damage evaluator and
        // redirects the infantry's shots.
        mDmgEval.OnDamageRatingGet += DamageRatingGet;
        mShooter = GetComponentInChildren<Shooter>();
        mShooter.mOnProjectileHit += OnProjectilHit;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Infantry objects are destroyed explicitly and immediately along with the squad, skipping
        // slots already emptied.
        for (int j = 0; j < mInfantries.Length; j++)
        {
            UnitInfantry ent = mInfantries[j];
            if (ent == null) { continue; }
            Object.DestroyImmediate(ent.gameObject);
        }
    }

    protected override void OnUnitAttrInit(CfgUnitInfo info, int attrLvl)
    {
        mShooter.shootRate = info.mRateOfFire;
               
        UnitAttr attr = info.AttrLvlGet(attrLvl);
        mShooter.damage = attr.mDmgPerShot;        
    }

    void Start()
    {
        mFormationLocalPos = new Vector3[mInfantries.Length];
        for(int i = 0; i < mInfantries.Length; i++)
        {
            // The offset is read before the container call, so it is the infantry's position under
            // the squad as authored.
            mFormationLocalPos[i] = mInfantries[i].transform.localPosition;
            Util.GameObjectContainerAdd("InfantryContainer", mInfantries[i].transform);
        }
        
        mUnitsLeft = mInfantries.Length;
        // Each soldier's share of the starting hit points, plus one. With 100 hp and 4 soldiers
        // the share is 26, so ceil(hp/26) stays at 4 until hp falls to 78.
        mLifePerInfantry = mHitPts / (float)mInfantries.Length + 1f;
        // The shooter uses the same target layer mask as the range check.
        mShooter.layerTarget = mTargetRangeChk.layerTarget;        
    }

    void OnEnable()
    {
        // Infantry are separate objects, so they are shown and hidden together with the squad,
        // skipping removed slots.
        ActivateSet(true);
    }

    void OnDisable()
    {
        ActivateSet(false);
    }

    public override void ApplyDamage(float dmg)
    {
        base.ApplyDamage(dmg);

        // With 26 per soldier, 100 hp gives 4 and 52 hp gives 2. Any drop from the stored count
        // removes that many soldiers.
        int unitLeft = Mathf.CeilToInt(mHitPts / mLifePerInfantry);
        if (mUnitsLeft != unitLeft)
        {
            int toRemoved = mUnitsLeft - unitLeft;
            mUnitsLeft = unitLeft;
            while (toRemoved-- > 0)
            {
                InfantryRemove();
            }
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        // Formation steering for all infantry is driven from here every frame, after the base
        // unit's LateUpdate work.
        ApplySteerForInfantries();
    }

    public override object ProcessMsg(RTS_ENTITY_MSG msg, object param)
    {
        var objReturn = base.ProcessMsg(msg, param);

        switch(msg)
        {
            case RTS_ENTITY_MSG.SHOOTER_INIT_PRI:
            // The message parameter must be a PoolProjectileBase, because any other type makes the
            // cast throw. The base result is returned unchanged.
            mShooter.poolProjectile = (PoolProjectileBase)param;
            break;
        }

        return objReturn;
    }

    public override void BehaviourEnabled(bool enabled)
    {
        base.BehaviourEnabled(enabled);
        mShooter.enabled = enabled;
        // Clearing the target also stops every infantry's shooting, whether behaviour is being
        // switched on or off.
        TargetReset();
    }

    protected override void OnDestMoveEnter()
    {
        TargetReset();
    }

    protected override void OnDestMoveUpdate()
    {
        base.OnDestMoveUpdate();

        if (mTargetRangeChk.targetCurInRange != null)
        {
            Vector3 distToTarget = mTargetRangeChk.targetCurInRange.position - mTransform.position;
            float angleToTarget = Vector3.Angle(mTransform.forward, distToTarget);
            // While moving, a target is engaged only if it lies within 75 degrees of the squad's
            // forward. A target directly behind (180 degrees) clears the target and stops infantry
            // fire.
            if (angleToTarget < 75f)
            {
                mShooter.target = mTargetRangeChk.targetCurInRange;
            }
            else
            {
                TargetReset();
            }
        }
        else
        {
            TargetReset();
        }

        // Validate look direction if idle
        if (mAgentSteer.speedCur > 0.1f)
        {
            mOrientationSetup.lookDir = mAgentSteer.forward;
        }

    }

    protected override void OnDestMoveExit()
    {

    }

    protected override void OnIdleEnter()
    {
        
    }

    protected override void OnIdleUpdate()
    {
        base.OnIdleUpdate();
        LookHeadingEval();
    }

    protected override void OnIdleExit()
    {

    }

    protected override void OnTargetSeekUpdate()
    {
        base.OnTargetSeekUpdate();
        LookHeadingEval();
    }

    protected override void OnTargetSeekExit()
    {

    }

    protected override void OnTargetSeekHoldEnter()
    {
        // Holding position halts the agent and drops the current steering path.
        mAgentSteer.stop = true;
        mSteerPathCur = null;
    }

    protected override void OnTargetSeekHoldUpdate()
    {
        base.OnTargetSeekHoldUpdate();
        LookHeadingEval();
    }

    protected override void OnTargetSeekHoldExit()
    {
        
    }

    protected override void OnDeathEnter()
    {
        base.OnDeathEnter();
        // The squad is destroyed as soon as death begins, and OnDestroy then removes the remaining
        // infantry objects.
        RTSObjDestroy(false);
    }

    protected override void OnDeathUpdate()
    {

    }

    protected override void OnDeathExit()
    {

    }


    void ApplySteerForInfantries()
    {
        Transform tmpTarget = mTargetRangeChk.targetCurInRange;
        Vector3 forward = mTransform.forward;
        // Squad forward flattened to the horizontal, used as the shared look direction while a
        // target is in range.
        forward.y = 0f;

        for (int j = 0; j < mInfantries.Length; j++)
        {
            UnitInfantry ent = mInfantries[j];
            if (ent == null) { continue; }

            AgentSteer entAgent = ent.agentSteer;
            Vector3 seekForce = Vector3.zero;
            Vector3 posGoal = mTransform.TransformPoint(mFormationLocalPos[j]);


            // Adjust max speed if getting out of squad
            float distCurToGoal = (entAgent.position - posGoal).magnitude;
            distCurToGoal = Mathf.Clamp(distCurToGoal, 0f, 15f);
            // Infantry that fall behind may run faster than the squad. With a squad max speed of
            // 10 and an infantry 20 away from its slot, the gap is capped at 15, giving 25.
            entAgent.speedMax = mAgentSteer.speedMax + distCurToGoal;

            // Arrive steering toward the slot, passing 5 and INF_STEER_FACTOR through to
            // AgentSteer.
            seekForce = entAgent.SteerArriveConstant(posGoal, 5f, INF_STEER_FACTOR);
            entAgent.ApplyForce(seekForce, INF_STEER_FACTOR);

            if (tmpTarget == null)
            {
                // Without a target, each infantry faces its own travel direction once it is faster
                // than 0.2; otherwise it keeps its previous look direction.
                if (entAgent.speedCur > 0.2f)
                {
                    ent.lookDir = entAgent.forward;
                }
            }
            else // Only controlled by confirmed close-aggro
            {
                ent.lookDir = forward; // We lock forward anyways
            }
        }
    }


    void TargetReset()
    {
        // Clears the squad shooter's target and calls ShootStop on every surviving infantry.
        mShooter.target = null;

        for (int i = 0; i < mInfantries.Length; i++)
        {
            if(mInfantries[i] == null) { continue; }
            mInfantries[i].ShootStop();
        }
    }


    void LookHeadingEval()
    {
        Transform tmpTarget = mTargetRangeChk.targetCurInRange;
        // The shooter target is set from the range check on every call, so losing the target
        // clears it here as well.
        mShooter.target = tmpTarget;

        Vector3 distToTarget = Vector3.zero;

        // Look operator of aggregate
        if (tmpTarget == null)
        {
            mOrientationSetup.lookDir = mAgentSteer.forward;
            TargetReset();
        }
        else
        {
            distToTarget = tmpTarget.position - mTransform.position;
            distToTarget.Normalize();
            // The direction is normalized before y is zeroed, so with a height difference the flat
            // look vector is shorter than one.
            distToTarget.y = 0f;
            mOrientationSetup.lookDir = distToTarget;
        }

        // Look operator for individually constrained per entity
        for (int i = 0; i < mInfantries.Length; i++)
        {
            if (mInfantries[i] == null) { continue; }
            // Infantry get the same vector as the squad; with no target that vector is
            // Vector3.zero.
            mInfantries[i].lookDir = distToTarget;
        }
    }


    // Passed into Shooter comp, to notify aggregate of proj hit
    void OnProjectilHit(GameObject target, ProjectileBase proj, Vector3 hitPos)
    {
        mDmgEval.OnProjectileHit(target, proj, hitPos);

        for (int i = 0; i < mInfantries.Length; i++)
        {
            if (mInfantries[i] == null) { continue; }
            // Each infantry is told to shoot at the hit point, so its fire follows where the
            // squad's projectile landed.
            mInfantries[i].ShootTargetSet(hitPos);
        }
    }


    protected override Vector3 OnSteerFollowPath()
    {
        // Same call as in UnitSoldier, except this passes 4 as the third argument where soldiers
        // pass 100.
        return mAgentSteer.SteerFollowPathArriveConstant(40, 50, 4, mSteerForceMax);
    }


    void InfantryRemove()
    {
        // No more infantries left
        if (mUnitsLeft == 0)
        {
            return;
        }

        // Remove single infantry at random
        int indRand = Random.Range(0, mFormationLocalPos.Length);
        while(mInfantries[indRand] == null)
        {
            indRand = Random.Range(0, mFormationLocalPos.Length);
        }

        // Die is called on the chosen infantry and its slot is cleared before compaction.
        mInfantries[indRand].Die();
        mInfantries[indRand] = null;

        // Reorder infantries
        for (int j = indRand; j < mInfantries.Length - 1; j++)
        {
            int j2 = j + 1;
            mInfantries[j] = mInfantries[j2];
            if (mInfantries[j] != null)
            {
                mInfantries[j].Reform();
            }
            mInfantries[j2] = null;
        }
    }


    void ActivateSet(bool active)
    {
        for (int j = 0; j < mInfantries.Length; j++)
        {
            UnitInfantry ent = mInfantries[j];
            if (ent == null) { continue; }            
            ent.gameObject.SetActive(active);
        }
    }
}
