/*
 * Base sound manager that owns one looping background-music AudioSource, created in Awake, and
 * leaves sound effects, clip lookup and extra setup to subclasses through abstract members. Awake
 * builds the source before it calls OnAwake, so subclass setup can already use bgmMute and bgmVol.
 * Playing music either swaps the clip at once or, with a positive fade length, fades the old clip
 * out and the new one in. FadeOut fades to silence and clears the clip. Each fade start calls
 * StopAllCoroutines, so only one fade runs at a time.
 */
using UnityEngine;
using System.Collections;

public abstract class AudioMgr<T, U> : MonoBehaviour {

	private AudioSource audioSrcBgm;
	private AudioClip	mClipBgm;

	protected abstract void OnAwake();
	
	public abstract bool sfxMute {get; set;}
	
	public virtual bool bgmMute{
		get{ return audioSrcBgm.mute;}
		set{ audioSrcBgm.mute = value;}
	}
	
	public abstract float sfxVol{set;}
	
	/// <summary>
	/// Target music volume. Fades scale this value instead of overwriting it, so they can always
	/// come back to it.
	/// </summary>
	private float mBgmVol = 0.25f;

	protected AudioMgr(){}
	
	public float bgmVol{
		set{ mBgmVol = value; audioSrcBgm.volume = value;}
	}
	
	void Awake(){
		audioSrcBgm	= gameObject.AddComponent<AudioSource>();
		audioSrcBgm.playOnAwake	= false;
		audioSrcBgm.loop		= true;
		audioSrcBgm.bypassEffects = true;
		
		OnAwake();
	}
	
	public abstract void Play(T sfxId);
	
	//bgmの再生
	public void Play(U bgmId, float fadeInDur = 0f){
		AudioClip clip = BgmGet(bgmId);
		
		// A fade still running is stopped at full volume, so it cannot swap the clip or the volume
		// back later.
		StopAllCoroutines();
		audioSrcBgm.volume = mBgmVol;
		
		// Asking for the clip already assigned only restores the volume, so replaying the current
		// track does not restart it.
		if(clip == audioSrcBgm.clip)
			return;
		
		if(fadeInDur > 0){
			mClipBgm = clip;
			
			StartCoroutine(BgmFade(fadeInDur));
		}else{
			audioSrcBgm.clip = clip;
			audioSrcBgm.Play();
		}
	}
	
	/// <summary>
	/// Fades the current clip out (skipped when there is none), then fades mClipBgm in. Each frame
	/// the ratio moves by smoothDeltaTime / dur; with dur 2 at 60 fps that is about 0.0083, so each
	/// half takes about 120 frames.
	/// </summary>
	IEnumerator BgmFade(float dur){
		
		float curRatio = 1f;
		float vel = 1f / dur;
		
		if(audioSrcBgm.clip != null){
			while(curRatio >= 0f){
				audioSrcBgm.volume = curRatio * mBgmVol;
				
				curRatio -= Time.smoothDeltaTime * vel;
				
				yield return new WaitForEndOfFrame();
			}
		}
		
		curRatio = 0f;
		
		audioSrcBgm.volume = curRatio;
		
		audioSrcBgm.clip = mClipBgm;
		
		audioSrcBgm.Play();
		
		while(curRatio <= 1f){
			audioSrcBgm.volume = curRatio * mBgmVol;
			
			curRatio += Time.smoothDeltaTime * vel;
			
			yield return new WaitForEndOfFrame();
		}
		
		// The loop exits just past 1, so the exact target volume is set here.
		audioSrcBgm.volume = mBgmVol;
		
		mClipBgm = null;
	}
	
	protected abstract AudioClip BgmGet(U bgmId);
	
	//フェードアウトの呼び出し fadeOutDur
	public void FadeOut(float duration){
		StopAllCoroutines();
		StartCoroutine(OnFadeOut(duration));
	}
	
	IEnumerator OnFadeOut(float dur){
		float curRatio = 1f;
		float vel = 1f / dur;
		
		while(curRatio >= 0f){
			audioSrcBgm.volume = curRatio * mBgmVol;
			
			curRatio -= Time.smoothDeltaTime * vel;
			
			yield return new WaitForEndOfFrame();
		}
		
		audioSrcBgm.volume = 0f;
		audioSrcBgm.Stop();
		
		// With the clip cleared, a later Play of the same track starts again instead of being
		// treated as already playing.
		audioSrcBgm.clip = null;
	}
}
