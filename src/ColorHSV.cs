using UnityEngine;

/// <summary>
/// Colours picked by hue.
/// </summary>
public static class ColorHSV
{
	/// <summary>
	/// A fully saturated, bright colour with a random hue in degrees between hueMin and hueMax.
	/// </summary>
	public static Color GetRandomColor(float hueMin, float hueMax)
	{
		float h = Mathf.Repeat(Random.Range(hueMin, hueMax), 360f) / 60f;
		float x = 1f - Mathf.Abs(h % 2f - 1f);
		switch((int)h)
		{
			case 0: return new Color(1f, x, 0f);
			case 1: return new Color(x, 1f, 0f);
			case 2: return new Color(0f, 1f, x);
			case 3: return new Color(0f, x, 1f);
			case 4: return new Color(x, 0f, 1f);
			default: return new Color(1f, 0f, x);
		}
	}
}
