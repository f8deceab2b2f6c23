// Stand-in for Unity's Input: mouse, touches and axes as the host (the Player or a test) sets them
// before each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static Vector3 sMousePosition;
		static bool sButton0;
		/// <summary>The frames in which button 0 went down and up: the edges last that frame only.</summary>
		static int sDownFrame = -1, sUpFrame = -1;
		static Touch[] sTouches = new Touch[0];
		static readonly Dictionary<string, float> sAxes = new Dictionary<string, float>();

		static Input()
		{
			Engine.sOnReset += () =>
			{
				sMousePosition = Vector3.zero;
				sButton0 = false;
				sDownFrame = sUpFrame = -1;
				sTouches = new Touch[0];
				sAxes.Clear();
				multiTouchEnabled = true;
			};
		}

		public static Vector3 mousePosition { get { return sMousePosition; } }
		public static bool multiTouchEnabled { get; set; } = true;
		public static int touchCount { get { return sTouches.Length; } }
		public static Touch[] touches { get { return (Touch[])sTouches.Clone(); } }

		public static Touch GetTouch(int index) { return sTouches[index]; }

		public static bool GetMouseButton(int button) { return button == 0 && sButton0; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && sUpFrame == Time.frameCount; }

		public static float GetAxis(string axisName)
		{
			float v;
			return sAxes.TryGetValue(axisName, out v) ? v : 0f;
		}

		// ---- host side ----

		/// <summary>The mouse for the next frame; a change of button 0 is a Down or Up edge in it.</summary>
		public static void SetMouse(Vector3 position, bool button0Down)
		{
			sMousePosition = position;
			if (button0Down && !sButton0) sDownFrame = Time.frameCount;
			if (!button0Down && sButton0) sUpFrame = Time.frameCount;
			sButton0 = button0Down;
		}

		/// <summary>The touches of the next frame, with their phases; the mouse position and button 0
		/// follow the first, as Unity simulates the mouse with touches.</summary>
		public static void SetTouches(params Touch[] touches)
		{
			sTouches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
			bool down = sTouches.Length > 0 && sTouches[0].phase != TouchPhase.Ended && sTouches[0].phase != TouchPhase.Canceled;
			SetMouse(sTouches.Length > 0 ? (Vector3)sTouches[0].position : sMousePosition, down);
		}

		public static void SetAxis(string name, float value) { sAxes[name] = value; }
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
}
