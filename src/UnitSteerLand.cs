/*
 * Adds ground steering to an A*-based unit. Each movement state update combines a path-following
 * force with avoidance of unwalkable nodes, nearby units and group members, all through the
 * agent's ApplyForce. Orientation comes from the SurfaceClampOrient grounder and is copied into
 * OrientationSetup in Awake and every LateUpdate. When the unit sits in an unwalkable node, its
 * rigidbody mass is raised with the distance to the nearest walkable point. A hold stance message
 * turns off idle avoidance, and subclasses override OnSteerFollowPath to change how the path is
 * followed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Pathfinding;

[RequireComponent(typeof(SurfaceClampOrient))]
[RequireComponent(typeof(OrientationSetup))]
public abstract class UnitSteerLand : UnitAstar
{
    /// <summary>
    /// Values passed to SteerFollowPathArriveDecelerate by the default OnSteerFollowPath.
    /// </summary>
    protected const float PATH_RADIUS = 50;
    protected const float PATH_FUTURE_POS = 40;

    protected SurfaceClampOrient mGrounder;
    protected OrientationSetup mOrientationSetup;


    /// <summary>
    /// Last non-zero neighbor-avoidance force, kept across frames and decayed toward zero while
    /// moving.
    /// </summary>
    Vector3 mForceAvoidance = Vector3.zero;
    /// <summary>
    /// Cleared by a hold stance message; while false, SteerAvoidWhileIdle does nothing.
    /// </summary>
    bool mSteerAvoidFlock = true;

    protected override void Awake()
    {
        base.Awake();

        mGrounder = GetComponent<SurfaceClampOrient>();
        mOrientationSetup = GetComponent<OrientationSetup>();
        mRigidbody = GetComponent<Rigidbody>();

        mOrientationSetup.baseOrientation = mGrounder.orientation;
    }

    protected virtual void LateUpdate()
    {
        mOrientationSetup.baseOrientation = mGrounder.orientation;

        if(AstarIsInUnWalkableNode(mTransform.position) == false)
        {
            mRigidbody.mass = 1f;
        }
        else
        {            
            // Mass grows with how far the unit is from walkable ground: 3.5 units from the nearest
            // walkable point gives mass 3.5, and mass never drops below 1.
            Vector3 posBlock = AstarNearestWalkablePosGet(mTransform.position);
            Vector3 force = posBlock - mTransform.position;

            mRigidbody.mass = Mathf.Max(1f, force.magnitude);
        }
    }

    public override void RotationUpdate(float rotUpd)
    {
        base.RotationUpdate(rotUpd);
        // Orientation is reapplied after each rotation update.
        mOrientationSetup.RotationApply();
    }

   
    public override object ProcessMsg(RTS_ENTITY_MSG msg, object param)
    {
        switch(msg)
        {
            case RTS_ENTITY_MSG.POSITION_GROUND_GET:
            // Only this message returns a value here; every other message returns null, which
            // subclasses pass on unchanged.
            return this.position;

            case RTS_ENTITY_MSG.STANCE_SET_HOLD:
            // The parameter must be a boxed bool. Hold true disables idle avoidance, and false
            // re-enables it.
            mSteerAvoidFlock = !((bool)param);
            break;
        }

        return null;
    }

    protected override void OnIdleUpdate()
    {
        SteerAvoidWhileIdle();
    }

    protected override void OnDestMoveUpdate()
    {
        // The path force is applied first, then the move avoidance forces.
        Vector3 steerForce = OnSteerFollowPath();

        mAgentSteer.ApplyForce(steerForce, mSteerForceMax);
        SteerAvoidWhileMove();

        if (mAgentSteer.steerPathCur != null)
        {
            float distThreshold = mAgentSteer.radius * 2f;
            if (mUnitGroup != null && mUnitGroup.Count > 0)
            {
                // Stop distance scales with group size: radius 1.5 alone gives 3, and in a group
                // of 6 it gives 9.
                distThreshold = mAgentSteer.radius * mUnitGroup.Count;
            }
            bool stopEval = mAgentSteer.EvaluateStop(mAgentSteer.steerPathCur.lastPt, distThreshold, 0.75f, mUnitGroup, mAgentSteer.radius * 3f);
            if (stopEval)
            {
                Stop();
            }
        }
    }

    protected override void OnTargetSeekUpdate()
    {
        base.OnTargetSeekUpdate();
        
        // Adjust steer by closeness to next wpt & corner
        float steerRatio = 1f;
        if (mAgentSteer.steerPathCur != null)
        {
            float distCurToEnd = Vector3.Distance(mAgentSteer.steerPathCur.lastPt, mAgentSteer.position);
            // Distance to the path end divided by radius squared, clamped to 0..1. With radius 2
            // and 2 units from the end this gives 0.5, weakening unwalkable avoidance near the
            // end.
            steerRatio = distCurToEnd / (mAgentSteer.radius * mAgentSteer.radius);
            steerRatio = Mathf.Clamp01(steerRatio);
        }

        Vector3 steerForce = OnSteerFollowPath();
        mAgentSteer.ApplyForce(steerForce, mSteerForceMax);
        SteerAvoidWhileMove(steerRatio);
    }

    protected override void OnTargetSeekHoldUpdate()
    {
        base.OnTargetSeekHoldUpdate();
        SteerAvoidWhileIdle();
    }

    protected void SteerFlee(Vector3 targetPos)
    {
        Vector3 steerFleeForce = mAgentSteer.SteerFlee(targetPos, mSteerForceMax * 0.6f);
        mAgentSteer.ApplyForce(steerFleeForce);
    }


    void SteerAvoidWhileSeek(float steerUnwalkableRatio = 1)
    {
        Vector3 steerForce = Vector3.zero;

        // Avoid static, non moving nodes
        steerForce = SteerAwayUnwalkableNode(mSteerForceMax * 0.3f);
        mAgentSteer.ApplyForce(steerForce * steerUnwalkableRatio, mSteerForceMax);

        // Avoid neighbors
        if (mUnitOthers != null && mUnitOthers.Count > 0)
        {
            float closeNeighborsDist = 4f;
            float closeNeighborsWeight = mSteerForceMax * 0.4f;
            steerForce = mAgentSteer.SteerToAvoidNeighbors(closeNeighborsDist, mUnitOthers, closeNeighborsWeight);
            steerForce.y = 0f;
            if(steerForce != Vector3.zero)
            {
                mForceAvoidance = steerForce;
            }

            // Disgregate over time
            mForceAvoidance = Vector3.Lerp(mForceAvoidance, Vector3.zero, Time.deltaTime * 0.75f);
            mAgentSteer.ApplyForce(mForceAvoidance, mSteerForceMax);

            Debug.DrawRay(mTransform.position, steerForce, Color.yellow);
            Debug.DrawRay(mTransform.position, mForceAvoidance, Color.cyan);
        }

        // Seperate from similarly pathed group
        if (mUnitGroup != null)
        {
            steerForce = mAgentSteer.SteerToAvoidCloseNeighbors(10f, mUnitGroup, mSteerForceMax * 0.3f, OnAvoidCloseNeighborsStoppedChk);
            steerForce.y = 0f;
            
            // Redirect if neighbor is stop
            if(steerForce != Vector3.zero)
            {
                steerForce += mTransform.forward * mSteerForceMax * 0.75f;
            }

            Debug.DrawRay(mTransform.position, steerForce, new Color(1, 0.9f, 1f));
            mAgentSteer.ApplyForce(steerForce, mSteerForceMax);
        }
    }

    void SteerAvoidWhileMove(float steerUnwalkableRatio = 1)
    {
        Vector3 steerForce = Vector3.zero;

        // Avoid static, non moving nodes
        steerForce = SteerAwayUnwalkableNode(mSteerForceMax * 0.35f * steerUnwalkableRatio);
        mAgentSteer.ApplyForce(steerForce, mSteerForceMax);

        // Avoid neighbors
        if (mUnitOthers != null && mUnitOthers.Count > 0)
        {
            float closeNeighborsDist = 4f;            
            float closeNeighborsWeight = mSteerForceMax * 0.4f;
            steerForce = mAgentSteer.SteerToAvoidNeighbors(closeNeighborsDist, mUnitOthers, closeNeighborsWeight); 
            steerForce.y = 0f;
            if (steerForce != Vector3.zero)
            {
                mForceAvoidance = steerForce;
            }

            // Disgregate over time
            mForceAvoidance = Vector3.Lerp(mForceAvoidance, Vector3.zero, Time.deltaTime * 0.75f);
            // Lerping by deltaTime*0.75 removes about 1.25% per frame at 60 fps, so a stored
            // avoidance push halves in roughly 55 frames once neighbors stop producing a new one.
            mAgentSteer.ApplyForce(mForceAvoidance, mSteerForceMax);

            Debug.DrawRay(mTransform.position, steerForce, Color.yellow);
            Debug.DrawRay(mTransform.position, mForceAvoidance, Color.cyan);
        }

        // Seperate from similarly pathed group
        if (mUnitGroup != null)
        {
            // Group separation uses 1.2 and 20% of max force, with y zeroed so it stays
            // horizontal.
            steerForce = mAgentSteer.FlockSeperate(mUnitGroup, 1.2f, mSteerForceMax * 0.2f);
            steerForce.y = 0f;
            mAgentSteer.ApplyForce(steerForce, mSteerForceMax);
            Debug.DrawRay(mTransform.position, steerForce.normalized * 300, Color.white);
        }
    }

    void SteerAvoidWhileIdle()
    {
        if (mSteerAvoidFlock == false)
        {
            return;
        }

        Vector3 steerForce;
        IEnumerable<UnitBase> unitsNearby;
        // Avoids mUnitOthers when it is set, otherwise all units.
        unitsNearby = mUnitOthers ?? mUnitAll;

        steerForce = mAgentSteer.SteerToAvoidWhileIdle(3f, unitsNearby, mSteerForceMax * 0.3f);
        steerForce.y = 0f;
        mAgentSteer.ApplyForce(steerForce, mSteerForceMax);

        if (mUnitOthers != null)
        {
            float closeNeighborsWeight = mSteerForceMax * 0.75f;
            // This stronger neighbor push runs only when mUnitOthers exists, at 75% of max force.
            steerForce = mAgentSteer.SteerToAvoidNeighbors(3f, unitsNearby, closeNeighborsWeight);
            steerForce.y = 0f;
            mAgentSteer.ApplyForce(steerForce, mSteerForceMax);
        }

        if (AstarIsInUnWalkableNode(mTransform.position))
        {
            // Inside an unwalkable node, the unit is pushed at full mSteerForceMax toward the
            // nearest walkable point.
            steerForce = AstarNearestWalkablePosGet(mTransform.position) - mTransform.position;            
            steerForce.Normalize();
            steerForce *= mSteerForceMax;
            mAgentSteer.ApplyForce(steerForce);
        }

        // Weak separation from every unit, at 7% of max force.
        steerForce = mAgentSteer.FlockSeperate(mUnitAll, 1.02f, mSteerForceMax * 0.07f);
        steerForce.y = 0f;
        mAgentSteer.ApplyForce(steerForce, mSteerForceMax);

    }

    bool OnAvoidCloseNeighborsChk(AgentSteer agentToCheck)
    {
        if (Vector3.Dot(mAgentSteer.forward.normalized, agentToCheck.forward.normalized) < -0.25f)
        {
            return true;
        }

        return false;
    }

    bool OnAvoidCloseNeighborsStoppedChk(AgentSteer agentToCheck)
    {
        if(agentToCheck.stop)
        {
            return true;
        }

        return false;
    }

    protected virtual Vector3 OnSteerFollowPath()
    {
        // Default path following uses a decelerating arrive at 40% of max force; soldiers and
        // squads override it.
        return mAgentSteer.SteerFollowPathArriveDecelerate(PATH_FUTURE_POS, PATH_RADIUS, mSteerForceMax * 0.4f);
    }
}
