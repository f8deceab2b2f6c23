/// <summary>
/// Pool of unit avatars with a count, for the battle summaries.
/// </summary>
public class PoolUnitAvatarCount : ObjectPooler<UnitAvatarCount>
{
	public UnitAvatarCount UnitAvatarGet(UNITS unit, int count)
	{
		UnitAvatarCount avatar = Claim();
		avatar.CountSet(unit, count);
		return avatar;
	}
}
