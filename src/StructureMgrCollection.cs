/*
 * Keeps the list of live structures and the pathfinding graph in step with them. Awake gathers
 * every UnitStructure already in the scene, and Start subscribes each one to its pre-destroy
 * event. Structures built later through StructureCreate subscribe themselves. Creation and
 * destruction both refresh the A* graph over the structure's collider bounds, then raise
 * mOnStructureCreate or mOnStructureDestroy.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Pathfinding;

public sealed class StructureMgrCollection : MonoBehaviour
{
    [SerializeField]
    private LayerMask mLayerStructures;

    private List<UnitStructure> mStructures;
    private RtsStructureFactory mFactory;

    public Action<UnitStructure> mOnStructureCreate;
    public Action<UnitStructure> mOnStructureDestroy;

    //============================================================
    #region PROPERTY
    public List<UnitStructure> structuresAll { get { return mStructures; } }
    #endregion
    //============================================================
    #region MONOBEHAVIOR_INTERFACE
    private void Awake()
    {
        mFactory = GetComponent<RtsStructureFactory>();
        // Only structures present at load are found here; later ones enter through
        // StructureCreate.
        mStructures = FindObjectsOfType(typeof(UnitStructure)).Cast<UnitStructure>().ToList();
        print("STRUCTURES:" + mStructures.Count);
    }

    private void Start()
    {
        foreach (var curStructure in mStructures)
        {
            curStructure.mOnDestroyPre += StructureDestroy;
        }
    }
    #endregion
    //============================================================
    #region PUBLIC_INTERFACE
    public UnitStructure StructureCreate(
        STRUCTURES type, int lvl, FACTION structFaction, Vector3 startPos, Vector3 rot, FACTION playerFaction)
    {
        var curStructure = mFactory.StructureCreate(type, lvl, structFaction, startPos, rot, playerFaction);
        curStructure.mOnDestroyPre += StructureDestroy;
        AstarGraphUpdate(curStructure.collider.bounds);
        mStructures.Add(curStructure);

        if (mOnStructureCreate != null) mOnStructureCreate(curStructure);

        return curStructure;
    }

    public void StructureDestroy(AbstractRTSObject rtsObj)
    {
        UnitStructure structure = (UnitStructure)rtsObj;

        print("STRUCTURES DESTROY:" + mStructures.Count);

        structure.mOnDestroyPre -= StructureDestroy;
        mStructures.Remove(structure);

        var structCollider = structure.collider;
        // Unity reports empty bounds for a disabled collider, so it is switched on so the graph
        // update covers the real area. The collider ends disabled either way.
        if (!structCollider.enabled)
        {
            structCollider.enabled = true;
        }
        AstarGraphUpdate(structure.collider.bounds);
        structCollider.enabled = false;

        if (mOnStructureDestroy != null) mOnStructureDestroy(structure);
    }

    public void StructureClearAll()
    {
        int ctr = mStructures.Count;
        // Walks backwards because a destroyed structure may remove itself from mStructures through
        // StructureDestroy, which would shift entries ahead of the index.
        while (--ctr >= 0)
        {
            if (mStructures[ctr] != null)
            {
                mStructures[ctr].RTSObjDestroy(true);
            }
        }
    }

    public UnitStructure StructureGet(Vector2 scrnPos)
    {
        var rtsObj = UnitMgrCollection.RTSObjectGet<AbstractRTSObject>(scrnPos, mLayerStructures);
        // Null when the ray hits nothing on mLayerStructures or the hit object is not a
        // UnitStructure.
        return rtsObj as UnitStructure;
    }

    public void StructureSetup(UnitStructure structure, int lvl)
    {
        mFactory.StructureSetup(structure, lvl);
    }

    public void AstarGraphUpdate(Bounds boundToUpdate)
    {
        var nearestConstraint = NNConstraint.None;

        GlobalDataGame glblDataGame = GlobalDataGame.Instance;
        // Restricts the update to the graphs GlobalDataGame maps to "UNIT_LAND". Flood fill is
        // turned off, so area connectivity is not recomputed for this update.
        nearestConstraint.graphMask = glblDataGame.AstarGraphMaskGet("UNIT_LAND");

        var graphUpdate = new GraphUpdateObject(boundToUpdate);
        graphUpdate.requiresFloodFill = false;
        graphUpdate.nnConstraint = nearestConstraint;

        AstarPath.active.UpdateGraphs(graphUpdate);
    }
    #endregion
    //============================================================
}
