/*
 * Builds a flat 16-vertex mesh for the attached MeshFilter: a textured inner square centred on the
 * origin, framed by strips reaching the edges of the orthographic camera's view. Init must run
 * first, since SetOffset and OnScrnUpdate edit mMesh; SetOffset resizes the inner square and
 * OnScrnUpdate refits the outer corners to the camera's aspect.
 */
using UnityEngine;

public class IrisMesh : MonoBehaviour 
{
	const int INNER_OFFSET = 1;

	public Camera mCam;

	Mesh mMesh;

	////////////////////////////////////////////////////////////////////////////////////////////////
	/// PUBLIC
	////////////////////////////////////////////////////////////////////////////////////////////////
	public void Init(Camera cam)
	{
		mCam = cam;
		
		CreatePlaneMesh();
		
		gameObject.GetComponent<MeshFilter>().mesh = mMesh;
	}
	
	////////////////////////////////////////////////////////////////////////////////////////////////
	/// PRIVATE
	////////////////////////////////////////////////////////////////////////////////////////////////
	void CreatePlaneMesh()
	{
		mMesh = new Mesh();
		float yCam = mCam.orthographicSize;
		float xCam = mCam.orthographicSize*mCam.aspect;
		
		// Blow up the Plane mesh based on the Camera 
		Vector3[] vertices = new Vector3[]
		{
			new Vector3(-xCam, yCam, 0.0f),
			new Vector3(-1, yCam, 0.0f),
			new Vector3(1, yCam, 0.0f),
			new Vector3(xCam, yCam, 0.0f),
			
			new Vector3(-xCam, -yCam, 0.0f),
			new Vector3(-1, -yCam, 0.0f),
			new Vector3(1, -yCam, 0.0f),
			new Vector3(xCam, -yCam, 0.0f),

			new Vector3(-1, 1, 0.0f),
			new Vector3(1, 1, 0.0f),
			new Vector3(-1, -1, 0.0f),
			new Vector3(1, -1, 0.0f),

			new Vector3(-1, 1, 0.0f),
			new Vector3(1, 1, 0.0f),
			new Vector3(-1, -1, 0.0f),
			new Vector3(1, -1, 0.0f)
		};
		
		// Vertices 12 to 15 sit where 8 to 11 do but keep UV (0,0), so the surrounding strips
		// sample one texture point while only the inner quad spans the full texture.
		Vector2 uvZero = Vector2.zero;
		Vector2[] UVs = new Vector2[]
		{
			uvZero,
			uvZero,
			uvZero,
			uvZero,
			
			uvZero,
			uvZero,
			uvZero,
			uvZero,

			new Vector2(0,1),
			new Vector2(1,1),
			uvZero,
			new Vector2(1,0),

			uvZero,
			uvZero,
			uvZero,
			uvZero,
		};
		
		// Triangles form the west strip (0,1,4,5), north strip (1,2,12,13), inner quad (8 to 11),
		// south strip (14,15,5,6) and east strip (2,3,6,7).
		int[] tris = new int[]
		{
			0,1,4, 1,5,4,
			1,2,8+4, 2,9+4,8+4,
			8,9,10, 9,11,10,
			14,15,5, 15,6,5,
			2,3,6, 3,7,6
		};

		// Create a square mesh that will extend irrespective of the Cameras view
		mMesh.vertices = vertices;
		mMesh.uv = UVs;
		mMesh.triangles = tris;

		// Default set West-East
		SetOffset(0.5f);
	}
	
	public void OnScrnUpdate()
	{
		float screenCamWidth = mCam.aspect*mCam.orthographicSize;
		
		// Mesh.vertices hands back a copy, so it is edited and assigned back.
		Vector3[] vertices = mMesh.vertices;
		vertices[0].x = -screenCamWidth;
		vertices[4].x = -screenCamWidth;
		vertices[3].x = screenCamWidth;
		vertices[7].x = screenCamWidth;
		
		mMesh.vertices = vertices;
	}

	
	public void SetOffset(float ratio)
	{
		float mult = mCam.aspect+1;
		ratio *= mult;

		Vector3[] vertices = mMesh.vertices;
		// The inner square's half-size ends up as ratio*(aspect+1)*orthographicSize; e.g. ratio
		// 0.5, aspect 1.5, size 5 gives 6.25.
		float innerOffset = ratio*mCam.orthographicSize-1;
		
		int[] indsW = new int[]{1,8,10, 5,12,14};
		for(int i=0; i < indsW.Length; i++)
			vertices[indsW[i]].x = -1 -innerOffset;
		
		int[] indsE = new int[]{2,9,11, 6,13,15};
		for(int i=0; i < indsE.Length; i++)
			vertices[indsE[i]].x = 1 +innerOffset;

		int[] indsN = new int[]{8,9, 12,13};
		for(int i=0; i < indsN.Length; i++)
			vertices[indsN[i]].y = 1 +innerOffset;

		int[] indsS = new int[]{10,11, 14,15};
		for(int i=0; i < indsS.Length; i++)
			vertices[indsS[i]].y = -1 -innerOffset;
		
		mMesh.vertices = vertices;
	}
}
