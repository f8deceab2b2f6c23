using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The home base: scene SceneRTSGameDefense loaded from its description after the game data and a
/// logged-in NetworkMgrSfs, as the splash screen leaves them, with the server stand-in behind.
/// </summary>
public class HomeBaseTests
{
	const string ROOT = "SceneRTSGameDefense/";

	public HomeBaseTests()
	{
		Engine.Reset();
		WndModal.ModalListClear();
	}

	/// <summary>The account of the web sign-in id: 2 infantry (as the default layout places) and the
	/// HQ trained, all at level 1.</summary>
	static Account Seed(int vp = 2000, int exp = 0, int infantryDef = 2)
	{
		Account acc = Server.Seed("email3", "Me", exp, 10, vp);
		CfgUnitDeployInfo deploy = CfgUnitDeployInfo.defaultInfo;
		deploy.StructureCountSet(STRUCTURES.HQ, 1);
		acc.deployOff = deploy.JsonSerialize();
		deploy.UnitCountSet(UNITS.INFANTRY, infantryDef);
		acc.deployDef = deploy.JsonSerialize();
		acc.upgInfo = CfgUpgradeProgress.defaultProgress.JsonSerialize();
		return acc;
	}

	/// <summary>Logs in, loads the game data and then the base, and waits for its intro.</summary>
	static void Base()
	{
		bool loaded = false;
		NetworkMgrOB2.Instance.mOnGameInfoLoaded += () => loaded = true;
		Frames.Until(() => loaded, 5, "game info");
		Engine.LoadScene("SceneRTSGameDefense");
		Frames.RunSeconds(1.6f);
	}

	static GameObject Find(string path)
	{
		GameObject go = Engine.FindPath(ROOT + path);
		Assert.True(go != null, path);
		return go;
	}

	static void Tap(string path)
	{
		Assert.True(Find(path).GetComponent<tk2dUIItem>().Tap(), path);
		Frames.Run(2);
	}

	static string Text(string path)
	{
		return Find(path).GetComponent<tk2dTextMesh>().text;
	}

	static bool Notice(string text)
	{
		return Notifier.Instance.GetComponentsInChildren<tk2dTextMesh>().Any(l => l.text == text);
	}

	static void Touches(params Vector3[] worldPts)
	{
		Input.SetTouches(worldPts.Select((p, i) => new Touch { fingerId = i, position = Camera.main.WorldToScreenPoint(p), phase = TouchPhase.Moved }).ToArray());
		Engine.Step(Frames.DT);
	}

	static void TapWorld(Vector3 pt)
	{
		Touches(pt);
		Touches();
		Touches();
	}

	/// <summary>Drags from the units panel button to the point, as a finger does.</summary>
	static void Place(string btn, Vector3 to)
	{
		tk2dUIItem item = Find("mPanelUnits/" + btn).GetComponent<tk2dUIItem>();
		item.Press();
		for (int i = 0; i <= 10; i++) Touches(to + new Vector3(0, 0, 10 * (10 - i)));
		Touches();
		item.Release();
		Touches();
	}

	static CfgUnitDeployInfo Deploy(string json)
	{
		return CfgUnitDeployInfo.JsonDeserialize(json);
	}

	[Fact]
	public void SavedLayoutLoadsIntoUnitsAndStructuresWithTheirStance()
	{
		Account acc = Seed(infantryDef: 3);
		acc.layout = "{'terrainId':0,'structs':[{'mType':'HQ','mPos':{'x':50,'y':0,'z':50},'mRot':{'x':0,'y':90,'z':0}}],"
			+ "'units':[{'type':'INFANTRY','pos':{'x':-100,'y':0,'z':0},'rot':{'x':0,'y':0,'z':0},'mStance':'HOLD'}]}";
		Base();

		UnitBase unit = Object.FindObjectsOfType<UnitBase>().Single();
		Assert.Equal(-100f, unit.position.x, 1);
		Assert.Equal(UnitBehaviourDefend.STANCE.HOLD, unit.GetComponent<UnitBehaviourDefend>().stance);
		UnitHQ hq = Object.FindObjectOfType<UnitHQ>();
		Assert.Equal(new Vector3(50, 0, 50), hq.position);
		Assert.Equal(90f, hq.transform.eulerAngles.y, 1);
		// 3 trained, 1 placed
		Assert.Equal("x2", Text("mPanelUnits/INFANTRY/mLblCount"));
		Assert.Equal("x0", Text("mPanelUnits/HQ/mLblCount"));
	}

	[Fact]
	public void PlacingAndStoringAUnitSavesTheLayout()
	{
		Account acc = Seed(infantryDef: 3);
		Base();
		Assert.Null(acc.layout);

		// not into the drop zone
		Place("INFANTRY", new Vector3(250, 0, -100));
		Assert.Null(acc.layout);
		Place("INFANTRY", new Vector3(-150, 0, -100));
		CfgDefenseLayout saved = CfgDefenseLayout.JsonDeserialize(acc.layout);
		Assert.Equal(3, saved.units.Count);
		Assert.Equal(-100f, saved.units[2].pos.z, 0);
		Assert.Equal("x0", Text("mPanelUnits/INFANTRY/mLblCount"));

		TapWorld(new Vector3(-150, 0, -100));
		Assert.True(Find("mPanelUnitInfo").activeSelf);
		Tap("mPanelUnitInfo/mBtnRemove");
		Assert.Equal(2, CfgDefenseLayout.JsonDeserialize(acc.layout).units.Count);
		Assert.Equal(2, Object.FindObjectsOfType<UnitBase>().Length);
		Assert.Equal("x1", Text("mPanelUnits/INFANTRY/mLblCount"));
		Assert.False(Find("mPanelUnitInfo").activeSelf);
	}

	[Fact]
	public void TrainingSpendsVpAndSavesTheArmyUnlessVpOrSpaceIsShort()
	{
		Account acc = Seed(vp: 200, infantryDef: 19);
		Base();

		Tap("mBtnTrainingDef");
		Tap("mWndUnitTrainingDef/INFANTRY/mBtnUnit");
		Assert.Equal(175, acc.vp);
		Assert.Equal(20, Deploy(acc.deployDef).UnitCountGet(UNITS.INFANTRY));
		Assert.Equal("Capacity: 20/20", Text("mWndUnitTrainingDef/mLblCapacity"));
		Tap("mWndUnitTrainingDef/INFANTRY/mBtnUnit");
		Assert.True(Notice("Not enough unit space!"));
		Assert.Equal(175, acc.vp);

		Tap("mBtnTrainingOff");
		Tap("mWndUnitTrainingOff/TANK_BIONIX/mBtnUnit");
		Assert.Equal(25, acc.vp);
		Assert.Equal(1, Deploy(acc.deployOff).UnitCountGet(UNITS.TANK_BIONIX));
		Tap("mWndUnitTrainingOff/TANK_BIONIX/mBtnUnit");
		Assert.True(Notice("Not enough Victory Points!"));
		Assert.Equal(1, Deploy(acc.deployOff).UnitCountGet(UNITS.TANK_BIONIX));
		Assert.Equal(25, acc.vp);
	}

	[Fact]
	public void UpgradeSpendsVpAndSavesTheLevelAndResetSetsAllBackToOne()
	{
		Account acc = Seed();
		Base();

		Tap("mBtnUpgrading");
		Tap("mWndUnitUpgrade/INFANTRY/mBtnUnit");
		Tap("mWndUnitUpgrade/mUpgradeInfo/UPGRADE");
		Assert.Equal(1900, acc.vp);
		Assert.Equal(2, CfgUpgradeProgress.JsonDeserialize(acc.upgInfo).UpgradeLvlCurGet(UNITS.INFANTRY));
		Assert.True(Notice("Infantry Upgraded to Level 2"));

		Tap("mBtnUpgradeReset");
		Assert.Equal(1, CfgUpgradeProgress.JsonDeserialize(acc.upgInfo).UpgradeLvlCurGet(UNITS.INFANTRY));
	}

	[Fact]
	public void InfoWindowsShowTheTableValuesOfTheLevel()
	{
		Seed();
		Base();

		Tap("mBtnTrainingDef");
		Tap("mWndUnitTrainingDef/SNIPER/mBtnInfo");
		Assert.Equal("Health: 70", Text("mWndUnitInfo/HP"));
		Assert.Equal("Vs Infantry: ^c0f0f Superb", Text("mWndUnitInfo/INFANTRY"));
		Frames.RunSeconds(1.1f);
		Tap("mWndUnitInfo/CLOSE");
		Tap("mWndUnitTrainingDef/CLOSE");
		Frames.RunSeconds(1.1f);

		TapWorld(Vector3.zero);
		Tap("mPanelUnitInfo/mBtnInfo");
		Assert.Equal("Health: 2000^c0f0f +600", Text("mWndHQInfo/HP"));
		Assert.StartsWith("Attack Force capacity: 20", Text("mWndHQInfo/CAPACITY_OFF"));
		Assert.StartsWith("VP generation per hour: 200", Text("mWndHQInfo/VP_GEN_RATE"));
	}
}
