/// <summary>
/// Projectile kinds, numbered from ARTILLERY at 0 to ROCKET_ARC at 9.
/// </summary>
public enum PROJECTILES
{
	ARTILLERY,
	MISSLE,
	MISSLE_HOMING,
	MISSLE_HOMING_SMALL,
	BULLET_TRACER,
	BULLET_TRACER_LONG,
	BULLET,
	MISSLE_LARGE,
	BOMB,
	ROCKET_ARC,
}
