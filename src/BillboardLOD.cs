/*
 * Overrides the LODGroup by the main camera's orthographic size, rechecked in FixedUpdate only
 * when that size or the static ENABLE_LOD switch changes.
 */
using UnityEngine;

public class BillboardLOD : MonoBehaviour {
	public static bool ENABLE_LOD = true;
	[SerializeField]
	private Billboard mBill;
	[SerializeField]
	private float mMinOrthoSize = 10.0f;

	private float mCurOrtho;

	private LODGroup mLod;

	private bool mEnableLod = true;

	private void Start( ) {
		mLod = GetComponent<LODGroup>( );
		mLod.ForceLOD( 1 );
	}

	private void FixedUpdate( ) {
		Camera lCam = Camera.main;
		if( mCurOrtho != lCam.orthographicSize || mEnableLod != ENABLE_LOD ) {
			mCurOrtho = lCam.orthographicSize;

			int lIdx = 1;
			// At or below mMinOrthoSize the full model shows, larger sizes show the billboard.
			if( mCurOrtho <= mMinOrthoSize )
				lIdx = 0;

			if( ENABLE_LOD ) {
				mBill.LookAtCam( );
				mLod.ForceLOD( lIdx );
			}
			else
				mLod.ForceLOD( 0 );
		}

		mEnableLod = ENABLE_LOD;
	}
}
