/// <summary>
/// Entity message kinds, numbered zero to five in declaration order.
/// </summary>
public enum ENT_MSG
{
	ON_TRIGGER_ENTER,
	ON_TRIGGER_EXIT,
	ON_PROJECTILE_HIT,
	ON_DAMAGE_APPLY,
	GET_SPD,
	GET_PRIMARY_RENDERER,
}
