/*
 * Ground shadow for a projectile. It is placed at the launch point, then each frame follows the
 * projectile horizontally while keeping its own height. It shrinks as the projectile rises above
 * it and is hidden near the height threshold.
 */
using UnityEngine;

public class ProjectileExtShadow : ProjectileExtension
{
	[SerializeField]
	private SurfaceClamp mShadow;
	private Renderer mShadowRenderer;

	[SerializeField]
	[Tooltip("Y world units for shadow to start appearing")]
	private float mYThreshold = 400;

	private Vector3 mShadowScale = Vector3.one;

	void Start()
	{
		Transform trans = mShadow.transform;
		Util.GameObjectContainerAdd("ShadowsProjectile", trans, null);
		trans.rotation = Quaternion.identity;
		// The authored scale is kept as the full size at zero height difference.
		mShadowScale = trans.localScale;
		mShadowRenderer = trans.GetComponent<Renderer>();
	}

	void OnDisable()
	{
		// shadow is global over network pool, it must never stay active
		if(mShadow != null){mShadow.gameObject.SetActive(false);}
	}

	#region ABSTRACT
	public override void OnShoot(Vector3 startPos, ref Vector3 targetPos)
	{
		mShadow.transform.position = startPos;
		mShadow.PosClamp(true);
		mShadow.gameObject.SetActive(true);
	}

	public override void OnProjectileHit(GameObject hitObj, Vector3 hitPos)
	{
	}
	#endregion

	void LateUpdate ()
	{
		// get projectile position; reset Y
		Vector3 shadowPos = mProjBase.transform.position;
		shadowPos.y = mShadow.transform.position.y;
		mShadow.transform.position = shadowPos;


		float heightDiff = Mathf.Abs( shadowPos.y - mProjBase.transform.position.y);
		float kScale = 0;
		if(heightDiff <= mYThreshold)
		{
			// Linear shrink: a threshold of 400 and a height difference of 100 give 0.75; above
			// the threshold the scale stays 0.
			kScale = 1f-heightDiff/mYThreshold;
		}


		mShadow.transform.localScale = new Vector3(mShadowScale.x*kScale, 1, mShadowScale.z*kScale);

		// Hidden once below 5% size, which is more than 380 units of height with the default
		// threshold.
		mShadowRenderer.enabled = (kScale>0.05f);

	}
}
