/*
 * Jet with a single missile shooter that is pointed at the range checker's current in-range target
 * every frame. Awake sends the shooter's projectile hits through a DamageEvaluator that uses this
 * unit's damage rating. Attribute init copies the fire rate and per-shot damage for the level. The
 * projectile pool arrives through the primary shooter-init message, and BehaviourEnabled also
 * turns the shooter on or off.
 */
using UnityEngine;

public class UnitF16 : UnitNPCJet 
{
    /****************************************************PRIVATE/PROTECTED**********************************************************/
    [SerializeField] private Shooter			mShooterMissle;
    
    private DamageEvaluator						mDmgEval = new DamageEvaluator();
    
    /**********************************UNITY EVENTS/FUNCTIONS********************************************************/
    protected override void Awake()
    {
        base.Awake();
        
		mDmgEval.OnDamageRatingGet += DamageRatingGet;
        mShooterMissle.mOnProjectileHit += mDmgEval.OnProjectileHit; 	
    }
    
    protected override void OnUnitAttrInit(CfgUnitInfo info, int attrLvl)
    {
        mShooterMissle.shootRate = info.mRateOfFire;
        UnitAttr unitAttr = info.AttrLvlGet(attrLvl);
        mShooterMissle.damage = unitAttr.mDmgPerShot;
    }
    
    protected override void Update()
    {
        base.Update();
        
        mShooterMissle.target = mTargetRangeChk.targetCurInRange;
    }
    
    public override object ProcessMsg (RTS_ENTITY_MSG msg, object param)
    {
        switch(msg)
        {
            case RTS_ENTITY_MSG.SHOOTER_INIT_PRI:
                mShooterMissle.poolProjectile = (PoolProjectileBase)param;
                break;
        }
        // The base handler is not called, so every message returns null.
        return null;
    }
    
    public override void BehaviourEnabled(bool enabled)
    {
        base.BehaviourEnabled(enabled);
        
        mShooterMissle.enabled = enabled;
    }
}
