/*
 * Tests SceneMgr transitions between two minimal scenes whose roots are SceneTransitionTarget and
 * its subclass SceneTransitionTarget2. Each root creates a main camera in Awake for the transition
 * to draw over. Every test loads the first scene, asks SceneMgr to fade out to the second, and
 * then calls TransitionIn on its own.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Root class of a scene for the transition tests; as the scene's own content it holds the main
/// camera that the transitions draw over.
/// </summary>
public class SceneTransitionTarget : MonoBehaviour
{
	void Awake()
	{
		GameObject cam = new GameObject("Main Camera");
		// The tag lets Camera.main find this camera.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
	}
}

public class SceneTransitionTests
{
	public SceneTransitionTests()
	{
		Engine.Reset();
		Engine.LoadScene("SceneTransitionTarget");
	}

	[Fact]
	public void FadeOutLoadsTheNamedSceneAndFadeInEnds()
	{
		SceneMgr mgr = SceneMgr.Instance;
		GameObject before = Object.FindObjectOfType<SceneTransitionTarget>().gameObject;

		mgr.SetNextScene("SceneTransitionTarget2", SceneMgr.TRANSITION.FADE);
		Assert.True(mgr.isTransitioning);
		// This request comes while a transition is running and is ignored: the first target still
		// loads.
		mgr.SetNextScene("SceneTransitionTarget", SceneMgr.TRANSITION.FADE);

		Frames.Until(() => Application.loadedLevelName != "SceneTransitionTarget", 2f, "scene load");
		Assert.Equal("SceneTransitionTarget2", Application.loadedLevelName);
		// After the load the manager stops at OUT_DONE until TransitionIn is called.
		Assert.Equal(SceneMgr.TRANSITION_STATE.OUT_DONE, mgr.transitionState);
		Assert.True(before == null);
		Assert.NotNull(Object.FindObjectOfType<SceneTransitionTarget2>());
		// The manager outlives the scene change as the same instance, while the old root is
		// destroyed.
		Assert.True(SceneMgr.Instance == mgr);

		mgr.TransitionIn(SceneMgr.TRANSITION.FADE);
		Frames.Until(() => mgr.transitionState == SceneMgr.TRANSITION_STATE.IN_DONE, 2f, "fade in");
	}

	[Theory]
	[InlineData(SceneMgr.TRANSITION.WAVE)]
	[InlineData(SceneMgr.TRANSITION.PIXELLATE)]
	[InlineData(SceneMgr.TRANSITION.IRIS)]
	public void EachTransitionRunsToItsEnd(SceneMgr.TRANSITION type)
	{
		SceneMgr mgr = SceneMgr.Instance;
		mgr.SetNextScene("SceneTransitionTarget2", type);
		Frames.Until(() => Application.loadedLevelName == "SceneTransitionTarget2", 3f, type + " out");
		mgr.TransitionIn(type);
		// Each effect must reach IN_DONE within 3 seconds.
		Frames.Until(() => mgr.transitionState == SceneMgr.TRANSITION_STATE.IN_DONE, 3f, type + " in");
	}
}

public class SceneTransitionTarget2 : SceneTransitionTarget
{
}
