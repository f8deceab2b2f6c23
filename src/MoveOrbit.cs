/*
 * Places the object on a circle around mCenterPos in local space by rotating mRadius about Z by
 * minus the angle in degrees, and each setter repositions it at once. PosCalc gives the same point
 * for any angle without moving anything. With radius (0, 2.5, 0), angle 90 yields centerPos +
 * (2.5, 0, 0).
 */
using UnityEngine;

[ExecuteInEditMode]
public class MoveOrbit : MonoBehaviour
{
   [SerializeField] private float mAngle;
   [SerializeField] private Vector3 mCenterPos = Vector3.zero;
   [SerializeField] private Vector3 mRadius = new Vector3(0.0f, 2.5f, 0.0f);

   public Vector3 radius {
      get { return mRadius; }
      set { mRadius = value; PosSync(); }
   }

   public Vector3 centerPos {
      get { return mCenterPos; }
      set { mCenterPos = value; PosSync(); }
   }

   public float angle {
      get { return mAngle; }
      set { mAngle = value; PosSync(); }
   }

   private void PosSync()
   {
      Quaternion angleQua = Quaternion.identity;
      angleQua.eulerAngles = new Vector3( 0.0f, 0.0f, -mAngle );

      transform.localPosition = mCenterPos + angleQua * mRadius;
   }

   public Vector3 PosCalc( float angle )
   {
      Quaternion angleQua = Quaternion.identity;
      angleQua.eulerAngles = new Vector3( 0.0f, 0.0f, -angle );

      return mCenterPos + angleQua * mRadius;
   }
}
