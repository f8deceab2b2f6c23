/*
 * One row in a scrolling defense log. EntrySet fills the outcome text and color, the time and
 * three amounts. Clicking the row raises mOnClicked with the index set through itmIdx. boundH
 * reports the row's layout height.
 */
using UnityEngine;

public class PanelDefenseEntry : MonoBehaviour, IScrollItem
{
    [SerializeField] private tk2dTextMesh mLblResult;
    [SerializeField] private tk2dTextMesh mLblTime;
    [SerializeField] private tk2dTextMesh mLblVp;
    [SerializeField] private tk2dTextMesh mLblRp;
    [SerializeField] private tk2dTextMesh mLblXp;
    [SerializeField] private tk2dTextMesh mLblReward;
    [SerializeField] private tk2dSlicedSprite mBg;

    public event System.Action<int> mOnClicked;
    public int itmIdx 
    {
        get { return mIdx; }
        set { mIdx = value; }
    }

    public string timeElapsed 
    {
        set { mLblTime.text = value; }
    }

    private int mIdx;

    void Awake() 
    {
        // Needs a tk2dUIItem on the same object. The click handler reports the stored index, not
        // the row itself.
        GetComponent<tk2dUIItem>().OnClick += OnClicked;
    }

    public void EntrySet(string lblTime, bool isWin, int vp, int rp, int xp)
    {
        // Only magnitudes are shown, since the reward label states gain or loss. For example, a vp
        // of -120 shows as 120 under "You lost:".
        string vpStr = Util.StrNumberFormat(Mathf.Abs(vp));
        string rpStr = Util.StrNumberFormat(Mathf.Abs(rp));
        string xpStr = Util.StrNumberFormat(Mathf.Abs(xp));

        mLblResult.text = isWin ? "Home base Defended" : "Home base Raided";
        mLblResult.color = isWin ? Color.green : Color.red;
        mLblTime.text = lblTime;
        mLblVp.text = vpStr;
        mLblRp.text = rpStr;
        mLblXp.text = xpStr;

        if (isWin) mLblReward.text = "You gained:";
        else mLblReward.text = "You lost:";
    }

    public float boundH 
    {
        get 
        {
            var layout = GetComponent<tk2dUILayout>();
            return (layout.GetMaxBounds() - layout.GetMinBounds()).y;
        }
    }

    private void OnClicked() 
    {
        if (mOnClicked != null) mOnClicked(mIdx);
    }
}
