/*
 * Holds a tutorial's intro and end dialog contents and converts them to and from indented JSON
 * with Newtonsoft.Json.
 */
using UnityEngine;
using Newtonsoft.Json;

public class CfgDialogTutorial 
{
	/// <summary>
	/// Required.Always makes deserialization throw if this key is missing or null.
	/// </summary>
	[JsonProperty(Required = Required.Always)]
	CfgDialogContents mIntro;

	[JsonProperty(Required = Required.Always)]
	CfgDialogContents mEnd;

	/////////////////////////////
	// PUBLIC
	/////////////////////////////
	public CfgDialogContents intro {get { return mIntro; } }
	public CfgDialogContents end {get { return mEnd; } }
	
	/////////////////////////////
	/// Serializing
	/////////////////////////////
	public string JsonSerialize()
	{
		return JsonConvert.SerializeObject(this, Formatting.Indented);
	}
	
	public static CfgDialogTutorial JsonDeserialize(string json)
	{
		CfgDialogTutorial createVal = null;
		
		// Any parse error, including a missing required key, is logged and null is returned.
		try
		{
			createVal = JsonConvert.DeserializeObject<CfgDialogTutorial>(json);
		}
		catch(System.Exception e)
		{
			Debug.LogError("CfgDialogTutorial Parsing Failed! :"+e.Message);
		}
		
		return createVal;
	}
}
