/*
 * Casts a ray of unlimited length from a screen position through the camera, falling back to the
 * main camera, and returns the first object hit on the chosen layers, or null.
 */
using UnityEngine;


//ScreenからRayで距離無限を飛ばして複数オブジェクトから選択する
public class RayScreenObjectGet : MonoBehaviour {

	[SerializeField] private LayerMask mLayerToTrace;
	
	[SerializeField] private Camera	mCam = null;

	void Awake(){

	
		if(mCam == null){
			mCam = Camera.main;
		}
	}
	
	//スクリーン座標 Rayが当たったGameObjectを返す
	public GameObject RayTrace(Vector3 scrnPos){
		Ray ray = mCam.ScreenPointToRay(scrnPos);
		
		RaycastHit hit;
		
		// LayerMask.value is the bit mask that Raycast filters by.
		if(Physics.Raycast(ray, out hit, Mathf.Infinity, mLayerToTrace.value)){
			print("HITT:" + hit.collider.gameObject.name);
			return hit.collider.gameObject;
		}
		
		return null;
	}
}
