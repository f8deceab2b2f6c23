/*
 * Tracks how many of each unit and structure are deployed and the space they take against a
 * capacity that defaults to 200. Per-type space comes from GlobalDataGame, so its Instance must
 * exist before counts change or load. The Set methods overwrite a count and adjust space with no
 * capacity check and no event. The Update methods add or remove, refuse additions that would
 * overflow and raise a count event on success. Only the counts go into JSON: space used is rebuilt
 * after loading and the capacity resets to its default.
 */
using UnityEngine;
using Newtonsoft.Json;

public class CfgUnitDeployInfo
{
    #region Fields
    
    [JsonIgnore]
    private int mSpaceCur;
    [JsonProperty(Required = Required.Always)]
    private int[] mTotalUnits = new int[(int)UNITS.MAX];                 // count of each unit
    [JsonProperty(Required = Required.Default)]
    private int[] mTotalStructures = new int[(int)STRUCTURES.MAX];        // count of each structure
    
    [JsonIgnore]
    private int mSpaceCapacity = 200; 

    #endregion

    #region Events

    public event System.Action<UNITS, int> mOnUnitCountUpd;
    public event System.Action<STRUCTURES, int> mOnStructureCountUpd;

    #endregion

    #region Properties

    [JsonIgnore]
    public static CfgUnitDeployInfo defaultInfo
    {
        get
        {
            CfgUnitDeployInfo info = new CfgUnitDeployInfo();
            info.UnitCountSet( UNITS.INFANTRY, 2 );
            return info;
        }
    }

    [JsonIgnore]
    public int spaceCur
    {
        get
        {
            return mSpaceCur;
        }
    }

    [JsonIgnore]
    public int spaceCapacity
    {
        get
        {
            return mSpaceCapacity;
        }

        set
        {
            mSpaceCapacity = value;
        }
    }

    #endregion

    #region Unit modifier

    public void UnitCountSet(UNITS curUnit, int count)
    {
        // get type based on curUnit ;
        int unitSpace = GlobalDataGame.Instance.UnitInfoGet( curUnit ).mSpaceCapacity;
        SpaceCapacitySet(unitSpace, ref mTotalUnits[(int)curUnit], count);
    }

    public int UnitCountGet(UNITS curUnit)
    {
        return mTotalUnits[(int)curUnit];
    }

    /// <summary>
    /// Returns true when the change was refused and nothing changed, and false when it was applied.
    /// With infantry space 2, capacity 200 and 196 used, adding 3 asks for 6; 202 exceeds 200, so
    /// it returns true.
    /// </summary>
    public bool UnitCountUpdate(UNITS curUnit, int amount)
    {
        int unitIdx = (int)curUnit;
        int unitSpace = amount * GlobalDataGame.Instance.UnitInfoGet( curUnit ).mSpaceCapacity;
        if ( SpaceCapacityUpdate(unitSpace, amount, ref mTotalUnits[unitIdx])) 
        {
            return true;
        } 
        
        // SpaceCapacityUpdate has already given back what a count clamped at zero did not remove.
        mSpaceCur += unitSpace;

        if ( mOnUnitCountUpd != null) mOnUnitCountUpd( curUnit, mTotalUnits[unitIdx] );

        return false;
    }
	
	/// <summary>
	/// gets the sum of all UNITS
	/// </summary>
	/// <returns>a summ of all units available</returns>
	public int UnitTotalGet()
	{
		int retSum = 0;
		int amtUnits = mTotalUnits.Length;
		// Counts down from the last index; this sums unit counts, not the space they take.
		while ( --amtUnits >= 0 )
		{
			retSum += mTotalUnits[amtUnits];
		}
		
		return retSum;
	}

    #endregion

    #region Structure Modifier
    
    public void StructureCountSet(STRUCTURES curStruct, int count)
    {
        int unitSpace = GlobalDataGame.Instance.StructureInfoGet( curStruct ).mSpaceCapacity;
        SpaceCapacitySet(unitSpace, ref mTotalStructures[(int)curStruct], count);
    }

    public int StructureCountGet(STRUCTURES curStruct)
    {
        return mTotalStructures[(int)curStruct];
    }

    public bool StructureCountUpdate(STRUCTURES curStruct, int amount)
    {
        int structIdx = (int)curStruct;
        int unitSpace = amount * GlobalDataGame.Instance.StructureInfoGet( curStruct ).mSpaceCapacity;
        if (SpaceCapacityUpdate(unitSpace, amount, ref mTotalStructures[structIdx])) 
        {
            return true;
        } 
        
        mSpaceCur += unitSpace;

        if ( mOnStructureCountUpd != null) mOnStructureCountUpd( curStruct, mTotalStructures[structIdx] );

        return false;
    }

    #endregion

    /// <summary>
    /// Swaps the old count's space for the new one, e.g. space 3 and count 4 to 1: subtracts 12,
    /// then adds 3.
    /// </summary>
    private void SpaceCapacitySet(int unitSpace, ref int unitCountCur, int unitCountNew)
    {
        int oldUnitSpace = unitSpace * unitCountCur;
        unitCountCur = unitCountNew;
        mSpaceCur -= oldUnitSpace;
        mSpaceCur += unitSpace * unitCountNew;
    }

    private bool SpaceCapacityUpdate(int unitSpace, int amount, ref int totalUnits)
    {
        // exceeding unit capacity!
        if ( amount > 0 && mSpaceCur + unitSpace > mSpaceCapacity)
        {
            Debug.Log("EXCEEEDED CAPACITY:" + mSpaceCur + " CAP:" + mSpaceCapacity);
            return true;
        }

        totalUnits += amount;
        // Counts never go below zero, and the space of the units not there is not taken off.
        if (totalUnits < 0)
        {
            // amount cancels out of unitSpace, leaving per-type space times the shortfall. With
            // space 2, count 1 and amount -3, unitSpace is -6 and the count is -2, so this adds 4
            // back; the caller's -6 then nets -2, the one unit actually removed.
            mSpaceCur -= unitSpace / amount * totalUnits;
            totalUnits = 0;
        }

        return false;
    }

    #region JSON
    public string JsonSerialize()
    {
        string json = JsonConvert.SerializeObject(this);
        MonoBehaviour.print("CfgUnitDeployCapacity JSON:" + json);
        return json;
    }

    /// <summary>
    /// Copies this instance's subscriber lists onto target, replacing target's own, so listeners
    /// carry over to a replacement object.
    /// </summary>
    public void CloneEvents(CfgUnitDeployInfo target)
    {
        target.mOnUnitCountUpd = mOnUnitCountUpd;
        target.mOnStructureCountUpd = mOnStructureCountUpd;
    }

    public static CfgUnitDeployInfo JsonDeserialize(string json)
    {
        MonoBehaviour.print("CfgUnitDeployInfo Deserialize:" + json);
        CfgUnitDeployInfo deserialObj = defaultInfo;

        try
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.MissingMemberHandling = MissingMemberHandling.Error;

            deserialObj = JsonConvert.DeserializeObject<CfgUnitDeployInfo>(json, settings);
            // An array whose length differs from UNITS.MAX falls back to the default, and so does
            // any exception.
            if (deserialObj.mTotalUnits.Length != (int)UNITS.MAX)
            {
                return defaultInfo;
            }

            // Rebuilds space used from the loaded counts, since mSpaceCur is not in the JSON.
            deserialObj.UnitCapacityEval();
        } 
        catch (System.Exception ex) 
        {
            Debug.LogError( ex.Message );
            deserialObj = defaultInfo;
        }

        return deserialObj;
    }
    
    // helper function to also update mSpaceCur variable
    private void UnitCapacityEval()
    {
        mSpaceCur = 0;
        GlobalDataGame _globalData = GlobalDataGame.Instance;
        for (int i = 0; i < mTotalUnits.Length; i++)
        {
            int unitSpace = _globalData.UnitInfoGet((UNITS)i).mSpaceCapacity;
            mSpaceCur += mTotalUnits[i] * unitSpace;
        }

        for (int i = 0; i < mTotalStructures.Length; i++)
        {
            int unitSpace = _globalData.StructureInfoGet((STRUCTURES)i).mSpaceCapacity;
            mSpaceCur += mTotalStructures[i] * unitSpace;
        }
    }

    #endregion
}
