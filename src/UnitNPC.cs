/// <summary>
/// Base for units the game flies by itself, such as called-in air strikes, rather than the player.
/// </summary>
public abstract class UnitNPC : UnitBase
{
}
