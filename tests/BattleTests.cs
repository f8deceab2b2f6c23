using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test gets its own facade on a freshly
	/// reset engine.
	/// </summary>
	readonly RtsUnitFacade mFacade;

	public BattleTests()
	{
		Engine.Reset();
		mFacade = BattleScene.Build();
	}

	[Fact]
	public void UnitFiresPooledShotsUntilTheStructureIsDestroyed()
	{
		UnitStructure hq = mFacade.StructureCreate(STRUCTURES.HQ, 1, new Vector3(300f, 0f, 200f), Vector3.zero);
		bool hqDestroyed = false;
		mFacade.mOnHQDestroyed += () => hqDestroyed = true;
		UnitBase unit = mFacade.UnitCreate(UNITS.INFANTRY, 2, FACTION.OFFENSE, new Vector3(300f, 0f, 130f));

		// The wait ends on the first frame the hit points drop, so the check below sees exactly
		// one shot's damage.
		Frames.Until(() => hq.hitPoints < 2000f, 5f, "first hit");
		// Level 2 infantry deals 10 a shot, WEAK (0.9) against structures by its ratings.
		Assert.Equal(2000f - 9f, hq.hitPoints);
		// Relies on Unity's equality, under which a destroyed object compares equal to null.
		Frames.Until(() => hq == null, 200f, "structure destroyed");
		Assert.True(hqDestroyed);
		// The destroyed structure is no longer listed by the facade.
		Assert.Empty(mFacade.structuresAll);
		// Every shot came from the pool of four, which never had to grow.
		Assert.Equal(4, Object.FindObjectOfType<ProjectileCollection>().ProjectileGet(PROJECTILES.BULLET).transform.childCount);
	}

	[Fact]
	public void MachineGunShootsTheAttackerInRangeWithTracersUntilItIsDestroyed()
	{
		mFacade.StructureCreate(STRUCTURES.MACHINE_GUN, 1, new Vector3(300f, 0f, 200f), Vector3.zero);
		// Inside the gun's range of 150, outside the infantry's 80; the other well out of range.
		UnitBase attacker = mFacade.UnitCreate(UNITS.INFANTRY, 1, FACTION.OFFENSE, new Vector3(300f, 0f, 80f));
		UnitBase far = mFacade.UnitCreate(UNITS.INFANTRY, 1, FACTION.OFFENSE, new Vector3(300f, 0f, -100f));

		// Stopping at the first drop leaves exactly one shot to check.
		Frames.Until(() => attacker.hitPoints < 100f, 5f, "first hit");
		// Level 1 gun deals 10 a shot, GOOD (1.1) against infantry by its ratings.
		Assert.Equal(100f - 11f, attacker.hitPoints);
		Frames.Until(() => attacker == null, 20f, "attacker destroyed");
		// The far unit is 300 from the gun at z 200, twice its range, so two more seconds must
		// leave it untouched.
		Frames.RunSeconds(2f);
		Assert.Equal(100f, far.hitPoints);
		Assert.Equal(4, Object.FindObjectOfType<ProjectileCollection>().ProjectileGet(PROJECTILES.BULLET_TRACER).transform.childCount);
	}

	[Fact]
	public void UnitOrderedToAPointGoesAroundTheWall()
	{
		UnitBase unit = mFacade.UnitCreate(UNITS.INFANTRY, 1, FACTION.OFFENSE, new Vector3(-300f, 0f, 0f));
		Vector3 dest = new Vector3(300f, 0f, 0f);
		// One frame lets the new unit's Start run before it takes an order.
		Frames.Run(1);
		unit.MoveTo(dest);

		// The wall stands at x -40..40, z -300..300; a straight walk would cross it at z 0.
		float zAtWall = float.PositiveInfinity;
		Frames.Until(() => {
			// Keeps the smallest distance from the straight line while inside the wall's x band.
			// Above 250 means the unit went round near an end of the wall at 300.
			if (Mathf.Abs(unit.position.x) < 40f) zAtWall = Mathf.Min(zAtWall, Mathf.Abs(unit.position.z));
			return Util.WithinRadius(unit.position, dest, 20f);
		}, 90f, "destination");
		Assert.True(zAtWall > 250f, "passed the wall at z " + zAtWall);
	}

	[Fact]
	public void UnitOrderedToAPointComesToRestThereAndStays()
	{
		UnitBase unit = mFacade.UnitCreate(UNITS.TANK_LEOPARD, 1, FACTION.OFFENSE, new Vector3(-300f, 0f, -100f));
		Vector3 dest = new Vector3(-100f, 0f, -100f);
		Frames.Run(1);
		unit.MoveTo(dest);
		// A unit that has not yet started moving may still read IDLE, so two frames let the order
		// take effect before the wait for IDLE.
		Frames.Run(2);
		Frames.Until(() => unit.stateMoveCur == UnitBase.STATE_MOVE.IDLE, 30f, "arrival");
		// Five more seconds show it stays at rest rather than drifting off the point.
		Frames.RunSeconds(5f);
		Assert.True(Vector3.Distance(unit.position, dest) < 10f, "rests at " + unit.position);
		Assert.Equal(0f, unit.agentSteer.speedCur, 2);
	}

	[Fact]
	public void RocketSoldierPlantsItsFiringStandAsItStopsAndPutsItAwayWhenPushed()
	{
		mFacade.StructureCreate(STRUCTURES.HQ, 1, new Vector3(-300f, 0f, -100f), Vector3.zero);
		UnitBase rocket = mFacade.UnitCreate(UNITS.ROCKET_SOLDIER, 1, FACTION.OFFENSE, new Vector3(-400f, 0f, -300f));
		GameObject firing = rocket.transform.Find("mModelShooting").gameObject;
		Frames.Run(1);
		rocket.MoveTo(new Vector3(-250f, 0f, -250f));
		Frames.Until(() => firing.activeSelf, 20f, "firing");
		Quaternion facing = rocket.transform.rotation;
		Frames.RunSeconds(2f);
		// After stopping, the stand turns to the soldier's facing within 10 degrees.
		Assert.True(Quaternion.Angle(facing, rocket.transform.Find("mStand").rotation) < 10f);

		// A squad set down beside it pushes it aside: on the move the firing model is put away.
		mFacade.UnitCreate(UNITS.INFANTRY, 1, FACTION.OFFENSE, rocket.position + new Vector3(3f, 0f, 0f));
		// Moving faster than a fifth of its top speed counts as being pushed.
		Frames.Until(() => rocket.agentSteer.speedCur > 0.2f * rocket.agentSteer.speedMax, 3f, "pushed");
		Assert.False(firing.activeSelf);
	}

	[Fact]
	public void AFrigateBobsItsBodyWithinATenthOfAUnit()
	{
		UnitBase frigate = mFacade.UnitCreate(UNITS.SEA_FRIGATE, 1, FACTION.OFFENSE, new Vector3(-200f, 0f, -250f));
		Transform body = frigate.transform.Find("mBodyMain");
		// Both bounds start at the rest height 0, so a body that never moves also passes.
		float low = 0f, high = 0f;
		for (int i = 0; i < 180; i++)
		{
			Frames.Run(1);
			low = Mathf.Min(low, body.localPosition.y);
			high = Mathf.Max(high, body.localPosition.y);
		}
		Assert.True(low >= -0.1f && high <= 0.1f, "bobs from " + low + " to " + high);
	}
}
