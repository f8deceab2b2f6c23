/*
 * Ring buffer of 2D deltas whose average skips zero vectors, so unfilled slots and still frames do
 * not pull the mean toward zero. When no sample is nonzero, it returns zero.
 */
using UnityEngine;

public class DeltaSample : RingBuffer<Vector2> {

	public DeltaSample(int maxSample) : base(maxSample){}
	
	public override Vector2 Average(){
		Vector2 avg = Vector2.zero;
		int avgDiv = 0;
		
		for(int i = 0;i < mLength;i++){
			if(!mSamples[i].Equals(Vector2.zero)){
				Debug.Log("SAMPLE " + i + " X:" + mSamples[i].x 
									+ " Y:" + mSamples[i].y);
				
				avg += mSamples[i];
				avgDiv++;
			}
		}
		
		if(avgDiv == 0){
			return Vector2.zero;
		}
		
		return avg / (float)avgDiv;
	}
}
