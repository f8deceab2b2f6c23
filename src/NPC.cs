/// <summary>
/// NPC kinds, with allies at 0 to 5 and enemies at 6 to 10.
/// </summary>
public enum NPC
{
	ALLY_CRYSTAL,
	ALLY_SNIPER,
	ALLY_WILD_CAT,
	ALLY_LONG_BOW,
	ALLY_STRONG_ARM,
	ALLY_WIT,
	ENEMY_SNAKE,
	ENEMY_FIERY,
	ENEMY_RUSH,
	ENEMY_HURRICANE,
	ENEMY_TREMOR,
}
