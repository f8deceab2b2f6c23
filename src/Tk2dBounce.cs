using UnityEngine;

/// <summary>
/// A pointer on the UI that bounces toward what it points at. At ang 0 it points down; ang turns
/// it counter-clockwise in degrees.
/// </summary>
public class Tk2dBounce : MonoBehaviour
{
	[SerializeField] float mBounceDist = 0.05f;
	[SerializeField] float mBouncesPerSec = 2f;

	Vector3 mPosition;
	float mAng;

	public Vector3 position
	{
		get { return mPosition; }
		set
		{
			mPosition = value;
			Update();
		}
	}

	public float ang
	{
		get { return mAng; }
		set
		{
			mAng = value;
			transform.eulerAngles = new Vector3(0f, 0f, value);
			Update();
		}
	}

	void Update()
	{
		Vector3 dir = Quaternion.Euler(0f, 0f, mAng) * Vector3.down;
		float bounce = Mathf.Abs(Mathf.Sin(Time.time * mBouncesPerSec * Mathf.PI));
		transform.position = mPosition + dir * (bounce * mBounceDist);
	}
}
