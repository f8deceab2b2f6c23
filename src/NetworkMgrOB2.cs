/*
 * Abstract base for the game's server link, reached through one shared instance, with an account
 * and game-data loading sequence and a logout countdown, while subclasses supply every server
 * call. Instance creates a NetworkMgrSfs on a new GameObject on first use and returns null once
 * the application is quitting. Awake forwards GlobalDataGame point changes to the server setters,
 * then hands over to the subclass's OnAwake. RetrieveInfoFromServer creates an account when none
 * exists, then loads game info and defense logs, waiting on each callback by polling a flag once
 * per frame and reporting progress through mOnGameInfoStatus.
 */
using System;
using System.Collections;

using UnityEngine;

public abstract class NetworkMgrOB2 : MonoBehaviour
{
	#region CONST
	public const int ACC_ID_NONE = -1;
	#endregion

	public delegate void GameInfoGetHandler(string layout, string deployOff, string deployDef, string upgInfo, int vps, string collectedDate, PlayerGameInfo[] opponents, string rewardCfg, int scanCost);

	public event Action<string> mOnGameInfoStatus;
	public event Action mOnGameInfoLoaded;

	public event Action<bool, string> mOnLogin;
	public event Action<string> mOnLoginError;
	/// <summary>
	/// These are plain delegate fields, not events, so outside code can assign them directly, and
	/// an assignment replaces any earlier handler.
	/// </summary>
	public Action mOnConnectionLost;
	public Action<string, int> mOnLogoutCountdown;
	public Action mOnLogoutCountdownDone;
	public event Action mOnGameInfoInitEnter;
	/// <summary>
	/// Polled each frame during account creation until it returns a non-empty player name.
	/// </summary>
	public Func<string> mOnGameInfoInitUpdate;

	private IEnumerator mLogoutCountdownTask;
	private static bool mIsShuttingDown;


	/// <summary>
	/// Stays ACC_ID_NONE until an account is created, which is what myAccountExists checks.
	/// </summary>
	protected int mAccountId = ACC_ID_NONE;
	 
	public int myAccountId
	{
		get { return mAccountId; }
	}

	public bool myAccountExists {get{ return mAccountId != ACC_ID_NONE;}}

	/// <summary>
	/// NETWORK MGR
	/// </summary>
	protected static NetworkMgrOB2 mInstance = null;

	public static bool isShuttingDown
	{
		get
		{
			if (mInstance != null)
				return mIsShuttingDown;

			// With no instance this reports true rather than creating one.
			return true;
		}
	}

	protected NetworkMgrOB2() { }

	public static NetworkMgrOB2 Instance
	{
		get
		{
			if (mIsShuttingDown)
			{
				return null;
			}

			if (mInstance == null)
			{
				mInstance = new GameObject("NetworkMgr").AddComponent<NetworkMgrSfs>();
			}

			return mInstance;
		}
	}

	/// <summary>
	/// Disconnects first, then stops Instance from creating a new manager during teardown.
	/// </summary>
	private void OnApplicationQuit()
	{
		Disconnect();
		mIsShuttingDown = true;
	}

	protected void OnConnectionLost()
	{
		if (mOnConnectionLost != null)
		{
			mOnConnectionLost();
		}
	}

	protected void OnLogin(bool success, string serverStatus)
	{
		if (mOnLogin != null)
		{
			mOnLogin(success, serverStatus);
		}
	}

	protected void OnLoginError(string errorMsg)
	{
		if (mOnLoginError != null)
		{
			mOnLoginError(errorMsg);
		}

		// The error also goes out as a status line, so status listeners see it too.
		GameInfoStatusSet("Login Error [Reason]: " + errorMsg);
	}

	protected void OnConnectionError()
	{
		print("CONNECTION ERROR");
	}

	private void Awake()
	{
		GlobalDataGame gbl = GlobalDataGame.Instance;
		// Point changes in GlobalDataGame are forwarded to the subclass's server setters.
		gbl.mOnVictoryPtsUpdate += VictoryPtsSet;
		gbl.mOnRepUpdate += ReputationPtsSet;
		gbl.mOnExpUpdate += ExperiencePtsSet;
		print("NETWORK OB2 START");
		OnAwake();
	}

	#region ABSTRACTION
	protected abstract void OnAwake();
	public abstract void Connect(string signInId);
	public abstract void Disconnect();
	public abstract void Login();

	public abstract void GameInfoInit(GameInfoGetHandler OnLoadCb);

	public abstract void DefenseLayoutSave(string json);
	public abstract void UpgradeInfoSave(string json);
	public abstract void UnitDeployInfoSetOffense(string json);
	public abstract void UnitDeployInfoSetDefense(string json);
	public abstract void VictoryPtsSet(int vp);
	public abstract void ReputationPtsSet(int rep);
	public abstract void ExperiencePtsSet(int exp);
	public abstract void VictoryPtsCollectedDateSet(string date);
	public abstract void DefenseLogGet(Action<DefenseLog[]> onDoneCb);
	public abstract void DefenseLogClear();
	public abstract void ShieldReset();

	public abstract void OpponentLayoutInfoGet(int accId, Action <string, string> OnDoneCb);
	public abstract void OpponentListGet(int numOpp, Action<PlayerGameInfo[]> OnDoneCb);
	public abstract void OpponentListGetDebug(int[] accIds, Action<PlayerGameInfo[]> OnDoneCb);
	public abstract void OpponentIsOnline(int accId, Action<bool> onDoneCb);
	public abstract void OpponentVictoryReputationUpdate(int accId, int vpUpdate, int rpUpdate, int xpUpdate, int vpCap);
	public abstract void OpponentDefenseLogUpdate(int accId, string jsonLog);

	protected abstract void PlayerAccountCreate(string playerName, Action<int, int, int> OnDoneCb);

	public abstract void LeaderboardGet(Action<PlayerInfo[]> OnDoneCb);
	public abstract void LeaderboardFriendsGet(string[] socialIds, Action<PlayerInfo[], string[]> OnDoneCb);
	#endregion

	#region INFO RETRIEVAL
	protected void PlayerInfoMineSet(PlayerInfo info)
	{
		GlobalDataGame.Instance.MyPlayerInfoInit(info);
	}

	protected IEnumerator RetrieveInfoFromServer()
	{
		print("RETRIEVE");

		if (!myAccountExists)
		{
			yield return StartCoroutine(AccountCreateProcess());
		}
		yield return StartCoroutine( GameInfoRetrieve());

		GameInfoStatusSet("Retrieving Done");
		if (mOnGameInfoLoaded != null) mOnGameInfoLoaded(); 
		print("RETRIEVE DONE");
	}
	
	IEnumerator AccountCreateProcess()
	{
		GameInfoStatusSet("Creating Account...");
		if (mOnGameInfoInitEnter != null) mOnGameInfoInitEnter();
		string playerName = null;
		if (mOnGameInfoInitUpdate != null)
		{
			// With no handler set, playerName stays null and the account is created without a
			// name.
			while(string.IsNullOrEmpty(playerName))
			{
				playerName = mOnGameInfoInitUpdate();
				yield return new WaitForEndOfFrame();
			}
		}

		bool isDone = false;
		int startRp = 1;
		// These are defaults only; the creation callback overwrites both with the server's values.
		int startVp = 2000;
		Action<int, int, int> OnDone = (accId, startRpCur, startVpCur) => 
		{
			mAccountId = accId;
			startRp = startRpCur;
			startVp = startVpCur;
			isDone = true; 
		};

		PlayerAccountCreate(playerName, OnDone);
		while(!isDone)
		{
			yield return new WaitForEndOfFrame();
		}

		print ("PLAYER NAME INIT:" + playerName + " RP:" + startRp + " VP:" + startVp);

		GlobalDataGame gbl = GlobalDataGame.Instance;
		// The new account is seeded locally and on the server with player info, starting VP, the
		// collection date and the default defense layout.
		PlayerInfoMineSet(new PlayerInfo(mAccountId, playerName, 0, startRp));
		gbl.victoryPts = startVp; VictoryPtsSet(startVp);
		VictoryPtsCollectedDateSet(gbl.dateCollectedResourceVP);
		DefenseLayoutSave(gbl.cfgDefaultLayoutJson);

		isDone = false;
		Action<PlayerGameInfo[]> onOpponentGetDone = (PlayerGameInfo[] opponents) => 
		{
			isDone = true;
			gbl.playerInfoOpponents = opponents;
		};
		// Waits for four opponents too, so RetrieveInfoFromServer moves on only after they are
		// stored.
		OpponentListGet(4, onOpponentGetDone);
		while(!isDone)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	IEnumerator GameInfoRetrieve()
	{
		print ("GETTIN INFOS");
		GameInfoStatusSet("Retrieving Game Info...");
        
		bool isDone = false;
		GlobalDataGame gbl = GlobalDataGame.Instance;
		GameInfoGetHandler OnDone = (layout, deployOff, deployDef, upgInfo, vps, collectedDate, opponents, rewardCfg,scanCost) => 
		{
			// Returning here leaves isDone false, so GameInfoRetrieve keeps waiting at the loop
			// below.
			if (string.IsNullOrEmpty(rewardCfg))
			{
				GameInfoStatusSet("Error: Game cfg is missing");
				return;
			}
			gbl.GameInfoInit(layout, deployOff, deployDef, upgInfo, vps, collectedDate, opponents, rewardCfg,scanCost);
			isDone = true;
		};
		GameInfoInit(OnDone);

		while(!isDone)
		{
			yield return new WaitForEndOfFrame();
		}

		GameInfoStatusSet("Retrieving Game Logs...");
		isDone = false;
		Action<DefenseLog[]> onDefLogGet = (DefenseLog[] logs) => 
		{
			gbl.defenseLogs = logs;
			isDone = true;
		};
		DefenseLogGet(onDefLogGet);
		while(!isDone)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	#endregion

	public void LogoutCountdownStart(string content, int durationInSecs)
	{
		// Restarting stops any countdown still running, so only the latest one ticks.
		if (mLogoutCountdownTask != null) StopCoroutine(mLogoutCountdownTask);

		mLogoutCountdownTask = LogoutCountdown(content, durationInSecs);
		StartCoroutine(mLogoutCountdownTask);
	}

	IEnumerator LogoutCountdown(string content, int duration)
	{
		// For example, 3 seconds reports 3, 2 and 1 a second apart, then signals done after the
		// third wait; zero or less signals done at once.
		while(duration > 0)
		{
			if (mOnLogoutCountdown != null) mOnLogoutCountdown(content, duration);
			--duration;
			yield return new WaitForSeconds(1);
		}

		if (mOnLogoutCountdownDone != null) mOnLogoutCountdownDone();
	}

	/// <summary>
	/// A single funnel for progress text; nothing is sent when no one subscribes.
	/// </summary>
	void GameInfoStatusSet(string status)
	{
		if(mOnGameInfoStatus != null)
		{
			mOnGameInfoStatus(status);
		}
	}
}
