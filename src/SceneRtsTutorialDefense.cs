/*
 * Runs the defence half of an RTS tutorial as a chain of coroutine steps whose names match the
 * Sequence values, stepped through by a StateMachine. Each step shows hints through a message
 * label, a bouncing arrow and gesture sprites, then polls shared state each frame until the player
 * completes the action. Player actions come back through delegates subscribed on the unit facade,
 * the training window, the unit panels and the defence state, which flip local flags. Every step
 * ends by setting mSequence.nextState and idling while mSequence.isUpdating. The last step plays
 * the closing dialog and requests the offense tutorial scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SceneRtsTutorialDefense  : SceneRtsGameBase
{
    /// <summary>
    /// Tutorial steps in play order; each name matches a coroutine method of this class.
    /// </summary>
    enum Sequence
    {
        SeqIntro     = 0,
        SeqCam       = 1,
        SeqDragHq    = 2,
        SeqRotHq     = 3,
        SeqDefTrain  = 4,
        SeqDefDragUnit = 5,
        SeqDone      = 6,
    }

    /// <summary>
    /// Headquarters the camera, arrow and zoom steps centre on. OnStart checks it for null, but
    /// later steps read its position without a check.
    /// </summary>
    [SerializeField] UnitHQ                     mHQ;

    [SerializeField]
    [Header("UIs")]
    DialogSequence                              mDialogSequence;
    [SerializeField] tk2dUIItem                 mBtnTrainDef;
    [SerializeField] WndUnitTraining            mWndTrainingDef;
    [SerializeField] TextAsset                  mCfgDialogContent;

    [SerializeField] Tk2dBounce                 mArrow;
    [SerializeField] tk2dUIItem                 mHUDUnitInfantry;
    [SerializeField] HUDUnitsPanel              mPanelUnit;
    [SerializeField] tk2dUIItem                 mBtnSkip;
    [SerializeField] PanelStance                mPanelStance;
    [SerializeField] PanelUnitInfo              mPanelUnitInfo;
    /// <summary>
    /// Created with a default instance. OnStart calls Init on it, and OnUpdate feeds it input every
    /// frame.
    /// </summary>
    [SerializeField] RtsStateDefense            mStateDefense = new RtsStateDefense();
    [SerializeField] LblMsg                     mLblMsg;
    [SerializeField] tk2dSprite                 mSpriteGesture;
    [SerializeField] tk2dSprite                 mSpriteGestureArrowL;
    [SerializeField] tk2dSprite                 mSpriteGestureArrowR;

    /// <summary>
    /// Drives the step coroutines. Each step sets nextState and then waits while isUpdating is true
    /// before its coroutine ends.
    /// </summary>
    StateMachine<Sequence>                      mSequence;
    /// <summary>
    /// Unit the base class previews for placement through OnUnitPreviewSelected. OnPanelUnit sets
    /// it, and SeqDefDragUnit clears it to NONE after the unit is created.
    /// </summary>
    UNITS                                       mUnitSelected = UNITS.NONE;

	// Use this for initialization
	override protected void OnAwake() 
    {
        // Locks every unit type except infantry and locks every structure, so infantry is the only
        // trainable entry during the tutorial.
        mWndTrainingDef.Init();
        for (int i = 0; i < (int)UNITS.MAX; ++i)
        {
            UNITS unit = (UNITS)i;
            bool isLocked = unit != UNITS.INFANTRY ? true : false;
            mWndTrainingDef.UnitLockSet(unit, isLocked, false);
        }
        for (int i = 0; i < (int)STRUCTURES.MAX; ++i)
        {
            STRUCTURES unit = (STRUCTURES)i;
            mWndTrainingDef.UnitLockSet(unit, true, false);
        }

        // The unit panel stays hidden until SeqDefDragUnit turns it on.
        mPanelUnit.gameObject.SetActive(false);

        //register any UI press
        tk2dUIItem[] uiItems = GetComponentsInChildren<tk2dUIItem>(true);
        foreach(tk2dUIItem item in uiItems)
        {
            item.OnDown += OnAnyUIComponentDown;
        }

        // The state machine is built here, but OnStart starts it, after the camera and the defence
        // state are set up.
        mSequence = new StateMachine<Sequence>(this, Sequence.SeqIntro);

        mBtnSkip.OnUp += OnBtnSkip;
	}
	
	override protected void OnStart() 
    {
        if (mHQ != null)
        {
            mCam.LookAt( mHQ.position );
        }

        mStateDefense.Init(mRtsUnitFacade);

        mArrow.gameObject.SetActive(false);
        mBtnTrainDef.gameObject.SetActive(false);

        mSequence.Start(Sequence.SeqIntro);
	}

    override protected void OnUpdate()
    {
        // Forwards the base class's input context to the defence state on every frame, in every
        // tutorial step.
        mStateDefense.OnInputProcess(mInputContext);
    }

    override protected FACTION OnFactionPreviewEval()
    {
        return FACTION.DEFENSE;
    }

    override public UNITS OnUnitPreviewSelected()
    {
        return mUnitSelected;
    }

    override public STRUCTURES OnStructurePreviewSelected()
    {
        return STRUCTURES.NONE;
    }

    /// <summary>
    /// Placement preview is shown only while the cursor is not over the unit panel.
    /// </summary>
    override public bool previewShow
    { 
        get
        {
            return !mPanelUnit.IsCursorOnPanel();
        }
    }

    /// <summary>
    /// Waits one second, opens the intro dialog and puts the player's name-rank in place of the
    /// "#NAME#" token in the first speech of the first intro entry. It then polls until the dialog
    /// reports done and requests SeqCam.
    /// </summary>
    IEnumerator SeqIntro()
    {
        yield return new WaitForSeconds(1.0f);
        //Load dialog
        CfgDialogTutorial cfg = DialogSequenceSet(mCfgDialogContent.text, true);
        CfgDialogContents dlgIntro = cfg.intro;
        string firstContent = dlgIntro.contents[0].mSpeeches[0];
        firstContent = firstContent.Replace("#NAME#", GlobalDataGame.Instance.myNameRank);
        dlgIntro.contents[0].mSpeeches[0] = firstContent;

        //idling, waiting dialog to complete
        while ( mSequence.isUpdating )
        {
            if (mDialogSequence.isDone)
            {
                mSequence.nextState = Sequence.SeqCam;
            }
            yield return new WaitForEndOfFrame();
        }

        DialogSequenceDismiss();
    }

    /// <summary>
    /// Teaches three camera gestures in a fixed order: pan, then zoom, then rotate. Each gesture
    /// has a sprite animation whose callback runs every frame inside WaitForGesture.
    /// </summary>
    IEnumerator SeqCam()
    {
        mLblMsg.ContentSet("Lets look into camera controls first. To pan the camera, drag the screen with two fingers." , 0.3f);
        mSpriteGesture.gameObject.SetActive(true);
        Transform trGesture = mSpriteGesture.transform;
        
        //pan
        mSpriteGesture.SetSprite( mSpriteGesture.GetSpriteIdByName("double drag") );
        Tween t = new Tween(1.0f, true, Tween.TYPE.LINEAR_SIN);
        // The callback both moves the sprite and advances the tween. Without WaitForGesture
        // calling it every frame, the sprite stays still. With curRatio from 0 to 1, x runs from
        // -0.5 to 0.5.
        Action OnTweenCb = delegate()
        {
            Vector3 p = trGesture.localPosition;
            p.x = -0.5f +  t.curRatio * 1.0f;
            trGesture.localPosition = p;
            t.Update(Time.deltaTime);
        };
        yield return StartCoroutine( WaitForGesture(RTSInputContext.CAM_PAN, OnTweenCb) );

        //zoom
        mLblMsg.ContentSet("Excellent, To zoom in and out, pinch on the screen." , 0.3f);
        int pinch       = mSpriteGesture.GetSpriteIdByName("pinch");
        int spread      = mSpriteGesture.GetSpriteIdByName("spread");
        trGesture.localPosition   = Vector3.zero;
        mSpriteGesture.SetSprite( pinch );
        
        // Starting at 0.35 rather than 0 makes the first pinch to spread swap come after about 0.4
        // s. Later swaps happen once more than 0.75 s has built up.
        float curDuration = 0.35f;
        bool isPinch = true;
        Action OnTweenCb2 = delegate()
        {
            if (curDuration > 0.75f)
            {
                //switch between pinch/spread image
                if (isPinch) mSpriteGesture.SetSprite( spread );
                else         mSpriteGesture.SetSprite( pinch );
                isPinch = !isPinch;
                curDuration = 0.0f;
            }
            else
            {
                curDuration += Time.deltaTime;
            }
            
        };
        yield return StartCoroutine( WaitForGesture(RTSInputContext.CAM_ZOOM, OnTweenCb2) );

        //rotate
        Tween tArws = new Tween(0.25f, true, Tween.TYPE.LINEAR_SIN);
        trGesture.localPosition   = Vector3.zero;
        mSpriteGesture.SetSprite( mSpriteGesture.GetSpriteIdByName("pivot") );
        Transform trArwL = mSpriteGestureArrowL.transform;
        Transform trArwR = mSpriteGestureArrowR.transform;
        mSpriteGestureArrowL.gameObject.SetActive(true);
        mSpriteGestureArrowR.gameObject.SetActive(true);

        // The two arrows move apart around x = -0.2. With curRatio 0 the left arrow sits at -0.25
        // and the right at -0.15; with curRatio 1 they sit at -0.30 and -0.10.
        float arrowBaseX    = -0.2f;
        float arrowSlidingX = 0.05f;
        float arrowRange    = 0.05f;
        Action OnTweenCb3 =  delegate()
        {
            Vector3 p = trArwL.localPosition;
            p.x = -arrowSlidingX + tArws.curRatio * -arrowRange + arrowBaseX;
            trArwL.localPosition = p;
            p = trArwR.localPosition;
            p.x = arrowSlidingX + tArws.curRatio * arrowRange + arrowBaseX;
            trArwR.localPosition = p;
            tArws.Update(Time.deltaTime);
        };
        mLblMsg.ContentSet("Great, To rotate the camera, simultaneously hold the screen with your index finger and then swipe with your thumb." , 0.3f);
        yield return StartCoroutine( WaitForGesture(RTSInputContext.ROTATE, OnTweenCb3) );

        // The gesture sprite is hidden here. The rotate arrows are still active when the step
        // hands over to SeqDragHq.
        mSpriteGesture.gameObject.SetActive(false);
        mSequence.nextState = Sequence.SeqDragHq;
        while (mSequence.isUpdating)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Zooms to the headquarters with an arrow over it, explains it, then waits for the player to
    /// drag and drop it before moving to SeqRotHq.
    /// </summary>
    IEnumerator SeqDragHq()
    {
        bool seqDone = false;     

        //highlight Headquaters and show intro dialog
        Action ArrowOnHqSet = delegate()
        {
            // Offset of 100 on the world Y axis is added before projection, so the arrow appears
            // above the headquarters on screen.
            ArrowPosSetWorld(mHQ.position, 0.0f, new Vector3(0.0f, 100.0f, 0.0f));
        };
        // Started without waiting, so the zoom runs alongside the message that follows.
        StartCoroutine( LookAtZoom( mHQ.position, 5.0f, 1.0f, ArrowOnHqSet) );

        //show intro dialog
        yield return StartCoroutine( WaitForMsg("Now onto the Headquaters. It is very important to protect your Headquarters, because if it is destroyed, the enemy wins the battle.") );
        seqDone = false;

        //drag and place the HQ
        mArrow.gameObject.SetActive(false);
        mLblMsg.ContentSet("To position your Headquaters, just drag to your desired location and drop to set the placement." , 0.3f);
        // Declared null first so the anonymous method can refer to itself and unsubscribe.
        Action<UnitStructure> OnPlaced = null;
        OnPlaced = delegate(UnitStructure unitStruct)
        {
            // The handler unsubscribes on the first structure-placed event of any type; seqDone is
            // set only when that structure is the HQ.
            if (unitStruct.type == STRUCTURES.HQ)
            {
                seqDone = true;
            }
            //remove callback
            mRtsUnitFacade.OnStructurePlaced -= OnPlaced;
        };
        mRtsUnitFacade.OnStructurePlaced += OnPlaced;

        //move cam closer to HQ to allow for precised placement
        yield return StartCoroutine(LookAtZoom(mHQ.position, -10.0f, 1.0f, null));
        
        //idling, waiting the user to finish dragging / placing HQ
        while (!seqDone) 
        {
            yield return new WaitForEndOfFrame();
        }
        
        yield return StartCoroutine( WaitForMsg("Good, your Headquaters is now placed on its new position. Now lets orient your Headquaters.") );

        mSequence.nextState = Sequence.SeqRotHq;
        //idling, waiting user to drag/place the HQ
        while (mSequence.isUpdating)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Runs the shared two-button rotation lesson with headquarters wording, then requests
    /// SeqDefTrain.
    /// </summary>
    IEnumerator SeqRotHq()
    {
        yield return StartCoroutine( WaitForUnitRotate("To rotate your Headquaters clockwise, press and hold this button.", "To rotate your Headquaters anti-clockwise, press and hold this button."));

        mSequence.nextState = Sequence.SeqDefTrain;
        //idling, waiting dialog to complete
        while (mSequence.isUpdating)
        {
            yield return new WaitForEndOfFrame();
        }
    }



    /// <summary>
    /// Shows the Train button, gives one infantry unit to the training window and walks the player
    /// through opening the window and adding that unit. It then requests SeqDefDragUnit.
    /// </summary>
    IEnumerator SeqDefTrain()
    {
        //activate training button
        mBtnTrainDef.gameObject.SetActive(true);

        //give welcome kits
        mWndTrainingDef.UnitCountSet(UNITS.INFANTRY, 1);
        mRtsUnitFacade.ClearSelectedUnits();

        //set buton and arrow pos
        Vector3 btnPos = mWndTrainingDef.BtnUnitGet(UNITS.INFANTRY).transform.position + new Vector3(0.17f, -0.075f, 0.0f);

        //inform user to click training 
        mLblMsg.ContentSet("Well done, your base is currently defenceless. Lets train some infantry troops by selecting the 'Train' tab and deploy them around your headquarters.", 0.3f);

        bool wndOpened = false;
        // Opening the window moves the arrow from the Train button to the infantry entry and
        // releases the wait loop below.
        Action OnWndOpen = delegate()
        {
            mWndTrainingDef.WndOpen();
            ArrowPosSet(btnPos, 0.0f);
            wndOpened = true;
        };
        ArrowPosSet(mBtnTrainDef.transform.position + new Vector3(0.35f, 0.0f, 0.0f), -45.0f);
        mBtnTrainDef.OnClick += OnWndOpen;

        //Show arrow to btn
        Action<bool> OnTransDone = null;
        // On the first transition end it disables the close button's collider if the window is
        // opening, then unsubscribes, so the player cannot close the window without adding a unit.
        OnTransDone = delegate(bool isTransIn)
        {
            if (isTransIn)
            {
                //disable its collider
                mWndTrainingDef.BtnGet(WndUnitTraining.BTN.CLOSE).collider.enabled = false;
            }
            mWndTrainingDef.OnTransitionEnd -= OnTransDone;
        };
        mWndTrainingDef.OnTransitionEnd += OnTransDone;
        
        //idling until ui is activated
        while (!wndOpened)
        {
            yield return new WaitForEndOfFrame();
        }
        mBtnTrainDef.gameObject.SetActive(false);

        mLblMsg.ContentSet("Now press the unit to add to your defence force." , 0.3f);
        bool unitAdded = false;
        // Adding a unit closes the window and ends this step's wait.
        Action<UNITS> OnUnitAdd = delegate(UNITS unit)
        {
            unitAdded = true;
            mWndTrainingDef.WndClose();
        };
        mWndTrainingDef.mOnUnitAdd += OnUnitAdd;
        //idling until user is drag n pressing the unit
        while (!unitAdded)
        {
            yield return new WaitForEndOfFrame();
        }

        mSequence.nextState = Sequence.SeqDefDragUnit;
        while (mSequence.isUpdating)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Teaches deploying a unit from the unit panel, selecting it, rotating it, and the three
    /// defence stances, then requests SeqDone.
    /// </summary>
    IEnumerator SeqDefDragUnit()
    {
        bool            isSequenceDone  = false;
        Transform       unitTrans       = null;
        mPanelUnit.gameObject.SetActive(true);

        //reset unit counters
        for (int i=0; i<(int)UNITS.MAX; ++i)
        {
            UNITS curUnit = (UNITS)i;
            mPanelUnit.UnitCountSet(curUnit, 0);
        }

        //move cam closer to HQ
        StartCoroutine(LookAtZoom(mHQ.position, -10.0f, 2.0f, null));

        // Reads unitTrans, which is null until OnUnitCreated runs. It must only be called after
        // the creation wait below.
        Action ArrowOnUnitSet = delegate()
        {
            Vector3 p = WorldToUiPos(unitTrans.position, new Vector3(0.0f, 50.0f, 0.0f));
            ArrowPosSet(p, 0.0f);
        };

        mLblMsg.ContentSet("Touch the unit panel and drag it to your desired location. Drop the unit to deploy them.", 0.3f);
        Action<UnitBase> OnUnitCreated = delegate(UnitBase unit)
        {
            unitTrans           = unit.transform;
            isSequenceDone      = true;
        };

        mPanelUnit.UnitCountSet(UNITS.INFANTRY, 1);
        // Panel presses store the pressed unit in mUnitSelected, which the base class reads
        // through OnUnitPreviewSelected to preview placement.
        mPanelUnit.mOnBtnDown += OnPanelUnit;
        ArrowPosSet( mHUDUnitInfantry.transform.position + new Vector3(0.109f, 0.0f, 0.0f), 0.0f );
        mRtsUnitFacade.OnUnitCreated += OnUnitCreated;
        //idling, waiting user to finsih dragging/placing the unit
        while(!isSequenceDone)
        {
            yield return new WaitForEndOfFrame();      
        }
        // Once the unit is deployed, the panel count and the preview selection are cleared so no
        // second unit can be dropped.
        mPanelUnit.UnitCountSet(UNITS.INFANTRY, 0);
        mUnitSelected               = UNITS.NONE;
        mRtsUnitFacade.OnUnitCreated -= OnUnitCreated;

        //highlight new unit
        yield return StartCoroutine(LookAtZoom(unitTrans.position, 15.0f, 1.0f, ArrowOnUnitSet));

        //try to select the unit
        mLblMsg.ContentSet("Now touch to select the unit.", 0.3f);
        isSequenceDone = false;
        Action<UnitBase> OnUnitSelected = delegate(UnitBase unit)
        {
            isSequenceDone = true;
        };
        mRtsUnitFacade.OnUnitDefenseSelected += OnUnitSelected;
        //idling, waiting user to select the unit
        while(!isSequenceDone)
        {
            // The arrow is placed again each frame because the unit's screen position moves as the
            // camera moves.
            ArrowOnUnitSet();
            yield return new WaitForEndOfFrame();      
        }
        mRtsUnitFacade.OnUnitDefenseSelected -= OnUnitSelected;

        yield return StartCoroutine( WaitForUnitRotate("To rotate the unit clockwise, press and hold this button.", "To rotate the unit anti-clockwise, press and hold this button.") );



        //show what is unit stance
        yield return StartCoroutine( WaitForMsg("Good, now lets look into unit defencive stances.") );
        mPanelUnit.gameObject.SetActive(false);

        // Pushes the arrow away from each stance button. Each angle is set so the arrow faces the
        // button it marks.
        float offset = 0.07f;

        ArrowPosSet(mPanelStance.posNormal + new Vector3(0.0f, -offset, 0.0f), 180.0f);
        yield return StartCoroutine( WaitForMsg("Your infantry troops’ default stance is 'Guard', which means that they will be on patrol and will only attack enemies who are within their guard range.") );

        ArrowPosSet(mPanelStance.posAgg + new Vector3(-offset, -offset, 0.0f), 135.0f);
        yield return StartCoroutine( WaitForMsg("'Aggressive' stance means that the troops will pursue enemies relentlessly until either of them are destroyed") );

        ArrowPosSet(mPanelStance.posHold + new Vector3(offset, -offset, 0.0f), -135.0f);
        yield return StartCoroutine( WaitForMsg("'Hold' stance means that the troops will remain stationary and will only attack enemies within their attack range.") );


        //select the stance
        mLblMsg.ContentSet("You have the option of changing their stance to 'Aggressive' or on 'Hold'. Click on it to change the stance.", 0.3f);
        isSequenceDone = false;
        Action<UnitBehaviourDefend.STANCE> OnStanceSelected = delegate(UnitBehaviourDefend.STANCE stance)
        {
            isSequenceDone = true;
        };
        mStateDefense.OnStanceSelected += OnStanceSelected;

        //idling, waiting user to select a stance
        while(!isSequenceDone)
        {
            // The flag is cleared each frame until a stance is picked, so input meant for the
            // stance panel keeps being held back from the game.
            mPumpInputToGame = false;
            yield return new WaitForEndOfFrame();
        }
        mStateDefense.OnStanceSelected -= OnStanceSelected;
        



        //move to the next game part


        mSequence.nextState = Sequence.SeqDone;
        while (mSequence.isUpdating)
        {
            yield return new WaitForEndOfFrame();
        }
    }


    /// <summary>
    /// Clears selection, the arrow and the message, zooms back to the headquarters and plays the
    /// closing dialog from the same config. It then requests the offense tutorial scene and idles
    /// while the state machine is still updating.
    /// </summary>
    IEnumerator SeqDone()
    {
        mRtsUnitFacade.ClearSelectedUnits();

        mBtnTrainDef.gameObject.SetActive(false);
        mArrow.gameObject.SetActive(false);
        mLblMsg.ContentSet(string.Empty, 0.3f);
        yield return StartCoroutine(LookAtZoom(mHQ.position, -10.0f, 1.5f, null));

        //load dialog
        DialogSequenceSet(mCfgDialogContent.text, false);

        //idling, waiting dialog to complete
        while (!mDialogSequence.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        DialogSequenceDismiss();

        SceneMgr.Instance.SetNextScene("SceneRTSTutorialOffense", SceneMgr.TRANSITION.FADE );
        while (mSequence.isUpdating)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Completes in two phases: first it waits until the input context equals the requested
    /// gesture, then until the context returns to IDLE. The optional callback runs every frame in
    /// both phases, including the frame the gesture is first seen, so animations keep going until
    /// the player lets go.
    /// </summary>
    IEnumerator WaitForGesture(RTSInputContext inputContext, Action OnUpdateCb = null)
    {
        bool gestureDone = false;
        while(!gestureDone)
        {
            if ( mInputContext.curContext == inputContext)
            {
                gestureDone = true;
            }
            if( OnUpdateCb != null )
            {
                OnUpdateCb();
            }
            yield return new WaitForEndOfFrame();
        }

        while( mInputContext.curContext != RTSInputContext.IDLE )
        {
            if( OnUpdateCb != null )
            {
                OnUpdateCb();
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Yields one frame before showing the message and appending a "touch to continue" line. It
    /// then waits for the input context to become SELECT, clearing mPumpInputToGame on each waiting
    /// frame.
    /// </summary>
    IEnumerator WaitForMsg(string msg)
    {
        yield return new WaitForEndOfFrame();
        mLblMsg.ContentSet(msg + "\n^cfc0f<Touch to continue>" , 0.3f);
        while( mInputContext.curContext != RTSInputContext.SELECT )
        {
            mPumpInputToGame = false;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Hides the info panel's remove button, then points the arrow at the left rotation button and
    /// waits for its release, then does the same for the right button. Both waits share one
    /// callback and flag, so the flag must be reset between them. The arrow is hidden at the end.
    /// </summary>
    IEnumerator WaitForUnitRotate(string rotLContent, string rotRContent)
    {
        mPanelUnitInfo.btnRemove.gameObject.SetActive(false);
        float offset = 0.07f;

        bool isSequenceDone = false;
        Action OnRotateDone  = delegate()
        {
            isSequenceDone = true;
        };

        ArrowPosSet(mPanelUnitInfo.btnRotLTransform.position + new Vector3(-offset, offset, 0.0f), 45.0f);
        mLblMsg.ContentSet(rotLContent, 0.3f);
        mPanelUnitInfo.OnBtnRotUpL  += OnRotateDone;
        //idling, waiting user to rotate the unit
        while(!isSequenceDone)
        {
            mPumpInputToGame = false;
            yield return new WaitForEndOfFrame();      
        }
        mPanelUnitInfo.OnBtnRotUpL  -= OnRotateDone;


        isSequenceDone = false;
        ArrowPosSet(mPanelUnitInfo.btnRotRTransform.position + new Vector3(offset, offset, 0.0f), -45.0f);
        mLblMsg.ContentSet(rotRContent, 0.3f);
        mPanelUnitInfo.OnBtnRotUpR  += OnRotateDone;
        //idling, waiting user to rotate the unit
        while(!isSequenceDone)
        {
            mPumpInputToGame = false;
            yield return new WaitForEndOfFrame();      
        }
        mPanelUnitInfo.OnBtnRotUpR -= OnRotateDone;
        mArrow.gameObject.SetActive(false);
    }

    /// <summary>
    /// Forces z to -0.5 whatever the caller passed. Each call also makes the arrow visible.
    /// </summary>
    void ArrowPosSet(Vector3 pos, float ang)
    {
        pos.z = -0.5f;
        mArrow.gameObject.SetActive(true);
        mArrow.position = pos;
        mArrow.ang = ang;
    }

    /// <summary>
    /// worldOffset is added in world space before projection, so it does not scale with the
    /// on-screen size.
    /// </summary>
    void ArrowPosSetWorld(Vector3 worldPos, float ang, Vector3 worldOffset)
    {
        Vector3 pos     = WorldToUiPos(worldPos, worldOffset);
        ArrowPosSet(pos, ang);
    }

    /// <summary>
    /// Hides the message label, brings in the dialog and the black borders, parses the JSON config
    /// and loads the intro or end contents, then advances to the first entry. It returns the parsed
    /// config so the caller can change its contents.
    /// </summary>
    CfgDialogTutorial DialogSequenceSet(string jsonCfg, bool isIntro)
    {
        mLblMsg.gameObject.SetActive(false);

        mDialogSequence.TransitionIn();
        mBlackBorders.SlideIn(null);
        CfgDialogTutorial cfg = CfgDialogTutorial.JsonDeserialize(jsonCfg);
        CfgDialogContents dlgIntro = isIntro ? cfg.intro : cfg.end;
        mDialogSequence.ContentSet( dlgIntro );
        mDialogSequence.Next();
        return cfg;
    }

    /// <summary>
    /// Undoes the borders and dialog shown by DialogSequenceSet; the message label it hid is not
    /// turned back on here.
    /// </summary>
    void DialogSequenceDismiss()
    {
        mBlackBorders.SlideOut(null);
        mDialogSequence.gameObject.SetActive(false);
    }

   
    void OnPanelUnit(UNITS unit)
    {
        mUnitSelected = unit;
    }

    /// <summary>
    /// Subscribed in OnAwake to every tk2dUIItem under this object; each UI press clears
    /// mPumpInputToGame.
    /// </summary>
    void OnAnyUIComponentDown()
    {
        mPumpInputToGame = false;
    }

    /// <summary>
    /// Projects a world point, plus offset, to screen space through Camera.main, then back through
    /// the tk2d camera. The result is a position in UI space where the arrow can be drawn.
    /// </summary>
    Vector3 WorldToUiPos(Vector3 target, Vector3 offset)
    {
        Vector3 screenPos = Camera.main.WorldToScreenPoint(target + offset);
        return tk2dCamera.Instance.camera.ScreenToWorldPoint(screenPos);
	}

    /// <summary>
    /// Skipping marks the tutorial as completed and goes straight to the overworld scene without
    /// finishing the remaining steps.
    /// </summary>
    void OnBtnSkip()
    {
        GlobalDataGame.Instance.isTutorialCompleted = true;
        SceneMgr.Instance.SetNextScene("SceneOverworld", SceneMgr.TRANSITION.FADE );
    }
}
