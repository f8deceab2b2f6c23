/*
 * Saves and restores a defence layout through the RtsUnitFacade that Awake finds. CfgDefenseGet
 * walks the facade's units and structures and records type, position, euler rotation and, for
 * units, the defend stance. CfgDefenseGetJson serializes that snapshot after firing
 * mOnLayoutSavePre. Loading from JSON calls UnitsClearAll, falls back to the game's default layout
 * JSON when deserialization yields null, then creates all structures before all units. Each one is
 * created at the level the upgrade progress reports for its type.
 */
using UnityEngine;

public class CfgDefenseLayoutSetup : MonoBehaviour
{

	public System.Action mOnLayoutSavePre;//called just before layout waas fetched

	[SerializeField]
	string mFilenameSave;
	[SerializeField]
	string mFilenameLoad;

	//unity events

	RtsUnitFacade mRtsUnitFacade;
	void Awake()
	{	
		// Found once here; every public method dereferences it, so none can be used before Awake
		// has run.
		mRtsUnitFacade  = FindObjectOfType<RtsUnitFacade>();
	}


	public string CfgDefenseGetJson()
	{
		// Subscribers run before the snapshot is taken, so any scene changes they make are
		// included in the saved layout.
		if(mOnLayoutSavePre!=null)
			mOnLayoutSavePre();

		CfgDefenseLayout cfg = CfgDefenseGet();
		return cfg.JsonSerialize();
	}

	public CfgDefenseLayout CfgDefenseGet()
	{
		CfgDefenseLayout cfg = new CfgDefenseLayout();

		//units
		foreach(UnitBase unit in mRtsUnitFacade.unitsAll)
		{
			//only save Ai units
			if(unit.faction == FACTION.OFFENSE)//only interested in save  AI units
				continue;

			UnitBehaviourDefend ubd = unit.GetComponent<UnitBehaviourDefend>();
			cfg.UnitsAdd(unit.unitType, unit.position, unit.transform.rotation.eulerAngles, ubd.stance);
		}

		// Structures are saved with no faction filter and no stance.
		foreach(UnitStructure str in mRtsUnitFacade.structuresAll)
		{
			cfg.StructureAdd(str.type, str.position, str.transform.rotation.eulerAngles);					
		}

		return cfg;
	}

	public void LayoutLoad(CfgDefenseLayout cfg, CfgUpgradeProgress upgradeProgress)
	{
		print("T:"+cfg.terrainId + " UNITS:"+cfg.units.Count + " STRUCT:"+cfg.structs.Count);
		GlobalDataGame g = GlobalDataGame.Instance;

		for(int i=0; i<cfg.structs.Count;i++)
		{
			CfgDefenseLayout.AttrStructure s = cfg.structs[i];

			// The level comes from current upgrade progress, not from the layout, so a layout
			// saved earlier loads at the player's present upgrade level.
			int curLvl = upgradeProgress.UpgradeLvlCurGet(s.mType);
			mRtsUnitFacade.StructureCreate(cfg.structs[i].mType, curLvl, s.mPos.ToVector3(),s.mRot.ToVector3());
		}

		for(int i=0; i<cfg.units.Count;i++)
		{
			CfgDefenseLayout.AttrUnit u = cfg.units[i];
			int curLvl = upgradeProgress.UpgradeLvlCurGet(u.type);
			print(u.type + " LVL:"+curLvl);
			UnitBase unit = mRtsUnitFacade.UnitCreate(u.type, curLvl, FACTION.DEFENSE, u.pos.ToVector3());
			unit.transform.rotation = Quaternion.Euler(u.rot.ToVector3());


			UnitBehaviourDefend ubd = unit.GetComponent<UnitBehaviourDefend>();
			// Units whose prefab lacks a defend behaviour get one added, with a surface mask
			// formed by OR-ing the land and sea layer masks.
			if(ubd!=null)
			{

				ubd.stance= u.mStance;
			}
			else
			{
				ubd = unit.gameObject.AddComponent<UnitBehaviourDefend>();
				ubd.stance= u.mStance;
				ubd.surfaceLayer=g.layerLand | g.layerSea;
			}

		}

	}

	public void LayoutLoad(string jsonCfg, CfgUpgradeProgress upgradeProgress)
	{
		// The scene is cleared before parsing, so even unparsable JSON leaves it empty before the
		// default layout is loaded.
		mRtsUnitFacade.UnitsClearAll();
		GlobalDataGame g = GlobalDataGame.Instance;
		CfgDefenseLayout cfg = CfgDefenseLayout.JsonDeserialize(jsonCfg);
		// A null result counts as invalid data; the default JSON is used instead and its result is
		// not checked again.
		if(cfg==null)
			cfg = CfgDefenseLayout.JsonDeserialize(g.cfgDefaultLayoutJson);

		LayoutLoad(cfg, upgradeProgress);
	}

}
