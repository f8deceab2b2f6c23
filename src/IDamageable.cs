/// <summary>
/// Anything a projectile can hurt.
/// </summary>
public interface IDamageable
{
	void ApplyDamage(float dmg);
}
