/*
 * World-space cursor set indexed by enum T. Setting type deactivates the previous quad and
 * activates the one at that index, or clears it for negatives. Each frame the active quad is moved
 * to where a main-camera ray through the mouse hits mCursorSurface, lifted by mYOffset. cursorPos
 * reports Vector3.zero while none is active.
 */
using UnityEngine;

public abstract class CursorCustomWorld<T> : MonoBehaviour
{

	[SerializeField]
	LayerMask mCursorSurface;//raycast used to find position
	[SerializeField]
	float mYOffset;//offset height to account for terrain clip

	public Vector3 cursorPos
	{
		get
		{
			if(mCurCursor!=null)
				return mCurCursor.position;
			return Vector3.zero;
		}
	}


	Transform mCurCursor;
	protected Transform[] mCursorQuads;//array used to loop the cursors
	public T type
	{
		set
		{
			T inputType = value;
			if(!inputType.GetType().IsEnum)
				Debug.LogError("T must be a type of Enum!");

			int i = (int)(object)inputType;
			if(i>= mCursorQuads.Length) Debug.LogError("INVALID CURSOR INDEX!");
			if(mCurCursor!=null)
				mCurCursor.gameObject.SetActive(false);

			if(i>=0)
			{
				mCurCursor = mCursorQuads[i];
				mCurCursor.gameObject.SetActive(true);
				PosSetWorld();
			}
			else
				mCurCursor = null;
		}
	}

	void Update()
	{
		if(mCurCursor==null)
			return;

		PosSetWorld();
	}

	void PosSetWorld()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit h;
		// On a miss the quad keeps its last position.
		if(Physics.Raycast(ray, out h,float.PositiveInfinity, mCursorSurface))
		{
			Vector3 p = h.point;
			p.y += mYOffset;
			mCurCursor.position = p;
		}

	}


}
