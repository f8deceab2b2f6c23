using UnityEngine;
using Pathfinding;

/// <summary>
/// Turns a path drawn on screen into world points that can be followed, checking each segment for
/// unwalkable nodes or for leaving the graph bounds.
/// </summary>
[RequireComponent(typeof(PathRequest))]
public sealed class PathDrafter :  MonoBehaviour
{

	public System.Action<Vector3[]> mOnPathDrawDone;

	[Tooltip("Layers that can be drawn on")]
	[SerializeField]
	LayerMask mLayerSurfaceDraw;//the target layers valid for drawing

	public enum PATH_EVAL{NONE,UNWALKABLE_NODE, GRAPH_BOUND}


	//code responsible for evaluating the raw 2d path drawn on the screen so as to make it truly follableby the targeted object

	PathRequest mPathRequest;//offload the actual pointresult evaluation to another class
	ClickDrawPath mLinePathCur;//currently selected

	bool mIsDrawnPathIntersectUnWalkable = false;
	int mUnWalkablePathIdx = 0;
	PATH_EVAL mPathEvalCur;
	float mYOffset;
	public float YOffset
	{
		get{return mYOffset;}
		set{mYOffset= value;}
	}



	void Awake()
	{
		mPathRequest = GetComponent<PathRequest>();//attached to the same go
	}

	public void OnPathDraftBegin(ClickDrawPath curLinePath, Vector2 scrnPos, PATH_EVAL pathEval)
	{
		mIsDrawnPathIntersectUnWalkable = false;
		// The same vertical offset is applied to every screen point of the path, so drawing starts
		// shifted from the touch.
		scrnPos.y+=mYOffset;

		mLinePathCur = curLinePath;//user can pick new path to move
		mLinePathCur.DrawBegin(scrnPos);

		// Clears the old per-point handler so only the one for this evaluation mode is attached
		// below. NONE attaches nothing.
		mLinePathCur.EventCurPathIdxDrawReset();//user can override the draw path event

//here we set drawn pte processing method

		switch(pathEval)
		{
			case PATH_EVAL.UNWALKABLE_NODE:mLinePathCur.mOnCurPathIdxDraw+=OnDrawPathEvalUnWalkableNode;break;
			case PATH_EVAL.GRAPH_BOUND:mLinePathCur.mOnCurPathIdxDraw+=OnDrawPathEvalGraphBound;break;

		}
		mPathEvalCur = pathEval;
	}

	public void OnPathDraftUpdate(Vector2 scrnPos)
	{
		scrnPos.y+=mYOffset;


		//Path drawing response to a change in MASK
		if( mLinePathCur.isDrawing){
			
			Ray r =Camera.main.ScreenPointToRay(scrnPos);
			
			RaycastHit h;
			if(Physics.Raycast(r,out h,float.PositiveInfinity,mLayerSurfaceDraw))
			{
				// Stops drawing when the surface under the pointer is on a layer outside the
				// path's allowed layer mask.
				int lm =  1 << h.collider.gameObject.layer;

				if((lm & mLinePathCur.layer) != lm)
				{
					print("INVALIDDD");
					mLinePathCur.DrawStop();
				}
			}
		}



		
		// After an invalid segment is found, new input only moves the end point instead of adding
		// points.
		if(!mIsDrawnPathIntersectUnWalkable)
			mLinePathCur.Draw(scrnPos);
		else
			mLinePathCur.EndPathSet(scrnPos);

	}

	public void OnPathDraftEnd(AbstractRTSObject rtsObject)
	{
		if(mLinePathCur == null )
			return;


		Vector3[] drawnPts = mLinePathCur.DrawEnd();//returns null if canceled
		if(drawnPts == null)
			return;




		//resepects boats only find water and only ground objs should be able to get to objects
		//if the target is an object, the last node is the target object position
		//make this true when validating the last path
		bool isEndNodeLocked=false;
		// Objects that cannot move lock the end node. A movable target replaces the last point
		// with its position.
		if(rtsObject!=null)
		{
			IMovable im = rtsObject as IMovable;
			if(im==null)
				isEndNodeLocked = true;
			else
				drawnPts[drawnPts.Length-1] = rtsObject.position;
		}


		// Handlers are cleared before evaluation so that validation runs only once per drawn path.
		mLinePathCur.EventCurPathIdxDrawReset();//remove invocation so it will only be processed and removed on completion
		//the path validation and evaluation event should only occur once
		//this can occur here because it does it in one shot when drawing concluded
		//the next object will have to re-assign this event

		int endIdx = drawnPts.Length -1;

		if(mPathEvalCur == PATH_EVAL.UNWALKABLE_NODE && mIsDrawnPathIntersectUnWalkable)
		{
			//cache in case it is an object moving. this value will get released once OnPathDrawCancel is invoked from some external resource
			mIsDrawnPathIntersectUnWalkable = false;
			//2 modes here
			if(isEndNodeLocked)
			{
				// Locked end: the path is cut at the first invalid index and sent back without
				// pathfinding.
				drawnPts = Util.ArrayCopy<Vector3>(drawnPts, mUnWalkablePathIdx);
				OnPathReDraft(drawnPts);
			}
			else
			{
				int start = mUnWalkablePathIdx;
				Vector3[] newPath = Util.ArrayCopy<Vector3>(drawnPts, start);
				// Otherwise the remainder from the invalid point to the end is re-pathed through
				// the graph, and the result arrives later through OnPathReDraft.
				mPathRequest.PathJoin(newPath, 
				                      drawnPts[start], 
				                      drawnPts[endIdx],
				                      true,//graph node eval mask only for GOBSTACLE_WLK,GOBSTACLE_RTS
				                      (short)5,//this level shoudl be enough?
				                      OnPathReDraft);
			}
		}

		else if(mPathEvalCur == PATH_EVAL.GRAPH_BOUND && mIsDrawnPathIntersectUnWalkable)
		{
			print("EVALL");
			//snap end node to bound limit
			Vector3 point;
			// A path that went out of bounds keeps its points, but an end point outside the grid
			// is snapped to the bound point.
			bool isEndWithinBounds = PathRequest.IsPathWithinGridBounds(drawnPts[endIdx], out point);
			if(!isEndWithinBounds)
				drawnPts[endIdx] = point;

			OnPathReDraft(drawnPts);
		}
		//path without error
		else if(drawnPts != null)
		{
			// A valid path is handed over as-is and the current line is released.
			mLinePathCur = null;
			if(mOnPathDrawDone!=null)
				mOnPathDrawDone(drawnPts);
		}
	}

	/// <summary>
	/// Draws the evaluated points and frees the current line before notifying, so the listener may
	/// start a new draft.
	/// </summary>
	void OnPathReDraft(Vector3[] resultPts)
	{
		//in the even the drawn path is erron besides colliding with an unwalkable obj, then the final path will be null, no further result will then be required
		mLinePathCur.DrawPaths(resultPts);//draw the end result, the point is raised to correct height whne the result is avaialble
		mLinePathCur = null;
		if(mOnPathDrawDone!=null)
			mOnPathDrawDone(resultPts);//notify external resource to use this path
	}

	//here we set the path replacemewnt for path evaluation by its x and y unit of an eval pt

	void OnDrawPathEvalUnWalkableNode(int curPathIdx, Vector3 pPrev,Vector3 pNext)
	{
		int astarMask = GlobalDataGame.Instance.AstarGraphMaskGet(mLinePathCur.tag);
		Vector3 hitPoint;
		// Each drawn segment is tested against the graph for this path's tag. On a hit, the point
		// is moved to the hit position and its index is kept for later cutting.
		bool isPathIntersectingUnwalkable = PathRequest.IsPathABUnWalkable(pPrev, pNext,100 ,out hitPoint,astarMask);

		if(isPathIntersectingUnwalkable)
		{
			mUnWalkablePathIdx = curPathIdx;
			mIsDrawnPathIntersectUnWalkable = true;

			mLinePathCur.SetPt(mUnWalkablePathIdx, hitPoint);
		}

		Debug.DrawLine(pPrev, pNext, Color.green);
	}

	void OnDrawPathEvalGraphBound(int curPathIdx, Vector3 pPrev,Vector3 pNext)
	{
		Vector3 point;
		// Only the new point of each segment is tested against the grid bounds.
		bool isOutOfBounds =!PathRequest.IsPathWithinGridBounds(pNext, out point);
		if(isOutOfBounds)
		{
			mUnWalkablePathIdx = curPathIdx;
			mIsDrawnPathIntersectUnWalkable = true;
			mLinePathCur.SetPt(mUnWalkablePathIdx, point);
			
		}
		Debug.DrawLine(pPrev, pNext, Color.green);
	}





	//this is an attempt to flatten the path along obs

	//=========>PATH READ
	//iterate until last node of the the array, starting at the end (within grid test)
	//test if the last two points in the array form a line thats parallel to the ray from the last obs to the cur path end
	//if so, merge and remove them and proceed
	//if not, iterate the entire thing again and on a second iteration if the same problem is found, flatten it out
	public int IterateUntilParallel(int curPathIdx, Vector3 clampedPos)
	{
		// Walks back from curPathIdx and returns the first index whose segment points away from
		// clampedPos (negative dot product), or -1 if there is none.
		for(int i=curPathIdx; i>0;i--)
		{
			int pIdxPrev = i-1;

			Vector3 p0 = mLinePathCur.GetPt(pIdxPrev) - mLinePathCur.GetPt(i);//last two points


			Vector3 p1 = (clampedPos - mLinePathCur.GetPt(pIdxPrev));


			float dot = Vector3.Dot(p0, p1);
			if(dot <0)
			{
				return i;
			}

			Debug.DrawRay(mLinePathCur.GetPt(i),p0, Color.yellow);// useful for debug
			Debug.DrawRay(mLinePathCur.GetPt(pIdxPrev),p1, Color.cyan);
		}

		return -1;
	}


	public void PathPoolDebug()
	{
		int sz = PathPool<ABPath>.GetSize();
		int cnt = PathPool<ABPath>.GetTotalCreated();
		print("Pool sz:"+sz + " Created:"+cnt);
	}


}
