// Stand-in for 2D Toolkit tk2dUIItem: a UI button raising down, up and click events. The host presses
// it with Press, Release or Tap, as a touch on its collider would.
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	[System.NonSerialized] bool mIsPressed;

	public event System.Action OnDown;
	public event System.Action OnUp;
	public event System.Action OnClick;
	public event System.Action<tk2dUIItem> OnDownUIItem;
	public event System.Action<tk2dUIItem> OnUpUIItem;
	public event System.Action<tk2dUIItem> OnClickUIItem;

	/// <summary>Whether a touch would reach the item: not destroyed, enabled, active and its collider,
	/// where it has one, enabled.</summary>
	public bool canTouch { get { return this != null && enabled && gameObject.activeInHierarchy && (collider == null || collider.enabled); } }

	/// <summary>Touch down: becomes the manager's pressed item, raises the manager's OnAnyPress, then
	/// OnDown and OnDownUIItem. Returns whether the item was pressed (not when it is disabled,
	/// inactive, already pressed or the manager is disabled).</summary>
	public bool Press()
	{
		if (mIsPressed || !canTouch) return false;
		tk2dUIManager manager = tk2dUIManager.Instance;
		if (!manager.acceptsInput) return false;
		mIsPressed = true;
		manager.ItemPressed(this);
		if (OnDown != null) OnDown();
		if (OnDownUIItem != null) OnDownUIItem(this);
		return true;
	}

	/// <summary>Touch up over the item: OnUp and OnUpUIItem, then OnClick and OnClickUIItem if the item
	/// can still be touched, and the manager's pressed item is cleared. Returns whether the item
	/// was pressed.</summary>
	public bool Release()
	{
		if (!mIsPressed) return false;
		mIsPressed = false;
		if (OnUp != null) OnUp();
		if (OnUpUIItem != null) OnUpUIItem(this);
		if (canTouch)
		{
			if (OnClick != null) OnClick();
			if (OnClickUIItem != null) OnClickUIItem(this);
		}
		tk2dUIManager.Instance.ItemReleased(this);
		return true;
	}

	/// <summary>Press then Release; returns whether the item was pressed.</summary>
	public bool Tap()
	{
		if (!Press()) return false;
		Release();
		return true;
	}
}
