/// <summary>
/// Background music tracks; NONE is -1, so BATTLE starts at zero.
/// </summary>
public enum BGM
{
	NONE = -1,
	BATTLE,
	HERO,
}
