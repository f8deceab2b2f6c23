/*
 * Owns the list of all units and keeps units, layers and group data consistent as units appear and
 * vanish. Awake gathers the units already in the scene and can prepare two air-strike jets. It
 * gives each scene unit the shared list, a post-destroy subscription, level-0 setup, the creation
 * event and its faction layers. UnitCreate repeats these steps for factory-built units and tells
 * every unit about the newcomer. Destruction comes back through OnRtsObjectDestroyed into
 * UnitDestroy, which removes the unit and informs the rest.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public sealed class UnitMgrCollection : MonoBehaviour
{
    [SerializeField]
    private LayerMask mLayerFactionAtk;
    [SerializeField]
    private LayerMask mLayerFactionDef;
    [SerializeField]
    private LayerMask mLayerFactionNeutral;
    [SerializeField]
    private LayerMask mLayerBuildings;

    private List<UnitBase> mUnitsAll;    
    private RtsUnitFactory mUnitFactory;

    [Header("AirStrikes")]
    [SerializeField]
    private UnitAirStrike mAirStrikeF15 = new UnitAirStrike();
    [SerializeField]
    private UnitAirStrike mAirStrikeF16 = new UnitAirStrike();
    [SerializeField]
    private bool mInitAirStrike = true;

    public Action<UnitBase> mOnUnitDestroyed;
    public Action<UnitBase> mOnUnitCreated;

    //============================================================
    #region PROPERTY
    public List<UnitBase> unitsAll { get { return mUnitsAll; } }
    public UnitAirStrike unitAirStrikeF15 { get { return mAirStrikeF15; } }
    public UnitAirStrike unitAirStrikeF16 { get { return mAirStrikeF16; } }

    public LayerMask layerAtk { get { return mLayerFactionAtk; } }
    public LayerMask layerDef { get { return mLayerFactionDef; } }
    public LayerMask layerNeu { get { return mLayerFactionNeutral; } }
    public LayerMask layerBuilding { get { return mLayerBuildings; } }
    #endregion
    //============================================================
    #region MONO_BEHAVIOUR_INTERFACE
    private void Awake()
    {
        mUnitFactory = GetComponent<RtsUnitFactory>();
        mUnitsAll = FindObjectsOfType(typeof(UnitBase)).Cast<UnitBase>().ToList();

        if (mInitAirStrike)
        {
            mAirStrikeF15.Init();
            mAirStrikeF16.Init();

            // Both jets are set up at level 1, unlike scene units, which get level 0 below.
            mUnitFactory.UnitNPCSetup(mAirStrikeF15.unitJet, 1);
            mUnitFactory.UnitNPCSetup(mAirStrikeF16.unitJet, 1);
        }        

        foreach (var curUnit in mUnitsAll)
        {
            curUnit.unitsAll = mUnitsAll;
            curUnit.mOnDestroyPost += OnRtsObjectDestroyed;
            mUnitFactory.UnitSetup(curUnit, 0);

            // Only handlers attached before this Awake runs see the scene units; later subscribers
            // get only units from UnitCreate.
            if (mOnUnitCreated != null) mOnUnitCreated(curUnit);

            UnitLayerSetup(curUnit);
        }
    }
    #endregion
    //============================================================
    #region PUBLIC_INTEFACE
    public UnitBase UnitCreate(UNITS curUnit, int unitLvl, FACTION unitFaction, Vector3 startPos, FACTION playerFaction)
    {
        UnitBase unit = mUnitFactory.Create(curUnit, unitLvl, unitFaction, startPos);
        unit.unitsAll = mUnitsAll;
        unit.mOnDestroyPost += OnRtsObjectDestroyed;        
        unit.OnFactionPlayerSet(playerFaction);        

        if (mOnUnitCreated != null) mOnUnitCreated(unit);

        //CheckPoint - set some layers
        UnitLayerSetup(unit);

        //CheckPoint - update the group need to be aware of this unit
        mUnitsAll.Add(unit);
        // The unit is added first, so the loop also calls UnitGroupAddUpdate on the new unit with
        // itself.
        for (int ctr = 0; ctr < mUnitsAll.Count; ++ctr)
        {
            mUnitsAll[ctr].UnitGroupAddUpdate(unit);
        }

        return unit;
    }

    public void UnitDestroy(UnitBase unitDestroyed)
    {
        unitDestroyed.mOnDestroyPost -= OnRtsObjectDestroyed;
        // Removal happens before the loop, so the destroyed unit is not told about its own
        // removal.
        mUnitsAll.Remove(unitDestroyed);

        for (int ctr = 0; ctr < mUnitsAll.Count; ++ctr)
        {
            mUnitsAll[ctr].UnitGroupRemoveUpdate(unitDestroyed);
        }

        print(unitDestroyed.name + " DESTROYED");

        if (mOnUnitDestroyed != null) mOnUnitDestroyed(unitDestroyed);
    }

    public void UnitClearAll()
    {
        int ctr = mUnitsAll.Count;
        // Iterates from the end because a destroy may remove the unit from mUnitsAll through
        // UnitDestroy, which would shift later indices.
        while (--ctr >= 0)
        {
            if (mUnitsAll[ctr] != null)
            {
                mUnitsAll[ctr].RTSObjDestroy(true);
            }                
        }
    }

    public void UnitClearAll(FACTION faction)
    {
        int ctr = mUnitsAll.Count;
        while (--ctr >= 0)
        {
            if (mUnitsAll[ctr] != null && mUnitsAll[ctr].faction == faction)
            {
                mUnitsAll[ctr].RTSObjDestroy(true);
            }
        }
    }

    public static T RTSObjectGet<T>(Vector2 scrnPos, LayerMask mask) where T : AbstractRTSObject
    {
        // Requires Camera.main. Returns the nearest hit's T component, or null on a miss or when
        // that object lacks T.
        Ray touchRay = Camera.main.ScreenPointToRay(scrnPos);
        RaycastHit singleHit;

        if (Physics.Raycast(touchRay, out singleHit, float.PositiveInfinity, mask.value))
        {
            return singleHit.collider.GetComponent<T>();
        }

        return null;
    }

    public LayerMask FactionLayerGet(FACTION curFaction)
    {
        // NEUTRAL maps to the neutral layer, OFFENSE to the attack layer, and any other value to
        // the defense layer.
        if ((int)curFaction == (int)FACTION.NEUTRAL)
            return mLayerFactionNeutral;
        else
            return ((int)curFaction == (int)FACTION.OFFENSE)?
                mLayerFactionAtk: mLayerFactionDef;
    }

    public LayerMask FactionLayerTargetGet(FACTION curFaction)
    {
        // Gives the opposing layer: OFFENSE targets the defense layer, and any non-neutral,
        // non-offense faction targets the attack layer. Neutral targets its own layer.
        if ((int)curFaction == (int)FACTION.NEUTRAL)
            return mLayerFactionNeutral;
        else
            return ((int)curFaction == (int)FACTION.OFFENSE) ?
                mLayerFactionDef : mLayerFactionAtk;
    }
    #endregion
    //============================================================
    #region PRIVATE_OP
    private void UnitLayerSetup(UnitBase unit)
    {
        FACTION unitFaction = unit.faction;
        unit.gameObject.layer = Util.LayerValueToIdx(FactionLayerGet(unitFaction));

        if (unitFaction == FACTION.OFFENSE)
        {
            // Offense units may also target buildings: the defense mask and the building mask are
            // combined with bitwise OR.
            unit.layerTarget = FactionLayerTargetGet(unitFaction) | mLayerBuildings;
        }
        else if (unitFaction == FACTION.DEFENSE)
        {
            // Defense units target only the attack layer; neutral and other factions leave
            // layerTarget unchanged.
            unit.layerTarget = FactionLayerTargetGet(unitFaction);
        }
    }

    private void OnRtsObjectDestroyed(AbstractRTSObject rtsObj)
    {
        UnitDestroy((UnitBase)rtsObj);
    }
    #endregion
}
