/*
 * Holds a saved defense layout, the structures and units with their positions, rotations and unit
 * stances, and turns it to and from JSON with Json.NET. The Add methods append entries whose
 * vectors go through Util.RoundTo1Decimal on the way in. JsonDeserialize rebuilds the whole object
 * and gives null instead of throwing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class CfgDefenseLayout
{
	public int terrainId;

	public List<AttrStructure> structs = new List<AttrStructure>();
	public List<AttrUnit> units = new List<AttrUnit>();

	public void StructureAdd(STRUCTURES type, Vector3 pos, Vector3 rot)
	{
		structs.Add( new AttrStructure( type, pos, rot ));
	}

	public void UnitsAdd(UNITS type, Vector3 pos, Vector3 rot, UnitBehaviourDefend.STANCE stance)
	{
		units.Add( new AttrUnit( type, pos, rot, stance ));
	}

	#region JSON

	public string JsonSerialize()
	{
		MonoBehaviour.print ("STRUC:" + structs.Count + " UNIT:" + units.Count);
		string json = JsonConvert.SerializeObject( this );
		MonoBehaviour.print ("JSON:" + json);
		return json;
	}

	public static CfgDefenseLayout JsonDeserialize(string json)
	{
		CfgDefenseLayout info = null;
		try 
		{
			JsonSerializerSettings settings = new JsonSerializerSettings();
			// Unknown properties, or a missing required type, make deserialization throw; the
			// exception is logged and null is returned, so callers must check for null.
			settings.MissingMemberHandling = MissingMemberHandling.Error;
			info = JsonConvert.DeserializeObject<CfgDefenseLayout>(json, settings); 
		} 
		catch (Exception ex) 
		{
			Debug.LogError( ex.Message );
		}
		return info;
	}

	/// <summary>
	/// struct for use in defense mode, to save and load layout configurations
	/// </summary>
	public struct AttrStructure
	{
		/// <summary>
		/// Required.Always makes a structure entry without a type fail the whole layout load.
		/// </summary>
		[JsonProperty(Required = Required.Always)]
		public STRUCTURES mType;
		public Vector3Wrapper mPos;
		public Vector3Wrapper mRot;

		public AttrStructure(STRUCTURES type, Vector3 pos, Vector3 rot)
		{
			mType = type;
			mPos = new Vector3Wrapper( pos );
			mRot = new Vector3Wrapper( rot );
		}
	}

	/// <summary>
	/// struct for use in defense mode, to save and load layout configurations
	/// </summary>
	public struct AttrUnit
	{
		[JsonProperty(Required = Required.Always)]
		public UNITS type;
		public Vector3Wrapper pos;
		public Vector3Wrapper rot;
		public UnitBehaviourDefend.STANCE mStance;

		public AttrUnit(UNITS type, Vector3 pos, Vector3 rot, UnitBehaviourDefend.STANCE stance)
		{
			this.type = type;
			this.pos = new Vector3Wrapper( pos );
			this.rot = new Vector3Wrapper( rot );
			this.mStance = stance;
		}
	}

	/// <summary>
	/// Each component is stored as a double after passing through Util.RoundTo1Decimal; ToVector3
	/// only casts back to float, so whatever that call dropped is not recovered.
	/// </summary>
	public struct Vector3Wrapper
	{
		public double x;
		public double y;
		public double z;
		
		public Vector3Wrapper(Vector3 vec)
		{
			this.x = Util.RoundTo1Decimal( vec.x );
			this.y = Util.RoundTo1Decimal( vec.y );
			this.z = Util.RoundTo1Decimal( vec.z );
		}
		
		public Vector3 ToVector3()
		{
			return new Vector3( (float)x, (float)y, (float)z );
		}
	}

    #endregion
}
