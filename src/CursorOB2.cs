/*
 * Hands per-CURSOR sprite names from the inspector to the sprite cursor base; NONE (-1) hides it.
 */
using UnityEngine;

public class   CursorOB2 : CursorCustom<CursorOB2.CURSOR>
{
	public enum CURSOR
	{
		NONE = -1,
		INFO = 0,
		TARGET,

	}

	[SerializeField]
	[EnumArrayMapAttribute(typeof(CURSOR))]
	string[] mObSpriteIds;

	void Awake()
	{
		mSpriteIds = mObSpriteIds;

	}
}
