/*
 * Lets a building preview follow a surface check, tinting its own material red while the spot is
 * rejected. Place then swaps to a shared material, moves the building to the configured layer and
 * refreshes the A* pathfinding graph over its bounds. OnEnable hooks the checker only while the
 * building is unplaced, and Destroy hands the area back to pathfinding.
 */
using UnityEngine;

public class BuildingBase : EntityBase
{
	[SerializeField]
	LayerMask mTerrainLayer;
	[SerializeField]
	LayerMask mLayer;

	[SerializeField]
	Material mMatShared;
	[SerializeField]
	GameObject mShadow;

	SurfaceChecker mSurface;
	Material mMat;

	bool mPlaced = false;
    Color mColor;

    #region Properties

    public bool placed
    {
        get
        {
            return mPlaced;
        }
    }

    #endregion

    #region MONOUpdate

    protected override void Awake()
	{
		base.Awake();

		mSurface = GetComponent<SurfaceChecker>();
		mMat = GetComponentInChildren<Renderer>().material;
        // Queue 1999 draws the building just before default opaque geometry and the shadow one
        // step earlier; the shared material keeps the same slot after Place.
        mMat.renderQueue = 1999;
        mShadow.renderer.material.renderQueue = mMat.renderQueue - 1;
        mMatShared.renderQueue = mMat.renderQueue;
		mColor = mMat.color;
	}

	void OnEnable()
	{
		// A placed building has given up its surface checker.
		if ( mPlaced ) return;
		mSurface.enabled = true;
		mSurface.mOnPlaceable += OnPlaceable;
	}

	#endregion

	public void Place()
	{
        print("SURF:" + mSurface);
		if ( mSurface.placeable )
		{
			mSurface.mOnPlaceable -= OnPlaceable;
			Destroy( mSurface );
			mSurface = null;
			Destroy( mMat );
			mMat = null;
			GetComponentInChildren<Renderer>().material = mMatShared;

			// setLayer terrain
			int layerMaskSubbed = (int) Mathf.Log( mLayer.value, 2);
			Bounds curMaxBounds = collider.bounds;
            gameObject.layer = layerMaskSubbed;
			AstarPath.active.UpdateGraphs( curMaxBounds );
			mPlaced = true;

            gameObject.isStatic = true;
            mShadow.isStatic = true;
		}
	}

	public void Destroy()
	{
		gameObject.layer = 0;
		AstarPath.active.UpdateGraphs( collider.bounds );
	}

	void OnPlaceable(bool placeable)
	{
		if ( placeable )
		{
			mMat.color = mColor;
		}
		else
		{
			mMat.color = Color.red;
		}
	}
}
