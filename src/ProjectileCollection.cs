/*
 * Looks up projectile pools by PROJECTILES value cast to an index, so the serialized array needs
 * one slot per enum value, in enum order.
 */
using UnityEngine;

public class ProjectileCollection : MonoBehaviour
{
	[SerializeField]
	[EnumArrayMap(typeof(PROJECTILES))]
	private PoolProjectileBase[] mPoolProjectiles;
	

	public PoolProjectileBase ProjectileGet( PROJECTILES id )
	{
		return mPoolProjectiles[(int)id];
	}
}
