/*
 * Settings window with music and sound-effect toggles that mirror the audio manager's mute flags,
 * plus one mapped button.
 */
using UnityEngine;

public class WndSettings : WndModalTransitionBase<WndSettings.BTN>{
	[SerializeField] [EnumArrayMapAttribute(typeof(BTN))] tk2dUIItem[] mBtns;
	[SerializeField] tk2dUIToggleButton mToggleBgm;
	[SerializeField] tk2dUIToggleButton mToggleSfx;

	public enum BTN{
		CLOSE
	}

	protected override void OnAwake(){
		mToggleBgm.OnToggle += OnToggle;
		mToggleSfx.OnToggle += OnToggle;
		AudioMgrOB2 audioMgr = AudioMgrOB2.Instance;
		// A toggle that is on means not muted, so the flags are inverted both here on load and in
		// OnToggle on save.
		mToggleBgm.IsOn = !audioMgr.bgmMute;
		mToggleSfx.IsOn = !audioMgr.sfxMute;
	}

	protected override tk2dUIItem[] BtnsGet(){
		return mBtns;
	}

	/// <summary>
	/// Both toggles share this handler, and the sender decides which flag is written.
	/// </summary>
	void OnToggle(tk2dUIToggleButton curToggle){
		AudioMgrOB2 audioMgr = AudioMgrOB2.Instance;
		bool mute = !curToggle.IsOn;
		if(curToggle == mToggleBgm){
			audioMgr.bgmMute = mute;
		}
		else if(curToggle == mToggleSfx){
			audioMgr.sfxMute = mute;
		}
	}
}
