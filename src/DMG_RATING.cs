/// <summary>
/// Damage ratings in rising order, from NO at 0 to MAX at 4.
/// </summary>
public enum DMG_RATING
{
	NO,
	WEAK,
	NORMAL,
	GOOD,
	MAX,
}
