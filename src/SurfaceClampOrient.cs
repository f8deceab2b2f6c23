/*
 * Extends the ground clamp so the object tilts to match the surface. Four ray origins at the
 * horizontal corners of mExtents, lifted by mTopBounds plus mExtents.y, are rotated with the
 * object and cast along its local down. Their hit normals are summed and normalized into
 * mResultantUp. LateUpdate eases mOrientation toward the rotation from world up to that vector,
 * and writes it to the transform only when mUpdateOrientation is set.
 */
using System;
using UnityEngine;

public class SurfaceClampOrient : SurfaceClamp
{
    //
    // -z
    // (-x,0, -z) (x,0, -z)
    // 
    // (-x, 0, z) (x,0, z)
    // z
    //

    private Vector3[] mRayPts = new Vector3[4];
    private Vector3 mResultantUp = Vector3.zero;
    private Quaternion mOrientation = Quaternion.identity;

    [Tooltip("Orients with surface. If changine heading, need to disable this and manually setup the baseOrientation")]
    [SerializeField]
    private bool mUpdateOrientation = true;

    [SerializeField]
    private Vector3 mExtents = new Vector3(10f, 10f, 10f);

    #region Accessors

    public Quaternion orientation
    {
        get { return mOrientation; }
    }

    #endregion

    /// <summary>
    /// Runs from the base Awake after mTransform is cached, so OnMoveUpdate can be called here to
    /// seed the orientation before the first frame.
    /// </summary>
    protected override void OnAwake()
    {
        float y = mTopBounds + mExtents.y;
        float x = mExtents.x;
        float z = mExtents.z;

        mRayPts[0] = new Vector3(x, y, z);
        mRayPts[1] = new Vector3(-x, y, z);
        mRayPts[2] = new Vector3(x, y, -z);
        mRayPts[3] = new Vector3(-x, y, -z);

        OnMoveUpdate();

        mOrientation = Quaternion.FromToRotation(Vector3.up, mResultantUp);
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        Quaternion localOrientation = Quaternion.FromToRotation(Vector3.up, mResultantUp);
        // This blend runs every frame, while mResultantUp changes only when the base class takes a
        // new ground measurement.
        mOrientation = Quaternion.Lerp(mOrientation, localOrientation, Time.deltaTime * 5f);

        if (mUpdateOrientation)
        {
            mTransform.rotation = mOrientation;
        }
    }

    protected override void OnMoveUpdate()
    {
        Vector3 normalTotal = Vector3.zero;
        Ray ray = new Ray(Vector3.zero, mTransform.TransformDirection(Vector3.down));

        for (int i = 0; i < mRayPts.Length; ++i)
        {
            Vector3 rayPt = (mTransform.position) + (mTransform.rotation * mRayPts[i]);

            ray.origin = rayPt;

            RaycastHit rayHit;
            // Rays that miss add nothing. If all four miss, the sum stays zero, and Normalize
            // leaves it at zero.
            if (Physics.Raycast(ray, out rayHit, Mathf.Infinity,
                        mLayerMask.value))
            {
                normalTotal += rayHit.normal;
            }
        }

        normalTotal.Normalize();
        mResultantUp = normalTotal;
    }
}
