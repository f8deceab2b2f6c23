using UnityEngine;

/// <summary>
/// Upgrade button for units; the sprite and name come from the unit config.
/// </summary>
public class BtnUpgradeUnit : BtnUpgrade<UNITS>
{
	protected override void OnAwake()
	{
		int spriteId = mSpriteUnit.GetSpriteIdByName(GlobalDataGame.SpriteAvatarNameGet(mType));
		mSpriteUnit.SetSprite(spriteId);
		mSpriteUnitLocked.SetSprite(spriteId);

		mLblUnit.text = GlobalDataGame.Instance.UnitInfoGet(mType).mName;
	}
}
