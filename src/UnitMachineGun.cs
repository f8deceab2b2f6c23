using UnityEngine;

/// <summary>
/// Fixed machine gun emplacement: its Shooter fires at the nearest enemy its range check finds.
/// Damage per shot, rate of fire and range come from the structure table; the range check's target
/// layers (the attackers) come with the prefab.
/// </summary>
[RequireComponent(typeof(TargetRangeChk))]
public class UnitMachineGun : UnitStructure
{
	private Shooter mShooter;
	private TargetRangeChk mTargetRangeChk;
	private DamageEvaluator mDmgEval = new DamageEvaluator();

	protected override void Awake()
	{
		base.Awake();

		mShooter = GetComponentInChildren<Shooter>();
		mTargetRangeChk = GetComponentInChildren<TargetRangeChk>();

		mDmgEval.OnDamageRatingGet += DamageRatingGet;
		mShooter.mOnProjectileHit += mDmgEval.OnProjectileHit;
	}

	void Start()
	{
		mShooter.layerTarget = mTargetRangeChk.layerTarget;
	}

	protected override void Update()
	{
		base.Update();

		mShooter.target = mTargetRangeChk.targetCurInRange;
	}

	protected override void OnAttrInit(CfgUnitInfo info, int attrLvl)
	{
		mShooter.shootRate = info.mRateOfFire;
		mTargetRangeChk.range = info.mRange;

		UnitAttr attr = info.AttrLvlGet(attrLvl);
		mShooter.damage = attr.mDmgPerShot;
	}

	public override object ProcessMsg(RTS_ENTITY_MSG msg, object param)
	{
		object retVal = base.ProcessMsg(msg, param);
		switch(msg)
		{
		case RTS_ENTITY_MSG.SHOOTER_INIT_PRI:
			mShooter.poolProjectile = (PoolProjectileBase)param;
			break;
		}
		return retVal;
	}

	public override void BehaviourEnabled(bool enabled)
	{
		mShooter.enabled = enabled;
		mTargetRangeChk.enabled = enabled;
	}

	/// <summary>
	/// A destroyed gun stops firing while it sinks.
	/// </summary>
	protected override void OnHitPtsDepleted()
	{
		base.OnHitPtsDepleted();
		BehaviourEnabled(false);
	}

	private DMG_RATING DamageRatingGet(UNIT_CATEGORY cat)
	{
		return GlobalDataGame.Instance.StructureInfoGet(type).DamageRatingGet(cat);
	}
}
