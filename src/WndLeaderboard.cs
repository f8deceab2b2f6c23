/*
 * Runs a leaderboard window with a global tab and a friends tab, switched by a toggle group.
 * WndLeaderboardGlobal creates hidden rows once and fills them from the server list each time the
 * window is enabled. WndLeaderboardFriend loads the player's social friends, asks the server for
 * their entries, adds the player's own entry and builds a row per player. Both raise mOnVisit when
 * a row's visit button is pressed; WndLeaderboard then requests that player's base layout, stores
 * it in GlobalDataGame and loads the scouting scene.
 */
using UnityEngine;

[System.Serializable]
public class WndLeaderboardGlobal
{
	/// <summary>
	/// Number of rows Init creates and the most LeadersSet fills.
	/// </summary>
	private const int MAX_RESULT = 50;

	public event System.Action<PlayerInfo> mOnVisit;	

	[SerializeField] private ScrollAreaLeaderboard mScrollArea;
	[SerializeField] private tk2dTextMesh mLblRetrieving;

	private Color mColorRowDefault;
	private Color mColorRowMine;

	public void Init(Color rowDefault, Color rowMine)
	{
		mColorRowDefault = rowDefault;
		mColorRowMine	= rowMine;

		bool rowFlag = true;
		// Rows are made with a placeholder player and stay hidden until LeadersSet fills them;
		// rowFlag alternates from row to row.
		PlayerInfo plyr = new PlayerInfo(0, "DUMMY", 0, 0);
		for (int i = 0; i < MAX_RESULT; i++) 
		{			
			PanelLeaderboardInfo item = mScrollArea.EntryAdd(0, plyr, rowFlag);
			rowFlag = !rowFlag;
			item.mOnBtnVisit += OnBtnVisit;
			item.gameObject.SetActive(false);
		}
	}

	public void LeaderboardGlobalGet()
	{
		NetworkMgrOB2.Instance.LeaderboardGet(LeadersSet);
	}

	public void LeadersSet(PlayerInfo[] leaders)
	{
		// A null list leaves the rows and the retrieving label as they are.
		if(leaders == null)
			return;

		mLblRetrieving.gameObject.SetActive(false);

		int i = 0;
		int myAccId = NetworkMgrOB2.Instance.myAccountId;
		foreach(PlayerInfo info in leaders)
		{
			if(i >= MAX_RESULT)
				break;

			PanelLeaderboardInfo item = mScrollArea.EntryGet(i);			
			// ++i gives ranks starting at 1, and after the loop i holds the number of filled rows,
			// at most 50.
			item.InfoSet(++i, info);

			// The player's own row gets its own color and no visit button.
			bool isSelf = (info.accountId == myAccId);
			item.bgRowColor = (isSelf) ? mColorRowMine : mColorRowDefault;
			item.btnVisitShow = (!isSelf);
			item.gameObject.SetActive(true);

		}

		mScrollArea.ItmVisibleCountSet(i + 1);
	}

	private void OnBtnVisit(PlayerInfo curInfo)
	{
		if(mOnVisit != null)
		{
			mOnVisit(curInfo);
		}
	}
}

[System.Serializable]
public class WndLeaderboardFriend
{
	public event System.Action<PlayerInfo> mOnVisit;
	public event System.Action<PanelLeaderboardInfo> mOnItmAdded;

	[SerializeField] private ScrollAreaLeaderboard mScrollArea;
	[SerializeField] private WndLeaderboard mWndContainer;
	[SerializeField] private tk2dTextMesh mLblRetrieving;

	private Color mColorRowDefault;
	private Color mColorRowMine;

	public void Init(Color rowDefault, Color rowMine)
	{
		mColorRowDefault = rowDefault;
		mColorRowMine	= rowMine;
	}

	public void FriendsGet()
	{		
		OB2Social.Instance.FriendsLoad(OnFriendsLoaded);
	}

	private void OnFriendsLoaded(bool success)
	{
		if(success)
		{
			UserInfo[] friends = OB2Social.Instance.friends;
			System.Collections.Generic.List<string> friendsList = new System.Collections.Generic.List<string>();
			for (int i = 0; i < friends.Length; i++) 
			{
				// The social friend ids are sent to the server, which answers with their entries
				// and the matching social ids.
				friendsList.Add(friends[i].id);
			}

			NetworkMgrOB2.Instance.LeaderboardFriendsGet(friendsList.ToArray(), OnLeaderboardFriendsRetrieved);
		}	
		else
		{
			Debug.Log("Load Friend failed.");
		}
	}



	private void OnLeaderboardFriendsRetrieved(PlayerInfo[] friendsInfo, string[] socialIds)
	{		
		mLblRetrieving.gameObject.SetActive(false);
		// The player's own entry and social id are appended at the same position, so the two
		// arrays stay paired by index.
		friendsInfo = new System.Collections.Generic.List<PlayerInfo>(friendsInfo){GlobalDataGame.Instance.playerInfoMine}.ToArray();
		socialIds = new System.Collections.Generic.List<string>(socialIds){OB2Social.Instance.myInfo.id}.ToArray();
		System.Collections.Generic.Dictionary<int, string> accId2SocialId = new System.Collections.Generic.Dictionary<int, string>();


		for (int i = 0; i < friendsInfo.Length; i++) 
		{			
			Debug.Log("LIST:" + friendsInfo[i].accountId + " SID:" + socialIds[i]);
			// Dictionary.Add throws if an account id appears twice, for example if the response
			// already holds the player's own account.
			accId2SocialId.Add(friendsInfo[i].accountId, socialIds[i]);
		}

		// Sorting comes after the map is built, so social ids are then looked up by account id
		// rather than by position.
		System.Array.Sort<PlayerInfo>(friendsInfo, new PlayerInfoComparerRep());

		int myAccId = NetworkMgrOB2.Instance.myAccountId;
		bool rowFlag = true;
		Transform tWndContainer = mWndContainer.transform;
		Vector3 curScale = tWndContainer.localScale;
		// Rows are added with the container at unit scale, and its scale is restored after the
		// loop.
		tWndContainer.localScale = Vector3.one;

		for (int i = 0; i < friendsInfo.Length; i++) 
		{
			PlayerInfo info = friendsInfo[i];
			// Every sorted account must be in the map, or this lookup throws.
			UserInfo socialInfo = SocialUserGet(accId2SocialId[info.accountId]);
			bool isSelf = (info.accountId == myAccId);
			bool socialInfoFound = (socialInfo != null);

			// The rank is the sorted position plus one. The player's own row always passes true,
			// while rowFlag still alternates for every row.
			PanelLeaderboardInfo item = mScrollArea.EntryAdd(i + 1, info, (isSelf) ? true : rowFlag);

			if(socialInfoFound)
				item.playerName = socialInfo.name;

			// Without a social match, the server name stays and the picture is cleared.
			item.imgPlayer = (socialInfoFound) ? socialInfo.image : null;
			item.mOnBtnVisit += OnBtnVisit;
			item.btnVisitShow = (!isSelf);
			item.bgRowColor = (isSelf) ? mColorRowMine : mColorRowDefault;

			// Lets the owning window register each new row; WndLeaderboard passes it to UiItmAdd.
			if(mOnItmAdded != null)
			{
				mOnItmAdded(item);
			}
			rowFlag = !rowFlag;
		}

		tWndContainer.localScale = curScale;

	}


	private UserInfo SocialUserGet(string socialId)
	{		
		// Returns null if the player's own social info is not loaded, the player's own info if the
		// id is theirs, and otherwise the first friend with that id, or null.
		UserInfo mySocialInfo = OB2Social.Instance.myInfo;
		if(mySocialInfo == null)
			return null;

		if(mySocialInfo.id == socialId)
		{
			Debug.Log("MINEEE");
			return mySocialInfo;
		}

		UserInfo[] friends = OB2Social.Instance.friends;
		Debug.Log("SOCIAL ID:" + socialId + " FRIENDS:" + friends.Length);
		for (int i = 0; i < friends.Length; i++) 
		{
			if(friends[i].id == socialId)
			{
				return friends[i];
			}
		}

		return null;
	}

	private void OnBtnVisit(PlayerInfo curInfo)
	{
		if(mOnVisit != null)
		{
			mOnVisit(curInfo);
		}
	}
}

public class WndLeaderboard : WndModalTransitionBase<WndLeaderboard.BTN>
{
	private const int MAX_RESULT = 10;

	#region INSPECTOR VARIABLES
	[SerializeField] [EnumArrayMap( typeof( BTN ) )]private tk2dUIItem[] mBtns;
	[SerializeField] private tk2dUIToggleButtonGroup mToggleGroup;

	[SerializeField][Space(10)] private GameObject mContentGlobal;
	[SerializeField] private GameObject mContentFriends;

	[SerializeField][Space(10)] private Color mColorRowDefault;
	[SerializeField] private Color mColorRowMine;

	[SerializeField] [Space(10)] private WndLeaderboardGlobal mGlobal = new WndLeaderboardGlobal();
	[SerializeField] private WndLeaderboardFriend mFriends = new WndLeaderboardFriend();
	#endregion


	#region DATA
	public enum BTN
	{
		CLOSE,
	}
	#endregion

	bool mVisiting;
	bool mFriendsFetched;
	#region UNITY_CALLBACKS
	protected override void OnAwake()
	{				
		print("LEADER BOARD INIT");

		mGlobal.Init(mColorRowDefault, mColorRowMine);
		mGlobal.mOnVisit += OnVisit;

		mFriends.Init(mColorRowDefault, mColorRowMine);
		mFriends.mOnVisit += OnVisit;
		mFriends.mOnItmAdded += OnItmFriendAdd;
		mToggleGroup.OnChange += OnToggle;
	}

	private void OnEnable()
	{
		// The global list is requested again every time the window is enabled.
		mGlobal.LeaderboardGlobalGet();
	}
	#endregion

	#region WND_CALLBACKS
	protected override tk2dUIItem[] BtnsGet ()
	{
		return mBtns;
	}

	#endregion
	#region CLICK CALLBACKS
	private void OnToggle(tk2dUIToggleButtonGroup toggleGroup)
	{		
		// Index 0 is the global tab, and any other index shows the friends tab.
		bool globalSelected = (toggleGroup.SelectedIndex == 0);
		mContentGlobal.SetActive(globalSelected);
		mContentFriends.SetActive(!globalSelected);
		// The friends list is fetched once, when its tab is first shown.
		if(!globalSelected && !mFriendsFetched)
		{
			mFriendsFetched = true;
			mFriends.FriendsGet();
		}
	}

	private void OnVisit(PlayerInfo player)
	{
		// mVisiting blocks further visit requests until the layout arrives; only
		// OnLayoutLoadedOpponent clears it.
		if(mVisiting)
			return;

		NetworkMgrOB2.Instance.OpponentLayoutInfoGet(player.accountId, OnLayoutLoadedOpponent);

		// The opponent is recorded as soon as the request is sent, before the reply arrives.
		GlobalDataGame.Instance.playerInfoOpponentCur = new PlayerGameInfo(player, 0);

		mVisiting = true;
	}

	private void OnLayoutLoadedOpponent(string layoutCfg, string upgradeInfo)
	{
		print("PLAYER LOADED:" + layoutCfg);
		GlobalDataGame gdg = GlobalDataGame.Instance;
		gdg.cfgOppLayoutJson = layoutCfg;

		gdg.cfgOppUpgradeProgress = CfgUpgradeProgress.JsonDeserialize(upgradeInfo);
		// Mission content is cleared and the visiting flag set before the scouting scene is loaded
		// with a fade.
		gdg.cfgMissionContent = null;

		gdg.isVisiting = true;
		SceneMgr.Instance.SetNextScene("SceneRTSGameScout", SceneMgr.TRANSITION.FADE);
		mVisiting = false;
	}

	private void OnItmFriendAdd(PanelLeaderboardInfo curPanel)
	{
		UiItmAdd (curPanel.gameObject);
	}
	#endregion
}
