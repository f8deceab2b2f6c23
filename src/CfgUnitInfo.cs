/*
 * Describes one unit type: its fixed stats, a list of per-level attributes, and a damage rating
 * for each target category. Every serialized field is Required.Always, so JSON that lacks one is
 * rejected when read. Levels start at 1, and any level above the list is clamped to the last
 * entry.
 */
using System;
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

[System.Serializable]
public class CfgUnitInfo
{
    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    public string mName;

    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    public int mSpaceCapacity;

    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    public int mPlayerLvlUnlock;

    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    public int mSpd;
    
    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    public float mRateOfFire;

    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    public float mRange;

    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    public string mDescription;

    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    [UnityEngine.SerializeField]
    private UnitAttr[] mAttrLvls;

    /// <summary>
    /// Indexed by (int)UNIT_CATEGORY, so its length must be UNIT_CATEGORY.MAX.
    /// </summary>
    [EnumArrayMap(typeof(UNIT_CATEGORY))]
    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    [UnityEngine.SerializeField]
    private DMG_RATING[] mDmgRatings = new DMG_RATING[(int)UNIT_CATEGORY.MAX];
    
    public CfgUnitInfo()
    {
    }

    /// <summary>
    /// Creates a new instance on each read, with two empty level slots and zero for every number.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public static CfgUnitInfo defaultInfo
    {
        get
        {
            return new CfgUnitInfo()
            {
                mName = "UNIT_DEFAULT",
                mAttrLvls = new UnitAttr[2],
                mDmgRatings = new DMG_RATING[(int)UNIT_CATEGORY.MAX],
                mDescription = "DESC"
            };
        }
    }

    /// <summary>
    /// The highest level equals the number of attribute entries.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public int upgradeLvlMax
    {
        get
        {
            return mAttrLvls.Length;
        }
    }

    public UnitAttr AttrLvlGet(int lvl)
    {
        bool is_exceeded;
        return AttrLvlGet(lvl, out is_exceeded);
    }

    /// <summary>
    /// Maps level n to index n-1. For example, with 3 entries, level 5 gives index 4, which is
    /// clamped to 2, so the third entry is returned with exceeded set. A level of 0 or less, or an
    /// empty array, gives index -1 and throws IndexOutOfRangeException.
    /// </summary>
    public UnitAttr AttrLvlGet(int lvl, out bool exceeded)
    {
        int idx = lvl - 1;
        exceeded = false;

        if (idx >= mAttrLvls.Length)
        {
            idx = mAttrLvls.Length - 1;
            Debug.LogWarning(lvl + " INVALID LEVEL. Applying limit");
            exceeded = true;
        }

        return mAttrLvls[idx];
    }

    /// <summary>
    /// NONE returns NO without touching the array; any other category indexes mDmgRatings directly.
    /// </summary>
    public DMG_RATING DamageRatingGet(UNIT_CATEGORY cat)
    {
        if (cat == UNIT_CATEGORY.NONE)
        {
            return DMG_RATING.NO;
        }

        return mDmgRatings[(int)cat];
    }
}
