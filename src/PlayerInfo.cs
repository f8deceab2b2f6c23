using UnityEngine;

/// <summary>
/// A player's account, name, reputation and experience. The level comes from the experience by the
/// table below, and the rank from the level.
/// </summary>
public class PlayerInfo
{
	/// <summary>
	/// Experience at which each level starts; level 1 starts at 0.
	/// </summary>
	private static readonly int[] EXP_LVLS = new int[] {
		0, 100, 300, 600, 1000, 1500, 2100, 2800, 3600, 4500,
		5500, 6600, 7800, 9100, 10500, 12000, 13600, 15300, 17100, 19000,
	};

	/// <summary>
	/// The rank of each level.
	/// </summary>
	private static readonly string[] RANKS = new string[] {
		"Private", "Private", "Corporal", "Corporal", "Sergeant", "Sergeant", "Lieutenant", "Lieutenant", "Lieutenant", "Captain",
		"Captain", "Captain", "Major", "Major", "Major", "Colonel", "Colonel", "Colonel", "Brigadier General", "General",
	};

	private int mAccountId;
	private string mName;
	private int mExp;
	private int mRep;

	public PlayerInfo(int accountId, string name, int exp, int rep)
	{
		mAccountId = accountId;
		mName = name;
		mExp = exp;
		mRep = rep;
	}

	public static int levelMax { get { return EXP_LVLS.Length; } }

	public int accountId { get { return mAccountId; } }
	public string name { get { return mName; } }
	public int rep { get { return mRep; } }
	public int expCur { get { return mExp; } }
	public int level { get { return LevelGet(mExp); } }

	/// <summary>
	/// Experience at which the current level started.
	/// </summary>
	public int expLvlCur { get { return EXP_LVLS[level - 1]; } }

	/// <summary>
	/// Experience at which the next level starts; at the top level, where the current one started.
	/// </summary>
	public int expLvlNext { get { return EXP_LVLS[Mathf.Min(level, levelMax - 1)]; } }

	/// <summary>
	/// Experience gained within the current level; at the top level, a full bar of expLvlCur.
	/// </summary>
	public int expFromLvlCur { get { return level < levelMax ? mExp - expLvlCur : expLvlCur; } }

	/// <summary>
	/// Adds experience (never below 0) and tells whether the level changed.
	/// </summary>
	public bool ExpUpdate(int expUpd)
	{
		int lvlPrev = level;
		mExp = Mathf.Max(0, mExp + expUpd);
		return level != lvlPrev;
	}

	public void RepUpdate(int repUpd)
	{
		mRep += repUpd;
	}

	public static int LevelGet(int exp)
	{
		int lvl = 1;
		while(lvl < levelMax && exp >= EXP_LVLS[lvl])
		{
			lvl++;
		}
		return lvl;
	}

	public static string RankGet(int level)
	{
		return RANKS[Mathf.Clamp(level, 1, levelMax) - 1];
	}
}
