/*
 * Moves a NavMeshAgent to where the left mouse button is released over a collider, and raises
 * events on moving and on arrival. Each unpaused frame, Update first checks for arrival, then on
 * release raycasts up to 50 units from the main camera, optionally requires a complete navmesh
 * path to the hit point, and lets a registered handler adjust or reject the destination. mReached
 * is cleared whenever a new destination is given and set once the agent stops within its stopping
 * distance, so the arrival check fires once per trip.
 */
using System;
using UnityEngine;

[RequireComponent( typeof(UnityEngine.NavMeshAgent) )]
public class MoveClick : MonoBehaviour
{
   /// <summary>
   /// The handler gets the destination by ref so it may move it; returning false cancels the click.
   /// </summary>
   public delegate bool OnDestSet( ref Vector3 dest, RaycastHit rayHit );

   private OnDestSet mOnDestSetEvaluateHandler;
   private NavMeshAgent mAgent;
   private bool mReached;

   [SerializeField] private bool mCheckPath = true;

   public event Action mOnDestReachedEvent;
   public event Action mOnMoveEvent;

   /// <summary>
   /// Write-only: true halts the agent, false resumes it.
   /// </summary>
   public bool stopMove {
      set {
         if ( value ) mAgent.Stop();
         else mAgent.Resume();
      }
   }

   public void OnDestEvalHandlerSet( OnDestSet handler )
   {
      mOnDestSetEvaluateHandler = handler;
   }

   private void Awake()
   {
      mAgent = GetComponent<NavMeshAgent>();
   }

   private void Update()
   {
      if ( Time.timeScale == 0.0f )
         return;

      if ( !mReached ) {
         float remainDist = mAgent.remainingDistance;

         // remainingDistance is Infinity while the path is unknown and stale while a new one is
         // pending; neither counts as arrival.
         if ( !mAgent.pathPending && remainDist != Mathf.Infinity &&
               remainDist <= mAgent.stoppingDistance ) {
            mReached = true;

            if ( mOnDestReachedEvent != null )
               mOnDestReachedEvent();
         }
      }

      if ( Input.GetMouseButtonUp( 0 ) ) {
         RaycastHit rayHit;
         Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
         if ( !Physics.Raycast( ray, out rayHit, 50.0f ) )
            return;

         if ( !rayHit.transform )
            return;

         if ( mCheckPath ) {
            var path = new NavMeshPath();

            bool success = NavMesh.CalculatePath( transform.position,
                                                  rayHit.point,
                                                  mAgent.walkableMask,
                                                  path );

            // A partial or invalid path makes the click do nothing, so the agent is never sent
            // toward an unreachable point.
            if ( !success || path.status != NavMeshPathStatus.PathComplete )
               return;
         }

         if ( mOnDestSetEvaluateHandler != null ) {
            Vector3 dest = rayHit.point;
            if ( mOnDestSetEvaluateHandler( ref dest, rayHit ) ) {
               Vector3 deltaPos = dest - transform.position;
               float destDist = deltaPos.magnitude;

               // Measured from the handler's possibly adjusted point, not the raw hit.
               if ( destDist <= mAgent.stoppingDistance ) {
                  //in case the distance is closeby, don't let the
                  //agent move, but just make it feels like click
                  //then invoking "mOnDestReachedEvent" immediately
                  if ( mOnDestReachedEvent != null )
                     mOnDestReachedEvent();
               }
               else {
                  mReached = false;
                  mAgent.destination = dest;

                  if ( mOnMoveEvent != null )
                     mOnMoveEvent();
               }
            }
         }
         else {
            // Without a handler the raw hit point is used and no move event is raised.
            mReached = false;
            mAgent.destination = rayHit.point;
         }
      }

      Debug.DrawLine( transform.position, mAgent.destination );
   }
}
