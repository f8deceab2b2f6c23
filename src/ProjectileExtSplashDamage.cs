/*
 * Extension that, on hit, damages each other collider on the projectile's target layers within
 * mSplashRadius of the hit point and shows a splash particle on top of each one.
 */
using UnityEngine;

public class ProjectileExtSplashDamage : ProjectileExtension
{
	[SerializeField]
	private PoolParticleSystem mParticleSplash;
	[SerializeField]
	float mSplashRadius = 100;
	

	public override void OnShoot(Vector3 startPos, ref Vector3 targetPos)
	{
	}

	public override void OnProjectileHit(GameObject hitObj, Vector3 hitPos)
	{
		Collider[] cols = Physics.OverlapSphere( hitPos, mSplashRadius, mProjBase.layerTarget);
		for(int i=0; i<cols.Length; i++)
		{
			GameObject target = cols[i].gameObject;
			// The directly hit object already took full damage in the base hit pipeline.
			if(target == hitObj){continue;}	// exclude the exact hit on which explasion got invoked

			// explode
			Bounds bounds = cols[i].bounds;
			Vector3 aboveCenter = new Vector3(0,bounds.extents.y,0);
			Vector3 centerTop = bounds.center+aboveCenter;
			mProjBase.ParticleShow(centerTop, mProjBase.velocity, mParticleSplash);

			IDamageable damageable = target.GetComponent(typeof(IDamageable)) as IDamageable;
			if( damageable != null)
			{
				// Half damage, truncated to a whole number: damage 7 gives 3.5, applied as 3.
				damageable.ApplyDamage((uint)(mProjBase.damage*0.5f));// for now damage is whole constructs (anything with IDamagable)
			}	
		}
	}
}
