/*
 * Message box with a title, body text and cancel and retry buttons, which are shown or hidden
 * together.
 */
using UnityEngine;

public class WndMsgBox : WndModalTransitionBase<WndMsgBox.BTN>{
	[SerializeField] [EnumArrayMapAttribute(typeof(BTN))] tk2dUIItem[] mBtns;
	[SerializeField] tk2dTextMesh mLblTitle;
	[SerializeField] tk2dTextMesh mLblContent;

	public enum BTN{
		CANCEL,
		TRY_AGAIN
	}

	/// <summary>
	/// Sets every assigned button to the same state and skips empty array slots.
	/// </summary>
	public bool showBtn{set{
			for(int i = 0; i < mBtns.Length; i++){
				if(mBtns[i] == null){
					continue;
				}
				mBtns[i].gameObject.SetActive(value);
			}
		}
	}

	protected override void OnAwake(){
	}

	protected override tk2dUIItem[] BtnsGet(){
		return mBtns;
	}

	public void ContentSet(string title, string content, bool showBtn){
		mLblTitle.text = title;
		mLblContent.text = content;
		this.showBtn = showBtn;
	}
}
