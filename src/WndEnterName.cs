/*
 * Collects a player name and enables DONE only while the input holds text. On each late update,
 * characters outside the allowed set are stripped. mNameCur keeps the last filtered text, so
 * filtering runs only after the text changes.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class WndEnterName : WndModalTransitionBase<WndEnterName.BTN>
{
	#region INSPECTOR VARIABLES
	[SerializeField] [EnumArrayMap( typeof( BTN ) )]private tk2dUIItem[] mBtns;

	[SerializeField] private tk2dUITextInput mTxtInput;
	#endregion

	private string mNameCur;

	#region DATA
	public enum BTN
	{
		DONE,
	}

	public string playerName
	{
		get
		{
			return mTxtInput.Text;
		}
	}
	#endregion
	#region UNITY_CALLBACKS	
	protected override void OnAwake()
	{		
	}
	#endregion
	#region WND_CALLBACKS
	protected override tk2dUIItem[] BtnsGet ()
	{
		return mBtns;
	}

	private void LateUpdate()
	{
		mBtns[(int)BTN.DONE].enabled = !string.IsNullOrEmpty(mTxtInput.Text);

		if(mNameCur != mTxtInput.Text)
		{
			// Removes every character not matched by the bracket class.
			mTxtInput.Text = Regex.Replace(mTxtInput.Text, @"[^a-zA-Z0-9 ~!@#$%^&*()-_+=\{\}\[\]|\\:;'\<\>,./?\x22]", string.Empty);
			mNameCur = mTxtInput.Text;
		}
	}

	#endregion
}
