/*
 * Picks a target among colliders near a transform. While nothing is locked, FixedUpdate calls
 * TargetFind every mChkRate seconds: an overlap sphere gathers colliders on mLayerTarget, skips
 * this object and any that mOnTargetEval rejects, and ranks the rest by squared distance, closest
 * or farthest first. The ranked list can then be filtered by line of sight or by facing angle.
 * When a target is set through targetLock, each step instead re-tests whether it is in range,
 * widened by its size. The lock is dropped once the target's collider is disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TargetRangeChk : MonoBehaviour
{
    /// <summary>
    /// Return false to skip a candidate's GameObject.
    /// </summary>
    public Func<GameObject, bool> mOnTargetEval;

    [SerializeField]
    private LayerMask mLayerTarget = ~0;

    [SerializeField]
    private float mRange = 10f;

    [SerializeField]
    private float mChkRate = .4f;

    [SerializeField]
    private bool mChkClosest = true;

    [SerializeField]
    private bool mLineOfSightChk = true;

    /// <summary>
    /// Used only when the line-of-sight check is off; -1 turns it off. With 0.707, a target must
    /// lie within about 45 degrees of forward in the horizontal plane.
    /// </summary>
    [Tooltip("Cos(ang); Cos(45) = 0.707")]
    [SerializeField]
    private float mParallelness = -1f;

    /// <summary>
    /// An empty mask turns off every obscuring test.
    /// </summary>
    [SerializeField]
    private LayerMask mLayerObstacles;

    [Tooltip("Transform container. None will be using this transform")]
    [SerializeField]
    private Transform mTransform;

    [SerializeField]
    private bool mDebug = true;

    private Transform mTargetLocked;
    /// <summary>
    /// Three quarters of the length of the collider's bounds extents, added to mRange. Extents of
    /// (1,1,1) give about 1.3.
    /// </summary>
    private float mTargetLockedSize;
    private Collider mTargetLockedCollider;

    private Transform mTargetAutoFind;
    private bool mTargetLockedInRange = false;
    private float mTimeCur;

    public float range
    {
        get { return mRange; }
        set { mRange = value; }
    }

    public bool isTargetLockedInRange
    {
        get { return mTargetLockedInRange; }
    }

    public Transform targetLock
    {
        get { return mTargetLocked; }
        // Resets the search timer. A target whose collider is disabled is refused, which leaves
        // the lock empty.
        set
        {
            mTargetLocked = value;
            mTimeCur = 0;

            if (mTargetLocked == null)
            {
                mTargetLockedInRange = false;
            }
            else
            {
                mTargetLockedCollider = mTargetLocked.collider;
                if (!mTargetLockedCollider.enabled)
                {
                    mTargetLocked = null;
                    mTargetLockedCollider = null;
                    return;
                }

                mTargetLockedSize = mTargetLockedCollider.bounds.extents.magnitude * 0.75f;
            }
        }
    }

    /// <summary>
    /// A locked target takes priority: it is returned only while in range, and otherwise null is
    /// returned. The auto-found target is used only when nothing is locked.
    /// </summary>
    public Transform targetCurInRange
    {
        get
        {
            if (mTargetLocked != null)
            {
                if (mTargetLockedInRange)
                {
                    return mTargetLocked;
                }
                else
                {
                    return null;
                }
            }

            return mTargetAutoFind;
        }
    }

    public LayerMask layerTarget
    {
        get { return mLayerTarget; }
        set { mLayerTarget = value; }
    }

    public Transform transformContainer
    {
        set { mTransform = value; }
    }

    private void Awake()
    {
        if (mTransform == null)
        {
            mTransform = GetComponent<Transform>();
        }
    }

    private void FixedUpdate()
    {
        if (mTargetLocked == null)
        {
            // The timer advances only while unlocked. With 0.4 and a fixed step of 0.02, a search
            // runs roughly every 21st or 22nd step.
            if (mTimeCur > mChkRate)
            {
                mTargetAutoFind = TargetFind();
                mTimeCur = 0;
            }
            else
            {
                mTimeCur += Time.fixedDeltaTime;
            }
        }
        else
        {
            // While locked, mTargetAutoFind keeps its last value and is not refreshed.
            TargetLockedWithinRangeEval();
        }
    }

    Transform TargetFind()
    {
        return TargetFind(mRange, mTransform.position);
    }

    /// <summary>
    /// The overlap uses pos and range, but the distances used for ranking are always measured from
    /// mTransform.
    /// </summary>
    public Transform TargetFind(float range, Vector3 pos)
    {
        Collider[] cols = Physics.OverlapSphere(pos, range, mLayerTarget);

		if(cols.Length == 0) 
        {
        	return null;
        }

		Dictionary<Transform, float> targetsInRange = new Dictionary<Transform, float>();

		// curTransform is returned only when both filters are off; the filters work from the
		// sorted dictionary instead.
		Transform curTransform = mChkClosest ? TargetEvalClosest(cols, targetsInRange) : TargetEvalFurtherest(cols, targetsInRange);

		// Line of sight takes precedence; while it is on, mParallelness is ignored.
		if(mLineOfSightChk)
		{
			Transform[] sortedTargets = SortDictionary(targetsInRange, mChkClosest);
			return LineOfSightChk(sortedTargets);
		}
		else if(mParallelness != -1)
		{
			Transform[] sortedTargets = SortDictionary(targetsInRange, mChkClosest);
			return ParallelnessChk(sortedTargets, mParallelness);
		}
		else
		{
			return curTransform;
		}
	}
	
	
	/// <summary>
	/// A dictionary has no order, so the pairs are copied into a list, sorted by distance, and only
	/// the transforms are returned.
	/// </summary>
	private Transform[] SortDictionary(Dictionary<Transform, float> dict, bool isAscending)
	{
		List<KeyValuePair<Transform, float>> myList = new List<KeyValuePair<Transform, float>>(dict);
		if(isAscending)
		{
			myList.Sort((a,b) => CompareAsc( a, b) );
		}
		else
		{
			myList.Sort((a,b) => CompareDesc( a, b) );
		}

		return myList.Select(d => d.Key).ToArray();
	}
	
	/// <summary>
	/// Equal distances compare as 0, and List.Sort is unstable, so ties may come out in any order.
	/// </summary>
	int CompareAsc(KeyValuePair<Transform, float> a, KeyValuePair<Transform, float> b)
    {
        if (a.Value > b.Value)
        {
        	return 1;
        }
        else if (a.Value < b.Value)
        {
        	return -1;
        }
        else
        {
        	return 0;
        }
    }
    
   int CompareDesc(KeyValuePair<Transform, float> a, KeyValuePair<Transform, float> b)
    {
        if (a.Value > b.Value)
        {
        	return -1;
        }
        else if (a.Value < b.Value)
        {
        	return 1;
        }
        else
        {
        	return 0;
        }
    }



    /// <summary>
    /// Returns the nearest accepted collider's transform, or null if every collider was skipped.
    /// Every accepted transform is also recorded with its squared distance.
    /// </summary>
    Transform TargetEvalClosest(Collider[] colliders, Dictionary<Transform, float> targetsInRange)
    {
        float closest = Mathf.Infinity;
		int closestIdx = -1;
        for (int i = 0; i < colliders.Length; ++i)
        {
        	// Only colliders on this same GameObject are skipped.
        	if(colliders[i].gameObject == gameObject)
        	{
        		continue;
        	}

            if (mOnTargetEval != null && mOnTargetEval(colliders[i].gameObject) == false)
            {
                continue;
            }

			Transform currentTarget = colliders[i].transform;

            float dist = (currentTarget.position - mTransform.position).sqrMagnitude;

            if (dist < closest)
            {
	    		closestIdx = i;
				closest = dist;
			}

			// A transform with two colliders in range is listed once.
			targetsInRange[currentTarget] = dist;
        }

		return closestIdx == -1 ? null : colliders[closestIdx].transform;
    }

    Transform TargetEvalFurtherest(Collider[] colliders, Dictionary<Transform, float> targetsInRange)
    {
        // Starting at negative infinity lets the first accepted collider always win the first
        // comparison.
        float furtherest = Mathf.NegativeInfinity;
		int furthestIdx = -1;
        for (int i = 0; i < colliders.Length; ++i)
        {
        	if(colliders[i].gameObject == gameObject)
        	{
        		continue;
        	}

            if (mOnTargetEval != null && mOnTargetEval(colliders[i].gameObject) == false)
            {
                continue;
            }

			Transform currentTarget = colliders[i].transform;

            float dist = (currentTarget.position - mTransform.position).sqrMagnitude;

			if(dist > furtherest)
			{
	    		furthestIdx = i;
				furtherest = dist;
			}

			targetsInRange[currentTarget] = dist;
        }

		return furthestIdx == -1 ? null : colliders[furthestIdx].transform;
    }
    
    /// <summary>
    /// The first target in sorted order with nothing on mLayerObstacles in the way wins; if all are
    /// blocked, null is returned.
    /// </summary>
    Transform LineOfSightChk(Transform[] sortedTargets)
    {
        for (int i = 0; i < sortedTargets.Length; ++i)
        {
        	Transform target = sortedTargets[i];
        	
        	if(!IsTargetObscured(target.collider))
        	{
        		return  target;
        	}
        }
        
        return null;
    }
    
    Transform ParallelnessChk(Transform[] sortedTargets, float parallelness)
    {
        for (int i = 0; i < sortedTargets.Length; ++i)
        {
        	Transform target = sortedTargets[i];
        	
        	Vector3 dir = target.position - mTransform.position;
        	// Flattening the direction means height differences don't affect the angle; a target
        	// straight overhead gives a dot product of 0.
        	dir.y = 0;
        	dir.Normalize();
        	if(Vector3.Dot(mTransform.forward, dir) > parallelness)
        	{
        		return  target;
        	}
        }
        
        return null;
    }


    void TargetLockedWithinRangeEval()
    {
        // A disabled collider ends the lock.
        if (!mTargetLockedCollider.enabled)
        {
            mTargetLocked = null;
            mTargetLockedInRange = false;
            mTargetLockedCollider = null;
            return;
        }

        mTargetLockedInRange = TargetWithinRangeEval(mTargetLocked, mTargetLockedSize);
    }

    /// <summary>
    /// The comparison is strict: with mRange 10 and radius 1.3, the target must be closer than
    /// 11.3.
    /// </summary>
    public bool TargetWithinRangeEval(Transform target, float targetRadius)
    {
        if (target == null) return false;

        Vector3 diff = target.position - mTransform.position;
        float range = mRange + targetRadius;

        if (diff.sqrMagnitude < range * range)
        {
        	if(mLineOfSightChk)
        	{
        		return !IsTargetObscured(target.collider);
        	}
        	else
        	{
            	return true;
            }
        }

        return false;
    }

    public bool TargetWithinRangeEval(Vector3 targetPos, float targetRadius)
    {
        Vector3 diff = targetPos - mTransform.position;
        float range = mRange + targetRadius;

        if (diff.sqrMagnitude < range * range)
        {
        	if(mLineOfSightChk)
        	{
        		return !IsTargetObscured(targetPos);
        	}
        	else
        	{
            	return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A static test that uses the same widened-range rule but no line-of-sight check.
    /// </summary>
    public static bool IsTargetWithinRange( Vector3 myPos, Vector3 targetPos, float targetRadius, float range)
    {
         Vector3 diff = targetPos - myPos;
        range = range + targetRadius;

        if (diff.sqrMagnitude < range * range)
        {
            return true;
        }

        return false;
    }

    bool IsTargetObscured(Collider targetCol)
    {
       return IsTargetObscured(targetCol.bounds.center);
    }

	/// <summary>
	/// Casts from this object's own collider center to the target point; any obstacle hit closer
	/// than the target counts as blocking.
	/// </summary>
	bool IsTargetObscured(Vector3 targetPos)
	{   
    	if( mLayerObstacles.value == 0)
    	{
        	return false;
        }
        
        Vector3 dir = targetPos - collider.bounds.center;

        Ray ray = new Ray(collider.bounds.center, dir);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, dir.magnitude, mLayerObstacles.value))
        {
            Debug.DrawRay(ray.origin, dir );
            return true;
        }

        return false;
    }

    private void OnDrawGizmos()
    {
        // In the editor, Awake may not have run yet, so an empty mTransform falls back to this
        // component's transform.
        Transform transformEval = mTransform == null ? transform : mTransform;

        if (enabled && mDebug)
        {
            Gizmos.color = targetCurInRange == null ? Color.red : Color.green;
            Gizmos.DrawWireSphere(transformEval.position, mRange);

            if (targetLock != null)
            {
                Gizmos.color = Color.white;
                Gizmos.DrawWireSphere(targetLock.position, mTargetLockedSize);
            }
        }
    }
}
