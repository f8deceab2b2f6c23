using UnityEngine;
using Vectrosity;

/// <summary>
/// Draws a short line from the start point to the hit point. On a hit the bullet stays claimed
/// until the line expires in Update.
/// </summary>
public class ProjectileBulletTracer : ProjectileBullet
{
	#region RUNTIME_MULTI
	/// <summary>
	/// When true, the pixel width is recomputed on every hit. Otherwise it is computed on the first
	/// hit only.
	/// </summary>
	public static bool UPDATE_LINE_W = false;
	#endregion

	[SerializeField]
	protected Material mLineMat;

	protected VectorLine mShooterTracer;
	protected float mElapsedTime;
	private bool mUpdWidth = true;

	[SerializeField]
	protected float mTracerDuration = 0.02f;
	[SerializeField]
	protected float mLineWidth = 5f;


	#region ABSTRACT
	protected override void OnAwake()
	{
		// Two points: start and hit.
		mShooterTracer = new VectorLine("ProjectileBulletTracer", new Vector3[2], mLineMat, mLineWidth, LineType.Continuous );
	}
	#endregion


	protected virtual void Update()
	{
		// Released only once the line has been visible longer than mTracerDuration. mElapsedTime
		// resets on each hit.
		if(mShooterTracer.active && mElapsedTime > mTracerDuration)
		{
			mShooterTracer.active = false;
			mObjectPooler.Release(this);
		}else{
			mElapsedTime += Time.deltaTime;
		}
	}

	protected override void OnBulletHit( Vector3 startPos, Vector3 hitPos )
	{
		mElapsedTime = 0;
		mShooterTracer.active = true;
		OnLinePlot(startPos, hitPos);
		if(UPDATE_LINE_W || mUpdWidth)
		{  // min width for a single pixel achievable with shader

			// Converts the world-unit width to pixels at startPos as seen by the main camera.
			float lineWidth = Util.WorldUnitsToPixel(mLineWidth, Camera.main, startPos);
			mShooterTracer.lineWidth = lineWidth;
			mUpdWidth = false;
		}
		VectorLine.SetCamera3D(Camera.main);
		mShooterTracer.Draw3D();
	}

	/// <summary>
	/// Controls projectile. Is called after shoot target pos modifier extensions are called. Can further change targetPos.
	/// ---Mostly done this way UITowerSelector TargetGun to display exact simmulation of fire by launched projectile.---
	/// </summary>
	protected override void OnShoot (Vector3 startPos, Vector3 targetPos, float speed, Transform shooter )
	{
		// Unlike the base bullet, there is no release here on a hit; Update returns it to the pool
		// when the tracer expires.
		RayCastShoot(startPos, targetPos);
	}


	protected virtual void OnLinePlot( Vector3 startPos, Vector3 hitPos )
	{
		mShooterTracer.points3[0] = startPos;
		mShooterTracer.points3[1] = hitPos;
	}
}
