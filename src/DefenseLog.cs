/*
 * Records one defense battle: the opponent, the result, the VP, RP and XP values, a UTC date
 * string and per-unit deployed and destroyed counts. All fields are private yet marked for JSON,
 * so the whole record is written as compact JSON and read back. On read, every property must be
 * present and non-null, unknown members are rejected, and any failure is logged and returns null.
 */
using System;
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

public class DefenseLog
{
    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    private int mOppLvl;

    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    private bool mIsWin;

    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    private int mVp;

    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    private int mRp;

    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    private int mXp;

    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    private string mDateUtc;

    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    private string mOppName = string.Empty;

    /// <summary>
    /// Indexed by (int)UNITS; the deployed and destroyed arrays both have length UNITS.MAX.
    /// </summary>
    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    private int[] mUnitsDeployed = new int[(int)UNITS.MAX];

    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    private int[] mUnitsDestroyed = new int[(int)UNITS.MAX];

    /// <summary>
    /// Used when reading JSON, which overwrites every field. The date stays null if this object is
    /// built by hand.
    /// </summary>
    public DefenseLog()
    {
        mOppName = "AAA";
    }

    public DefenseLog(string opponentName, int opponentLvl, bool isWin, int vp, int rp, int xp)
    {
        mOppName = opponentName;
        mOppLvl = opponentLvl;
        // The date is filled in only by this constructor.
        mDateUtc = DateTimeElapsed.DateUtcNowGet();
        mIsWin = isWin;
        mVp = vp;
        mRp = rp;
        mXp = xp;
    }

    [Newtonsoft.Json.JsonIgnore]
    public string opponentName
    {
        get
        {
            return mOppName;
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int opponentLvl
    {
        get
        {
            return mOppLvl;
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public bool isWin
    {
        get
        {
            return mIsWin;
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int vp
    {
        get
        {
            return mVp;
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int rp
    {
        get
        {
            return mRp;
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int xp
    {
        get
        {
            return mXp;
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public string dateUtc
    {
        get
        {
            return mDateUtc;
        }
    }

    /// <summary>
    /// Creates a new placeholder log on each read.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public static DefenseLog defaultInfo
    {
        get
        {
            return new DefenseLog("John Doe", 1, true, 0, 0, 0);
        }
    }

    /// <summary>
    /// Returns the live array, so writing through it changes this log.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public int[] unitsDeployed
    {
        get
        {
            return mUnitsDeployed;
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public int[] unitsDestroyed
    {
        get
        {
            return mUnitsDestroyed;
        }
    }

    public void UnitDeployedSet(UNITS curUnit, int deployed)
    {
        mUnitsDeployed[(int)curUnit] = deployed;
    }

    public void UnitDestroyedSet(UNITS curUnit, int destroyed)
    {
        mUnitsDestroyed[(int)curUnit] = destroyed;
    }

    public string JsonSerialize()
    {
        return JsonConvert.SerializeObject(this, Formatting.None);
    }

    /// <summary>
    /// If deserialization returns null, the debug log line throws, the catch handles it, and null
    /// is still returned.
    /// </summary>
    public static DefenseLog JsonDeserialize(string jsonCfg)
    {
        DefenseLog log = null;
        try
        {
            JsonSerializerSettings json_settings = new JsonSerializerSettings();
            json_settings.MissingMemberHandling = MissingMemberHandling.Error;
            log = JsonConvert.DeserializeObject<DefenseLog>(jsonCfg, json_settings);
            Debug.Log("DESERIALIZE:" + log.opponentName + " VP:" + log.vp);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
        return log;
    }
}
