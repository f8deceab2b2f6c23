/*
 * On Awake, sets the render queue of the shared material of each renderer on this object and its
 * children to mQueue.
 */
using UnityEngine;

//Render Queueで4096まで使えるのでキューを0から詰めて使いたい時に使う

public class RenderQueueSet : MonoBehaviour {

	[SerializeField, Tooltip("Background is 1000, Geometry is 2000, AlphaTest is 2450, Transparent is 3000 and Overlay is 4000.")]
	private int	mQueue = 0;

	void Awake(){
		Renderer[] comps = GetComponentsInChildren<Renderer>();
		
		for(int i = 0;i < comps.Length;i++){
			// sharedMaterial changes the material asset itself, so every other renderer using it
			// gets the same queue.
			comps[i].sharedMaterial.renderQueue = mQueue;
		}
	}

}
