using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// A campaign mission played from the overworld's campaign window: the offense scene with the
/// mission extension, its dialogs and rewards.
/// </summary>
public class CampaignTests
{
	const string ROOT = "SceneRTSGameOffense/";

	public CampaignTests()
	{
		Engine.Reset();
		// The modal list is cleared along with the engine, so no window from an earlier test is
		// left in it.
		WndModal.ModalListClear();
	}

	/// <summary>Taps through the dialog while a speech bubble shows, until it is done.</summary>
	public static void DialogThrough(DialogSequence dialog)
	{
		tk2dUIItem next = dialog.transform.Find("mBtnNext").GetComponent<tk2dUIItem>();
		GameObject[] bubbles = { dialog.transform.Find("mBubbleL").gameObject, dialog.transform.Find("mBubbleR").gameObject };
		// Taps only while a bubble is showing. The wait ends on isDone and fails after 30 s if the
		// dialog never finishes.
		Frames.Until(() => { if (bubbles.Any(b => b.activeSelf)) next.Tap(); return dialog.isDone; }, 30f, "dialog end");
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AWonMissionRaisesTheProgressAndPaysItsRewardsAndARetreatDoesNot(bool win)
	{
		Account me = OverworldTests.LogIn(0, 5, 500);
		PlayerPrefs.SetInt("MP", 1);
		Engine.LoadScene("SceneOverworld");
		Frames.Run(2);
		// Taps into the overworld wait until its scene transition has ended.
		Frames.Until(() => !SceneMgr.Instance.isTransitioning, 3f, "overworld");
		Object.FindObjectsOfType<BtnIslandInfo>().First(b => b.type == BtnIslandInfo.TYPE.CAMPAIGN).GetComponent<tk2dUIItem>().Tap();
		Engine.FindPath("SceneOverworld/mWndCampaign/PLAY").GetComponent<tk2dUIItem>().Tap();
		Frames.Until(() => Object.FindObjectOfType<DialogSequence>() != null && Object.FindObjectOfType<DialogSequence>().gameObject.activeSelf, 10f, "mission dialog");
		DialogSequence dialog = Object.FindObjectOfType<DialogSequence>();
		Frames.RunSeconds(1.5f);
		Assert.Contains(Object.FindObjectsOfType<tk2dTextMesh>(), l => l.text.StartsWith(GlobalDataGame.Instance.myNameRank + ", our scouts"));
		DialogThrough(dialog);

		// the mission's army, not mine
		Assert.Equal("x6", Engine.FindPath(ROOT + "mPanelUnits/mContainer/INFANTRY/mLblCount").GetComponent<tk2dTextMesh>().text);
		OffenseTests.Deploy(UNITS.INFANTRY, new Vector3(300, 0, 0));
		if (win)
		{
			// 100000 exceeds any hit points here, so each defender and then the HQ fall at once.
			foreach (UnitBase unit in Object.FindObjectsOfType<UnitBase>().Where(u => u.faction == FACTION.DEFENSE)) unit.ApplyDamage(100000f);
			Object.FindObjectOfType<UnitHQ>().ApplyDamage(100000f);
			Frames.Until(() => dialog.gameObject.activeSelf, 5f, "closing dialog");
			DialogThrough(dialog);
		}
		else
		{
			Engine.FindPath(ROOT + "mBtnEndGame").GetComponent<tk2dUIItem>().Tap();
		}
		Frames.Until(() => Engine.FindPath(ROOT + "mWndSummary").activeSelf, 5f, "summary");

		// Mission1: 300 VP and 100 XP, and two defenders at 25 / 2 each
		Assert.Equal(win ? 2 : 1, GlobalDataGame.Instance.missionProgress);
		// A win gives 500 + 300 + 2 × 12 (25 / 2 truncated) = 824 VP and 100 XP. A retreat leaves
		// the 500 VP and 0 XP the player logged in with.
		Assert.Equal(win ? new[] { 500 + 300 + 24, 100 } : new[] { 500, 0 }, new[] { me.vp, me.exp });
		// Reputation stays at 5 whether the mission is won or not.
		Assert.Equal(5, me.rep);
	}
}
