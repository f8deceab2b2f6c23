/*
 * An island info popup. Scout and Attack subscriptions go straight to the two buttons' click
 * events, and the setters format reward amounts into labels. The popup plays its opening
 * transition from a child WndTransition and is placed through a child PanelPlacementScreen.
 */
using UnityEngine;

public class PanelIslandInfo : MonoBehaviour
{
    /// <summary>
    /// There is no backing field. Handlers are stored on the button, so the serialized button must
    /// be assigned before anything subscribes.
    /// </summary>
    public event System.Action OnBtnScout
    {
        add { mBtnScout.OnClick += value; }
        remove { mBtnScout.OnClick -= value; }
    }

    public event System.Action OnBtnAttack
    {
        add { mBtnAttack.OnClick += value; }
        remove { mBtnAttack.OnClick -= value; }
    }

    [SerializeField] tk2dUIItem mBtnScout;
    [SerializeField] tk2dUIItem mBtnAttack;
    [SerializeField] tk2dTextMesh mLblRewardVp;
    [SerializeField] tk2dTextMesh mLblRewardRep;
    [SerializeField] tk2dTextMesh mLblRewardXp;

    public int lblRewardVp 
    {
        set { mLblRewardVp.text = Util.StrNumberFormat(value); }
    }
    public int lblRewardRep 
    {
        set { mLblRewardRep.text = Util.StrNumberFormat(value); }
    }
    public int lblRewardXp 
    {
        set { mLblRewardXp.text = Util.StrNumberFormat(value); }
    }
    public Transform transform { get { return mTransform;} }

    private WndTransition mTransition;
    private Transform mTransform;
    private PanelPlacementScreen mPanelPlacement;

    void Awake()
    {
        mTransform = GetComponent<Transform>();
        mTransition = GetComponentInChildren<WndTransition>();
        mPanelPlacement = GetComponentInChildren<PanelPlacementScreen>();
    }

    public void TransitionIn()
    {
        mTransition.StartTransition(true);
    }

    public void PosSet(Vector3 pos)
    {
        // Keeps the panel's own z, so the caller supplies only x and y.
        pos.z = mTransform.position.z;
        mPanelPlacement.position = pos;
    }
}
