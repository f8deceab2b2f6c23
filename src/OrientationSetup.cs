/*
 * Turns the object each LateUpdate toward a target flattened onto the horizontal plane, or toward
 * the set look direction when there is no target, easing the heading with Quaternion.Lerp or
 * RotateTowards as chosen by mLerpConstant. The applied rotation is the optional base orientation
 * times the eased heading. Start reads the transform's rotation as the first heading so the object
 * does not snap.
 */
using UnityEngine;

public class OrientationSetup : MonoBehaviour {
	
	private delegate Quaternion QuaternionLerp(Quaternion src, Quaternion dst, float t);

	[SerializeField] private bool mLerpConstant;
	
	private Transform 	mTransform;
	private Transform	mLookTarget;
	
	private Quaternion?	mBaseOrientation;

	//現在の視線
	private Quaternion	mHeadingCur;
	
	//視線の補完の方法をメソッドで指定
	private QuaternionLerp	mQuaternionLerp;
	
	//視線補完の速度
	[SerializeField] private float	mLerpSpeed = 5f;
	//視線の方向
	private Vector3	mLookDir = Vector3.forward;
	
	public Vector3 lookDir{ 
		set{ 
			// A zero vector is ignored because LookRotation needs a nonzero direction.
			if(value != Vector3.zero){
				mLookDir = value;
			}
		}
	}
	
	//視線のターゲットをセット
	public Transform lookTarget{
		set{ mLookTarget = value; }
	}
	
	//視線のオフセット
	public Quaternion baseOrientation{
		set{ mBaseOrientation = value;}
	}
	
	void Awake(){
		mTransform = GetComponent<Transform>();
	
		// For RotateTowards the third argument is a maximum angle in degrees, giving a steady 5
		// degrees per second at the default speed. For Lerp it is a fraction: about 8% of the
		// remaining angle per frame at 60 fps.
		mQuaternionLerp = mLerpConstant ? new QuaternionLerp(Quaternion.RotateTowards) : new QuaternionLerp(Quaternion.Lerp);
	}

	void Start () {
		RotationApply();
		RotationSet();
	}

	void LateUpdate () {
		Vector3 dir = Vector3.zero;
		
		if(mLookTarget != null){
			Vector3 dirLook = mLookTarget.position - mTransform.position;
			// Dropping height keeps the turn about the vertical axis.
			dirLook.y = 0f;
			
			dir = dirLook;
		}else{
			dir = mLookDir;
		}
		
		mHeadingCur = mQuaternionLerp(mHeadingCur, Quaternion.LookRotation(dir), 
									Time.deltaTime * mLerpSpeed);

		RotationSet();
	}
	
	void RotationSet(){
		if(mBaseOrientation != null){
			mTransform.rotation = mBaseOrientation.Value * mHeadingCur;
		}else{
			mTransform.rotation = mHeadingCur;
		}
	}
	
	public void RotationApply(){
		mHeadingCur = mTransform.rotation;
		mLookDir = mTransform.forward;
	}
	
}
