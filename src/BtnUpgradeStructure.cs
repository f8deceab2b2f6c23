using UnityEngine;

/// <summary>
/// Upgrade button for structures; the sprite and name come from the structure config.
/// </summary>
public class BtnUpgradeStructure : BtnUpgrade<STRUCTURES>
{
	protected override void OnAwake()
	{
		int spriteId = mSpriteUnit.GetSpriteIdByName(GlobalDataGame.SpriteAvatarNameGet(mType));
		mSpriteUnit.SetSprite(spriteId);
		mSpriteUnitLocked.SetSprite(spriteId);

		mLblUnit.text = GlobalDataGame.Instance.StructureInfoGet(mType).mName;
	}
}
