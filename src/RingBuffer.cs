/*
 * Fixed-size circular store. Add writes at the cursor and wraps to zero at the end, overwriting
 * the oldest sample. Clear resets the cursor and the slots to default, and subclasses define
 * Average.
 */
using UnityEngine;

public abstract class RingBuffer<T> {

	protected T[]	mSamples;
	
	protected int	mCurIdx;
	protected int	mLength;

	public RingBuffer(int maxSample){
		mLength = maxSample;
		mSamples = new T[maxSample];
	}
	
	public void Add(T curSample){
		mSamples[mCurIdx++] = curSample;
		
		if(mCurIdx >= mLength){
			mCurIdx = 0;
		}
	}
	
	public void Clear(){
		mCurIdx = 0;
		mSamples = new T[mLength];
	}

	public abstract T Average();
}
