// Stand-in for 2D Toolkit tk2dUIProgressBar: a bar filled from 0 to 1.
using UnityEngine;

public class tk2dUIProgressBar : MonoBehaviour
{
	[SerializeField] float mPercent;

	/// <summary>Clamped to 0..1.</summary>
	public float Value
	{
		get { return mPercent; }
		set { mPercent = Mathf.Clamp01(value); }
	}
}
