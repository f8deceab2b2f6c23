/*
 * A leaderboard row. InfoSet fills the rank, the name, a level computed from experience, and the
 * reputation. It also keeps the PlayerInfo so the visit button can pass it back through
 * mOnBtnVisit. Other setters switch the background, its color and the visit button, and show a
 * player picture when one is given.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dUILayout))]
public class PanelLeaderboardInfo : MonoBehaviour, IScrollItem
{
    public event System.Action<PlayerInfo> mOnBtnVisit;
    public string playerName {
        set { mLblName.text = value; }
    }
    public bool showRow {
        set {mBg.gameObject.SetActive(value); } 
    }
    public bool btnVisitShow {
        set { mBtnVisit.gameObject.SetActive(value); }
    }

    public Color bgRowColor {
        set {mBg.color = value; }
    }

    public Texture2D imgPlayer
    {
        set 
        {
            // A null texture leaves the previous picture and its visibility unchanged.
            if (value != null)
            {
                mImgPlayer.renderer.material.SetTexture("_MainTex", value);
                mImgPlayer.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The row keeps no index: reads return 0 and writes are ignored.
    /// </summary>
    public int itmIdx { get { return 0; } set { } }

    [SerializeField] private tk2dTextMesh mLblRank;
    [SerializeField] private tk2dTextMesh mLblName;
    [SerializeField] private tk2dTextMesh mLblLvl;
    [SerializeField] private tk2dTextMesh mLblRep;
    [SerializeField] private tk2dUIItem mBtnVisit;
    [SerializeField] private tk2dSprite mBg;
    [SerializeField] private Renderer mImgPlayer;

    private PlayerInfo mPlayerInfo;

    void Awake()
    {
        mBtnVisit.OnClick += OnBtnVisit;
    }


    public void InfoSet(int rank, PlayerInfo info)
    {
        // Kept for the visit callback, which passes null if pressed before InfoSet has run.
        mPlayerInfo = info;
        mLblRank.text = rank.ToString();
        mLblLvl.text = PlayerInfo.LevelGet(info.expCur).ToString();
        mLblName.text = info.name;
        mLblRep.text = Util.StrNumberFormat(info.rep);
    }

    public float boundH
    {
        get 
        {
            var layout = GetComponent<tk2dUILayout>();
            return (layout.GetMaxBounds() - layout.GetMinBounds()).y;
        }
    }

    private void OnBtnVisit() { 
        if (mOnBtnVisit != null) mOnBtnVisit(mPlayerInfo);
    }
}
