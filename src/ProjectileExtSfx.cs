/*
 * Extension that plays one configured sound when its projectile is shot and another when it hits,
 * leaving the aim point unchanged.
 */
using UnityEngine;

public class ProjectileExtSfx : ProjectileExtension
{
	[SerializeField]
	private SFX mSfxShoot = SFX.NONE;

	[SerializeField]
	private SFX mSfxHit = SFX.NONE;


	public override void OnShoot(Vector3 startPos, ref Vector3 targetPos)
	{
		AudioMgrOB2.Instance.Play( mSfxShoot );
	}

	public override void OnProjectileHit(GameObject hitObj, Vector3 hitPos)
	{
		AudioMgrOB2.Instance.Play( mSfxHit );
	}
}
