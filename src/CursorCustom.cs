/*
 * Screen-space sprite cursor keyed by an enum T. ImgSet turns the value into an index, hides the
 * sprite for negatives, or shows the sprite named at that index in mSpriteIds, which a subclass
 * must fill. While the sprite is active, Update keeps it on the mouse through the UI camera.
 */
using UnityEngine;

public abstract class   CursorCustom<T> : MonoBehaviour
{
	[SerializeField]
	tk2dSprite mSpriteCursor;
	[SerializeField]
	Camera mUiCam;

	protected string[] mSpriteIds;

	//cache
	Transform mSpriteTrans;

	public void ImgSet(T imgIdx)
	{
		if(!imgIdx.GetType().IsEnum)
			Debug.LogError("T must be a type of Enum!");

		// Boxing through object lets the generic value be unboxed, which requires T to be an
		// int-backed enum.
		int i = (int)(object)imgIdx;
		if(i>= mSpriteIds.Length) Debug.LogError("INVALID CURSOR INDEX!");
		if(i<0)
		{
			mSpriteCursor.gameObject.SetActive(false);
		}

		else
		{
			mSpriteCursor.gameObject.SetActive(true);
			mSpriteCursor.spriteId = mSpriteCursor.GetSpriteIdByName(mSpriteIds[i]);
		}

		PosSet(Input.mousePosition);

	}


	void Update()
	{
		if(!mSpriteCursor.gameObject.activeInHierarchy)
			return;

		PosSet(Input.mousePosition);
	}

	void PosSet(Vector2 scrnPos)
	{
		if(!mSpriteCursor.gameObject.activeInHierarchy)
			return;

		if(mSpriteTrans==null)
			mSpriteTrans  = mSpriteCursor.GetComponent<Transform>();

		Vector3 p = mUiCam.ScreenToWorldPoint(scrnPos);
		// Raised by 0.1 world units; z keeps the sprite's existing depth.
		p.y += 0.1f;
		p.z = mSpriteTrans.position.z;
		mSpriteTrans.position = p;
	}
}
