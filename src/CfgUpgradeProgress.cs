/*
 * Stores the current upgrade level of each unit and each structure, in two arrays indexed by their
 * enum values. The default level is 1 for everything. Reading from JSON falls back to a new
 * default whenever parsing fails or the unit array has the wrong length.
 */
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

[System.Serializable]
public class CfgUpgradeProgress
{
    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    [EnumArrayMap(typeof(UNITS))]
    [UnityEngine.SerializeField]
    private int[] mUpgradeLvlsUnit = new int[(int)UNITS.MAX];

    [EnumArrayMap(typeof(STRUCTURES))]
    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    [UnityEngine.SerializeField]
    private int[] mUpgradeLvlsStruct = new int[(int)STRUCTURES.MAX];

    public CfgUpgradeProgress()
    {
    }

    /// <summary>
    /// Creates a new instance on each read, so callers may change it freely.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public static CfgUpgradeProgress defaultProgress
    {
        get
        {
            CfgUpgradeProgress cfg = new CfgUpgradeProgress();

            for (int i = 0; i < cfg.mUpgradeLvlsUnit.Length; i++)
            {
                cfg.mUpgradeLvlsUnit[i] = 1;
            }

            for (int i = 0; i < cfg.mUpgradeLvlsStruct.Length; i++)
            {
                cfg.mUpgradeLvlsStruct[i] = 1;
            }

            return cfg;
        }
    }

    public void UpgradeLvlCurSet(UNITS unit, int lvl)
    {
        mUpgradeLvlsUnit[(int)unit] = lvl;
    }

    public int UpgradeLvlCurGet(UNITS unit)
    {
        return mUpgradeLvlsUnit[(int)unit];
    }

    public void UpgradeLvlCurSet(STRUCTURES structure, int lvl)
    {
        mUpgradeLvlsStruct[(int)structure] = lvl;
    }

    public int UpgradeLvlCurGet(STRUCTURES structure)
    {
        return mUpgradeLvlsStruct[(int)structure];
    }

    /// <summary>
    /// Writes compact JSON; only JsonSerializationException is caught, in which case an empty
    /// string is returned.
    /// </summary>
    public string JsonSerialize()
    {
        string ret = string.Empty;

        try
        {
            ret = JsonConvert.SerializeObject(this);
        }
        catch (Newtonsoft.Json.JsonSerializationException e)
        {
            Debug.LogError(e.Message);
        }
        return ret;
    }

    /// <summary>
    /// A missing required field throws and returns the default. A JSON null literal gives a null
    /// cfg, whose field access throws into the same catch.
    /// </summary>
    public static CfgUpgradeProgress JsonDeserialize(string json)
    {
        CfgUpgradeProgress cfg = defaultProgress;

        try
        {
            cfg = JsonConvert.DeserializeObject<CfgUpgradeProgress>(json);

            // Only the unit array length is checked; for example, a save with fewer unit slots
            // than UNITS.MAX is replaced by all level-1 progress.
            if (cfg.mUpgradeLvlsUnit.Length != (int)UNITS.MAX)
            {
                return defaultProgress;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("CfgUpgradeProgress Exception:" + e.Message);
            cfg = defaultProgress;
        }
        return cfg;
    }
}
