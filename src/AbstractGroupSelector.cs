/*
 * Base for screen-space group selection. ItmListSet must run first to supply the shared result
 * collection and every candidate item. SelectionBegin deselects and empties the old results. Each
 * SelectionUpdate then lets the subclass reshape its region and re-test the candidates. Results
 * change only through ItmAdd and ItmRemove, which fire the selection callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public abstract class AbstractGroupSelector<T> where T:ISelectable
{
	public Func<T, bool>		mOnEachItmValidChk; // to determine each search entry is selectable

	protected ICollection<T>	mResultList; 
	protected IEnumerable<T>	mAllList;

	public int					numSelected	{ get	{ return mResultList.Count; } }

	protected AbstractGroupSelector()
	{
	}

	public void ItmListSet(ICollection<T> resultList, IEnumerable<T> allList)
	{
		mResultList = resultList;
		mAllList = allList;
	}

	public void SelectionBegin(Vector2 cursorPos)
	{
		foreach(var eachRes in mResultList)
		{
			// Only results that cast to a Component get OnDeSelected here, but the Clear below
			// drops every result.
			if(eachRes as Component != null)
			{
				eachRes.OnDeSelected();
			}
		}
		
		mResultList.Clear();
		OnSelectionBegin(cursorPos);
	}

	public void SelectionUpdate(Vector2 cursorPos)
	{
		OnSelectionUpdate(cursorPos);
		SelectionGet();
	}

	protected void ItmAdd(T curItmSelect)
	{
		// The membership check means OnSelected fires once when an item enters the set, not again
		// on each later update.
		if(!mResultList.Contains(curItmSelect))
		{
			curItmSelect.OnSelected();
			
			mResultList.Add(curItmSelect);
		}
	}

	protected void ItmRemove(T curItmSelect)
	{
		if(mResultList.Contains(curItmSelect))
		{
			curItmSelect.OnDeSelected();
			mResultList.Remove(curItmSelect);
		}
	}

	protected abstract void OnSelectionBegin(Vector2 cursorPos);
	protected abstract void OnSelectionUpdate(Vector2 cursorPos);
	public abstract void SelectionEnd();
	protected abstract void SelectionGet();
}
