/*
 * Records a pointer-drawn screen-space stroke into a fixed-size point buffer and renders it with a
 * Vectrosity line on the library's overlay camera. Start builds the buffer and line and must run
 * before any drawing call. DrawStart clears the line and stores the first point, Draw appends a
 * point only after enough pointer movement, and DrawEnd wipes and hides the line. In animated mode
 * Update redraws each frame with a scrolling texture, so Draw only stores points.
 */
using System;
using UnityEngine;
using Vectrosity;

public class LineDraw2D : MonoBehaviour
{
   public Action<Vector2[]> mOnDrawDone;

   [SerializeField] private int mMaxPts = 1000;
   [SerializeField] private Material mLineMat;
   [SerializeField] private bool mUseEndCap;
   [SerializeField] private Texture2D mCapTexFront;
   [SerializeField] private Texture2D mCapTexBack;
   [SerializeField] private Material mCapMat;
   [Tooltip( "Width is based on 1080p as target resolution" )][SerializeField] private float mLineWidth = 4.0f;
   [SerializeField] private int mMinPixelMove = 5;
   [SerializeField] private bool mAnimated;

   private Vector2[] mLinePts;
   private VectorLine mLine;
   private int mLineIdx;
   private Vector2 mPrevPos;
   private int mSqrMinPixelMove;
   private bool mCanDraw;

   //used for animation
   private float mCurTime;

   /// <summary>
   /// Returns a copy of points 0 through mLineIdx, or null until at least one point beyond the
   /// start exists, so callers can keep it after the buffer is reused.
   /// </summary>
   public Vector2[] ptsCur {
      get {
         if ( mLineIdx < 1 ) return null;

         var output = new Vector2[mLineIdx + 1];
         Array.Copy( mLinePts, output, mLineIdx + 1 );
         return output;
      }
   }

   private void Start()
   {
      VectorLine.SetCamera( CameraClearFlags.Nothing, true );

      Camera cam = VectorLine.GetCamera();
      cam.depth = Camera.main.depth;
      cam.farClipPlane = 150.0f;

      if ( mUseEndCap ) {
         VectorLine.SetEndCap( "cap", EndCap.Back, mCapMat, mCapTexFront,
                                                            mCapTexBack );
         mLineMat = mCapMat;
      }

      // Scales the width from a 1080-pixel-high target and rounds up: a width of 4 at 720 pixels
      // high gives 2.67, drawn as 3.
      float widthVal = Mathf.CeilToInt( mLineWidth / 1080.0f * Screen.height );

      mLinePts = new Vector2[mMaxPts];
      mLine = new VectorLine( "DrawnLine", mLinePts, mLineMat, widthVal,
                                           LineType.Continuous, Joins.Fill );
      mLine.textureScale = 1.0f;

      if ( mUseEndCap )
         mLine.endCap = "cap";
      
      mSqrMinPixelMove = mMinPixelMove * mMinPixelMove;

      mLine.active = false;
   }

   private void Update()
   {
      if ( mAnimated && mCanDraw && mLineIdx > 0 ) {
         mLine.textureOffset = mCurTime * 3.0f;
         mCurTime += Time.deltaTime;
            
         mLine.Draw();
      }
   }

   public void DrawStart( Vector2 scrnPos )
   {
      mLine.active = true;
      mLine.ZeroPoints();
      mLine.minDrawIndex = 0;
      mLine.Draw();

      mPrevPos = mLinePts[0] = scrnPos;
      mLineIdx = 0;
      mCanDraw = true;
      mCurTime = 0.0f;
   }

   public void Draw( Vector2 scrnPos )
   {
      Vector2 posDelta = scrnPos - mPrevPos;
      if ( posDelta.sqrMagnitude > mSqrMinPixelMove && mCanDraw ) {
         // Pre-increment, because index 0 holds the start point, so the first accepted move writes
         // index 1.
         mPrevPos = mLinePts[++mLineIdx] = scrnPos;

         mLine.minDrawIndex = mLineIdx - 1;
         mLine.maxDrawIndex = mLineIdx;

         if ( mUseEndCap )
            mLine.drawEnd = mLineIdx;

         // Stops once the last slot is filled so the next increment cannot run past the array;
         // with 1000 points the final index written is 999.
         if ( mLineIdx >= mMaxPts - 1 )
            mCanDraw = false;
            
         if ( !mAnimated )
            mLine.Draw();
      }
   }

   public void DrawEnd()
   {
      if ( mLineIdx == 0 ) return;
      
      mLine.ZeroPoints();
      mLine.Draw();
      mLine.active = false;
      mCanDraw = false;
   }
}
