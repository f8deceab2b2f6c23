/*
 * Provides one shared tooltip window, created on first access from a Resources prefab and kept
 * across scene loads. Show fills the label, resizes the background to fit the text, moves the
 * panel to the given position and starts the window transition. Dismiss hides the window.
 */
using UnityEngine;

public class ToolTipGlobal : MonoBehaviour
{
    public enum TOOLTIP
    {
        VP,
        XP,
        RP,
        PLAYER_LVL
    }

    /// <summary>
    /// mContents is indexed by (int)TOOLTIP, so its entries must follow the enum order VP, XP, RP,
    /// PLAYER_LVL.
    /// </summary>
    [SerializeField]
    [EnumArrayMapAttribute(typeof(TOOLTIP))]
    private string[]
        mContents;

    //----------------------------------------------------------------
    private PanelPlacementScreen 
        mPanelPlacement;
    private tk2dSlicedSprite 
        mBg;
    private WndTransition
        mWndTransition;
    private tk2dTextMesh
        mLblContent;
    private WndTooltip
        mWndToolTip;

    private static ToolTipGlobal
        mInstance;
    public static ToolTipGlobal Instance
    {
        get
        {
            if(mInstance == null)
            {
                // Lazily creates the single instance. DontDestroyOnLoad keeps it alive across
                // scene changes, and the prefab must carry a ToolTipGlobal component.
                GameObject temp =(GameObject)Object.Instantiate(Resources.Load("Game/Prefabs/Misc/ToolTipGlobal"));
                temp.name = "ToolTips";
                DontDestroyOnLoad(temp);
                mInstance = temp.GetComponent<ToolTipGlobal>();
            }

            return mInstance;
        }
    }

    public float heightWorldUnits
    {
        get
        {
            // World height is the texel height times the sliced sprite's height in pixels, and the
            // setter inverts this: with texels of 0.01, a height of 1.2 becomes dimensions.y 120.
            return mBg.CurrentSprite.texelSize.y * mBg.dimensions.y; 
        }
        set
        {
            Vector2 vec = mBg.dimensions;
            vec.y = value / mBg.CurrentSprite.texelSize.y;
            mBg.dimensions = vec;
        }
    }

    //----------------------------------------------------------------
    void Awake()
    {
        mBg = GetComponentInChildren<tk2dSlicedSprite>();
        mPanelPlacement = GetComponentInChildren<PanelPlacementScreen>();
        mWndTransition = GetComponentInChildren<WndTransition>();
        mLblContent = GetComponentInChildren<tk2dTextMesh>();
        mWndToolTip = GetComponentInChildren<WndTooltip>();

        SetupForwardPos();
    }

    public void Dismiss()
    {
        // An empty label leaves nothing to animate out, so the object is simply deactivated;
        // otherwise the window runs its own dismissal.
        if(string.IsNullOrEmpty(mLblContent.text))
        {
            gameObject.SetActive(false);
            return;
        }
        mWndToolTip.Dismiss();
    }

    public void Show(TOOLTIP content, Vector3 pos)
    {
        Show(mContents[(int)content], pos);
    }

    public void Show(string content, Vector3 pos)
    {
        SetupForwardPos();
        gameObject.SetActive(true);

        ContentSet(content);
        mPanelPlacement.position = pos;

        if(gameObject.activeSelf)
            mWndTransition.StartTransition(true);
        else
            gameObject.SetActive(true);
    }

    void ContentSet(string content)
    {
        mLblContent.text = content;

        // Background height is the text's estimated height plus the label's downward offset on
        // both sides: text 0.8 tall with the label at y -0.1 gives 1.0.
        float height = mLblContent.GetEstimatedMeshBoundsForString(content).size.y;

        float offset = -mLblContent.transform.localPosition.y;

        heightWorldUnits = height + offset * 2;
    }

    /*
    *Make sure tooltip coordinates are ahead
    */
    void SetupForwardPos()
    {
        Vector3 pos = transform.position;

        // Recomputed on each Show so the tooltip sits 0.05 units past the current tk2d camera z.
        pos.z = tk2dCamera.Instance.transform.position.z + 0.05f;

        transform.position = pos;
    }
}
