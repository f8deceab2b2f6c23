// Stand-in for Unity's audio: clips, sources and the listener. Nothing is heard; a source knows
// whether it is playing, by the clip's length and Time.time.
using System;

namespace UnityEngine
{
	/// <summary>A blank clip: the sound is not there.</summary>
	public class AudioClip : Object
	{
		public float length { get; internal set; }

		internal AudioClip() { }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool mute;
		public bool bypassEffects;
		public bool playOnAwake = true;
		[NonSerialized] bool mPlaying;
		[NonSerialized] bool mPaused;
		/// <summary>Time.time at which the clip started (or starts, after a delay).</summary>
		[NonSerialized] float mStart;
		[NonSerialized] float mPausedAt;

		/// <summary>From Play until Stop; a clip that does not loop ends after its length.</summary>
		public bool isPlaying
		{
			get { return mPlaying && (loop || clip == null || Time.time < mStart + clip.length); }
		}

		/// <summary>The position in the clip, in seconds.</summary>
		public float time
		{
			get
			{
				if (!mPlaying) return mPaused ? mPausedAt : 0f;
				float t = Math.Max(0f, Time.time - mStart);
				float len = clip != null ? clip.length : 0f;
				if (len <= 0f) return 0f;
				return loop ? t % len : Math.Min(t, len);
			}
			set
			{
				if (mPlaying) mStart = Time.time - value;
				else mPausedAt = value;
			}
		}

		/// <summary>Resumes after Pause, else starts the clip from the beginning.</summary>
		public void Play()
		{
			if (clip == null) return;
			mStart = mPaused ? Time.time - mPausedAt : Time.time;
			mPlaying = true;
			mPaused = false;
		}

		/// <summary>The delay is in samples at 44.1 kHz.</summary>
		public void Play(ulong delay)
		{
			if (clip == null) return;
			mStart = Time.time + delay / 44100f;
			mPlaying = true;
			mPaused = false;
		}

		public void Stop()
		{
			mPlaying = false;
			mPaused = false;
		}

		public void Pause()
		{
			if (!isPlaying) return;
			mPausedAt = time;
			mPlaying = false;
			mPaused = true;
		}

		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

	}

}
