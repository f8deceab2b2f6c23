/// <summary>
/// A player as an opponent: the player's info and victory points.
/// </summary>
public class PlayerGameInfo
{
	private PlayerInfo mInfo;
	private int mVp;

	public PlayerGameInfo(PlayerInfo info, int vp)
	{
		mInfo = info;
		mVp = vp;
	}

	public PlayerInfo info { get { return mInfo; } }
	public int vp { get { return mVp; } }
}
