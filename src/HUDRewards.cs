using UnityEngine;

/// <summary>
/// The rewards at stake in a battle: reputation, victory points and experience.
/// </summary>
public class HUDRewards : MonoBehaviour
{
	[SerializeField] tk2dTextMesh mLblRep;
	[SerializeField] tk2dTextMesh mLblVp;
	[SerializeField] tk2dTextMesh mLblExp;

	public void RewardSet(int rep, int vp, int exp)
	{
		mLblRep.text = rep.StrNumberFormat();
		mLblVp.text = vp.StrNumberFormat();
		mLblExp.text = exp.StrNumberFormat();
	}
}
