using UnityEngine;
using System;

/// <summary>
/// The headquarters: the structure that ends a battle when destroyed, and the victory point rules
/// of the HQ levels. The HQ level follows the player level: each HQ level of the structure table
/// starts at its mPlayerLvl.
/// </summary>
public class UnitHQ : UnitStructure
{
	private bool mShowHP = true;

	public event Action mOnHitPtsDepleted;

	/// <summary>
	/// False keeps the health bar hidden, e.g. on the player's own base.
	/// </summary>
	public bool showHP
	{
		get { return mShowHP; }
		set { mShowHP = value; }
	}

	#region static
	/// <summary>
	/// The highest HQ level whose player level is reached; at least 1.
	/// </summary>
	public static int HQLvlPlayerLvlEval(int playerLvl)
	{
		GlobalDataGame data = GlobalDataGame.Instance;
		int hqLvl = 1;
		for(int lvl = 2; lvl <= data.HQMaxLvl; lvl++)
		{
			if(data.HQAttrGet(lvl).mPlayerLvl <= playerLvl)
			{
				hqLvl = lvl;
			}
		}
		return hqLvl;
	}

	/// <summary>
	/// Most victory points a player of this level can hold.
	/// </summary>
	public static int VpStoreCapGet(int playerLvl)
	{
		return HQAttrGet(playerLvl).mStoreCap;
	}

	/// <summary>
	/// Victory points the HQ makes per hour for a player of this level.
	/// </summary>
	public static int VpGenerateRateGet(int playerLvl)
	{
		return HQAttrGet(playerLvl).mGenRate;
	}

	/// <summary>
	/// Most victory points the HQ holds for collection for a player of this level.
	/// </summary>
	public static int VpGenerateCapGet(int playerLvl)
	{
		return HQAttrGet(playerLvl).mGenCap;
	}

	private static HQAttr HQAttrGet(int playerLvl)
	{
		return GlobalDataGame.Instance.HQAttrGet(HQLvlPlayerLvlEval(playerLvl));
	}
	#endregion

	/// <summary>
	/// Hit points are all the HQ takes from its level.
	/// </summary>
	protected override void OnAttrInit(CfgUnitInfo info, int attrLvl)
	{
	}

	protected override void OnHitPtsUpdate()
	{
		if(mShowHP)
		{
			base.OnHitPtsUpdate();
		}
	}

	protected override void OnHitPtsDepleted()
	{
		base.OnHitPtsDepleted();
		if(mOnHitPtsDepleted != null) mOnHitPtsDepleted();
	}
}
