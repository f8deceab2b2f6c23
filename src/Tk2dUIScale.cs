using UnityEngine;

public class Tk2dUIScale : MonoBehaviour {
	
	Transform mTransform;

	void Awake () {
		// Cached once, avoiding a component lookup every frame.
		mTransform = GetComponent<Transform>();
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void LateUpdate () {
		// LateUpdate runs after every Update, overwriting any scale set there.
		mTransform.localScale = RtsCamera.CAM_SCALE_RELATIVE;
	}
}
