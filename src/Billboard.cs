/*
 * Builds a flat quad sized from another renderer's bounds and keeps it facing the main camera.
 * Each visible billboard's Update rewrites the static ROTATION from Camera.main, so all billboards
 * share the last value written; OnEnable and OnBecameVisible just reapply it.
 */
using UnityEngine;

/// <summary>
/// Every billboard copies one shared rotation, taken from the main camera while it is visible.
/// </summary>
public class Billboard : MonoBehaviour {
	public static Quaternion ROTATION = Quaternion.identity;
	[SerializeField]
	private Renderer mOriRenderer;
	[SerializeField]
	private Camera mOriCam;

	private Transform mTrans;
	private Renderer mRend;
	private Mesh mMesh;

	private void Awake( ) {
		mTrans = transform;
		mRend = GetComponent<Renderer>( );

		// The mesh is owned here and destroyed in OnDestroy; Start fills it and needs mOriRenderer
		// and mOriCam assigned first.
		mMesh = new Mesh( );

		MeshFilter lMeshFilter = GetComponent<MeshFilter>( );
		lMeshFilter.mesh = mMesh;
	}

	private void Start( ) {
		Bounds lBounds = mOriRenderer.bounds;
		float lExtentY = lBounds.extents.y;

		// Half height is the source's vertical extent and half width scales it by the camera
		// aspect, e.g. extent 2 and aspect 1.5 give a 6 by 4 quad.
		Vector3 lHalfSize = new Vector3( lExtentY * mOriCam.aspect, lExtentY, 0.0f );

		// Lifting by the half height puts the quad's bottom edge at the original pivot.
		mTrans.Translate( new Vector3( 0.0f, lHalfSize.y, 0.0f ), Space.World );


		Vector3[] verts = new Vector3[] {
			/*0*/new Vector3( -lHalfSize.x, -lHalfSize.y, 0 ),
			/*1*/new Vector3( -lHalfSize.x, lHalfSize.y, 0 ),
			/*2*/new Vector3( lHalfSize.x, lHalfSize.y, 0 ),
			/*3*/new Vector3( lHalfSize.x, -lHalfSize.y, 0 )
	   };

		int[] tris = new int[] { 
			0, 1, 2,
			2, 3, 0
		};
	
		Vector2[] uvs = new Vector2[] { 
			new Vector2( 0, 0 ),
			new Vector2( 0, 1 ), 
			new Vector2( 1, 1 ),
			new Vector2( 1, 0 )
		};

		mMesh.vertices = verts;
		mMesh.uv = uvs;
		mMesh.triangles = tris;
	}

	private void OnEnable( ) {
		LookAtCam( );
	}

	private void OnDestroy( ) {
		Destroy( mMesh );
	}

	private void OnBecameVisible( ) {
		LookAtCam( );
	}

	private void Update( ) {
		if( !mRend.isVisible )
			return;

		SetLookRotation( Camera.main.transform );
		LookAtCam( );
	}

	public Renderer rendererRef {
		set {
			mOriRenderer = value;
		}
	}

	public Renderer renderer {
		get {
			return mRend;
		}
	}

	public void LookAtCam( ) {
		mTrans.rotation = ROTATION;
	}

	public static void SetLookRotation( Transform cam ) {
		ROTATION = Quaternion.LookRotation( cam.rotation * Vector3.forward, cam.rotation * Vector3.up );
	}
}
