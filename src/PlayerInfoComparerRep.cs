using System.Collections.Generic;

/// <summary>
/// Orders players by reputation, highest first.
/// </summary>
public class PlayerInfoComparerRep : IComparer<PlayerInfo>
{
	public int Compare(PlayerInfo x, PlayerInfo y)
	{
		return y.rep.CompareTo(x.rep);
	}
}
