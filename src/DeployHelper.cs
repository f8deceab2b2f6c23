/*
 * Keeps per-type counts of deployed units and charges or refunds victory points as units are added
 * or dismissed. Subclasses supply cost, totals, the space check and the add and dismiss actions.
 * DeployableAdd checks points first, then asks the subclass to add, and spends only when that add
 * succeeds.
 */
using UnityEngine;
using System;

internal abstract class DeployHelper<T> where T : IConvertible
{
	// housekeeping
	protected int [] mDeployed;
	protected CfgUnitDeployInfo mCfgDeployInfo;
	
	protected abstract int VpCostGet(T type);
	protected abstract int TotalUnitGet(T type);
	protected abstract bool OnDeployableAdd(T type);
	protected abstract void OnDeployableDismissed(T type);
	protected abstract bool HasEnoughVp(T type);
	
	public CfgUnitDeployInfo cfgDeployInfo
	{
		set
		{
			mCfgDeployInfo = value;
		}
	}
	
	public void DeployableAdd(T type)
	{
		if(!HasEnoughVp(type))
		{
			Notifier.Instance.Show("Not enough Victory Points!", Color.red);
			return;
		}
		
		// OnDeployableAdd returns true when there is no room, so points are taken only on false
		// and a failed add costs nothing.
		bool noSpace = OnDeployableAdd(type);
		if(!noSpace)
		{
			VpSpend(type);
		}
		else
		{
			Notifier.Instance.Show("Not enough unit space!", Color.red);
		}
	}
	
	public void DeployableDismiss(T type)
	{
		if(TotalUnitGet(type) <= 0)
		{
			return;
		}
		OnDeployableDismissed(type);
		VpSpend(type, refund:true);
	}
	
	public int DeployableGet(T type)
	{
		// Slots are indexed by the enum's integer value, so the array must hold one entry per
		// value of T.
		return TotalUnitGet(type) - mDeployed[type.ToInt32(null)];
	}
	
	public void DeployedUpdate(T type, int count)
	{
		mDeployed[type.ToInt32(null)] += count;
	}
	
	public int DeployedGet(T type)
	{
		return mDeployed[type.ToInt32(null)];
	}
	
	void VpSpend(T type, bool refund = false)
	{
		int vpSpend = VpCostGet(type);
		// Cost is negated for a spend and kept positive for a refund: a cost of 5 gives -5 on add
		// and +5 on dismiss.
		vpSpend = refund ? vpSpend : -vpSpend;
		GlobalDataGame.Instance.MyVictoryPtsUpdate(vpSpend);
	}
}
