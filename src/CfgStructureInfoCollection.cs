/*
 * Holds per-structure info indexed by STRUCTURES and attributes for each HQ level, and loads and
 * saves them as JSON. Saving logs the error and returns an empty string on a serialization
 * failure. Loading logs, pauses the editor with Debug.Break and returns null.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;

[System.Serializable]
public class CfgStructureInfoCollection
{  
	[SerializeField]
	[JsonProperty(Required = Required.Always)]
	private HQAttr[] mHqAttrLvls;
	
	[SerializeField]
	[EnumArrayMap(typeof(STRUCTURES))]
	[JsonProperty(Required = Required.Always)]
	private CfgUnitInfo[] mInfos = new CfgUnitInfo[(int)STRUCTURES.MAX];
	
	/// <summary> returns the hq max level avail in this cfg collection</summary>
	public int hqMaxLvl { get { return mHqAttrLvls.Length;}}

	public CfgUnitInfo InfoGet(STRUCTURES unit)
	{
		// The index is the enum value, so the array must hold an entry for every STRUCTURES value
		// below MAX.
		return mInfos[(int)unit];
	}

	public HQAttr HQAttrGet(int hqLvl)
	{
		// Levels start at 1: with three entries, level 1 reads index 0 and level 5 is clamped to
		// index 2.
		--hqLvl;
		if ( hqLvl >= mHqAttrLvls.Length )
		{
			hqLvl = mHqAttrLvls.Length - 1;
		}

		return mHqAttrLvls[hqLvl];
	}
	
	public string JsonSerialize()
	{
		string json = string.Empty;
		
		try
		{
			JsonSerializerSettings settings = new JsonSerializerSettings();
			settings.ObjectCreationHandling = ObjectCreationHandling.Replace;
			json = JsonConvert.SerializeObject(this, Formatting.Indented, settings );
		}
		catch (JsonSerializationException ex)
		{
			Debug.LogWarning(ex.Message);
		}
		
		return json;
	}

	public static CfgStructureInfoCollection JsonDeserialize(string json)
	{
		CfgStructureInfoCollection CfgStructureInfos = null;
		try 
		{
			JsonSerializerSettings settings = new JsonSerializerSettings();
			settings.MissingMemberHandling =  MissingMemberHandling.Error;
			CfgStructureInfos = JsonConvert.DeserializeObject<CfgStructureInfoCollection>(json, settings); 
		} 
		catch (Exception ex) 
		{
			Debug.LogError( ex.Message );
			Debug.Break();
		}
		return CfgStructureInfos;
	}
}

/// <summary>
/// Plain per-level HQ values; the level is this entry's position in mHqAttrLvls, not a field.
/// </summary>
[System.Serializable]
public class HQAttr
{
	public int mGenRate;
	public int mGenCap;
	public int mStoreCap;
    public int mOffCapacity;
    public int mDefCapacity;
	public int mPlayerLvl;
}
