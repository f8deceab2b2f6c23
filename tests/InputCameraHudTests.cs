/*
 * Tests touch gesture recognition, touch-driven camera control and two HUD widgets by driving
 * input and time one frame at a time through the Engine and Frames helpers. Each frame follows a
 * fixed order: touches are set with Input.SetTouches, the engine advances by Frames.DT, and then
 * the filter or input context reads the new touches. HudProbe is the scene root the HUD tests look
 * up after loading the "HudProbe" scene, and its two fields give them the bar and the borders
 * directly.
 */
using UnityEngine;
using Xunit;
using TS = InputFilterTouch.TOUCH_STATE;

/// <summary>
/// Root of a scene holding a HUD bar and the black borders, as a scene would.
/// </summary>
public class HudProbe : MonoBehaviour
{
	/// <summary>
	/// Both fields are dereferenced right after FindObjectOfType&lt;HudProbe&gt;(), so the HudProbe
	/// scene must fill them.
	/// </summary>
	public HUDProgressBar mBar;
	public BlackBorders mBorders;
}

public class InputCameraHudTests
{
	public InputCameraHudTests()
	{
		// xUnit builds a new instance for each test, so every test starts from a freshly reset
		// engine.
		Engine.Reset();
	}

	/// <summary>
	/// The phase is always Moved, so the filter has to infer presses and releases from fingers
	/// appearing and disappearing between steps; a release is signalled by stepping with no
	/// touches.
	/// </summary>
	static Touch T(int id, float x, float y)
	{
		return new Touch { fingerId = id, position = new Vector2(x, y), phase = TouchPhase.Moved };
	}

	/// <summary>
	/// The frame must be advanced before filter.Update() so the filter sees this step's touches;
	/// the returned state is the one after that update.
	/// </summary>
	static TS Step(InputFilterTouch filter, params Touch[] touches)
	{
		Input.SetTouches(touches);
		Engine.Step(Frames.DT);
		filter.Update();
		return filter.curState;
	}

	[Fact]
	public void OneFingerGivesTapHoldAndDragBeginDragDrop()
	{
		var f = new InputFilterTouch { velDrag = 1f };
		Assert.Equal(TS.HOLD_BEGIN, Step(f, T(0, 100, 100)));
		Assert.Equal(TS.TAP, Step(f));
		Assert.Equal(TS.IDLE, Step(f));

		// Moving 4 pixels and holding for 30 frames stays HOLD_BEGIN, so the release reports
		// HOLD_RELEASE rather than TAP.
		Step(f, T(0, 100, 100));
		for (int i = 0; i < 30; i++) Assert.Equal(TS.HOLD_BEGIN, Step(f, T(0, 104, 100)));
		Assert.Equal(TS.HOLD_RELEASE, Step(f));

		Assert.Equal(TS.HOLD_BEGIN, Step(f, T(0, 100, 100)));
		// A 30-pixel jump from (100,100) to (130,100) starts a drag.
		Assert.Equal(TS.DRAG_BEGIN, Step(f, T(0, 130, 100)));
		Assert.Equal(TS.DRAG, Step(f, T(0, 150, 110)));
		// deltaMove is the change since the previous frame: (150-130, 110-100) = (20, 10).
		Assert.Equal(new Vector2(20, 10), f.deltaMove);
		Assert.Equal(TS.DROP, Step(f));
		Assert.Equal(new Vector2(150, 110), f.tp0Pos);
		Assert.Equal(TS.IDLE, Step(f));
	}

	[Fact]
	public void TwoFingersGivePinchRotateAndDoubleDragWithSwipe()
	{
		var f = new InputFilterTouch { velDrag = 1f, velPinch = 1f, velRotate = 1f };
		Vector2 swipe = Vector2.zero;
		f.mOnSwipe += v => swipe = v;

		Assert.Equal(TS.TOUCH2BEGIN, Step(f, T(0, 500, 300), T(1, 600, 300)));
		Assert.Equal(TS.PINCH, Step(f, T(0, 480, 300), T(1, 620, 300)));
		// The finger gap grows from 100 (500 to 600) to 140 (480 to 620), so deltaRange is 40.
		Assert.Equal(40f, f.deltaRange, 3);
		// the finger left over from a pinch neither drags nor taps
		Assert.Equal(TS.PINCH, Step(f, T(1, 660, 300)));
		Assert.Equal(0f, f.deltaRange);
		Assert.Equal(TS.IDLE, Step(f));

		Step(f, T(0, 500, 300), T(1, 600, 300));
		// Both fingers sit 50 from the centre (550,300) along a line turned 20 degrees, so their
		// 100-pixel gap is unchanged and the change reads as a rotation, with deltaRange holding
		// the angle.
		Vector2 c = new Vector2(550, 300), r = new Vector2(Mathf.Cos(20 * Mathf.Deg2Rad), Mathf.Sin(20 * Mathf.Deg2Rad)) * 50;
		Assert.Equal(TS.ROTATE, Step(f, T(0, c.x - r.x, c.y - r.y), T(1, c.x + r.x, c.y + r.y)));
		Assert.Equal(20f, f.deltaRange, 3);
		Assert.Equal(TS.IDLE, Step(f));

		Step(f, T(0, 500, 300), T(1, 600, 300));
		// y takes the values 330, 360 and 390, so each of the three steps moves both fingers 30 up
		// together.
		for (int y = 330; y <= 390; y += 30)
		{
			Assert.Equal(TS.DOUBLE_DRAG, Step(f, T(0, 500, y), T(1, 600, y)));
			Assert.Equal(new Vector2(0, 30), f.deltaMove);
		}
		Assert.Equal(TS.TOUCH2SWIPE, Step(f));
		// The swipe velocity is the last frame's 30-pixel move divided by the frame time.
		Assert.Equal(30f / Frames.DT, swipe.y, 1);
	}

	[Fact]
	public void CameraPansAndZoomsFromTouchesWithinItsLimits()
	{
		var go = new GameObject("Cam");
		go.transform.position = new Vector3(0, 50, -50);
		go.transform.rotation = Quaternion.Euler(45, 0, 0);
		var cam = go.AddComponent<RtsCamera>();
		var ctx = new InputContextMobile();
		// A negative y lifts all fingers; otherwise the two fingers are placed on the same row,
		// and the context is evaluated and handed to the camera before the frame advances.
		System.Action<float, float, float> gesture = (x0, x1, y) =>
		{
			Input.SetTouches(y < 0 ? new Touch[0] : new[] { T(0, x0, y), T(1, x1, y) });
			ctx.Evaluate();
			cam.InputContextProcess(ctx);
			Engine.Step(Frames.DT);
		};

		gesture(500, 600, 300);
		// Both fingers move 200 pixels per frame for 100 frames while their gap stays fixed, which
		// gives a pan.
		for (int x = 0; x < 100; x++) gesture(500 + x * 200, 600 + x * 200, 300);
		Assert.Equal(RTSInputContext.CAM_PAN, ctx.curContext);
		gesture(0, 0, -1);
		Frames.RunSeconds(2);
		// Pitched 45 degrees at height 50, the camera looks at the ground 50·√2 ahead, which
		// starts at the origin.
		Vector3 ground = go.transform.position + go.transform.forward * 50 * Mathf.Sqrt(2);
		// dragging right moves the view left, until the ground in view reaches the extents (100)
		Assert.InRange(ground.x, -100f, -50f);

		gesture(500, 600, 300);
		// The gap widens by 100 each frame, from 100 up to 2000, and this spread drives the field
		// of view down to about 15.
		for (int d = 0; d < 20; d++) gesture(500 - d * 50, 600 + d * 50, 300);
		Assert.Equal(RTSInputContext.CAM_ZOOM, ctx.curContext);
		gesture(0, 0, -1);
		Frames.RunSeconds(3);
		Camera camera = go.GetComponent<Camera>();
		Assert.InRange(camera.fieldOfView, 15f, 15.5f);
		Assert.True(RtsCamera.CAM_SCALE_RELATIVE.x > 1f);

		// Three pinches, each closing the gap from 1000 to 50, drive the field of view back up to
		// about 90.
		for (int k = 0; k < 3; k++)
		{
			gesture(0, 1000, 300);
			for (int d = 0; d < 20; d++) gesture(d * 25, 1000 - d * 25, 300);
			gesture(0, 0, -1);
		}
		Frames.RunSeconds(3);
		Assert.InRange(camera.fieldOfView, 89.5f, 90f);
	}

	[Fact]
	public void ProgressBarAnimatesToItsValueUnderTheCap()
	{
		Engine.LoadScene("HudProbe");
		HUDProgressBar bar = Object.FindObjectOfType<HudProbe>().mBar;
		var fill = bar.GetComponentInChildren<tk2dUIProgressBar>();
		var lbl = bar.GetComponentInChildren<tk2dTextMesh>();

		bar.cap = 1000;
		// Without animation the label updates at once and prints the cap with a thousands
		// separator.
		bar.ValueSet(200, false);
		Assert.Equal("200/1,000", lbl.text);
		bar.ValueSet(800, true);
		Frames.RunSeconds(0.5f);
		// Halfway through the animation, the fill lies between the old value 0.2 and the target
		// 0.8.
		Assert.InRange(fill.Value, 0.3f, 0.7f);
		Frames.RunSeconds(0.6f);
		Assert.Equal("800/1,000", lbl.text);
		Assert.Equal(0.8f, fill.Value, 3);

		// A value over the cap leaves the fill at exactly 1.
		bar.ValueSet(1500, true);
		Frames.RunSeconds(1.1f);
		Assert.Equal(1f, fill.Value);
	}

	[Fact]
	public void BlackBordersSlideInAndOutThenCallBack()
	{
		Engine.LoadScene("HudProbe");
		BlackBorders borders = Object.FindObjectOfType<HudProbe>().mBorders;
		Transform top = Engine.FindPath("HudProbe/mBorders/mBorderTop").transform;
		bool inDone = false, outDone = false, again = false;

		borders.SlideIn(() => inDone = true);
		// isSliding turns true as soon as SlideIn is called.
		Assert.True(borders.isSliding);
		Frames.Until(() => inDone, 1f, "slide in");
		Assert.False(borders.isSliding);
		Assert.Equal(-80f, top.localPosition.y, 3);
		// Calling SlideIn when the borders are already in runs the callback immediately, with no
		// frame stepped.
		borders.SlideIn(() => again = true);
		Assert.True(again);

		borders.SlideOut(() => outDone = true);
		Frames.Until(() => outDone, 1f, "slide out");
		Assert.Equal(0f, top.localPosition.y, 3);
		borders.SlideIn();
		Frames.Until(() => !borders.isSliding, 1f, "slide in without a callback");
	}
}
