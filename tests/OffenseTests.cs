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

	/// <summary>Me with an army of infantry, an opponent with an HQ and an infantry; attacks from
	/// the overworld and waits for the pregame.</summary>
	static Account Attack(int army, out Account me)
	{
		Account opp = Server.Seed("opp", "Opp", 0, 40, 500, LAYOUT);
		Account acc = Server.Seed("email3", "Me", 0, 10, 500);
		CfgUnitDeployInfo deploy = CfgUnitDeployInfo.defaultInfo;
		deploy.UnitCountSet(UNITS.INFANTRY, army);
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
		tk2dUIItem item = Engine.FindPath(ROOT + "mPanelUnits/" + unit).GetComponent<tk2dUIItem>();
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
		Assert.Equal("x1", Engine.FindPath(ROOT + "mPanelUnits/INFANTRY/mLblCount").GetComponent<tk2dTextMesh>().text);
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
		if (army > 1) Engine.FindPath(ROOT + "mBtnEndGame").GetComponent<tk2dUIItem>().Tap();
		Frames.Until(() => Title() == title, 5f, title);

		// mAtkLost: rp -(5 * 10 / 40); mDefWon: rp 5 * 10 / 40 floored at 1, xp 10, vp 0 and the bonus 25 / 2
		Assert.Equal(new[] { 500, 9, 0 }, new[] { me.vp, me.rep, me.exp });
		Assert.Equal(new[] { 512, 41, 10 }, new[] { opp.vp, opp.rep, opp.exp });
		Assert.True(DefenseLog.JsonDeserialize(opp.logs.Single()).isWin);
		Assert.Equal(army - 1, Infantry(me.deployOff));
		Assert.Equal("1", Engine.FindPath(ROOT + "mWndSummary/RP").GetComponent<tk2dTextMesh>().text);
	}
}
