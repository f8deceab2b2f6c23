/*
 * Drives a rocket soldier's presentation on top of the shared soldier logic. Each movement state
 * picks an animation state and switches between the animated model and a separate static shooting
 * model. While the shooting model is shown, LateUpdate pins the stand to a rotation captured when
 * firing starts and pitches the cannon toward the shooter's target. On faction assignment it swaps
 * several renderers between blue and red materials, depending on whether the unit belongs to the
 * player's faction.
 */
using UnityEngine;

public class UnitRocketSoldier : UnitSoldier
{
    [SerializeField]
    GameObject mModelShooting;
    [SerializeField]
    Transform mStand;
    [SerializeField]
    Transform mCannon;

    [HeadingCustom("RBS UNIT", 20, 20f)]
    [SerializeField]
    Material mMatRBSRed;
    [SerializeField]
    Material mMatRBSBlu;
    [SerializeField]
    Renderer[] mRBSRenderer;

    [SerializeField]
    Renderer mRBSInfantryRenderer;
    [SerializeField]
    Material mMatRBSInfantryRed;
    [SerializeField]
    Material mMatRBSInfantryBlu;

    [SerializeField]
    Renderer mUnitRenderer;

    /// <summary>
    /// Values are cast to int for StateSet, so their order gives the animation state indices: MOVE
    /// 0, IDLE 1, SHOOT 2, DIE 3.
    /// </summary>
    enum ANIM
    {
        MOVE,
        IDLE,
        SHOOT,
        DIE,
    }

    /// <summary>
    /// Seconds spent in the death state, advanced only by OnDeathUpdate.
    /// </summary>
    float mElapsedTime;
    /// <summary>
    /// Stand rotation that is held fixed while the shooting model is shown.
    /// </summary>
    Quaternion mRotCur = Quaternion.identity;

    protected override void Awake()
    {
        base.Awake();

    }

    protected override void Start()
    {
        base.Start();
        ShootingModelShow(false);
    }


    protected override void OnIdleEnter()
    {
        mAnimMeshComp.loopStartFrame = 0;
        mAnimMeshComp.StateSet((int)ANIM.IDLE, 1f);
    }

    protected override void OnIdleExit()
    {

    }

    protected override void OnDestMoveEnter()
    {
        mShooter.target = null;

        mAnimMeshComp.StateSet((int)ANIM.MOVE, 1f);
        ShootingModelShow(false);
    }

    protected override void OnDestMoveExit()
    {

    }

    protected override void OnTargetSeekEnter()
    {
        base.OnTargetSeekEnter();
        mAnimMeshComp.StateSet((int)ANIM.MOVE, 1f);
        ShootingModelShow(false);
    }

    protected override void OnTargetSeekExit()
    {

    }

    protected override void OnTargetSeekHoldEnter()
    {
        mAnimMeshComp.StateSet((int)ANIM.IDLE, 1f);
        ShootingModelShow(true);
        // Captures the unit's rotation on entering hold, so the stand keeps it even if the unit's
        // transform rotates later.
        mRotCur = mTransform.rotation;
    }

    protected override void OnTargetSeekHoldExit()
    {
        ShootingModelShow(false);
    }

    protected override void OnDeathEnter()
    {
        base.OnDeathEnter();
        ShootingModelShow(false);
        mAnimMeshComp.StateSet((int)ANIM.DIE, 1f);
    }

    protected override void OnDeathUpdate()
    {
        // Destroys the unit once more than 0.9 seconds of death time have accumulated, frame by
        // frame.
        if (mElapsedTime > 0.9f)
        {
            RTSObjDestroy(false);
        }
        else
        {
            mElapsedTime += Time.deltaTime;
        }
    }

    protected override void OnDeathExit()
    {

    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        if (mModelShooting.activeSelf)
        {
            mStand.rotation = mRotCur;
            if (mShooter.target != null)
            {
                Quaternion qLookTarget = Quaternion.LookRotation(mShooter.target.position - mTransform.position);

                Vector3 xRotCur = mCannon.rotation.eulerAngles;
                // Only the x Euler angle (pitch) of the rotation toward the target is copied; the
                // cannon's current yaw and roll are kept.
                xRotCur.x = qLookTarget.eulerAngles.x;

                mCannon.rotation = Quaternion.Euler(xRotCur);
            }            
        }
    }

    protected override void OnUnitStationary(bool isStationary)
    {
        if (!isStationary)
        {
            mShooter.target = mTargetRangeChk.targetCurInRange;
            mAnimMeshComp.StateSet((int)ANIM.MOVE, 1f);
            // AnimSpeedMatch has an empty body in UnitSoldier.
            AnimSpeedMatch();
            ShootingModelShow(false);
        }
        else
        {
            mAnimMeshComp.loopStartFrame = 0;
            mShooter.target = mTargetRangeChk.targetCurInRange;
            mAnimMeshComp.StateSet((int)ANIM.IDLE, Random.Range(0.5f, 1f));

            AnimShootEval();
        }
    }

    void AnimShootEval()
    {
        if (mShooter.target != null)
        {
            // As on entering hold, the stand keeps the rotation held when firing begins.
            if (!mModelShooting.activeSelf) mRotCur = mTransform.rotation;
            ShootingModelShow(true);
        }
        else
        {
            ShootingModelShow(false);
        }
    }

    void ShootingModelShow(bool show)
    {
        // The two models are mutually exclusive: showing the shooting model hides mModel and
        // disables the mesh animator, and hiding it restores both.
        mModelShooting.SetActive(show);
        mModel.gameObject.SetActive(!show);
        mAnimMeshComp.enabled = !show;
    }

    public override void OnFactionPlayerSet(FACTION playerFaction)
    {
        base.OnFactionPlayerSet(playerFaction);

        // Units of the player's own faction get the blue materials, and all others get red.
        Material mat = (playerFaction == mFaction ? mMatRBSBlu : mMatRBSRed);

        for(int i = 0; i < mRBSRenderer.Length; i++)
        {
            if (mRBSRenderer[i] != null)
            {
                mRBSRenderer[i].sharedMaterial = mat;
            }
        }

        // sharedMaterials returns a copy of the array, so slot 1 is replaced in the copy and the
        // array is assigned back. The renderer needs at least two materials.
        Material[] mats = mUnitRenderer.sharedMaterials;
        mats[1] = mat;

        mUnitRenderer.sharedMaterials = mats;
        
        mat = (playerFaction == mFaction ? mMatRBSInfantryBlu : mMatRBSInfantryRed);
        mRBSInfantryRenderer.sharedMaterial = mat;
    }
}
