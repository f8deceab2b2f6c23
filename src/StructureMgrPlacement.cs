/*
 * Lets the player select, drag and rotate existing structures from input contexts, while keeping a
 * way back to the last placeable pose. Selecting or starting a drag records the structure's
 * position, rotation and collider bounds, but only while it is placeable. Dragging moves it by
 * terrain deltas. Dropping, or finishing a rotation, refreshes the A* graph over the old and new
 * bounds when the spot is placeable. Deselecting, or a layout save raised by
 * CfgDefenseLayoutSetup, puts an unplaceable structure back to the recorded pose.
 */
using UnityEngine;

public class StructureMgrPlacement : MonoBehaviour
{
    public System.Action<UnitStructure> mOnStructureSelected;
    public System.Action<UnitStructure> mOnStructurePlaced;

    private StructureMgrCollection mCollection;

    private Vector3 mDragPosPrev = Vector3.zero;
    private Vector3 mDragPosStart = Vector3.zero;
    private Quaternion mRotStart = Quaternion.identity;

    private Bounds mBoundPrev;

    /// <summary>
    /// False after a rotation until the next IDLE context has evaluated the new placement. While
    /// true, the next rotation first records the current pose.
    /// </summary>
    private bool mRotationDone;

    private UnitStructure mSelectedStructure;

    //============================================================
    #region MONO_BEHAVIOUR_INTERFACE
    private void Awake()
    {
        mCollection = FindObjectOfType<StructureMgrCollection>();

        var layoutSetup = FindObjectOfType<CfgDefenseLayoutSetup>();
        if (layoutSetup != null)
        {
            // Registered so an unplaceable selection is reverted before the layout is saved.
            layoutSetup.mOnLayoutSavePre += StructureSelectedRevertEval;
        }
    }
    #endregion
    //============================================================
    #region PUBLIC_INTERFACE
    public void InputContextProcess(InputContext<RTSInputContext> inputContext)
    {
        var scrnPos = inputContext.scrnPosCur;
        switch (inputContext.curContext)
        {
            case RTSInputContext.IDLE:
                if (!mRotationDone)
                {
                    StructurePlacementEval(false);
                    // Placement is evaluated once per run of rotations, not on every idle frame.
                    mRotationDone = true;
                }
                break;
            case RTSInputContext.DRAG_BEGIN:
            case RTSInputContext.SELECT:
                StructureSelectEval(scrnPos);
                TerrainPosGet(scrnPos, out mDragPosPrev);
                RecordPrevPos();
                break;
            case RTSInputContext.DRAG:
                if (mSelectedStructure != null)
                {
                    Vector3 terrainPos;
                    if (TerrainPosGet(scrnPos, out terrainPos))
                    {
                        // Example: previous hit (2,0,3) and new hit (5,1,3) give a delta of
                        // (3,1,0). A structure at (10,0,10) moves to (13,1,10), with y then set to
                        // the hit height of 1.
                        Vector3 deltaPos = terrainPos - mDragPosPrev;
                        Vector3 structurePos = mSelectedStructure.position;
                        structurePos += deltaPos;
                        structurePos.y = terrainPos.y;

                        mSelectedStructure.position = structurePos;
                    }
                    // On a miss TerrainPosGet returned mDragPosPrev, so the reference point stays
                    // put and the next delta is measured from the last good hit.
                    mDragPosPrev = terrainPos;
                }
                break;
            case RTSInputContext.DROP:
                // Passing false leaves an unplaceable structure where it was dropped; the revert
                // happens only on deselection or layout save.
                StructurePlacementEval(false);
                if (mSelectedStructure != null && mOnStructurePlaced != null && mSelectedStructure.placeable)
                {
                    mOnStructurePlaced(mSelectedStructure);
                }
                break;
            default:
                break;
        }
    }

    public void StructureRotate(float deltaRot)
    {
        // The pose is recorded only at the start of a rotation run, so several calls in a row all
        // revert to the pose before the first.
        if (mRotationDone)
        {
            RecordPrevPos();
        }

        if (mSelectedStructure != null)
        {
            mRotationDone = false;
            mSelectedStructure.transform.Rotate(Vector3.up, deltaRot, Space.Self);
        }
    }

    public void StructureSelectClear()
    {
        if (mSelectedStructure != null)
        {
            // Runs before OnDeSelected, so the revert or graph update still sees the selection.
            StructurePlacementEval(true);
            mSelectedStructure.OnDeSelected();
            mSelectedStructure = null;
        }
    }
    #endregion
    //============================================================
    #region PRIVATE_OPERATION    
    private void StructureSelectEval(Vector2 scrnPos)
    {
        var newStructure = mCollection.StructureGet(scrnPos);
        // Picking the structure already selected, or empty ground with nothing selected, does
        // nothing and raises no event.
        if (newStructure == mSelectedStructure) return;

        {
            StructureSelectClear();

            mSelectedStructure = newStructure;
            if (mSelectedStructure != null)
                mSelectedStructure.OnSelectedIndividual();

            if (mOnStructureSelected != null)
                mOnStructureSelected(mSelectedStructure);
        }
    }

    private void StructureSelectedRevertEval()
    {
        var structure = mSelectedStructure;
        if (structure != null)
        {
            if (!structure.placeable)
            {
                StructureSelectedRevert();
            }
        }
    }

    private void StructurePlacementEval(bool revertPos = true)
    {
        var structure = mSelectedStructure;
        if (structure != null)
        {
            if (!structure.placeable)
            {
                if (revertPos)
                {
                    StructureSelectedRevert();
                }
            }
            else
            {                
                mCollection.AstarGraphUpdate(mBoundPrev);
                mCollection.AstarGraphUpdate(structure.collider.bounds);
            }
        }
    }

    private void StructureSelectedRevert()
    {
        var structure = mSelectedStructure;

        structure.position = mDragPosStart;
        structure.transform.rotation = mRotStart;
    }

    private void RecordPrevPos()
    {
        var structure = mSelectedStructure;
        // An unplaceable pose is never recorded, so the stored values keep whatever was last
        // recorded while placeable.
        if (structure != null && structure.placeable)
        {
            mDragPosStart = structure.position;
            mRotStart = structure.transform.rotation;
            mBoundPrev = structure.collider.bounds;
        }
    }

    private bool TerrainPosGet(Vector3 scrnPos, out Vector3 terrainPos)
    {
        var glblDtGame = GlobalDataGame.Instance;

        Ray touchRay = Camera.main.ScreenPointToRay(scrnPos);
        RaycastHit hitInfo;

        if (Physics.Raycast(touchRay, out hitInfo, float.PositiveInfinity, (int)glblDtGame.layerLand))
        {
            terrainPos = hitInfo.point;
            return true;
        }

        terrainPos = mDragPosPrev;
        return false;
    }
    #endregion
}
