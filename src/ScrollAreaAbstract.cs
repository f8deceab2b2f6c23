/*
 * Base for vertical scroll lists that clone a prefab entry into a container. Each new entry is
 * stacked below the last with fixed spacing, and the scrollable area's content length is kept in
 * step. Subclasses add entries through ContentAdd and read them from mContents.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(tk2dUIScrollableArea))]
public abstract class ScrollAreaAbstract <T> : MonoBehaviour where T : Component, IScrollItem
{
    [SerializeField]
    private T
        mContentPrefab;
    [SerializeField]
    private Transform
        mContainer;
    [SerializeField]
    private float
        mSpacing;

    private tk2dUIScrollableArea
        mScrollArea;

    /// <summary>
    /// mContentH is the running height of all entries plus the gaps between them; mContentPrefabH
    /// is the height of one entry.
    /// </summary>
    private float
        mContentH,
        mContentPrefabH;

    protected List<T>
        mContents = new List<T>();

    public int entryCount
    {
        get
        {
            return mContents.Count;
        }
    }

    void Init()
    {
        mScrollArea = GetComponent<tk2dUIScrollableArea>();
        mContentPrefabH = mContentPrefab.boundH;
    }
     
    protected T ContentAdd()
    {
        // Initialization is lazy, so the prefab height is read on the first add.
        if(mScrollArea == null)
            Init();

        // With an entry height of 10 and spacing of 2, the first entry goes at y 0 and the height
        // becomes 10. The second adds spacing to reach 12, sits at y -12, and the height becomes
        // 22.
        if(mContentH != 0)
            mContentH += mSpacing;
               
        //add an entry
        T tempAdd = (T)Object.Instantiate(mContentPrefab); 
        tempAdd.gameObject.SetActive(true);

        Transform tempTrans = tempAdd.transform;
        tempTrans.parent = mContainer;
        tempTrans.localPosition = new Vector3(0, -mContentH, 0);

        mContentH += mContentPrefabH;
        mScrollArea.ContentLength = mContentH;

        // itmIdx equals the entry's position in mContents.
        tempAdd.itmIdx = mContents.Count;
        mContents.Add(tempAdd);

        return tempAdd.GetComponent<T>(); 
    }

    public void ItmVisibleCountSet(int count)
    {
        // Sizes the scroll length as if count entries were laid out, minus one entry: count 3 with
        // height 10 and spacing 2 gives 24.
        mContentH = (mContentPrefabH + mSpacing) * (count - 1);
        mScrollArea.ContentLength = mContentH;
    }

    /// <summary>
    /// Destroys the children and empties the list, so the next entry starts at the top with index 0.
    /// </summary>
    public void ClearAll()
    {
        foreach(Transform child in mContainer)
        { 
            // Unity destroys these at the end of the frame, so they stay children of the container
            // until then.
            Object.Destroy(child.gameObject);
        }
        mContents.Clear();
        mContentH = 0;

        OnClear();
    }

    protected virtual void OnClear()
    {

    }
}
