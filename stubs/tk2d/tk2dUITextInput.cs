// Stand-in for 2D Toolkit tk2dUITextInput: a text field; the host or the game sets its text.
using UnityEngine;

public class tk2dUITextInput : MonoBehaviour
{
	[SerializeField] string mText = string.Empty;

	public string Text
	{
		get { return mText; }
		set { mText = value; }
	}
}
