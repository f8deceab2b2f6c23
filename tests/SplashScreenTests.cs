/*
 * Drives SceneSplashScreen through the login paths and checks where each one ends. Each test sets
 * the server's static fields or seeds an account before Start loads the scene, then advances
 * frames until a window opens or the scene changes. Every wait has a limit and a label. The
 * results are read on both sides: the account held by Server, and GlobalDataGame.Instance in the
 * client.
 */
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The start (JOBS J1-J3): SceneSplashScreen signs in, logs in through NetworkMgrSfs to the game
/// server stand-in, creates the account or loads it, then moves on.
/// </summary>
public class SplashScreenTests
{
	const string SCENE = "SceneSplashScreen";

	/// <summary>
	/// xUnit builds a new instance for every test, so this reset runs before each one.
	/// </summary>
	public SplashScreenTests()
	{
		Engine.Reset();
	}

	/// <summary>
	/// Paths are relative to the scene root, so "mWndEnterName/DONE" becomes
	/// "SceneSplashScreen/mWndEnterName/DONE".
	/// </summary>
	static GameObject Find(string path) { return Engine.FindPath(SCENE + "/" + path); }

	static string Label(string path) { return Find(path).GetComponent<tk2dTextMesh>().text; }

	static void Start()
	{
		Engine.LoadScene(SCENE);
		Frames.Run(2);
	}

	[Fact]
	public void NewSignInIdIsAskedForANameThenGetsAnAccountAndTheTutorial()
	{
		Start();
		Frames.Until(() => Find("mWndEnterName").activeSelf, 5f, "name window");
		tk2dUIItem done = Find("mWndEnterName/DONE").GetComponent<tk2dUIItem>();
		Frames.RunSeconds(1.5f);
		// While the input is still empty, DONE must refuse the tap; it accepts it only once a name
		// is typed below.
		Assert.False(done.Tap());

		Find("mWndEnterName/mTxtInput").GetComponent<tk2dUITextInput>().Text = "Commander";
		// One frame passes after the text is set, before DONE is tapped.
		Frames.Run(1);
		Assert.True(done.Tap());
		Frames.Until(() => Application.loadedLevelName != SCENE, 10f, "next scene");

		Assert.Equal("SceneRTSTutorialDefense", Application.loadedLevelName);
		GlobalDataGame gbl = GlobalDataGame.Instance;
		// No account was seeded, so the login created this one under the sign-in id "email3", the
		// id the next test seeds.
		Account acc = Server.Find("email3");
		Assert.Equal("Commander", acc.name);
		Assert.Equal(gbl.cfgDefaultLayoutJson, acc.layout);
		Assert.Equal(Server.startVp, acc.vp);
		Assert.Equal("Commander", gbl.playerInfoMine.name);
		Assert.Equal(acc.accId, gbl.playerInfoMine.accountId);
		// The game info and logs were loaded as for an existing account.
		Assert.NotNull(gbl.defenseLogs);
	}

	[Fact]
	public void KnownSignInIdLoadsItsOwnSavedData()
	{
		string layout = "{\"terrainId\":0,\"structs\":[],\"units\":[]}";
		// As the asserts show, 500 is read back as expCur and 900 as victoryPts.
		Account acc = Server.Seed("email3", "Veteran", 500, 40, 900, layout);
		// This date must come back as dateCollectedResourceVP.
		acc.date = DateTimeElapsed.DateUtcNowGet();
		// With CTUT set to 1, the known account goes to SceneRTSGameDefense instead of the
		// tutorial scene the first test reaches.
		PlayerPrefs.SetInt("CTUT", 1);

		Start();
		Frames.Until(() => Application.loadedLevelName != SCENE, 10f, "next scene");

		Assert.Equal("SceneRTSGameDefense", Application.loadedLevelName);
		GlobalDataGame gbl = GlobalDataGame.Instance;
		Assert.Equal("Veteran", gbl.playerInfoMine.name);
		Assert.Equal(500, gbl.playerInfoMine.expCur);
		Assert.Equal(900, gbl.victoryPts);
		Assert.Equal(layout, gbl.cfgMyLayoutJson);
		Assert.Equal(acc.date, gbl.dateCollectedResourceVP);
	}

	[Fact]
	public void MaintenanceShowsItsBoxAndTryAgainReconnects()
	{
		// Status "1" brings up the maintenance box; it is set back to "0" before TRY_AGAIN so the
		// retry can get through.
		Server.serverStatus = "1";
		Start();
		Frames.Until(() => Find("mWndMsgBox").activeSelf, 5f, "message box");
		Assert.Equal("Maintenance Break", Label("mWndMsgBox/mLblTitle"));

		Server.serverStatus = "0";
		Frames.RunSeconds(1f);
		Assert.True(Find("mWndMsgBox/TRY_AGAIN").GetComponent<tk2dUIItem>().Tap());
		// No account is seeded here, so a successful reconnect shows up as the name window of the
		// new-account path.
		Frames.Until(() => Find("mWndEnterName").activeSelf, 8f, "login after the retry");
		Assert.False(Find("mWndMsgBox").activeSelf);
	}

	[Fact]
	public void OtherBuildVersionShowsTheUpdateBoxWithNoWayOn()
	{
		Server.buildVersion = "v9.9";
		Start();
		Frames.Until(() => Find("mWndMsgBox").activeSelf, 5f, "message box");
		// Four more seconds pass to show that the box stays and nothing moves on.
		Frames.RunSeconds(4f);

		Assert.Equal("New version available", Label("mWndMsgBox/mLblTitle"));
		Assert.False(Find("mWndMsgBox/TRY_AGAIN").activeSelf);
		Assert.Equal(SCENE, Application.loadedLevelName);
		Assert.False(Find("mWndEnterName").activeSelf);
	}

	[Fact]
	public void LostConnectionOrAdminLogoutCountdownReturnsToTheSplashScreen()
	{
		Server.Seed("email3", "Veteran");
		PlayerPrefs.SetInt("CTUT", 1);
		Start();
		Frames.Until(() => Application.loadedLevelName == "SceneRTSGameDefense", 10f, "base");
		// The drop comes only after the base scene has finished its transition in.
		Frames.Until(() => SceneMgr.Instance.transitionState == SceneMgr.TRANSITION_STATE.IN_DONE, 5f, "base shown");

		// The lost connection returns to the splash scene, which then logs in again and reopens
		// the base.
		Server.ConnectionDrop();
		Frames.Until(() => Application.loadedLevelName == SCENE, 3f, "splash after the lost connection");
		Frames.Until(() => Application.loadedLevelName == "SceneRTSGameDefense", 10f, "base again");
		Frames.Until(() => SceneMgr.Instance.transitionState == SceneMgr.TRANSITION_STATE.IN_DONE, 5f, "base shown again");

		Server.AdminMessageSend("Server restarts in ", 2);
		Frames.Run(3);
		tk2dTextMesh systemMsg = Notifier.Instance.transform.Find("mLblSystemMsg").GetComponent<tk2dTextMesh>();
		// The system message shows the text followed by the countdown of 2 formatted by
		// DateTimeElapsed.TimeFormat.
		Assert.Equal("Server restarts in " + DateTimeElapsed.TimeFormat(2), systemMsg.text);
		// When the countdown runs out, the client returns to the splash scene and the message is
		// hidden.
		Frames.Until(() => Application.loadedLevelName == SCENE, 4f, "splash after the countdown");
		Assert.False(systemMsg.gameObject.activeSelf);
	}
}
