/*
 * Scatters the aim point randomly within a horizontal disc of radius mRadius around it, leaving
 * its height unchanged.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class ProjectileExtSpread : ProjectileExtension
{
	[SerializeField]
	private float mRadius = 100;
	

	public override void OnShoot(Vector3 startPos, ref Vector3 targetPos)
	{
		Vector2 circular = Random.insideUnitCircle*mRadius;
		targetPos = targetPos + new Vector3(circular.x, 0, circular.y);
	}

	public override void OnProjectileHit(GameObject hitObj, Vector3 hitPos)
	{
	}
}
