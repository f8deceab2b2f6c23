/*
 * Keeps the object resting on the ground below it. A downward ray, cast from mTopBounds above the
 * object, measures the ground height plus an offset, but only on a forced clamp or after the
 * object has moved farther than mMoveThreshold since the last measurement. Every LateUpdate then
 * eases y toward that height. Subclasses hook in through OnAwake, and through OnMoveUpdate, which
 * runs after each new measurement.
 */
using UnityEngine;

public class SurfaceClamp : MonoBehaviour
{
    #region Input

    [SerializeField]
    protected LayerMask mLayerMask;

    [SerializeField]
    protected float mAdditionalYOffset = 0f;

    [SerializeField]
    private float mMoveThreshold = 10f;

    [SerializeField]
    protected float mTopBounds = 100f;

    #endregion

    private float mGroundY = 0f;
    private Vector3 mPrevPos = Vector3.zero;

    protected Transform mTransform;

    #region Getters

    public Transform transform
    {
        get { return mTransform; }
    }

    #endregion

    #region Lifecycle
    protected void Awake()
    {
        mTransform = GetComponent<Transform>();
        OnAwake();
    }

    protected virtual void Start()
    {
        PosClamp(true);
    }

    protected virtual void LateUpdate()
    {
        PosClamp(false);
    }

	protected virtual void OnMoveUpdate()
	{
	}

    #endregion

    public void PosClamp(bool force = false)
    {
        Vector3 dist = mTransform.position - mPrevPos;
        float sqrMag = dist.sqrMagnitude;

        // Squared distances are compared, and horizontal movement counts too; with a threshold of
        // 10, the ground is measured again after moving more than 10 units.
        if (force || sqrMag > mMoveThreshold * mMoveThreshold)
        {
            Vector3 pos = mTransform.position;
            pos.y += mTopBounds;
            RaycastHit rayHit;

            Ray ray = new Ray(pos, Vector3.down);
            // On a miss, the previous mGroundY is kept, which is 0 before any hit.
            if (Physics.Raycast(ray, out rayHit, Mathf.Infinity, mLayerMask.value))
            {
                mGroundY = rayHit.point.y + mAdditionalYOffset;
            }

            mPrevPos = mTransform.position;

            OnMoveUpdate();
        }

        Vector3 transPos = mTransform.position;

        //snap no need to lerp
        if (force)
        {
            transPos.y = mGroundY;
        }
        else
        {
            // The factor is deltaTime·10, so at 60 frames per second about a sixth of the
            // remaining gap closes each frame; Mathf.Lerp clamps the factor at 1.
            transPos.y = Mathf.Lerp(transPos.y, mGroundY, Time.deltaTime * 10f);
        }

        mTransform.position = transPos;
    }

    protected virtual void OnAwake()
    {
    }

}
