/// <summary>
/// Sound effects; NONE is -1, so MACHINE_GUN starts at zero.
/// </summary>
public enum SFX
{
	NONE = -1,
	MACHINE_GUN,
	M16,
	SHOOT_TANK,
	SHOOT_SNIPER,
	SHOOT_ROCKET,
	SHOOT_MORTAR,
	SHOOT_BOMB_WHISTLE,
	EXPLOSION_MINI,
	EXPLOSION_MORTAR,
	EXPLOSION_DESTROYED,
}
