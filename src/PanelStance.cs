/*
 * A stance picker that follows a unit. TargetSet shows the picker and points the follow component
 * at the unit, or hides it when the unit is null. A change in the toggle group is reported through
 * mOnStanceSelected as the selected index cast to a stance. The three toggle positions can be read
 * out in world space.
 */
using UnityEngine;

public class PanelStance : MonoBehaviour
{
    public int stanceIdx
    {
        set { mToggleGroupStance.SelectedIndex = value; }
    }

    public Vector3 posAgg
    {
        get { return mToggleAgg.position; }
    }

    public Vector3 posNormal
    {
        get { return mToggleNormal.position; }
    }

    public Vector3 posHold
    {
        get { return mToggleHold.position; }
    }

    [SerializeField] private Transform mToggleAgg;
    [SerializeField] private Transform mToggleNormal;
    [SerializeField] private Transform mToggleHold;
    public System.Action<UnitBehaviourDefend.STANCE> mOnStanceSelected;

    private tk2dUIToggleButtonGroup mToggleGroupStance;
    private Tk2dUIFollowTransformSet mStanceFollowTrans;

    void Awake() 
    {
        mToggleGroupStance = GetComponentInChildren<tk2dUIToggleButtonGroup>();
        mStanceFollowTrans = GetComponent<Tk2dUIFollowTransformSet>();
        mToggleGroupStance.OnChange += OnStanceChange;
        // Starts hidden until TargetSet is given a unit.
        gameObject.SetActive(false);
    }

    public void TargetSet(Transform unit)
    {
        bool act = unit == null ? false : true;
        gameObject.SetActive(act);
        mStanceFollowTrans.transformToFollow = unit;
    }

    private void OnStanceChange(tk2dUIToggleButtonGroup toggleGroup)
    {
        // The index is cast directly, so toggle order must match the STANCE enum order.
        if (mOnStanceSelected != null)
            mOnStanceSelected((UnitBehaviourDefend.STANCE)toggleGroup.SelectedIndex);
    }
}
