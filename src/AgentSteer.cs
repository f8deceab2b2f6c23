/*
 * A steering agent for Unity that adds up forces from behaviour methods and turns them into motion
 * once per physics step. Callers compute a vector with a Steer* or Flock* method and pass it to
 * ApplyForce. FixedUpdate then integrates the summed acceleration divided by mass into a velocity
 * limited to speedMax, and moves the Rigidbody or the transform. It applies drag on steps that
 * received no force, eases a flat heading, and clears the acceleration. Most steering methods
 * clear the shared stop flag, which EvaluateStop and several neighbour filters read. Path
 * following keeps a segment index that SteerFollowPath advances and that LateUpdate turns into a
 * 0..1 progress value.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class AgentSteer : MonoBehaviour, IHasAgentSteer {
		/// <summary>
		/// Cap on velocity magnitude, enforced in FixedUpdate and the velocity setter; the stop
		/// tests also scale their thresholds from it (10% in SteerArriveConstant, 20% in
		/// EvaluateStop).
		/// </summary>
		[SerializeField] float mSpdMax = 2;
		[SerializeField] float mMass = 1;
		/// <summary>
		/// Body radius, summed with a neighbour's radius for separation, alignment and queuing
		/// ranges; twice this value is the collision danger distance in the avoidance methods.
		/// </summary>
		[SerializeField] float mRadius = 5;
    /// <summary>
    /// Used only on physics steps with no accumulated force; each such step removes the fraction
    /// fixedDeltaTime * mDrag of the velocity.
    /// </summary>
    [SerializeField] float mDrag;
    [SerializeField] bool mDebugAgent;
    [SerializeField] bool mDebugWander;

		Transform mTransform;
		Rigidbody mRigidbody;
		/// <summary>
		/// Integrated velocity; SteerArriveConstant and SteerQueuing also change it directly,
		/// outside FixedUpdate.
		/// </summary>
		Vector3 mVelCur = Vector3.zero;
		Vector3 mAcceleration = Vector3.zero;
		float mSpdCur;
		/// <summary>
		/// Smoothed heading in the XZ plane; it can be shorter than unit length, so most readers
		/// normalise it.
		/// </summary>
		Vector3 mForwardCur = Vector3.zero;
		/// <summary>
		/// Heading turned 90 degrees about Y; it serves as the agent's side vector.
		/// </summary>
		Vector3 mLeftCur = Vector3.zero;

		/// <summary>
		/// Starts above the 0.3 s refresh interval so the first SteerWander call picks a point at
		/// once.
		/// </summary>
		float mWanderElapsedTime = 10;
		Vector3 mWanderSteerCur = Vector3.zero;
		bool mStop;

    /// <summary>
    /// Sampling state for EvaluateStop: window time, sum of sampled velocities, sample count, last
    /// sampled position and last destination seen.
    /// </summary>
    float mElapsedTime;
    Vector3 mAvgVelocity = Vector3.zero;
    int mCount;
    Vector3 mPrevPos = Vector3.zero;
    Vector3 mPrevDest = Vector3.zero;

    public bool mDebugUnalignedAvoidance;
    /// <summary>
    /// Written by ComputeNearestApproachPositions on every candidate it evaluates, so after a
    /// threat search they hold the last pair computed, not necessarily the chosen threat's.
    /// </summary>
    Vector3 mHisPositionAtNearestApproach = Vector3.zero;
    Vector3 mOurPositionAtNearestApproach = Vector3.zero;

    public bool mDebugContainment;
    public bool mDebugPath;
    SteerPath mCurPath;
    /// <summary>
    /// Index of the waypoint that starts the segment currently followed.
    /// </summary>
    int mCurPathIdx;
    Color mPathColorDebug = Color.green;
    bool mLoop;
    /// <summary>
    /// Refreshed in LateUpdate from the path's own distance calculation.
    /// </summary>
    float mPathProgress01;

		public float radius {
			get {
				return mRadius;
			}
		}

		public float mass {
			get {
				return mMass;
			}
			set {
				mMass = value;
			}
		}

		/// <summary>
		/// The setter passes the new value through Util.VectorLimit with speedMax as the limit,
		/// like FixedUpdate does.
		/// </summary>
		public Vector3 velocity {
			get {
				return mVelCur;
			}
			set {
				mVelCur = value;
				Util.VectorLimit(ref mVelCur, mSpdMax);
			}
		}

		public Vector3 acceleration {
			get {
				return mAcceleration;
			}
		}

		public Vector3 position {
			get {
				return mTransform.position;
			}
		}

		public float speedCur {
			get {
				return mSpdCur;
			}
		}

		public float speedMax {
			get {
				return mSpdMax;
			}
			set {
				mSpdMax = value;
			}
		}

		public Vector3 forward {
			get {
				return mForwardCur;
			}
		}

		public Vector3 side {
			get {
				return mLeftCur;
			}
		}

		public float drag {
			get {
				return mDrag;
			}
			set {
				mDrag = value;
			}
		}

		/// <summary>
		/// Returns this, which satisfies IHasAgentSteer so collections of agents or of wrapper
		/// objects can be scanned the same way.
		/// </summary>
		public AgentSteer agentSteer {
      get {
				return this;
			}
    }

    /// <summary>
    /// Hides Component.transform with the cached reference, which is null until Awake has run.
    /// </summary>
    public Transform transform {
			get {
				return mTransform;
			}
    }

    /// <summary>
    /// Acts only on a real change; clearing the flag restarts EvaluateStop's sampling window, while
    /// setting it leaves the samples untouched.
    /// </summary>
    public bool stop {
      get {
				return mStop;
      }
      set {
				if(value != mStop) {
					if(value == false) {
						mElapsedTime = 0;
						mCount = 0;
						mAvgVelocity = Vector3.zero;
					}
					mStop = value;
				}
      }
    }

  	/// <summary>
  	/// Agents start stopped, so stop stays true until a steering method, PathSet or EvaluateStop
  	/// clears it; the Rigidbody is optional.
  	/// </summary>
  	void Awake() {
			mTransform = GetComponent<Transform>();
			mRigidbody = GetComponent<Rigidbody>();
			mPathColorDebug = ColorHSV.GetRandomColor(0, 180);
			stop = true;
  	}

  	void FixedUpdate() {
			// Euler step: force (4,0,0), mass 2 and fixedDeltaTime 0.02 add (0.04,0,0) to the
			// velocity.
			mVelCur += mAcceleration / mMass * Time.fixedDeltaTime;
			Util.VectorLimit(ref mVelCur, mSpdMax);
			// With a Rigidbody the physics engine moves the body; without one the position is
			// stepped directly.
			if(mRigidbody != null) {
				mRigidbody.velocity = mVelCur;
			}
			else {
				mTransform.position += mVelCur * Time.fixedDeltaTime;
			}

      // The drag below changes mVelCur after movement has been applied, so it takes effect on the
      // next step.
      if(mAcceleration == Vector3.zero) {
        Vector3 dragVect = -mVelCur * Time.fixedDeltaTime * mDrag;
        // If the drag step would be larger than the velocity itself (fixedDeltaTime * mDrag above
        // 1), the velocity is zeroed rather than reversed; with mDrag 10 and a step of 0.02, each
        // step removes 20%.
        if(dragVect.sqrMagnitude > mVelCur.sqrMagnitude) {
          mVelCur = Vector3.zero;
        }
        else {
          mVelCur += dragVect;
        }
      }

			// Only the XZ direction is kept, and it is not renormalised after y is zeroed. The
			// lerp moves about 4% of the way per 0.02 s step, and a zero velocity makes the
			// heading decay toward zero.
			Vector3 flatForward = mVelCur.normalized;
			flatForward.y = 0;
			mForwardCur = Vector3.Lerp(mForwardCur, flatForward, Time.fixedDeltaTime * 2);
			// A -90 degree turn about Y maps forward (0,0,1) to (-1,0,0), the left side in Unity's
			// frame.
			mLeftCur = Quaternion.Euler(0, -90, 0) * mForwardCur;

      if(mDebugAgent) {
        Debug.DrawRay(mTransform.position, mVelCur.normalized * 150, Color.yellow);
        Debug.DrawRay(mTransform.position, mAcceleration.normalized * 300, Color.red);
      }

			mSpdCur = mVelCur.magnitude;
			
			// Forces count for one step only, so behaviours must be applied again before every
			// FixedUpdate.
			mAcceleration = Vector3.zero;
  	}

		void LateUpdate() {
			// Runs after the frame's movement, so progress reflects the latest position.
			UpdateSteerPathProgress();
		}

		public void ApplyForce(Vector3 force) {
			// Unbounded: forces simply add up until FixedUpdate consumes them.
			mAcceleration += force;
		}

    /// <summary>
    /// Applies the force.
    /// </summary>
    /// <returns><c>true</c>, if force was applied, <c>false</c> otherwise.</returns>
    /// <param name="forceToAdd">Force to add.</param>
    /// <param name="maxForce">Max force.</param>
    public bool ApplyForce(Vector3 forceToAdd, float maxForce) {
      // The budget is maxForce minus the magnitude already accumulated. Example: current 3 and max
      // 5 leave 2, so a force of length 4 is cut to length 2 and true is returned. True means the
      // budget is now used up; false means the whole force fitted.
      float curForceMag = mAcceleration.magnitude;
      float forceAvailable = maxForce - curForceMag;
      if(forceAvailable <= 0) {
         return true;
      }
      float forceMagToAdd = forceToAdd.magnitude;
      if(forceMagToAdd <= forceAvailable) {
        mAcceleration += forceToAdd;
      }
      else {
        mAcceleration += forceToAdd.normalized * forceAvailable;
        return true;
      }
      return false;
    }

		public Vector3 SteerSeek(Vector3 dest, float factor = 1) {
			// The desired velocity is the raw offset, not scaled to speedMax, so the pull grows
			// with distance until Util.VectorLimit caps it at factor.
			Vector3 desiredVel = dest - mTransform.position;
			Vector3 steer = desiredVel - mVelCur;
			Util.VectorLimit(ref steer, factor);
      stop = false;
			return steer;
		}

		public Vector3 SteerSeekConstant(Vector3 dest, float factor = 1) {
			// Aims at full speed toward dest; when the velocity is already within 0.1 of that
			// (squared length below 0.01), it returns zero and leaves stop as it is.
			Vector3 desiredVel = (dest - mTransform.position).normalized * mSpdMax;
			Vector3 steer = desiredVel - mVelCur;
			if(steer.sqrMagnitude < 0.01f) {
				return Vector3.zero;
			}
			else {
				// The result always has length factor, whatever the size of the velocity error.
				steer = steer.normalized * factor;
        stop = false;
				return steer;
			}
		}

		public Vector3 SteerFlee(Vector3 targetToFleeFrom, float factor = 1) {
			// The away vector is the raw offset from the target, so the urge to flee grows with
			// distance before the limit by factor.
			Vector3 curToTargetVel = mTransform.position - targetToFleeFrom;
			Vector3 steer = curToTargetVel - mVelCur;
			Util.VectorLimit(ref steer, factor);
      stop = false;
			return steer;
		}

		public Vector3 SteerAvoid(Vector3 targetToAvoid, float offsetAhead, float factor = 1) {
			// Builds a probe point offsetAhead along the velocity direction and pushes from the
			// target toward that point.
			Vector3 vel = mTransform.position + mVelCur.normalized * offsetAhead;
			Vector3 steer = vel - targetToAvoid;
			Util.VectorLimit(ref steer, factor);
			stop = false;
			return steer;
		}

		public Vector3 SteerPursue(AgentSteer targetToPursue, float timeAhead, float factor = 1) {
			// Look-ahead is min(distance / speedCur, timeAhead): distance 10 and speed 2 give 5,
			// capped to 3 when timeAhead is 3. At zero speed with a nonzero distance the ratio is
			// infinite, so timeAhead is used.
			float dist = Vector3.Distance(targetToPursue.mTransform.position, mTransform.position);
			float t = dist / speedCur;
			float lookAheadTime = t > timeAhead ? timeAhead : t;
			Vector3 targetPos = targetToPursue.PredictFuturePosition(lookAheadTime);
			stop = false;
			return SteerSeek(targetPos, factor);
		}

		public Vector3 SteerEvade(AgentSteer targetToEvade, float timeAhead, float factor = 1) {
			// Same look-ahead rule as SteerPursue, but flees from the predicted point.
			float dist = Vector3.Distance(targetToEvade.mTransform.position, mTransform.position);
			float t = dist / speedCur;
			float lookAheadTime = t > timeAhead ? timeAhead : t;
			Vector3 targetPos = targetToEvade.PredictFuturePosition(lookAheadTime);
			stop = false;
			return SteerFlee(targetPos, factor);
		}

		/// <summary>
		/// This behaviours makes the  agent slow and smoothly come to a stop right at the point of dest.
		/// </summary>
		/// <returns>The arrive.</returns>
		/// <param name="dest">Destination.</param>
		/// <param name="factor">Factor.</param>
		public Vector3 SteerArriveDecelerate(Vector3 dest, float factor = 1) {
			// Compares the velocity's length with the remaining distance. When velocity is longer
			// (speed 3, distance 2), the reverse velocity is returned as a brake. The stop flag is
			// never touched here.
			Vector3 toTarget = dest - mTransform.position;
			if(mVelCur.sqrMagnitude > toTarget.sqrMagnitude) {
      	return -mVelCur;
			}
			else {
				Vector3 steer = toTarget - mVelCur;
			  Util.VectorLimit(ref steer, factor);
        return steer;
			}
		}

		/// <summary>
		/// Moves the agent in a constant velocity, slowing down right before the radius of stopping.
		/// </summary>
		/// <returns>The arrive constant.</returns>
		/// <param name="dest">Destination.</param>
		/// <param name="stoppingRadius">Stopping radius.</param>
		/// <param name="factor">Factor.</param>
		public Vector3 SteerArriveConstant(Vector3 dest, float stoppingRadius, float factor = 1) {
			Vector3 toTarget = dest - mTransform.position;
			// The desired vector has length factor rather than speedMax.
			Vector3 desiredForce = toTarget.normalized * factor;
			Vector3 steer = desiredForce - mVelCur;
			float dist = toTarget.magnitude;
			// Inside stoppingRadius, steer, velocity and speed are all scaled by dist /
			// stoppingRadius: distance 1 in a radius of 4 multiplies them by 0.25. The agent
			// counts as stopped once speed falls below 10% of speedMax.
			if(dist < stoppingRadius) {
				float percentage = dist / stoppingRadius;
				steer *= percentage;
				mVelCur *= percentage;
				mSpdCur *= percentage;
        if(mSpdCur < 0.1f * mSpdMax) {
          stop = true;
        }
        else {
          stop = false;
        }
			}
      else {
        stop = false;
      }
			return steer;
		}

		public Vector3 SteerWander(float forwarPt, float radius, float wanderChg, float factor = 1) {
			// Centre of the wander circle, forwarPt along the current velocity direction, relative
			// to the agent.
			Vector3 curLocalPt = mVelCur.normalized * forwarPt;

			// A new random circle point is chosen at most every 0.3 s of Time.deltaTime, so the
			// timer depends on how often this is called.
			if(mWanderElapsedTime > 0.3f) {
				// The integer overload yields a whole number from 0 to 359, which is passed as is
				// to Mathf.Cos and Mathf.Sin.
				float randomDeg = UnityEngine.Random.Range(0, 360);
				Vector3 randomCirclePt = Vector3.forward * radius;
				randomCirclePt.z = radius * Mathf.Cos(randomDeg);
				randomCirclePt.x = radius * Mathf.Sin(randomDeg);
				// The held result is an offset relative to the agent (circle centre plus circle
				// point) times factor, and it is returned unchanged until the next refresh.
				mWanderSteerCur = (curLocalPt + randomCirclePt) * factor;
				mWanderElapsedTime = 0;
			}
			else {
				mWanderElapsedTime += Time.deltaTime;
			}

      if(mDebugWander) {
				Debug.DrawLine(mTransform.position + curLocalPt, mTransform.position + mWanderSteerCur.normalized, Color.yellow);
      }
			stop = false;
			return mWanderSteerCur;
		}

		public bool EvaluateStop<T>(Vector3 curDest, float destRange, float idlingDuration, IEnumerable<T> agents, float chkRange) where T : IHasAgentSteer {
			// A new destination cancels a previous stop so the agent moves again.
			if(mPrevDest != curDest) {
				stop = false;
				mPrevDest = curDest;
			}

			if(mStop) {
				return true;
			}

			// Neighbour filter: only agents that have already stopped count.
			Func<AgentSteer, bool> OnAgentChk = (curAgent) => {
				return curAgent.stop == true;
			};

			// Idling is judged only near the destination or when a stopped neighbour is within
			// chkRange; otherwise the agent is marked moving at once.
			if(!IsTargetInRange(curDest, destRange) && !NeighbourRangeChk<T>(agents, chkRange, OnAgentChk)) {
				stop = false;
				return false;
			}

			float vel = 0;
      // At the end of a window of idlingDuration, the mean of the sampled speeds is tested.
      // Example: speedMax 5 gives threshold 1, so a mean of 0.6 stops the agent and discards
      // pending force. The closing call adds no sample, and the window restarts either way.
      if(mElapsedTime >= idlingDuration) {
				Vector3 avgVelocity = mAvgVelocity / mCount;
                vel = avgVelocity.magnitude;
				float threshold = 0.2f * mSpdMax;
                if(vel < threshold) {
					mAcceleration = Vector3.zero;
					stop = true;
				}
				else {
					stop = false;
				}
				mCount = 0;
				mElapsedTime = 0;
				mAvgVelocity = Vector3.zero;
			}
      else {
        mElapsedTime += Time.deltaTime;
				// Velocity is measured from the position change since the last sample, not from
				// mVelCur, so blocked movement reads as slow.
				Vector3 currVelocity = (mTransform.position - mPrevPos) / Time.deltaTime;
				mAvgVelocity += currVelocity;
				mPrevPos = mTransform.position;
				mCount++;
			}
			return mStop;
  }

    public Vector3 SteerToAvoidCloseNeighbors<T>(float minSeparationDistance, IEnumerable<T> othersContainer, float maxForce, Func<AgentSteer, bool> OnAgentChk = null) where T : IHasAgentSteer {
      // Returns on the first neighbour found too close, so iteration order decides which one is
      // answered.
      foreach(IHasAgentSteer obs in othersContainer) {
        AgentSteer other = obs.agentSteer;
        if(other != this && other != null) {
          if(other.transform == null) {
            // Pauses the editor when a neighbour has no transform.
            Debug.Break();
          }
          float sumOfRadii = mRadius + other.radius;
          // With minSeparationDistance 0 this triggers as soon as the two radii overlap.
          float combinedMinSep = minSeparationDistance + sumOfRadii;
          Vector3 offset = mTransform.position - other.position;
          float currSepDist = offset.magnitude;

          // A null filter means every neighbour is considered.
          if(null != OnAgentChk && !OnAgentChk(other)) {
						continue;
					}

          if(currSepDist < combinedMinSep) {
            Vector3 lateral;
            Vector3 perpendicularPt = Util.VectorPerpendicularComponent(offset, forward);
            // Pushes along the part of the offset that is perpendicular to our heading, at full
            // maxForce.
            lateral = perpendicularPt.normalized;

            if(mDebugUnalignedAvoidance) {
              Debug.DrawRay(mTransform.position, offset, Color.yellow);
              Debug.DrawRay(mTransform.position, forward, Color.green);
              Debug.DrawRay(mTransform.position, lateral, Color.red);
            }
            return lateral * maxForce;
          }
        }
      }
      return Vector3.zero;
    }

    AgentSteer FindCollisionThreat<T>(IEnumerable<T> othersContainer, float minTimeToCollision, float collisionDangerThreshold, out Vector3 ourNearestApproach, out Vector3 threatNearestApproach, bool ignoreStoppedAgents = true) where T : IHasAgentSteer {
      AgentSteer threat = null;

      // Reset before each search so DebugAvoidance sees zero when no candidate is evaluated.
      mHisPositionAtNearestApproach = Vector3.zero;
      mOurPositionAtNearestApproach = Vector3.zero;

      float minTime = minTimeToCollision;
      threatNearestApproach = new Vector3();
      ourNearestApproach = new Vector3();
      foreach(IHasAgentSteer obs in othersContainer) {
        AgentSteer other = obs.agentSteer;
        if(other == this) continue;

        // Only checks the agents that are not stopped (not collidable).
        if(ignoreStoppedAgents && other.stop) {
          continue;
        }

        float time = PredictNearestApproachTime(other);

        // range = distance between ourNearestApproach and threatNearestApproach
        if(time >= 0 && time < minTime) {
          float range = ComputeNearestApproachPositions(other, time);
          if(range < collisionDangerThreshold) {
            minTime = time;
            threat = other;
            threatNearestApproach = mHisPositionAtNearestApproach;
            ourNearestApproach = mOurPositionAtNearestApproach;
          }
        }
      }
      return threat;
    }

    public Vector3 SteerToAvoidWhileIdle<T>(float minTimeToCollision, IEnumerable<T> others, float maxForce) where T : IHasAgentSteer {			
      Vector3 ourPt, hisPt;
      // Threshold is two of our radii, treating the other agent as our own size.
      AgentSteer threat = FindCollisionThreat(others, minTimeToCollision, 2 * mRadius, out ourPt, out hisPt);

      if(threat == null) {
        return Vector3.zero;
      }

      Vector3 hisFwd = threat.forward.normalized;
      Vector3 offset = mTransform.position - threat.position;
      // The push moves away from the threat's line of travel, along the offset part perpendicular
      // to the threat's heading, at maxForce.
      Vector3 lateral = Util.VectorPerpendicularComponent(offset, hisFwd).normalized * maxForce;

      if(mDebugUnalignedAvoidance) {
        Debug.DrawRay(mTransform.position, hisFwd, Color.cyan);
        Debug.DrawRay(threat.position, offset, Color.white);
        Debug.DrawRay(mTransform.position, lateral, Color.green);
      }
      return lateral;
    }

    public Vector3 SteerToAvoidNeighbors<T>(float minTimeToCollision, IEnumerable<T> others, float maxForce) where T : IHasAgentSteer {			
      Vector3 avoidance = Vector3.zero;
      // Overlapping neighbours take priority over predicted collisions.
      Vector3 avoidanceFromCloseNeighbors = SteerToAvoidCloseNeighbors(0, others, maxForce);
      if(avoidanceFromCloseNeighbors != Vector3.zero) {
        return avoidanceFromCloseNeighbors;
      }

      float steerDir = 0;
      Vector3 ourPt, hisPt;
      AgentSteer threat = FindCollisionThreat(others, minTimeToCollision, 2 * mRadius, out ourPt, out hisPt);
      if(threat != null) {
        Vector3 ourFwd = forward.normalized;
        Vector3 hisFwd = threat.forward.normalized;
        float cosAngle = Vector3.Dot(ourFwd, hisFwd);

        // About cos 45 degrees; headings are grouped as roughly opposite, roughly parallel or
        // crossing.
        float cosAngIdentical = 0.707f;

        // We're not in the same direction as the threat.
        if(cosAngle < -cosAngIdentical) {
          // Head-on: steer away from the side on which the threat's predicted point lies; a point
          // on our left (positive projection) gives steerDir -1, a push to the right.
          Vector3 offset = hisPt - mTransform.position;
          float proj = Vector3.Dot(offset, side);
          steerDir = proj > 0 ? -1 : 1;
        }
        else if(cosAngle > cosAngIdentical) {
          // Parallel: the threat's current position decides the side.
          Vector3 offset = threat.position - mTransform.position;
          float proj = Vector3.Dot(offset, side);
          steerDir = proj > 0 ? -1 : 1;
        }
        else if(threat.speedCur <= speedCur) {
          float proj = Vector3.Dot(side, threat.velocity);
          steerDir = proj > 0 ? -1f : 1f;
        }
        // side may be shorter than unit length, so the push can be smaller than maxForce.
        avoidance = side * steerDir * maxForce;
      }
      return avoidance;
    }

	  /// <summary>
		/// I think this solves the problem close to perfectly.
		/// Read the https://gamedev.stackexchange.com/questions/18634/explanation-of-math-behind-obstacle-avoidance
		/// Find the time that the two agents will be closest.
		/// Find the closest approach.
		/// Based on the approach, determine next course of action.
		/// </summary>
		float ComputeNearestApproachPositions(AgentSteer other, float time) {
			// Extrapolates with the smoothed heading times speed, which can differ from velocity
			// while the heading is still easing.
			Vector3 displacement = forward * speedCur * time;
      Vector3 otherDisplacement = other.forward * other.speedCur * time;
			
			Vector3 ourPos = mTransform.position + displacement;
			Vector3 threatPos = other.position + otherDisplacement;
			mOurPositionAtNearestApproach = ourPos;
			mHisPositionAtNearestApproach = threatPos;
			return Vector3.Distance(ourPos, threatPos);
		}
    
    
    float PredictNearestApproachTime(AgentSteer other) {
			// Closest approach time is dot(unit relative velocity, our position minus theirs) /
			// relative speed. Example: we stand at the origin, they are at (10,0,0) moving
			// (-2,0,0): relative speed 2, dot 10, time 5. Equal velocities return 0.
			Vector3 relVelocity = velocity;
			Vector3 otherRelVelocity = other.velocity;
			Vector3 relVelocitySub = otherRelVelocity - relVelocity;
			float rVelocityMag = relVelocitySub.magnitude;
			if(rVelocityMag == 0) {
				return 0;
			}
			Vector3 unitRelVelocity = relVelocitySub / rVelocityMag;
			Vector3 relPositionOfCenter = mTransform.position - other.position;
			float projOfCenterOnVelocity = Vector3.Dot(unitRelVelocity, relPositionOfCenter);
			return projOfCenterOnVelocity / rVelocityMag;
		}
    
    void DebugAvoidance() {
      if(!mDebugUnalignedAvoidance) {
        return;
      }
			// Gizmos calls only draw when run from a gizmo drawing callback; a zero pair means
			// nothing was recorded.
			if(mOurPositionAtNearestApproach != Vector3.zero || mHisPositionAtNearestApproach != Vector3.zero) {
				Gizmos.color = new Color(1, 1, 0);
				Gizmos.DrawWireSphere(mOurPositionAtNearestApproach, mRadius);
				Gizmos.color = new Color(1, 0, 0);
				Gizmos.DrawLine(mTransform.position, mHisPositionAtNearestApproach);
			}
    }

    public Vector3 SteerContainment(float len, float sideLen, float rayRadius, LayerMask layer, float factor = 1) {
      if(len == 0 || sideLen == 0) {
        return Vector3.zero;
      }
      

      // Feelers sit 75 degrees to each side of the transform's forward; sideLen only scales x and
      // z before normalising, so it sets the angle's vector, not its direction.
      float horAngRadians = 75 * Mathf.Deg2Rad;
      float x = sideLen * Mathf.Sin(horAngRadians);
      float z = sideLen * Mathf.Cos(horAngRadians);

      Vector3 dir1 = mTransform.TransformDirection(new Vector3(-x, 0, z));
      Vector3 dir2 = mTransform.TransformDirection(new Vector3(x, 0, z));
      dir1.Normalize();
      dir2.Normalize();

      Vector3 ourPt = mTransform.position;
      // The centre ray uses the transform's rotation, not the smoothed heading.
      Ray horRay = new Ray(ourPt, transform.forward);
      Ray left = new Ray(ourPt, dir1);
      Ray right = new Ray(ourPt, dir2);
      
      if(mDebugContainment) {
        Debug.DrawRay(horRay.origin, mTransform.forward * len, Color.yellow);
        Debug.DrawRay(left.origin, dir1 * sideLen, Color.yellow);
        Debug.DrawRay(right.origin, dir2 * sideLen, Color.yellow);
      }

      // Checked in the order left, right, forward; the first hit decides the result. Side feelers
      // reach sideLen and the forward ray reaches len.
      Ray[] rays = new Ray[] {left, right, horRay};
      for(int i=0; i<rays.Length; ++i) {
        RaycastHit hit;
        bool ret;
        float distToTest = (i == rays.Length - 1 ? len : sideLen);
        if(rayRadius > 0) {
          ret = Physics.SphereCast(rays[i], rayRadius, out hit, distToTest, layer.value);
        }
        else {
          ret = Physics.Raycast(rays[i], out hit, distToTest, layer.value);
        }
        if(ret) {
          // Steers along the part of the surface normal perpendicular to our velocity, normalised
          // and scaled by factor.
          Vector3 steer = Util.VectorPerpendicularComponent(hit.normal, mVelCur.normalized);
          steer.Normalize();
          if(mDebugContainment) {
            Debug.DrawRay(hit.point, hit.normal * 10, Color.cyan);
            Debug.DrawRay(ourPt, steer * 10, Color.red);
          }
          return steer * factor;
        }
      }
      return Vector3.zero;
    }

  public Vector3 SteerQueuing<T>(IEnumerable<T> crowds, float radius, float cosAng) where T : IHasAgentSteer {
    Vector3 steer = Vector3.zero;
    float ourSpd = speedCur;

    // Large starting value so the first qualifying agent is always taken.
    float maxSpdWithin = 100000;
    AgentSteer maxSpdWithinAgent = null;

    foreach(IHasAgentSteer obs in crowds) {
      AgentSteer other = obs.agentSteer;
      if(other == this || other.stop) {
        continue;
      }

      float combinedRadius = other.radius + mRadius;
      // Picks the slowest moving agent inside the combined radius and the front cone that we
      // outpace by more than 5%. Example: at speed 2 with agents at 1.5 and 1.0 ahead, the 1.0
      // agent is chosen.
      if(RangeChk(other.position, combinedRadius, cosAng)) {
        if(ourSpd > other.speedCur * 0.95f && other.speedCur < maxSpdWithin) {
          maxSpdWithin = other.speedCur;
          maxSpdWithinAgent = other;
        }
      }
    }

    if(maxSpdWithinAgent != null) {
      // Aims at half the leader's velocity.
      steer = maxSpdWithinAgent.velocity * 0.5f - mVelCur;
      if(mDebugContainment) {
        Debug.DrawRay(mTransform.position, steer, Color.red);
      }
    }

    Debug.DrawRay(mTransform.position, mForwardCur * radius, Color.yellow);
    
    // The steer changes velocity immediately and is also added to the pending force, so
    // FixedUpdate integrates it again; radius only sizes the debug ray.
    mVelCur += steer;
    mSpdCur = mVelCur.magnitude;
    mAcceleration += steer;
    return steer;
  }

	public Vector3 SteerFollowWall(float len, float sideLen, LayerMask layer, float factor = 1) {
		if(len == 0 || sideLen == 0) {
			return Vector3.zero;
		}

		// At 90 degrees the feelers point straight left and right of the transform.
		float horAngRadians = 90 * Mathf.Deg2Rad;
		float x = sideLen * Mathf.Sin(horAngRadians);
		float z = sideLen * Mathf.Cos(horAngRadians);

		Vector3 dir1 = mTransform.TransformDirection(new Vector3(-x, 0, z));
		Vector3 dir2 = mTransform.TransformDirection(new Vector3(x, 0, z));
		dir1.Normalize();
		dir2.Normalize();

		Vector3 ourPt = mTransform.position;
		// Side feelers start at a point len ahead along the smoothed heading; the forward ray
		// starts at the agent.
		Vector3 head = ourPt + forward * len;
		Ray horRay = new Ray(ourPt, mTransform.forward);
		Ray left = new Ray(head, dir1);
		Ray right = new Ray(head, dir2);
		
    if(mDebugContainment) {
			Debug.DrawRay(horRay.origin, mTransform.forward * len, Color.yellow);
			Debug.DrawRay(left.origin, dir1 * sideLen, Color.yellow);
			Debug.DrawRay(right.origin, dir2 * sideLen, Color.yellow);
    }

    Ray[] rays = new Ray[] {left, right, horRay};
    for(int i=0; i<rays.Length; ++i) {
			RaycastHit hit;
			if(Physics.Raycast(rays[i], out hit, (i == rays.Length - 1 ? len : sideLen), layer.value)) {
				// The seek target is the hit point pushed out along the surface normal by twice
				// sideLen, approached at constant strength.
				Vector3 backOff = hit.point + hit.normal * (sideLen) * 2;
				if(hit.distance < len * 0.6f) {
					float diff = len - hit.distance;
					Vector3 outDist  = rays[i].direction * diff;
					Vector3 backOff2 = Vector3.Reflect(outDist, hit.normal);
					Debug.DrawLine(hit.point, hit.point + backOff2, Color.red);
				}
        if(mDebugContainment) {
					Debug.DrawLine(hit.point, backOff, Color.cyan);
				}
				return SteerSeekConstant(backOff, factor);
      }
    }
    return Vector3.zero;
  }

	public Vector3 SteerFollowWallSphere(float len, float offset, float rad, LayerMask layer, float factor = 1) {
		Vector3 ourPt = mTransform.position;

		// Probes a sphere len ahead along the current velocity direction.
		Vector3 predictPt = ourPt + mVelCur.normalized * len;
		Collider[] cldrs = Physics.OverlapSphere(predictPt, rad, layer.value);
		float dist = float.PositiveInfinity;
		int minIdx = 0;
		for(int i=0; i<cldrs.Length; ++i) {
			// The nearest collider is chosen by its transform position's distance to the agent,
			// not to the probe point.
			float currDist = Vector3.Distance(cldrs[i].transform.position, mTransform.position);
			if(currDist < dist) {
				dist = currDist;
				minIdx = i;
			}
		}
	
		if(cldrs.Length == 0) {
			return Vector3.zero;
		}
		
		// When the probe point is inside the bounds, this returns the probe point itself, so the
		// offset direction is zero and the target is that point.
		Vector3 hitClosestPt = cldrs[minIdx].ClosestPointOnBounds(predictPt);
		// The target lies offset units from the collider surface toward the probe point.
		Vector3 target = hitClosestPt + (predictPt - hitClosestPt).normalized * offset;

		if(mDebugContainment) {
			Debug.DrawLine(hitClosestPt, target, Color.cyan);
		}

		return SteerSeekConstant(target, factor);
	}

	public Vector3 FlockAlignment<T>(IEnumerable<T> agentContainer, float radiusMultiplier, float factor) where T : IHasAgentSteer {
		Vector3 average = Vector3.zero;
		int count = 0;
		foreach(IHasAgentSteer obs in agentContainer) {
			AgentSteer other = obs.agentSteer;
			if(other == this || other.stop) {
				continue;
			}
			// Only moving agents within the scaled sum of radii and inside a cone of cos 0.81
			// (about 36 degrees) contribute their headings.
			float radius = (other.radius + mRadius) * radiusMultiplier;
			if(RangeChk(other.position, radius, 0.81f)) {
				average += other.forward;
				count++;
			}
		}
		average /= (float) count;
		average.Normalize();
		Debug.DrawRay(mTransform.position, average * 100, Color.yellow);
		return average * factor;
	}

	public Vector3 FlockCohesive(IEnumerable<AgentSteer> agents, float radius, float factor) {
		Vector3 desired = Vector3.zero;
		Vector3 average = Vector3.zero;
		int count = 0;
		foreach(AgentSteer other in agents) {
			if(other == this) {
				continue;
			}
			// Squared distances avoid a square root; stopped agents are included here.
			float dist = (mTransform.position - other.position).sqrMagnitude;
			if(dist < radius * radius) {
				average += other.position;
				count++;
			}
		}
		// Direction toward the centroid of neighbours inside radius, normalised and times factor.
		average /= (float) count;
		desired = average - mTransform.position;
		desired.Normalize();
		return desired * factor;
	}

	/// <summary>
	/// Computes the average direction between the agents within its radius.
	/// Neighbouring agents radius are checked against its radius multiplier.
	/// </summary>
	/// <returns>The seperate.</returns>
	/// <param name="agentContainer">Agent container.</param>
	/// <param name="radiusMultiplier">Radius multiplier.</param>
	public Vector3 FlockSeperate<T>(IEnumerable<T> agentContainer, float radiusMultiplier, float factor = 1) where T : IHasAgentSteer {
		Vector3 avg = Vector3.zero;
		int count = 0;
		foreach(IHasAgentSteer obs in agentContainer) {
			AgentSteer other = obs.agentSteer;
			if(other == this) {
				continue;
			}
			Vector3 diffPos = mTransform.position - other.position;
			float sqrMag = diffPos.sqrMagnitude;
			float nghbrRad = (other.radius + mRadius) * radiusMultiplier;
			// The boundary is inclusive, and stopped agents count too.
			if(sqrMag <= nghbrRad * nghbrRad) {
				// diff / squared length is a direction with length 1 / distance, so a neighbour at
				// 2 contributes 0.5 and one at 4 only 0.25.
				avg += diffPos / sqrMag;
				count++;
			}
		}
		// With no neighbours the result stays zero.
		if(count > 0) {
			avg /= (float) count;
			avg.Normalize();
		}
		return avg * factor;
	}

  public SteerPath steerPathCur {
		get {
	      return mCurPath;
		}
	}

  public Vector3 steerPathNxtDst {
		get {
			// Without looping the index is clamped to the last waypoint (idx 3 of 4 stays 3); with
			// looping it wraps through Util.IncrementWrap. A path must be set first.
			int idx = mCurPathIdx + 1;
			if(!mLoop) {
				idx = Mathf.Clamp(idx, 0, mCurPath.paths.Length - 1);
			}
			else {
        idx = Util.IncrementWrap(mCurPathIdx, mCurPath.paths.Length - 1);
			}
			return mCurPath.paths[idx];
		}
	}
    
  /// <summary>
  /// Sets the path, a boolean to loop and find closest path or strickly traverse the path from 0 index.
  /// </summary>
  /// <param name="curPath">Current path.</param>
  /// <param name="loop">If set to <c>true</c> loop.</param>
  /// <param name="getClosestPath">If set to <c>true</c> get closest path.</param>
  public void PathSet(SteerPath curPath, bool loop, bool getClosestPath) {
		// A null path clears the current path and returns early, leaving index, loop and stop as
		// they were.
		mCurPath = curPath;
    if(mCurPath == null) {
      return;
    }
    // Gives the path this agent's random debug colour.
    mCurPath.debugColor = mPathColorDebug;
    if(getClosestPath) {
			mCurPathIdx = mCurPath.GetClosestPath(mTransform.position, loop);
    }
		else {
			mCurPathIdx = 0;
		}
		mLoop = loop;
		// A new path resumes movement.
		stop = false;
	}

	public void ResetIndex() {
		// Leaves the loop setting and the stop flag unchanged.
		mCurPathIdx = 0;
	}

	public float PathTravelled01Get() {
		return mPathProgress01;
	}

	public Vector3 SteerFollowPathArriveDecelerate(float futureDist, float pathRadius, float factor = 1) {
		if(mCurPath == null) {
			return Vector3.zero;
		}

		Vector3[] paths = mCurPath.paths;
		// From the start of the second-to-last segment onward, the agent arrives at the final
		// waypoint. With 5 points, index 3 switches to arriving at point 4.
		if(mCurPathIdx >= paths.Length - 2) {
			return SteerArriveDecelerate(paths[paths.Length - 1], factor);
		}
		return SteerFollowPath(futureDist, pathRadius, factor);
	}

  public Vector3 SteerFollowPathArriveConstant(float futureDist, float pathRadius, float stoppingRadius, float factor = 1) {
		if(mCurPath == null) {
			return Vector3.zero;
		}

		Vector3[] paths = mCurPath.paths;
		if(mCurPathIdx >= paths.Length - 2) {
			return SteerArriveConstant(paths[paths.Length - 1], stoppingRadius, factor);
		}
		return SteerFollowPath(futureDist, pathRadius, factor);
	}

	public Vector3 SteerFollowPath(float futureDist, float radius, float factor = 1) {
		if(mCurPath == null) {
			return Vector3.zero;
		}

		Vector3[] paths = mCurPath.paths;
		
    // The look-ahead point is futureDist along the velocity; at zero velocity it is the agent's
    // own position.
    Vector3 forwardDir = mVelCur;
    forwardDir.Normalize();
		forwardDir *= futureDist;
		Vector3 target = mTransform.position + forwardDir;

    Vector3 seek = Vector3.zero;

    int nxtPathIdx = Util.IncrementWrap(mCurPathIdx, paths.Length - 1);

		Vector3 currPath = paths[mCurPathIdx];
    Vector3 nxtPath = paths[nxtPathIdx];

		Vector3 diffPath = nxtPath - currPath;
		// Projects the look-ahead point onto the current segment; a projection behind the segment
		// start is clamped to that start.
		Vector3 onPathPt = Util.VectorNormalPtGet(target, currPath, nxtPath);
		
		float cosAngleDiffWithPathTarget = Vector3.Dot(onPathPt - currPath, diffPath);
		if(cosAngleDiffWithPathTarget < 0) {
			onPathPt = currPath;
		}
		
		// When the path reports the projection is out of range for this segment, the index
		// advances one step with wrap-around and the projection is redone; at most one segment is
		// skipped per call.
		if(!mCurPath.IsPathIdxInRange(mCurPathIdx, onPathPt, radius)) {
			mCurPathIdx = Util.IncrementWrap(mCurPathIdx, paths.Length - 1);
			nxtPathIdx = Util.IncrementWrap(mCurPathIdx, paths.Length - 1);
			currPath = paths[mCurPathIdx];
			nxtPath = paths[nxtPathIdx];
			diffPath = nxtPath - currPath;
			onPathPt = Util.VectorNormalPtGet(target, currPath, nxtPath);
    }
		// Seek point is futureDist further along the segment from the projection.
		seek = onPathPt + diffPath.normalized * futureDist;
    
    float dist = (target - onPathPt).sqrMagnitude;
    Vector3 steer = Vector3.zero;
    // Off the corridor (farther than radius from the path), steering seeks back at constant
    // strength; inside it, the agent heads straight for the segment's end waypoint.
    if(dist > radius * radius) {
		 	steer = SteerSeekConstant(seek, factor);
		}
    else {
      Vector3 diff = nxtPath - mTransform.position;
      diff.Normalize();
      steer = diff * factor;
    }

    if(mDebugPath) {
      Debug.DrawLine(onPathPt, seek, Color.white);
      Debug.DrawLine(mTransform.position, target, Color.cyan);
      Debug.DrawLine(target, onPathPt, Color.yellow);
    }
    return steer;
  }

	void UpdateSteerPathProgress() {
		if(mCurPath == null) {
			mPathProgress01 = 0;
			return;
		}

		// Progress with no path is 0.
		mPathProgress01 = mCurPath.Distance01Get(mCurPathIdx, mTransform.position, mLoop);
	}

  void DebugSteerPath() {
    if(mDebugPath && mCurPath != null) {
      mCurPath.DebugDraw(5);
    }
  }

	/// <summary>
	/// Checks if agent is within a cone in front of the agent.
	/// </summary>
	/// <returns><c>true</c>, if target is front was ised, <c>false</c> otherwise.</returns>
	/// <param name="targetPos">Target position.</param>
	public bool RangeChk(Vector3 targetPos, float radius, float cosAngRange) {
		Vector3 diffVect = targetPos - mTransform.position;
		if(diffVect.sqrMagnitude > radius * radius) {
			return false;
		}

		// The cone test compares against the direction of the smoothed heading. cosAngRange 0.81 is
		// a cone about 36 degrees to each side.
		float cosAngle = Vector3.Dot(forward.normalized, diffVect.normalized);
		if(cosAngle >= cosAngRange) {
      if(mDebugAgent) {
        float angle = Mathf.Acos(cosAngRange) * Mathf.Rad2Deg;
        Vector3 posDiffRotL = Quaternion.Euler(0, angle, 0) * forward;
        Vector3 posDiffRotR = Quaternion.Euler(0, -angle, 0) * forward;
        Debug.DrawRay(mTransform.position, posDiffRotL.normalized * radius, Color.cyan);
        Debug.DrawRay(mTransform.position, posDiffRotR.normalized * radius, Color.cyan);
        Debug.DrawRay(mTransform.position, diffVect);
      }
			return true;
		}
		return false;
	}

  public bool NeighbourRangeChk<T>(IEnumerable<T> agentContainer, float radius, Func<AgentSteer, bool> OnAgentChk) where T : IHasAgentSteer {
    // A null container means no neighbour matches; the filter itself must not be null.
    if(agentContainer == null) {
      return false;
    }
    foreach(IHasAgentSteer obs in agentContainer) {
      AgentSteer other = obs.agentSteer;
      if(other == this) {
        continue;
      }
      // Distance only, strictly inside radius; returns on the first match.
      if(IsTargetInRange(other.position, radius) && OnAgentChk(other)) {
        return true;
      }
    }
    return false;
  }

  public bool NeighbourRangeChk(IEnumerable<AgentSteer> agents, float radius, float cosAngle, Func<AgentSteer, bool> OnAgentChk) {
		foreach(AgentSteer other in agents) {
				if(other == this) {
						continue;
				}
				// Same as above, but also inside the front cone given by cosAngle.
				if(RangeChk(other.position, radius, cosAngle) && OnAgentChk(other)) {
						return true;
				}
		}
    return false;
  }

  public Vector3 PredictFuturePosition(float t) {
		// Straight-line extrapolation: position (0,0,0), velocity (2,0,0) and t 1.5 give (3,0,0).
		return mTransform.position + mVelCur * t;
  }

  /// <summary>
  /// A helper methood to check if target position is within the range. 
  /// </summary>
  /// <param name="targetPos">Target position.</param>
  /// <param name="range">Range.</param>
  public bool IsTargetInRange(Vector3 targetPos, float range) {
    // Strict test: a target exactly at range is out.
    if((targetPos - mTransform.position).sqrMagnitude < range * range) {
      return true;
    }
    return false;
  }
}
