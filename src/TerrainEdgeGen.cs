/*
 * Builds a wall mesh along the four edges of a square terrain. Start moves a probe point along
 * each side and casts a ray down onto the terrain collider. Each hit joins a point at this
 * object's height to the hit point as one wall column, and neighbouring columns form quads. Update
 * only draws debug lines for the first side.
 */
using UnityEngine;

public class TerrainEdgeGen : MonoBehaviour 
{
	/// <summary>
	/// Must be assigned in the inspector, because Start calls Raycast on this collider and reads
	/// pixels from mTex.
	/// </summary>
	[SerializeField] Collider mTerrainCollider = null;
	[SerializeField] Texture2D mTex = null;
	[SerializeField] Material mMat = null;

	Mesh mMesh;
	[SerializeField] float mTerrainSize = 1000;
	[SerializeField] Color mColorTop = Color.white;
	[SerializeField] Color mColorBot = Color.black;

	void Awake()
	{
		mMesh = new Mesh();
		MeshFilter mf = gameObject.AddComponent<MeshFilter>();
		mf.mesh = mMesh;
		MeshRenderer mr = gameObject.AddComponent<MeshRenderer>();
		mr.material = mMat;
	}

	// Use this for initialization
	void Start () 
	{
		// 86 gaps of 1000/86 ≈ 11.63 units give 87 columns per side, which makes 174 vertices and
		// 86 quads (516 indices) per side.
		int numRays = 86;
		float raySpacing = mTerrainSize / numRays;
		numRays += 1;
		Vector3[] verts = new Vector3[numRays * 2 * 4];
		int[] verIdx = new int[(numRays - 1) * 6 * 4];
		Vector2[] UVs = new Vector2[numRays * 2 * 4];
		Color[] colors = new Color[numRays * 2 * 4];

		Transform xfm = transform;
		RaycastHit hit;
		Vector3 rayStart = xfm.TransformPoint(Vector3.up * 500);
		Vector2 mapOrigin = new Vector2(rayStart.x, rayStart.z);
		Vector3 dir = Vector3.forward;
		Vector3[] dirs = new Vector3[] {Vector3.right, Vector3.forward, Vector3.left, Vector3.back};
		Color32[] texPixels = mTex.GetPixels32();
		for (int d = 0; d < dirs.Length; ++d)
		{
			dir = dirs[d];
			for (int i = 0; i < numRays; ++i)
			{
				Ray ray = new Ray(rayStart, Vector3.down);
				if (mTerrainCollider.Raycast(ray, out hit, Mathf.Infinity))
				{
					Vector3 pt = rayStart; 	// create the wall from the same x,z 
					pt.y = xfm.position.y;  
					// Each side owns a block of 174 vertices, with even slots at the bottom and
					// odd slots at the top. When a ray misses, its column's slots keep their zero
					// defaults.
					int vertIdx = i * 2 + d * numRays * 2;
					verts[vertIdx] = xfm.InverseTransformPoint(pt);
					verts[vertIdx + 1] = xfm.InverseTransformPoint(hit.point);
					colors[vertIdx] = mColorBot;
					// The top colour samples the texture at the world x,z scaled to the texture
					// size, read row by row; for example, x 500 with width 256 gives px 128.
					int px = Mathf.Clamp((int)(pt.x / mTerrainSize * mTex.width), 0, mTex.width - 1);
					int py = Mathf.Clamp((int)(pt.z / mTerrainSize * mTex.height), 0, mTex.height - 1);
					colors[vertIdx + 1] = texPixels[px + py * mTex.width] * mColorTop;
					// The last column has no neighbour on its side, so it adds no quad.
					if (i < numRays - 1)
					{
						int idx = i * 6 + d * (numRays - 1) * 6;
						verIdx[idx] =  vertIdx;
						verIdx[idx+1] = vertIdx+1;
						verIdx[idx+2] = vertIdx+2;
						verIdx[idx+3] = vertIdx+2;
						verIdx[idx+4] = vertIdx+1;
						verIdx[idx+5] = vertIdx+3;
					}
					int uv = i % 2 == 1 ? 1 : 0;
					UVs[vertIdx] = new Vector2(uv, 0);
					UVs[vertIdx + 1] = new Vector2(uv, 1);
				}
				float margin = 0.1f;
				rayStart += raySpacing * dir;
				// The clamp keeps probes 0.1 inside the square, so each side ends on the corner
				// where the next direction starts.
				rayStart.x = Mathf.Clamp(rayStart.x, mapOrigin.x + margin, mapOrigin.x+ mTerrainSize - margin);
				rayStart.z = Mathf.Clamp(rayStart.z, mapOrigin.y + margin, mapOrigin.y+ mTerrainSize - margin);
			}
		}
		mMesh.vertices = verts;
		mMesh.triangles = verIdx;
		mMesh.uv = UVs;
		mMesh.colors = colors;
		mMesh.RecalculateNormals();
		mMesh.RecalculateBounds();
	}
	public bool mShowRay = true;
	void Update()
	{
		// Only the +x side is traced, with a green probe ray and a red wall segment.
		if (!mShowRay) return;

		Vector3 dir = Vector3.right;
		RaycastHit hit;
		Vector3 rayStart = Vector3.up * 500;
		rayStart = transform.TransformPoint(rayStart);
		float originX = rayStart.x;
		float originZ = rayStart.z;
		int numRays = 86;
		float raySpacing = mTerrainSize / numRays;
		numRays += 1;
		for (int i = 0; i < numRays; ++i)
		{
			Debug.DrawLine(rayStart, rayStart + Vector3.down * 500, Color.green);
			Ray ray = new Ray(rayStart, Vector3.down);
			if (mTerrainCollider.Raycast(ray, out hit, Mathf.Infinity))
			{
				Vector3 pt = rayStart;
				pt.y = transform.position.y;
				Debug.DrawLine(pt, hit.point, Color.red);
			}
			float margin = 0.1f;
			rayStart += dir * raySpacing;
			rayStart.x = Mathf.Clamp(rayStart.x, originX + margin, originX + mTerrainSize - margin);
			rayStart.z = Mathf.Clamp(rayStart.z, originZ + margin, originZ + mTerrainSize - margin);
		}		
	}
}
