/*
 * Gives defense-faction units their defend behaviour and lets the player select, drag and rotate
 * them. It subscribes to UnitMgrCollection's creation event and attaches a UnitBehaviourDefend
 * with a stance chosen by unit type. Input contexts select a unit on the defense layer and drag it
 * by terrain deltas. A target point is accepted only on the surface layers allowed for the unit's
 * tag, or, for sea units, on a walkable node of the sea graph. An optional mOnUnitDragEval hook
 * can veto each step.
 */
using UnityEngine;

public sealed class UnitMgrDefense : MonoBehaviour
{
    public System.Action<UnitBase> mOnUnitSelected;
    /// <summary>
    /// Returns false to block a drag step; when unset, every accepted step moves the unit.
    /// </summary>
    public System.Func<Vector3, bool> mOnUnitDragEval;

    [SerializeField]
    private Material mLineRangeMat;

    private UnitBase mSelectedUnit;    
    private UnitMgrCollection mUnitCollection;

    /// <summary>
    /// Surfaces the selected unit may be dragged onto; zero when nothing is selected.
    /// </summary>
    private LayerMask mLayerEvalCur = new LayerMask();

    private Vector3 mDragPrevPos = Vector3.zero;

    private UnitBase selectedUnit
    {
        // Fires mOnUnitSelected on every set, including null; UnitSelectEval skips sets that would
        // not change the unit.
        set
        {
            if (mSelectedUnit != null)
            {
                mSelectedUnit.OnDeSelected();
            }

            mSelectedUnit = value;

            if (mSelectedUnit != null)
            {
                mSelectedUnit.OnSelectedIndividual();
            }

            if (mOnUnitSelected != null) mOnUnitSelected(mSelectedUnit);
        }

        get
        {
            return mSelectedUnit;
        }
    }

    //============================================================
    #region MONO_BEHAVIOUR_INTERFACE
    private void Awake()
    {
        mUnitCollection = FindObjectOfType<UnitMgrCollection>();
        // Units announced before this subscription, such as scene units handled in an earlier
        // UnitMgrCollection Awake, get no defend behaviour.
        mUnitCollection.mOnUnitCreated += OnUnitCreated;
    }
    #endregion
    //============================================================
    #region PRIVATE_INTERFACE
    private void OnUnitCreated(UnitBase curUnit)
    {
        if (curUnit.faction != FACTION.DEFENSE) return;

        // Every listed case and the default overwrite this value, so types not listed get NORMAL.
        UnitBehaviourDefend.STANCE curStance = UnitBehaviourDefend.STANCE.HOLD;

        switch (curUnit.unitType)
        {
            case UNITS.TANK_BIONIX: curStance = UnitBehaviourDefend.STANCE.AGGRESIVE;
                break;
            case UNITS.TANK_LEOPARD: curStance = UnitBehaviourDefend.STANCE.NORMAL;
                break;
            case UNITS.ARTILLERY_PRIMAS: curStance = UnitBehaviourDefend.STANCE.HOLD;
                break;

            case UNITS.INFANTRY: curStance = UnitBehaviourDefend.STANCE.NORMAL;
                break;
            case UNITS.AIR_APACHE: curStance = UnitBehaviourDefend.STANCE.NORMAL;
                break;
            case UNITS.ROCKET_SOLDIER: curStance = UnitBehaviourDefend.STANCE.NORMAL;
                break;
            case UNITS.SNIPER: curStance = UnitBehaviourDefend.STANCE.HOLD;
                break;
            case UNITS.COMMANDO: curStance = UnitBehaviourDefend.STANCE.NORMAL;
                break;

            case UNITS.SEA_VICTORY:
            case UNITS.SEA_FRIGATE: curStance = UnitBehaviourDefend.STANCE.HOLD;
                break;
            case UNITS.SEA_FEARLESS: curStance = UnitBehaviourDefend.STANCE.HOLD;
                break;
            case UNITS.SEA_DIVERS: curStance = UnitBehaviourDefend.STANCE.HOLD;
                break;

            default:
                curStance = UnitBehaviourDefend.STANCE.NORMAL;
                break;
        }

        var glblDtGame = GlobalDataGame.Instance;

        var compDefendBehaviour = curUnit.gameObject.AddComponent<UnitBehaviourDefend>();
        compDefendBehaviour.stance = curStance;
        compDefendBehaviour.lineMat = mLineRangeMat;
        compDefendBehaviour.surfaceLayer = glblDtGame.layerLand | glblDtGame.layerSea;
    }
    #endregion
    //============================================================
    #region PUBLIC_INTERFACE
    public void InputContextProcess(InputContext<RTSInputContext> inputContext)
    {
        var scrnPos = inputContext.scrnPosCur;

        switch (inputContext.curContext)
        {            
            // SELECT only changes the selection; DROP, IDLE and other contexts are ignored.
            case RTSInputContext.SELECT:
                UnitSelectEval(scrnPos);
                break;
            case RTSInputContext.DRAG_BEGIN:
                UnitSelectEval(scrnPos);
                // The start point is recorded only when the pick found a unit.
                if (mSelectedUnit != null)
                {
                    TerrainPosGet(scrnPos, out mDragPrevPos);
                }
                break;
            case RTSInputContext.DRAG:
                if (mSelectedUnit != null)
                {
                    Vector3 terrainPos;
                    if (TerrainPosGet(scrnPos, out terrainPos))
                    {
                        bool isMoveIntended =
                            mOnUnitDragEval != null ? mOnUnitDragEval(terrainPos) : true;

                        if (isMoveIntended)
                        {
                            Vector3 deltaPos = terrainPos - mDragPrevPos;
                            mSelectedUnit.position += deltaPos;
                        }
                    }

                    // Updated even when the hook refused the move, so a refused delta is dropped
                    // rather than applied later. Refusing a step from (0,0,0) to (1,0,0) and then
                    // allowing one to (2,0,0) moves the unit by only 1.
                    mDragPrevPos = terrainPos;
                }
                break;
        }
    }

    public void UnitRotate(float rotDelta)
    {
        if(mSelectedUnit != null)
        {
            mSelectedUnit.RotationUpdate(rotDelta);
        }
    }
    #endregion
    //============================================================
    #region PRIVATE_OP
    private bool TerrainPosGet(Vector3 scrnPos, out Vector3 terrainPos)
    {
        var glblDtGame = GlobalDataGame.Instance;
        // Rays can hit either land or sea; the tag check below decides which hits count.
        int layerSurface = glblDtGame.layerLand | glblDtGame.layerSea;

        Ray touchRay = Camera.main.ScreenPointToRay(scrnPos);
        RaycastHit hitInfo;

        if (Physics.Raycast(touchRay, out hitInfo, float.PositiveInfinity, layerSurface))
        {
            terrainPos = hitInfo.point;

            // Assumes a selected unit; both callers check mSelectedUnit first.
            if(mSelectedUnit.tag != "UNIT_SEA")
            {
                var pickedObj = hitInfo.collider.gameObject;
                // Example: a hit on layer 4 gives bit 16, which is accepted only if mLayerEvalCur
                // has bit 16 set.
                int pickedHit = 1 << pickedObj.layer;
                if ((pickedHit & mLayerEvalCur) == pickedHit)
                {
                    return true;
                }
            }
            else
            {
                // Sea units ignore mLayerEvalCur and accept any point whose nearest "UNIT_SEA"
                // graph node is walkable.
                if (AstarWalkablePathGet(terrainPos, "UNIT_SEA"))
                {
                    return true;
                }
            }
        }

        //CheckPoint - fallback
        terrainPos = mDragPrevPos;
        return false;
    }

    private bool AstarWalkablePathGet(Vector3 point, string tag)
    {
        if (AstarPath.active == null)
        {
            // Without an active pathfinder no restriction applies, so every point passes.
            return true;
        }

        var glblDataGame = GlobalDataGame.Instance;

        var nearestConstraint = Pathfinding.NNConstraint.None;
        nearestConstraint.graphMask = glblDataGame.AstarGraphMaskGet(tag);

        var nearestInfo = AstarPath.active.GetNearest(point, nearestConstraint);
        // A point with no nearest node in the masked graphs, or whose nearest node is unwalkable,
        // is rejected.
        if (nearestInfo.node == null) return false;

        if (!nearestInfo.node.Walkable)
        {
            return false;
        }


        return true;
    }

    private void UnitSelectEval(Vector2 scrnPos)
    {
        // Only objects on the defense faction layer can be picked.
        var targetRtsObj = UnitMgrCollection.RTSObjectGet<AbstractRTSObject>(scrnPos, mUnitCollection.layerDef);
        var targetUnit = targetRtsObj as UnitBase;
        if (targetUnit == mSelectedUnit) return;

        {
            selectedUnit = targetUnit;
            if (targetUnit != null)
                mLayerEvalCur = GlobalDataGame.Instance.SurfaceLayerMaskGet(targetUnit.tag);
            else
                mLayerEvalCur = 0;
        }
    }

    public void UnitSelectClear()
    {
        // Goes through the property, so the old unit's OnDeSelected runs and the event fires with
        // null.
        selectedUnit = null;
    }
    #endregion
}
