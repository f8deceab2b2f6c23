/*
 * Moves the camera so every renderer in mObjs stays in view, easing toward the target each frame.
 * Update picks the orthographic or perspective path by camera mode; both merge the renderers'
 * bounds into one box, aim at its center and back off along the camera's own back direction. In
 * the editor, gizmos draw each box's and the merged box's bounding spheres.
 */
using UnityEngine;

public class CamFOV : MonoBehaviour {
	private delegate void OnBoundSelectCb( Bounds curBound );

	public float mLerpSpeed = 2.0f;
	public Renderer[] mObjs;

	private Camera mCam;
	private Transform mTransform;

	private float mCurBack;
	private Vector3 mCurPos = Vector3.zero;

	public bool mShowBounds = true;

	public float mDistanceOffset;
	public float mBackDist = 10.0f;


	public Renderer[] objects {
		set {
			mObjs = value;
		}
	}

	private void Awake( ) {
		mCam = GetComponent<Camera>( );
		mTransform = GetComponent<Transform>( );
	}

	private void UpdateXX( ) {
		float maxWidth = 0.0f;
		float maxDepth = 0.0f;

		for( int i = 0; i < mObjs.Length; ++i ) {
			Bounds lBound = mObjs[ i ].transform.renderer.bounds;
			Vector3 lPos = mObjs[ i ].transform.position;
			float lWidth = Mathf.Abs( lPos.x ) + lBound.size.x;
			float lDepth = Mathf.Abs( lPos.z ) + lBound.size.z;

			if( lWidth > maxWidth )
				maxWidth = lWidth;

			if( lDepth > maxDepth )
				maxDepth = lDepth;
		}

		float halfFov = mCam.fieldOfView * Mathf.Deg2Rad * 0.5f;
		float len1 = maxDepth / Mathf.Tan( halfFov );
		float len2 = maxWidth / Mathf.Tan( Mathf.Atan( Mathf.Tan( halfFov ) * mCam.aspect ) );


		mCurBack = Mathf.Lerp( mCurBack, Mathf.Max( len2, len1 ) + mDistanceOffset, Time.smoothDeltaTime * mLerpSpeed );
		mTransform.position = mTransform.TransformDirection( Vector3.back * mCurBack );
	}

	private void Update( ) {
		if( mCam.isOrthoGraphic ) {
			UpdateOrthogonal( );
		}
		else {
			UpdatePerspective( );
		}
	}

	private void UpdateOrthogonal( ) {
		if( mObjs == null || mObjs.Length <= 0  )
			return;

		Bounds lBound = CalculateBounds( null );

		// A zero center and zero size box, which an empty list also returns, is skipped.
		if( lBound.Equals( default(Bounds) ) )
			return;

		mCurPos = lBound.center;

		float lDiff = Time.deltaTime * mLerpSpeed;
		// The target size is the enclosing sphere's radius plus mDistanceOffset; with deltaTime
		// 0.016 and mLerpSpeed 2 each frame closes about 3 percent of the gap.
		mCam.orthographicSize = Mathf.Lerp( mCam.orthographicSize, lBound.extents.magnitude + mDistanceOffset, lDiff );
		
		mCurPos += mTransform.TransformDirection( Vector3.back * mBackDist );

		mTransform.position = Vector3.Lerp( mTransform.position, mCurPos, lDiff );
	}

	private void UpdatePerspective( ) {
		if( mObjs == null || mObjs.Length <= 0 )
			return;

		Bounds lBound = mObjs[ 0 ].bounds;

		// Starting from the first renderer's bounds keeps the world origin out of the merged box.
		for( int i = 1; i < mObjs.Length; ++i ) {
			Bounds lCurBound = mObjs[ i ].bounds;
			lBound.Encapsulate( lCurBound );
		}

		mCurPos = lBound.center;
		// Fits a sphere of radius r into the vertical field of view as r / sin(fov/2), e.g. radius
		// 5 and fov 60 give 10 before the offset.
		float lDist = lBound.extents.magnitude / Mathf.Sin( mCam.fieldOfView * Mathf.Deg2Rad * .5f ) + mDistanceOffset;

		mCurPos += mTransform.TransformDirection( Vector3.back * lDist );

		mTransform.position = Vector3.Lerp( mTransform.position, mCurPos, Time.deltaTime * mLerpSpeed );
	}

	/// <summary>
	/// The callback, if given, gets each renderer's own bounds in list order as they are merged.
	/// </summary>
	private Bounds CalculateBounds( OnBoundSelectCb OnBoundSelect = null ) {
		if( mObjs == null || mObjs.Length <= 0 )
			return new Bounds( );

		Bounds lBound = mObjs[ 0 ].bounds;

		if( OnBoundSelect != null )
			OnBoundSelect( lBound );

		for( int i = 1; i < mObjs.Length; ++i ) {
			Bounds lCurBound = mObjs[ i ].bounds;
			lBound.Encapsulate( lCurBound );

			if( OnBoundSelect != null )
				OnBoundSelect( lCurBound );
		}

		return lBound;
	}

	private void OnDrawGizmos( ) {
		if( !enabled || !mShowBounds )
			return;

		Bounds lBound = CalculateBounds( OnDrawBound );

		if( !lBound.Equals( new Bounds( ) ) ) {
			Gizmos.color = Color.cyan;
			Gizmos.DrawWireSphere( lBound.center, lBound.extents.magnitude );
		}
	}

	private void OnDrawBound( Bounds curBound ) {
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere( curBound.center, curBound.extents.magnitude );
	}
}
