/// <summary>
/// Structure kinds; NONE is -1, HQ is 0, MACHINE_GUN is 1 and MAX is 2.
/// </summary>
public enum STRUCTURES
{
	NONE = -1,
	HQ,
	MACHINE_GUN,
	MAX,
}
