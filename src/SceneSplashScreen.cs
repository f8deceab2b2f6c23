/*
 * Runs the splash scene. It authenticates through OB2Social, then subscribes to NetworkMgrOB2
 * events and retries connecting every three seconds until login succeeds, showing a message box
 * for maintenance or new-version statuses. First-time players get a name window whose transition
 * dims the background, and the network manager polls for the entered name. Once the fade-in has
 * finished and game info has loaded, it moves to the defense scene, or to the tutorial if that is
 * not completed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneSplashScreen : MonoBehaviour
{
    [SerializeField]
    private string mSignInId = "email3";

    [SerializeField]
    private tk2dTextMesh mLblLoadinStatus;

    [SerializeField]
    private WndEnterName mWndEnterName;

    [SerializeField]
    private WndMsgBox mWndMsgBox;

    //fade only
    [SerializeField]
    private tk2dSprite mBg;
    [SerializeField]
    private tk2dSprite mTitle;
    //fade only

    private bool mLoggedIn;
    private bool mDoneTransIn;
    private bool mDoneLoading;

    private void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        ToolTipGlobal.Instance.Dismiss();

        OB2Social.Instance.Init();
    }

    private void Start()
    {

        // The inspector value is discarded; the id used for connecting comes from the social login
        // in NetworkInit.
        mSignInId = null;
        OB2Social.Instance.Authenticate(OnSocialAuthenticated);
        SceneMgr.Instance.TransitionIn(SceneMgr.TRANSITION.FADE);
        SceneMgr.Instance.mOnTransitionInDoneEvent += OnTransitionInDone;
        StartCoroutine(WaitForTransitionAndLoad()); //According to tk2dSpriteGuiLayout, the scene init is not done in Start()

    }

    private void OnDisable()
    {
        // Skips unsubscribing while NetworkMgrOB2 is shutting down, so its Instance is not
        // requested then.
        if (NetworkMgrOB2.isShuttingDown)
        {
            return;
        }
        print("SHUTTIN");
        NetworkMgrOB2 networkMgrInst = NetworkMgrOB2.Instance;
        networkMgrInst.mOnGameInfoStatus -= OnGameInfoLoading;
        networkMgrInst.mOnGameInfoLoaded -= OnGameInfoLoadingDone;
        networkMgrInst.mOnGameInfoInitEnter -= OnGameInfoInitFirstTimeEnter;
        networkMgrInst.mOnGameInfoInitUpdate -= OnGameInfoInitFirstTimeUpdate;
        networkMgrInst.mOnLogin -= OnLogin;
    }

    private void OnTransitionInDone()
    {
        mDoneTransIn = true;
        Shader.WarmupAllShaders();
        // Unsubscribes after the first fade-in, so later transitions neither set the flag nor warm
        // shaders again.
        SceneMgr.Instance.mOnTransitionInDoneEvent -= OnTransitionInDone;
    }

    private void OnSocialAuthenticated(bool success, string authMsg)
    {
        if(success)
        {
            print("Successfully authenticated. Social Id: " + OB2Social.Instance.myInfo.id);
            NetworkInit(OB2Social.Instance.myInfo.id);
            mLblLoadinStatus.text = authMsg + "\nLogging in...";
        }
        else
        {
            //Can't authenticated due to not signed in with google or caught exception
            mLblLoadinStatus.text = authMsg;
        }
    }

    private void OnGameInfoInitFirstTimeEnter()
    {

        mWndEnterName.WndOpen();
        mWndEnterName.OnTransitionUpdate += OnWndTransitionUpdate;
    }

    /// <summary>
    /// Maps the window's transition ratio to a grey level between 1 and 0.5: fading in, ratio 0
    /// gives 1.0 and ratio 1 gives 0.5; fading out, ratio 0 gives 0.5 and ratio 1 gives 1.0. Only
    /// RGB changes, and alpha stays 1.
    /// </summary>
    private void OnWndTransitionUpdate(bool isTransin, float ratio)
    {
        float halfRatio = 0.5f;
        float halfAlpha = ratio * halfRatio; 

        float alpha = (isTransin) ? 1.0f - halfAlpha : halfRatio + halfAlpha;
        Color alphaColor = new Color(alpha, alpha, alpha, 1.0f);

        mBg.color = alphaColor;
        mTitle.color = alphaColor;

    }


    /// <summary>
    /// Handed to the network manager as mOnGameInfoInitUpdate; returns null while the name window
    /// is still open and the entered name once it has closed.
    /// </summary>
    private string OnGameInfoInitFirstTimeUpdate()
    {
        if (!mWndEnterName.gameObject.activeSelf)
        {
            return mWndEnterName.playerName;
        }
        return null;
    }

    private void OnGameInfoLoading(string loadingStatus)
    {
        mLblLoadinStatus.text = loadingStatus;
    }

    private void NetworkInit(string signInId)
    {
        NetworkMgrOB2 networkMgrInst = NetworkMgrOB2.Instance;
        networkMgrInst.mOnGameInfoStatus    += OnGameInfoLoading;
        networkMgrInst.mOnGameInfoLoaded    += OnGameInfoLoadingDone;
        networkMgrInst.mOnGameInfoInitEnter += OnGameInfoInitFirstTimeEnter;
        networkMgrInst.mOnGameInfoInitUpdate += OnGameInfoInitFirstTimeUpdate;
        networkMgrInst.mOnLogin             += OnLogin;

        mSignInId = signInId;

        // Started by name so that OnLogin and OnMsgBoxClosed can stop and restart it with the
        // string overloads.
        StartCoroutine("ConnectionAttempt");

        // On connection loss, or when the logout countdown ends, this disconnects, reloads the
        // splash scene and clears the system message.
        Action onConnLost = () =>
        {
            NetworkMgrOB2.Instance.Disconnect();
            SceneMgr.Instance.SetNextScene("SceneSplashScreen", SceneMgr.TRANSITION.FADE);   
            Notifier.Instance.SystemMsgShow(null);
        };

        Action<string, int> logoutcolldownUpdate = (string content, int curTime) =>
        {
            Notifier.Instance.SystemMsgShow(content + DateTimeElapsed.TimeFormat(curTime));
        };


        networkMgrInst.mOnConnectionLost = onConnLost;
        networkMgrInst.mOnLogoutCountdown = logoutcolldownUpdate;
        networkMgrInst.mOnLogoutCountdownDone = onConnLost;

    }

    /// <summary>
    /// Calls Connect every 3 seconds until OnLogin sets mLoggedIn through status "0"; the flag is
    /// checked only between attempts.
    /// </summary>
    IEnumerator ConnectionAttempt()
    {
        while (!mLoggedIn)
        {
            print("CONNECTT");
            NetworkMgrOB2.Instance.Connect(mSignInId);
            yield return new WaitForSeconds(3.0f);
        }
    }

    private void OnLogin(bool success, string serverStatus)
    {
        // Status "0" only records success and ends the retry loop at its next check; "1" stops
        // retries and shows a maintenance box with a retry button; "99" stops retries and clears
        // the connection-lost handler before asking for an update.
        if(serverStatus == "0")
        {
            mLoggedIn = success;
        }
        else if (serverStatus == "1")
        {
            StopCoroutine("ConnectionAttempt");
            mWndMsgBox.WndOpen();
            mWndMsgBox.ContentSet("Maintenance Break", "Server is down for maintenance. Thank you for your patience.", true);
            mWndMsgBox.OnTransitionUpdate += OnWndTransitionUpdate;
            tk2dUIItem tryAgainBtn = mWndMsgBox.BtnGet(WndMsgBox.BTN.TRY_AGAIN);

            // Removing before adding keeps repeated maintenance responses from stacking retry
            // handlers.
            tryAgainBtn.OnUp -= OnLoginRetry;
            tryAgainBtn.OnUp += OnLoginRetry;
        }
        else if (serverStatus == "99")
        {
            NetworkMgrOB2.Instance.mOnConnectionLost = null;
            StopCoroutine("ConnectionAttempt");
            mWndMsgBox.WndOpen();
            mWndMsgBox.ContentSet("New version available", "A new version is availble.\nPlease update via Google Play Store to continue.", false);
            mWndMsgBox.OnTransitionUpdate += OnWndTransitionUpdate;
        }
    }

    /// <summary>
    /// Retrying waits for the message box to finish closing, through mOnWndClosed, before
    /// connecting again.
    /// </summary>
    private void OnLoginRetry()
    {
        mWndMsgBox.WndClose();
        mWndMsgBox.mOnWndClosed -= OnMsgBoxClosed;
        mWndMsgBox.mOnWndClosed += OnMsgBoxClosed;
    }

    private void OnMsgBoxClosed()
    {
        StartCoroutine("ConnectionAttempt");
    }

    private void OnGameInfoLoadingDone()
    {
        mDoneLoading = true;
    }


    /// <summary>
    /// Polls every frame until both the loading and fade-in flags are set, in either order, then
    /// chooses the next scene.
    /// </summary>
    IEnumerator WaitForTransitionAndLoad()
    {
        while (!mDoneLoading || !mDoneTransIn)
        {
            yield return new WaitForEndOfFrame();
        }

        SceneMgr scnMgr = SceneMgr.Instance;
        scnMgr.overlayColor = Color.white;
        string nxtScn = "SceneRTSGameDefense";
        if(!GlobalDataGame.Instance.isTutorialCompleted)
        {
            nxtScn = "SceneRTSTutorialDefense";
        }
        scnMgr.SetNextScene(nxtScn, SceneMgr.TRANSITION.FADE);

    }
}
