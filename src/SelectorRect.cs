/*
 * Box selection: the cursor position at begin is one corner and each update's cursor is the other.
 * Candidates whose projected screen positions fall inside that rectangle are selected and the rest
 * are deselected.
 */
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class SelectorRect<T> : AbstractGroupSelector<T> where T:ISelectable
{
	private LineDraw2DRect	mLine2DRect;
	private Rect			mRect = new Rect();

	/// <summary>
	/// Anchor corner, fixed for the whole drag by OnSelectionBegin.
	/// </summary>
	private Vector2			mMousePosStart = Vector2.zero;

	public SelectorRect(LineDraw2DRect line2d)
	{
		mLine2DRect = line2d;
	}

	protected override void OnSelectionBegin(Vector2 cursorPos)
	{
		mMousePosStart = cursorPos;
		mLine2DRect.DrawStart();
	}

	protected override void OnSelectionUpdate(Vector2 cursorPos)
	{
		float minX = Mathf.Min(mMousePosStart.x, cursorPos.x);
		float minY = Mathf.Min(mMousePosStart.y, cursorPos.y);
		float maxX = Mathf.Max(mMousePosStart.x, cursorPos.x);
		float maxY = Mathf.Max(mMousePosStart.y, cursorPos.y);
 
		float rectWidth = maxX-minX;
		float rectHeight = maxY-minY;

		// mRect is left at its previous value only when the drag spans the full screen width and
		// height together.
		if(rectWidth != Screen.width || rectHeight != Screen.height)
		{
			// Stored with y flipped to a top-down origin to match SelectionGet; on a 600-high
			// screen, maxY 500 gives a rect starting at y 100.
			mRect = new Rect(minX, Screen.height-maxY, rectWidth, rectHeight);
		}

		// The drawer gets the unflipped bottom-up coordinates, with maxY as the rect's y.
		mLine2DRect.DrawRect(new Rect(minX, maxY, rectWidth, rectHeight));
	}

	public override void SelectionEnd()
	{
		mLine2DRect.DrawEnd();
	}

	protected override void SelectionGet()
	{
		foreach(var eachItm in mAllList)
		{
			if(mOnEachItmValidChk != null && !mOnEachItmValidChk(eachItm))
			{
				continue;
			}

			Vector2 curItmScreenPos = Camera.main.WorldToScreenPoint(eachItm.position);
			// Flip to top-down y so the point is in the same space as mRect.
			curItmScreenPos.y = Screen.height - curItmScreenPos.y;

			if(mRect.Contains(curItmScreenPos))
			{
				ItmAdd(eachItm);
			}
			else
			{
				ItmRemove(eachItm);
			}
		}
	}
}
