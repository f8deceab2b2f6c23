/*
 * Auto-fires pooled projectiles at either a target transform or a fixed world position, stepped
 * from FixedUpdate. Each step HandleShoot advances its timers. With no aim, or when the heading
 * fails the parallelness check, it only accrues time. Otherwise it fires every mFrequency seconds
 * and, if a cooldown is set, pauses after mShotPerBatch shots. Each shot claims one projectile per
 * shoot offset and relays that projectile's hit through mOnProjectileHit, while a flash renderer
 * is briefly shown.
 */
using System;
using UnityEngine;

public class Shooter : MonoBehaviour 
{
	[SerializeField] protected Transform	mTarget = null;
	[SerializeField] protected PoolProjectileBase mBulletPool;
	/// <summary>
	/// -1 sets every layer bit, so by default any layer is targeted.
	/// </summary>
	[SerializeField] protected LayerMask	mLayerTarget = -1;
	[SerializeField] private int			mDmg;
	[SerializeField] private float			mFrequency = 0.5f;
	[SerializeField] private float			mCooldown = 0f;
	[SerializeField] protected float		mSpeed = 2f;
	[SerializeField] private int			mShotPerBatch = 10;
	[SerializeField] protected Transform	mParticleFlash = null;
	[SerializeField] protected Collider		mCollider = null;	
	/// <summary>
	/// Offsets along mTransformShooter's local directions; each shot claims one projectile per
	/// entry.
	/// </summary>
	[SerializeField] private Vector3[]		mShootPos = new Vector3[1];
	[SerializeField] private bool			mRotateHeading = false;
	[SerializeField, Tooltip("Threshold to evaluate shooting when forward direction is parallel with target; -1 to ignore check")]
	private float							mParallelness = -1f;
	[SerializeField,Tooltip("Reference transform, none to use current attached gameobject")]
	private Transform						mTransform = null;
	[SerializeField, Tooltip("Transform where the mShootPos is based")] 
	private Transform						mTransformShooter = null;
	
	private Renderer						mParticleFlashRenderer = null;
	private float							mElapsedTimeShoot;
	private float							mElapsedTimeCooldown;
	private float							mElapsedTimeFlash;
	private bool							mIsCooldown;
	private float							mShotCount;
	
	protected Vector3						mTargetPos = Vector3.zero;

	public event Action<GameObject, ProjectileBase, Vector3> mOnProjectileHit;
	public event Action mOnShoot;

	//================= GET / SET ============
	public int damage { set{ mDmg = value; } }
	/// <summary>
	/// Setting a target clears the fixed position and vice versa, so only one aim source is active;
	/// no target with a zero position counts as no aim.
	/// </summary>
	public Transform target { get	{ return mTarget; } set { mTarget = value; mTargetPos = Vector3.zero; } }
	public Vector3 targetPos { get	{ return mTargetPos; } set { mTargetPos = value; mTarget = null; } }
	public PoolProjectileBase poolProjectile { get { return mBulletPool; } set { mBulletPool = value; } }
	public LayerMask layerTarget { get { return mLayerTarget; } set { mLayerTarget = value; } }
	public float shootRate { get { return mFrequency; } set { mFrequency = value; } }
	public bool rotateHeading { set { mRotateHeading = value; } }

	protected void Awake()
	{
		if(mTransform == null)
		{
			mTransform = GetComponent<Transform>();
		}

		if(mCollider == null)
		{
			mCollider = GetComponentInChildren<Collider>();
		}

		if(mParticleFlash != null)
		{
			mParticleFlashRenderer = mParticleFlash.renderer;
			// A high render queue value draws the flash after most other geometry; it changes the
			// shared material, so every renderer using it is affected.
			mParticleFlashRenderer.sharedMaterial.renderQueue = 9000;
		}

		if(mTransformShooter == null)
		{
			mTransformShooter = mTransform;
		}
	}
	
	private void OnDisable()
	{
		if(mParticleFlashRenderer != null)
		{
			mParticleFlashRenderer.enabled = false;
		}
	}

	private void FixedUpdate () 
	{
		HandleShoot();

		if(mParticleFlash != null && mParticleFlashRenderer.enabled)
		{
			// Flash lasts 15% of the fire interval, capped at 0.05 s: mFrequency 0.2 gives 0.03 s,
			// while 0.5 gives 0.075, capped to 0.05.
			float flashDuration = mFrequency*.15f;
			if(flashDuration > .05f)
			{
				flashDuration = .05f;
			}
			
			if(mElapsedTimeFlash > flashDuration)
			{
				mParticleFlashRenderer.enabled = false;
			}

			mElapsedTimeFlash += Time.fixedDeltaTime;
		}
	}

	private void ShootReset()
	{
		mIsCooldown = false;
		mShotCount = 0;
		mElapsedTimeShoot = 0;
	}

	private bool IsTargetParallel()
	{
		// -1 turns the check off, so any heading counts as aimed.
		if(mParallelness == -1)
		{
			return true;
		}
		
		if(mTarget == null && mTargetPos == Vector3.zero)
		{
			return false;
		}

		Vector3 worldTargetPos = mTarget != null ? mTarget.position : mTargetPos;
		Vector3 shooterToTarget = worldTargetPos - mTransform.position;
		shooterToTarget.Normalize();

		// For unit vectors the dot product is the cosine of the angle between them; a threshold of
		// 0.9 allows about 25 degrees off-axis.
		float similarityToTarget = Vector3.Dot(mTransform.forward, shooterToTarget);
		return similarityToTarget >= mParallelness;
	}

	private void HandleShoot()
	{
		float	deltaTime = Time.fixedDeltaTime;

		if((mTarget == null && mTargetPos == Vector3.zero) || !IsTargetParallel())
		{
			mElapsedTimeCooldown += deltaTime;
			
			// Once more than a full batch's time has passed without aim, the shot count resets and
			// the shoot timer stops growing, but it is already past mFrequency, so the next aimed
			// step fires at once.
			if(mElapsedTimeShoot > mFrequency*mShotPerBatch)
			{
				mShotCount = 0;
			}
			else
			{
				mElapsedTimeShoot += deltaTime;
			}
			return;
		}
		else if(mIsCooldown)
		{
			// Leaving cooldown zeroes the shoot timer, so the first shot afterwards waits one full
			// interval.
			if(mElapsedTimeCooldown >= mCooldown)
			{
				ShootReset();
			}
			else
			{
				mElapsedTimeCooldown += deltaTime;
			}
		}
		else
		{
			// The timer is zeroed on firing and the firing step adds nothing, so with 0.02 s steps
			// and mFrequency 0.5, shots land roughly 26 steps (about 0.52 s) apart.
			if(mElapsedTimeShoot >= mFrequency)
			{
				mShotCount++;
				mElapsedTimeShoot = 0;
				Shoot();
			}
			else
			{
				mElapsedTimeShoot += deltaTime;
			}

			// Cooldown engages only when mCooldown is positive; at zero the batch size has no
			// effect and firing runs on continuously.
			if(mCooldown > 0 && mShotCount >= mShotPerBatch)
			{
				mIsCooldown = true;
				mElapsedTimeCooldown = 0;
				mShotCount	= 0;
			}
		}

		// Not reached on the no-aim branch, which returns early; each step eases the heading
		// toward the aim by a factor of 5 × Time.deltaTime.
		if(mRotateHeading)
		{
			Vector3 worldTargetPos = mTarget != null ? mTarget.position : mTargetPos;
			Vector3 shooterToTarget = worldTargetPos - mTransform.position;			
            mTransform.rotation = Quaternion.Lerp(mTransform.rotation, Quaternion.LookRotation(shooterToTarget), Time.deltaTime * 5);
		}
	}
	
	protected virtual void Shoot()
	{
		// broadcast
		if(mOnShoot != null)
		{
			mOnShoot();
		}
		
		for(int i=0;i<mShootPos.Length;i++)
		{
			// The hit handler added below is removed only when this projectile reports a hit
			// through OnProjectileHit.
			ProjectileBase projectile = mBulletPool.Claim();
			projectile.layerTarget = mLayerTarget;
			projectile.damage = mDmg;

			// TransformDirection rotates the offset without applying the transform's scale.
			Vector3 worldShootPos = mTransformShooter.position + mTransformShooter.TransformDirection(mShootPos[i]);
			projectile.OnEventHit += OnProjectileHit;

			if(mTarget != null)
			{
				projectile.Shoot(worldShootPos, mTarget, mSpeed, mCollider, mTransform);
			}
			else
			{
				projectile.Shoot(worldShootPos, mTargetPos, mSpeed, mCollider, mTransform);
			}
		}

		ShowFlash();
	}

	private void OnProjectileHit(ProjectileBase proj, GameObject target, Vector3 hitPos)
	{
		proj.OnEventHit -= OnProjectileHit;
		
		// relay
		if(mOnProjectileHit != null)
		{
			mOnProjectileHit(target, proj, hitPos);
		}
	}

	protected void ShowFlash()
	{
		if(mParticleFlash != null)
		{
			mParticleFlashRenderer.enabled = true;
			mElapsedTimeFlash = 0;
		}
	}
	
	protected virtual void OnDrawGizmos()
	{
		// Falls back to this transform while Awake has not yet filled mTransformShooter, for
		// example in the editor.
		Transform trans = mTransformShooter == null ? transform : mTransformShooter;
		for(int i=0;i<mShootPos.Length;i++)
		{
			Gizmos.color = Color.yellow;
			Vector3 worldShootPos = trans.position + trans.TransformDirection(mShootPos[i]);
			Gizmos.DrawSphere(worldShootPos, 2);
		}
	}
}
