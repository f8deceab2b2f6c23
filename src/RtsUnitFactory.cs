/*
 * Creates units from a prefab array indexed by UNITS and assigns their faction. UnitSetup then
 * applies level attributes from GlobalDataGame, gives each unit type its primary projectile (and a
 * secondary one for some ships), and sets an A* graph index from the unit's tag. Awake sets the
 * static path requester shared by every UnitAstar. UnitNPCSetup configures the F15 and F16 jets
 * separately, with bombs or homing missiles.
 */
using UnityEngine;

public class RtsUnitFactory : MonoBehaviour 
{
	// serialized members
	[SerializeField]
	[EnumArrayMapAttribute(typeof(UNITS))]
	[HeadingCustom("Prefabs", 15, 0)]
	private UnitBase[] mUnitPrefabs;
	
	private PathRequest mPathRequest;
	private ProjectileCollection mProjCollection;
	
	// public functions
	// Use this for initialization
	void Awake () 
	{
		// This is a static assignment, so every UnitAstar uses this one PathRequest.
		UnitAstar.pathRequester = FindObjectOfType<PathRequest>();
		mProjCollection = FindObjectOfType<ProjectileCollection>();
	}
	
	public UnitBase Create(UNITS unitType, int unitLvl, FACTION faction, Vector3 startPos)
	{
		int iIdx = (int)unitType;
		
		// A missing prefab logs an error and returns null.
		if(mUnitPrefabs[iIdx] == null)
		{
			Debug.LogError(unitType + " UNIT PREFAB NOT SET");
			return null;
		}
		
		UnitBase unitCur = null ;
		
		unitCur = (UnitBase)Instantiate(mUnitPrefabs[iIdx], startPos, Quaternion.identity);
		// The faction is set before setup, so projectile and path setup see the final faction.
		unitCur.faction	= faction;
		
		UnitSetup(unitCur, unitLvl);
		
		return unitCur;
	}
	
	public void UnitNPCSetup(UnitNPC unitNpc, int unitLvl)
	{
		// Without a ProjectileCollection this returns before the level attributes are applied as
		// well.
		if(mProjCollection == null)
			return;
		
		CfgUnitInfo cfgUnitInfo = GlobalDataGame.Instance.UnitInfoGet(unitNpc.unitType);
		unitNpc.UnitAttrInit(cfgUnitInfo, unitLvl);
		
		// F15 gets bombs and F16 gets homing missiles; other types get attributes only.
		switch(unitNpc.unitType)
		{
		case UNITS.AIR_F15:
			unitNpc.ProcessMsg(	RTS_ENTITY_MSG.SHOOTER_INIT_PRI, 
								mProjCollection.ProjectileGet(PROJECTILES.BOMB));
			break;
			
		case UNITS.AIR_F16:
			unitNpc.ProcessMsg(	RTS_ENTITY_MSG.SHOOTER_INIT_PRI, 
								mProjCollection.ProjectileGet(PROJECTILES.MISSLE_HOMING));
			break;
		}
	}
	
	public void UnitSetup(UnitBase unit, int unitLvl)
	{
		// skip none unit
		if(unit.unitType == UNITS.NONE)
			return;
		
		GlobalDataGame dataGame = GlobalDataGame.Instance;
		
		CfgUnitInfo cfgUnitInfo = GlobalDataGame.Instance.UnitInfoGet(unit.unitType);
		
		print("SETUP:" + unit + " L:" + unitLvl);
		
		// Level 0 keeps the prefab's own attributes.
		if(unitLvl !=0)
		{
			unit.UnitAttrInit(cfgUnitInfo, unitLvl);
		}
		
		UnitProjectileSetup(unit);
		
		// astar graph
		UnitAstar unitAstar = unit as UnitAstar;
		
		// Only units that are UnitAstar get a graph index, which GlobalDataGame looks up by the
		// GameObject's tag.
		if(unitAstar != null)
		{
			unitAstar.astarGraphIdx = dataGame.AstarGraphIdxGet(unit.tag);
		}
	}
	
	void UnitProjectileSetup(UnitBase unit)
	{
		if(mProjCollection == null)
			return;
		
		// Each case sends SHOOTER_INIT_PRI with the projectile for that type; ship cases also send
		// SHOOTER_INIT_SEC.
		switch(unit.unitType)
		{
		case UNITS.TANK_BIONIX:
		case UNITS.TANK_TERREX:
		case UNITS.BUGGY:
			unit.ProcessMsg(	RTS_ENTITY_MSG.SHOOTER_INIT_PRI, 
										mProjCollection.ProjectileGet(PROJECTILES.BULLET_TRACER));
			break;
			
		case UNITS.TANK_LEOPARD:
			unit.ProcessMsg(	RTS_ENTITY_MSG.SHOOTER_INIT_PRI, 
										mProjCollection.ProjectileGet(PROJECTILES.MISSLE));
			break;
		case UNITS.ROCKET_HIMARS:
			unit.ProcessMsg(	RTS_ENTITY_MSG.SHOOTER_INIT_PRI, 
										mProjCollection.ProjectileGet(PROJECTILES.ROCKET_ARC));
			break;
			
		case UNITS.ARTILLERY_PRIMAS:
		case UNITS.ARTILLERY_PEGASUS:
			unit.ProcessMsg(RTS_ENTITY_MSG.SHOOTER_INIT_PRI,
			                                                mProjCollection.ProjectileGet(PROJECTILES.ARTILLERY));
			break;
			
		case UNITS.INFANTRY:
			unit.ProcessMsg(RTS_ENTITY_MSG.SHOOTER_INIT_PRI,
			                                                mProjCollection.ProjectileGet(PROJECTILES.BULLET));
			break;
			
		case UNITS.AIR_APACHE:
			unit.ProcessMsg(RTS_ENTITY_MSG.SHOOTER_INIT_PRI,
			                                                mProjCollection.ProjectileGet(PROJECTILES.BULLET_TRACER));
			break;
			
		case UNITS.ROCKET_ASTER:
		case UNITS.ROCKET_SPYDER:
			unit.ProcessMsg(RTS_ENTITY_MSG.SHOOTER_INIT_PRI,
			                               mProjCollection.ProjectileGet(PROJECTILES.MISSLE_HOMING));
			break;
			
		case UNITS.ROCKET_SOLDIER:
			unit.ProcessMsg(RTS_ENTITY_MSG.SHOOTER_INIT_PRI,
			                                                mProjCollection.ProjectileGet(PROJECTILES.MISSLE_HOMING_SMALL));
			break;
			
		case UNITS.SNIPER:
			unit.ProcessMsg(RTS_ENTITY_MSG.SHOOTER_INIT_PRI,
			                                                mProjCollection.ProjectileGet(PROJECTILES.BULLET_TRACER_LONG));
			break;
			
		case UNITS.COMMANDO:
			unit.ProcessMsg(RTS_ENTITY_MSG.SHOOTER_INIT_PRI,
			                                                mProjCollection.ProjectileGet(PROJECTILES.BULLET_TRACER));
			break;
		
		// Both ship types fire artillery as their primary weapon and small homing missiles as
		// their secondary.
		case UNITS.SEA_VICTORY:
		case UNITS.SEA_FRIGATE:
			unit.ProcessMsg(RTS_ENTITY_MSG.SHOOTER_INIT_PRI,
			                mProjCollection.ProjectileGet(PROJECTILES.ARTILLERY));
			unit.ProcessMsg(RTS_ENTITY_MSG.SHOOTER_INIT_SEC,
			                mProjCollection.ProjectileGet(PROJECTILES.MISSLE_HOMING_SMALL));
			break;
			
		case UNITS.SEA_FEARLESS:
			unit.ProcessMsg(RTS_ENTITY_MSG.SHOOTER_INIT_PRI,
			                mProjCollection.ProjectileGet(PROJECTILES.MISSLE_LARGE));
			unit.ProcessMsg(RTS_ENTITY_MSG.SHOOTER_INIT_SEC,
			                mProjCollection.ProjectileGet(PROJECTILES.MISSLE_HOMING_SMALL));
			break;
			
		case UNITS.SEA_DIVERS:
			unit.ProcessMsg(RTS_ENTITY_MSG.SHOOTER_INIT_PRI,
			                mProjCollection.ProjectileGet(PROJECTILES.BULLET_TRACER));
			break;
			
		// Any unit type without its own case, including types added later, gets MISSLE as its
		// primary projectile.
		default:
			unit.ProcessMsg(RTS_ENTITY_MSG.SHOOTER_INIT_PRI,
			                                                mProjCollection.ProjectileGet(PROJECTILES.MISSLE));
			break;
		}
	}
}
