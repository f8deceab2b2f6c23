/*
 * Tracer drawn through three points that fades over its lifetime, opaque near the start point and
 * transparent toward the hit point.
 */
using UnityEngine;
using Vectrosity;

public class ProjectileBulletTracerLong : ProjectileBulletTracer
{
	#region ABSTRACT
	protected override void OnAwake()
	{
		mShooterTracer = new VectorLine("ProjectileBulletTracer", new Vector3[3], mLineMat, mLineWidth, LineType.Continuous );
	}
	#endregion

	protected override void Update()
	{
		base.Update();


		// Slight fade out
		Color curMtrlColor = mShooterTracer.color;
		// Alpha is 1-k²: at half the duration k=0.6 and alpha is 0.64, and it reaches zero at
		// duration/1.2, before the base Update hides the line.
		float k = Mathf.Clamp01( mElapsedTime*1.2f / mTracerDuration);

		curMtrlColor.a = 1-k*k;
		Color transparent = curMtrlColor;
		transparent.a = 0f;

		mShooterTracer.SetColorsSmooth( new Color[]{curMtrlColor, transparent} );
	}

	protected override void OnLinePlot( Vector3 startPos, Vector3 hitPos )
	{
		mShooterTracer.points3[0] = startPos;					// Start tracer tail right next at custom starting point
		mShooterTracer.points3[1] = startPos + (hitPos-startPos)*0.5f;	// Middle point and
		mShooterTracer.points3[2] = hitPos;
	}
}
