/*
 * A per-unit action panel that follows a unit. Info and remove clicks and rotate-button releases
 * go straight to the buttons' events. Holding a rotate button raises mOnBtnRotateL or
 * mOnBtnRotateR every frame until it is released. TargetSet shows or hides the panel and raises it
 * along y by a height that the follow component gives for the unit.
 */
using UnityEngine;

public class PanelUnitInfo : MonoBehaviour 
{
    public event System.Action OnBtnInfoClicked
    { 
        add { mBtnInfo.OnClick += value; }
        remove { mBtnInfo.OnClick -= value; }
    }

    public event System.Action OnBtnRemoveClicked
    { 
        add { mBtnRemove.OnClick += value; }
        remove { mBtnRemove.OnClick -= value; }
    }

    public event System.Action OnBtnRotUpL
    { 
        add { mBtnRotL.OnUp += value; }
        remove { mBtnRotL.OnUp -= value; }
    }
    
    public event System.Action OnBtnRotUpR
    { 
        add { mBtnRotR.OnUp += value; }
        remove { mBtnRotR.OnUp -= value; }
    }

    public event System.Action mOnBtnRotateL;
    public event System.Action mOnBtnRotateR;

    public Transform btnInfoTransform {
        get { return mTransInfo; }
    }

    public Transform btnRotLTransform {
        get { return mTransBtnRotL; }
    }

    public Transform btnRotRTransform {
        get { return mTransBtnRotR; }
    }

    public tk2dUIItem btnRemove
    {
        get { return mBtnRemove; }
    }

    [SerializeField] private tk2dUIItem mBtnInfo;
    [SerializeField] private tk2dUIItem mBtnRemove;
    [Space(10)]
    [SerializeField] private tk2dUIItem mBtnRotL;
    [SerializeField] private tk2dUIItem mBtnRotR;

    private Tk2dUIFollowTransformSet mStanceFollowTrans;

    /// <summary>
    /// Pressing either rotate button records which one was pressed and sets this flag. Releasing
    /// either one clears it.
    /// </summary>
    private bool mIsBtnRotDown;
    private tk2dUIItem mBtnRotCur;

    private Transform mTransInfo;
    private Transform mTransBtnRotL;
    private Transform mTransBtnRotR;

    void Awake() 
    {
        mStanceFollowTrans = GetComponent<Tk2dUIFollowTransformSet>();
        mBtnRotL.OnDownUIItem += OnBtnRotDown;
        mBtnRotR.OnDownUIItem += OnBtnRotDown;
        mBtnRotL.OnUp += OnBtnRotUp;
        mBtnRotR.OnUp += OnBtnRotUp;
        // Deactivating here does not stop Awake, so the transform caches below are still filled.
        gameObject.SetActive(false);

        mTransInfo = mBtnInfo.transform;
        mTransBtnRotL = mBtnRotL.transform;
        mTransBtnRotR = mBtnRotR.transform;
    }

    void OnBtnRotUp() { mIsBtnRotDown = false; }
    void OnBtnRotDown(tk2dUIItem btn) 
    { 
        mBtnRotCur = btn;
        mIsBtnRotDown = true;
    }

    /// <summary>
    /// Update runs only while the panel is active, so hiding it through TargetSet also stops the
    /// repeated rotate calls.
    /// </summary>
    void Update()
    {
        if (mIsBtnRotDown)
        {
            // Any button other than the left one counts as right.
            if (mBtnRotCur == mBtnRotL)
            {
                if (mOnBtnRotateL != null) mOnBtnRotateL();
            }
            else
            {
                if (mOnBtnRotateR != null) mOnBtnRotateR();
            }
        }
    }

    public void TargetSet(Transform unit)
    {
        bool act = unit == null ? false : true;
        gameObject.SetActive(act);

        float boundY = mStanceFollowTrans.BoundYGet(unit);
        // The offset is the height returned for the unit, applied on y only.
        mStanceFollowTrans.mOffset = new Vector3(0, boundY, 0);
        mStanceFollowTrans.transformToFollow = unit;
    }
}
