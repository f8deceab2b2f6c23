/*
 * Shows one unit's avatar sprite with a count label, and reports its size through IHasSize from
 * the layout's bounds.
 */
using UnityEngine;

public class UnitAvatarCount : MonoBehaviour, IHasSize
{
    [SerializeField]
    private tk2dTextMesh
        mLblCount;
    [SerializeField]
    private tk2dSprite
        mSpriteAvatar;

    private tk2dUILayout
        mLayout;

    public tk2dUILayout layout
    {
        get 
        {
            return mLayout;
        }
    }

    public Material matSprite
    {
        set
        {
            mSpriteAvatar.renderer.material = value;
        }
    }

    public Vector2 size
    {
        get
        { 
            return mLayout.GetMaxBounds() - mLayout.GetMinBounds();
        }
        set
        {
            
        }
    }

    void Awake()
    {
        mLayout = GetComponentInChildren<tk2dUILayout>();
    }

    public void CountSet(UNITS unit, int count)
    {
        mSpriteAvatar.SetSprite(GlobalDataGame.SpriteAvatarNameGet(unit));

        // The sprite name comes from GlobalDataGame for the given unit, and the count gets a
        // leading x, so 3 becomes "x3".
        mLblCount.text = "x" + count;
    }

}
