/*
 * Creates defense structures from a prefab array indexed by STRUCTURES. Each new structure gets
 * its faction, rotation and player-faction view, then StructureSetup applies level attributes from
 * GlobalDataGame and assigns projectiles. StructureSetup can also be called on its own for an
 * existing structure.
 */
using UnityEngine;

public class RtsStructureFactory : MonoBehaviour 
{
	[SerializeField]
	[EnumArrayMapAttribute(typeof(STRUCTURES))]
	private UnitStructure[] mStructurePrefabs;
	
	private ProjectileCollection mProjCollection;
	
	private void Awake()
	{
		mProjCollection = FindObjectOfType<ProjectileCollection>();
	}
	
	public UnitStructure StructureCreate(STRUCTURES type, int lvl,
		FACTION structFaction, Vector3 startPos, Vector3 rot, FACTION playerFaction)
	{
		int iIdx = (int)type;
		
		// A missing prefab logs an error and returns null, so callers must handle a null
		// structure.
		if(mStructurePrefabs[iIdx] == null)
		{
			Debug.LogError(type + " STRUCTURE PREFAB NOT SET");
			return null;
		}
		
		UnitStructure structure = null;
		
		structure = (UnitStructure)Instantiate(mStructurePrefabs[iIdx], startPos, Quaternion.identity);
		structure.faction	= structFaction;
		structure.transform.rotation = Quaternion.Euler(rot);
		
		structure.OnFactionPlayerSet(playerFaction);
		
		StructureSetup(structure, lvl);
		return structure;
	}

	public void StructureSetup(UnitStructure structure, int unitLvl)
	{
		CfgUnitInfo cfgUnitInfo = GlobalDataGame.Instance.StructureInfoGet(structure.type);
			
		// Level 0 keeps the prefab's own attributes, but projectiles are still assigned.
		if(unitLvl != 0)
			structure.AttrInit(cfgUnitInfo, unitLvl);
		
		ProjectileSetup(structure);
	}
	
	private void ProjectileSetup(UnitStructure structure)
	{
		// Without a ProjectileCollection in the scene, no structure gets a projectile.
		if(mProjCollection == null)
			return;
		
		STRUCTURES type = structure.type;
		
		// Only MACHINE_GUN gets a projectile here; other structure types are left unchanged.
		switch(type)
		{
		case STRUCTURES.MACHINE_GUN:
			structure.ProcessMsg(	RTS_ENTITY_MSG.SHOOTER_INIT_PRI, 
									mProjCollection.ProjectileGet(PROJECTILES.BULLET_TRACER));
			break;
		}
	}
	
	
}
