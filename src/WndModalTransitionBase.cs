/*
 * Generic base for modal windows that drive a WndTransition and a WndModal on the same object.
 * Awake hooks the click of each non-null button and the transition's begin, update and end
 * callbacks, then calls the subclass's OnAwake. WndOpen activates the object and runs the
 * transition in, and WndClose runs it out. When an outward transition ends, the modal is hidden,
 * the object is deactivated and mOnWndClosed fires. A button is identified by its array index cast
 * to T, and clicking the one equal to mCloseId closes the window.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(WndTransition))]
[RequireComponent(typeof(WndModal))]
public abstract class WndModalTransitionBase<T> : MonoBehaviour{

	[SerializeField] private T mCloseId;

	public event Action mOnWndClosed;

	/// <summary>
	/// Removing before adding keeps one handler from being registered twice on the transition.
	/// </summary>
	public event Action<bool> OnTransitionEnd{
		add {
			transition.mOnTransitionEnd -= value;
			transition.mOnTransitionEnd += value;
		}
		remove{
			transition.mOnTransitionEnd -= value;
		}
	}

	public event Action<bool, float> OnTransitionUpdate{
		add {
			transition.mOnTransitionUpdate -= value;
			transition.mOnTransitionUpdate += value;
		}
		remove{
			transition.mOnTransitionUpdate -= value;
		}
	}

	WndTransition mTransition;
	/// <summary>
	/// Looked up lazily so the event accessors work even if called before Awake.
	/// </summary>
	private WndTransition transition{get{
			if(mTransition == null){
				mTransition = GetComponent<WndTransition>();
			}
			return mTransition;
		}
	}

	WndModal mModal;

	void Awake(){
		tk2dUIItem[] btns = BtnsGet();
		for(int i = 0; i < btns.Length; i++){
			if(btns[i] == null){
				continue;
			}
			btns[i].OnClickUIItem += OnBtnClicked;
		}
		mModal = GetComponent<WndModal>();
		transition.mOnTransitionBegin += OnTransitionBegin;
		transition.mOnTransitionUpdate += OverlayUpdate;
		transition.mOnTransitionEnd += OnTransitionDone;
		OnAwake();
	}

	public void UiItmAdd(GameObject itm){
		// A window not yet woken takes all its items when it wakes.
		if(mModal == null){
			return;
		}
		var curState = itm.activeSelf;
		itm.SetActive(true);

		var renderers = itm.GetComponentsInChildren<Renderer>(true);
		var cols = itm.GetComponentsInChildren<Collider>(true);

		mModal.MaterialCloneAssign(renderers);
		mTransition.UiItmAdd(cols);
		itm.SetActive(curState);
	}

	protected abstract void OnAwake();
	protected abstract tk2dUIItem[] BtnsGet();

	public void ForceBuild(){
		mModal.ForceBuild();
	}

	/// <summary>
	/// Maps progress to a tint between 0.5 and 1; opening with alpha 0.2 gives 1 - 0.2 = 0.8 and a
	/// tint of 0.9, while closing with 0.2 gives 0.6.
	/// </summary>
	void OverlayUpdate(bool transIn, float alpha){
		if(transIn){
			alpha = 1 - alpha;
		}
		float p = .5f + (alpha * .5f);
		mModal.TintSet(p);
	}

	void OnTransitionBegin(bool transIn){
		if(transIn){
			mModal.Show();
		}
	}

	void OnTransitionDone(bool transIn){
		if(!transIn){
			mModal.Hide();
			// Hide runs before deactivation, and listeners are told only after the window is fully
			// off.
			gameObject.SetActive(false);

			if(mOnWndClosed != null){
				mOnWndClosed();
			}
		}
	}


	public void WndOpen(){
		// Activated first so the object's components are live while the inward transition plays.
		gameObject.SetActive(true);
		transition.StartTransition(true);
	}

	public void WndClose(){
		transition.StartTransition(false);
	}

	void OnBtnClicked(tk2dUIItem curItm){
		var btns = BtnsGet();
		if(btns == null){
			return;
		}
		for(int i = 0; i < btns.Length; i++){
			if(btns[i] != curItm){
				continue;
			}
			// Boxing then unboxing needs T to be int or an int-based enum, and its values must
			// follow the button array order.
			T id = (T)(object)i;
			OnBtnClicked(id);
			if(mCloseId.Equals(id)){
				WndClose();
			}
			break;
		}
	}

	public virtual tk2dUIItem BtnGet(T id){
		// The enum value is used directly as the array index, so BTN.CLOSE at 0 returns the first
		// button.
		int i = (int)(object)id;
		tk2dUIItem[] btns = BtnsGet();
		return btns[i];
	}

	protected virtual void OnBtnClicked(T btnId){
	}
}
