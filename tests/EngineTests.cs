/*
 * Checks that the engine reproduces Unity's lifecycle callbacks, coroutines, cloning and scene
 * loading. LifecycleProbe appends every callback and coroutine step to one static list, and the
 * tests compare that list against expected sequences. The EngineTests constructor resets the
 * engine and clears the list, so each test starts from an empty record. CloneProbe and
 * ScenePlaceholders hold serialized references for Instantiate to copy or remap and for LoadScene
 * to fill. Time moves forward only through Engine.Step or Frames.Run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Records its callbacks in order, as the engine calls them.
/// </summary>
public class LifecycleProbe : MonoBehaviour
{
	/// <summary>
	/// Static, so every probe in a test writes to the same list, and entries stay across tests
	/// unless the test constructor clears it.
	/// </summary>
	public static List<string> sCalls = new List<string>();

	void Awake() { sCalls.Add("Awake"); }
	void OnEnable() { sCalls.Add("OnEnable"); }
	void Start() { sCalls.Add("Start"); }
	void FixedUpdate() { sCalls.Add("FixedUpdate"); }
	void Update() { sCalls.Add("Update"); }
	void LateUpdate() { sCalls.Add("LateUpdate"); }
	void OnDisable() { sCalls.Add("OnDisable"); }
	void OnDestroy() { sCalls.Add("OnDestroy"); }

	/// <summary>
	/// Static, so a second WaitSeconds started before the first resumes overwrites the start time
	/// both of them report against.
	/// </summary>
	static float sWaitStart;

	public IEnumerator WaitSeconds(float secs)
	{
		sWaitStart = Time.time;
		sCalls.Add("wait");
		yield return new WaitForSeconds(secs);
		// Reports the whole elapsed time, not the requested wait. Started at 0.25, then stepped by
		// 0.25 and 0.5, it resumes at 1.0 and logs "waited 0.75".
		sCalls.Add("waited " + (Time.time - sWaitStart).ToString("0.00"));
	}

	public IEnumerator Outer()
	{
		sCalls.Add("outer");
		// Yielding the Coroutine from StartCoroutine suspends Outer until Inner has finished.
		// Yielding the bare enumerator at the next step is expected to nest the same way.
		yield return StartCoroutine(Inner());
		sCalls.Add("outer after coroutine");
		yield return Inner();
		sCalls.Add("outer after enumerator");
	}

	IEnumerator Inner()
	{
		// Each null yield resumes one frame later, so "inner done" is logged two frames after
		// Inner begins.
		yield return null;
		yield return null;
		sCalls.Add("inner done " + Time.frameCount);
	}
}

/// <summary>
/// A part of a prefab that refers to its own child and to an object outside it.
/// </summary>
public class CloneProbe : MonoBehaviour
{
	public Transform mChild;
	public GameObject mOutside;
	/// <summary>
	/// Private but serialized, so Instantiate copies it. The test expects 7 on the clone.
	/// </summary>
	[SerializeField] int mValue;
	/// <summary>
	/// Not serialized, so a clone starts at 0, and its own Awake brings it to 1.
	/// </summary>
	[System.NonSerialized] public int mAwakes;

	public int value { get { return mValue; } set { mValue = value; } }

	void Awake() { mAwakes++; }
}

/// <summary>
/// A serializable nested class; scene loading is expected to fill mPart and keep the initializer
/// value of mSpeed.
/// </summary>
[System.Serializable]
public class PlaceholderSettings
{
	public CloneProbe mPart;
	public float mSpeed = 2f;
}

/// <summary>
/// Root class of a scene with serialized fields that the scene would fill.
/// </summary>
public class ScenePlaceholders : MonoBehaviour
{
	/// <summary>
	/// Through EnumArrayMap, mSlots gets one element per SLOT value, named after it: the scene test
	/// expects length 2 and element 1 named "RIGHT".
	/// </summary>
	public enum SLOT { LEFT, RIGHT }

	[SerializeField] LifecycleProbe mProbe;
	[SerializeField] GameObject mMarker;
	[SerializeField] [EnumArrayMap(typeof(SLOT))] CloneProbe[] mSlots;
	[SerializeField] CloneProbe[] mOthers;
	[SerializeField] PlaceholderSettings mSettings;
	public bool mSawProbeInAwake;

	public LifecycleProbe probe { get { return mProbe; } }
	public GameObject marker { get { return mMarker; } }
	public CloneProbe[] slots { get { return mSlots; } }
	public CloneProbe[] others { get { return mOthers; } }
	public PlaceholderSettings settings { get { return mSettings; } }

	/// <summary>
	/// Records whether the scene load had already filled mProbe before this Awake ran.
	/// </summary>
	void Awake() { mSawProbeInAwake = mProbe != null; }
}

public class EngineTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this reset runs before every test.
	/// </summary>
	public EngineTests()
	{
		Engine.Reset();
		LifecycleProbe.sCalls.Clear();
	}

	[Fact]
	public void CallbacksRunInUnitysOrder()
	{
		GameObject go = new GameObject("probe");
		// Inactive, so AddComponent calls no callback yet, which the next assert checks.
		go.SetActive(false);
		LifecycleProbe probe = go.AddComponent<LifecycleProbe>();
		Assert.Empty(LifecycleProbe.sCalls);

		// Activation runs Awake and OnEnable at once, before any frame is stepped.
		go.SetActive(true);
		Assert.Equal(new[] { "Awake", "OnEnable" }, LifecycleProbe.sCalls);

		// Start runs in the first step before its FixedUpdate; stepping exactly fixedDeltaTime
		// gives one FixedUpdate per frame.
		Engine.Step(Time.fixedDeltaTime);
		Engine.Step(Time.fixedDeltaTime);
		Assert.Equal(new[] { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate", "FixedUpdate", "Update", "LateUpdate" }, LifecycleProbe.sCalls);

		LifecycleProbe.sCalls.Clear();
		// Destroy is deferred: the object still compares non-null, that frame's updates still run,
		// and only then do OnDisable and OnDestroy fire and == report null.
		Object.Destroy(go);
		Assert.False(probe == null);
		Engine.Step(Time.fixedDeltaTime);
		Assert.Equal(new[] { "FixedUpdate", "Update", "LateUpdate", "OnDisable", "OnDestroy" }, LifecycleProbe.sCalls);
		Assert.True(probe == null);
		Assert.True(go == null);
	}

	[Fact]
	public void CoroutinesWaitForSecondsAndForNestedCoroutines()
	{
		LifecycleProbe probe = new GameObject("probe").AddComponent<LifecycleProbe>();
		// One step runs Start and moves Time.time off zero before the wait begins.
		Engine.Step(0.25f);
		LifecycleProbe.sCalls.Clear();

		// StartCoroutine runs the body up to its first yield at once, so "wait" is logged
		// immediately.
		probe.StartCoroutine(probe.WaitSeconds(0.5f));
		Assert.Equal(new[] { "wait" }, LifecycleProbe.sCalls);
		Engine.Step(0.25f);
		Assert.DoesNotContain(LifecycleProbe.sCalls, s => s.StartsWith("waited"));
		Engine.Step(0.5f);
		Assert.Contains("waited 0.75", LifecycleProbe.sCalls);

		LifecycleProbe.sCalls.Clear();
		int start = Time.frameCount;
		probe.StartCoroutine("Outer");
		Frames.Run(6);
		List<string> steps = LifecycleProbe.sCalls.FindAll(s => s.StartsWith("inner") || s.StartsWith("outer"));
		Assert.Equal(new[] { "outer", "inner done " + (start + 2), "outer after coroutine", "inner done " + (start + 4), "outer after enumerator" }, steps);

		LifecycleProbe.sCalls.Clear();
		// Deactivating stops the coroutine and reactivating does not restart it, so 10 frames
		// (about 0.17 s, well past 0.05) log no "waited".
		probe.StartCoroutine(probe.WaitSeconds(0.05f));
		probe.gameObject.SetActive(false);
		probe.gameObject.SetActive(true);
		Frames.Run(10);
		Assert.DoesNotContain(LifecycleProbe.sCalls, s => s.StartsWith("waited"));
	}

	[Fact]
	public void InstantiateClonesTheHierarchyWithItsReferencesRemapped()
	{
		GameObject outside = new GameObject("outside");
		GameObject prefab = new GameObject("unit");
		// Kept inactive while being built, so Awake runs once, at the activation further down.
		prefab.SetActive(false);
		CloneProbe part = prefab.AddComponent<CloneProbe>();
		Transform child = new GameObject("turret").transform;
		child.parent = prefab.transform;
		child.localPosition = new Vector3(0f, 2f, 0f);
		part.mChild = child;
		part.mOutside = outside;
		part.value = 7;
		prefab.SetActive(true);
		Assert.Equal(1, part.mAwakes);

		// Within the clone, the child reference is remapped to the clone's child. The child at
		// local (0,2,0) under a root at (10,0,0) sits at (10,2,0). The outside object is shared,
		// and the original keeps its own child.
		GameObject clone = (GameObject)Object.Instantiate(prefab, new Vector3(10f, 0f, 0f), Quaternion.identity);
		CloneProbe copy = clone.GetComponent<CloneProbe>();

		Assert.Equal("unit(Clone)", clone.name);
		Assert.NotSame(part, copy);
		Assert.Equal(7, copy.value);
		Assert.Equal(1, copy.mAwakes);
		Assert.True(copy.mChild.parent == clone.transform);
		Assert.Equal("turret", copy.mChild.name);
		Assert.Equal(new Vector3(10f, 2f, 0f), copy.mChild.position);
		Assert.Same(outside, copy.mOutside);
		Assert.True(part.mChild == child);
	}

	[Fact]
	public void SceneLoadGivesEmptySerializedFieldsPlaceholders()
	{
		// Empty serialized fields get placeholder objects named by their field path, such as
		// ScenePlaceholders/mProbe. Enum-mapped slots are named by SLOT, so a nested field becomes
		// ScenePlaceholders/LEFT/mChild. The unmapped array stays empty.
		Engine.LoadScene("ScenePlaceholders");
		ScenePlaceholders root = Object.FindObjectOfType<ScenePlaceholders>();

		Assert.Equal("ScenePlaceholders", Application.loadedLevelName);
		Assert.True(root.mSawProbeInAwake);
		Assert.Equal("ScenePlaceholders/mProbe", Engine.PathOf(root.probe.gameObject));
		Assert.Equal(new[] { "Awake", "OnEnable" }, LifecycleProbe.sCalls);
		Assert.True(root.marker.transform.parent == root.transform);
		Assert.Equal(2, root.slots.Length);
		Assert.Equal("RIGHT", root.slots[1].name);
		Assert.NotNull(root.slots[0].mChild);
		Assert.Empty(root.others);
		Assert.Equal(2f, root.settings.mSpeed);
		Assert.NotNull(root.settings.mPart);
		Assert.True(Engine.FindPath("ScenePlaceholders/LEFT/mChild") == root.slots[0].mChild.gameObject);
	}
}
