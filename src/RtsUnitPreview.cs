/*
 * Shows one placement preview at a time for the unit or structure about to be placed, taking its
 * transform from enum-indexed arrays. It moves the preview to the land or sea point under a screen
 * position and tints a shared material green or red by whether the nearest A* node there is
 * walkable. UnitSet and StructureSet hide the old preview, swap in the new one and then run
 * UnitPosSet. After that, UnitPosSet can be called alone as the pointer moves. Done hides the
 * preview, clears it and disables the component.
 */
using UnityEngine;
using Pathfinding;

public class RtsUnitPreview : MonoBehaviour
{
    [SerializeField]
    Material        mMatPreview;

    /// <summary>
    /// Indexed by casting a UNITS value to int, so UnitSet needs a filled entry for each value it
    /// can receive; mStructurePreview is used the same way with STRUCTURES.
    /// </summary>
    [EnumArrayMap(typeof(UNITS))]
    public Transform[]          mUnitPreviews;

    [EnumArrayMap(typeof(STRUCTURES))]
    public Transform[]          mStructurePreview;

    Transform           mUnitPreviewCur;
    /// <summary>
    /// Mirrors the tint last written to mMatPreview; IsValid compares against it to skip rewriting
    /// the material when nothing changed.
    /// </summary>
    bool                mValid;


    // PROPERTIES ON/////////////////////////////////////////////////////////////////
    public Transform previewUnit { get { return mUnitPreviewCur; } }
    /// <summary>
    /// Reads false and ignores writes while no preview is current, so callers such as UnitPosSet
    /// need not null-check.
    /// </summary>
    public bool show { 
        get 
        { 
            if(mUnitPreviewCur != null)
                return mUnitPreviewCur.gameObject.activeSelf;
            return false;
        }
        set 
        {
            if(mUnitPreviewCur != null)
                mUnitPreviewCur.gameObject.SetActive(value);
        }
    }
    public bool isValid 
    { 
        get { return mValid; } 
        set
        {
            IsValid(value, true);
        }
    }
    // PROPERTIES OFF/////////////////////////////////////////////////////////////////


    // MONOBEHAVIOURS ON/////////////////////////////////////////////////////////////////
    void Awake()
    {
        // Forced so the material starts with the valid tint whatever colour it held before.
        IsValid(true, true);
    }
    // MONOBEHAVIOURS OFF/////////////////////////////////////////////////////////////////


    // PUBLICS ON/////////////////////////////////////////////////////////////////
    public void UnitSet(UNITS unitType, Vector2 scrnPos)
    {
        if(mUnitPreviewCur != null)
        {
            mUnitPreviewCur.gameObject.SetActive(false);
        }

        // The enum value picks the slot directly, so the array must hold a transform at that
        // index.
        mUnitPreviewCur   = mUnitPreviews[(int)unitType];

        // Not forced, so the material is rewritten only if the previous preview was left invalid.
        IsValid(true);

        UnitPosSet(scrnPos);
    }

    public void StructureSet(STRUCTURES type, Vector2 scrnPos)
    {
        if(mUnitPreviewCur != null)
        {
            mUnitPreviewCur.gameObject.SetActive(false);
        }

        mUnitPreviewCur = mStructurePreview[(int)type];

        IsValid(true);

        UnitPosSet(scrnPos);

        // rotation
        Vector3 eulr = Camera.main.transform.rotation.eulerAngles;
        // Keeps the camera's yaw and roll, drops its pitch and turns a further 135 degrees; a
        // camera yaw of 45 gives the structure a yaw of 180.
        eulr.x = 0;
        eulr.y += 135;
        mUnitPreviewCur.rotation = Quaternion.Euler( eulr );
    }

    public void UnitPosSet(Vector2 scrnPos)
    {
        if(mUnitPreviewCur == null)
            return;

        Ray ray = Camera.main.ScreenPointToRay(scrnPos);
        RaycastHit hit;

        GlobalDataGame gameData = GlobalDataGame.Instance;
        // Only colliders on the land or sea layers count; a miss hides the preview and leaves its
        // position and tint as they were.
        if(Physics.Raycast(ray, out hit, Mathf.Infinity, gameData.layerLand | gameData.layerSea))
        {
            bool checkAstar = true;
            NNConstraint nnConstraint = NNConstraint.None;
            nnConstraint.graphMask = gameData.AstarGraphMaskGet(mUnitPreviewCur.tag);

            // Single-bit mask for the hit collider's layer, e.g. layer 4 gives 16, which equals
            // layerSea only when layerSea is exactly that one layer.
            LayerMask hitTerrainMask = 1 << hit.collider.gameObject.layer;

            // Land units hide over sea and sea units hide over land, returning before position or
            // tint change; any other tag goes straight on to the A* test.
            if(mUnitPreviewCur.tag == "UNIT_LAND" || mUnitPreviewCur.tag == "UNIT_LAND_INFANTRY")
            {
                if(hitTerrainMask == gameData.layerSea)
                {
                    show = false;
                    return;
                }
            }
            else if(mUnitPreviewCur.tag == "UNIT_SEA")
            {
                if(hitTerrainMask == gameData.layerLand)
                {
                    show = false;
                    return;
                }
            }
            
            if(checkAstar)
            {
                // The graph mask chosen from the preview's tag limits the search to that movement
                // type's graphs, and the nearest node's walkability alone sets the tint.
                NNInfo nn = AstarPath.active.GetNearest(hit.point, nnConstraint);
                if(!nn.node.Walkable)
                {
                    IsValid(false);
                }
                else
                {
                    IsValid(true);
                }
            }
            else
            {
                IsValid(true);
            }

            // The preview moves even when tinted invalid, so the player sees where the blocked
            // spot is.
            mUnitPreviewCur.position = hit.point;
        }
        else
        {
            show = false;
        }
    }

    public void Done()
    { 
        if(mUnitPreviewCur != null)
        {
            mUnitPreviewCur.gameObject.SetActive(false);
        }
        mUnitPreviewCur = null;
        this.enabled = false;
    }
    // PUBLICS OFF/////////////////////////////////////////////////////////////////


    // PRIVATES ON/////////////////////////////////////////////////////////////////
    void IsValid(bool isValid, bool force = false)
    {
        // Without force, a call that would not change mValid does no material write.
        if(!force && mValid == isValid)
            return;

        mValid = isValid;
        Color toColor = mValid ? Color.green : Color.red;
        toColor.a = 0.5f;

        // This recolours the Material object itself, so every renderer that shares it shows the
        // same tint.
        mMatPreview.color = toColor;
    }
    // PRIVATES OFF/////////////////////////////////////////////////////////////////


    void OnTriggerStay(Collider col)
    {
        print("ENTER:" + this.name + " " + col.gameObject.name);
    }
}
