/*
 * Steps through a mesh sequence from an AnimMeshAsset, one frame per frameDeltaTime of accumulated
 * time; meshCur and nodeRefCur read the asset arrays at the current index, and Reset rewinds it to
 * zero.
 */
using UnityEngine;
using System;

public class AnimMesh : System.Object
{
	public AnimMeshAsset mAsset;
	
	public float mDeltaTimeCur;
	public int mFrameCur;

	/////////////////////////////
	// PUBLIC
	/////////////////////////////
	public AnimMesh(AnimMeshAsset asset)
	{
		mAsset = asset;
	}

	public Mesh meshCur
	{
		get 
		{ 
			return mAsset.meshes[mFrameCur]; 
		}
	}
	
	public TransformHolder nodeRefCur
	{
		get 
		{ 
			if (mAsset.nodeRefs.Length == 0)
				return null;
			
			// A non-empty nodeRefs is read at the same frame index as meshes.
			return mAsset.nodeRefs[mFrameCur];		
		}
	}

	public void Reset()
	{
		mDeltaTimeCur = 0;
		mFrameCur = 0;	
	}

	// Returns TRUE if the frame has changed
	public bool FrameUpdate(float curDeltaTime, int loopStartFrame)
	{
        if (mAsset == null)
        {
            return false;
        }
			
		// Without looping, an index past the end is pulled back to the last frame.
		if (loopStartFrame < 0 && mFrameCur >= mAsset.meshes.Length)
		{
			mFrameCur = mAsset.meshes.Length-1;
			return false;
		}
			
		
		bool isFrameChanged = false;
		// Time is tested before this call's delta is added, and at most one frame advances per
		// call; e.g. step 0.1 with 0.25 stored advances once, leaving 0.15 plus the new delta.
		if (mDeltaTimeCur >= mAsset.frameDeltaTime)
		{			
			if (mFrameCur+1 >= mAsset.meshes.Length)
			{
				if (loopStartFrame >= 0)
				{
					mFrameCur = loopStartFrame;
				}
			}
			else
			{
				mFrameCur++;
			}
			
			// If even the next frame is triggered, we don't want to overwrite that 
			mDeltaTimeCur -= mAsset.frameDeltaTime;
			isFrameChanged = true;
		}
		
		mDeltaTimeCur += curDeltaTime;
		return isFrameChanged;
	}
}
