/*
 * A SmartFox client that serves as the network backend of NetworkMgrOB2. On Awake it connects, and
 * a successful connection triggers a login. A successful login starts a keep-alive beacon and the
 * RetrieveInfoFromServer coroutine. Each request method sends an ExtensionRequest made of a
 * ServerCmd string and a payload built by the matching ExtWrapper Wrap call, to which any
 * completion callback is passed. OnExtensionResponse sends each reply, by the same command string,
 * to that wrapper's UnWrap. No event handler runs until FixedUpdate calls ProcessEvents, and all
 * methods share the single mSfs client and the sign-in id.
 */
using System;
using UnityEngine;

using Sfs2X;
using Sfs2X.Util;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Logging;

/// <summary>
/// ServerCmd
/// MACC ; request account creation
/// MGIG ; request for game information ie all priceless variables
/// MLS  ; request to save defense layout
/// MUIS ; request to save upgrade info
/// MDISO; request to save offense unit deploy info
/// MDISF; request to save defense unit deploy info
/// MVPS ; request to save victory point
/// MREPS; request to save reputation point
/// MVPCDS; request to save vicory marker collected date
/// MSR  ; request server to reset shield duration of user
/// MDLG ; request for defense logs
/// MDLC ; request defense logs be cleared
/// OG   ; request server to return player list for opponents
/// OIO  ; request to see if opponent is online
/// OLIG ; request opponent last layout info
/// OVRPU;request to update opponent victory / reputation point
/// ODLU ; request to update opponent defense log
/// LBG  ; leaderboards
/// MFLG ; Leaderboard Friends 
/// </summary>

public class NetworkMgrSfs : NetworkMgrOB2
{
    /// <summary>
    /// The one active client. Connect replaces it and Disconnect sets it to null. FixedUpdate and
    /// KeepAliveBeaconSend check it for null, but the request methods use it directly, so they need
    /// a prior Connect.
    /// </summary>
    SmartFox mSfs;

    /// <summary>
    /// Serialized, so the inspector value is the login name used by the Connect call in OnAwake;
    /// later Connect calls overwrite it.
    /// </summary>
    [SerializeField]
    private string mSignInId = "email3";

    protected override void OnAwake()
    {
        // Keeps this object, and with it the connection and its handlers, alive across scene
        // loads.
        DontDestroyOnLoad(gameObject);
        Connect(mSignInId);
    }

    /// <summary>
    /// Tears down any existing client before creating a new one, so a reconnect never leaves the
    /// old client's listeners bound to these handlers.
    /// </summary>
    void SfsInit()
    {
         //--- Shutdown previous connection and eventual listeners, if any ---//
        // NOTE: this is important to do in cases where you want to reconnect!
        if (mSfs != null)
        {
            // Remove SFS2X listeners

            mSfs.Disconnect();
            mSfs.RemoveAllEventListeners();
        }

        mSfs = new SmartFox();

         // Register callback delegates
        mSfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
        mSfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
        mSfs.AddEventListener(SFSEvent.CONNECTION_RESUME, OnConnectionResume); 
        mSfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
        mSfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
        mSfs.AddEventListener(SFSEvent.LOGOUT, OnLogout);
        mSfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        mSfs.AddEventListener(SFSEvent.ADMIN_MESSAGE, OnAdminMsg);

        print("INI");
    }

    // connect to the smartfox server and establish channel
    public override void Connect(string signInId)
    {
        SfsInit();
        mSignInId = signInId;

        // Connecting is asynchronous: the outcome arrives later as a CONNECTION event in
        // OnConnection, which calls Login on success.
        mSfs.Connect(GameDefs.SERVER_IP, GameDefs.SERVER_PORT);
        print("SIGN IN:" + mSignInId);
    }

    public override void Disconnect()
    {
        // After the first call mSfs is null, so later calls return here and do nothing.
        if (mSfs == null) return;
        mSfs.Disconnect();
        mSfs.RemoveAllEventListeners();
        mSfs = null;
    }

    public override void Login()
    {
        // The sign-in id is the user name and the password is empty; "OBF2" is the zone. The reply
        // arrives as a LOGIN or LOGIN_ERROR event.
        mSfs.Send(new LoginRequest(mSignInId, string.Empty, "OBF2"));
    }

    protected override void PlayerAccountCreate(string playerName, Action<int, int, int> OnDoneCb)
    {
        // The same pattern holds for every request below: the callback goes into the wrapper, and
        // the server's reply for this command is routed by OnExtensionResponse to
        // AccountCreate.UnWrap.
        mSfs.Send(new ExtensionRequest(
            ServerCmd.MACC,
            ExtWrapper.AccountCreate.Wrap(mSignInId, playerName, OnDoneCb)));
    }

    public override void LeaderboardGet(Action<PlayerInfo[]> OnDoneCb)
    {
        mSfs.Send(new ExtensionRequest(
            ServerCmd.LBG,
            ExtWrapper.LeaderboardGet.Wrap(OnDoneCb)));
    }
    
    public override void LeaderboardFriendsGet(string[] socialIds, Action<PlayerInfo[], string[]> OnDoneCb)
    {
        mSfs.Send(new ExtensionRequest(
            ServerCmd.MFLG,
            ExtWrapper.LeaderboardFriendsGet.Wrap(socialIds, OnDoneCb)));
    }

    public override void GameInfoInit(GameInfoGetHandler OnLoadCb)
    {
        mSfs.Send(new ExtensionRequest(
            ServerCmd.MGIG,
            ExtWrapper.GameInfoGet.Wrap(OnLoadCb)));
    }

    public override void DefenseLayoutSave(string json)
    {
        mSfs.Send(new ExtensionRequest(
            ServerCmd.MLS,
            ExtWrapper.DefenseLayoutSave.Wrap(json)));
    }

    public override void UpgradeInfoSave(string json)
    {
        mSfs.Send(new ExtensionRequest(
            ServerCmd.MUIS,
            ExtWrapper.UpgradeInfoSet.Wrap(json)));
    }

    public override void UnitDeployInfoSetOffense(string json)
    {
        mSfs.Send(new ExtensionRequest(
            ServerCmd.MDISO,
            ExtWrapper.UnitDeployInfoSet.Wrap(json)));
    }

    public override void UnitDeployInfoSetDefense(string json)
    {
        // Offense and defense deploy info share one wrapper and differ only in the command string;
        // both replies end up in UnitDeployInfoSet.UnWrap.
        mSfs.Send(new ExtensionRequest(
            ServerCmd.MDISF,
            ExtWrapper.UnitDeployInfoSet.Wrap(json)));

    }

    public override void VictoryPtsSet(int vp)
    {
        mSfs.Send(new ExtensionRequest(
            ServerCmd.MVPS,
            ExtWrapper.VictoryPtsSet.Wrap(vp)));
    }

    public override void ReputationPtsSet(int rep)
    {
        mSfs.Send(new ExtensionRequest(
            ServerCmd.MREPS,
            ExtWrapper.ReputationPtsSet.Wrap(rep)));

    }

    public override void ExperiencePtsSet(int exp)
    {
        mSfs.Send(new ExtensionRequest(
            ServerCmd.MEXPS,
            ExtWrapper.ExperiencePtsSet.Wrap(exp)));
    }

    public override void VictoryPtsCollectedDateSet(string date)
    {
        mSfs.Send(new ExtensionRequest(
            ServerCmd.MVPCDS,
            ExtWrapper.VictoryPtsCollectedDateSet.Wrap(date)));
    }

    public override void ShieldReset()
    {
        // The wrapper takes no arguments; the command alone identifies the request.
        mSfs.Send(new ExtensionRequest(
            ServerCmd.MSR,
            ExtWrapper.ShieldReset.Wrap()));
    }

    public override void DefenseLogGet(Action<DefenseLog[]> onDoneCb)
    {
        mSfs.Send(new ExtensionRequest(
            ServerCmd.MDLG,
            ExtWrapper.DefenseLogGet.Wrap(onDoneCb)));
    }

    public override void DefenseLogClear()
    {
        mSfs.Send(new ExtensionRequest(
            ServerCmd.MDLC,
            ExtWrapper.DefenseLogClear.Wrap()));
    }

    public override void OpponentLayoutInfoGet(int accId, Action<string, string> OnDoneCb)
    {
        mSfs.Send(new ExtensionRequest(
            ServerCmd.OLIG,
            ExtWrapper.OpponentLayoutInfoGet.Wrap(accId, OnDoneCb)));
    }

    public override void OpponentListGet(int numOpp, Action<PlayerGameInfo[]> OnDoneCb)
    {
        mSfs.Send(new ExtensionRequest(
           ServerCmd.OG,
           ExtWrapper.OpponentGet.Wrap(numOpp, OnDoneCb)));
    }

    public override void OpponentListGetDebug(int[] accIds, Action<PlayerGameInfo[]> OnDoneCb)
    {
        // Takes explicit account ids instead of a count and uses its own command, OGD, and its own
        // wrapper.
        mSfs.Send(new ExtensionRequest(
           ServerCmd.OGD,
           ExtWrapper.OpponentGetDebug.Wrap(accIds, OnDoneCb)));
    }

    public override void OpponentIsOnline(int oppAccountId, Action<bool> OnDoneCb)
    {
        mSfs.Send(new ExtensionRequest(
            ServerCmd.OIO,
            ExtWrapper.OpponentIsOnline.Wrap(oppAccountId, OnDoneCb)));
    }

    public override void OpponentVictoryReputationUpdate(int accId, int vpUpdate, int rpUpdate, int xpUpdate, int vpCap)
    {
        mSfs.Send(new ExtensionRequest(
            ServerCmd.OVRPU,
            ExtWrapper.OpponentVpRepUpdate.Wrap(accId, vpUpdate, rpUpdate, xpUpdate, vpCap)));
    }

    public override void OpponentDefenseLogUpdate(int accId, string jsonLog)
    {
        mSfs.Send(new ExtensionRequest(
            ServerCmd.ODLU,
            ExtWrapper.OpponentDefenseLogUpdate.Wrap(accId, jsonLog)));
    }

    /// <summary>
    /// SmartFox events wait in a queue until ProcessEvents dispatches them. Every On... handler in
    /// this class therefore runs from here, at the fixed-timestep rate rather than once per
    /// rendered frame.
    /// </summary>
    private void FixedUpdate()
    {
        if (mSfs != null)
        {
            mSfs.ProcessEvents();
        }
    }

    /// <summary>
    /// Called by name through InvokeRepeating in OnLogin. It sends an empty payload under KAB, a
    /// command OnExtensionResponse has no case for, so any reply to it is ignored.
    /// </summary>
    private void KeepAliveBeaconSend()
    {
        if (mSfs != null)
        {
            SFSObject sfsObject = new SFSObject();
            mSfs.Send(new ExtensionRequest(ServerCmd.KAB, sfsObject));
        }
    }

    // --------- Callback Functions ------------ //

    void OnConnection(BaseEvent evt)
    {
        // The SmartFox CONNECTION event carries these two keys.
        bool success = (bool)evt.Params["success"];
        string error = (string)evt.Params["errorMessage"];

        Debug.Log("On Connection callback got: " + success + " (error : <" + error + ">)");

        if (success)
        {
            // A successful connection leads straight into the login request.
            Login();
        }
        else
        {
            OnConnectionError();
        }
    }

    void OnConnectionLost(BaseEvent evt)
    {
        string reason = (string)evt.Params["errorMessage"];

        Debug.Log("CONN LOST:" + reason);

        // Calls the base class's parameterless overload, not this handler.
        OnConnectionLost();
    }

    void OnConnectionResume(BaseEvent evt)
    {
        // Only logs; no state is restored here.
        print("RESUMEE");
    }

    void OnLogin(BaseEvent evt)
    {
        SFSObject data = (SFSObject)evt.Params["data"];
        SFSUser user = (SFSUser)evt.Params["user"];

        string status = data.GetUtfString("serverStatus");
        Debug.Log("SERVER STATUS:" + status);

        string buildVer = data.GetUtfString("buildVersion");
        Debug.Log("BUILD VER:" + buildVer);
        // Version gate: when the server sends a non-empty build version that differs from
        // "v1.2b1", login is reported as failed with code "99". For example, "v1.2b2" gives
        // OnLogin(false, "99"), while an empty version passes. This check runs before the
        // maintenance check, so a mismatch reports "99" even during maintenance.
        if (!string.IsNullOrEmpty(buildVer) && buildVer != "v1.2b1")
        {
            OnLogin(false, "99");
            return;
        }

        // Status "1" is maintenance mode; the status string itself is passed on as the failure
        // code.
        if (status == "1")
        {
            // Server is not open to accept logins! [Maintenance Mode]
            OnLogin(false, status);
            return;
        }

        string name = "Offline";
        int rep = 0;
        int exp = 0;

        try
        {
            // ACC_ID_NONE means the sign-in id has no account yet, and then no player info is set.
            // If a read throws, the exception is logged and login carries on. mAccountId keeps its
            // earlier value if the "accId" read itself fails.
            mAccountId = data.GetInt("accId");
            if (mAccountId != ACC_ID_NONE)
            {
                name = data.GetUtfString("playerName");
                exp = data.GetInt("exp");
                rep = data.GetInt("rep");
                PlayerInfoMineSet(new PlayerInfo(mAccountId, name, exp, rep));
            }
        }
        catch (Exception e)
        {
            print(e.Message);

            Debug.LogWarning("SFS LOGIN ERROR");
        }

        Debug.Log("Login Successful - User name --> " + user.Name
            + " ACC_ID:" + mAccountId);

        // Send KAB Every 10sec; a new login replaces the beacon of the last one.
        CancelInvoke("KeepAliveBeaconSend");
        // A zero delay sends the first beacon right away. The string must match the method name
        // exactly, because Invoke looks it up by name.
        InvokeRepeating("KeepAliveBeaconSend", 0.0f, 10.0f);

        // The base class is told of success before the RetrieveInfoFromServer coroutine starts.
        OnLogin(true, status);

        StartCoroutine(RetrieveInfoFromServer());
    }

    void OnLoginError(BaseEvent evt)
    {
        string error = (string)evt.Params["errorMessage"];

        // Hands the server's error text to the base class overload.
        OnLoginError(error);
        Debug.Log(error);
    }

    void OnLogout(BaseEvent evt)
    {
        Debug.Log("Logged out!");
    }

    void OnAdminMsg(BaseEvent evt)
    {
        string message = (string)evt.Params["message"];
        Debug.Log("Admin MSG:" + message);

        // The expected format is "cmd;message;extra". Messages with fewer than two fields, or with
        // an unknown cmd, are only logged.
        string[] str = message.Split(';');

        if (str.Length >= 2)
        {
            string cmd = str[0];
            string serverMessage = str[1];

            switch (cmd)
            {
                case "1":

                    int countdown;
                    try
                    {
                        // "1;Going down;300" gives a countdown of 300. With "1;Going down" there
                        // is no third field, so str[2] throws, which is caught, and 600 is used.
                        // With "1;Going down;abc" TryParse fails without throwing and sets
                        // countdown to 0.
                        int.TryParse(str[2], out countdown);
                    }
                    catch (Exception e)
                    {
                        Debug.Log("MAINTENANCE STATUS EXCEPTION:" + e.Message);
                        countdown = 600;
                    }
                    LogoutCountdownStart(serverMessage, countdown);
                    break;
            }
        }
    }

    void OnExtensionResponse(BaseEvent evt)
    {
        // The EXTENSION_RESPONSE event carries the command name under "cmd" and the reply payload
        // under "params".
        string cmd = (string)evt.Params["cmd"];
        SFSObject response = (SFSObject)evt.Params["params"];

        Debug.Log("Extension Responce ---> " + cmd);

        // Each case hands the reply to the UnWrap of the same wrapper that built the request. A
        // new request type needs a case here as well, or its replies are dropped.
        switch (cmd)
        {
            case ServerCmd.MACC:
                ExtWrapper.AccountCreate.UnWrap(response);
                break;

            case ServerCmd.MGIG:
                ExtWrapper.GameInfoGet.UnWrap(response);
                break;

            case ServerCmd.MLS:
                ExtWrapper.DefenseLayoutSave.UnWrap(response);
                break;

            case ServerCmd.MUIS:
                ExtWrapper.UpgradeInfoSet.UnWrap(response);
                break;

            case ServerCmd.MDISO:
            // Both deploy-info commands share one wrapper, so they fall through to a single
            // UnWrap.
            case ServerCmd.MDISF:
                ExtWrapper.UnitDeployInfoSet.UnWrap(response);
                break;

            case ServerCmd.MVPS:
                ExtWrapper.VictoryPtsSet.UnWrap(response);
                break;

            case ServerCmd.MEXPS:
                ExtWrapper.ExperiencePtsSet.UnWrap(response);
                break;

            case ServerCmd.MREPS:
                ExtWrapper.ReputationPtsSet.UnWrap(response);
                break;

            case ServerCmd.MVPCDS:
                ExtWrapper.VictoryPtsCollectedDateSet.UnWrap(response);
                break;

            case ServerCmd.MSR:
                ExtWrapper.ShieldReset.UnWrap(response);
                break;

            case ServerCmd.MDLG:
                ExtWrapper.DefenseLogGet.UnWrap(response);
                break;

            case ServerCmd.MDLC:
                ExtWrapper.DefenseLogClear.UnWrap(response);
                break;

            case ServerCmd.OG:
                ExtWrapper.OpponentGet.UnWrap(response);
                break;

            case ServerCmd.OGD:
                ExtWrapper.OpponentGetDebug.UnWrap(response);
                break;

            case ServerCmd.OLIG:
                ExtWrapper.OpponentLayoutInfoGet.UnWrap(response);
                break;

            case ServerCmd.OVRPU:
                ExtWrapper.OpponentVpRepUpdate.UnWrap(response);
                break;

            case ServerCmd.OIO:
                ExtWrapper.OpponentIsOnline.UnWrap(response);
                break;

            case ServerCmd.ODLU:
                ExtWrapper.OpponentDefenseLogUpdate.UnWrap(response);
                break;
            case ServerCmd.LBG:
                ExtWrapper.LeaderboardGet.UnWrap(response);
                break;
            case ServerCmd.MFLG:
                ExtWrapper.LeaderboardFriendsGet.UnWrap(response);
                break;
        }
    }
}
