/// <summary>
/// Unit categories; NONE is -1, INFANTRY 0 through STRUCTURE 4, then MAX at 5.
/// </summary>
public enum UNIT_CATEGORY
{
	NONE = -1,
	INFANTRY,
	VEHICLE,
	AIR,
	SHIP,
	STRUCTURE,
	MAX,
}
