using System.Linq;
using UnityEngine;
using Xunit;

public class BattleRuleTests
{
	readonly RtsUnitFacade mFacade;

	public BattleRuleTests()
	{
		Engine.Reset();
		mFacade = BattleScene.Build();
	}

	[Fact]
	public void HQLevelsAndVictoryPointsFollowThePlayerLevel()
	{
		Assert.Equal(new[] { 1, 1, 2, 3, 5 }, new[] { 0, 3, 4, 11, 20 }.Select(UnitHQ.HQLvlPlayerLvlEval));
		Assert.Equal(2000, UnitHQ.VpStoreCapGet(3));
		Assert.Equal(4000, UnitHQ.VpStoreCapGet(4));
		Assert.Equal(450, UnitHQ.VpGenerateRateGet(8));
		Assert.Equal(8000, UnitHQ.VpGenerateCapGet(30));

		PlayerInfo info = new PlayerInfo(7, "Ann", 0, 0);
		Assert.Equal("Private", PlayerInfo.RankGet(info.level));
		Assert.False(info.ExpUpdate(99));
		Assert.True(info.ExpUpdate(1));
		Assert.Equal(new[] { 2, 100, 300, 0 }, new[] { info.level, info.expLvlCur, info.expLvlNext, info.expFromLvlCur });
		Assert.True(info.ExpUpdate(-500));
		Assert.Equal(1, info.level);
		Assert.Equal(PlayerInfo.levelMax, PlayerInfo.LevelGet(1000000));
		Assert.Equal("General", PlayerInfo.RankGet(PlayerInfo.levelMax));
	}

	[Fact]
	public void SplashHitsNeighboursWithHalfTheDamage()
	{
		UnitStructure hit = mFacade.StructureCreate(STRUCTURES.HQ, 1, new Vector3(300f, 0f, 0f), Vector3.zero);
		UnitStructure near = mFacade.StructureCreate(STRUCTURES.HQ, 1, new Vector3(350f, 0f, 0f), Vector3.zero);
		UnitStructure far = mFacade.StructureCreate(STRUCTURES.HQ, 1, new Vector3(500f, 0f, 0f), Vector3.zero);
		PoolProjectileBase pool = BattleScene.Pool<ProjectileMissle>("MISSLE", null, typeof(ProjectileExtSplashDamage));
		ProjectileBase missile = pool.Claim();
		missile.layerTarget = 1 << BattleScene.BUILDING;
		missile.damage = 100f;
		missile.Shoot(new Vector3(100f, 15f, 0f), hit.transform, 200f, null, pool.transform);

		Frames.Until(() => hit.hitPoints < 2000f, 5f, "missile hit");
		Assert.Equal(new[] { 1900f, 1950f, 2000f }, new[] { hit.hitPoints, near.hitPoints, far.hitPoints });
	}

	[Fact]
	public void InfantrySquadLosesSoldiersAsItsHitPointsFall()
	{
		UnitBase squad = mFacade.UnitCreate(UNITS.INFANTRY, 1, FACTION.OFFENSE, new Vector3(-300f, 0f, 0f));
		int destroyed = 0;
		mFacade.OnUnitDestroyed += u => destroyed++;
		Frames.Run(1);

		// 100 hit points over 4 soldiers: 26 each.
		int[] soldiersLeft = new int[3];
		float[] damages = { 30f, 30f, 40f };
		for (int i = 0; i < damages.Length; i++)
		{
			squad.ApplyDamage(damages[i]);
			Frames.RunSeconds(2.5f);
			soldiersLeft[i] = Object.FindObjectsOfType<UnitInfantry>().Length;
		}
		Assert.Equal(new[] { 3, 2, 0 }, soldiersLeft);
		Assert.True(squad == null);
		Assert.Equal(1, destroyed);
		Assert.Empty(mFacade.unitsAll);
	}

	[Fact]
	public void RangeCheckFindsTheNearestTargetInSightAndDropsALostLock()
	{
		Vector3 pos = new Vector3(-300f, 5f, -300f);
		TargetRangeChk chk = BattleScene.Box("Gun", 0, pos, Vector3.one * 10f).AddComponent<TargetRangeChk>();
		chk.range = 100f;
		chk.layerTarget = 1 << BattleScene.ATK;
		GameObject near = BattleScene.Box("Near", BattleScene.ATK, pos + new Vector3(0f, 0f, 60f), Vector3.one * 10f);
		GameObject far = BattleScene.Box("Far", BattleScene.ATK, pos - new Vector3(0f, 0f, 90f), Vector3.one * 10f);
		Assert.Same(near.transform, chk.TargetFind(100f, pos));

		BattleScene.Set(chk, "mLayerObstacles", (LayerMask)(1 << BattleScene.BUILDING));
		BattleScene.Box("Rock", BattleScene.BUILDING, pos + new Vector3(0f, 0f, 30f), new Vector3(30f, 30f, 5f));
		Assert.Same(far.transform, chk.TargetFind(100f, pos));

		chk.targetLock = far.transform;
		Frames.Run(2);
		Assert.Same(far.transform, chk.targetCurInRange);
		far.transform.position -= new Vector3(0f, 0f, 30f);
		Frames.Run(2);
		Assert.Null(chk.targetCurInRange);
		far.GetComponent<Collider>().enabled = false;
		Frames.Run(2);
		Assert.Null(chk.targetLock);
	}

	[Fact]
	public void RangeCheckFindsATargetWithTwoCollidersNearestOrFurthest()
	{
		Vector3 pos = new Vector3(-300f, 5f, -300f);
		TargetRangeChk chk = BattleScene.Box("Gun", 0, pos, Vector3.one * 10f).AddComponent<TargetRangeChk>();
		chk.layerTarget = 1 << BattleScene.ATK;
		GameObject near = BattleScene.Box("Near", BattleScene.ATK, pos + new Vector3(0f, 0f, 60f), Vector3.one * 10f);
		near.AddComponent<SphereCollider>();
		GameObject far = BattleScene.Box("Far", BattleScene.ATK, pos - new Vector3(0f, 0f, 90f), Vector3.one * 10f);
		Assert.Same(near.transform, chk.TargetFind(100f, pos));
		BattleScene.Set(chk, "mChkClosest", false);
		Assert.Same(far.transform, chk.TargetFind(100f, pos));
	}

	[Theory]
	[InlineData(UnitBehaviourDefend.STANCE.HOLD, false)]
	[InlineData(UnitBehaviourDefend.STANCE.NORMAL, true)]
	public void DefenderLeavesItsPostForAnAttackerOnlyWhenNotHolding(UnitBehaviourDefend.STANCE stance, bool leaves)
	{
		Vector3 post = new Vector3(300f, 0f, 0f);
		UnitBase defender = mFacade.UnitCreate(UNITS.INFANTRY, 1, FACTION.DEFENSE, post);
		defender.GetComponent<UnitBehaviourDefend>().stance = stance;
		// Out of weapon range (80) but within guard range (160).
		mFacade.UnitCreate(UNITS.INFANTRY, 1, FACTION.OFFENSE, post + new Vector3(0f, 0f, 140f));

		Frames.RunSeconds(4f);
		Assert.Equal(leaves, Vector3.Distance(defender.position, post) > 20f);
	}
}
