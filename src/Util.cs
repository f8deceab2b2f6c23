using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared helpers: vector and path math, layer masks, number formatting and scene containers.
/// </summary>
public static class Util
{
	static Dictionary<string, Transform> mContainers = new Dictionary<string, Transform>();

	/// <summary>
	/// The first count elements of src.
	/// </summary>
	public static T[] ArrayCopy<T>(T[] src, int count)
	{
		T[] res = new T[count];
		System.Array.Copy(src, res, count);
		return res;
	}

	/// <summary>
	/// Where ratio lies between min and max, clamped to 0..1; (0.2, 1, 0.6) gives 0.5.
	/// </summary>
	public static float CalcRelativeRatio(float min, float max, float ratio)
	{
		return Mathf.Clamp01((ratio - min) / (max - min));
	}

	/// <summary>
	/// Moves child under the GameObject named containerName, made on first use under parent (or at
	/// the root).
	/// </summary>
	public static void GameObjectContainerAdd(string containerName, Transform child, Transform parent = null)
	{
		Transform container = null;
		if(parent != null)
		{
			container = parent.Find(containerName);
		}
		else
		{
			mContainers.TryGetValue(containerName, out container);
		}

		if(container == null)
		{
			container = new GameObject(containerName).transform;
			container.parent = parent;
			if(parent == null)
			{
				mContainers[containerName] = container;
			}
		}
		child.parent = container;
	}

	/// <summary>
	/// The next index, back to 0 after maxIdx.
	/// </summary>
	public static int IncrementWrap(int idx, int maxIdx)
	{
		return (idx >= maxIdx) ? 0 : idx + 1;
	}

	/// <summary>
	/// Even-odd crossing test of point against the closed polygon.
	/// </summary>
	public static bool IsPointInPolygon(Vector2[] polygon, Vector2 point)
	{
		bool inside = false;
		for(int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
		{
			Vector2 a = polygon[i];
			Vector2 b = polygon[j];
			if((a.y > point.y) != (b.y > point.y) &&
			   point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x)
			{
				inside = !inside;
			}
		}
		return inside;
	}

	public static bool LayerContains(int layer, int layerMask)
	{
		return (layerMask & (1 << layer)) != 0;
	}

	/// <summary>
	/// The index of the lowest layer in the mask; 256 (layer 8) gives 8.
	/// </summary>
	public static int LayerValueToIdx(int layerMaskValue)
	{
		for(int i = 0; i < 32; i++)
		{
			if((layerMaskValue & (1 << i)) != 0)
			{
				return i;
			}
		}
		return 0;
	}

	public static float RoundTo1Decimal(float value)
	{
		return Mathf.Round(value * 10f) / 10f;
	}

	/// <summary>
	/// Thousands separated by commas; 12345 gives "12,345".
	/// </summary>
	public static string StrNumberFormat(this int value)
	{
		return value.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// A 1x1 texture of one colour.
	/// </summary>
	public static Texture2D TextureCreate(Color color, TextureFormat format)
	{
		Texture2D tex = new Texture2D(1, 1, format, false);
		tex.SetPixel(0, 0, color);
		tex.Apply();
		return tex;
	}

	/// <summary>
	/// Shortens v to maxMagnitude when it is longer.
	/// </summary>
	public static void VectorLimit(ref Vector3 v, float maxMagnitude)
	{
		if(v.sqrMagnitude > maxMagnitude * maxMagnitude)
		{
			v = v.normalized * maxMagnitude;
		}
	}

	/// <summary>
	/// The foot of the normal from pt onto the line through lineStart and lineEnd. With a threshold
	/// of 0 or more it stays on the segment extended by threshold at each end; a negative threshold
	/// leaves it anywhere on the line.
	/// </summary>
	public static Vector3 VectorNormalPtGet(Vector3 pt, Vector3 lineStart, Vector3 lineEnd, float threshold = 0f)
	{
		Vector3 line = lineEnd - lineStart;
		float len = line.magnitude;
		if(len <= 0f)
		{
			return lineStart;
		}
		Vector3 dir = line / len;
		float proj = Vector3.Dot(pt - lineStart, dir);
		if(threshold >= 0f)
		{
			proj = Mathf.Clamp(proj, -threshold, len + threshold);
		}
		return lineStart + dir * proj;
	}

	/// <summary>
	/// The part of source perpendicular to the unit vector unitBasis.
	/// </summary>
	public static Vector3 VectorPerpendicularComponent(Vector3 source, Vector3 unitBasis)
	{
		return source - unitBasis * Vector3.Dot(source, unitBasis);
	}

	public static bool WithinRadius(Vector3 a, Vector3 b, float radius)
	{
		return (a - b).sqrMagnitude <= radius * radius;
	}

	/// <summary>
	/// How many screen pixels worldUnits span at worldPos, seen through cam.
	/// </summary>
	public static float WorldUnitsToPixel(float worldUnits, Camera cam, Vector3 worldPos)
	{
		Vector3 a = cam.WorldToScreenPoint(worldPos);
		Vector3 b = cam.WorldToScreenPoint(worldPos + cam.transform.right * worldUnits);
		return Vector2.Distance(a, b);
	}
}
