/*
 * Frames a set of renderers with an orthographic camera: it copies a reference transform's
 * rotation, centers on the renderers' combined bounds, backs off along its own view direction, and
 * sizes the view to the largest extent.
 */
using UnityEngine;

[RequireComponent( typeof(Camera) )]
public class NormalizedCam : MonoBehaviour
{
   //multiplier for orthographic size, basically adjusting the subjects size
   [Tooltip( "Multiplier for orthographic size, basically adjusting the " +
             "subjects size" )]
   [SerializeField] private float mOrthoMult = 1.0f;

   //camera reference, to make camera facing towards the same direction
   [Tooltip( "Camera to orient on" )]
   [SerializeField] private Transform mCamRef;
   [SerializeField] private Renderer[] mRenderers;

   private Transform mTrans;
   private Bounds mBound;

   public Renderer[] renderersForCam { set {
      mRenderers = value;
      BoundSetup();
   } }

   private void Awake()
   {
      mTrans = GetComponent<Transform>();

      BoundSetup();

      //update camera here to work in editor
      Update();
   }

   private void Update()
   {
      // Rotation is set first because Translate moves in local space, so backing off follows the
      // new facing.
      mTrans.rotation = mCamRef.rotation;

      Vector3 cen = mBound.center;
      mTrans.position = cen;

      // Bounds size (4, 2, 6) gives zPos 9, a far plane of 18 and, with multiplier 1, an
      // orthographic size of 3.
      float zPos = mBound.size.z * 1.5f;
      mTrans.Translate( Vector3.back * zPos );

      //get biggest boundary size
      Vector3 extent = mBound.extents;
      float extentMax = Mathf.Max( extent.x, extent.y, extent.z );

      camera.orthographicSize = extentMax * mOrthoMult;
      camera.farClipPlane = zPos * 2.0f;
   }

   private void BoundSetup()
   {
      // With no renderers the bounds keep their last value.
      if ( mRenderers.Length == 0 ) return;

      mBound = mRenderers[0].bounds;
      for ( int i = 1; i < mRenderers.Length; ++i )
         mBound.Encapsulate( mRenderers[i].bounds );
   }

   private void OnDrawGizmos()
   {
      Gizmos.DrawWireCube( mBound.center, mBound.size );
      Gizmos.DrawSphere( mBound.center, 2.0f );
   }
}
