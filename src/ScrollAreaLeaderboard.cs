/*
 * Leaderboard list: EntryAdd appends and fills a row, EntrySet refills an existing row by its
 * index in mContents, and EntryGet returns one.
 */
using UnityEngine;

public class ScrollAreaLeaderboard : ScrollAreaAbstract<PanelLeaderboardInfo>
{
    public PanelLeaderboardInfo EntryAdd(int rank, PlayerInfo playerInfo, bool showRow)
    {
        PanelLeaderboardInfo temp = ContentAdd();
        temp.InfoSet(rank, playerInfo);
        temp.showRow = showRow;
        return temp;
    }

    public void EntrySet(int idx, int rank, PlayerInfo playerInfo)
    {
        mContents[idx].InfoSet(rank, playerInfo);
    }

    public PanelLeaderboardInfo EntryGet(int idx)
    {
        return mContents[idx];
    }
}
