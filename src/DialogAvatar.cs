/*
 * Drives a dialog portrait made of a sprite and a name label found among the object's children.
 * AvatarSet picks the portrait sprite for an NPC, sets the label from GlobalDataGame and applies
 * horizontal flipping. The object hides itself in Awake and stays hidden until someone activates
 * it.
 */
using UnityEngine;

public class DialogAvatar : MonoBehaviour
{
    private tk2dSprite mSprite;
    private tk2dTextMesh mLblAvatarName;
    private Transform mTransform;

    /// <summary>
    /// Returns the Transform cached in Awake.
    /// </summary>
    public Transform transform { get { return mTransform; } }

    /// <summary>
    /// Sets the sprite colour to white with the given alpha, which also removes any earlier tint.
    /// </summary>
    public float alpha
    {
        set
        {
            Color c = new Color(1f, 1f, 1f, value);
            mSprite.color = c;
        }
    }

    /// <summary>
    /// Returns the horizontal size of the sprite's current bounds.
    /// </summary>
    public float width
    {
        get
        {
            return mSprite.GetBounds().size.x;
        }
    }

    private void Awake()
    {
        mTransform = gameObject.GetComponent<Transform>();
        mSprite = gameObject.GetComponentInChildren<tk2dSprite>();
        mLblAvatarName = gameObject.GetComponentInChildren<tk2dTextMesh>();
        gameObject.SetActive(false);
    }
    
    public void AvatarSet(NPC avatar, bool HFlip)
    {
        string spr_name = string.Empty;

        // The shared material is captured before the sprite changes so that it can be put back
        // afterwards.
        Renderer r = mSprite.renderer;
        Material mat = r.sharedMaterial;
        
        // NPC values without a case leave the sprite name empty.
        switch (avatar)
        {
            case NPC.ALLY_CRYSTAL:
                spr_name = "ally_cap_sandra";
                break;

            case NPC.ALLY_SNIPER:
                spr_name = "ally_sgt_shawn";
                break;

            case NPC.ALLY_WILD_CAT:
                spr_name = "ally_ltn_thomas";
                break;

            case NPC.ALLY_LONG_BOW:
                spr_name = "ally_maj_longbow";
                break;

            case NPC.ALLY_STRONG_ARM:
                spr_name = "ally_col_frank";
                break;

            case NPC.ALLY_WIT:
                spr_name = "ally_gen_james";
                break;

            case NPC.ENEMY_SNAKE:
                spr_name = "enemy_ltn_aaron";
                break;

            case NPC.ENEMY_FIERY:
                spr_name = "enemy_cap_ben";
                break;

            case NPC.ENEMY_RUSH:
                spr_name = "enemy_maj_charlie";
                break;

            case NPC.ENEMY_HURRICANE:
                spr_name = "enemy_col_derrick";
                break;

            case NPC.ENEMY_TREMOR:
                spr_name = "enemy_gen_eason";
                break;
        }
        mLblAvatarName.text = GlobalDataGame.NPCNameGet(avatar);
        mSprite.SetSprite(mSprite.GetSpriteIdByName(spr_name));
        mSprite.FlipX = HFlip;
        // Puts back the captured material, replacing whatever material SetSprite left on the
        // renderer.
        r.sharedMaterial = mat;
    }
}
