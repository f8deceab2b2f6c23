/*
 * Base for add-ons on a projectile's GameObject. ProjectileBase calls OnShoot so each can adjust
 * the aim, and OnProjectileHit after damage is applied.
 */
using UnityEngine;

public abstract class ProjectileExtension : MonoBehaviour
{
	protected ProjectileBase mProjBase;
	public abstract void OnShoot( Vector3 startPos, ref Vector3 targetPos );
	public abstract void OnProjectileHit( GameObject hitObj, Vector3 hitPos );

	void Awake()
	{
		mProjBase = GetComponent<ProjectileBase>();
		
		if(mProjBase == null)
		{
			Debug.LogError("Projectile Base is Missing!");
		}
	}
}
