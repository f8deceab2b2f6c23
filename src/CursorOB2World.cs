/*
 * Hands per-CURSOR quads from the inspector to the world cursor base; NONE (-1) deactivates the
 * current quad.
 */
using UnityEngine;

public class CursorOB2World : CursorCustomWorld<CursorOB2World.CURSOR>
{

	public enum CURSOR
	{
		NONE = -1,
		AIR_STRIKE_F15 = 0,
		AIR_STRIKE_F16,

	}

	[EnumArrayMapAttribute(typeof(CURSOR))]
	[SerializeField]
	Transform[] mCursorObQuads;

	void Awake()
	{
		mCursorQuads = mCursorObQuads;
	}


}
