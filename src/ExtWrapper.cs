/*
 * Each nested class pairs the request for one server command (Wrap) with the reading of its answer
 * (UnWrap). Commands that return data keep the callback in a static field that Wrap overwrites, so
 * only one request per command can wait at a time: a second Wrap before the first answer arrives
 * means the first caller is never called. Commands that return nothing have an empty UnWrap. The
 * shared helpers put one JSON string or one int under a key and read player records from the
 * "players" array, which both the opponent and leaderboard answers use.
 */
using System;
using Sfs2X.Entities.Data;

/// <summary>
/// One nested class per server command: Wrap packs the arguments into an SFSObject and keeps the
/// callback, UnWrap reads the command's answer and hands it to the callback of the latest request.
/// </summary>
public static class ExtWrapper
{
	/// <summary>
	/// Keys used by several commands; requests are written and answers read under these exact
	/// names.
	/// </summary>
	const string KEY_JSON = "json";
	const string KEY_ACC_ID = "accId";
	const string KEY_PLAYERS = "players";

	/// <summary>
	/// Returns a new object, so a caller can add more keys to it, as OpponentDefenseLogUpdate does
	/// with the account id.
	/// </summary>
	static ISFSObject JsonWrap(string json)
	{
		ISFSObject obj = new SFSObject();
		obj.PutUtfString(KEY_JSON, json);
		return obj;
	}

	/// <summary>
	/// Also returns a new object that callers may extend, as OpponentVpRepUpdate does with its four
	/// further values.
	/// </summary>
	static ISFSObject IntWrap(string key, int value)
	{
		ISFSObject obj = new SFSObject();
		obj.PutInt(key, value);
		return obj;
	}

	/// <summary>
	/// Reads account id, name, experience and reputation, in the order the PlayerInfo constructor
	/// takes them.
	/// </summary>
	static PlayerInfo PlayerInfoRead(ISFSObject obj)
	{
		return new PlayerInfo(obj.GetInt(KEY_ACC_ID), obj.GetUtfString("name"), obj.GetInt("exp"), obj.GetInt("rep"));
	}

	/// <summary>
	/// One PlayerInfo per element, in the server's order; an empty array gives an empty result.
	/// </summary>
	static PlayerInfo[] PlayerInfosRead(ISFSObject response)
	{
		ISFSArray arr = response.GetSFSArray(KEY_PLAYERS);
		PlayerInfo[] infos = new PlayerInfo[arr.Size()];
		for (int i = 0; i < infos.Length; ++i)
		{
			infos[i] = PlayerInfoRead(arr.GetSFSObject(i));
		}
		return infos;
	}

	/// <summary>
	/// Like PlayerInfosRead, but each element also carries its victory points under "vp", paired
	/// with its PlayerInfo.
	/// </summary>
	static PlayerGameInfo[] PlayerGameInfosRead(ISFSObject response)
	{
		ISFSArray arr = response.GetSFSArray(KEY_PLAYERS);
		PlayerGameInfo[] infos = new PlayerGameInfo[arr.Size()];
		for (int i = 0; i < infos.Length; ++i)
		{
			ISFSObject obj = arr.GetSFSObject(i);
			infos[i] = new PlayerGameInfo(PlayerInfoRead(obj), obj.GetInt("vp"));
		}
		return infos;
	}

	public static class AccountCreate
	{
		static Action<int, int, int> mOnDone;

		public static ISFSObject Wrap(string signInId, string playerName, Action<int, int, int> onDoneCb)
		{
			mOnDone = onDoneCb;
			ISFSObject obj = new SFSObject();
			obj.PutUtfString("signInId", signInId);
			obj.PutUtfString("name", playerName);
			return obj;
		}

		public static void UnWrap(SFSObject response)
		{
			// The callback gets the account id, then reputation, then victory points.
			if (mOnDone != null) mOnDone(response.GetInt(KEY_ACC_ID), response.GetInt("rp"), response.GetInt("vp"));
		}
	}

	public static class GameInfoGet
	{
		static NetworkMgrOB2.GameInfoGetHandler mOnDone;

		public static ISFSObject Wrap(NetworkMgrOB2.GameInfoGetHandler onLoadCb)
		{
			mOnDone = onLoadCb;
			return new SFSObject();
		}

		public static void UnWrap(SFSObject response)
		{
			// The order must match GameInfoGetHandler: layout, offense and defense deploy info,
			// upgrade info, victory points, date, opponents, reward config and scan cost.
			if (mOnDone != null) mOnDone(response.GetUtfString("layout"), response.GetUtfString("deployOff"),
				response.GetUtfString("deployDef"), response.GetUtfString("upgInfo"), response.GetInt("vp"),
				response.GetUtfString("date"), PlayerGameInfosRead(response), response.GetUtfString("rewardCfg"),
				response.GetInt("scanCost"));
		}
	}

	public static class DefenseLayoutSave
	{
		public static ISFSObject Wrap(string json) { return JsonWrap(json); }
		public static void UnWrap(SFSObject response) { }
	}

	public static class UpgradeInfoSet
	{
		public static ISFSObject Wrap(string json) { return JsonWrap(json); }
		public static void UnWrap(SFSObject response) { }
	}

	/// <summary>
	/// Offense (MDISO) and defense (MDISF) deploy infos alike.
	/// </summary>
	public static class UnitDeployInfoSet
	{
		public static ISFSObject Wrap(string json) { return JsonWrap(json); }
		public static void UnWrap(SFSObject response) { }
	}

	public static class VictoryPtsSet
	{
		public static ISFSObject Wrap(int vp) { return IntWrap("vp", vp); }
		public static void UnWrap(SFSObject response) { }
	}

	public static class ReputationPtsSet
	{
		/// <summary>
		/// Reputation is sent under "rp", while PlayerInfoRead reads it back under "rep".
		/// </summary>
		public static ISFSObject Wrap(int rep) { return IntWrap("rp", rep); }
		public static void UnWrap(SFSObject response) { }
	}

	public static class ExperiencePtsSet
	{
		/// <summary>
		/// Experience is sent under "xp", while PlayerInfoRead reads it as "exp".
		/// </summary>
		public static ISFSObject Wrap(int exp) { return IntWrap("xp", exp); }
		public static void UnWrap(SFSObject response) { }
	}

	public static class VictoryPtsCollectedDateSet
	{
		public static ISFSObject Wrap(string date)
		{
			ISFSObject obj = new SFSObject();
			obj.PutUtfString("date", date);
			return obj;
		}

		public static void UnWrap(SFSObject response) { }
	}

	public static class ShieldReset
	{
		/// <summary>
		/// The command carries no arguments, so the object is empty.
		/// </summary>
		public static ISFSObject Wrap() { return new SFSObject(); }
		public static void UnWrap(SFSObject response) { }
	}

	public static class DefenseLogGet
	{
		static Action<DefenseLog[]> mOnDone;

		public static ISFSObject Wrap(Action<DefenseLog[]> onDoneCb)
		{
			mOnDone = onDoneCb;
			return new SFSObject();
		}

		public static void UnWrap(SFSObject response)
		{
			// Each log arrives as its own JSON string and is turned into a DefenseLog one by one,
			// keeping the server's order.
			string[] jsons = response.GetUtfStringArray("logs");
			DefenseLog[] logs = new DefenseLog[jsons.Length];
			for (int i = 0; i < logs.Length; ++i)
			{
				logs[i] = DefenseLog.JsonDeserialize(jsons[i]);
			}
			if (mOnDone != null) mOnDone(logs);
		}
	}

	public static class DefenseLogClear
	{
		public static ISFSObject Wrap() { return new SFSObject(); }
		public static void UnWrap(SFSObject response) { }
	}

	public static class OpponentGet
	{
		static Action<PlayerGameInfo[]> mOnDone;

		public static ISFSObject Wrap(int numOpp, Action<PlayerGameInfo[]> onDoneCb)
		{
			mOnDone = onDoneCb;
			// Asks for a count of opponents; the server picks which ones.
			return IntWrap("numOpp", numOpp);
		}

		public static void UnWrap(SFSObject response)
		{
			if (mOnDone != null) mOnDone(PlayerGameInfosRead(response));
		}
	}

	public static class OpponentGetDebug
	{
		static Action<PlayerGameInfo[]> mOnDone;

		public static ISFSObject Wrap(int[] accIds, Action<PlayerGameInfo[]> onDoneCb)
		{
			mOnDone = onDoneCb;
			ISFSObject obj = new SFSObject();
			// Asks for these exact accounts instead of a count; the answer is read the same way as
			// OpponentGet's.
			obj.PutIntArray("accIds", accIds);
			return obj;
		}

		public static void UnWrap(SFSObject response)
		{
			if (mOnDone != null) mOnDone(PlayerGameInfosRead(response));
		}
	}

	public static class OpponentIsOnline
	{
		static Action<bool> mOnDone;

		public static ISFSObject Wrap(int accId, Action<bool> onDoneCb)
		{
			mOnDone = onDoneCb;
			return IntWrap(KEY_ACC_ID, accId);
		}

		public static void UnWrap(SFSObject response)
		{
			if (mOnDone != null) mOnDone(response.GetBool("online"));
		}
	}

	public static class OpponentLayoutInfoGet
	{
		static Action<string, string> mOnDone;

		public static ISFSObject Wrap(int accId, Action<string, string> onDoneCb)
		{
			mOnDone = onDoneCb;
			return IntWrap(KEY_ACC_ID, accId);
		}

		public static void UnWrap(SFSObject response)
		{
			// The callback gets the layout first, then the upgrade info.
			if (mOnDone != null) mOnDone(response.GetUtfString("layout"), response.GetUtfString("upgInfo"));
		}
	}

	public static class OpponentVpRepUpdate
	{
		public static ISFSObject Wrap(int accId, int vpUpdate, int rpUpdate, int xpUpdate, int vpCap)
		{
			// Every change to the opponent goes in one request, keyed by its account id, along
			// with the victory point cap.
			ISFSObject obj = IntWrap(KEY_ACC_ID, accId);
			obj.PutInt("vp", vpUpdate);
			obj.PutInt("rp", rpUpdate);
			obj.PutInt("xp", xpUpdate);
			obj.PutInt("vpCap", vpCap);
			return obj;
		}

		public static void UnWrap(SFSObject response) { }
	}

	public static class OpponentDefenseLogUpdate
	{
		public static ISFSObject Wrap(int accId, string jsonLog)
		{
			// The log JSON and the account it belongs to travel in one object.
			ISFSObject obj = JsonWrap(jsonLog);
			obj.PutInt(KEY_ACC_ID, accId);
			return obj;
		}

		public static void UnWrap(SFSObject response) { }
	}

	public static class LeaderboardGet
	{
		static Action<PlayerInfo[]> mOnDone;

		public static ISFSObject Wrap(Action<PlayerInfo[]> onDoneCb)
		{
			mOnDone = onDoneCb;
			return new SFSObject();
		}

		public static void UnWrap(SFSObject response)
		{
			if (mOnDone != null) mOnDone(PlayerInfosRead(response));
		}
	}

	public static class LeaderboardFriendsGet
	{
		static Action<PlayerInfo[], string[]> mOnDone;

		public static ISFSObject Wrap(string[] socialIds, Action<PlayerInfo[], string[]> onDoneCb)
		{
			mOnDone = onDoneCb;
			ISFSObject obj = new SFSObject();
			obj.PutUtfStringArray("socialIds", socialIds);
			return obj;
		}

		public static void UnWrap(SFSObject response)
		{
			// The callback gets the social ids read from the answer, not the ones sent in Wrap.
			if (mOnDone != null) mOnDone(PlayerInfosRead(response), response.GetUtfStringArray("socialIds"));
		}
	}
}
