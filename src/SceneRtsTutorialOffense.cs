/*
 * Runs the offense tutorial as a chain of coroutine steps driven by a StateMachine<Sequence>, one
 * method named after each Sequence member. Each step prompts the player and listens to UI, facade
 * or unit events through local delegates. It polls each frame until its goal is met, then sets
 * nextState and waits while isUpdating before its cleanup. The shared fields mUnitDeployed,
 * mCurUnit and mUnitSelected carry state between steps. OnAwake wires input and creates the state
 * machine, and OnStart wires the deploy counts and starts SeqIntro; mPumpInputToGame is cleared on
 * frames where input must not reach the game.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class SceneRtsTutorialOffense : SceneRtsGameBase
{
	/// <summary>
	/// Step order of the tutorial; most steps move forward, but SeqDropUnit can send the player
	/// back to SeqDragUnit and SeqDrawPathMulti back to SeqSelectMulti.
	/// </summary>
	enum Sequence
	{
		SeqIntro,
		SeqTrainUnit,
		SeqDragUnit,
		SeqDropUnit,
		SeqDrawPath,
		SeqAtkSingle,
		SeqTrainUnitMulti,
		SeqDeployMulti,
		SeqSelectMulti,
		SeqDrawPathMulti,
		SeqAtkMulti,
		SeqAtkHq,
		SeqDone,
	}
	
	/// <summary>
	/// Slots for mUnitTargets through EnumArrayMap; MAX is the count, which OnStart uses to hide
	/// every target.
	/// </summary>
	enum TARGET
	{
		A,
		B,
		C,
		MAX,
	}
	
	[SerializeField] TextAsset mCfgDialogContent;
	[SerializeField] UnitHQ mHQ;
	
	[Header("UIs")]
	[SerializeField] Tk2dBounce mArrow;
	[SerializeField] HUDUnitsPanel mPanelUnit;
	[SerializeField] DialogSequence mDialogSequence;
	[SerializeField] LblMsg mLblMsg;
	[SerializeField] tk2dUIItem mHUDUnitInfantry;
	[SerializeField] tk2dUIItem mBtnTrainOff;
	[SerializeField] tk2dUIItem mBtnSkip;
	[SerializeField] WndUnitTraining mWndTrainingOff;
	[SerializeField] LineDraw2D mLineDraw;

	
	[SerializeField] RtsStateOffense mStateOffense = new RtsStateOffense();
	[EnumArrayMap(typeof(TARGET))]
	[SerializeField] UnitBase[] mUnitTargets;
	
	StateMachine<Sequence> mSequence;
	
	/// <summary>
	/// Trained unit counts; its update event feeds both the unit panel, through OnDeployableUpdate,
	/// and the training window.
	/// </summary>
	CfgUnitDeployInfo mDeployInfo;
	DropZoneBound mDropZone;
	/// <summary>
	/// Set by OnPanelUnitDown when a panel unit is pressed, reset to NONE on any DROP input, and
	/// returned as the unit to preview.
	/// </summary>
	UNITS mUnitSelected = UNITS.NONE;
	/// <summary>
	/// Last drop-zone validity seen during SeqDropUnit, so the hint label changes only when
	/// validity flips.
	/// </summary>
	bool mPrevDragValid = false;
	/// <summary>
	/// The unit the camera, arrow and path checks follow; set on creation in SeqDropUnit and by
	/// OnUnitDrawPath in SeqDrawPathMulti.
	/// </summary>
	UnitBase mCurUnit;
	/// <summary>
	/// Running count of deployed units across all steps; subtracted from trained totals for panel
	/// counts and compared against the multi-select size.
	/// </summary>
	int mUnitDeployed;
	
	const int MULTI_UNIT_COUNT = 3;
	const string CONTENT_DRAG = "Deploy units by dragging the unit panel to the drop zone.";

	#region BASE_IMPLEMENTATION
	protected override void OnAwake()
	{
		mDropZone = FindObjectOfType<DropZoneBound>();
		// Every unit but infantry is locked and every count zeroed, so only infantry can be
		// trained here.
		mWndTrainingOff.Init();
		// training windows
		for(int i=0; i<(int)UNITS.MAX; ++i)
		{
			UNITS unit = (UNITS)i;
			bool isLocked = unit != UNITS.INFANTRY;
			mWndTrainingOff.UnitLockSet(unit, isLocked);
			mWndTrainingOff.UnitCountSet(unit, 0);
		}
		
		// any input catch
		tk2dUIItem [] uiItems = GetComponentsInChildren<tk2dUIItem>(true);
		// Any tap on a child tk2dUIItem clears mPumpInputToGame for that frame, keeping UI presses
		// out of game input.
		foreach(tk2dUIItem uiItem in uiItems)
			uiItem.OnDown += OnAnyUIComponentDown;
		
		// panel related
		mPanelUnit.mOnBtnDown += OnPanelUnitDown;
		
		mSequence = new StateMachine<Sequence>(this, Sequence.SeqIntro);
		
		// tutorials
		mArrow.gameObject.SetActive(false);
		mBtnTrainOff.gameObject.SetActive(false);
		mBtnSkip.OnUp += OnBtnSkip;
	}
	
	protected override void OnStart()
	{
		for(int i=0; i<(int)TARGET.MAX; ++i)
		{
			mUnitTargets[i].gameObject.SetActive(false);
		}
		
		// unit panel
		mStateOffense.mOnUnitDeployed += mPanelUnit.UnitCountSet;
		mDeployInfo = new CfgUnitDeployInfo();
		mDeployInfo.mOnUnitCountUpd += OnDeployableUpdate;
		mDeployInfo.mOnUnitCountUpd += mWndTrainingOff.UnitCountSet;
		
		mStateOffense.Init(this, mDeployInfo);
		
		for(int i=0; i<(int)UNITS.MAX; ++i)
		{
			UNITS unit = (UNITS)i;
			mPanelUnit.UnitCountSet(unit, mDeployInfo.UnitCountGet(unit));
		}
		
		// The HQ collider stays off until SeqAtkHq turns it back on.
		mHQ.collider.enabled = false;
		mCam.LookAt(mDropZone.lookTarget);
		mSequence.Start(Sequence.SeqIntro);
	}
	
	protected override void OnUpdate()
	{
		// Input goes to the offense state first; a DROP then clears the selection, so the next
		// drag must start from the panel again.
		mStateOffense.OnInputProcess(mInputContext);
		RTSInputContext context = mInputContext.curContext;
		switch(context)
		{
		case RTSInputContext.DROP:
			mUnitSelected = UNITS.NONE;
			break;
		}
	}
	
	protected override FACTION OnFactionPreviewEval()
	{
		return FACTION.OFFENSE;
	}
	
	public override UNITS OnUnitPreviewSelected()
	{	
		return mUnitSelected;
	}
	
	public override STRUCTURES OnStructurePreviewSelected()
	{
		return STRUCTURES.NONE;
	}
	public override bool previewShow
	{
		get
		{
			// The preview hides while the cursor is over the panel, and SeqDropUnit treats a drop
			// with no preview as a cancel.
			return !mPanelUnit.IsCursorOnPanel();
		}
	}
	
	/// <summary>
	/// Stores and returns drop-zone validity. During SeqDropUnit the label changes only on a flip:
	/// mPrevDragValid starts false, so the first frame inside the zone shows the drop hint, and
	/// leaving shows the warning once.
	/// </summary>
	protected override bool OnUnitPreviewDragged(Transform preview)
	{
		bool isValid = mDropZone.IsWithinZone(preview);
		previewValid = isValid;
		if(mSequence.curState == Sequence.SeqDropUnit && mPrevDragValid != isValid)
		{
			if(!isValid)
			{
				mLblMsg.ContentSet("You cannot deploy units out of the drop zone.", 0.3f);
			}
			else
			{
				mLblMsg.ContentSet("Drop on the drop zone to deploy the unit. Drop on the panel to cancel", 0.3f);
			}
			mPrevDragValid = isValid;
		}
		return isValid;
	}
	#endregion BASE_IMPLEMENTATION
	
	#region TUTORIAL_SEQUENCES
	/// <summary>
	/// Hides the panel, waits one second, then plays the intro dialog with the player's name and
	/// rank in place of #NAME#.
	/// </summary>
	IEnumerator SeqIntro()
	{	
		mPanelUnit.gameObject.SetActive(false);
		yield return new WaitForSeconds(1.0f);
		
		// setup dialog
		CfgDialogTutorial cfg = DialogSequenceSet(mCfgDialogContent.text);
		// replace name
		CfgDialogContents cfgDlg = cfg.intro;
		// Needs at least one content with one speech, since index 0 is read directly; only that
		// first speech is rewritten.
		string firstContent = cfgDlg.contents[0].mSpeeches[0];
		firstContent = firstContent.Replace("#NAME#", GlobalDataGame.Instance.myNameRank);
		cfgDlg.contents[0].mSpeeches[0] = firstContent;
		
		// Polls until isUpdating turns false; nextState is set once the dialog reports done.
		while(mSequence.isUpdating)
		{
			if(mDialogSequence.isDone)
			{
				mSequence.nextState = Sequence.SeqTrainUnit;
			}
			yield return new WaitForEndOfFrame();
		}
		
		DialogSequenceDismiss();
	}
	
	/// <summary>
	/// The arrow points at the train button, and a click opens the window and moves the arrow to
	/// the infantry button. While the window is open its close button is disabled, and one unit
	/// press counts one infantry and closes the window.
	/// </summary>
	IEnumerator SeqTrainUnit()
	{
		mBtnTrainOff.gameObject.SetActive(true);
		Vector3 btnPos = WndTrainingBtnInfantryGet();
		
		// prompt to do something
		mLblMsg.ContentSet("Let's train some units for our attack force.", 0.3f);
		
		// listen for wnd opened
		bool wndOpened = false;
		Action OnWndOpen = delegate ()
		{
			mWndTrainingOff.WndOpen();
			ArrowPosSet(btnPos, 0.0f);
			wndOpened = true;
		};
		
		// listen for training btn down
		ArrowPosSet(mBtnTrainOff.transform.position + new Vector3(0.35f, 0, 0), -45);
		mBtnTrainOff.OnClick += OnWndOpen;
		
		// WndUnitTraining animate transition
		Action<bool> OnTransDone = null;
		// The delegate is declared null first so its own body can unsubscribe it after the first
		// transition ends.
		OnTransDone = delegate (bool isTransIn)
		{
			if(isTransIn)
				mWndTrainingOff.BtnGet(WndUnitTraining.BTN.CLOSE).collider.enabled = false;
			mWndTrainingOff.OnTransitionEnd -= OnTransDone;
		};
		mWndTrainingOff.OnTransitionEnd += OnTransDone;
		
		// wait until opened
		while(!wndOpened)
		{
			yield return new WaitForEndOfFrame();
		}
		// Unsubscribed so later clicks do not reopen the window or move the arrow.
		mBtnTrainOff.OnClick -= OnWndOpen;
		
		// wait for a unit to be added
		mLblMsg.ContentSet("Now press the unit to add to your attack force.", 0.3f);
		bool unitAdded = false;
		Action<UNITS> OnUnitAdd = delegate(UNITS unit)
		{
			// Adds infantry whatever unit the window reports, matching the lock setup in OnAwake.
			mDeployInfo.UnitCountUpdate(UNITS.INFANTRY, 1);
			unitAdded = true;
			mWndTrainingOff.WndClose();
		};
		
		// listen
		mWndTrainingOff.mOnUnitAdd += OnUnitAdd;
		while(!unitAdded)
		{
			yield return new WaitForEndOfFrame();
		}
		mWndTrainingOff.mOnUnitAdd -= OnUnitAdd;
		
		mSequence.nextState = Sequence.SeqDragUnit;
		while(mSequence.isUpdating)
			yield return new WaitForEndOfFrame();
		
		mBtnTrainOff.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Finishes when the input context is DRAG and a unit has been picked from the panel, then
	/// points the arrow at the drop zone.
	/// </summary>
	IEnumerator SeqDragUnit()
	{
		mPanelUnit.gameObject.SetActive(true);
		bool seqDone = false;
		
		ArrowPosSet(mHUDUnitInfantry.transform.position + new Vector3(0.109f,0,0), 0);
		mLblMsg.ContentSet(CONTENT_DRAG, 0.3f);
		
		while(!seqDone)
		{
			if(mInputContext.curContext == RTSInputContext.DRAG && mUnitSelected != UNITS.NONE)
			{
				seqDone = true;
			}
			yield return new WaitForEndOfFrame();
		}
		
		ArrowPosSetWorld(mDropZone.lookTarget, -45.0f, Vector3.zero);
		mLblMsg.ContentSet("Now drag the unit to the drop zone.", 0.3f);
		
		mSequence.nextState = Sequence.SeqDropUnit;
		while(mSequence.isUpdating)
			yield return new WaitForEndOfFrame();
	}
	
	
	/// <summary>
	/// A unit creation stores the unit, counts it and moves on to SeqDrawPath. A drop while the
	/// preview is hidden, with the cursor on the panel, sends the player back to SeqDragUnit.
	/// </summary>
	IEnumerator SeqDropUnit()
	{
		// wait for drop
		
		// register unit changes
		Action<UnitBase> OnUnitCreated = delegate(UnitBase unit)
		{
			mSequence.nextState = Sequence.SeqDrawPath;
			mCurUnit = unit;
			mUnitDeployed++;
		};
		
		mRtsUnitFacade.OnUnitCreated += OnUnitCreated;
		while(mSequence.isUpdating)
		{
			if((mInputContext.curContext == RTSInputContext.DROP && !previewShow))
			{
				mSequence.nextState = Sequence.SeqDragUnit;
			}
			yield return new WaitForEndOfFrame();
		}
		// Removed here so later creations do not redirect the sequence.
		mRtsUnitFacade.OnUnitCreated -= OnUnitCreated;
	}
	
	/// <summary>
	/// Zooms to the deployed unit and keeps the arrow 50 units above it until a path is drawn, then
	/// follows the unit with the camera while it walks.
	/// </summary>
	IEnumerator SeqDrawPath()
	{
		bool seqDone = false;
		yield return StartCoroutine(LookAtZoom(mCurUnit.position, -5.0f, 0.5f));
		
		mLblMsg.ContentSet("Now with with the deployed units, touch and drag to draw a path for the unit" +
						   " to move.", 0.3f);
		
		Action OnPathDrawn = delegate()
		{
			seqDone = true;
		};
		mRtsUnitFacade.OnPathDrawn += OnPathDrawn;
		while(!seqDone)
		{
			ArrowPosSetWorld(mCurUnit.position, 0.0f, new Vector3(0.0f,50.0f,0.0f));
			yield return new WaitForEndOfFrame();
		}
		
		mRtsUnitFacade.OnPathDrawn -= OnPathDrawn;
		
		mArrow.gameObject.SetActive(false);
		mLblMsg.ContentSet("Units will move along the drawn path.", 0.3f);
		// Two waits are needed: first until a path is assigned, then until it clears; without the
		// first, the second could end before movement starts.
		while(mCurUnit.agentSteer.steerPathCur == null)
		{
			yield return new WaitForEndOfFrame();
		}
		
		seqDone = false;
		while(!seqDone)
		{
			mCam.LookAtLerp(mCurUnit.position, 2.0f);
			if(mCurUnit.agentSteer.steerPathCur == null)
			{
				print("DONE");
				seqDone = true;
			}
			// Set every frame, since input is withheld per frame while the camera follows.
			mPumpInputToGame = false;
			yield return new WaitForEndOfFrame();
		}
		
		yield return StartCoroutine(WaitForMsg("Excellent, by drawing paths you plan your units" +
											" movment for a more tactical or strategic approach."));
		
		mSequence.nextState = Sequence.SeqAtkSingle;
		while(mSequence.isUpdating)
			yield return new WaitForEndOfFrame();
	}
	
	/// <summary>
	/// Spawns one defense infantry ahead of the player's unit, waits for the player's Shooter to
	/// fire, then waits for that enemy's destruction.
	/// </summary>
	IEnumerator SeqAtkSingle()
	{
		bool seqDone = false;
		
		UnitBase unitA = null;
		Vector3 dirAway = Vector3.forward * 550;
		// With the unit at (0,0,0) the enemy appears at (0,0,550) and the camera aims at the
		// midpoint (0,0,275).
		unitA = mRtsUnitFacade.UnitCreate(UNITS.INFANTRY, 0, FACTION.DEFENSE, mCurUnit.position + dirAway);
		Vector3 midPos = mCurUnit.position + dirAway * 0.5f;
		yield return StartCoroutine(LookAtZoom(midPos, -5.0f, 0.5f));
		
		
		yield return StartCoroutine(WaitForMsg("Now lets attack an enemy target."));
		
		yield return new WaitForEndOfFrame();
		seqDone = false;
		mLblMsg.ContentSet("Drag your unit towards the enemy to target them. As long as the" +
						    " enemy is within the range of the unit they will begin to attack.", 0.3f);
		
		Action OnShoot = delegate()
		{
			seqDone = true;
		};
		Shooter shooter = mCurUnit.GetComponentInChildren<Shooter>();
		shooter.mOnShoot += OnShoot;
		while(!seqDone)
		{
			yield return new WaitForEndOfFrame();
		}
		shooter.mOnShoot -= OnShoot;
		
		
		
		
		seqDone = false;
		
		Vector3 midDir = (unitA.position - mCurUnit.position) * 0.5f;
		// Started without yield, so the zoom plays while the fight goes on.
		StartCoroutine(
			LookAtZoom(
				mCurUnit.position + midDir, 10.0f, 1.0f
			)
		);
		
		
		mLblMsg.ContentSet("Great, once the enemy hit points (bar on top) is depleted, the" +
							" units will be destroyed.", 0.3f);
		
		Action<AbstractRTSObject> OnDestroyed = delegate(AbstractRTSObject rtsObj)
		{
			seqDone = true;
		};
		unitA.mOnDestroyPre += OnDestroyed;
		while(!seqDone)
		{
			yield return new WaitForEndOfFrame();
		}
		
		unitA.mOnDestroyPre -= OnDestroyed;
		
		yield return StartCoroutine(WaitForMsg("Great, we have already neutralized the enemy."));
		mSequence.nextState = Sequence.SeqTrainUnitMulti;
		while(mSequence.isUpdating)
			yield return new WaitForEndOfFrame();
	}
	
	/// <summary>
	/// Pans toward the drop zone for about one second of accumulated smoothDeltaTime. It then
	/// repeats the training-window flow, but the window stays open until MULTI_UNIT_COUNT presses
	/// and closes afterwards.
	/// </summary>
	IEnumerator SeqTrainUnitMulti()
	{
		yield return StartCoroutine(WaitForMsg("Now let's try selecting groups of units together and move."));
		
		// pan back to hq
		float elapsedTime = 0.0f;
		while(elapsedTime < 1.0f)
		{
			mCam.LookAtLerp(mDropZone.lookTarget, 5.0f);
			elapsedTime += Time.smoothDeltaTime;
			yield return new WaitForEndOfFrame();
		}
		
		mBtnTrainOff.gameObject.SetActive(true);
		Vector3 btnPos = WndTrainingBtnInfantryGet();
		
		// prompt to do something
		mLblMsg.ContentSet("Let's train " + MULTI_UNIT_COUNT +" units", 0.3f);
		
		// listen for wnd opened
		bool wndOpened = false;
		Action OnWndOpen = delegate ()
		{
			mWndTrainingOff.WndOpen();
			ArrowPosSet(btnPos, 0.0f);
			wndOpened = true;
		};
		
		// listen for training btn down
		ArrowPosSet(mBtnTrainOff.transform.position + new Vector3(0.35f, 0, 0), -45);
		mBtnTrainOff.OnClick += OnWndOpen;
		
		// WndUnitTraining animate transition
		Action<bool> OnTransDone = null;
		OnTransDone = delegate (bool isTransIn)
		{
			if(isTransIn)
				mWndTrainingOff.BtnGet(WndUnitTraining.BTN.CLOSE).collider.enabled = false;
			mWndTrainingOff.OnTransitionEnd -= OnTransDone;
		};
		mWndTrainingOff.OnTransitionEnd += OnTransDone;
		
		// wait until opened
		while(!wndOpened)
		{
			yield return new WaitForEndOfFrame();
		}
		mBtnTrainOff.OnClick -= OnWndOpen;
		
		mLblMsg.ContentSet("Now press " + MULTI_UNIT_COUNT + " times to add " + MULTI_UNIT_COUNT +" units" +
			" to your attack force.", 0.3f);
		int unitAdded = 0;
		Action<UNITS> OnUnitAdd = delegate(UNITS unit)
		{
			mDeployInfo.UnitCountUpdate(UNITS.INFANTRY, 1);
			unitAdded++;
		};
		
		// listen
		mWndTrainingOff.mOnUnitAdd += OnUnitAdd;
		while(unitAdded < MULTI_UNIT_COUNT)
		{
			yield return new WaitForEndOfFrame();
		}
		mWndTrainingOff.mOnUnitAdd -= OnUnitAdd;
		mWndTrainingOff.WndClose();
		
		mSequence.nextState = Sequence.SeqDeployMulti;
		while(mSequence.isUpdating)
			yield return new WaitForEndOfFrame();
		
		mBtnTrainOff.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Finishes once trained infantry minus mUnitDeployed reaches zero. For example, 4 trained with
	/// 1 already deployed ends after three more creations, since 4 - 4 = 0.
	/// </summary>
	IEnumerator SeqDeployMulti()
	{
		// deploy 3 units
		bool seqDone = false;
		ArrowPosSet(mHUDUnitInfantry.transform.position + new Vector3(0.109f,0,0), 0);
		mLblMsg.ContentSet("Drag and drop to deploy " + MULTI_UNIT_COUNT +" units.", 0.3f);
		
		// listen for deploy
		Action<UnitBase> OnDeployed = delegate(UnitBase unit)
		{
			mUnitDeployed++;
			int count = mDeployInfo.UnitCountGet(unit.unitType) - mUnitDeployed;
			if(count == 0)
			{
				seqDone = true;
			}
		};
		
		// listen
		mRtsUnitFacade.OnUnitCreated += OnDeployed;
		while(!seqDone)
		{
			yield return new WaitForEndOfFrame();
		}
		mRtsUnitFacade.OnUnitCreated -= OnDeployed;
		
		mSequence.nextState = Sequence.SeqSelectMulti;
		while(mSequence.isUpdating)
			yield return new WaitForEndOfFrame();
	}
	
	/// <summary>
	/// While input is IDLE, a demo ellipse is drawn around the screen centre as a hint. Any other
	/// input ends that line and resets the angle so the demo restarts from the beginning.
	/// </summary>
	IEnumerator SeqSelectMulti()
	{
		print("SEQ MULTI");
		bool seqDone = false;
		
		seqDone = false;
		mArrow.gameObject.SetActive(false);
		string mainHeading = "Touch and drag the screen to draw a line to envelop the group.";
		mLblMsg.ContentSet(mainHeading, 0.3f);
		Action<int> OnMultiSelect = delegate(int selected)
		{
			// All the deployed units, as the path step demands: the survivor of the first attack
			// and the new ones.
			if(selected == mUnitDeployed)
			{
				seqDone = true;
			}
			else
			{
				mLblMsg.ContentSet("Select all the units. " + mainHeading, 0.3f);
			}
		};
		mRtsUnitFacade.OnOffenseMultiSelect += OnMultiSelect;
	
		
		
		
		Vector3 drawStart = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f);
		float angCur = 0.0f;
		while(!seqDone)
		{
			if(mInputContext.curContext == RTSInputContext.IDLE)
			{
				DrawEllipse(drawStart, ref angCur);
			}
			else
			{
				// A nonzero angle means a demo line is in progress and must be closed before the
				// player's own drawing.
				if(angCur!= 0.0f)
				{
					mLineDraw.DrawEnd();
				}
				angCur = 0.0f;
			}
			yield return new WaitForEndOfFrame();
		}
		mRtsUnitFacade.OnOffenseMultiSelect -= OnMultiSelect;
		
		mSequence.nextState = Sequence.SeqDrawPathMulti;
		while(mSequence.isUpdating)
			yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Waits for a path drawn from the selected group. A multi-select of the wrong size returns to
	/// SeqSelectMulti, so every wait also checks isUpdating to leave early, and the cleanup at the
	/// end runs on both outcomes.
	/// </summary>
	IEnumerator SeqDrawPathMulti()
	{
		bool seqDone = false;
		
		mLblMsg.ContentSet("Now select any of the selected units and start dragging" +
							" from it to draw a path for these units.", 0.3f);
		
		Action<int> OnMultiSelect = delegate(int selected)
		{
			if(selected != mUnitDeployed)
			{
				mSequence.nextState = Sequence.SeqSelectMulti;
			}
		};
		Action<UnitBase> OnUnitDrawPath = delegate(UnitBase unit)
		{
			// Remembers the unit the path starts from, so the camera and path checks below follow
			// it.
			mCurUnit = unit;
		};
		mRtsUnitFacade.OnOffenseMultiSelect += OnMultiSelect;
		mRtsUnitFacade.OnUnitDrawPath += OnUnitDrawPath;
		Action OnPathDrawn = delegate()
		{
			seqDone = true;
		};
		
		mRtsUnitFacade.OnPathDrawn += OnPathDrawn;
		while(!seqDone && mSequence.isUpdating)
		{
			yield return new WaitForEndOfFrame();
		}
		
		mRtsUnitFacade.OnPathDrawn -= OnPathDrawn;
		if(mSequence.isUpdating)
		{
			mArrow.gameObject.SetActive(false);
			mLblMsg.ContentSet("Units will move along the drawn path.", 0.3f);
			while(mCurUnit.agentSteer.steerPathCur == null && mSequence.isUpdating)
			{
				yield return new WaitForEndOfFrame();
			}
			
			seqDone = false;
			while(!seqDone && mSequence.isUpdating)
			{
				mCam.LookAtLerp(mCurUnit.position, 2.0f);
				if(mCurUnit.agentSteer.steerPathCur == null)
				{
					print("DONE");
					seqDone = true;
					// The next step is chosen only after the followed unit's path has cleared.
					mSequence.nextState = Sequence.SeqAtkMulti;
				}
				mPumpInputToGame = false;
				yield return new WaitForEndOfFrame();
			}
		}
		
		
		print("BAAAIL");
		mRtsUnitFacade.OnUnitDrawPath -= OnUnitDrawPath;
		mRtsUnitFacade.OnOffenseMultiSelect -= OnMultiSelect;
		mRtsUnitFacade.OnOffenseMultiSelect -= OnMultiSelect;
	}
	
	
	/// <summary>
	/// Spawns two defense infantry 550 units ahead, the second 50 to the right, and waits for two
	/// destroy events.
	/// </summary>
	IEnumerator SeqAtkMulti()
	{
		Vector3 dirAway = Vector3.forward * 550;
		Vector3 startPos = mCurUnit.position + dirAway;
		mRtsUnitFacade.UnitCreate(UNITS.INFANTRY, 0, FACTION.DEFENSE, startPos);
		mRtsUnitFacade.UnitCreate(UNITS.INFANTRY, 0, FACTION.DEFENSE, startPos + Vector3.right * 50);
		
		Vector3 midPos = mCurUnit.position + dirAway * 0.5f;
		yield return StartCoroutine(LookAtZoom(midPos, -5.0f, 1.0f));
		
		mLblMsg.ContentSet("Great! Now eliminate these targets with your units.", 0.3f);
		
		// Counts down from the two spawned enemies on each OnUnitDestroyed event.
		int unitsRemainng = 2;
		Action<UnitBase> OnUnitDestroyed = delegate(UnitBase unit)
		{
			unitsRemainng--;
		};
		mRtsUnitFacade.OnUnitDestroyed += OnUnitDestroyed;
		
		while(unitsRemainng > 0)
		{
			yield return new WaitForEndOfFrame();
		}
		
		mSequence.nextState = Sequence.SeqAtkHq;
		while(mSequence.isUpdating)
			yield return new WaitForEndOfFrame();
	}
	
	/// <summary>
	/// Enables the HQ collider, zooms to it, and waits for its hit points to run out.
	/// </summary>
	IEnumerator SeqAtkHq()
	{
		mLblMsg.ContentSet("Great! Now to win the battle, we need to destroy the enemies" +
							" Headquaters.", 0.3f);
		
		mHQ.collider.enabled = true;
		StartCoroutine(LookAtZoom(mHQ.transform.position, -10f, 2.0f));
		while(!mHQ.isHpDepleted)
		{
			yield return new WaitForEndOfFrame();
		}
		
		yield return StartCoroutine(WaitForMsg("Excellent! We have defeated the enemy."));
		mSequence.nextState = Sequence.SeqDone;
		while(mSequence.isUpdating)
			yield return new WaitForEndOfFrame();
	}
	
	/// <summary>
	/// Plays the end dialog with the name replaced, then picks the next scene.
	/// </summary>
	IEnumerator SeqDone()
	{
		mPanelUnit.gameObject.SetActive(false);
		yield return StartCoroutine(LookAtZoom(mCurUnit.position, -10f, 1.5f));
		
		// setup dialog
		CfgDialogTutorial cfg = DialogSequenceSet(mCfgDialogContent.text, false);
		// replace name
		CfgDialogContents cfgDlg = cfg.end;
		string firstContent = cfgDlg.contents[0].mSpeeches[0];
		firstContent = firstContent.Replace("#NAME#", GlobalDataGame.Instance.myNameRank);
		cfgDlg.contents[0].mSpeeches[0] = firstContent;
		
		while(!mDialogSequence.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		
		DialogSequenceDismiss();
		
		GlobalDataGame gbl = GlobalDataGame.Instance;
		// The first completion leads to SceneRTSGameDefense and sets the flag; later runs go to
		// SceneOverworld.
		if(gbl.isTutorialCompleted)
		{
			SceneMgr.Instance.SetNextScene("SceneOverworld", SceneMgr.TRANSITION.FADE);
		}
		else
		{
			SceneMgr.Instance.SetNextScene("SceneRTSGameDefense", SceneMgr.TRANSITION.FADE);
			gbl.isTutorialCompleted = true;
		}
		
		while(mSequence.isUpdating)
			yield return new WaitForEndOfFrame();
	}
	#endregion TUTORIAL_SEQUENCES
	#region SEQ_HELPERS
	/// <summary>
	/// Skips a frame, shows the message with a continue prompt, and withholds game input each frame
	/// until the input context reads SELECT.
	/// </summary>
	IEnumerator WaitForMsg(string msg)
	{
		yield return new WaitForEndOfFrame();
		mLblMsg.ContentSet(msg + "\n^cfc0f<Touch to continue>", 0.3f);
		while(mInputContext.curContext != RTSInputContext.SELECT)
		{
			mPumpInputToGame = false;
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Speed is amount over duration, e.g. 10 over 2 seconds gives 5 per call, while the camera
	/// follows mCurUnit.
	/// </summary>
	IEnumerator LookAtLerp(float amount, float duration)
	{
		float elapsedTime = 0;
		float moveVel = amount/duration;
		while(elapsedTime < duration)
		{	
			mCam.LookAtLerp(mCurUnit.position, moveVel);
			mPumpInputToGame = false;
			elapsedTime += Time.smoothDeltaTime;
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Traces one loop of an ellipse with semi-axes of 30% of the screen width and 25% of the
	/// height. At 1920x1080 that is 576 by 270, and the line starts at the right edge, centre plus
	/// (576, 0). At 270 degrees per second a loop takes about 1.33 seconds; at 360 the line ends
	/// and the angle resets, so the next call starts a new line.
	/// </summary>
	void DrawEllipse(Vector3 drawStart, ref float angCur)
	{
		float theta = -angCur * Mathf.Deg2Rad;
		float a = Screen.width * 0.3f; // x
		float b = Screen.height * 0.25f; // y
		float x = a * Mathf.Cos(theta);
		float y = b * Mathf.Sin(theta);
		Vector3 drawPos = drawStart + new Vector3(x, y, 0);
		
		
		if(angCur == 0.0f)
		{
			mLineDraw.DrawStart(drawPos);
		}

		if(angCur >= 360.0f)
		{
			mLineDraw.DrawEnd();
			angCur = 0;
		}
		else
		{
			mLineDraw.Draw(drawPos);
			angCur += 270.0f * Time.smoothDeltaTime;
		}
	}
	#endregion SEQ_HELPERS
	#region UIS
	Vector3 WndTrainingBtnInfantryGet()
	{
		// Offset places the arrow beside the infantry button in the training window.
		return mWndTrainingOff.BtnUnitGet(UNITS.INFANTRY).transform.position + new Vector3(0.17f, -0.075f, 0.0f);
	}
	
	void OnDeployableUpdate(UNITS unit, int totalUnit)
	{
		// The panel shows trained minus deployed; 4 trained with 1 deployed shows 3.
		int unused = totalUnit - mUnitDeployed;
		mPanelUnit.UnitCountSet(unit, unused);
	}
	
	void ArrowPosSetWorld(Vector3 worldPos, float ang, Vector3 worldOffset)
	{
		// WorldToUiPos maps a world point through the main camera to screen space, then into the
		// tk2d UI camera's world.
		Vector3 arrowPos = WorldToUiPos(worldPos, worldOffset);
		ArrowPosSet(arrowPos, ang);
	}
	
	void ArrowPosSet(Vector3 pos, float ang)
	{
		// Z is fixed so the arrow is always placed at the same UI depth.
		pos.z = -0.5f;
		mArrow.gameObject.SetActive(true);
		mArrow.position = pos;
		mArrow.ang = ang;
	}
	
	/// <summary>
	/// Hides the label, shows the dialog and black borders, parses the JSON config and shows the
	/// intro or end entries. It returns the config so callers can edit speeches.
	/// </summary>
	CfgDialogTutorial DialogSequenceSet(string jsonCfg, bool isIntro = true)
	{
		mLblMsg.gameObject.SetActive(false);
		mDialogSequence.TransitionIn();
		mBlackBorders.SlideIn();
		CfgDialogTutorial cfg = CfgDialogTutorial.JsonDeserialize(jsonCfg);
		
		CfgDialogContents cfgDlg = isIntro ? cfg.intro : cfg.end;
		
		mDialogSequence.ContentSet(cfgDlg);
		mDialogSequence.Next();
		
		return cfg;
	}
	
	void DialogSequenceDismiss()
	{
		mBlackBorders.SlideOut();
		mDialogSequence.gameObject.SetActive(false);
	}
	
	Vector3 WorldToUiPos(Vector3 target, Vector3 offset)
	{
		Vector3 screenPos = Camera.main.WorldToScreenPoint(target + offset);
		return tk2dCamera.Instance.camera.ScreenToWorldPoint(screenPos);
	}
	
	void OnAnyUIComponentDown()
	{
		// if this is run, this means the component is not suppose to be hit
		mPumpInputToGame = false;
	}
	
	void OnPanelUnitDown(UNITS unit)
	{
		mUnitSelected = unit;
	}
	
	void OnBtnSkip()
	{
		// Marks the tutorial complete and goes to the overworld, whatever step is active.
		GlobalDataGame.Instance.isTutorialCompleted = true;
		SceneMgr.Instance.SetNextScene("SceneOverworld", SceneMgr.TRANSITION.FADE);
	}
	#endregion UIS
}
