// Stand-in for 2D Toolkit tk2dUIBaseItemControl, tk2dUIToggleButton and tk2dUIToggleButtonGroup: a
// control driven by a tk2dUIItem, a button that a click turns on and off, and a group of toggle
// buttons of which one is on.
using UnityEngine;

public class tk2dUIBaseItemControl : MonoBehaviour
{
	public tk2dUIItem uiItem;
}

/// <summary>Clicking its tk2dUIItem flips IsOn; in a group, clicking selects it in the group.</summary>
[RequireComponent(typeof(tk2dUIItem))]
public class tk2dUIToggleButton : tk2dUIBaseItemControl
{
	[SerializeField] bool mIsOn;
	/// <summary>The group that holds it, set by the group.</summary>
	[System.NonSerialized] internal tk2dUIToggleButtonGroup mGroup;
	[System.NonSerialized] tk2dUIItem mListened;

	/// <summary>Raised when IsOn changes.</summary>
	public event System.Action<tk2dUIToggleButton> OnToggle;

	public bool IsOn
	{
		get { return mIsOn; }
		set
		{
			if (mIsOn == value) return;
			mIsOn = value;
			if (OnToggle != null) OnToggle(this);
		}
	}

	void OnEnable()
	{
		if (uiItem == null) uiItem = GetComponent<tk2dUIItem>();
		if (uiItem == null) return;
		mListened = uiItem;
		mListened.OnClick += OnClicked;
	}

	void OnDisable()
	{
		if ((object)mListened != null) mListened.OnClick -= OnClicked;
		mListened = null;
	}

	void OnClicked()
	{
		if (mGroup != null) mGroup.SelectedToggleButton = this;
		else IsOn = !IsOn;
	}
}

/// <summary>Its buttons are toggleBtns, or its tk2dUIToggleButton children when that is empty; the
/// selected one is on and the others off.</summary>
public class tk2dUIToggleButtonGroup : MonoBehaviour
{
	public tk2dUIToggleButton[] toggleBtns;
	[SerializeField] int mSelectedIndex;
	[System.NonSerialized] bool mSetUp;

	/// <summary>Raised when the selection changes.</summary>
	public event System.Action<tk2dUIToggleButtonGroup> OnChange;

	/// <summary>The index in toggleBtns of the button on; -1 for none.</summary>
	public int SelectedIndex
	{
		get { SetUp(); return mSelectedIndex; }
		set
		{
			SetUp();
			if (value < 0 || value >= toggleBtns.Length) value = -1;
			bool changed = value != mSelectedIndex;
			mSelectedIndex = value;
			Apply();
			if (!changed) return;
			if (OnChange != null) OnChange(this);
		}
	}

	public tk2dUIToggleButton SelectedToggleButton
	{
		get
		{
			int i = SelectedIndex;
			return i < 0 ? null : toggleBtns[i];
		}
		set
		{
			SetUp();
			SelectedIndex = System.Array.IndexOf(toggleBtns, value);
		}
	}

	void Awake()
	{
		SetUp();
	}

	/// <summary>Takes the buttons and sets them to the selection, once; also done on first use, as a
	/// parent's Awake can select before this Awake.</summary>
	void SetUp()
	{
		if (mSetUp) return;
		mSetUp = true;
		if (toggleBtns == null || toggleBtns.Length == 0) toggleBtns = GetComponentsInChildren<tk2dUIToggleButton>(true);
		foreach (tk2dUIToggleButton btn in toggleBtns) if (btn != null) btn.mGroup = this;
		if (mSelectedIndex >= toggleBtns.Length) mSelectedIndex = -1;
		Apply();
	}

	void Apply()
	{
		for (int i = 0; i < toggleBtns.Length; i++)
		{
			if (toggleBtns[i] != null) toggleBtns[i].IsOn = i == mSelectedIndex;
		}
	}
}
