/*
 * Tests the modes that cost nothing and report nothing: the sandbox, skipping a tutorial and the
 * mission setup scene. Drag copies OffenseTests.Deploy for any panel button, and Enter loads a
 * scene and waits out its opening transition. The setup test saves a layout, resets the engine and
 * loads the layout into a fresh scene, so the round trip goes through the JSON alone.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Away from the real fights: the sandbox, the tutorials' skip and the mission authoring scene,
/// each loaded from its scene description.
/// </summary>
public class PracticeTests
{
	public PracticeTests()
	{
		Engine.Reset();
		WndModal.ModalListClear();
	}

	/// <summary>Drags a unit or structure from a panel button to the point, as a finger does.</summary>
	static void Drag(string btnPath, Vector3 to)
	{
		tk2dUIItem item = Engine.FindPath(btnPath).GetComponent<tk2dUIItem>();
		item.Press();
		// The offsets run 100, 90 … 0 along z, so the finger slides toward the point and ends
		// exactly on it.
		for (int i = 0; i <= 10; i++) OffenseTests.Touches(to + new Vector3(0, 0, 10 * (10 - i)));
		// Fingers are lifted before the button is released, then one more frame lets the drop
		// happen.
		OffenseTests.Touches();
		item.Release();
		OffenseTests.Touches();
	}

	static void Enter(string scene)
	{
		Engine.LoadScene(scene);
		// 1.6 seconds covers the scene's opening transition before buttons are used.
		Frames.RunSeconds(1.6f);
	}

	[Fact]
	public void TheSandboxPlacesUnitsForBothSidesWithoutCost()
	{
		Account me = OverworldTests.LogIn(0, 5, 500);
		Engine.LoadScene("SceneOverworld");
		Frames.Run(2);
		Frames.Until(() => !SceneMgr.Instance.isTransitioning, 3f, "overworld");
		Object.FindObjectsOfType<BtnIslandInfo>().First(b => b.type == BtnIslandInfo.TYPE.SANDBOX).GetComponent<tk2dUIItem>().Tap();
		Frames.Until(() => Application.loadedLevelName == "SceneRTSGameSandbox", 5f, "sandbox");
		Frames.RunSeconds(1.6f);

		// Three defense units go in at x = -100, -40 and 20, and one offense unit goes in at z =
		// -150.
		for (int i = 0; i < 3; i++) Drag("SceneRTSGameSandbox/mHud/mPanelUnitsTop/mContainer/INFANTRY", new Vector3(-100 + 60 * i, 0, 100));
		Drag("SceneRTSGameSandbox/mHud/mPanelUnitsBot/mContainer/INFANTRY", new Vector3(0, 0, -150));
		UnitBase[] units = Object.FindObjectsOfType<UnitBase>();
		Assert.Equal(3, units.Count(u => u.faction == FACTION.DEFENSE));
		Assert.Equal(1, units.Count(u => u.faction == FACTION.OFFENSE));
		Assert.Equal(500, me.vp);
		Assert.Equal(500, GlobalDataGame.Instance.victoryPts);
		// Concatenation yields an empty string only when both deploy strings are empty or null.
		Assert.Equal(string.Empty, me.deployOff + me.deployDef);
	}

	[Theory]
	[InlineData("SceneRTSTutorialDefense")]
	[InlineData("SceneRTSTutorialOffense")]
	public void SkippingATutorialSetsTheFlagAndGoesToTheOverworld(string scene)
	{
		OverworldTests.LogIn(0, 5, 500);
		Enter(scene);
		Assert.False(GlobalDataGame.Instance.isTutorialCompleted);
		Engine.FindPath(scene + "/mBtnSkip").GetComponent<tk2dUIItem>().Tap();
		// The tutorial flag is stored at the moment of the tap, before the overworld loads.
		Assert.Equal(1, PlayerPrefs.GetInt("CTUT"));
		Frames.Until(() => Application.loadedLevelName == "SceneOverworld", 5f, "overworld");
	}

	[Fact]
	public void MissionSetupSavesAPlacedLayoutAndLoadsItBackTheSame()
	{
		OverworldTests.LogIn(0, 5, 500);
		Enter("CfgMissionSetup");
		Drag("CfgMissionSetup/mUnitPanel/mContainer/HQ", new Vector3(0, 0, 0));
		Drag("CfgMissionSetup/mUnitPanel/mContainer/INFANTRY", new Vector3(-100, 0, 50));
		Drag("CfgMissionSetup/mUnitPanel/mContainer/INFANTRY", new Vector3(120, 0, -60));
		CfgMissionSetup setup = Object.FindObjectOfType<CfgMissionSetup>();
		string json = setup.CfgSave();
		CfgMission saved = CfgMission.JsonDeserialize(json);
		// The nested layout must hold no double quotes.
		Assert.DoesNotContain("\"", saved.mDefenseLayoutJson);

		Engine.Reset();
		OverworldTests.LogIn(0, 5, 500);
		Enter("CfgMissionSetup");
		Object.FindObjectOfType<CfgMissionSetup>().CfgLoad(json);
		// The HQ is not counted among the UnitBase objects, so the two infantry sort by x: -100,
		// then 120 at z -60.
		Vector3[] placed = Object.FindObjectsOfType<UnitBase>().Select(u => u.position).OrderBy(p => p.x).ToArray();
		Assert.Equal(2, placed.Length);
		Assert.Equal(-100f, placed[0].x, 0);
		Assert.Equal(-60f, placed[1].z, 0);
		Assert.Single(Object.FindObjectsOfType<UnitHQ>());
		// Saving the loaded layout again gives identical JSON.
		Assert.Equal(json, Object.FindObjectOfType<CfgMissionSetup>().CfgSave());
	}
}
