/*
 * Fade transition drawn as a full-screen GUITexture under the SceneMgr object on its overlay
 * layer, tinted with SceneMgr's overlay color. The out phase raises alpha from 0 to 0.5 along a
 * LINEAR_SIN tween and leaves the overlay shown. The in phase lowers alpha from 0.5 to 0 and then
 * hides it. The GameObject lives until UnInit destroys it.
 */
using UnityEngine;

public class TransFade : ITransition {
	
	private GameObject 	mObj;
	private GUITexture	mTex;
	
	public TransFade(){
		mObj = new GameObject("TextureTransition");
		mObj.transform.parent = SceneMgr.Instance.transform;
		// GUITexture positions are in viewport units, so 0.5, 0.5 centres it on screen.
		mObj.transform.localPosition = new Vector3(0.5f, 0.5f, 0.5f);
		mObj.layer = SceneMgr.LAYER_ID;
		
		mTex = mObj.AddComponent<GUITexture>();
		
		mTex.color = SceneMgr.Instance.overlayColor;
		
		mTex.gameObject.layer = SceneMgr.LAYER_ID;
		
		mTex.texture = SceneMgr.texOverlay;
	}
	//遷移開始時の処理
	public void OnTransitionInStart(){
		Color clr = SceneMgr.Instance.overlayColor;
		clr.a = 0.5f;
		
		mTex.color 		= clr;
		
		mObj.SetActive(true);
		// Clearing bit 31 keeps the main camera from drawing the overlay layer; SceneMgr's camera
		// draws it on top.
		UnityEngine.Camera.main.cullingMask &= System.Int32.MaxValue;
	}
	//遷移中の処理
	public void OnTransitionInUpdate(float curRatio){
		
		// Inverted so the in phase runs the same curve backward, from half opacity to clear.
		curRatio = 1f - Tween.EvaluateRatio(Tween.TYPE.LINEAR_SIN, curRatio);
		
		Color clr = mTex.color;
		clr.a = curRatio * 0.5f;
		
		mTex.color		= clr;
	}
	//遷移終了時の処理
	public void OnTransitionInDone(){
		Color clr = mTex.color;
		clr.a = 0f;
		
		mTex.color 		= clr;
		
		mObj.SetActive(false);
	}
	
	//遷移開始時の処理
	public void OnTransitionOutStart(){
		Color clr = SceneMgr.Instance.overlayColor;
		clr.a = 0f;
		
		mTex.color 		= clr;
		
		mObj.SetActive(true);
		UnityEngine.Camera.main.cullingMask &= System.Int32.MaxValue;
	}
	//遷移中の処理
	public void OnTransitionOutUpdate(float curRatio){
		
		curRatio = Tween.EvaluateRatio(Tween.TYPE.LINEAR_SIN, curRatio);
		
		Color clr = mTex.color;
		// Scaling by 0.5 caps the overlay at half opacity.
		clr.a = curRatio * 0.5f;
		
		mTex.color		= clr;
	}
	//遷移終了時の処理
	public void OnTransitionOutDone(){
		Color clr = mTex.color;
		clr.a = 0.5f;
		
		// The overlay stays shown at half opacity after the out phase, until an in phase on this
		// object hides it or UnInit destroys it.
		mTex.color 		= clr;
	}
	//解放
	public void UnInit(){
		GameObject.Destroy(mObj);
		
		// Dropping the references marks this object as released.
		mObj = null;
		mTex = null;
	}
}
