/*
 * Runs end-to-end UI tests of the home base scene against the game server. Each test seeds an
 * Account, then Base waits for the game info and loads the scene with its intro. The tests drive
 * the scene through helpers that find objects by path under ROOT, tap tk2d UI items, fake touches
 * at world points and read label text. Each test then checks what the game saved back into the
 * Account, or the state of the scene.
 */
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
	/// <summary>
	/// Find prefixes this to every path, so the paths in the tests are relative to the scene root.
	/// </summary>
	const string ROOT = "SceneRTSGameDefense/";

	/// <summary>
	/// xUnit makes a new instance per test, so the engine and the modal window list start empty
	/// each time.
	/// </summary>
	public HomeBaseTests()
	{
		Engine.Reset();
		WndModal.ModalListClear();
	}

	/// <summary>The account of the web sign-in id as a first start leaves it: 2 infantry trained (as
	/// the default layout places), all at level 1; or infantryDef and gunDef for defense.</summary>
	static Account Seed(int vp = 2000, int exp = 0, int infantryDef = 2, int gunDef = 0)
	{
		Account acc = Server.Seed("email3", "Me", exp, 10, vp);
		// deployOff is serialized before the defense counts change, so the attack army keeps the
		// default counts and only deployDef gets infantryDef and gunDef.
		CfgUnitDeployInfo deploy = CfgUnitDeployInfo.defaultInfo;
		acc.deployOff = deploy.JsonSerialize();
		deploy.UnitCountSet(UNITS.INFANTRY, infantryDef);
		deploy.StructureCountSet(STRUCTURES.MACHINE_GUN, gunDef);
		acc.deployDef = deploy.JsonSerialize();
		acc.upgInfo = CfgUpgradeProgress.defaultProgress.JsonSerialize();
		return acc;
	}

	/// <summary>Logs in, loads the game data and then the base, and waits for its intro.</summary>
	static void Base()
	{
		bool loaded = false;
		// Subscribes before stepping, then steps for at most 5 s until the handler sets the flag.
		NetworkMgrOB2.Instance.mOnGameInfoLoaded += () => loaded = true;
		Frames.Until(() => loaded, 5, "game info");
		Engine.LoadScene("SceneRTSGameDefense");
		// 1.6 s of frames lets the base's intro finish before any tap.
		Frames.RunSeconds(1.6f);
	}

	static GameObject Find(string path)
	{
		GameObject go = Engine.FindPath(ROOT + path);
		// Fails with the path as the message, so a missing object is named in the failure.
		Assert.True(go != null, path);
		return go;
	}

	static void Tap(string path)
	{
		// Tap returns false when the item refuses the tap, which the locked-unit test relies on.
		// Two frames then let the response run.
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
		// Projects each world point to the screen through the main camera and gives finger i the
		// i-th point, all in phase Moved. One frame is stepped per call, and a call with no points
		// lifts every finger.
		Input.SetTouches(worldPts.Select((p, i) => new Touch { fingerId = i, position = Camera.main.WorldToScreenPoint(p), phase = TouchPhase.Moved }).ToArray());
		Engine.Step(Frames.DT);
	}

	static void TapWorld(Vector3 pt)
	{
		// One frame touching the point, then two frames with no touch, so the release is seen.
		Touches(pt);
		Touches();
		Touches();
	}

	/// <summary>Drags from the units panel button to the point, as a finger does.</summary>
	static void Place(string btn, Vector3 to)
	{
		tk2dUIItem item = Find("mPanelUnits/mContainer/" + btn).GetComponent<tk2dUIItem>();
		item.Press();
		// Eleven frames of dragging: i = 0 starts 100 units beyond the target in z, and i = 10
		// lands on it.
		for (int i = 0; i <= 10; i++) Touches(to + new Vector3(0, 0, 10 * (10 - i)));
		Touches();
		item.Release();
		Touches();
	}

	static string Name(PanelLeaderboardInfo row)
	{
		return row.transform.Find("mLblName").GetComponent<tk2dTextMesh>().text;
	}

	static CfgUnitDeployInfo Deploy(string json)
	{
		return CfgUnitDeployInfo.JsonDeserialize(json);
	}

	[Fact]
	public void SavedLayoutLoadsIntoUnitsAndStructuresWithTheirStance()
	{
		// 3 infantry and 1 gun trained. The layout, with single-quoted JSON, places the HQ, the
		// gun and one infantry unit on HOLD.
		Account acc = Seed(infantryDef: 3, gunDef: 1);
		acc.layout = "{'terrainId':0,'structs':[{'mType':'HQ','mPos':{'x':50,'y':0,'z':50},'mRot':{'x':0,'y':90,'z':0}},"
			+ "{'mType':'MACHINE_GUN','mPos':{'x':-100,'y':0,'z':100},'mRot':{'x':0,'y':0,'z':0}}],"
			+ "'units':[{'type':'INFANTRY','pos':{'x':-100,'y':0,'z':0},'rot':{'x':0,'y':0,'z':0},'mStance':'HOLD'}]}";
		Base();

		// Single fails unless exactly one UnitBase exists.
		UnitBase unit = Object.FindObjectsOfType<UnitBase>().Single();
		Assert.Equal(-100f, unit.position.x, 1);
		Assert.Equal(UnitBehaviourDefend.STANCE.HOLD, unit.GetComponent<UnitBehaviourDefend>().stance);
		UnitHQ hq = Object.FindObjectOfType<UnitHQ>();
		Assert.Equal(new Vector3(50, 0, 50), hq.position);
		Assert.Equal(90f, hq.transform.eulerAngles.y, 1);
		// 3 trained, 1 placed
		Assert.Equal("x2", Text("mPanelUnits/mContainer/INFANTRY/mLblCount"));
		Assert.Equal("x0", Text("mPanelUnits/mContainer/MACHINE_GUN/mLblCount"));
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
		// Two units from the default layout plus the one just placed, which is last at index 2.
		Assert.Equal(3, saved.units.Count);
		Assert.Equal(-100f, saved.units[2].pos.z, 0);
		Assert.Equal("x0", Text("mPanelUnits/mContainer/INFANTRY/mLblCount"));

		// Tapping the placed unit selects it and opens its info panel.
		TapWorld(new Vector3(-150, 0, -100));
		Assert.True(Find("mPanelUnitInfo").activeSelf);
		UnitBase unit = Object.FindObjectsOfType<UnitBase>().Single(u => u.position.x < -100);
		Tap("mPanelStance/Stances/AGGRESIVE");
		Assert.Equal(UnitBehaviourDefend.STANCE.AGGRESIVE, unit.GetComponent<UnitBehaviourDefend>().stance);
		tk2dUIItem rotate = Find("mPanelUnitInfo/mBtnRotL").GetComponent<tk2dUIItem>();
		// Holding rotate-left for 0.5 s is expected to turn the unit to between 40 and 50 degrees.
		rotate.Press();
		Frames.RunSeconds(0.5f);
		rotate.Release();
		Assert.InRange(unit.transform.eulerAngles.y, 40f, 50f);
		// Removing stores the unit back: the layout drops to 2 units, the count shows x1 and the
		// panel closes.
		Tap("mPanelUnitInfo/mBtnRemove");
		Assert.Equal(2, CfgDefenseLayout.JsonDeserialize(acc.layout).units.Count);
		Assert.Equal(2, Object.FindObjectsOfType<UnitBase>().Length);
		Assert.Equal("x1", Text("mPanelUnits/mContainer/INFANTRY/mLblCount"));
		Assert.False(Find("mPanelUnitInfo").activeSelf);
	}

	[Fact]
	public void TheUnitsPanelHidesAndShowsAgain()
	{
		Seed();
		Base();
		GameObject container = Find("mPanelUnits/mContainer");
		tk2dUIItem show = Find("mPanelUnits/mBtnShow").GetComponent<tk2dUIItem>();
		// The show button is untouchable while the panel is out, and the reverse once it hides.
		Assert.False(show.canTouch);

		Tap("mPanelUnits/mContainer/mBtnHide");
		Frames.RunSeconds(1);
		Assert.False(container.activeSelf);
		Assert.True(show.canTouch);

		Tap("mPanelUnits/mBtnShow");
		Frames.RunSeconds(1);
		Assert.True(container.activeSelf);
		Assert.False(show.canTouch);
	}

	[Fact]
	public void ADragFromTheUnitsPanelThatEndsBackOnItPlacesNothing()
	{
		Seed(infantryDef: 3);
		Base();
		tk2dUIItem item = Find("mPanelUnits/mContainer/INFANTRY").GetComponent<tk2dUIItem>();
		// from the button up over the island, then back down onto the panel where it covers the
		// island's south shore
		Vector2 button = tk2dUIManager.Instance.UICamera.WorldToScreenPoint(item.transform.position);
		Vector2 island = Camera.main.WorldToScreenPoint(new Vector3(-100, 0, -100));
		Vector2 panel = Camera.main.WorldToScreenPoint(new Vector3(0, 0, -195));
		item.Press();
		for (int i = 0; i <= 20; i++)
		{
			// Frames 0 to 10 move from the button to the island, and 11 to 20 move from the island
			// back down onto the panel.
			Input.SetTouches(new Touch { position = i <= 10 ? Vector2.Lerp(button, island, i / 10f) : Vector2.Lerp(island, panel, (i - 10) / 10f), phase = TouchPhase.Moved });
			Engine.Step(Frames.DT);
		}
		Touches();
		item.Release();
		Touches();
		Assert.Equal(2, Object.FindObjectsOfType<UnitBase>().Length);
		Assert.Equal("x1", Text("mPanelUnits/mContainer/INFANTRY/mLblCount"));
	}

	[Fact]
	public void TrainingSpendsVpAndSavesTheArmyUnlessVpOrSpaceIsShort()
	{
		// level 3, where the Bionix unlocks
		Account acc = Seed(vp: 200, exp: 300, infantryDef: 19);
		Base();

		Tap("mBtnTrainingDef");
		Tap("mWndUnitTrainingDef/INFANTRY/mUnlocked/mBtnUnit");
		Assert.Equal(175, acc.vp);
		Assert.Equal(20, Deploy(acc.deployDef).UnitCountGet(UNITS.INFANTRY));
		Assert.Equal("Capacity: 20/20", Text("mWndUnitTrainingDef/mLblCapacity"));
		Tap("mWndUnitTrainingDef/INFANTRY/mUnlocked/mBtnUnit");
		Assert.True(Notice("Not enough unit space!"));
		Assert.Equal(175, acc.vp);

		Tap("mBtnTrainingOff");
		Tap("mWndUnitTrainingOff/TANK_BIONIX/mUnlocked/mBtnUnit");
		Assert.Equal(25, acc.vp);
		Assert.Equal(1, Deploy(acc.deployOff).UnitCountGet(UNITS.TANK_BIONIX));
		Tap("mWndUnitTrainingOff/TANK_BIONIX/mUnlocked/mBtnUnit");
		Assert.True(Notice("Not enough Victory Points!"));
		Assert.Equal(1, Deploy(acc.deployOff).UnitCountGet(UNITS.TANK_BIONIX));
		Assert.Equal(25, acc.vp);
	}

	[Fact]
	public void AFirstStartOffersNoHqToTrainOrPlaceAndALockedUnitCannotBeTrained()
	{
		Account acc = Seed();
		Base();
		Assert.Null(Engine.FindPath(ROOT + "mPanelUnits/mContainer/HQ"));
		Assert.DoesNotContain(Find("mPanelUnits").GetComponentsInChildren<tk2dTextMesh>(), l => l.text.StartsWith("x-"));

		Tap("mBtnTrainingDef");
		Assert.Null(Engine.FindPath(ROOT + "mWndUnitTrainingDef/HQ"));
		Assert.Equal("25", Text("mWndUnitTrainingDef/INFANTRY/mUnlocked/mLblCost"));
		// the Leopard unlocks at level 8: its unlock level shows instead of its cost and add button
		Assert.True(Find("mWndUnitTrainingDef/TANK_LEOPARD/mLocked/mLblUnlock").activeInHierarchy);
		Assert.Equal("Unlock at \nLevel 8", Text("mWndUnitTrainingDef/TANK_LEOPARD/mLocked/mLblUnlock"));
		// A locked unit's button refuses the tap, and neither VP nor the army changes.
		Assert.False(Find("mWndUnitTrainingDef/TANK_LEOPARD/mUnlocked/mBtnUnit").GetComponent<tk2dUIItem>().Tap());
		Frames.Run(2);
		Assert.Equal(2000, acc.vp);
		Assert.Equal(0, Deploy(acc.deployDef).UnitCountGet(UNITS.TANK_LEOPARD));
	}

	[Fact]
	public void UpgradeSpendsVpAndSavesTheLevelAndResetSetsAllBackToOne()
	{
		Account acc = Seed();
		Base();

		Tap("mBtnUpgrading");
		// The first upgrade costs 100 (2000 to 1900), and the label then shows the next cost, 200.
		Tap("mWndUnitUpgrade/INFANTRY/mUnlocked/mBtnUnit");
		Tap("mWndUnitUpgrade/mUpgradeInfo/UPGRADE");
		Assert.Equal(1900, acc.vp);
		Assert.Equal(2, CfgUpgradeProgress.JsonDeserialize(acc.upgInfo).UpgradeLvlCurGet(UNITS.INFANTRY));
		Assert.True(Notice("Infantry Upgraded to Level 2"));
		Assert.Equal("200", Text("mWndUnitUpgrade/INFANTRY/mUnlocked/mLblCost"));

		// At the last level the button reads "Max", as when the window opens.
		Frames.RunSeconds(1.1f);
		Tap("mWndUnitUpgrade/INFANTRY/mUnlocked/mBtnUnit");
		Tap("mWndUnitUpgrade/mUpgradeInfo/UPGRADE");
		Assert.Equal(3, CfgUpgradeProgress.JsonDeserialize(acc.upgInfo).UpgradeLvlCurGet(UNITS.INFANTRY));
		Assert.Equal("Max", Text("mWndUnitUpgrade/INFANTRY/mUnlocked/mLblCost"));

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

		// the selected HQ offers its info but cannot be stored
		TapWorld(Vector3.zero);
		Assert.False(Find("mPanelUnitInfo/mBtnRemove").activeSelf);
		Tap("mPanelUnitInfo/mBtnInfo");
		Assert.Equal("Health: 2000^c0f0f +600", Text("mWndHQInfo/HP"));
		Assert.StartsWith("Attack Force capacity: 20", Text("mWndHQInfo/CAPACITY_OFF"));
		Assert.StartsWith("VP generation per hour: 200", Text("mWndHQInfo/VP_GEN_RATE"));
	}

	[Fact]
	public void CollectingHqVpAddsTheAccruedAmountUnderTheCapsAndSavesTheDate()
	{
		// level 1: 200 VP an hour up to 1,000 waiting, 2,000 held at most
		Account acc = Seed(vp: 1500);
		acc.date = DateTimeElapsed.DateAddHour(DateTimeElapsed.DateUtcNowGet(), -10);
		Base();
		Assert.Equal("1,000", Text("mBtnRescHQVp/mLbl"));
		Tap("mBtnRescHQVp");
		Assert.Equal(2000, acc.vp);
		Assert.True(DateTimeElapsed.DateElapsedHours(acc.date) < 0.01);
		Assert.Equal("0", Text("mBtnRescHQVp/mLbl"));
	}

	[Fact]
	public void LevelUpRaisesAndSavesTheHqLevel()
	{
		Account acc = Seed();
		Base();
		int exp = 0;
		while (PlayerInfo.LevelGet(exp) < 4) exp += 10;
		GlobalDataGame.Instance.MyExpUpdate(exp);
		Frames.Run(2);

		Assert.Equal(exp, acc.exp);
		Assert.Equal(2, CfgUpgradeProgress.JsonDeserialize(acc.upgInfo).UpgradeLvlCurGet(STRUCTURES.HQ));
		Assert.Equal(2600f, Object.FindObjectOfType<UnitHQ>().hitPoints);
		Assert.True(Notice("Level Up!"));
	}

	[Fact]
	public void DefenseLogOpensTheDetailOfTheTappedRowAndClearEmptiesItOnTheServer()
	{
		Account acc = Seed();
		// The null name stores an unparseable entry, so only Ann and Bob become rows, and rows[1]
		// is Bob.
		foreach (string name in new[] { "Ann", null, "Bob" })
		{
			DefenseLog log = new DefenseLog(name, 3, name == "Ann", 100, 10, 5);
			log.UnitDeployedSet(UNITS.INFANTRY, 4);
			acc.logs.Add(name == null ? "not a log" : log.JsonSerialize());
		}
		Base();

		Tap("mBtnDefenseLog");
		PanelDefenseEntry[] rows = Find("mWndDefLog").GetComponentsInChildren<PanelDefenseEntry>();
		Assert.Equal(2, rows.Length);
		rows[1].GetComponent<tk2dUIItem>().Tap();
		Frames.Run(2);
		Assert.Equal("Bob", Text("mWndDefLog/mWndDetail/mLblOppName"));
		Assert.Equal("Our base was raided by", Text("mWndDefLog/mWndDetail/mLblHeading"));
		Frames.RunSeconds(1.1f);
		Tap("mWndDefLog/mWndDetail/CLOSE");
		Frames.RunSeconds(1.1f);

		// Clearing empties the logs on the server and in the list, and shows the empty label.
		Tap("mWndDefLog/CLEAR");
		Assert.Empty(acc.logs);
		Assert.True(Find("mWndDefLog/mLblEmpty").activeSelf);
		Assert.Equal(0, Find("mWndDefLog/mScrollArea").GetComponent<ScrollAreaDefenseLog>().entryCount);
	}

	[Fact]
	public void LeaderboardListsPlayersByRepAndVisitLoadsTheirLayoutForTheScout()
	{
		Seed();
		// The expected order follows the fourth Seed argument, descending: 900, 500, then 10 for
		// the player, whose own row has no Visit button.
		Server.Seed("p1", "Ace", 0, 900, 0, "{'terrainId':0,'structs':[],'units':[]}");
		Server.Seed("p2", "Bee", 0, 500);
		Base();

		Tap("mBtnLeaderboard");
		Frames.Run(2);
		PanelLeaderboardInfo[] rows = Find("mWndLeaderboard").GetComponentsInChildren<PanelLeaderboardInfo>();
		Assert.Equal(new[] { "Ace", "Bee", "Me" }, rows.Select(Name));
		Assert.False(rows[2].transform.Find("mBtnVisit").gameObject.activeSelf);

		rows[0].transform.Find("mBtnVisit").GetComponent<tk2dUIItem>().Tap();
		// Visiting loads the scout scene with the opponent's layout JSON unchanged and the
		// visiting flag set.
		Frames.Until(() => Application.loadedLevelName == "SceneRTSGameScout", 3, "scout scene");
		GlobalDataGame gdg = GlobalDataGame.Instance;
		Assert.Equal("{'terrainId':0,'structs':[],'units':[]}", gdg.cfgOppLayoutJson);
		Assert.True(gdg.isVisiting);
		Assert.Equal("Ace", gdg.playerInfoOpponentCur.info.name);
	}

	[Fact]
	public void FriendsLeaderboardPairsFriendsWithTheirSocialNamesOnce()
	{
		Seed();
		Server.Seed("email1", "Ace", 0, 300);
		Server.Seed("email2", "Bee", 0, 700);
		Server.Seed("stranger", "Cid", 0, 800);
		// Signs in to social before the base loads. The stranger is left out, and switching
		// FRIENDS, GLOBAL, FRIENDS must not list anyone twice. Index 1 picks the second scroll
		// area.
		OB2Social.Instance.Authenticate((ok, msg) => { });
		Base();

		Tap("mBtnLeaderboard");
		Frames.RunSeconds(1.1f);
		Tap("mWndLeaderboard/mToggleGroup/FRIENDS");
		Frames.Run(2);
		Tap("mWndLeaderboard/mToggleGroup/GLOBAL");
		Tap("mWndLeaderboard/mToggleGroup/FRIENDS");
		Frames.Run(2);
		ScrollAreaLeaderboard friends = Find("mWndLeaderboard").GetComponentsInChildren<ScrollAreaLeaderboard>()[1];
		Assert.Equal(new[] { "JohnDoeFriend2", "JohnDoeFriend0", "JohnDoe" }, friends.GetComponentsInChildren<PanelLeaderboardInfo>().Select(Name));
	}

	[Fact]
	public void SettingsMuteTogglesPersistInPlayerPrefs()
	{
		Seed();
		Base();
		Tap("mBtnSettings");
		// Toggling music mutes it (BGMM 1) and leaves sound effects on (SFXM 0). The next two taps
		// swap both.
		Tap("mWndSettings/mToggleBgm");
		Assert.Equal(1, PlayerPrefs.GetInt("BGMM"));
		Assert.Equal(0, PlayerPrefs.GetInt("SFXM"));
		Tap("mWndSettings/mToggleSfx");
		Tap("mWndSettings/mToggleBgm");
		Assert.Equal(0, PlayerPrefs.GetInt("BGMM"));
		Assert.Equal(1, PlayerPrefs.GetInt("SFXM"));
	}

	[Fact]
	public void TooltipShowsItsTextAndATouchElsewhereOrACameraPanDismissesIt()
	{
		Seed();
		Base();
		Tap("mProgressBarVp/Icon");
		ToolTipGlobal tip = ToolTipGlobal.Instance;
		Assert.True(tip.gameObject.activeSelf);
		Assert.StartsWith("Victory Points", tip.GetComponentInChildren<tk2dTextMesh>().text);
		Frames.RunSeconds(1.1f);
		TapWorld(new Vector3(100, 0, -100));
		Frames.RunSeconds(1.1f);
		Assert.False(tip.gameObject.activeSelf);

		Tap("mProgressBarVp/Icon");
		Frames.RunSeconds(1.1f);

		// Two fingers 50 units apart move together from x = 0 to 100 over 11 frames. This pans the
		// camera, which must dismiss the tooltip.
		for (int x = 0; x <= 100; x += 10) Touches(new Vector3(x, 0, 0), new Vector3(x + 50, 0, 0));
		Touches();
		Frames.RunSeconds(1.1f);
		Assert.False(tip.gameObject.activeSelf);
	}
}
