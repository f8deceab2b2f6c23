/*
 * Plays both tutorials to their end with simulated touches. Each Fingers call sets Input's touches
 * for one frame and steps the engine by Frames.DT. A gesture is therefore a chain of such frames,
 * followed by empty frames that lift the fingers. Begin logs in, loads the tutorial and reads its
 * opening dialog. The same DialogSequence is read through again at the end to close the tutorial.
 * Waits of set seconds between gestures give each step time before the next input.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorials played through to their end by touches and taps, from their scene descriptions.
/// </summary>
public class TutorialTests
{
	/// <summary>
	/// A new instance per test resets the engine and empties the modal window list.
	/// </summary>
	public TutorialTests()
	{
		Engine.Reset();
		WndModal.ModalListClear();
	}

	static Touch T(int id, Vector2 p)
	{
		// Every touch has phase Moved, whether it is the first frame of a gesture or a later one.
		return new Touch { fingerId = id, position = p, phase = TouchPhase.Moved };
	}

	/// <summary>One frame with these fingers down (screen points).</summary>
	static void Fingers(params Vector2[] pts)
	{
		// A point's index in the array is its finger id, so the first point is finger 0 on every
		// frame; no points means no touches.
		Input.SetTouches(pts.Select((p, i) => T(i, p)).ToArray());
		Engine.Step(Frames.DT);
	}

	static Vector2 Scr(Vector3 world)
	{
		return Camera.main.WorldToScreenPoint(world);
	}

	static void Lift()
	{
		// Three frames with no touches end the previous gesture before the next one starts.
		for (int i = 0; i < 3; i++) Fingers();
	}

	static void TapScreen(Vector2 p)
	{
		Fingers(p);
		Lift();
	}

	/// <summary>Two fingers from a0/b0 to a1/b1 over some frames, then lifted.</summary>
	static void TwoFingers(Vector2 a0, Vector2 b0, Vector2 a1, Vector2 b1)
	{
		// i runs from 0 to 6, giving seven frames; the last one, at i/6f = 1, lands exactly on a1
		// and b1.
		for (int i = 0; i <= 6; i++) Fingers(Vector2.Lerp(a0, a1, i / 6f), Vector2.Lerp(b0, b1, i / 6f));
		Lift();
	}

	/// <summary>One finger from the world point a to b.</summary>
	static void DragWorld(Vector3 a, Vector3 b)
	{
		// 41 frames; each world point is projected with the camera as it stands on that frame.
		for (int i = 0; i <= 40; i++) Fingers(Scr(Vector3.Lerp(a, b, i / 40f)));
		Lift();
	}

	static void Tap(string path)
	{
		// The path is the assert message, so a refused tap names its button.
		Assert.True(Engine.FindPath(path).GetComponent<tk2dUIItem>().Tap(), path);
		Frames.Run(2);
	}

	/// <summary>Logs in, loads the tutorial and reads its opening dialog through; returns the
	/// dialog, which also closes the tutorial.</summary>
	static DialogSequence Begin(string scene)
	{
		OverworldTests.LogIn(0, 5, 500);
		Engine.LoadScene(scene);
		Frames.RunSeconds(2.5f);
		DialogSequence dialog = Object.FindObjectOfType<DialogSequence>();
		CampaignTests.DialogThrough(dialog);
		Frames.Run(3);
		return dialog;
	}

	[Fact]
	public void TheDefenseTutorialReachesItsEndAndHandsOnToTheOffenseTutorial()
	{
		const string R = "SceneRTSTutorialDefense/";
		DialogSequence dialog = Begin("SceneRTSTutorialDefense");

		Vector2 c = new Vector2(Screen.width / 2, Screen.height / 2), dx = new Vector2(100, 0), dy = new Vector2(0, 120);
		// Both fingers move 120 pixels up together, keeping their spacing.
		TwoFingers(c - dx, c + dx, c - dx + dy, c + dx + dy);
		Frames.Run(3);
		// The fingers spread from 200 to 400 pixels apart about the centre.
		TwoFingers(c - dx, c + dx, c - 2 * dx, c + 2 * dx);
		Frames.Run(3);
		// r is dx turned by 0.5 radians, about (87.8, 47.9), so the pair rotates about c while
		// staying 200 pixels apart.
		Vector2 r = new Vector2(dx.x * Mathf.Cos(0.5f), dx.x * Mathf.Sin(0.5f));
		TwoFingers(c - dx, c + dx, c - r, c + r);
		Frames.Run(3);
		Frames.RunSeconds(2.5f);
		TapScreen(c);
		Frames.RunSeconds(1.5f);
		UnitHQ hq = Object.FindObjectOfType<UnitHQ>();
		DragWorld(hq.position, hq.position + new Vector3(-80, 0, -40));
		Frames.Run(3);
		// The HQ must end at x -72, compared at zero decimal places.
		Assert.Equal(-72f, hq.position.x, 0);
		Frames.RunSeconds(1f);
		TapScreen(c);
		Frames.RunSeconds(0.5f);
		Tap(R + "mPanelUnitInfo/mBtnRotL");
		Tap(R + "mPanelUnitInfo/mBtnRotR");
		Tap(R + "mBtnTrainDef");
		Frames.RunSeconds(1.2f);
		Tap(R + "mWndTrainingDef/INFANTRY/mUnlocked/mBtnUnit");
		Frames.RunSeconds(1.2f);
		Frames.RunSeconds(2.5f);
		Vector3 spot = hq.position + new Vector3(90, 0, -20);
		tk2dUIItem inf = Engine.FindPath(R + "mPanelUnit/mContainer/INFANTRY").GetComponent<tk2dUIItem>();
		inf.Press();
		// The finger starts 100 world units past the spot on z and moves in steps of 10 down to
		// the spot, while the button stays pressed.
		for (int i = 0; i <= 10; i++) Fingers(Scr(spot + new Vector3(0, 0, 10 * (10 - i))));
		// A frame with no finger comes before the button is released.
		Fingers();
		inf.Release();
		Lift();
		Frames.RunSeconds(1.5f);
		UnitBase unit = Object.FindObjectOfType<UnitBase>();
		TapScreen(Scr(unit.position));
		Frames.Run(3);
		Tap(R + "mPanelUnitInfo/mBtnRotL");
		Tap(R + "mPanelUnitInfo/mBtnRotR");
		// Four taps on the centre, each after three frames.
		for (int i = 0; i < 4; i++)
		{
			Frames.Run(3);
			TapScreen(c);
		}
		Tap(R + "mPanelStance/Stances/AGGRESIVE");
		Assert.Equal(UnitBehaviourDefend.STANCE.AGGRESIVE, unit.GetComponent<UnitBehaviourDefend>().stance);
		Frames.RunSeconds(2.5f);
		CampaignTests.DialogThrough(dialog);
		Frames.Until(() => Application.loadedLevelName == "SceneRTSTutorialOffense", 5f, "offense tutorial");
		Assert.False(GlobalDataGame.Instance.isTutorialCompleted);
	}

	/// <summary>Drags from the panel's infantry button to the world point.</summary>
	static void Deploy(string panelBtn, Vector3 to)
	{
		tk2dUIItem inf = Engine.FindPath(panelBtn).GetComponent<tk2dUIItem>();
		inf.Press();
		// Same path as in the defense test: from to plus 100 on z down to to, in 11 frames.
		for (int i = 0; i <= 10; i++) Fingers(Scr(to + new Vector3(0, 0, 10 * (10 - i))));
		Fingers();
		inf.Release();
		Lift();
	}

	[Fact]
	public void TheOffenseTutorialReachesItsEndAndSetsTheTutorialFlag()
	{
		const string R = "SceneRTSTutorialOffense/";
		Vector2 c = new Vector2(Screen.width / 2, Screen.height / 2);
		DialogSequence dialog = Begin("SceneRTSTutorialOffense");
		Tap(R + "mBtnTrainOff");
		Frames.RunSeconds(1.2f);
		Tap(R + "mWndTrainingOff/INFANTRY/mUnlocked/mBtnUnit");
		Frames.RunSeconds(1.2f);
		Deploy(R + "mPanelUnit/mContainer/INFANTRY", new Vector3(300, 0, 0));
		Frames.RunSeconds(1f);
		// The active offense unit is the infantry just deployed.
		UnitBase unit = Object.FindObjectsOfType<UnitBase>().First(u => u.faction == FACTION.OFFENSE && u.gameObject.activeInHierarchy);
		DragWorld(unit.position, unit.position + new Vector3(-100, 0, 0));
		Frames.RunSeconds(8f);
		TapScreen(c);
		Frames.RunSeconds(2.5f);
		TapScreen(c);
		Frames.RunSeconds(0.5f);
		// the enemy is put 550 ahead of the unit; a path drawn towards it brings it into range
		UnitBase enemy = Object.FindObjectsOfType<UnitBase>().First(u => u.faction == FACTION.DEFENSE);
		DragWorld(unit.position, enemy.position + new Vector3(0, 0, -50));
		// Waits up to 40 for the enemy's hit points to drop below 100, the sign of a first hit.
		Frames.Until(() => enemy.hitPoints < 100, 40f, "first shot");
		// the fights are cut short: the tutorial waits only for the enemies' destruction
		enemy.ApplyDamage(1000f);
		for (int i = 0; i < 2; i++)
		{
			Frames.RunSeconds(1f);
			TapScreen(c);
		}
		Frames.RunSeconds(1.5f);
		Tap(R + "mBtnTrainOff");
		Frames.RunSeconds(1.2f);
		// Three taps train three infantry, and one is deployed at each of the three spots below.
		for (int i = 0; i < 3; i++) Tap(R + "mWndTrainingOff/INFANTRY/mUnlocked/mBtnUnit");
		Frames.RunSeconds(1.2f);
		Vector3[] spots = { new Vector3(300, 0, -100), new Vector3(330, 0, -50), new Vector3(270, 0, -50) };
		foreach (Vector3 spot in spots) Deploy(R + "mPanelUnit/mContainer/INFANTRY", spot);
		Frames.RunSeconds(1f);
		// Four offense units: the three new ones and the one from the first attack.
		Assert.Equal(4, Object.FindObjectsOfType<UnitBase>().Count(u => u.faction == FACTION.OFFENSE));
		// a loop drawn round all four, the survivor of the first attack too, selects them
		Vector2[] pts = Object.FindObjectsOfType<UnitBase>().Where(u => u.faction == FACTION.OFFENSE).Select(u => Scr(u.position)).ToArray();
		Vector2 lo = new Vector2(pts.Min(p => p.x), pts.Min(p => p.y)), hi = new Vector2(pts.Max(p => p.x), pts.Max(p => p.y));
		Vector2 m = new Vector2(40, 40);
		// The corners lie 40 pixels outside the units' screen bounds; the last corner repeats the
		// first to close the loop.
		Vector2[] box = { lo - m, new Vector2(hi.x + 40, lo.y - 40), hi + m, new Vector2(lo.x - 40, hi.y + 40), lo - m };
		// Frames 0 to 39 walk side i/10 at fraction i%10/10, ten frames per side; for example i=25
		// is halfway from box[2] to box[3]. Frame 40 closes on box[4].
		for (int i = 0; i <= 40; i++) Fingers(i == 40 ? box[4] : Vector2.Lerp(box[i / 10], box[i / 10 + 1], i % 10 / 10f));
		Lift();
		Frames.Run(3);
		// The unit with the lowest z is the one dragged to lead the group.
		UnitBase lead = Object.FindObjectsOfType<UnitBase>().Where(u => u.faction == FACTION.OFFENSE).OrderBy(u => u.position.z).First();
		DragWorld(lead.position, lead.position + new Vector3(-150, 0, 0));
		Frames.RunSeconds(13.5f);
		// Every defense unit is destroyed directly instead of being fought down.
		foreach (UnitBase foe in Object.FindObjectsOfType<UnitBase>().Where(u => u.faction == FACTION.DEFENSE)) foe.ApplyDamage(1000f);
		Frames.RunSeconds(1f);
		Object.FindObjectOfType<UnitHQ>().ApplyDamage(100000f);
		Frames.RunSeconds(1f);
		TapScreen(c);
		Frames.RunSeconds(2.5f);
		CampaignTests.DialogThrough(dialog);
		// The flag is already set once the closing dialog is read, before the return to
		// SceneRTSGameDefense.
		Assert.True(GlobalDataGame.Instance.isTutorialCompleted);
		Frames.Until(() => Application.loadedLevelName == "SceneRTSGameDefense", 5f, "home base");
	}
}
