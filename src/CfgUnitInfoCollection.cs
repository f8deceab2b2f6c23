/*
 * Holds one CfgUnitInfo for each UNITS value and converts that table to and from JSON. A lookup
 * for NONE returns a new default entry instead of indexing. JSON errors are logged and not thrown:
 * a failed write yields an empty string and a failed read yields null.
 */
using System;
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

[System.Serializable]
public class CfgUnitInfoCollection
{
    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    [UnityEngine.SerializeField][EnumArrayMap(typeof(UNITS))]
    private CfgUnitInfo[] mUnitAtts = new CfgUnitInfo[(int)UNITS.MAX];

    public CfgUnitInfoCollection()
    {
    }

    public void UnitInfoSet(UNITS unit, CfgUnitInfo attr)
    {
        mUnitAtts[(int)unit] = attr;
    }

    public CfgUnitInfo UnitInfoGet(UNITS unit)
    {
        if (unit == UNITS.NONE)
        {
            return CfgUnitInfo.defaultInfo;
        }

        return mUnitAtts[(int)unit];
    }

    /// <summary>
    /// Only JsonSerializationException is caught; on failure, the empty string from ret is
    /// returned.
    /// </summary>
    public string JsonSerialize()
    {
        string ret = string.Empty;

        try
        {
            JsonSerializerSettings json_settings = new JsonSerializerSettings();
            json_settings.ObjectCreationHandling = ObjectCreationHandling.Replace;
            ret = JsonConvert.SerializeObject(this, Formatting.Indented, json_settings);
        }
        catch (Newtonsoft.Json.JsonSerializationException e)
        {
            Debug.LogWarning(e.Message);
        }
        return ret;
    }

    /// <summary>
    /// Any exception is logged, and Debug.Break pauses the editor; the caller then receives null.
    /// </summary>
    public static CfgUnitInfoCollection JsonDeserialize(string json)
    {
        CfgUnitInfoCollection cfg = null;
        try
        {
            JsonSerializerSettings json_settings = new JsonSerializerSettings();
            json_settings.MissingMemberHandling = MissingMemberHandling.Error;
            cfg = JsonConvert.DeserializeObject<CfgUnitInfoCollection>(json, json_settings);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            Debug.Break();
        }
        return cfg;
    }

    /// <summary>
    /// Each slot gets its own default object from defaultInfo, named after the enum value, so no
    /// two units share one instance.
    /// </summary>
    public static string JsonMockupCreate()
    {
        CfgUnitInfoCollection cfg = new CfgUnitInfoCollection();
        for (int i = 0; i < (int)UNITS.MAX; i++)
        {
            UNITS cur_unit = (UNITS)i;
            CfgUnitInfo content = CfgUnitInfo.defaultInfo;
            content.mName = cur_unit.ToString();
            cfg.UnitInfoSet(cur_unit, content);
        }
        
        return cfg.JsonSerialize();
    }
}
