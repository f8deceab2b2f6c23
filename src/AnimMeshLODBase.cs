/*
 * Drives a mesh-sequence animation on two MeshFilters at once, a default one and a low one. Awake
 * builds one AnimMeshAttr per state from the paired asset arrays; StateSet picks which state
 * plays, and LateUpdate advances both tracks of that state by the scaled frame time, swapping in a
 * mesh only when its frame changes. Each AnimMeshAttr wraps two AnimMesh players sharing one speed
 * multiplier.
 */
using UnityEngine;
using System;
using System.Linq;

public class AnimMeshLODBase : MonoBehaviour
{
	public enum PLACEHOLDER
	{
		TEST_1,
		TEST_2,
		MAX
	}

    [HideInInspector]
	public AnimMeshAsset[] mMeshAssets;
    
	[HideInInspector]
	public AnimMeshAsset[] mMeshAssetsLow;

	[SerializeField]
	MeshFilter mFilter;

	[SerializeField]
	MeshFilter mFilterLow;

	AnimMeshAttr[] mAnimLODs;

	AnimMeshAttr mAnimLODcur;
	int mCurState = -1;
	Type mEnumState;

	int mLoopStartFrame;

	/// <summary>
	/// Name resolved by Type.GetType; the '+' marks a nested type, here the enum inside this class.
	/// </summary>
	[SerializeField]
	string mType = "AnimMeshLODBase+PLACEHOLDER";

	////////////////////////////////////////////////////////////////////////////////////////////////
	/// PUBLIC
	////////////////////////////////////////////////////////////////////////////////////////////////
	public Type enumState
	{
		get
		{
			return Type.GetType(mType);
		}
	}

	public int loopStartFrame
	{
		get { return mLoopStartFrame; }
		set { mLoopStartFrame = value; }
	}
	
	public TransformHolder nodeRefCur
	{ 
		get { return mAnimLODcur.nodeRefCur; }
	}	

	////////////////////////////////////////////////////////////////////////////////////////////////
	/// Overrides
	////////////////////////////////////////////////////////////////////////////////////////////////
	void Awake()
	{
		// Sanity Check and Maintenance Code
		mEnumState = Type.GetType(mType);
		// Failures are only logged; Awake carries on building the state list either way.
		if (mEnumState == null)
			Debug.LogError("Type not defined or found");

		else if (!mEnumState.IsEnum)
			Debug.LogError("T must be an enumerated type");
		
		mAnimLODs = new AnimMeshAttr[mMeshAssets.Length];
		for (int i=0; i < mMeshAssets.Length; i++)
		{
			// mMeshAssetsLow must be at least as long as mMeshAssets, since both are read at the
			// same index.
			mAnimLODs[i] = new AnimMeshAttr(mMeshAssets[i], mMeshAssetsLow[i]);
		}
		
		// State 0 plays until StateSet is called; mCurState stays -1, so a first StateSet(0) still
		// resets playback.
		mAnimLODcur = mAnimLODs[0];
	}

	void LateUpdate()
	{
		if (mAnimLODcur.FrameUpdate(mLoopStartFrame))
		{
	        mFilter.mesh = mAnimLODcur.meshCur;
		}
        // The low track runs on its own timer, so its mesh can change on a different call than the
        // default one.
        if (mAnimLODcur.FrameUpdateLow(mLoopStartFrame))
        {
            mFilterLow.mesh = mAnimLODcur.meshCurLow;
        }
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	/// PUBLIC
	////////////////////////////////////////////////////////////////////////////////////////////////
	public void StateSet(int curState, float spd=1)
	{
		// Set the state only once
	    // When the state is set, DeltaTime and Frame is reset to 0
		if (mCurState != curState)
		{
			// Repeating the current state keeps playback running and ignores spd.
			mCurState = curState;
			// curState is a direct index into mAnimLODs, one entry per asset in mMeshAssets.
			mAnimLODcur = mAnimLODs[mCurState];
			mAnimLODcur.Reset();
            mAnimLODcur.spdMultiplier = spd;
        }
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	/// PRIVATE
	////////////////////////////////////////////////////////////////////////////////////////////////
	static TEnum GetHighestValue<TEnum>()
	{
	    return Enum.GetValues(typeof(TEnum)).Cast<TEnum>().Max();
	}

	public float spdMultiplier
	{
		// Acts on the current state only; switching state with StateSet applies that call's spd
		// instead.
		get { return mAnimLODcur.spdMultiplier; }
		set { mAnimLODcur.spdMultiplier = value; }
	}
}

class AnimMeshAttr
{
	AnimMesh mAssetDefault;
	AnimMesh mAssetLow;
    float mMultiplier = 1.0f;

	////////////////////////////////////////////////////////////////////////////////////////////////
	/// PUBLIC
	////////////////////////////////////////////////////////////////////////////////////////////////
	public AnimMeshAttr(AnimMeshAsset asset, AnimMeshAsset assetLow, float spdMult=1)
	{
		mAssetDefault = new AnimMesh(asset);
		mAssetLow = new AnimMesh(assetLow);
        mMultiplier = spdMult;
	}

    public float spdMultiplier
    {
        get { return mMultiplier; }
        set { mMultiplier = value; }
    }

	public Mesh meshCur
	{
		get 
		{ 
			return mAssetDefault.meshCur; 
		}
	}

	public Mesh meshCurLow
	{
		get { return mAssetLow.meshCur; }
	}
	
	public TransformHolder nodeRefCur
	{ 
		get 
		{ 
			return mAssetDefault.nodeRefCur;		
		}
	}

	public void Reset()
	{
		mAssetDefault.Reset();
		mAssetLow.Reset();
	}
	
	// Returns TRUE if the frame has changed
	public bool FrameUpdate(int loopStartFrame)
	{
		// The scaled delta feeds the frame timer; e.g. multiplier 2 with a 0.016 s frame adds
		// 0.032 s.
		return mAssetDefault.FrameUpdate(Time.deltaTime * mMultiplier, loopStartFrame);
	}

    public bool FrameUpdateLow(int loopStartFrame)
    {
        return mAssetLow.FrameUpdate(Time.deltaTime * mMultiplier, loopStartFrame);
    }
}
