// Stand-in for Unity's rendering types: renderers, meshes, materials, shaders, textures, GUI and
// gizmos. They hold their values; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		bool mEnabled = true;
		Material[] mMaterials = new Material[0];
		/// <summary>The copies this renderer made for material/materials.</summary>
		[NonSerialized] List<Material> mOwned = new List<Material>();

		public bool enabled
		{
			get { return mEnabled; }
			set { mEnabled = value; }
		}

		public Material sharedMaterial
		{
			get { return mMaterials.Length > 0 ? mMaterials[0] : null; }
			set
			{
				if (mMaterials.Length == 0) mMaterials = new Material[1];
				mMaterials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])mMaterials.Clone(); }
			set { mMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		/// <summary>The renderer's own copy of its first material, made at the first get.</summary>
		public Material material
		{
			get
			{
				if (mMaterials.Length == 0) mMaterials = new Material[1];
				return Own(0);
			}
			set { sharedMaterial = value; }
		}

		/// <summary>From the MeshFilter's mesh; without one, an empty box at the position.</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				if (mf == null || mf.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
				Bounds b = mf.sharedMesh.bounds;
				return Collider.BoxBounds(transform.localToWorldMatrix, b.center, b.size);
			}
		}

		/// <summary>
		/// isVisible here only checks that the renderer is enabled and its object is active in the
		/// hierarchy, while Unity's is true only while some camera actually renders it.
		/// </summary>
		public bool isVisible { get { return mEnabled && mGameObject.activeInHierarchy; } }

		/// <summary>A missing material gets a blank one, as the art is not there.</summary>
		Material Own(int index)
		{
			Material m = mMaterials[index];
			if (m != null && mOwned.Exists(o => ReferenceEquals(o, m))) return m;
			Material copy = m != null ? new Material(m) : new Material((Shader)null);
			copy.name = (m != null ? m.name : "Default-Diffuse") + " (Instance)";
			mMaterials[index] = copy;
			mOwned.Add(copy);
			return copy;
		}
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		[NonSerialized] Mesh mOwned;

		/// <summary>The filter's own copy of its mesh, made at the first get; a new mesh if none.</summary>
		public Mesh mesh
		{
			get
			{
				if (sharedMesh != null && ReferenceEquals(sharedMesh, mOwned)) return sharedMesh;
				Mesh copy = sharedMesh != null ? (Mesh)sharedMesh.CloneAsset() : new Mesh();
				if (sharedMesh != null) copy.name = sharedMesh.name + " Instance";
				sharedMesh = mOwned = copy;
				return copy;
			}
			set { sharedMesh = value; }
		}
	}

	/// <summary>The arrays are copied in and out, as Unity does.</summary>
	public class Mesh : Object
	{
		Vector3[] mVertices = new Vector3[0];
		Vector3[] mNormals = new Vector3[0];
		Vector2[] mUv = new Vector2[0];
		Vector2[] mUv2 = new Vector2[0];
		Color[] mColors = new Color[0];
		int[] mTriangles = new int[0];
		public Bounds bounds;

		public Mesh() { }

		public Vector3[] vertices { get { return Copy(mVertices); } set { mVertices = Copy(value); } }
		public Vector2[] uv { get { return Copy(mUv); } set { mUv = Copy(value); } }
		public Color[] colors { get { return Copy(mColors); } set { mColors = Copy(value); } }

		/// <summary>Setting the triangles recalculates the bounds, as in Unity.</summary>
		public int[] triangles
		{
			get { return Copy(mTriangles); }
			set
			{
				mTriangles = Copy(value);
				RecalculateBounds();
			}
		}

		public void RecalculateBounds()
		{
			if (mVertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(mVertices[0], Vector3.zero);
			foreach (Vector3 v in mVertices) b.Encapsulate(v);
			bounds = b;
		}

		/// <summary>Each vertex gets the area-weighted average of its triangles' normals.</summary>
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[mVertices.Length];
			for (int i = 0; i + 2 < mTriangles.Length; i += 3)
			{
				int a = mTriangles[i], b = mTriangles[i + 1], c = mTriangles[i + 2];
				Vector3 face = Vector3.Cross(mVertices[b] - mVertices[a], mVertices[c] - mVertices[a]);
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			mNormals = n;
		}

		public void Clear()
		{
			mVertices = new Vector3[0];
			mNormals = new Vector3[0];
			mUv = new Vector2[0];
			mUv2 = new Vector2[0];
			mColors = new Color[0];
			mTriangles = new int[0];
			bounds = new Bounds();
		}

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
	}

	/// <summary>Properties are kept by name; a color never set reads as white.</summary>
	public class Material : Object
	{
		Dictionary<string, object> mValues = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = 2000;

		internal Material() { }

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			mValues = new Dictionary<string, object>(source.mValues);
			name = source.name;
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get
			{
				object v;
				return mValues.TryGetValue("_MainTex", out v) ? v as Texture : null;
			}
			set { SetTexture("_MainTex", value); }
		}

		public void SetColor(string propertyName, Color color) { mValues[propertyName] = color; }

		public Color GetColor(string propertyName)
		{
			object v;
			if (mValues.TryGetValue(propertyName, out v))
			{
				if (v is Color) return (Color)v;
				if (v is Vector4) return (Vector4)v;
			}
			return Color.white;
		}

		public void SetFloat(string propertyName, float value) { mValues[propertyName] = value; }

		public void SetTexture(string propertyName, Texture texture) { mValues[propertyName] = texture; }
		public void SetMatrix(string propertyName, Matrix4x4 matrix) { mValues[propertyName] = matrix; }

		internal override Object CloneAsset()
		{
			Material copy = (Material)base.CloneAsset();
			copy.mValues = new Dictionary<string, object>(mValues);
			return copy;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, Color> sGlobalColors = new Dictionary<string, Color>();

		static Shader()
		{
			Engine.sOnReset += () => sGlobalColors.Clear();
		}

		internal Shader() { }

		/// <summary>Every name is found: the same Shader object each time.</summary>
		public static Shader Find(string name)
		{
			// A name that matches no shader still yields a new Shader here, cached under that
			// name, whereas Unity's Shader.Find returns null for an unknown name.
			name = name ?? string.Empty;
			Shader s;
			if (!sShaders.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				sShaders[name] = s;
			}
			return s;
		}

		public static void SetGlobalColor(string propertyName, Color color) { sGlobalColors[propertyName] = color; }

		/// <summary>
		/// Empty body: no shader variant is prepared, unlike Unity, where this call warms up all
		/// shaders for rendering.
		/// </summary>
		public static void WarmupAllShaders() { }
	}

	public class Texture : Object
	{
		internal int mWidth, mHeight;
		public TextureWrapMode wrapMode;

		protected Texture() { }

		public int width { get { return mWidth; } }
		public int height { get { return mHeight; } }
	}

	/// <summary>Keeps its pixels as bytes, so values read back as the format stores them.</summary>
	public class Texture2D : Texture
	{
		static Texture2D sWhite, sBlack;
		TextureFormat mFormat;
		Color32[] mPixels;

		/// <summary>A blank texture standing for missing art: 4x4 white.</summary>
		internal Texture2D() : this(4, 4)
		{
			Fill(Color.white);
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

		/// <summary>
		/// The mipmap argument is ignored in this stub and only the base level of pixels is kept,
		/// while Unity allocates a mip chain when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			mFormat = format;
			Allocate(width, height);
		}

		/// <summary>Coordinates outside the texture repeat or clamp by wrapMode.</summary>
		public Color GetPixel(int x, int y)
		{
			int i = Index(x, y);
			return i < 0 ? new Color(0f, 0f, 0f, 0f) : (Color)mPixels[i];
		}

		public void SetPixel(int x, int y, Color color)
		{
			int i = Index(x, y);
			if (i >= 0) mPixels[i] = Stored(color);
		}

		public void SetPixels(Color[] colors)
		{
			for (int i = 0; i < mPixels.Length && i < colors.Length; i++) mPixels[i] = Stored(colors[i]);
		}

		public Color32[] GetPixels32() { return (Color32[])mPixels.Clone(); }

		/// <summary>
		/// Empty body: GetPixel already reads what SetPixel wrote, and makeNoLongerReadable is
		/// ignored, so the pixels stay readable, whereas Unity uploads them to the GPU here and,
		/// with that flag, drops the readable copy.
		/// </summary>
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

		/// <summary>The pixels are cleared, as their content after Resize is undefined in Unity.</summary>
		public bool Resize(int width, int height)
		{
			Allocate(width, height);
			return true;
		}

		internal override Object CloneAsset()
		{
			Texture2D copy = (Texture2D)base.CloneAsset();
			copy.mPixels = (Color32[])mPixels.Clone();
			return copy;
		}

		void Allocate(int width, int height)
		{
			mWidth = Math.Max(0, width);
			mHeight = Math.Max(0, height);
			mPixels = new Color32[mWidth * mHeight];
			Fill(new Color(0f, 0f, 0f, 0f));
		}

		void Fill(Color c)
		{
			Color32 s = Stored(c);
			for (int i = 0; i < mPixels.Length; i++) mPixels[i] = s;
		}

		static Texture2D Filled(Color c, string name)
		{
			Texture2D t = new Texture2D(4, 4, TextureFormat.RGBA32, false);
			t.Fill(c);
			t.name = name;
			return t;
		}

		int Index(int x, int y)
		{
			if (mWidth == 0 || mHeight == 0) return -1;
			if (wrapMode == TextureWrapMode.Repeat)
			{
				x = ((x % mWidth) + mWidth) % mWidth;
				y = ((y % mHeight) + mHeight) % mHeight;
			}
			else
			{
				x = Math.Min(Math.Max(x, 0), mWidth - 1);
				y = Math.Min(Math.Max(y, 0), mHeight - 1);
			}
			return y * mWidth + x;
		}

		/// <summary>The value as the format keeps it: no alpha in RGB24, only alpha in Alpha8,
		/// 4 bits a channel in ARGB4444.</summary>
		Color32 Stored(Color32 c)
		{
			switch (mFormat)
			{
				case TextureFormat.RGB24: c.a = 255; break;
				case TextureFormat.Alpha8: c.r = c.g = c.b = 255; break;
				case TextureFormat.ARGB4444:
					c = new Color32((byte)((c.r + 8) / 17 * 17), (byte)((c.g + 8) / 17 * 17), (byte)((c.b + 8) / 17 * 17), (byte)((c.a + 8) / 17 * 17));
					break;
			}
			return c;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		internal RenderTexture() : this(256, 256, 0) { }

		/// <summary>
		/// The depth argument is ignored here, while Unity uses it for the bits of the depth
		/// buffer.
		/// </summary>
		public RenderTexture(int width, int height, int depth)
		{
			mWidth = width;
			mHeight = height;
		}

	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public enum TextureWrapMode { Repeat, Clamp }

	public static class Graphics
	{
		/// <summary>
		/// Both overloads leave dest untouched, unlike Unity, which draws source into dest, through
		/// mat when it is given.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;

		public static void Label(Rect position, string text) { }
	}

	public class GUILayer : Behaviour { }

	public class GUIElement : Behaviour { }

	public class GUITexture : GUIElement
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture;
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	/// <summary>current is a Repaint event unless the host sets another.</summary>
	public class Event
	{
		public static Event current { get; set; } = new Event { type = EventType.Repaint };

		public EventType type;
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8 }

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
		public static bool fog { get; set; }

		static RenderSettings()
		{
			Reset();
			Engine.sOnReset += Reset;
		}

		static void Reset()
		{
			ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
			fog = false;
		}
	}

	public struct LOD
	{
		public float screenRelativeTransitionHeight;
		public Renderer[] renderers;

		public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
		{
			this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
			this.renderers = renderers;
		}
	}

	public class LODGroup : Component
	{
		bool mEnabled = true;
		LOD[] mLods = new LOD[0];
		[NonSerialized] int mForced = -1;
		public float size = 1f;

		public bool enabled
		{
			get { return mEnabled; }
			set { mEnabled = value; }
		}

		public void SetLODs(LOD[] lods) { mLods = lods == null ? new LOD[0] : (LOD[])lods.Clone(); }

		/// <summary>Unity 4's name for SetLODs.</summary>
		public void SetLODS(LOD[] lods) { SetLODs(lods); }

		/// <summary>The level given to ForceLOD; -1 when not forced.</summary>
		public int forcedLOD { get { return mForced; } }

		public void ForceLOD(int index) { mForced = index; }

		/// <summary>
		/// Empty body: size stays as it was set, while Unity recomputes the group's bounds and size
		/// from its renderers.
		/// </summary>
		public void RecalculateBounds() { }
	}

	public class ScriptableObject : Object { }

}
