/*
 * Concrete sound manager keyed by the SFX and BGM enums. It is created on first use from a
 * Resources prefab and kept across scene loads. Clips come from inspector arrays indexed by enum
 * value. MACHINE_GUN and M16 go through SfxLoop objects; values above M16 play as one-shots on a
 * shared source. Mute flags are written to PlayerPrefs on every set, read back in OnAwake, and the
 * loops are ticked in LateUpdate so they can stop once they are no longer replayed.
 */
using UnityEngine;

public sealed class AudioMgrOB2 : AudioMgr<SFX, BGM> {

	[SerializeField, EnumArrayMap(typeof(SFX))]
	private AudioClip[]	mClips;
	
	[SerializeField, EnumArrayMap(typeof(BGM))]
	private AudioClip[]	mClipsBgm;
	
	[SerializeField, Space(10)]
	private AudioSource	mAudioSrcOnShot;
	
	[SerializeField, Space(10)]
	private SfxLoop	mSfxMachineGun;
	
	[SerializeField] private SfxLoop mSfxM16;
	
	private static AudioMgrOB2	mInstance;
	
	public static AudioMgrOB2 Instance{
		get{
			// After OnApplicationQuit this returns null rather than loading a fresh prefab during
			// teardown.
			if(mIsShuttingDown){
				return null;
			}
		
            if(mInstance == null){
                if(!typeof(SFX).IsEnum || !typeof(BGM).IsEnum){
                    Debug.LogError("T must be an enumerated type");
                }
	
                // The prefab must carry an AudioMgrOB2 component; otherwise mInstance stays null
                // and each access loads another copy.
                GameObject obj 	= (GameObject)Instantiate(Resources.Load("Game/Prefabs/Misc/AudioMgr"));			
                DontDestroyOnLoad(obj);
                            
                mInstance = obj.GetComponent<AudioMgrOB2>();
            }
		
            return mInstance;
        }
	}

	private static bool mIsShuttingDown = false;
	
	public override bool sfxMute{
		get{
			return mAudioSrcOnShot.mute;
		}
		set{
			mSfxMachineGun.mute = value;
			mSfxM16.mute		= value;
			mAudioSrcOnShot.mute	= value;
			
			PlayerPrefs.SetInt("SFXM", (value ? 1 : 0));
		}
	}
	
	public override float sfxVol{
		set{
			mSfxMachineGun.volume = value;
			mSfxM16.volume = value;
			mAudioSrcOnShot.volume	= value;
		}
	}
	
	public override bool bgmMute{
		get{
			return base.bgmMute;
		}
		set{
			base.bgmMute = value;
			
			PlayerPrefs.SetInt("BGMM", (value ? 1 : 0));
		}
	}

	protected override void OnAwake(){
		
		// GetInt returns 0 for a missing key, so a first run starts unmuted. Going through the
		// setters also writes the values back.
		sfxMute = PlayerPrefs.GetInt("SFXM") == 1;
		
		bgmMute = PlayerPrefs.GetInt("BGMM") == 1;
	}

	protected override AudioClip BgmGet(BGM bgmId){
		// NONE has no clip: playing it silences the music.
		return bgmId == BGM.NONE ? null : mClipsBgm[(int)bgmId];
	}

	public override void Play(SFX sfxId){
		int sfxValue = (int)sfxId;
		
		if(sfxValue == (int)SFX.NONE){
			return;
		}

		// Depends on enum order: values above M16 index mClips as one-shots. Values up to M16
		// other than the two loop ids match no case and play nothing.
		if(sfxValue > (int)SFX.M16){
			mAudioSrcOnShot.PlayOneShot(mClips[sfxValue]);
		}else{
			switch(sfxId){
				case SFX.MACHINE_GUN:
					mSfxMachineGun.Play();
				break;
				case SFX.M16:
					mSfxM16.Play();
				break;
			}
		}
	}
	
	/// <summary>
	/// Runs after Update, so a gun fired every frame has its loop timer reset before the timer is
	/// checked.
	/// </summary>
	void LateUpdate(){
		mSfxMachineGun.Update();
		mSfxM16.Update();
	}
	
	void OnApplicationQuit(){
		mIsShuttingDown = true;
	}
}
