using UnityEngine;

/// <summary>
/// Animation curves shared by the UI effects, picked by index.
/// </summary>
public class CurveCollection : MonoBehaviour
{
	[SerializeField] AnimationCurve[] mCurves;

	public AnimationCurve CurveGet(int idx)
	{
		return mCurves[idx];
	}
}
