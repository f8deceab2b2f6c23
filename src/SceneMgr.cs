/*
 * Scene transition singleton, created on first Instance access on its own GameObject on layer 31
 * and kept across loads. It adds an orthographic camera at depth 100 that draws only that layer,
 * where transition overlays live. TransitionOut plays the chosen ITransition's out phase and then
 * loads the scene named by SetNextScene; TransitionIn plays the in phase. Both run one coroutine
 * that feeds progress from 0 to 1 and then fires done callbacks, and requests made while one is
 * running are ignored. Update tracks real-time frame length and screen resizes.
 */
using UnityEngine;
using System;
using System.Collections;


public class SceneMgr : MonoBehaviour {
	public const int LAYER_ID = 31;
	
	public enum TRANSITION{
		NONE,
		FADE,
		WAVE,
		PIXELLATE,
		IRIS,
	}
	
	public enum TRANSITION_STATE{
		IN,
		IN_DONE,
		
		OUT,
		OUT_DONE,
	}
	
	private static Texture2D	mTexOverlay;

	private ITransition		mTransition;
	
	private static SceneMgr	mInstance = null;
	
	private static bool		mIsShuttingDown;
	
	private TRANSITION		mTransitionType;

	private Camera		mCam;
	private Transform	mTransform;
	
	private string		mSceneNext = string.Empty;
	private string		mScenePrev = string.Empty;
	
	private TRANSITION_STATE	mCurState = TRANSITION_STATE.OUT_DONE;
	
	/// <summary>
	/// Filled from Screen size when the component is constructed, so a resize is reported only
	/// after it differs from this.
	/// </summary>
	private Vector2	mScreenSizePrev = new Vector2(Screen.width, Screen.height);
	
	private Color	mOverlayColor = Color.black;
	
	private float	mTransDur = 0.75f;
	
	/// <summary>
	/// Static real-time frame interval, taken from realtimeSinceStartup so Time.timeScale does not
	/// affect transitions.
	/// </summary>
	private static float mDeltaTime;
	private static float mCurTime;
	
	//スクリーンサイズの変更通知
	public event System.Action mOnScrnResizeEvent;
	//遷移完了通知
	public event System.Action mOnTransitionInDoneEvent;
	public event System.Action mOnTransitionOutDoneEvent;
	
	public TRANSITION_STATE transitionState{ get{ return mCurState;}}
	
	//遷移中かどうか
	public bool isTransitioning{
		get{
			return (mCurState != TRANSITION_STATE.IN_DONE && mCurState != TRANSITION_STATE.OUT_DONE);
		}
	}
	
	//Singletonインスタンスを取得するのに使う
	public static SceneMgr Instance{
		get{
			
			if(mInstance == null){
				mInstance = new GameObject("SceneMgr").AddComponent<SceneMgr>();
				mInstance.gameObject.layer = LAYER_ID;
			}
			
			return mInstance;
		}
	}
	
	//Update()間隔
	public static float deltaTime{
		get{ return mDeltaTime;}
	}
	
	//Update()間隔 制限付き(俺設定60FPSレベル)
	public static float deltaTimeCapped{
		get{
			// Frames longer than 30 ms report about 1/60 s, so a hitch (for example a 100 ms scene
			// load frame) cannot jump a transition far ahead.
			if(mDeltaTime > 30f/1000){
				return 0.01667f;
			}
			
			return mDeltaTime;
		}
	}
	
	public static bool isShuttingDown{
		get{ return mIsShuttingDown;}
	}
	
	//白1枚テクスチャ
	public static Texture2D texOverlay{
		get{ return mTexOverlay;}
	}
	
	public Camera camTrans{
		get{ return mCam;}
	}
	
	public Transform transform{
		get{ return mTransform;}
	}
	
	//画面を覆うオーバーレイのカラー設定
	public Color overlayColor{
		get{ return mOverlayColor;}
		set{ mOverlayColor = value;}
	}

	//前のシーンの取得
	public string scenePrev{
		get{ return mScenePrev;}
	}
	
	//オーバーレイの出現、消失にかかる時間
	public float transitionDuration{
		get{ return mTransDur;}
	}
	
	void Awake(){	
		DontDestroyOnLoad(gameObject);
		
		//OverlayTexture生成
		if(mTexOverlay == null){
			mTexOverlay = Util.TextureCreate(Color.white, TextureFormat.RGB24);
		}
		
		//Transform AddComponent
		mTransform = GetComponent<Transform>();
		
		//Camera AddComponent
		{
			mCam = gameObject.AddComponent<Camera>();

			// Clearing nothing lets this camera draw over the other cameras' output.
			mCam.clearFlags 			= CameraClearFlags.Nothing;
			
			// int.MinValue has only the top bit set, which is layer 31.
			mCam.cullingMask			= int.MinValue;

			mCam.isOrthoGraphic			= true;
			
			mCam.depth					= 100;
			
			gameObject.AddComponent<GUILayer>();
		}
		
		mIsShuttingDown = false;
		
		// Resets _GlobalTint to white so shaders reading it start untinted.
		GlobalTintReset();
	}
	
	void OnApplicationQuit(){
		GlobalTintReset();
		
		mIsShuttingDown = true;
		// The instance is destroyed and cleared at quit; isShuttingDown lets other code avoid
		// touching it then.
		DestroyImmediate(mInstance.gameObject);
		mInstance = null;
	}

	void Update(){
		//サイズの変更をチェック
		if(mOnScrnResizeEvent != null){
			if(mScreenSizePrev.x != Screen.width || mScreenSizePrev.y != Screen.height){
				mOnScrnResizeEvent();
			
				mScreenSizePrev.x = Screen.width;
				mScreenSizePrev.y = Screen.height;
			}
		}
		
		// On the first frame mCurTime is 0, so the delta is the whole time since startup;
		// deltaTimeCapped bounds that.
		mDeltaTime	= Time.realtimeSinceStartup - mCurTime;
		mCurTime 	= Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Steps progress by deltaTimeCapped / mTransDur. With a 0.5 s fade at 60 fps that is about
	/// 0.033 per frame, or about 30 frames, and progress 1 is sent last so the end state is exact.
	/// </summary>
	IEnumerator OnTransition(){
		
		float	curX = 0f;
		
		float	vel = 1f / mTransDur;
		
		if(mTransition != null){
			
			// Defaults to the in-phase update and is switched below for the out phase.
			Action<float>	onTransUpdate = mTransition.OnTransitionInUpdate;
			
			if(mCurState == TRANSITION_STATE.IN){
				mTransition.OnTransitionInStart();
				
				// Each in phase clears any global tint left from the previous scene.
				GlobalTintReset();
			}else{
				mTransition.OnTransitionOutStart();
				
				onTransUpdate = mTransition.OnTransitionOutUpdate;
			}

			while(curX <= 1f){
				
				onTransUpdate(curX);
				
				curX += deltaTimeCapped * vel;
		
				yield return new WaitForEndOfFrame();
			}
		
			onTransUpdate(1f);
		}

		// State is set before the callbacks, so handlers see isTransitioning as false and may
		// start the next transition.
		if(mCurState == TRANSITION_STATE.IN){	
			mCurState = TRANSITION_STATE.IN_DONE;
			
			if(mTransition != null)
				mTransition.OnTransitionInDone();
				
			if(mOnTransitionInDoneEvent != null)
				mOnTransitionInDoneEvent();
	    }else{
			mCurState = TRANSITION_STATE.OUT_DONE;
			
			if(mTransition != null)
				mTransition.OnTransitionOutDone();
				
			if(mOnTransitionOutDoneEvent != null)
				mOnTransitionOutDoneEvent();
			
			// The next scene loads only after the out callbacks have run, while the overlay still
			// covers the screen.
			Application.LoadLevel(mSceneNext);
		}
	}
	
	public void GlobalTintReset(){
		Shader.SetGlobalColor("_GlobalTint", Color.white);	
	}
	
	public void SetNextScene(string scene, TRANSITION transType = TRANSITION.FADE){
		// A request for the scene already targeted, or one made mid-transition, is dropped.
		// mScenePrev is the previously requested name, not necessarily a loaded scene.
		if(mSceneNext == scene || isTransitioning)
			return;
			
		mScenePrev = mSceneNext;
		mSceneNext = scene;
		
		TransitionOut(transType);
	}
	
	public void TransitionIn(TRANSITION transType = TRANSITION.FADE){
		if(isTransitioning)
			return;
			
		mCurState = TRANSITION_STATE.IN;
		
		TransitionInit(transType);
		
		StartCoroutine(OnTransition());
	}
	
	public void TransitionOut(TRANSITION transType = TRANSITION.FADE){
		if(isTransitioning)
			return;
			
		mCurState = TRANSITION_STATE.OUT;

		TransitionInit(transType);
		
		StartCoroutine(OnTransition());
	}
	
	/// <summary>
	/// Reuses the current ITransition when the type is unchanged; otherwise it UnInits the old one
	/// and builds the new type. It then picks the duration for this phase.
	/// </summary>
	private void TransitionInit(TRANSITION transType){
		bool creatable = true;
		
		if(mTransitionType == transType){
			creatable = false;
		}
			
		mTransitionType = transType;
		
		if(mTransition != null && creatable){
			mTransition.UnInit();
		}
		
		float	dur = 0.75f;
		
		switch(mTransitionType){
			case TRANSITION.FADE:
				
				if(creatable){
					mTransition = new TransFade();
				}

				// A fade lasts 0.5 s coming in and 0.25 s going out.
				dur = (mCurState == TRANSITION_STATE.IN) ? 0.5f : 0.25f;
			break;
			case TRANSITION.WAVE:
				if(creatable){
					mTransition = new TransWave();
				}
				
				dur = 1f;
			break;
		
			case TRANSITION.PIXELLATE:
				if(creatable)
					mTransition = new TransPixellate();
					
				dur = 0.75f;
			break;
			case TRANSITION.IRIS:
				if(creatable)
					mTransition = new TransIris();
			// IRIS keeps the default 0.75 s.
			break;
			default:
				// NONE has no transition, so the coroutine goes straight to the done callbacks
				// and, for an out phase, the scene load.
				mTransition = null;
			break;
		}
		
		mTransDur = dur;
	}
}
