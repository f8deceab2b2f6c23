using UnityEngine;

/// <summary>
/// Transition that closes or opens an iris mesh rendered on layer 31 in front of the main camera.
/// </summary>
public class TransIris : ITransition
{
	private GameObject		mIrisObj;
	private IrisMesh		mIris;

	public TransIris()
	{
		mIrisObj = Object.Instantiate(Resources.Load("Components/Iris/IrisPrefab")) as GameObject;
		mIrisObj.transform.parent = SceneMgr.Instance.transform;

		mIris = mIrisObj.GetComponent<IrisMesh>();
		mIris.Init(SceneMgr.Instance.camTrans);

		// Layer 31 must stay distinct from the UI layer; the culling mask changes below depend on
		// it.
		mIris.gameObject.layer = SceneMgr.LAYER_ID;

		// Must be removed in UnInit, or the event keeps a reference to the destroyed iris.
		SceneMgr.Instance.mOnScrnResizeEvent += mIris.OnScrnUpdate;
	}

	public void OnTransitionInStart()
	{
		mIrisObj.SetActive(true);

		// to cancel off culling mask on main cam used for trans in tech screen
		Camera.main.cullingMask &= ~(1 << SceneMgr.LAYER_ID); // make sure to distinguish this layer from UI layer
	}

	public void OnTransitionInUpdate(float curRatio)
	{
		mIris.SetOffset(curRatio);
	}

	public void OnTransitionInDone()
	{
		mIrisObj.SetActive(false);
	}

	public void OnTransitionOutStart()
	{
		mIrisObj.SetActive(true);

		// to cancel off culling mask on main cam used for trans in tech screen
		Camera.main.cullingMask &= ~(1 << SceneMgr.LAYER_ID); // make sure to distinguish this layer from UI layer
	}

	public void OnTransitionOutUpdate(float curRatio)
	{
		mIris.SetOffset(1-curRatio);
	}

	public void OnTransitionOutDone()
	{
	}

	public void UnInit()
	{
		// Unsubscribe before destroying so the handler is not called on a destroyed object.
		SceneMgr.Instance.mOnScrnResizeEvent -= mIris.OnScrnUpdate;
		
		Object.Destroy(mIrisObj);

		mIrisObj = null;
		mIris = null;
	}
}
