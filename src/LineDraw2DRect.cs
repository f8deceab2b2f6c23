/*
 * Draws a rectangle outline with a five-point Vectrosity line. Start must run before DrawStart,
 * which shows and clears the line; DrawRect reshapes it and DrawEnd clears and hides it. When
 * animated, Update redraws every frame with a texture offset that advances one unit per second, so
 * DrawRect skips its own draw.
 */
using UnityEngine;
using Vectrosity;

public class LineDraw2DRect : MonoBehaviour
{
   [SerializeField] private Material mLineMat;
   [SerializeField] private float mLineWidth = 4.0f;
   [SerializeField] private bool mAnimated;

   private VectorLine mLine;
   private bool mCanDraw;

   //used for animation
   private float mCurTime;

   private void Start()
   {
      mLine = new VectorLine( "RectLine", new Vector2[5], mLineMat,
                                          mLineWidth, LineType.Continuous,
                                          Joins.None );
   }

   private void Update()
   {
      if ( mAnimated && mCanDraw ) {
         mLine.textureScale = 1.0f;
         mLine.textureOffset = mCurTime;
         mCurTime += Time.deltaTime;
            
         mLine.Draw();
      }
   }

   public void DrawStart()
   {
      mLine.active = true;
      mLine.ZeroPoints();
      mLine.Draw();
      mCanDraw = true;
      mCurTime = 0.0f;
   }

   public void DrawEnd()
   {
      mLine.ZeroPoints();
      mLine.Draw();
      mLine.active = false;
      mCanDraw = false;
   }

   public void DrawRect( Rect rect )
   {
      mLine.MakeRect( rect );

      if ( !mAnimated )
         mLine.Draw();
   }

   public void DrawRect( Vector2 start, Vector2 end )
   {
      mLine.MakeRect( (Vector3)start, (Vector3)end );

      if ( !mAnimated )
         mLine.Draw();
   }
}
