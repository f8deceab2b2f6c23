/*
 * Finds the unit and structure deploy buttons under this object, stores each in a slot given by
 * its enum value, and re-raises their press and dismiss callbacks as panel events that carry that
 * enum value. Callers send counts or enable states back through the same slots. A show button and
 * one or more hide buttons slide the button container and the show button in and out with
 * coroutines shaped by mCurve. IsCursorOnPanel tests the mouse against the panel colliders, using
 * the UI camera that Start caches after Awake has wired the buttons.
 */
using UnityEngine;
using System.Collections;

public class HUDUnitsPanel : MonoBehaviour
{
    [SerializeField] private Collider[] mPanelBounds;
    [SerializeField] private tk2dUIItem mBtnShow;
    [SerializeField] private tk2dUIItem[] mBtnHide;
    [SerializeField] private GameObject mContainer;
    [SerializeField] private AnimationCurve mCurve;

    public event System.Action<UNITS> mOnBtnDown;
    public event System.Action<UNITS> mOnBtnDismiss;
    public event System.Action<STRUCTURES> mOnBtnDownStruct;
    public event System.Action<STRUCTURES> mOnBtnDismissStruct;
    public Collider[] panelBounds
    {
        get { return mPanelBounds; }
    }
    /// <summary>
    /// Setting true turns off the collider of every unit button so none of them takes clicks.
    /// Structure buttons are not changed.
    /// </summary>
    public bool unitsPanelIgnoreInput 
    {
        set
        {
            foreach (var itm in mBtns) 
            {
                if (itm == null) continue;
                itm.collider.enabled = !value;
            }
        }
    }

    private Camera mCameraUI;
    /// <summary>
    /// Sized by the MAX enum member and indexed by each button's own unit type. A slot with no
    /// matching child stays null, and the methods below skip null slots.
    /// </summary>
    private HUDUnitBtn[] mBtns = new HUDUnitBtn[(int)UNITS.MAX];
    private HUDBtnDeploy<STRUCTURES>[] mBtnStructs = new HUDBtnDeploy<STRUCTURES>[(int)STRUCTURES.MAX];
    /// <summary>
    /// Undocked positions are read from the scene in Awake, while docked positions come from the
    /// inspector.
    /// </summary>
    private float mContainerUndockedPosY, mBtnShowUndockedPosY;
    [SerializeField]
    private float mContainerDockedPosY;
    [SerializeField]
    private float mBtnShowDockedPosY;
    
    void Awake()
    {
        // Passing true includes inactive children, so buttons hidden at load are still registered.
        // If two children share a type, the later one takes the slot but both stay subscribed.
        var units = GetComponentsInChildren<HUDUnitBtn>(true);
        foreach (var itm in units) 
        {
            int i = (int)itm.unitType;
            mBtns[i] = itm;
            itm.mOnDown += OnPanelBtnDown;
            var removeBtn = itm as HUDUnitBtnRemove;
            if (removeBtn != null) removeBtn.mOnBtnDismiss += OnPanelBtnDismiss;
        }

        var structs = GetComponentsInChildren<HUDBtnDeploy<STRUCTURES>>(true);
        foreach (var itm in structs) 
        {
            int i = (int)itm.type;
            mBtnStructs[i] = itm;
            itm.mOnDown += OnPanelBtnDownStruct;
            var removeBtn = itm as HUDBtnDeployRemove<STRUCTURES>;
            if (removeBtn != null) removeBtn.mOnBtnDismiss += OnPanelBtnDismissStruct;
        }

        foreach (var itm in mBtnHide)
            itm.OnClick += OnHide;
        mBtnShow.OnClick += OnShow;

        // Read before any Dock runs, so the scene layout defines the on-screen position that the
        // panel returns to.
        mContainerUndockedPosY = mContainer.transform.localPosition.y;
        mBtnShowUndockedPosY = mBtnShow.transform.localPosition.y;
    }

    void Start()
    {
        mCameraUI = tk2dCamera.Instance.camera;
    }

    public void BtnEnable(UNITS unit, bool enable)
    {
        var btn = mBtns[(int)unit];
        if (btn == null) return;
        btn.Enabled(enable);
    }

    /// <summary>
    /// A count of zero or less disables the button, and any positive count enables it.
    /// </summary>
    public void UnitCountSet(UNITS unit, int count)
    { 
        var btn = mBtns[(int)unit];
        if (btn == null) return;
        btn.lblCount = count;
        btn.Enabled(count > 0);
    }

    public void StructureCountSet(STRUCTURES structures, int count)
    { 
        var btn = mBtnStructs[(int)structures];
        if (btn == null) return;
        btn.lblCount = count;
        btn.Enabled(count > 0);
    }

    private void OnPanelBtnDown(HUDUnitBtn curBtn)
    {
        if (mOnBtnDown != null) mOnBtnDown(curBtn.unitType);
    }

    private void OnPanelBtnDismiss(HUDUnitBtn curBtn)
    {
        if (mOnBtnDismiss != null) mOnBtnDismiss(curBtn.unitType);
    }

    private void OnPanelBtnDownStruct(HUDBtnDeploy<STRUCTURES> btn)
    {
        if (mOnBtnDownStruct != null) mOnBtnDownStruct(btn.type);
    }

    private void OnPanelBtnDismissStruct(HUDBtnDeploy<STRUCTURES> btn)
    {
        if (mOnBtnDismissStruct != null) mOnBtnDismissStruct(btn.type);
    }

    /// <summary>
    /// Returns false until Start has cached the camera. Inactive bound objects are skipped, so a
    /// hidden sub-panel does not count as covering the cursor.
    /// </summary>
    public bool IsCursorOnPanel()
    {
        if (mCameraUI == null) return false;
        Vector3 worldPt = mCameraUI.ScreenToWorldPoint(Input.mousePosition);
        for (int i = 0; i < mPanelBounds.Length; ++i)
        {
            var curBounds = mPanelBounds[i];
            if (!curBounds.gameObject.activeInHierarchy) continue;
            if (IsWithinBound(worldPt, curBounds)) return true;
        }
        return false;
    }

    private bool IsWithinBound(Vector3 worldPt, Collider curCol)
    {
        var bounds = curCol.bounds;
        // The point's z is set to the bounds center, so only x and y decide containment. The z
        // from the camera conversion would otherwise usually fall outside the box.
        worldPt.z = bounds.center.z;
        if (bounds.Contains(worldPt)) return true;
        return false;
    }

    private void OnShow() { StartCoroutine(Dock(false)); }
    private void OnHide() { StartCoroutine(Dock(true)); }
    
    /// <summary>
    /// Hiding slides the container to its docked y, deactivates it, then slides the show button
    /// back. Showing reverses this order. The show button's collider is turned off before it moves
    /// away, so it cannot be pressed while it animates out.
    /// </summary>
    IEnumerator Dock(bool docking)
    { 
        float vel = 5;
        if (docking)
        {
            yield return StartCoroutine(PanelMove(mContainer.transform, mContainerUndockedPosY, mContainerDockedPosY, vel, false));
            mContainer.gameObject.SetActive(false);
            mBtnShow.gameObject.SetActive(true);
            mBtnShow.collider.enabled = true;
            yield return StartCoroutine(PanelMove(mBtnShow.transform, mBtnShowDockedPosY, mBtnShowUndockedPosY, vel, false));
        }
        else
        {
            mBtnShow.collider.enabled = false;
            yield return StartCoroutine(PanelMove(mBtnShow.transform, mBtnShowUndockedPosY, mBtnShowDockedPosY, vel, false));
            mBtnShow.gameObject.SetActive(false);
            mContainer.gameObject.SetActive(true);
            yield return StartCoroutine(PanelMove(mContainer.transform, mContainerDockedPosY, mContainerUndockedPosY, vel, false));
        }
    }

    /// <summary>
    /// Animates y from startY toward endPosY along mCurve and ends on endPosY. The inv argument is
    /// not used.
    /// </summary>
    IEnumerator PanelMove(Transform itm, float startY, float endPosY, float vel, bool inv)
    {
        // curveRatio rises from 0 toward 1 at vel per second, so with vel 5 a move takes about 0.2
        // s. mCurve turns that ratio into the fraction of the offset applied. The last step can
        // stop short of 1, so the final assignment snaps the item to the end.
        float curveRatio = 0;
        var startPos = itm.localPosition;
        startPos.y = startY;
        float offset = endPosY - startPos.y;
        while (curveRatio < 1)
        {
            float curRatio = mCurve.Evaluate(curveRatio);
            itm.localPosition = startPos + new Vector3(0, (curRatio * offset), 0);
            curveRatio += vel * Time.smoothDeltaTime;
            yield return new WaitForEndOfFrame();
        }
        itm.localPosition = startPos + new Vector3(0, offset, 0);
    }
}
