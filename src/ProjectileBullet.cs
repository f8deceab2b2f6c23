/*
 * Instant hitscan shot. It casts a ray from the start through the target point on the target and
 * misc layers. On a hit it reports the hit, shows particles where the ray lands, then goes back to
 * the pool.
 */
using UnityEngine;

public class ProjectileBullet : ProjectileBase
{
	#region GETTER_SETTER
	public override Vector3 velocity
	{
		get{throw new System.NotSupportedException();}
		set{throw new System.NotSupportedException();}
	}
	#endregion

	#region ABSTRACT
	protected override void OnAwake()
	{
	}
						
	protected override void OnShoot(Vector3 startPos, UnityEngine.Transform target, float speed, ref Vector3 targetPos, Transform shooter)
	{
		// Hit object center perfectly
		targetPos = target.collider.bounds.center;
	}

	protected override void OnShoot(Vector3 startPos, Vector3 targetPos, float speed, Transform shooter)
	{
		RayCastShoot(startPos, targetPos);
		mObjectPooler.Release(this);
	}
	#endregion

	/// <summary>
	/// Empty hook called after a ray hit with the start and hit points, for subclasses that draw
	/// something.
	/// </summary>
	protected virtual void OnBulletHit( Vector3 startPos, Vector3 hitPos )
	{
		
	}


	protected void RayCastShoot(Vector3 startPos, Vector3 targetPos)
	{
		Vector3 targetDir = targetPos - startPos;
		RaycastHit hit;
		// The ray has no length limit, so targetPos only sets the direction; anything on those
		// layers past it can still be hit.
		if( Physics.Raycast(startPos, targetDir, out hit, float.PositiveInfinity, mLayerTarget|mLayerMisc) )
		{
			Vector3 hitPos = hit.point;
			InvokeOnHitEvent( hit.collider.gameObject, hitPos);

			ParticleShow(hitPos, targetDir, mParticlePooler);
			OnBulletHit(startPos, hitPos);

			Debug.DrawRay(startPos, targetDir);
		}else{

			Debug.DrawRay(startPos, targetDir, Color.red);
			mObjectPooler.Release(this);
		}
	}
}
