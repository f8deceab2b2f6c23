using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Attacks from the overworld: the offense scene from its description, the player logged in to
/// the game server stand-in, the opponent's base and the player's army kept there.
/// </summary>
public class OffenseTests
{
	const string ROOT = "SceneRTSGameOffense/";
	const string LAYOUT = "{'terrainId':0,'structs':[{'mType':'HQ','mPos':{'x':0,'y':0,'z':0},'mRot':{'x':0,'y':0,'z':0}}],"
		+ "'units':[{'type':'INFANTRY','pos':{'x':-150,'y':0,'z':-150},'rot':{'x':0,'y':0,'z':0},'mStance':'HOLD'}]}";

	public OffenseTests()
	{
		Engine.Reset();
		WndModal.ModalListClear();
	}

	/// <summary>Me with an army of one unit type (infantry unless told), an opponent with an HQ and an
	/// infantry; attacks from the overworld and waits for the pregame.</summary>
	static Account Attack(int army, out Account me, UNITS unit = UNITS.INFANTRY)
	{
		Account opp = Server.Seed("opp", "Opp", 0, 40, 500, LAYOUT);
		Account acc = Server.Seed("email3", "Me", 0, 10, 500);
		CfgUnitDeployInfo deploy = CfgUnitDeployInfo.defaultInfo;
		deploy.UnitCountSet(unit, army);
		acc.deployOff = deploy.JsonSerialize();
		acc.shielded = true;
		me = acc;
		bool loaded = false;
		NetworkMgrOB2.Instance.mOnGameInfoLoaded += () => loaded = true;
		Frames.Until(() => loaded, 5f, "game info");
		Engine.LoadScene("SceneOverworld");
		Frames.Run(2);
		Frames.Until(() => !SceneMgr.Instance.isTransitioning, 3f, "overworld");
		Object.FindObjectsOfType<BtnIslandInfo>().First(b => b.oppInfo != null).GetComponent<tk2dUIItem>().Tap();
		Engine.FindPath("SceneOverworld/mPanelIslandInfo/mBtnAttack").GetComponent<tk2dUIItem>().Tap();
		Frames.Until(() => Application.loadedLevelName == "SceneRTSGameOffense", 5f, "offense scene");
		Frames.Until(() => !acc.shielded, 10f, "pregame");
		return opp;
	}

	public static void Touches(params Vector3[] worldPts)
	{
		Input.SetTouches(worldPts.Select((p, i) => new Touch { fingerId = i, position = Camera.main.WorldToScreenPoint(p), phase = TouchPhase.Moved }).ToArray());
		Engine.Step(Frames.DT);
	}

	/// <summary>Drags a unit from the units panel to the point, as a finger does.</summary>
	public static void Deploy(UNITS unit, Vector3 to)
	{
		tk2dUIItem item = Engine.FindPath(ROOT + "mPanelUnits/mContainer/" + unit).GetComponent<tk2dUIItem>();
		item.Press();
		for (int i = 0; i <= 10; i++) Touches(to + new Vector3(0, 0, 10 * (10 - i)));
		Touches();
		item.Release();
		Touches();
	}

	static void Kill(AbstractRTSObject obj)
	{
		obj.ApplyDamage(100000f);
	}

	static string Title()
	{
		return Engine.FindPath(ROOT + "mWndSummary/mLblTitle").GetComponent<tk2dTextMesh>().text;
	}

	static UnitBase[] Units(FACTION faction)
	{
		return Object.FindObjectsOfType<UnitBase>().Where(u => u.faction == faction).ToArray();
	}

	static int Infantry(string deployJson)
	{
		return CfgUnitDeployInfo.JsonDeserialize(deployJson).UnitCountGet(UNITS.INFANTRY);
	}

	[Fact]
	public void AWonAttackPaysTheRewardAndBonusAndSendsTheOpponentsLossesLogAndMyCasualties()
	{
		Account me;
		Account opp = Attack(3, out me);
		Deploy(UNITS.INFANTRY, new Vector3(300, 0, 0));
		Deploy(UNITS.INFANTRY, new Vector3(300, 0, 100));
		Assert.Equal("x1", Engine.FindPath(ROOT + "mPanelUnits/mContainer/INFANTRY/mLblCount").GetComponent<tk2dTextMesh>().text);
		Kill(Units(FACTION.OFFENSE)[0]);
		Kill(Units(FACTION.DEFENSE)[0]);
		Kill(Object.FindObjectOfType<UnitHQ>());
		Frames.Until(() => Title() == "VICTORY!", 5f, "victory");

		// mAtkWon: rp 10 * 40 / 10, vp 500 / 5 and xp 20; the defender bonus is infantry's cost 25 / 2
		Assert.Equal(new[] { 500 + 100 + 12, 10 + 40, 20 }, new[] { me.vp, me.rep, me.exp });
		// mDefLost against my new 50 rp: rp -(10 * 40 / 50), vp -500 / 5
		Assert.Equal(new[] { 400, 32, 0 }, new[] { opp.vp, opp.rep, opp.exp });
		DefenseLog log = DefenseLog.JsonDeserialize(opp.logs.Single());
		Assert.False(log.isWin);
		Assert.Equal("Me", log.opponentName);
		Assert.Equal(new[] { 2, 1 }, new[] { log.unitsDeployed[(int)UNITS.INFANTRY], log.unitsDestroyed[(int)UNITS.INFANTRY] });
		Assert.Equal(2, Infantry(me.deployOff));
		Assert.True(opp.shielded);
	}

	[Theory]
	[InlineData(1, "DEFEATED!")]
	[InlineData(3, "RETREAT!")]
	public void ALostOrRetreatedAttackTakesTheLossesAndPaysTheOpponent(int army, string title)
	{
		Account me;
		Account opp = Attack(army, out me);
		Deploy(UNITS.INFANTRY, new Vector3(300, 0, 0));
		Kill(Units(FACTION.OFFENSE)[0]);
		Frames.Run(2);
		tk2dUIItem endGame = Engine.FindPath(ROOT + "mBtnEndGame").GetComponent<tk2dUIItem>();
		if (army > 1) endGame.Tap();
		Frames.Until(() => Title() == title, 5f, title);
		// the end button, pressed again with the summary open, retreats no more
		endGame.Tap();
		Frames.Run(2);
		Assert.Equal(title, Title());

		// mAtkLost: rp -(5 * 10 / 40); mDefWon: rp 5 * 10 / 40 floored at 1, xp 10, vp 0 and the bonus 25 / 2
		Assert.Equal(new[] { 500, 9, 0 }, new[] { me.vp, me.rep, me.exp });
		Assert.Equal(new[] { 512, 41, 10 }, new[] { opp.vp, opp.rep, opp.exp });
		Assert.True(DefenseLog.JsonDeserialize(opp.logs.Single()).isWin);
		Assert.Equal(army - 1, Infantry(me.deployOff));
		Assert.Equal("1", Engine.FindPath(ROOT + "mWndSummary/RP").GetComponent<tk2dTextMesh>().text);
	}

	/// <summary>An air strike dragged from the units panel onto the opponent's base flies its pass
	/// over it, bombs it and is spent.</summary>
	[Fact]
	public void AnAirStrikeDraggedOntoTheBaseFliesOverItAndBombsIt()
	{
		Account me;
		Attack(1, out me, UNITS.AIR_F15);
		UnitHQ hq = Object.FindObjectOfType<UnitHQ>();
		UnitAirStrike strike = Object.FindObjectOfType<RtsUnitFacade>().airStrikeF15;
		Deploy(UNITS.AIR_F15, hq.position + new Vector3(10f, 0f, 10f));
		Assert.True(strike.unitJet.gameObject.activeSelf);
		Frames.Until(() => hq.hitPoints < 2000f, 15f, "bombs");
		Frames.Until(() => !strike.unitJet.gameObject.activeSelf, 15f, "pass done");
		Assert.False(strike.isTargetValid);
		Assert.Equal("x0", Engine.FindPath(ROOT + "mPanelUnits/mContainer/AIR_F15/mLblCount").GetComponent<tk2dTextMesh>().text);
	}

	/// <summary>Each unit type, made by the offense scene's factory a little beyond its range from an
	/// HQ by the shore (inland, or out at sea for ships) and sent at it as a drawn path sends it (a jet
	/// on its pass, the unarmed Chinook over it), gets there on its own surface or in the air and
	/// hits it with its own weapon: its table damage by its rating against structures; shot down, it
	/// leaves the field.</summary>
	[Theory]
	[InlineData(UNITS.TANK_BIONIX)] [InlineData(UNITS.TANK_LEOPARD)] [InlineData(UNITS.ARTILLERY_PRIMAS)]
	[InlineData(UNITS.INFANTRY)] [InlineData(UNITS.ROCKET_SOLDIER)] [InlineData(UNITS.SNIPER)] [InlineData(UNITS.COMMANDO)]
	[InlineData(UNITS.AIR_APACHE)] [InlineData(UNITS.AIR_CHINOOK)] [InlineData(UNITS.AIR_F15)] [InlineData(UNITS.AIR_F16)]
	[InlineData(UNITS.SEA_DIVERS)] [InlineData(UNITS.SEA_FEARLESS)] [InlineData(UNITS.SEA_VICTORY)] [InlineData(UNITS.SEA_FRIGATE)]
	[InlineData(UNITS.TANK_TERREX)] [InlineData(UNITS.ROCKET_ASTER)] [InlineData(UNITS.ROCKET_SPYDER)]
	[InlineData(UNITS.ROCKET_HIMARS)] [InlineData(UNITS.ARTILLERY_PEGASUS)] [InlineData(UNITS.BUGGY)]
	public void EveryUnitTypeReachesTheBaseAndHitsItWithItsOwnWeapon(UNITS type)
	{
		OverworldTests.LogIn(0, 5, 500);
		GlobalDataGame.Instance.playerInfoOpponentCur = new PlayerGameInfo(new PlayerInfo(9, "Opp", 0, 5), 500);
		Engine.LoadScene("SceneRTSGameOffense");
		RtsUnitFacade facade = Object.FindObjectOfType<RtsUnitFacade>();
		Vector3 hqPos = new Vector3(250f, 0f, 0f);
		UnitStructure hq = facade.StructureCreate(STRUCTURES.HQ, 1, hqPos, Vector3.zero);
		CfgUnitInfo info = GlobalDataGame.Instance.UnitInfoGet(type);
		bool sea = type >= UNITS.SEA_DIVERS && type <= UNITS.SEA_FRIGATE;
		Vector3 start = hqPos + new Vector3(sea ? info.mRange + 60f : -info.mRange - 60f, 0f, 0f);
		UnitBase unit = facade.UnitCreate(type, 1, FACTION.OFFENSE, start);
		Frames.Run(1);
		UnitController ctl = unit.GetComponent<UnitController>();
		Vector3[] path = { unit.position, hqPos };
		if (unit is UnitNPCJet) ((UnitNPCJet)unit).Engage(hqPos);
		else if (type == UNITS.AIR_CHINOOK) ctl.PathDrawnSet(path);
		else
		{
			ctl.targetDrawnTo = hq;
			ctl.PathDrawnToTarget(path);
		}
		Frames.Until(() => hq.hitPoints < 2000f || (unit.stateMoveCur == UnitBase.STATE_MOVE.IDLE && Vector3.Distance(unit.groundPos, hqPos) < 40f), 20f, "hit or arrival");

		float[] ratings = { 0f, 0.9f, 1f, 1.1f };
		Assert.Equal(2000f - info.AttrLvlGet(1).mDmgPerShot * ratings[(int)info.DamageRatingGet(UNIT_CATEGORY.STRUCTURE)], hq.hitPoints, 2);
		Assert.True(Vector3.Distance(start, unit.position) > 20f, "moved");
		bool air = unit.tag == "UNIT_AIR";
		Assert.Equal(air, unit.position.y > 50f);
		RaycastHit hit;
		Assert.True(air || Physics.Raycast(unit.position + Vector3.up * 50f, Vector3.down, out hit, 100f, (1 << 4) | (1 << 8)) && hit.collider.gameObject.layer == (sea ? 4 : 8));
		Kill(unit);
		Frames.Until(() => unit == null, 3f, "shot down");
		Assert.Empty(facade.unitsAll);
	}
}
