// Stand-in for 2D Toolkit tk2dUIManager: the one manager of the UI's touches for every scene, with
// the item pressed now and the UI camera. The host presses items (tk2dUIItem.Press); a finger that
// lands on no item is a press too. A disabled manager lets no press through.
using UnityEngine;

public class tk2dUIManager : MonoBehaviour
{
	static tk2dUIManager sInstance;

	[SerializeField] Camera mUICamera;
	[System.NonSerialized] tk2dUIItem mPressedUIItem;

	/// <summary>Raised on every press that the manager lets through, after PressedUIItem is set.</summary>
	public event System.Action OnAnyPress;

	/// <summary>The manager of the world; a new one on a GameObject "tk2dUIManager" when there is
	/// none.</summary>
	public static tk2dUIManager Instance
	{
		get
		{
			if (sInstance == null) sInstance = FindObjectOfType<tk2dUIManager>();
			if (sInstance == null) sInstance = new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
			return sInstance;
		}
	}

	/// <summary>The camera set, else the tk2dCamera's.</summary>
	public Camera UICamera
	{
		get { return mUICamera != null ? mUICamera : tk2dCamera.Instance.camera; }
		set { mUICamera = value; }
	}

	public tk2dUIItem PressedUIItem { get { return mPressedUIItem; } }

	internal bool acceptsInput { get { return enabled && gameObject.activeInHierarchy; } }

	[System.NonSerialized] int mTouchCountPrev;

	void Awake()
	{
		if (sInstance == null) sInstance = this;
		if (sInstance == this) DontDestroyOnLoad(gameObject);
	}

	/// <summary>A first finger down with no item pressed is a press on no item.</summary>
	void Update()
	{
		if (Input.touchCount > 0 && mTouchCountPrev == 0 && mPressedUIItem == null && OnAnyPress != null) OnAnyPress();
		mTouchCountPrev = Input.touchCount;
	}

	internal void ItemPressed(tk2dUIItem item)
	{
		mPressedUIItem = item;
		if (OnAnyPress != null) OnAnyPress();
	}

	internal void ItemReleased(tk2dUIItem item)
	{
		if (mPressedUIItem == item) mPressedUIItem = null;
	}
}
