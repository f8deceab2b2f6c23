/*
 * Raises OnMoved with the object's IMovable component whenever the object has moved at least the
 * square root of minDstSqr since the last notice. The component disables itself in Awake and is
 * enabled when a handler is added, so Update runs only while someone listens. Adding a handler
 * also resets the reference position.
 */
using UnityEngine;

public class NotifyMove : MonoBehaviour {

	//移動したことを通知するコールバック
	private System.Action<IMovable> mOnMoved;
	public event System.Action<IMovable> OnMoved{
		add{
			mOnMoved += value;
			this.enabled = true;
			mPosPrev = mTransform.position;
		}
		remove {
			mOnMoved -= value;
			if(mOnMoved == null){
				// Once the last handler is removed, the component stops so Update never calls a
				// null delegate.
				this.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Squared distance, compared against sqrMagnitude; the default of 100 means 10 units.
	/// </summary>
	[SerializeField] private float mMinDstSqr = 100f;
	
	private Transform 	mTransform;
	private IMovable	mMovableComponent;
	private Vector3 mPosPrev = Vector3.zero;
	//現在の位置
	public Vector3	position{
		get{ return mTransform.position;}
	}
	
	public float minDstSqr{
		get{ return mMinDstSqr;}
		set{ mMinDstSqr = value;}
	}
	
	void Awake(){
		mTransform = GetComponent<Transform>();
		mMovableComponent = GetComponent(typeof(IMovable)) as IMovable;
		
		if(mMovableComponent == null){
			Debug.LogError("Need to have IMovable interface!");
		}
			
		mPosPrev = mTransform.position;
		this.enabled = false;
	}
	
	void Update(){
		if((mTransform.position - mPosPrev).sqrMagnitude < mMinDstSqr){
			return;
		}
		
		mPosPrev = mTransform.position;
		
		mOnMoved(mMovableComponent);
	}
}
