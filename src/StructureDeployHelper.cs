/*
 * Adapts the generic DeployHelper to structures. It reads each type's victory-point cost from the
 * current structure attributes and keeps per-type counts in mCfgDeployInfo.
 */
using UnityEngine;
using Pathfinding;

class StructureDeployHelper : DeployHelper<STRUCTURES>
{
    public StructureDeployHelper()
    {
        // One slot per structure type; STRUCTURES values used as indices must stay below MAX.
        mDeployed = new int[(int)STRUCTURES.MAX];
    }

    protected override int VpCostGet(STRUCTURES type)
    {
        GlobalDataGame glblDataGame = GlobalDataGame.Instance;
        return glblDataGame.MyStructureAttrCur(type).mUnitCost;
    }

    protected override int TotalUnitGet(STRUCTURES type)
    {
        return mCfgDeployInfo.StructureCountGet(type);
    }

    protected override bool OnDeployableAdd(STRUCTURES type)
    {
        // Returns whatever StructureCountUpdate reports for adding one.
        return mCfgDeployInfo.StructureCountUpdate(type, 1);
    }

    protected override void OnDeployableDismissed(STRUCTURES type)
    {
        mCfgDeployInfo.StructureCountUpdate(type, -1);
    }

    protected override bool HasEnoughVp(STRUCTURES type)
    {
        GlobalDataGame glblDtGame = GlobalDataGame.Instance;
        int vpCost = glblDtGame.MyStructureAttrCur(type).mUnitCost;
        // A cost equal to the current points passes: 30 points against a cost of 30 returns true.
        return glblDtGame.victoryPts >= vpCost;
    }
}
