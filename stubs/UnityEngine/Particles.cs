// Stand-in for Unity's ParticleSystem: its settings and whether it plays; no particles are made.
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public float startLifetime = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		[NonSerialized] bool mPlaying;
		[NonSerialized] bool mPaused;
		[NonSerialized] float mStart;
		/// <summary>The time into the system when paused.</summary>
		[NonSerialized] float mElapsed;

		/// <summary>A system that does not loop plays until its last particles die.</summary>
		public bool isPlaying
		{
			get { return mPlaying && (loop || Time.time < mStart + duration + startLifetime); }
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (ps.mPaused) ps.mStart = Time.time - ps.mElapsed;
				else if (!ps.isPlaying) ps.mStart = Time.time;
				ps.mPlaying = true;
				ps.mPaused = false;
			}
		}

		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.mPlaying = false;
				ps.mPaused = false;
			}
		}

		public void Pause(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (!ps.isPlaying) continue;
				ps.mElapsed = Time.time - ps.mStart;
				ps.mPlaying = false;
				ps.mPaused = true;
			}
		}

		public void Clear(bool withChildren = true) { }

		/// <summary>Fast-forwards by t seconds, then pauses, as Unity does.</summary>
		public void Simulate(float t, bool withChildren = true, bool restart = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				float before = ps.mPaused ? ps.mElapsed : (ps.isPlaying ? Time.time - ps.mStart : 0f);
				ps.mElapsed = (restart ? 0f : before) + t;
				ps.mPlaying = false;
				ps.mPaused = true;
			}
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? mGameObject.GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}
	}
}
