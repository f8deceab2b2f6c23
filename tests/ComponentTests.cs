using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The components that scenes attach, each on objects the test builds as a scene would hold them.
/// </summary>
public class ComponentTests
{
	public ComponentTests()
	{
		Engine.Reset();
	}

	/// <summary>Sets a serialized field as the scene would have saved it.</summary>
	static void Set(object obj, string field, object value) { BattleScene.Set(obj, field, value); }

	/// <summary>An inactive object, so that fields can be set before it wakes.</summary>
	static GameObject Inactive(string name, Vector3 pos)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = pos;
		return go;
	}

	static BoxCollider Box(Vector3 center, Vector3 size)
	{
		BoxCollider box = new GameObject("box").AddComponent<BoxCollider>();
		box.transform.position = center;
		box.size = size;
		return box;
	}

	static Camera MainCamera(Vector3 pos, Quaternion rot)
	{
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		go.transform.position = pos;
		go.transform.rotation = rot;
		return go.AddComponent<Camera>();
	}

	static MeshRenderer MeshObject(string name, Vector3 size)
	{
		GameObject go = new GameObject(name);
		Mesh mesh = new Mesh();
		mesh.vertices = new Vector3[] { -size * 0.5f, size * 0.5f };
		mesh.RecalculateBounds();
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		return go.AddComponent<MeshRenderer>();
	}

	static AnimMeshAsset Clip(int frames, float frameTime)
	{
		Mesh[] meshes = new Mesh[frames];
		for (int i = 0; i < frames; i++) meshes[i] = new Mesh();
		return new AnimMeshAsset(meshes, new TransformHolder[0], frameTime);
	}

	[Fact]
	public void CameraPansAndStaysWithinItsClamp()
	{
		Box(Vector3.zero, new Vector3(1000f, 0f, 1000f));
		GameObject go = Inactive("cam", new Vector3(0f, 50f, -86.6f));
		go.transform.rotation = Quaternion.Euler(30f, 0f, 0f);
		Camera cam = go.AddComponent<Camera>();
		CameraPanRotZoomClamp ctl = go.AddComponent<CameraPanRotZoomClamp>();
		Set(ctl, "mLayerSurface", (LayerMask)(-1));
		go.SetActive(true);
		Engine.Step();

		// 100 ahead to the ground; the view's half height there, 100 tan 30, keeps off the 100 edge.
		ctl.Pan(new Vector2(-1000f, 0f));
		Frames.RunSeconds(3f);
		Assert.Equal(100f - 100f * Mathf.Tan(30f * Mathf.Deg2Rad), go.transform.position.x, 2);
		Assert.Equal(50f, go.transform.position.y, 3);

		// Zoomed in to the lowest field of view, the view is narrower and may pan further.
		ctl.Zoom(1000f);
		ctl.Pan(new Vector2(-1000f, 0f));
		Frames.RunSeconds(3f);
		Assert.Equal(15f, cam.fieldOfView, 1);
		Assert.Equal(100f - 100f * Mathf.Tan(7.5f * Mathf.Deg2Rad), go.transform.position.x, 1);

		// A turn goes round the ground point ahead, at the same height.
		Vector3 ahead = go.transform.position + go.transform.forward * 100f;
		ctl.Rotate(10f);
		Frames.RunSeconds(3f);
		Assert.True(Vector3.Distance(ahead, go.transform.position + go.transform.forward * 100f) < 0.5f);
		Assert.Equal(50f, go.transform.position.y, 3);
	}

	[Fact]
	public void BillboardsTurnToTheCameraAndLodSwitchesWithDistance()
	{
		Camera cam = MainCamera(new Vector3(0f, 0f, -3f), Quaternion.identity);
		MeshRenderer tree = MeshObject("tree", new Vector3(1f, 2f, 1f));
		GameObject forest = Inactive("forest", Vector3.zero);
		tree.transform.parent = forest.transform;

		GameObject templates = Inactive("templates", Vector3.zero);
		MeshRenderer billTemplate = MeshObject("billboard", Vector3.zero);
		billTemplate.transform.parent = templates.transform;
		Set(billTemplate.gameObject.AddComponent<Billboard>(), "mOriCam", cam);

		Set(forest.AddComponent<BillboardGroupAssign>(), "mBillboardPrefab", billTemplate.gameObject);
		forest.SetActive(true);
		Engine.Step();
		// Hidden and shown again, the forest keeps one billboard and one LOD group per tree.
		forest.SetActive(false);
		forest.SetActive(true);
		Assert.Single(forest.GetComponentsInChildren<Billboard>());
		Assert.Single(tree.GetComponents<LODGroup>());
		Billboard bill = tree.GetComponentInChildren<Billboard>();
		Renderer billRend = bill.renderer;

		cam.transform.position = new Vector3(100f, 0f, 0f);
		cam.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
		Engine.Step();
		Assert.True(Quaternion.Angle(cam.transform.rotation, bill.transform.rotation) < 0.1f);

		// Zoomed in within mMinOrthoSize the mesh level is forced, zoomed out the billboard's.
		BillboardLOD lod = tree.gameObject.AddComponent<BillboardLOD>();
		Set(lod, "mBill", bill);
		LODGroup group = tree.GetComponent<LODGroup>();
		cam.orthographicSize = 5f;
		Frames.Run(2);
		Assert.Equal(0, group.forcedLOD);
		cam.orthographicSize = 20f;
		Frames.Run(2);
		Assert.Equal(1, group.forcedLOD);

		// A soldier's mesh animation: each level on its own clock, looping to loopStartFrame; a new
		// state starts its clip over, and one that does not loop stays on its last frame. A state
		// type name that does not resolve is only logged.
		GameObject soldier = Inactive("soldier", Vector3.zero);
		AnimMeshLODBase anim = soldier.AddComponent<AnimMeshLODBase>();
		Set(anim, "mType", "SOLDIER_STATE");
		MeshFilter high = MeshObject("high", Vector3.one).GetComponent<MeshFilter>();
		MeshFilter low = MeshObject("low", Vector3.one).GetComponent<MeshFilter>();
		Set(anim, "mFilter", high);
		Set(anim, "mFilterLow", low);
		anim.mMeshAssets = new[] { Clip(3, 0.25f), Clip(2, 0.25f) };
		anim.mMeshAssetsLow = new[] { Clip(2, 0.5f), Clip(2, 0.5f) };
		soldier.SetActive(true);
		for (int i = 0; i < 8; i++) Engine.Step(0.125f);
		Assert.Same(anim.mMeshAssets[0].meshes[0], high.sharedMesh);
		Assert.Same(anim.mMeshAssetsLow[0].meshes[1], low.sharedMesh);
		anim.loopStartFrame = -1;
		anim.StateSet(1, 2f);
		for (int i = 0; i < 3; i++) Engine.Step(0.125f);
		Assert.Same(anim.mMeshAssets[1].meshes[1], high.sharedMesh);
	}

	[Fact]
	public void AnObjectFollowsTheGroundBelowIt()
	{
		Box(new Vector3(0f, -0.5f, 0f), new Vector3(60f, 1f, 60f));
		Box(new Vector3(15f, 2.5f, 0f), new Vector3(20f, 5f, 20f));
		GameObject go = Inactive("unit", new Vector3(0f, 3f, 0f));
		Set(go.AddComponent<SurfaceClamp>(), "mLayerMask", (LayerMask)(-1));
		go.SetActive(true);
		Engine.Step();
		Assert.Equal(0f, go.transform.position.y);

		// Less than mMoveThreshold (10) from where it last looked, it keeps the old ground height.
		go.transform.position = new Vector3(6f, 0f, 0f);
		Frames.Run(30);
		Assert.Equal(0f, go.transform.position.y);
		go.transform.position = new Vector3(12f, 0f, 0f);
		Frames.Until(() => Mathf.Abs(go.transform.position.y - 5f) < 0.01f, 2f, "platform height");

		// On a slope the oriented clamp tilts to the surface.
		BoxCollider slope = Box(new Vector3(200f, 0f, 0f), new Vector3(100f, 1f, 100f));
		slope.transform.rotation = Quaternion.Euler(0f, 0f, 20f);
		GameObject tank = Inactive("tank", new Vector3(200f, 0f, 0f));
		Set(tank.AddComponent<SurfaceClampOrient>(), "mLayerMask", (LayerMask)(-1));
		tank.SetActive(true);
		Frames.RunSeconds(2f);
		Assert.True(Vector3.Angle(slope.transform.up, tank.transform.up) < 1f);
		Assert.Equal(0.5f / Mathf.Cos(20f * Mathf.Deg2Rad), tank.transform.position.y, 2);

		// A structure's checker samples its footprint, scaled or not: a bump under its edge makes it
		// unplaceable, one just outside does not; nor may a body overlap it. Changes are told once.
		Box(new Vector3(-100f, -0.5f, 0f), new Vector3(40f, 1f, 40f)).gameObject.layer = 8;
		BoxCollider bump = Box(new Vector3(-95.5f, 0f, 0f), new Vector3(1f, 0.5f, 1f));
		bump.gameObject.layer = 8;
		GameObject structure = Inactive("structure", new Vector3(-100f, 0f, 0f));
		structure.transform.localScale = Vector3.one * 2f;
		structure.AddComponent<BoxCollider>().size = new Vector3(5f, 2f, 5f);
		SurfaceChecker checker = structure.AddComponent<SurfaceChecker>();
		Set(checker, "mLayerSurface", (LayerMask)(1 << 8));
		List<bool> told = new List<bool>();
		checker.mOnPlaceable += told.Add;
		structure.SetActive(true);
		Engine.Step();
		Assert.False(checker.placeable);
		bump.transform.position = new Vector3(-93.5f, 0f, 0f);
		Engine.Step();
		Assert.True(checker.placeable);
		GameObject body = new GameObject("body");
		body.AddComponent<Rigidbody>();
		body.AddComponent<BoxCollider>().isTrigger = true;
		body.transform.position = new Vector3(-97f, 1f, 0f);
		Frames.Until(() => !checker.placeable, 0.2f, "overlap");
		UnityEngine.Object.Destroy(body);
		Frames.Until(() => checker.placeable, 0.2f, "overlap gone");
		Assert.Equal(new[] { true, false, true }, told);
	}

	[Fact]
	public void TerrainEdgeGenBuildsItsWallStripAndCombineTexMultipliesTwoTextures()
	{
		BoxCollider terrain = Box(new Vector3(50f, 5f, 50f), new Vector3(100f, 10f, 100f));
		Texture2D tex = new Texture2D(4, 4);
		tex.SetPixels(Array.ConvertAll(new Color[16], c => Color.red));
		Material mat = new Material((Shader)null);
		GameObject edge = Inactive("edge", new Vector3(0f, -2f, 0f));
		TerrainEdgeGen gen = edge.AddComponent<TerrainEdgeGen>();
		Set(gen, "mTerrainCollider", terrain);
		Set(gen, "mTex", tex);
		Set(gen, "mMat", mat);
		Set(gen, "mTerrainSize", 100f);
		edge.SetActive(true);
		Engine.Step();

		// 87 samples a side, each a bottom vertex at the object's height and a top one on the terrain.
		Mesh mesh = edge.GetComponent<MeshFilter>().sharedMesh;
		Vector3[] verts = mesh.vertices;
		Assert.Equal(87 * 2 * 4, verts.Length);
		Assert.Equal(86 * 6 * 4, mesh.triangles.Length);
		for (int i = 0; i < verts.Length; i += 2)
		{
			Assert.Equal(0f, verts[i].y, 3);
			Assert.Equal(12f, verts[i + 1].y, 3);
			Assert.Equal(new Vector2(verts[i].x, verts[i].z), new Vector2(verts[i + 1].x, verts[i + 1].z));
		}
		Assert.True(new Vector3(99.9f, 12f, 99.9f) == mesh.bounds.size);
		Assert.Equal(Color.red, mesh.colors[1]);
		Assert.Same(mat, edge.renderer.sharedMaterial);
		// Disabled and enabled again, it keeps its one filter and the wall it built.
		gen.enabled = false;
		gen.enabled = true;
		Assert.Single(edge.GetComponents<MeshFilter>());
		Assert.Same(mesh, edge.GetComponent<MeshFilter>().sharedMesh);

		Texture2D grey = new Texture2D(2, 2);
		grey.SetPixels(Array.ConvertAll(new Color[4], c => new Color(0.5f, 0.5f, 0.5f, 0.5f)));
		Texture2D overlay = new Texture2D(2, 2);
		overlay.SetPixels(new Color[] { Color.white, Color.red, new Color(0.5f, 0.5f, 0.5f, 0.5f), Color.black });
		GameObject go = Inactive("combine", Vector3.zero);
		CombineTex combine = go.AddComponent<CombineTex>();
		Set(combine, "mTex", grey);
		Set(combine, "mTexOverlay", overlay);
		Set(combine, "mMat", mat);
		go.SetActive(true);
		Engine.Step();
		Texture2D result = (Texture2D)mat.mainTexture;
		Assert.Equal(0.5f, result.GetPixel(0, 0).g, 2);
		Assert.Equal(0f, result.GetPixel(1, 0).g);
		Assert.Equal(0.25f, result.GetPixel(0, 1).g, 2);
		Assert.Equal(1f, result.GetPixel(0, 1).a);
		go.SetActive(false);
		Assert.Same(grey, mat.mainTexture);
	}

	[Fact]
	public void ScreenEffectsRunToTheirEnd()
	{
		Camera uiCam = new GameObject("uiCam").AddComponent<Camera>();
		ImgEffectPixellate pixellate = uiCam.gameObject.AddComponent<ImgEffectPixellate>();
		pixellate.enabled = false;
		tk2dUIManager.Instance.UICamera = uiCam;
		TransitionImgEffect trans = new GameObject("trans").AddComponent<TransitionImgEffect>();
		Engine.Step();
		Assert.True(pixellate.enabled);
		Assert.Equal(CameraClearFlags.Color, uiCam.clearFlags);
		Frames.Until(() => !pixellate.enabled, 2f, "pixellate in");
		Assert.Equal(205, pixellate.mCellCount);
		Assert.Equal(CameraClearFlags.Skybox, uiCam.clearFlags);
		Assert.True(trans.transform.localScale.y > 0.99f);
		// Started while its object is inactive, it shows the object and runs out.
		trans.gameObject.SetActive(false);
		trans.StartTransition(false);
		Assert.True(pixellate.enabled);
		Frames.Until(() => !pixellate.enabled, 2f, "pixellate out");
		Assert.Equal(5, pixellate.mCellCount);

		// A notice label pops, holds, fades out and is put away.
		GameObject lblGo = new GameObject("lbl");
		lblGo.AddComponent<tk2dTextMesh>();
		LblFade lbl = lblGo.AddComponent<LblFade>();
		lbl.Show("Saved", AnimationCurve.Linear(0f, 0f, 1f, 1.5f), 0.5f, Color.yellow, 40f);
		Frames.RunSeconds(0.2f);
		Assert.True(lbl.transform.localScale.x > 0f && lbl.transform.localPosition.y > 0f);
		Frames.Until(() => !lbl.gameObject.activeSelf, 4f, "label put away");
		Assert.Equal(0f, lbl.GetComponent<tk2dTextMesh>().color.a);
		Assert.Equal(Vector3.one, lbl.transform.localScale);

		// The flash scales by its curve, from the start each time it is shown.
		GameObject flashGo = Inactive("flash", Vector3.zero);
		SpriteEffectFlash flash = flashGo.AddComponent<SpriteEffectFlash>();
		Set(flash, "mCurve", AnimationCurve.Linear(0f, 2f, 1f, 0f));
		Set(flash, "mVelocity", 2f);
		flashGo.SetActive(true);
		Engine.Step();
		Assert.Equal(2f, flashGo.transform.localScale.x);
		Frames.RunSeconds(1f);
		Assert.Equal(0f, flashGo.transform.localScale.x);

		// The battle countdown pops 3 to 0 by its curve, ignores higher numbers, and goes after 0 only.
		GameObject countGo = Inactive("countdown", Vector3.zero);
		CurveCollection curves = countGo.AddComponent<CurveCollection>();
		Set(curves, "mCurves", new[] { AnimationCurve.Linear(0f, 0f, 1f, 2f) });
		tk2dSprite sprite = countGo.AddComponent<tk2dSprite>();
		CountdownSprite countdown = countGo.AddComponent<CountdownSprite>();
		Set(countdown, "mCurves", curves);
		countGo.SetActive(true);
		countdown.TimeSet(5);
		Engine.Step();
		Assert.Equal(Vector3.zero, sprite.scale);
		countdown.TimeSet(3);
		Frames.RunSeconds(0.5f);
		Assert.Equal("num3", sprite.spriteName);
		Assert.Equal(1f, sprite.scale.x, 1);
		Frames.RunSeconds(1f);
		Assert.True(countGo.activeSelf);
		countdown.TimeSet(0);
		Frames.RunSeconds(1.1f);
		Assert.False(countGo.activeSelf);
	}

	[Fact]
	public void TimerCountdownTicksEachWholeSecondOnce()
	{
		List<int> ticks = new List<int>();
		TimerCountdown timer = new TimerCountdown();
		timer.mOnUpdate = ticks.Add;
		timer.TimerSet(3);
		for (int i = 0; i < 300; i++)
		{
			Engine.Step(0.05f);
			timer.Update();
		}
		Assert.Equal(new[] { 2, 1, 0 }, ticks);
	}

	[Fact]
	public void TweensLoopPingPongAndStartDoneWhenTold()
	{
		// A looping ping-pong goes out and back every cycle: 1.5 cycles in, it is out again.
		Tween ping = new Tween(1f, true, Tween.TYPE.PING_PONG);
		ping.Update(1f);
		ping.Update(0.5f);
		Assert.Equal(1f, ping.curRatio, 3);
		Assert.Equal(1f, new Tween(1f, false, Tween.TYPE.LINEAR, true).curRatio);
	}

	[Fact]
	public void TheCursorFollowsTheMouseAndAStrokeEndsAtItsNewestPoint()
	{
		// A cursor sprite that the scene holds shown follows the mouse before any image is set.
		Camera uiCam = new GameObject("uiCam").AddComponent<Camera>();
		uiCam.orthographic = true;
		GameObject cursorGo = Inactive("cursor", Vector3.zero);
		CursorOB2 cursor = cursorGo.AddComponent<CursorOB2>();
		tk2dSprite sprite = new GameObject("mSpriteCursor").AddComponent<tk2dSprite>();
		sprite.transform.parent = cursorGo.transform;
		Set(cursor, "mSpriteCursor", sprite);
		Set(cursor, "mUiCam", uiCam);
		cursorGo.SetActive(true);
		Input.SetMouse(new Vector3(100f, 50f, 0f), false);
		Engine.Step();
		Vector3 p = uiCam.ScreenToWorldPoint(new Vector3(100f, 50f, 0f));
		Assert.True(new Vector2(p.x, p.y + 0.1f) == (Vector2)sprite.transform.position);

		// The lasso's stroke: its points run from the start to the newest recorded move.
		MainCamera(Vector3.zero, Quaternion.identity);
		LineDraw2D line = new GameObject("line").AddComponent<LineDraw2D>();
		Engine.Step();
		line.DrawStart(new Vector2(10f, 10f));
		line.Draw(new Vector2(100f, 10f));
		line.Draw(new Vector2(100f, 100f));
		Assert.Equal(new[] { new Vector2(10f, 10f), new Vector2(100f, 10f), new Vector2(100f, 100f) }, line.ptsCur);
	}

	[Fact]
	public void AClickOnTheGroundMovesTheAgentThroughMoveClicksCheck()
	{
		Camera cam = MainCamera(new Vector3(0f, 20f, 0f), Quaternion.Euler(90f, 0f, 0f));
		BoxCollider ground = Box(new Vector3(0f, -0.5f, 0f), new Vector3(100f, 1f, 100f));
		MoveClick move = new GameObject("agent").AddComponent<MoveClick>();
		NavMeshAgent agent = move.GetComponent<NavMeshAgent>();
		agent.stoppingDistance = 0.5f;
		agent.speed = 10f;
		int moves = 0, reached = 0;
		move.mOnMoveEvent += () => moves++;
		move.mOnDestReachedEvent += () => reached++;
		// The scene's check: only ground east of the agent, a step further north.
		move.OnDestEvalHandlerSet((ref Vector3 dest, RaycastHit hit) =>
		{
			dest += Vector3.forward;
			return dest.x > 0f;
		});
		Action<Vector3> click = p =>
		{
			Vector3 scrn = cam.WorldToScreenPoint(p);
			Input.SetMouse(scrn, true);
			Engine.Step();
			Input.SetMouse(scrn, false);
			Engine.Step();
		};
		Frames.Run(2);
		reached = 0;

		click(new Vector3(-5f, 0f, 0f));
		Assert.Equal(0, moves);
		Assert.True(Vector3.zero == move.transform.position);

		click(new Vector3(5f, 0f, 0f));
		Assert.Equal(1, moves);
		Assert.True(new Vector3(5f, 0f, 1f) == agent.destination);
		Engine.Step();
		Assert.Equal(0, reached);
		// Paused and resumed on the way, the agent still heads there.
		move.stopMove = true;
		move.stopMove = false;
		Engine.Step();
		Assert.Equal(0, reached);
		Assert.True(new Vector3(5f, 0f, 1f) == agent.destination);
		// The navigation system walks the agent there; arrival is told once.
		move.transform.position = agent.destination;
		Frames.Run(2);
		Assert.Equal(1, reached);

		// Ground more than 50 along the ray is out of reach.
		cam.transform.position = new Vector3(0f, 60f, 0f);
		click(new Vector3(20f, 0f, 0f));
		Assert.Equal(1, moves);

		RayScreenObjectGet picker = cam.gameObject.AddComponent<RayScreenObjectGet>();
		Set(picker, "mLayerToTrace", (LayerMask)1);
		Assert.Same(ground.gameObject, picker.RayTrace(cam.WorldToScreenPoint(new Vector3(20f, 0f, 0f))));
		ground.gameObject.layer = 8;
		Assert.Null(picker.RayTrace(cam.WorldToScreenPoint(new Vector3(20f, 0f, 0f))));
	}

	[Fact]
	public void DeltaSamplesAverageTheirRingAndMovesAndTheMouseAreTold()
	{
		DeltaSample d = new DeltaSample(3);
		d.Add(new Vector2(2f, 0f));
		d.Add(Vector2.zero);
		d.Add(new Vector2(4f, 0f));
		Assert.Equal(new Vector2(3f, 0f), d.Average());
		d.Add(new Vector2(8f, 0f));
		Assert.Equal(new Vector2(6f, 0f), d.Average());

		DeltaSampleTouchInfo t = new DeltaSampleTouchInfo(4);
		Assert.Null(t.Average());
		t.Add(new TouchInfo(new Vector2(10f, 0f), Vector2.zero));
		t.Add(new TouchInfo(new Vector2(20f, 10f), new Vector2(10f, 10f)));
		TouchInfo avg = t.Average();
		Assert.Equal(new Vector2(15f, 5f), avg.pos);
		Assert.Equal(10f, avg.delta);
		t.Clear();
		Assert.Null(t.Average());

		// A move is told past 10 units from where the watch began or last told.
		GameObject mover = new GameObject("mover");
		NotifyMove notify = mover.AddComponent<NotifyMove>();
		Engine.Step();
		mover.transform.position = new Vector3(20f, 0f, 0f);
		int moves = 0;
		notify.OnMoved += m => moves++;
		Engine.Step();
		mover.transform.position = new Vector3(31f, 0f, 0f);
		Engine.Step();
		mover.transform.position = new Vector3(40f, 0f, 0f);
		Engine.Step();
		Assert.Equal(1, moves);

		// The desktop context: a click selects, the wheel zooms only while the button is up, and the
		// rotate axis wins over it.
		InputContextPC pc = new InputContextPC();
		Func<bool, RTSInputContext> mouse = down =>
		{
			Input.SetMouse(new Vector3(100f, 100f, 0f), down);
			pc.Evaluate();
			return pc.curContext;
		};
		Input.SetAxis("Mouse ScrollWheel", 0.4f);
		Assert.Equal(RTSInputContext.HOLD_BEGIN, mouse(true));
		Assert.Equal(RTSInputContext.SELECT, mouse(false));
		Assert.Equal(RTSInputContext.CAM_ZOOM, mouse(false));
		Assert.Equal(0.1f, pc.deltaRange, 4);
		Input.SetAxis("Rotate", 1f);
		Assert.Equal(RTSInputContext.ROTATE, mouse(false));
	}

	[Fact]
	public void APlacedBuildingIsDisabledAndEnabledAgainWithoutFault()
	{
		Box(new Vector3(0f, -0.5f, 0f), new Vector3(60f, 1f, 60f)).gameObject.layer = 8;
		AstarPath astar = new GameObject("AstarPath").AddComponent<AstarPath>();
		astar.graphs = new[] { new AstarPath.GridGraph { nodeSize = 10f, ground = 1 << 8 } };
		astar.Scan();
		GameObject go = Inactive("building", Vector3.zero);
		go.AddComponent<BoxCollider>().size = new Vector3(5f, 2f, 5f);
		Set(go.AddComponent<SurfaceChecker>(), "mLayerSurface", (LayerMask)(1 << 8));
		MeshObject("model", Vector3.one).transform.parent = go.transform;
		BuildingBase building = go.AddComponent<BuildingBase>();
		Set(building, "mMatShared", new Material((Shader)null));
		Set(building, "mShadow", MeshObject("shadow", Vector3.one).gameObject);
		Set(building, "mLayer", (LayerMask)(1 << 11));
		go.SetActive(true);
		Engine.Step();
		building.Place();
		Assert.True(building.placed);

		// Placed, it has given up its surface checker: hidden and shown again, it stays placed.
		List<string> log = new List<string>();
		Debug.logListener = log.Add;
		try
		{
			go.SetActive(false);
			go.SetActive(true);
			Engine.Step();
		}
		finally { Debug.logListener = null; }
		Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void ADrawnPathThatFillsItsBufferEndsWithoutFault()
	{
		Camera cam = MainCamera(new Vector3(0f, 60f, 0f), Quaternion.Euler(90f, 0f, 0f));
		ClickDrawPath.CAMERA_TOP = cam;
		Box(new Vector3(0f, -0.5f, 0f), new Vector3(100f, 1f, 100f));
		GameObject go = Inactive("path", Vector3.zero);
		ClickDrawPath line = go.AddComponent<ClickDrawPath>();
		Set(line, "mLayer", (LayerMask)1);
		Set(line, "mDistMax", 10f);
		Set(line, "mCap", new GameObject("cap").transform);
		go.SetActive(true);
		Engine.Step();
		Func<float, Vector2> at = z => cam.WorldToScreenPoint(new Vector3(0f, 0f, z));

		// A slow finger: ten points a little more than a unit apart fill the ten slots within 10.
		line.DrawBegin(at(0f));
		for (int i = 1; i < 10; i++) line.Draw(at(i * 1.05f));
		line.EndPathSet(at(12f));
		Assert.Equal(10, line.DrawEnd().Length);
	}

	[Fact]
	public void AnAgentsProgressFollowsThePointsGivenToItsPath()
	{
		AgentSteer agent = new GameObject("agent").AddComponent<AgentSteer>();
		SteerPath path = new SteerPath(new[] { Vector3.zero, new Vector3(0f, 0f, 10f) });
		agent.PathSet(path, false, false);
		path.paths = new[] { Vector3.zero, new Vector3(0f, 0f, 100f) };
		agent.transform.position = new Vector3(0f, 0f, 50f);
		Engine.Step();
		Assert.Equal(0.5f, agent.PathTravelled01Get(), 3);
	}
}
