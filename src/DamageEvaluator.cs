/*
 * Scales a projectile's damage when it hits a target. The target's tag decides its category, the
 * OnDamageRatingGet callback turns the category into a rating, and the rating picks a multiplier.
 */
using System;
using UnityEngine;

public class DamageEvaluator
{
    /// <summary>
    /// Indexed by (int)DMG_RATING; for example, rating index 3 turns damage 100 into 110, and index
    /// 0 zeroes it.
    /// </summary>
    private static float[] DMG_MULTIPLIERS = new float[]{ 0f, 0.9f, 1f, 1.1f };

    public Func<UNIT_CATEGORY, DMG_RATING> OnDamageRatingGet;

    public void OnProjectileHit(GameObject targetHit, ProjectileBase proj, Vector3 pos)
    {
        UNIT_CATEGORY cat = UNIT_CATEGORY.NONE;

        switch(targetHit.tag)
        {
            case "UNIT_LAND":
                cat = UNIT_CATEGORY.VEHICLE;
                break;

            case "UNIT_LAND_INFANTRY":
                cat = UNIT_CATEGORY.INFANTRY;
                break;

            case "UNIT_STRUCTURE":
                cat = UNIT_CATEGORY.STRUCTURE;
                break;

            case "UNIT_AIR":
                cat = UNIT_CATEGORY.AIR;
                break;

            case "UNIT_SEA":
                cat = UNIT_CATEGORY.SHIP;
                break;
        }

        // Targets with any other tag keep their damage unchanged.
        if (cat == UNIT_CATEGORY.NONE)
        {
            return;
        }

        // OnDamageRatingGet must be assigned, or a hit on a tagged target throws
        // NullReferenceException.
        DMG_RATING dmg_rating = OnDamageRatingGet(cat);
        float multiplier = DMG_MULTIPLIERS[(int)dmg_rating];

        proj.damage *= multiplier;
    }
}
