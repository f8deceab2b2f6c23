/*
 * Spins the object like a trackball while the left mouse button drags across it. Each frame, the
 * camera ray's hit gives a unit direction from the center. The cross product of that direction
 * with the previous one gives a local rotation axis, and its length adds to an angle that decays
 * toward zero. The angle is applied to targetRot around the latest axis every frame, and the local
 * rotation slerps toward it, so the spin carries on briefly after release.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class TrackBallRotate : MonoBehaviour
{
    #region Input
    [SerializeField]
    private Camera mCam;

    [SerializeField]
    private float mRotTorque = 45f;

    [SerializeField]
    private float mRayDist = 100f;
    #endregion

    private Vector3 prevTouchPoint;

    private Vector3 curAxis = Vector3.zero;
	private float curAng;

    private Quaternion targetRot = Quaternion.identity;

    /// <summary>
    /// Unity also calls Reset in the editor when the component is added or reset.
    /// </summary>
    public void Reset()
    {
        curAxis = Vector3.zero;
        curAng = 0f;
        targetRot = Quaternion.identity;
        prevTouchPoint = Vector3.zero;

        transform.localRotation = Quaternion.identity;
    }

    private void Awake()
    {
        collider.isTrigger = true;
    }

    private void OnEnable()
    {}

    private void OnDisable()
    {}

    private void Update()
    {
        if (Input.GetMouseButton(0))
        {
            Ray ray = mCam.ScreenPointToRay(Input.mousePosition);
            Debug.DrawRay(ray.origin, ray.direction * mRayDist);

            RaycastHit hit;
            // The raycast has no layer mask, so the first collider within mRayDist is used,
            // whether or not it is this sphere.
            if (Physics.Raycast(ray, out hit, mRayDist))
            {
                Vector3 curTouchPoint = (hit.point - transform.position).normalized;
                // On the first frame of a drag the previous point is zero, so the axis is zero.
                // The cross of two unit vectors has length equal to the sine of the angle between
                // them: 10 degrees gives about 0.17, which adds about 7.8 degrees.
                Vector3 axis = Vector3.Cross(prevTouchPoint, curTouchPoint);

                axis = transform.InverseTransformDirection(axis);
                curAng += axis.magnitude * mRotTorque;

                curAxis = axis;
                prevTouchPoint = curTouchPoint;
            }
            else
            {
                prevTouchPoint = Vector3.zero;
            }

        }
        else
        {
            prevTouchPoint = Vector3.zero;
        }

        Debug.DrawRay(transform.position, curAxis * 5f, Color.green);

		// Each frame removes about deltaTime·4 of the remaining angle.
		curAng = Mathf.Lerp(curAng, 0, Time.deltaTime * 4f);
        {
            // targetRot keeps accumulating rotation around the last axis even after release, until
            // curAng decays.
            targetRot *= Quaternion.AngleAxis(curAng, curAxis);

            transform.localRotation = Quaternion.Slerp(transform.localRotation, targetRot, Time.deltaTime * 10f);
        }
		
    }

    void OnDrawGizmos()
    {
        SphereCollider c = GetComponent<SphereCollider>();

        Gizmos.color = new Color(1f, 1f, 0f, 0.25f);
        Gizmos.DrawSphere(transform.position + c.center, c.radius);
    }
}
