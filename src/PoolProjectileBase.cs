/// <summary>
/// Pool of one kind of projectile, handed to a unit's Shooter.
/// </summary>
public class PoolProjectileBase : ObjectPooler<ProjectileBase>
{
}
