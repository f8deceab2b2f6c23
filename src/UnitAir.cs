using UnityEngine;

/// <summary>
/// Air unit with a ground shadow that is kept out of the unit's hierarchy and moved by hand each
/// frame.
/// </summary>
public abstract class UnitAir : UnitSteerAir 
{
	/****************************************************PRIVATE/PROTECTED**********************************************************/
	[SerializeField] private Transform mShadowGround;

	//Used to update the position of mShadowGround, which is decoupled from unit
	//the unit is actually parented to
	private Vector3	mPrevPos = Vector3.zero;
	
	/*******************************************************PUBLIC******************************************************************/
	public override Vector3 groundPos {
		get {
			return mShadowGround.position;
		}
	}

	/**********************************UNITY EVENTS/FUNCTIONS********************************************************/
	protected virtual void Start() 
	{ 
		// Moves the shadow into a shared container, so it no longer follows the unit's transform.
		Util.GameObjectContainerAdd("AirUnitShadows", mShadowGround);
		//Initialize shadow position to the spawn unit position
		mShadowGround.position = mTransform.position;

			
		mPrevPos = mTransform.position;
	}

	protected override void Update()
	{
		base.Update();

		//Update the shadow map
		var offset = mTransform.position - mPrevPos;
		// Only the flat frame-to-frame change is applied, so the shadow keeps its own height on the
		// ground while following x and z motion.
		offset.y = 0f;
		mShadowGround.position += offset;

		//Store for next frame
		mPrevPos = mTransform.position;
	}
	
	/// <summary>
	/// Called when managed object is destroyed.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// The shadow no longer sits under the unit, so it has to be destroyed separately.
		if(mShadowGround != null) Destroy(mShadowGround.gameObject);
	}
	/****************************************************ABSTRACT******************************************************/
	/// <summary>
	/// Idle State Enter.
	/// </summary>
	protected override void OnIdleEnter(){}
	
	/// <summary>
	/// Idle State Exit.
	/// </summary>
	protected override void OnIdleExit(){}
	
	/// <summary>
	/// DestMoveToward State Exit.
	/// </summary>
	protected override void OnDestMoveExit(){}
	
	/// <summary>
	/// NavTargetSeek State Enter.
	/// </summary>
	protected override void OnTargetSeekEnter(){}
	/// <summary>
	/// NavTargetSeek State Exit.
	/// </summary>
	protected override void OnTargetSeekExit(){}
	
	/// <summary>
	/// NavTargetHold State Enter.
	/// </summary>
	protected override void OnTargetSeekHoldEnter(){}
	/// <summary>
	/// NavTargetHold State Exit.
	/// </summary>
	protected override void OnTargetSeekHoldExit(){}
	
	/// <summary>
	/// Death State Enter.
	/// </summary>
	protected override void OnDeathEnter(){}
	
	/// <summary>
	/// Death State Update.
	/// </summary>
	protected override void OnDeathUpdate(){}
	
	/// <summary>
	/// Death State Exit.
	/// </summary>
	protected override void OnDeathExit(){}
}
