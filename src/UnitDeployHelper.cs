/*
 * Adapts the generic DeployHelper to units. It takes each type's victory-point cost from the
 * current unit attributes and changes per-type deployment counts in mCfgDeployInfo one step at a
 * time.
 */
using UnityEngine;

class UnitDeployHelper : DeployHelper<UNITS>
{
    public UnitDeployHelper()
    {
        // One slot per unit type; indexing by a UNITS value beyond this range would throw.
        mDeployed = new int[(int)UNITS.MAX];
    }

    protected override int VpCostGet(UNITS type)
    {
        return GlobalDataGame.Instance.MyUnitAttrCur(type).mUnitCost;
    }

    protected override int TotalUnitGet(UNITS type)
    {
        return mCfgDeployInfo.UnitCountGet(type);
    }

    protected override bool OnDeployableAdd(UNITS type)
    {
        return mCfgDeployInfo.UnitCountUpdate(type, 1);
    }

    protected override void OnDeployableDismissed(UNITS type)
    {
        // The update's result is ignored on dismissal, unlike in OnDeployableAdd.
        mCfgDeployInfo.UnitCountUpdate(type, -1);
    }

    protected override bool HasEnoughVp(UNITS type)
    {
        GlobalDataGame glblDtGame = GlobalDataGame.Instance;
        int vpCost = glblDtGame.MyUnitAttrCur(type).mUnitCost;
        return glblDtGame.victoryPts >= vpCost;
    }
}
