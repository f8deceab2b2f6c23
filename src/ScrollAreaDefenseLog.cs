/*
 * Defense log list: each EntryAdd clones an entry and fills it with the time, the win flag and
 * three point values.
 */
using UnityEngine;

public class ScrollAreaDefenseLog : ScrollAreaAbstract<PanelDefenseEntry>
{
    public PanelDefenseEntry EntryAdd(string time, bool isWin, int vp, int rp, int xp)
    {
        PanelDefenseEntry temp = ContentAdd();

        temp.EntrySet(time, isWin, vp, rp, xp);

        return temp;
    }

    public PanelDefenseEntry EntryGet(int idx)
    {
        return mContents[idx];
    }
}
