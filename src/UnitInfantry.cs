using UnityEngine;

/// <summary>
/// One soldier of an infantry squad: the squad steers it to its slot and aims it; it shows its muzzle
/// flash while shooting and falls when the squad loses it.
/// </summary>
[RequireComponent(typeof(AgentSteer))]
[RequireComponent(typeof(OrientationSetup))]
public class UnitInfantry : MonoBehaviour, IHasAgentSteer
{
	[SerializeField]
	private Renderer mFlashMuzzle;
	[SerializeField]
	private float mDeathDuration = 2f;

	private AgentSteer mAgentSteer;
	private OrientationSetup mOrientationSetup;
	private Vector3 mShootTarget;
	private bool mIsShooting;

	public AgentSteer agentSteer { get { return mAgentSteer; } }

	public Vector3 lookDir
	{
		set { mOrientationSetup.lookDir = value; }
	}

	void Awake()
	{
		mAgentSteer = GetComponent<AgentSteer>();
		mOrientationSetup = GetComponent<OrientationSetup>();
		FlashShow(false);
	}

	void LateUpdate()
	{
		if(mIsShooting)
		{
			// Faces the point its squad's shot hit, on the ground plane.
			Vector3 dir = mShootTarget - transform.position;
			dir.y = 0f;
			mOrientationSetup.lookDir = dir;
		}
	}

	public void ShootTargetSet(Vector3 targetPos)
	{
		mShootTarget = targetPos;
		mIsShooting = true;
		FlashShow(true);
	}

	public void ShootStop()
	{
		mIsShooting = false;
		FlashShow(false);
	}

	/// <summary>
	/// Stops where it is and is removed after mDeathDuration.
	/// </summary>
	public void Die()
	{
		ShootStop();
		mAgentSteer.velocity = Vector3.zero;
		mAgentSteer.enabled = false;
		Destroy(gameObject, mDeathDuration);
	}

	/// <summary>
	/// Moving to a new slot after a loss, it holds fire until the squad aims it again.
	/// </summary>
	public void Reform()
	{
		ShootStop();
	}

	private void FlashShow(bool show)
	{
		if(mFlashMuzzle != null)
		{
			mFlashMuzzle.enabled = show;
		}
	}
}
