/*
 * Ring buffer of TouchInfo samples, averaged by taking the mean current and previous positions
 * over the non-null slots and building a new TouchInfo from them. When every slot is empty it
 * returns null.
 */
using UnityEngine;

public class DeltaSampleTouchInfo : RingBuffer<TouchInfo> {

	public DeltaSampleTouchInfo(int maxSample) : base(maxSample){
	}
	
	public override TouchInfo Average(){
		Vector2 avg = Vector2.zero;
		Vector2 avgPrev = Vector2.zero;
		
		int avgDiv = 0;
		
		for(int i = 0;i < mLength;i++){
			if(mSamples[i] != null){
				Debug.Log("TINFO SAMPLE " + i + " D:" + mSamples[i].delta);
			
				avg 	+= mSamples[i].pos;
				avgPrev	+= mSamples[i].posPrev;
				avgDiv++;
			}
		}
		
		if(avgDiv == 0){
			return null;
		}
		
		avg 	/= (float)avgDiv;
		avgPrev	/= (float)avgDiv;
		
		// Example: pos samples (0,0) and (4,2) give an averaged pos of (2,1).
		TouchInfo info = new TouchInfo(avg, avgPrev);
		
		Debug.Log("TINFO AVG " + info.delta);
		
		return info;
	}
}
