/*
 * Falling bomb on a gravity-free Rigidbody. A shot gives it a mostly downward velocity with slight
 * random drift and tilt. A trigger contact on a target or misc layer reports the hit, returns the
 * bomb to the pool and shows hit particles.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Rigidbody))]
public class ProjectileBomb : ProjectileBase
{
	protected Rigidbody mRigid;

	#region GETTER_SETTER
	public override Vector3 velocity
	{
		get{return mRigid.velocity;}
		set{mRigid.velocity = value;}
	}
	#endregion

	#region ABSTRACT
	protected override void OnAwake()
	{
		mRigid = GetComponent<Rigidbody>();
		mRigid.useGravity = false;
	}

	protected override void OnShoot(Vector3 startPos, UnityEngine.Transform target, float speed, ref Vector3 targetPos, Transform shooter)
	{
		// Only the fixed-point Shoot overload can launch a bomb; the target-tracking one ends here
		// with an exception.
		throw new System.NotSupportedException();
	}

	protected override void OnShoot(Vector3 startPos, Vector3 targetPos, float speed, Transform shooter)
	{
		Vector3 ortho = Vector3.right * Random.Range(-0.1f, 0.1f);
		Vector3 forwardRnd = Vector3.forward * Random.Range( 0f, 0.1f);
		// With speed 100 the bomb falls at 100 units/s while drifting up to 10 sideways and 10
		// forward.
		mRigid.velocity = ( forwardRnd + Vector3.down + ortho) * speed;

		Vector3 camForward = shooter.forward;
		camForward.y = 0;
		mTransform.rotation = Quaternion.LookRotation( camForward) * Quaternion.Euler(Random.Range(1f,-0.5f)*30f, 0f, 0f);
	}
	#endregion

	void OnTriggerEnter( Collider col )
	{
		if(!Util.LayerContains( col.gameObject.layer, mLayerTarget|mLayerMisc )){return;}

		Vector3 hitPos = col.ClosestPointOnBounds(mTransform.position);
		
		InvokeOnHitEvent( col.gameObject, hitPos);
		
		mObjectPooler.Release(this);
		ParticleShow(hitPos, velocity, mParticlePooler);
	}
}
