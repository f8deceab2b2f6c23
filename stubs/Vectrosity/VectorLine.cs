// Stand-in for Vectrosity VectorLine: a line through screen (2D) or world (3D) points, with its width,
// colours and texture settings, and the GameObject that would hold its mesh. The points arrays are the
// caller's own, as in Vectrosity, so writing them changes the line. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public class VectorLine
	{
		/// <summary>The camera made by SetCamera for screen-space lines, and the one set for world-space
		/// lines.</summary>
		static Camera sCamera;
		static Camera sCamera3D;
		/// <summary>The end caps made by SetEndCap, by name.</summary>
		static readonly HashSet<string> sEndCaps = new HashSet<string>();

		Vector2[] mPoints2;
		Vector3[] mPoints3;
		readonly LineType mLineType;
		readonly GameObject mVectorObject;
		string mName;
		bool mActive = true;
		int mDrawStart;
		int mDrawEnd;
		string mEndCap;
		Color mColor;
		/// <summary>One colour per segment.</summary>
		Color[] mColors;

		public float lineWidth;
		public float textureScale;
		public float textureOffset;
		public bool continuousTexture;
		public int minDrawIndex;
		public int maxDrawIndex;

		public VectorLine(string name, Vector2[] points, Material material, float width, LineType lineType, Joins joins)
			: this(name, points, null, Color.white, material, width, lineType, joins)
		{
		}

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
			: this(name, null, points, Color.white, material, width, lineType, Joins.None)
		{
		}

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType, Joins joins)
			: this(name, null, points, Color.white, material, width, lineType, joins)
		{
		}

		public VectorLine(string name, Vector3[] points, Color color, Material material, float width, LineType lineType, Joins joins)
			: this(name, null, points, color, material, width, lineType, joins)
		{
		}

		VectorLine(string name, Vector2[] points2, Vector3[] points3, Color color, Material material, float width, LineType lineType, Joins joins)
		{
			if (points2 == null && points3 == null) Debug.LogError("VectorLine " + name + ": the points array is null.");
			mName = name ?? string.Empty;
			mPoints2 = points2;
			mPoints3 = points2 == null ? (points3 ?? new Vector3[0]) : null;
			mLineType = lineType;
			lineWidth = width;
			mColor = color;
			mVectorObject = new GameObject(mName);
			mVectorObject.AddComponent<MeshFilter>();
			mVectorObject.AddComponent<MeshRenderer>().sharedMaterial = material;
			ResetRange();
		}

		public string name
		{
			get { return mName; }
			set
			{
				mName = value ?? string.Empty;
				if (mVectorObject != null) mVectorObject.name = mName;
			}
		}

		/// <summary>The GameObject of the line's mesh, named after the line.</summary>
		public GameObject vectorObject { get { return mVectorObject; } }

		/// <summary>Shows or hides the line (its renderer).</summary>
		public bool active
		{
			get { return mActive; }
			set
			{
				mActive = value;
				if (mVectorObject != null && mVectorObject.renderer != null) mVectorObject.renderer.enabled = value;
			}
		}

		public Vector2[] points2 { get { return mPoints2; } }
		public Vector3[] points3 { get { return mPoints3; } }

		/// <summary>The first and last point indices drawn, clamped to the points.</summary>
		public int drawStart
		{
			get { return mDrawStart; }
			set { mDrawStart = Mathf.Clamp(value, 0, LastIndex()); }
		}

		public int drawEnd
		{
			get { return mDrawEnd; }
			set { mDrawEnd = Mathf.Clamp(value, 0, LastIndex()); }
		}

		/// <summary>The name of an end cap made by SetEndCap, or null or empty for none.</summary>
		public string endCap
		{
			get { return mEndCap; }
			set
			{
				if (!string.IsNullOrEmpty(value) && !sEndCaps.Contains(value))
				{
					Debug.LogError("VectorLine: the end cap \"" + value + "\" has not been set up");
					return;
				}
				mEndCap = value;
			}
		}

		/// <summary>The line's colour; setting it colours every segment.</summary>
		public Color color
		{
			get { return mColor; }
			set { SetColor(value); }
		}

		int PointCount() { return mPoints2 != null ? mPoints2.Length : mPoints3.Length; }

		int LastIndex() { return Mathf.Max(PointCount() - 1, 0); }

		int SegmentCount()
		{
			int n = PointCount();
			return mLineType == LineType.Continuous ? Mathf.Max(n - 1, 0) : n / 2;
		}

		/// <summary>After the points change: the whole line drawn, a colour for each segment.</summary>
		void ResetRange()
		{
			mDrawStart = 0;
			mDrawEnd = LastIndex();
			Color[] colors = new Color[SegmentCount()];
			for (int i = 0; i < colors.Length; i++) colors[i] = mColors != null && i < mColors.Length ? mColors[i] : mColor;
			mColors = colors;
		}

		/// <summary>A new points array of that size, keeping the points that fit.</summary>
		public void Resize(int newCount)
		{
			if (newCount < 0)
			{
				Debug.LogError("VectorLine.Resize: the count must be 0 or more");
				return;
			}
			if (mPoints2 != null) System.Array.Resize(ref mPoints2, newCount);
			else System.Array.Resize(ref mPoints3, newCount);
			ResetRange();
		}

		/// <summary>The line takes this array as its points.</summary>
		public void Resize(Vector3[] newPoints)
		{
			if (mPoints3 == null || newPoints == null)
			{
				Debug.LogError("VectorLine.Resize: a Vector3 array is only for a line made with Vector3 points");
				return;
			}
			mPoints3 = newPoints;
			ResetRange();
		}

		public void ZeroPoints()
		{
			if (mPoints2 != null) System.Array.Clear(mPoints2, 0, mPoints2.Length);
			else System.Array.Clear(mPoints3, 0, mPoints3.Length);
		}

		public void MakeSpline(Vector3[] splinePoints)
		{
			MakeSpline(splinePoints, false);
		}

		/// <summary>Fills all the line's points with a Catmull-Rom spline through splinePoints, back to the
		/// first one when loop is set. A continuous line of n points has n-1 segments; a discrete one
		/// gets a segment per pair of points.</summary>
		public void MakeSpline(Vector3[] splinePoints, bool loop)
		{
			if (splinePoints == null || splinePoints.Length < 2)
			{
				Debug.LogError("VectorLine.MakeSpline needs at least 2 points");
				return;
			}
			int segments = SegmentCount();
			if (segments < 1)
			{
				Debug.LogError("VectorLine.MakeSpline: the line has too few points");
				return;
			}
			int n = splinePoints.Length;
			int spans = loop ? n : n - 1;
			for (int s = 0; s < segments; s++)
			{
				if (mLineType == LineType.Continuous)
				{
					SetPoint(s, SplinePoint(splinePoints, loop, spans * (float)s / segments));
					if (s == segments - 1) SetPoint(s + 1, SplinePoint(splinePoints, loop, spans));
				}
				else
				{
					SetPoint(s * 2, SplinePoint(splinePoints, loop, spans * (float)s / segments));
					SetPoint(s * 2 + 1, SplinePoint(splinePoints, loop, spans * (float)(s + 1) / segments));
				}
			}
		}

		/// <summary>The spline at t, from 0 (first point) to spans (last point, or the first again for a
		/// loop).</summary>
		static Vector3 SplinePoint(Vector3[] p, bool loop, float t)
		{
			int n = p.Length;
			int spans = loop ? n : n - 1;
			int k = Mathf.Min(Mathf.FloorToInt(t), spans - 1);
			float u = t - k;
			Vector3 p0 = p[Index(k - 1, n, loop)], p1 = p[Index(k, n, loop)];
			Vector3 p2 = p[Index(k + 1, n, loop)], p3 = p[Index(k + 2, n, loop)];
			float u2 = u * u, u3 = u2 * u;
			return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
		}

		static int Index(int i, int n, bool loop)
		{
			if (loop) return ((i % n) + n) % n;
			return Mathf.Clamp(i, 0, n - 1);
		}

		void SetPoint(int i, Vector3 v)
		{
			if (mPoints2 != null) mPoints2[i] = new Vector2(v.x, v.y);
			else mPoints3[i] = v;
		}

		public void MakeRect(Rect rect)
		{
			MakeRect(new Vector3(rect.xMin, rect.yMin, 0f), new Vector3(rect.xMax, rect.yMax, 0f));
		}

		/// <summary>The outline of the rectangle of these opposite corners (in the plane of the first):
		/// 5 points closing on the first for a continuous line, 4 pairs for a discrete one.</summary>
		public void MakeRect(Vector3 topLeft, Vector3 bottomRight)
		{
			float z = topLeft.z;
			Vector3[] c = new Vector3[]
			{
				topLeft, new Vector3(bottomRight.x, topLeft.y, z), new Vector3(bottomRight.x, bottomRight.y, z), new Vector3(topLeft.x, bottomRight.y, z)
			};
			bool continuous = mLineType == LineType.Continuous;
			if (PointCount() < (continuous ? 5 : 8))
			{
				Debug.LogError("VectorLine.MakeRect: the line needs " + (continuous ? 5 : 8) + " points");
				return;
			}
			for (int i = 0; i < 4; i++)
			{
				if (continuous) SetPoint(i, c[i]);
				else
				{
					SetPoint(i * 2, c[i]);
					SetPoint(i * 2 + 1, c[(i + 1) % 4]);
				}
			}
			if (continuous) SetPoint(4, c[0]);
		}

		public void SetColor(Color color)
		{
			mColor = color;
			for (int i = 0; i < mColors.Length; i++) mColors[i] = color;
		}

		/// <summary>One colour per segment, blended along the line.</summary>
		public void SetColorsSmooth(Color[] lineColors)
		{
			if (lineColors == null || lineColors.Length != mColors.Length)
			{
				Debug.LogError("VectorLine.SetColorsSmooth: the colours must be as many as the segments (" + mColors.Length + ")");
				return;
			}
			System.Array.Copy(lineColors, mColors, mColors.Length);
		}

		/// <summary>The colour of a segment.</summary>
		public Color GetColor(int index)
		{
			return mColors[index];
		}

		public void Draw()
		{
		}

		public void Draw3D()
		{
		}

		public static void Destroy(ref VectorLine line)
		{
			if (line == null) return;
			Object.Destroy(line.mVectorObject);
			line = null;
		}

		/// <summary>Destroys the line and that GameObject too.</summary>
		public static void Destroy(ref VectorLine line, GameObject go)
		{
			Destroy(ref line);
			if (go != null) Object.Destroy(go);
		}

		/// <summary>Makes (once) the camera "VectorCam" that screen-space lines are drawn with.</summary>
		public static Camera SetCamera(CameraClearFlags clearFlags, bool useOrthographicCamera)
		{
			if (sCamera == null) sCamera = new GameObject("VectorCam").AddComponent<Camera>();
			sCamera.clearFlags = clearFlags;
			sCamera.orthographic = useOrthographicCamera;
			return sCamera;
		}

		/// <summary>The camera that world-space lines are seen by.</summary>
		public static void SetCamera3D(Camera camera)
		{
			sCamera3D = camera;
		}

		/// <summary>The camera made by SetCamera, else the one of SetCamera3D, else the main camera.</summary>
		public static Camera GetCamera()
		{
			if (sCamera != null) return sCamera;
			return sCamera3D != null ? sCamera3D : Camera.main;
		}

		/// <summary>Sets up an end cap that lines can name in endCap; EndCap.None removes it.</summary>
		public static void SetEndCap(string name, EndCap capType, Material material, params Texture2D[] textures)
		{
			if (capType == EndCap.None) sEndCaps.Remove(name);
			else sEndCaps.Add(name);
		}
	}
}
