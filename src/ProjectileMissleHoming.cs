/*
 * Homing missile that launches straight at the target's position and then steers toward it every
 * frame at a fixed speed. It returns to the pool once the target is missing or inactive.
 */
using UnityEngine;



public class ProjectileMissleHoming : ProjectileMissle
{
	[SerializeField]
	private Transform mTargetSeek; 
	[SerializeField]
	[Range(0f,10f)]
	private float mSteer = 1.0f;
	[SerializeField]
	private float mSpeed = 75.0f;

	#region ABSTRACT
	protected override void OnShoot(Vector3 startPos, UnityEngine.Transform target, float speed, ref Vector3 targetPos, Transform shooter)
	{
		if(target == null)
		{
			Debug.LogError("NO TARGET TO SEEK!");
			// Without a target the missile is not launched.
			return;
		}
		mSpeed = speed;
		
		Vector3 barallelShot = (target.position - startPos);
		barallelShot.Normalize();
		mRigid.velocity = barallelShot*mSpeed;
		mTargetSeek = target;
		
		mTransform.position = startPos;
		mTransform.rotation = Quaternion.LookRotation(mRigid.velocity);
		SmokeInit();
	}
	
	
	/// <summary>
	/// Empty, so the fixed-point Shoot only positions the projectile and runs its extensions.
	/// </summary>
	protected override void OnShoot(Vector3 startPos, Vector3 targetPos, float speed, Transform shooter)
	{
	}
	#endregion
	

	protected override void Update()
	{
		base.Update();

		// remove missles missing target onscreen as well
		if( mTargetSeek == null || !mTargetSeek.gameObject.activeSelf)
		{
			mObjectPooler.Release(this);
			SmokeStop();
			return;
		}
		
		Vector3 VelDesired = mTargetSeek.position - mTransform.position;
		VelDesired.Normalize();
		VelDesired *= mSpeed;

		Vector3 seek = VelDesired - mRigid.velocity;
		seek.Normalize();
		// Steering step: with mSteer 1, speed 75 and a 0.02 s frame, the velocity changes by 1.5
		// units toward the desired one.
		seek *= mSteer*mSpeed* Time.deltaTime;
		
		Vector3 newVel = mRigid.velocity;
		newVel += seek;
		Util.VectorLimit(ref newVel, mSpeed);
		
		mRigid.velocity = newVel; 
		mTransform.rotation = Quaternion.LookRotation(newVel);
		
		Debug.DrawRay(mTransform.position, newVel, Color.green);
		Debug.DrawRay(mTransform.position, seek, Color.red);

	}

	protected override void OnProjectileHit (GameObject hitObj, Vector3 hitPos)
	{
		// Clearing the target keeps a reused missile from chasing the old one.
		mTargetSeek = null; // reset - same workaround as in ObjectPooler
	}
}
