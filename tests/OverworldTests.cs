/*
 * Tests the overworld map for a logged-in player: opponent islands, scan cost, the attack and
 * scout panel, the music on the way home, and the choice of campaign mission. LogIn seeds the
 * player's account on the Server and blocks until NetworkMgrOB2 reports that game info has loaded,
 * so accounts seeded before it differ from those seeded after. The helpers Open, Tap and Text
 * resolve paths under SceneOverworld, and Players returns the base-player islands in a stable
 * order so that tests can index them.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The overworld map (SceneOverworld from its scene description) with the player logged in to the
/// game server stand-in through NetworkMgrSfs.
/// </summary>
public class OverworldTests
{
	public OverworldTests()
	{
		// xUnit creates an instance for each test, so each test starts from a reset engine and
		// server state.
		Engine.Reset();
	}

	/// <summary>Logs in as the account NetworkMgrSfs signs in with and loads its game data.</summary>
	public static Account LogIn(int exp, int rep, int vp)
	{
		// The account is seeded before the wait, and the returned Account is the live record the
		// tests later check, for example me.vp after a scan.
		Account me = Server.Seed("email3", "Me", exp, rep, vp);
		bool loaded = false;
		NetworkMgrOB2.Instance.mOnGameInfoLoaded += () => loaded = true;
		// Frames.Until gives up after 5 seconds, using the label to say what was awaited.
		Frames.Until(() => loaded, 5f, "game info");
		return me;
	}

	static void Open()
	{
		Engine.LoadScene("SceneOverworld");
		// Two frames let the scene's startup run before any paths are looked up.
		Frames.Run(2);
	}

	static void Tap(string path)
	{
		// Tap reports whether the item took the tap, and the path is the failure message, so a
		// missed button names itself.
		Assert.True(Engine.FindPath("SceneOverworld/" + path).GetComponent<tk2dUIItem>().Tap(), path);
	}

	static string Text(string path)
	{
		return Engine.FindPath("SceneOverworld/" + path).GetComponent<tk2dTextMesh>().text;
	}

	static BtnIslandInfo[] Players()
	{
		// Sorting by name keeps indexes stable across calls; Players()[3] relies on this.
		return Object.FindObjectsOfType<BtnIslandInfo>().Where(b => b.type == BtnIslandInfo.TYPE.BASE_PLAYER).OrderBy(b => b.name).ToArray();
	}

	[Fact]
	public void ScanCostsTheScanVpTimesLevelAndFillsThePlayerIslandsWithOtherAccounts()
	{
		Server.Seed("a", "Alpha");
		Server.Seed("b", "Bravo");
		Account me = LogIn(0, 1, 500);
		// Charlie is seeded after login, so it appears on the islands only after the scan.
		Server.Seed("c", "Charlie");
		Open();
		Assert.Equal(new[] { "Alpha", "Bravo" }, Players().Where(b => b.oppInfo != null).Select(b => b.oppInfo.info.name).OrderBy(n => n));

		// The cost grows with the player's level, and the label must show the same number the
		// server charges.
		int cost = Server.scanCost * GlobalDataGame.Instance.playerInfoMine.level;
		Assert.Equal(cost.ToString(), Text("mLblScanCost"));
		Tap("mBtnScan");
		// The charge reaches the client asynchronously, so the test waits on the client's victory
		// points before checking the server account.
		Frames.Until(() => GlobalDataGame.Instance.victoryPts == 500 - cost, 2f, "scan paid");
		Assert.Equal(500 - cost, me.vp);
		Assert.Equal(new[] { "Alpha", "Bravo", "Charlie" }, Players().Where(b => b.oppInfo != null).Select(b => b.oppInfo.info.name).OrderBy(n => n));
		// With only three other accounts, the fourth island stays empty.
		Assert.Null(Players()[3].oppInfo);
	}

	[Fact]
	public void IslandPanelPreviewsTheAttackRewardFromTheServerFormulas()
	{
		Server.Seed("opp", "Opp", 0, 40, 500);
		LogIn(0, 10, 500);
		Open();
		Players().First(b => b.oppInfo != null).GetComponent<tk2dUIItem>().Tap();
		// mAtkWon: rp Max(1, Min(50, 10 * 40 / 10)), vp 500 / 5, xp 20
		Assert.True(Engine.FindPath("SceneOverworld/mPanelIslandInfo").activeSelf);
		Assert.Equal(new[] { "40", "100", "20" }, new[] { "mLblRewardRep", "mLblRewardVp", "mLblRewardXp" }.Select(l => Text("mPanelIslandInfo/" + l)));
	}

	[Fact]
	public void AnOnlineOpponentCannotBeAttackedAndAnOfflineOneIsScoutedWithItsBase()
	{
		// The opponent's layout uses terrain 7 and places its HQ at (40,0,40); the scout scene is
		// later checked against this.
		Account opp = Server.Seed("opp", "Opp", 0, 5, 300, "{'terrainId':7,'structs':[{'mType':'HQ','mPos':{'x':40,'y':0,'z':40},'mRot':{'x':0,'y':0,'z':0}}],'units':[]}");
		LogIn(0, 5, 500);
		Open();
		Frames.Until(() => !SceneMgr.Instance.isTransitioning, 3f, "fade in");
		Players().First(b => b.oppInfo != null).GetComponent<tk2dUIItem>().Tap();
		// The opponent goes online after the panel is open and before Attack is tapped, so the
		// refusal comes from the check made at attack time.
		opp.online = true;
		Tap("mPanelIslandInfo/mBtnAttack");
		Frames.Run(5);
		Assert.Contains(Object.FindObjectsOfType<tk2dTextMesh>(), l => l.text == "Opponent is online. Please try again later.");
		// A refused attack never loads the opponent's layout.
		Assert.Null(GlobalDataGame.Instance.cfgOppLayoutJson);

		opp.online = false;
		Tap("mPanelIslandInfo/mBtnScout");
		Frames.Until(() => Application.loadedLevelName == "SceneRTSGameScout", 5f, "scout scene");
		Frames.RunSeconds(1.6f);
		Assert.Equal("Opp", GlobalDataGame.Instance.playerInfoOpponentCur.info.name);
		Assert.Equal(new Vector3(40, 0, 40), Object.FindObjectOfType<UnitHQ>().position);
	}

	[Fact]
	public void HomeTakenBeforeTheOverworldMusicHasFadedInPlaysTheBaseMusicAndNoneSilencesIt()
	{
		LogIn(0, 5, 500);
		Open();
		Frames.Until(() => !SceneMgr.Instance.isTransitioning, 3f, "fade in");
		// Home is tapped right after the overworld fade ends, while the overworld music may still
		// be fading in.
		Tap("mBtnContainer/IslandMy");
		Frames.Until(() => Application.loadedLevelName == "SceneRTSGameDefense", 3f, "home base");
		// Six seconds let the base music settle at its final clip and volume.
		Frames.RunSeconds(6f);
		AudioSource music = AudioMgrOB2.Instance.GetComponent<AudioSource>();
		Assert.Equal("BATTLE", music.clip.name);
		Assert.Equal(0.25f, music.volume);

		AudioMgrOB2.Instance.Play(BGM.NONE);
		// Playing NONE clears the clip at once, without stepping a frame.
		Assert.Null(music.clip);
	}

	[Fact]
	public void AChosenMissionIsTheOnePlayedWithItsLayoutAndRewards()
	{
		LogIn(0, 5, 500);
		// Stored progress of 3 makes the campaign window open on Mission 3.
		PlayerPrefs.SetInt("MP", 3);
		Open();
		Object.FindObjectsOfType<BtnIslandInfo>().First(b => b.type == BtnIslandInfo.TYPE.CAMPAIGN).GetComponent<tk2dUIItem>().Tap();
		Assert.Equal("Mission 3", Text("mWndCampaign/mLblMission"));
		Tap("mWndCampaign/REPLAY");
		Tap("mWndCampaignReplay/Missions/Mission2");
		Tap("mWndCampaignReplay/DONE");
		CfgMission two = CfgMission.JsonDeserialize(((TextAsset)Resources.Load("Game/Campaign/Mission2")).text);
		// Choosing Mission 2 and pressing DONE updates both the mission label and its reward.
		Assert.Equal(new[] { "Mission 2", two.mRewardVp.ToString() }, new[] { Text("mWndCampaign/mLblMission"), Text("mWndCampaign/mLblRewardVp") });

		Frames.RunSeconds(1.5f);
		Tap("mWndCampaign/REPLAY");
		Tap("mWndCampaignReplay/Missions/Mission1");
		// Leaving with CLOSE still keeps the choice of Mission 1, as the checks after PLAY show.
		Tap("mWndCampaignReplay/CLOSE");
		Tap("mWndCampaign/PLAY");
		GlobalDataGame data = GlobalDataGame.Instance;
		CfgMission one = CfgMission.JsonDeserialize(((TextAsset)Resources.Load("Game/Campaign/Mission1")).text);
		Assert.Equal(1, data.missionIdCur);
		// Playing loads the chosen mission's defense layout and content exactly as stored in its
		// resource.
		Assert.Equal(one.mDefenseLayoutJson, data.cfgOppLayoutJson);
		Assert.Equal(one.mRewardVp, data.cfgMissionContent.mRewardVp);
		Assert.Equal("Mission 1", Text("mWndCampaign/mLblMission"));
	}
}
