/*
 * Lasso selection: the cursor path recorded by the line drawer forms the polygon. Each update
 * projects every accepted candidate through the main camera and keeps it selected only while its
 * screen point lies inside that polygon.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class SelectorPolygon<T> : AbstractGroupSelector<T> where T:ISelectable
{
	private LineDraw2D		mLine2D;

	public SelectorPolygon(LineDraw2D line2D)
    {
		mLine2D = line2D;
    }

	protected override void OnSelectionBegin(Vector2 cursorPos)
	{
		mLine2D.DrawStart(cursorPos);
	}

	protected override void OnSelectionUpdate(Vector2 cursorPos)
	{
		mLine2D.Draw(cursorPos);
	}

	public override void SelectionEnd()
	{
		mLine2D.DrawEnd();
	}
	
	protected override void SelectionGet()
	{
		Vector2[] shapePts = mLine2D.ptsCur;
		// No recorded points means there is no shape to test, so the current selection is left as
		// it is.
		if(shapePts == null)
		{
			return;
		}
		
		foreach(var eachItm in mAllList)
		{
			if(mOnEachItmValidChk != null && !mOnEachItmValidChk(eachItm))
			{
				continue;
			}
			
			Vector2 curItmScreenPos = Camera.main.WorldToScreenPoint(eachItm.position);
			bool inPolyRes = Util.IsPointInPolygon(shapePts,curItmScreenPos);

			if(inPolyRes)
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
