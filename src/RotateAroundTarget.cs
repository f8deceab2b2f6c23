/*
 * Orbits the object around mTarget's position about the world up axis at mAngPerSec degrees per
 * second.
 */
using UnityEngine;

public class RotateAroundTarget : MonoBehaviour {
	[SerializeField] private Transform	mTarget = null;
	
	[SerializeField] private float	mAngPerSec = 45f;

	void Update () {
		transform.RotateAround(mTarget.position, Vector3.up, mAngPerSec * Time.smoothDeltaTime);
	}
}
