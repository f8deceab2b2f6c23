/*
 * Lists the player's defense records from GlobalDataGame as rows in a scroll area and opens a
 * detail window for a clicked row. OnAwake builds one row per non-null log and keeps the logs in
 * mLogs, so a row index maps back to its log. OnEnable rewrites each row's elapsed time. CLEAR
 * empties the rows, the session data and the server copy.
 */
using UnityEngine;

public class WndDefenseLog : WndModalTransitionBase<WndDefenseLog.BTN>
{
	#region INSPECTOR VARIABLES
	[SerializeField] [EnumArrayMap( typeof( BTN ) )]private tk2dUIItem[] mBtns;
	[SerializeField] private ScrollAreaDefenseLog mScrollArea;

	[SerializeField] private tk2dTextMesh mLblEmpty;

	[SerializeField] private WndDefenseLogDetail mWndDetail;

	private System.Collections.Generic.List<DefenseLog> mLogs = new System.Collections.Generic.List<DefenseLog>();
	#endregion
	#region DATA	
	public enum BTN
	{
		CLOSE,
		CLEAR,
	}	
	#endregion
		
	#region UNITY_CALLBACKS
	protected override void OnAwake()
	{
		GlobalDataGame gdg = GlobalDataGame.Instance;
		if(gdg.defenseLogs != null)
		{
			foreach(DefenseLog log in gdg.defenseLogs)
			{
				// Null slots are skipped; mLogs holds the shown logs in row order.
				if(log == null)
					continue;

				mLogs.Add(log);
				EntryAdd(DateTimeElapsed.DateElapsed(log.dateUtc), log.isWin, log.vp, log.rp, log.xp);				
			}		
		}
		
	}

	private void OnEnable()
	{
		GlobalDataGame gdg = GlobalDataGame.Instance;
		// Elapsed-time text goes stale while the window is hidden, so each enable recomputes it
		// from the stored UTC date; row i matches mLogs[i].
		if(gdg.defenseLogs != null && mScrollArea.entryCount != 0)
		{		
			for (int i = 0; i < mLogs.Count; i++) 
			{
				string timeElapsed = DateTimeElapsed.DateElapsed(mLogs[i].dateUtc);
				mScrollArea.EntryGet(i).timeElapsed = timeElapsed;
			}
		}		
	}
	#endregion

	#region WND_CALLBACKS
	public void EntryAdd(string time, bool isWin, int vp, int rp, int xp)
	{		
		// The empty label stays visible until the first row is added, and ClearAll shows it again.
		if(mLblEmpty.gameObject.activeSelf)
		{
			mLblEmpty.gameObject.SetActive(false);		
		}

		PanelDefenseEntry item = mScrollArea.EntryAdd(time, isWin, vp, rp, xp);
		item.EntrySet(time, isWin, vp, rp, xp);
		item.mOnClicked += OnEntryClicked;
	}



	public void ClearAll()
	{
		mScrollArea.ClearAll();
		mLogs.Clear();
		mLblEmpty.gameObject.SetActive(true);		
	}



	#endregion
	#region CLICK CALLBACKS
	protected override tk2dUIItem[] BtnsGet ()
	{
		return mBtns;
	}

	/// <summary>
	/// CLEAR empties the list here, in this session's data and on the server.
	/// </summary>
	protected override void OnBtnClicked(BTN btnId)
	{
		if(btnId != BTN.CLEAR)
			return;

		ClearAll();
		GlobalDataGame.Instance.defenseLogs = null;
		NetworkMgrOB2.Instance.DefenseLogClear();
	}
	#endregion

	#region INTERNAL_LOGIC
	private void OnEntryClicked(int idx)
	{		
		// idx is the row index, and it equals the log's position in mLogs because rows and logs
		// are appended together.
		DefenseLog log = mLogs[idx];
		// The detail window is switched on to receive the opponent and unit data, then switched
		// off again before WndOpen opens it.
		mWndDetail.gameObject.SetActive(true);
		mWndDetail.OpponentInfoSet(log.opponentName, log.opponentLvl, log.isWin);
		mWndDetail.UnitInfoCountSet(log.unitsDeployed, log.unitsDestroyed);
		mWndDetail.gameObject.SetActive(false);

		mWndDetail.WndOpen();		
	}
	#endregion

}
