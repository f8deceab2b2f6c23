/// <summary>
/// The side an RTS object fights on; NEUTRAL targets its own layer.
/// </summary>
public enum FACTION
{
	OFFENSE,
	DEFENSE,
	NEUTRAL,
}
