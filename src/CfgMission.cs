/*
 * Describes one mission: its opponent, XP and VP rewards, pre and post dialogs, an embedded
 * defense layout JSON string, extra units per UNITS index and upgrade progress. It writes itself
 * as indented JSON and reads itself back. Every serialized field is required, so a file missing
 * one, or holding an unknown property, fails to load.
 */
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class CfgMission
{
    /// <summary>
    /// The opponent is written by enum name rather than by number.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [JsonProperty(Required = Required.Always)]
	public NPC	mOpponent;
	[JsonProperty(Required = Required.Always)]
	public int 	mRewardXp;
	[JsonProperty(Required = Required.Always)]
	public int 	mRewardVp;
	
	[Space(20)]
	[JsonProperty(Required = Required.Always)]
	public CfgDialogContents mDialogPre;
	[JsonProperty(Required = Required.Always)]
	public CfgDialogContents mDialogPost;
	
	/// <summary> the returned value from CfgDefenseLayout </summary>
	[JsonProperty(Required = Required.Always)]
	public string mDefenseLayoutJson;

	[EnumArrayMap(typeof(UNITS))]
	[Space(20)]
	[JsonProperty(Required = Required.Always)]
	public int[] mAdditionalUnits = new int[(int)UNITS.MAX];
	
	/// <summary>
	/// the sum of all additional units!
	/// </summary>
	[JsonIgnore]
	public int totalAdditionalUnits
	{
		get
		{
			int totalUnits = 0;
			// Sums the first UNITS.MAX slots, so the array must hold at least that many.
			for ( int i = 0 ; i < (int)UNITS.MAX ; ++i )
			{
				totalUnits += mAdditionalUnits[i];
			}
			return totalUnits;	
		}
	}

	[JsonProperty(Required = Required.Always)]
    public CfgUpgradeProgress mUpgradeProgress = CfgUpgradeProgress.defaultProgress;

	#region JSON

	public string JsonSerialize()
	{
		return JsonConvert.SerializeObject( this, Formatting.Indented );
	}

	/// <summary>
	/// Unlike the layout and structure loaders, this one does not catch, so parse errors reach the
	/// caller.
	/// </summary>
	public static CfgMission JsonDeserialize(string jsonCfg)
	{
		JsonSerializerSettings settings = new JsonSerializerSettings();
		settings.MissingMemberHandling = MissingMemberHandling.Error;
		return JsonConvert.DeserializeObject<CfgMission>(jsonCfg, settings);
	}

    #endregion
}
