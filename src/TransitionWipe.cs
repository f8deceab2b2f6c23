/*
 * Each frame, also in the editor, passes a transform matrix to the shared material's mMtx
 * property, so every renderer using that material is affected.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TransitionWipe : MonoBehaviour 
{
	Material mMat;

	[SerializeField]
	Vector3 mTranslate = Vector3.zero;
	
	[SerializeField]
	Vector3 mRot = Vector3.zero;

	[SerializeField]
	Vector3 mScale = Vector3.one;

	/////////////////////////////
	// OVERRIDES
	/////////////////////////////
	void Awake()
	{
		mMat = GetComponent<Renderer>().sharedMaterial;
	}
	
	void Update()
	{
		const float HALF = 0.5f;
		Matrix4x4 inverseCenter = Matrix4x4.TRS(new Vector3(-HALF,-HALF,0), Quaternion.identity, Vector3.one);
		Matrix4x4 offsetCenter = Matrix4x4.TRS(new Vector3(HALF,HALF,0), Quaternion.identity, Vector3.one);

		// The rightmost matrix applies first, so rotation and scale pivot on (0.5,0.5); e.g. scale
		// 2 maps (1,1) to (1.5,1.5).
		Matrix4x4 mtx = offsetCenter * Matrix4x4.TRS(mTranslate,Quaternion.Euler(mRot),mScale) * inverseCenter;
		
		mMat.SetMatrix("mMtx",mtx);
	}
}
