/*
 * Straight-flying missile on a gravity-free trigger Rigidbody. Aiming targets the collider centre
 * and leads an IMovable target by its travel time. The launch sets a constant velocity toward the
 * final point and restarts the optional smoke trail. A layer-filtered trigger contact runs the
 * base hit pipeline and a subclass hook, returns the missile to the pool, shows particles and
 * stops the smoke.
 */
using UnityEngine;


[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
public class ProjectileMissle : ProjectileBase
{
	[SerializeField]
	private ParticleSystem mSmokeTrailParticle;

	protected Rigidbody mRigid;
	private SmokeTrail mTrail;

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

		Collider col = GetComponent<Collider>();
		// Trigger mode makes contacts arrive through OnTriggerEnter.
		col.isTrigger = true;

		if(mSmokeTrailParticle != null)
		{
			mTrail = new SmokeTrail( mSmokeTrailParticle, this );
		}
	}
		
	protected override void OnShoot(Vector3 startPos, UnityEngine.Transform target, float speed, ref Vector3 targetPos, Transform shooter)
	{
		targetPos = target.collider!=null ? target.collider.bounds.center : target.position;

		IMovable movable = target.GetComponent(typeof(IMovable)) as IMovable;
		if(movable != null)
		{
			float dist = Vector3.Distance(startPos, target.position);
			// Lead: a distance of 300 at speed 150 gives t = 2, so a target moving at 10 is aimed
			// 20 units ahead along its forward.
			float t = dist/speed;
			targetPos = targetPos + movable.transform.forward*movable.speedCur*t;
		}
	}
		
	protected override void OnShoot(Vector3 startPos, Vector3 targetPos, float speed, Transform shooter)
	{
		// Speed is the velocity's magnitude, so flight speed does not depend on the distance to
		// the target.
		Vector3 forward = (targetPos - startPos).normalized*speed;
		mRigid.velocity = forward;
		mTransform.rotation = Quaternion.LookRotation(forward);


		Debug.DrawLine( startPos, targetPos);

		SmokeInit();
	}
	#endregion

	void OnTriggerEnter( Collider col )
	{
		if(!Util.LayerContains( col.gameObject.layer, mLayerTarget|mLayerMisc )){return;}

		Vector3 hitPos = col.ClosestPointOnBounds(mTransform.position);
		
		InvokeOnHitEvent( col.gameObject, hitPos);
		// Runs after the base hit pipeline, so subclasses react once damage and extensions are
		// done.
		OnProjectileHit( col.gameObject, hitPos);
		
		mObjectPooler.Release(this);
		ParticleShow(hitPos, velocity, mParticlePooler);	// Hit Particles
		SmokeStop();
	}

	protected void SmokeInit()
	{
		if(mTrail != null){mTrail.Init();}
	}

	protected void SmokeStop()
	{
		if(mTrail != null){mTrail.Stop();}
	}

	protected virtual void OnProjectileHit (GameObject hitObj, Vector3 hitPos)
	{
	}


	protected virtual void Update()
	{
		if(mTrail != null){mTrail.Update();}
	}


	// Using this class to be able to "clean-up" every potential property or function on the missle itself.
	sealed class SmokeTrail
	{
		private ParticleSystem mParticle;
		private Transform mParticleTrans;
		private Vector3 mOffset = Vector3.zero;

		private ProjectileMissle mProjBase;

		public SmokeTrail(ParticleSystem trail, ProjectileMissle projBase)
		{
			mParticle = trail;
			mParticleTrans = mParticle.transform;
			// The particle's authored local position becomes the offset it keeps relative to the
			// missile.
			mOffset = mParticleTrans.localPosition;
			mProjBase = projBase;
			Util.GameObjectContainerAdd("HomingSmokeTrails", mParticleTrans, mProjBase.mTransform.parent);
		}

		public void Init()
		{
			mParticle.gameObject.SetActive(true);
			mParticle.Clear();
			mParticle.Play();
		}

		public void Update()
		{
			// Each frame the offset is mapped through the missile's transform, so the trail keeps
			// the same relative spot and facing.
			mParticleTrans.position = mProjBase.mTransform.TransformPoint(mOffset);
			mParticleTrans.rotation = mProjBase.mTransform.rotation;
		}

		public void Stop()
		{
			mParticle.Stop();
		}
	}
}
