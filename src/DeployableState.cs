using UnityEngine;

/// <summary>
/// A unit that must set up before it fires, e.g. an artillery piece: Deploy sets it up over
/// mDeployDuration seconds, Withdraw packs it up at once so it can move.
/// </summary>
public class DeployableState : MonoBehaviour
{
	[SerializeField]
	private float mDeployDuration = 2f;

	private bool mIsDeploying;
	private float mElapsedTime;

	public void Deploy()
	{
		mIsDeploying = true;
	}

	public void Withdraw()
	{
		mIsDeploying = false;
		mElapsedTime = 0f;
	}

	public bool IsDeployDone()
	{
		return mIsDeploying && mElapsedTime >= mDeployDuration;
	}

	void Update()
	{
		if(mIsDeploying && mElapsedTime < mDeployDuration)
		{
			mElapsedTime += Time.deltaTime;
		}
	}
}
