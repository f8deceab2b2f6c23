/*
 * Generic base for a train or build button bound to one inspector-set value of type T. It owns the
 * labels and the locked and unlocked views. Awake wires the add, info and optional remove buttons
 * to virtual handlers, then calls OnAwake so subclasses can initialise after that wiring.
 */
using UnityEngine;

public class BtnTrain<T> : MonoBehaviour
{
    
    [SerializeField]
    protected T mUnitType;

    [SerializeField]
    private tk2dUIItem mBtnUnit;

    [SerializeField]
    private tk2dUIItem mBtnInfo;

    [SerializeField]
    private tk2dUIItem mBtnRemove;

    [SerializeField]
    protected tk2dSprite mSpriteUnit;

    [SerializeField]
    protected tk2dSprite mSpriteUnitLocked;

    [SerializeField]
    protected tk2dTextMesh mLblUnit;

    [SerializeField]
    private tk2dTextMesh mLblCount;

    [SerializeField]
    private tk2dTextMesh mLblCost;

    [SerializeField]
    protected tk2dTextMesh mLblUnlock;

    [SerializeField]
    private GameObject mLocked;

    [SerializeField]
    private GameObject mUnlocked;



    public T unitType
    {
        get
        {
            return mUnitType;
        }
    }

    public int lblCount
    {
        set
        {
            mLblCount.text = "x" + value;
        }
    }

    public int lblCost
    {
        set
        {
            mLblCost.text = Util.StrNumberFormat(value);
        }
    }

    public Color lblCostColor
    {
        set
        {
            mLblCost.color = value;
        }
    }

    public bool isLocked
    {
        set
        {
            // The two objects are toggled in opposite directions, so exactly one of the locked and
            // unlocked views is active.
            mLocked.SetActive(value);
            mUnlocked.SetActive(!value);
        }
    }

    private void Awake()
    {
        mBtnUnit.OnClick += OnBtnAdd;
        mBtnInfo.OnClick += OnBtnInfoClick;
        // The remove button is optional; without this check, a prefab lacking one would throw a
        // NullReferenceException when subscribing.
        if(mBtnRemove != null)
        {
            mBtnRemove.OnClick += OnBtnRemoveClick;
        }
        OnAwake();
    }

    protected virtual void OnBtnAdd()
    {

    }

    protected virtual void OnBtnInfoClick()
    {

    }

    protected virtual void OnBtnRemoveClick()
    {

    }

    protected virtual void OnAwake()
    {

    }
}
