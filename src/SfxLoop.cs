/*
 * Wraps an AudioSource for sounds fired repeatedly. Play starts looping only if the sound is not
 * already playing, but always resets a timer. Update turns looping off after 1.5 clip lengths with
 * no further Play, letting the current pass finish; a 0.2 s clip keeps looping while Play comes at
 * least every 0.3 s.
 */
using UnityEngine;

[System.Serializable]
public class SfxLoop {
	[SerializeField] private AudioSource mAudioSrc;
	
	private float	mElapsedTime;
	
	private bool mIsPlaying;
	
	public bool mute{
		get{ return mAudioSrc.mute;}
		set{ mAudioSrc.mute = value;}
	}
	
	public float volume{ set{ mAudioSrc.volume = value;}}
	
	public void Play(){
		if(!mIsPlaying){
			mAudioSrc.Play();
			mAudioSrc.loop = true;
		
			mIsPlaying = true;
		}
		
		mElapsedTime = 0f;
	}
	
	public void Update(){
		if(mIsPlaying){
			// Reads clip.length, so the source needs a clip once Play has been called.
			if(mElapsedTime > (mAudioSrc.clip.length * 1.5f)){
				mAudioSrc.loop = false;
				
				mIsPlaying = false;
			}else{
				mElapsedTime += Time.deltaTime;
			}
		}
	}
}
