using System;
using UnityEngine;

/// <summary>
/// Shared upgrade button: a tap asks to upgrade its type; it shows the next upgrade's cost and,
/// while locked, the player level that unlocks it. Subclasses close T for Unity.
/// </summary>
public class BtnUpgrade<T> : MonoBehaviour
{
	[SerializeField]
	protected T mType;

	[SerializeField]
	private tk2dUIItem mBtnUnit;

	[SerializeField]
	protected tk2dSprite mSpriteUnit;

	[SerializeField]
	protected tk2dSprite mSpriteUnitLocked;

	[SerializeField]
	protected tk2dTextMesh mLblUnit;

	[SerializeField]
	private tk2dTextMesh mLblCost;

	[SerializeField]
	private tk2dTextMesh mLblUnlock;

	[SerializeField]
	private GameObject mLocked;

	[SerializeField]
	private GameObject mUnlocked;

	public event Action<T> mOnBtnAddClick;

	public T type
	{
		get
		{
			return mType;
		}
	}

	/// <summary>
	/// A negative cost means no next level: the label reads "Max".
	/// </summary>
	public int lblCost
	{
		set
		{
			mLblCost.text = value < 0 ? "Max" : Util.StrNumberFormat(value);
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
			mLocked.SetActive(value);
			mUnlocked.SetActive(!value);
		}
	}

	/// <summary>
	/// lvl is not shown: the cost label stands for the next level.
	/// </summary>
	public void AttrSet(int playerLvlUnlock, int lvl)
	{
		mLblUnlock.text = "Unlock at \nLevel " + playerLvlUnlock;
	}

	private void Awake()
	{
		mBtnUnit.OnClick += OnBtnAdd;
		OnAwake();
	}

	private void OnBtnAdd()
	{
		if(mOnBtnAddClick != null)
		{
			mOnBtnAddClick(mType);
		}
	}

	protected virtual void OnAwake()
	{

	}
}
