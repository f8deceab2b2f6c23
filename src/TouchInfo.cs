/*
 * Immutable snapshot of one pointer move; the offset and its length are computed once in the
 * constructor, so a move from (0, 0) to (3, 4) has delta 5.
 */
using UnityEngine;

public class TouchInfo
{
   private Vector2 mPos;
   private Vector2 mPosPrev;
   private Vector2 mPosDelta;
   private float mDelta;

   public TouchInfo( Vector2 pos, Vector2 posPrev ) {
      mPos = pos;
      mPosPrev = posPrev;
      mPosDelta = pos - posPrev;
      mDelta = mPosDelta.magnitude;
   }

   public Vector2 pos {
      get { return mPos; }
   }

   public Vector2 posPrev {
      get { return mPosPrev; }
   }

   public Vector2 posDelta {
      get { return mPosDelta; }
   }

   public float delta {
      get { return mDelta; }
   }

}
