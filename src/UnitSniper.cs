/*
 * Maps the shared soldier states to sniper animation states on the mesh animator. Entering a state
 * sets loopStartFrame and an ANIM index. While stationary, the sniper plays SHOOT when the Shooter
 * has a target and IDLE otherwise. On death it plays DIE and destroys itself after 1.3 seconds.
 */
using UnityEngine;

public class UnitSniper : UnitSoldier
{
    /// <summary>
    /// Cast to int for StateSet, so the order fixes the animation state indices.
    /// </summary>
    enum ANIM
    {
        MOVE,
        IDLE,
        SHOOT,
        DIE,
    }

    float mElapsedTime;

    protected override void OnIdleEnter()
    {
        mAnimMeshComp.loopStartFrame = 0;
        // Idle entry passes a random second argument between 0.5 and 1, where the other states
        // pass 1.
        mAnimMeshComp.StateSet((int)ANIM.IDLE, Random.Range(0.5f, 1f));
    }

    protected override void OnIdleExit()
    {

    }

    protected override void OnTargetSeekEnter()
    {
        base.OnTargetSeekEnter();
        mAnimMeshComp.loopStartFrame = 0;
        mAnimMeshComp.StateSet((int)ANIM.MOVE, 1f);
    }

    protected override void OnTargetSeekUpdate()
    {
        base.OnTargetSeekUpdate();
        AnimSpeedMatch();
    }

    protected override void OnTargetSeekExit()
    {

    }

    protected override void OnTargetSeekHoldEnter()
    {
        mAnimMeshComp.loopStartFrame = 0;
        mAnimMeshComp.StateSet((int)ANIM.IDLE, 1f);
    }

    protected override void OnTargetSeekHoldExit()
    {

    }

    protected override void OnDestMoveEnter()
    {
        mShooter.target = null;

        mAnimMeshComp.loopStartFrame = 0;
        mAnimMeshComp.StateSet((int)ANIM.MOVE, 1f);
    }

    protected override void OnDestMoveUpdate()
    {
        base.OnDestMoveUpdate();
        AnimSpeedMatch();
    }

    protected override void OnDestMoveExit()
    {

    }

    protected override void OnDeathEnter()
    {
        base.OnDeathEnter();
        mAnimMeshComp.loopStartFrame = 0;
        mAnimMeshComp.StateSet((int)ANIM.DIE, 1f);
    }

    protected override void OnDeathUpdate()
    {
        // Destroys the unit after more than 1.3 seconds of accumulated death time.
        if (mElapsedTime > 1.3f)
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

    protected override void OnUnitStationary(bool isStationary)
    {
        // The target is refreshed from the range check on every idle or hold update, before the
        // stationary test chooses an animation.
        mShooter.target = mTargetRangeChk.targetCurInRange;

        if (!isStationary)
        {
            mAnimMeshComp.loopStartFrame = 0;
            mAnimMeshComp.StateSet((int)ANIM.MOVE, 1f);

            AnimSpeedMatch();
        }
        else
        {
            AnimShootEval();
        }
    }

    void AnimShootEval()
    {
        if (mShooter.target != null)
        {
            // SHOOT is set with loopStartFrame -1, while IDLE and the other states use 0.
            mAnimMeshComp.loopStartFrame = -1;
            mAnimMeshComp.StateSet((int)ANIM.SHOOT, 1f);
        }
        else
        {
            mAnimMeshComp.loopStartFrame = 0;
            mAnimMeshComp.StateSet((int)ANIM.IDLE, 1f);
        }
    }
}
