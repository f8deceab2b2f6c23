/*
 * Shared base for pooled projectiles. It caches the transform and the ProjectileExtension
 * components on the same object. A launch places the projectile at the start point and can ignore
 * collision with the shooter. The subclass then refines the aim, each extension adjusts it in
 * turn, and the subclass receives the final point. A hit notifies subscribers, applies mDamage to
 * any IDamageable on the hit object, then calls each extension's hit hook.
 */
using UnityEngine;

public abstract class ProjectileBase : MonoBehaviour, IPooledObject<ProjectileBase>
{
	[SerializeField]
	protected PoolParticleSystem mParticlePooler;

	[Tooltip("Layers for targetable objects")]
	[SerializeField]
	protected LayerMask mLayerTarget;

	[Tooltip("Layers for non targatable objects that can be collided with projectile; like terrain, walls")]
	[SerializeField]
	protected LayerMask mLayerMisc;

	protected Transform mTransform;
	protected ObjectPooler<ProjectileBase> mObjectPooler;
	private ProjectileExtension[] mExts;

	private event System.Action<ProjectileBase, GameObject, Vector3> mOnHit;

	public event System.Action<ProjectileBase, GameObject, Vector3> OnEventHit
	{
		// Removing before adding means a handler subscribed twice is still invoked only once per
		// hit.
		add {	mOnHit -= value;	
				mOnHit += value;
			}

		remove{	mOnHit -= value;  }
	}

	#region GETTER_SETTER
	public ObjectPooler<ProjectileBase> pooler
	{
		get{return mObjectPooler;}
		set{mObjectPooler = value;}
	}

	public float damage
	{
		get{return mDamage;}
		set{mDamage = value;}
	}

	public LayerMask layerTarget
	{
		get{return mLayerTarget;}
		set{mLayerTarget = value;}
	}

	public Transform transform
	{
		get{return mTransform;}
	}
	#endregion

	#region ABSTRACT
	public abstract Vector3 velocity
	{
		get;
		set;
	}

	protected abstract void OnAwake();

	/// <summary>
	/// Controls projectile. Is called after shoot target pos modifier extensions are called. Can further change targetPos.
	/// ---Mostly done this way UITowerSelector TargetGun to display exact simmulation of fire by launched projectile.---
	/// </summary>
	protected abstract void OnShoot (Vector3 startPos, Transform target, float speed, ref Vector3 targetPos, Transform shooter);
	protected abstract void OnShoot (Vector3 startPos, Vector3 targetPos, float speed, Transform shooter);
	#endregion

	[SerializeField]
	protected float mDamage = 1f; // Damage inflicted to objects with IDamageable


	protected virtual void OnEnable()
	{
		// Clears every hit subscriber whenever the object is re-enabled, so callers must subscribe
		// again after reuse.
		mOnHit = null;

	}

	void Awake()
	{
		mTransform = GetComponent<Transform>();
		// Extensions are gathered once here; components added later are never called.
		mExts = GetComponents<ProjectileExtension>();
		OnAwake();
	}

	protected void InvokeOnHitEvent(GameObject hitObj, Vector3 hitPos)
	{
		if(mOnHit != null)
		{
			mOnHit(this,hitObj,hitPos);
		}

		// apply damage
		IDamageable damageable = hitObj.GetComponent(typeof(IDamageable)) as IDamageable;
		if( damageable != null)
		{
			damageable.ApplyDamage(mDamage);
		}


		for(int i=0; i<mExts.Length; i++)
		{
			mExts[i].OnProjectileHit(hitObj,hitPos);
		}
	}

	public void Shoot (Vector3 startPos, Transform target, float speed , Collider ignoreCol, Transform shooter)
	{
		mTransform.position = startPos;
		// Stops physics contacts between the given collider and this projectile's collider.
		if(ignoreCol != null && collider != null)
		{
			Physics.IgnoreCollision(ignoreCol, collider);
		}

		// The target's position is only the first guess: the subclass may replace it, for example
		// with the collider centre, before extensions such as spread offset it.
		Vector3 targetPos = target.position;
		OnShoot(startPos, target, speed, ref targetPos, shooter);

		for(int i=0; i<mExts.Length; i++)
		{
			mExts[i].OnShoot(startPos, ref targetPos);
		}

		OnShoot(startPos, targetPos, speed, shooter);
	}

	// do not be tempted to merge these two Shoots
	public void Shoot (Vector3 startPos, Vector3 targetPos, float speed, Collider ignoreCol, Transform shooter )
	{
		// Fixed-point variant: there is no target-refinement stage, but extensions still adjust
		// targetPos before the subclass launches.
		mTransform.position = startPos;
		if(ignoreCol != null && collider != null)
		{
			Physics.IgnoreCollision(ignoreCol, collider);
		}
		for(int i=0; i<mExts.Length; i++)
		{
			mExts[i].OnShoot(startPos, ref targetPos);
		}

		OnShoot(startPos, targetPos, speed, shooter);
	}



	public void ParticleShow( Vector3 hitPos, Vector3 projectileVel, ParticleSystem curParticle )
	{
		curParticle.transform.position = hitPos;
		curParticle.gameObject.SetActive(true);
		// Clearing and running a restarting zero-time Simulate resets a reused particle system
		// before Play.
		curParticle.Clear();
		curParticle.Simulate(0, false, true);
		curParticle.Play();
	}

	public void ParticleShow( Vector3 hitPos, Vector3 projectileVel, ObjectPooler<ParticleSystem> particlePool)
	{
		// A missing pool skips the effect.
		if(particlePool == null){return;}
		ParticleSystem particle = particlePool.Claim();
		ParticleShow(hitPos, projectileVel, particle);
		// The particle goes back to the pool with its own duration passed along.
		particlePool.Release(particle, particle.duration);
	}


}
