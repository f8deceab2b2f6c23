/*
 * Turns player input into selection and movement orders for offense units. A tap selects one unit.
 * A drag that starts on a unit with a controller draws a path; any other drag draws a polygon
 * group selection. The drop either ends the group selection or hands the drawn path to
 * PathDrafter, whose done event calls UnitPathAndTargetAssign, which sends the points to every
 * selected unit and may aim them at an enemy found under the pointer. The collection's created and
 * destroyed events add controllers to new offense units and remove destroyed ones from the
 * selection.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(LineDraw2D))]
[RequireComponent(typeof(PathRequest))]
[RequireComponent(typeof(PathDrafter))]
public sealed class UnitMgrOffense : MonoBehaviour 
{
	/****************************************************PRIVATE/PROTECTED**********************************************************/
	[SerializeField] 	private ClickDrawPath mLineDrawPathPrefab;

	private UnitMgrCollection				mUnitCollection;
	private AbstractRTSObject				mUnitSelected;
	private AbstractRTSObject				mTargetSelected;
	/// <summary>
	/// This list is shared with the group selector from Start; a tap, or a drag on a unit outside
	/// the list, resets it to that one unit.
	/// </summary>
	private List<UnitBase> 					mUnitsSelected = new List<UnitBase>();
	private PathRequest						mPathRequest;
	private PathDrafter						mPathDrafter;
	private AbstractGroupSelector<UnitBase> mGroupSelector;

	private void Awake()
	{
		mUnitCollection = FindObjectOfType<UnitMgrCollection>();
		mUnitCollection.mOnUnitCreated 		+= OnUnitCreated;
		mUnitCollection.mOnUnitDestroyed 	+= OnUnitDestroyed;	

		mPathRequest = GetComponent<PathRequest>();
		mPathDrafter = GetComponent<PathDrafter>();
			
		// Orders reach units when path drafting is done, not directly on DROP.
		mPathDrafter.mOnPathDrawDone += UnitPathAndTargetAssign;
	}

	//lineDraw2d will not be initiated until Awake.
	private void Start()
	{
		// The selector writes its picks into mUnitsSelected, choosing from unitsAll and filtering
		// them through OnUnitSelectionValidChk.
		mGroupSelector = new SelectorPolygon<UnitBase>(GetComponent<LineDraw2D>());
		mGroupSelector.ItmListSet(mUnitsSelected, mUnitCollection.unitsAll);

		mGroupSelector.mOnEachItmValidChk += OnUnitSelectionValidChk;
	}
	
	/*******************************************************PUBLIC******************************************************************/
	public event Action<Vector2, bool>             mOnDragTargetEval;
	public event Action                            mOnPathDrawn;
	public event Action<UnitBase>	               mOnUnitDrawpath;
	public event Action<int>	                   mOnSelectMulti;

	public void InputContextProcess(InputContext<RTSInputContext> inputContext)
	{
		Vector2 scrnPos = inputContext.scrnPosCur;

		switch(inputContext.curContext)
		{
			case RTSInputContext.SELECT:
				// Because the list is cleared first, a tap ends with at most one unit selected.
				UnitSelectClear();
				UnitSelectEval(scrnPos);
				break;
			case RTSInputContext.DRAG_BEGIN:
				// There is no clear here, so a drag that starts on a unit already in the group
				// keeps the whole group, and every member later receives the drawn path.
				UnitSelectEval(scrnPos);
				UnitController unitToControl = null;

				if(mUnitSelected != null) 
				{
					unitToControl = mUnitSelected.GetComponent<UnitController>();
					// Only units with a UnitController can draw paths; OnUnitCreated adds one to
					// offense units. Any other unit is deselected and the drag becomes a group
					// selection.
					if(unitToControl == null)
					{
						mUnitSelected.OnDeSelected();
						mUnitSelected = null;
					}
				}

				if(mUnitSelected == null)
				{
					mGroupSelector.SelectionBegin(scrnPos);
				}
				else
				{
					UnitDrawPathBegin(unitToControl, scrnPos);
				}
				break;
			case RTSInputContext.DRAG:
				if(mUnitSelected == null)
				{
					mGroupSelector.SelectionUpdate(scrnPos);
				}
				else
				{
					mPathDrafter.OnPathDraftUpdate(scrnPos);		
				}

				// The probe point is shifted by the screen gap set in UnitDrawPathBegin, which is
				// nonzero only when the leading unit is air.
				scrnPos.y += mPathDrafter.YOffset;
				if(mUnitSelected != null) OnDragTargetEval(scrnPos);
				break;
			case RTSInputContext.DROP:
				if(mUnitSelected == null)
				{
					mGroupSelector.SelectionEnd();
					if(mOnSelectMulti != null) mOnSelectMulti(mGroupSelector.numSelected);
				}
				else
				{
					mPathDrafter.OnPathDraftEnd(mTargetSelected);
				}
				break;
			case RTSInputContext.CAM_ZOOM:
			case RTSInputContext.CAM_PAN:
			case RTSInputContext.ROTATE:
				// Camera gestures end any polygon selection in progress, without reporting a
				// count.
				mGroupSelector.SelectionEnd();
				
				break;
		}
	}
	/****************************************************PRIVATE/PROTECTED**********************************************************/
	private void UnitSelectEval(Vector3 scrnPos)
	{
		// Only the attack layer is probed; on a miss the method returns at once and the list is
		// left as it was.
		mUnitSelected = UnitMgrCollection.RTSObjectGet<UnitBase>(scrnPos, mUnitCollection.layerAtk);
		if(mUnitSelected == null) return;

		bool sameUnitSelected = mUnitsSelected.Contains(mUnitSelected as UnitBase);
		UnitBase unitBase = mUnitSelected as UnitBase;

		if(!sameUnitSelected)
		{
			if(mUnitsSelected.Count != 0) 
			{
				// Picking a unit outside the current selection replaces the whole selection with
				// that unit.
				UnitSelectClear();
			}

			// Units with depleted hit points can't be selected, and nulling mUnitSelected turns
			// the drag into a group selection.
			if(unitBase != null && unitBase.isHpDepleted == false)
			{
				mUnitsSelected.Add(unitBase);
				mUnitSelected.OnSelectedIndividual();
			}
			else
			{
				mUnitSelected = null;
			}
		}
		//Filter recently destroyed unit, as FindObject still can't filtered it
		else if(unitBase != null && unitBase.isHpDepleted == true)
		{
			mUnitSelected = null;
		}
	}

	public void UnitSelectClear()
	{
		foreach(UnitBase curUnit in mUnitsSelected)
		{
			if(curUnit != null) curUnit.OnDeSelected();
		}
		mUnitsSelected.Clear();

		// Listeners get 0 on every clear, including when UnitSelectEval replaces the selection.
		if(mOnSelectMulti != null) mOnSelectMulti(0);
	}

	private void UnitDrawPathBegin(UnitController unitToControl, Vector3 scrnPos)
	{
		// The offset is reset first, so only an air leader leaves a nonzero offset for the DRAG
		// events that follow.
		mPathDrafter.YOffset = 0f;
		bool airUnitsOnly = true;
		PathDrafter.PATH_EVAL pathEval = PathDrafter.PATH_EVAL.UNWALKABLE_NODE;

		//Stop all selected unit
		foreach(UnitBase curUnit in mUnitsSelected)
		{
			if(curUnit == null) continue;
			
			// Every selected unit drops its target and stops, including units that the loop below
			// removes from the group.
			curUnit.TargetSeek(null);
			curUnit.Stop();

			// airUnitsOnly stays true only if every selected unit is air, which lets the path ignore
			// walkable nodes and only stay inside the graph bounds; sea units trimmed below from a
			// group not led by one do not count.
			if(airUnitsOnly && curUnit.tag != "UNIT_AIR" && (curUnit.tag != "UNIT_SEA" || mUnitSelected.tag == "UNIT_SEA"))
				airUnitsOnly = false;	
		}		

		if(mUnitSelected.tag == "UNIT_AIR")
		{
			var unitSteerAir = (UnitSteerAir)mUnitSelected;

			Camera mainCamera = Camera.main;
			Vector3 groundScrnPos = mainCamera.WorldToScreenPoint(unitSteerAir.groundPos);
			Vector3 unitAirScrnPos = mainCamera.WorldToScreenPoint(unitSteerAir.position);
			// Example: a shadow at screen y 200 and a body at y 260 give a YOffset of -60.
			mPathDrafter.YOffset = groundScrnPos.y - unitAirScrnPos.y;
		}

		if(airUnitsOnly)
			pathEval = PathDrafter.PATH_EVAL.GRAPH_BOUND;

		string removedGroupTag;
		if(mUnitSelected.tag == "UNIT_SEA")
		{
			// A sea leader drops all land, infantry and air units, and any other leader drops sea
			// units, so sea and non-sea units never share a path.
			removedGroupTag = "UNIT_LAND;UNIT_LAND_INFANTRY;UNIT_AIR";
		}
		else
		{
			removedGroupTag = "UNIT_SEA";
		}

		// The loop runs backwards so RemoveAt does not skip the element after each removal.
		for(int i = mUnitsSelected.Count - 1; i >= 0; --i)
        {
			// Contains tests for a substring within the semicolon-joined tag string.
			if(removedGroupTag.Contains(mUnitsSelected[i].tag))
			{
				mUnitsSelected[i].OnDeSelected();
				mUnitsSelected.RemoveAt(i);	
			}
		}

		// The line is drawn on the leader's controller; the other members get the finished points
		// later.
		mPathDrafter.OnPathDraftBegin(unitToControl.linePath, scrnPos, pathEval);

		if(mOnUnitDrawpath != null) mOnUnitDrawpath(unitToControl.unitBase);
	}
	
	private void OnDragTargetEval(Vector2 scrnPos)
	{
		// The probe covers the attack, defense and building layers.
		AbstractRTSObject unit = 
			UnitMgrCollection.RTSObjectGet<AbstractRTSObject>(scrnPos, 
			               mUnitCollection.layerAtk | mUnitCollection.layerDef |  mUnitCollection.layerBuilding);

		bool isTarget = IsTarget(unit);
		// This is re-evaluated on every DRAG, so the object under the pointer at the last drag is
		// the one passed to OnPathDraftEnd.
		if(isTarget) 	mTargetSelected = unit;
		else 			mTargetSelected = null;

		if(mOnDragTargetEval != null)
			mOnDragTargetEval(scrnPos, isTarget);
	}
	
	private void UnitPathAndTargetAssign(Vector3[] pts)
	{
		foreach(UnitBase curUnit in UnitSelectedGroupAssigned())
        {
			if(curUnit == null) continue;
			bool isAirUnit = curUnit.tag == "UNIT_AIR";
			var controller = curUnit.GetComponent<UnitController>();

			if(curUnit != mUnitSelected)
				controller.linePathShow = false;
			
			if(!isAirUnit)
			{
				// The last point snaps to the target; because pts is shared, this change also
				// reaches units later in the loop, air ones included.
				if(mTargetSelected != null) pts[pts.Length - 1] = mTargetSelected.position;

				if(mTargetSelected == null)
				{
					//Assign new target, so current target if any can release it
					curUnit.TargetSeek(null);

					// Ground and sea units get the drawn points joined to their own position by
					// PathRequest, and the controller callback receives the result.
					mPathRequest.PathJoin(pts, curUnit.position, 500f, controller.PathDrawnSet);
				}
				else
				{
					controller.targetDrawnTo = mTargetSelected;
					mPathRequest.PathJoin(pts, curUnit.position, 500f, controller.PathDrawnToTarget);
				}	
			}
			else //air
			{
				if(mTargetSelected == null) 
				{
					// Air units skip the path request and follow the drawn points directly.
					controller.PathDrawnSet(pts);
				}
				else
				{
					controller.targetDrawnTo = mTargetSelected;
					controller.PathDrawnToTarget(pts);
				} 
			}
		}		


		if(mOnPathDrawn != null) mOnPathDrawn();
		// Cleared so the next drawn path starts with no target.
		mTargetSelected = null;
	}

	public bool IsTarget(AbstractRTSObject curUnit)
	{
		if(curUnit == null) return false;

		// Any faction other than OFFENSE counts as a target.
		return curUnit.faction == FACTION.OFFENSE ? false : true; 
	}

	/// <summary>
	/// Runs lazily: each unit is assigned its group only when the foreach in
	/// UnitPathAndTargetAssign reaches it. All members share the one curGroup list copied at the
	/// start.
	/// </summary>
	private IEnumerable UnitSelectedGroupAssigned()
	{
		var curGroup = new List<UnitBase>(mUnitsSelected);
		// others holds every unit in the collection that is not in the group, from any faction.
		var others = mUnitCollection.unitsAll.Except(curGroup).ToList();
	
		for(int i = 0; i < mUnitsSelected.Count; ++i)
		{
			UnitBase curUnit = mUnitsSelected[i];
            curUnit.GroupAssign(curGroup, others);
			yield return curUnit;
		}
	}

	private bool OnUnitSelectionValidChk(UnitBase arg)
	{
		return arg.faction == FACTION.OFFENSE;
	}

	/*******************************Event Handler************************************************************/
	private void OnUnitCreated(UnitBase curUnit)
	{
		// Only offense units get path drawing and a controller, and the controller is what lets
		// DRAG_BEGIN draw a path for a unit.
		if(curUnit.faction != FACTION.OFFENSE) return;

		//LineDraw2d & ClickDrawPath Components of each created unit
		var go = curUnit.gameObject;
	
		var globalDataGame = GlobalDataGame.Instance;
		ClickDrawPath lineDrawPathClone = go.AddComponent<ClickDrawPath>();
		// The prefab's settings are copied onto the new component, and then its layer is set from
		// the surface mask for the unit's tag.
		mLineDrawPathPrefab.CopyFields(lineDrawPathClone);
		lineDrawPathClone.layer = globalDataGame.SurfaceLayerMaskGet(curUnit.tag);

		//Add UnitController - which handles how the unit moves, reacts, engages, disengages
		//from the enemy and it's target navigation
		go.AddComponent<UnitController>();
	}

	private void OnUnitDestroyed(AbstractRTSObject rtsObjectDestroyed)
	{
		if(rtsObjectDestroyed as UnitBase != null)
		{
			// This keeps the selection list and the dragged unit from referring to a destroyed
			// unit.
			mUnitsSelected.Remove(rtsObjectDestroyed as UnitBase);
			if(mUnitSelected == rtsObjectDestroyed)
				mUnitSelected = null;
		}
	}
}
