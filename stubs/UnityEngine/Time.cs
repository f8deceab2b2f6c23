// Stand-in for Unity's Time: the clock of the frames that Engine.Step runs.
namespace UnityEngine
{
	public static class Time
	{
		static float sTimeScale = 1f;

		public static float time { get; private set; }
		static float sDeltaTime;
		static bool sInFixedStep;

		/// <summary>Inside FixedUpdate, the fixed step, as in Unity.</summary>
		public static float deltaTime { get { return sInFixedStep ? fixedDeltaTime : sDeltaTime; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return sTimeScale; }
			set { sTimeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance(float unscaledDelta)
		{
			realtimeSinceStartup += unscaledDelta;
			sDeltaTime = unscaledDelta * sTimeScale;
			time += sDeltaTime;
		}

		internal static void EndFrame() { frameCount++; }

		internal static void InFixedStep(bool inStep) { sInFixedStep = inStep; }

		/// <summary>The clocks go on, as they would in one process; only the settings go back.</summary>
		internal static void Reset()
		{
			sTimeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
