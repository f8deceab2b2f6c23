using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Steps the engine stand-in's frames for the tests.
/// </summary>
static class Frames
{
	public const float DT = 1f / 60f;

	public static void Run(int count)
	{
		for (int i = 0; i < count; i++) Engine.Step(DT);
	}

	public static void RunSeconds(float seconds)
	{
		Run((int)Math.Ceiling(seconds / DT));
	}

	/// <summary>Steps until cond holds; fails after maxSeconds of frames.</summary>
	public static void Until(Func<bool> cond, float maxSeconds = 10f, string what = "condition")
	{
		for (float t = 0f; t < maxSeconds; t += DT)
		{
			if (cond()) return;
			Engine.Step(DT);
		}
		Assert.True(cond(), what + " not reached in " + maxSeconds + " s");
	}
}
