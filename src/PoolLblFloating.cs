using UnityEngine;

/// <summary>
/// Pool of labels that pop up at a world position, rise and fade, e.g. a bonus over a destroyed unit.
/// </summary>
public class PoolLblFloating : ObjectPooler<LblFade>
{
	[SerializeField]
	private AnimationCurve mCurvePop;
	[SerializeField]
	private float mFadeDelay = 1f;

	/// <summary>
	/// The label rises height units above worldPos before it fades.
	/// </summary>
	public void Show(string text, Vector3 worldPos, float height, Color color)
	{
		LblFade lbl = Claim();
		lbl.transform.position = worldPos;
		lbl.Show(text, mCurvePop, mFadeDelay, color, worldPos.y + height);
	}
}
