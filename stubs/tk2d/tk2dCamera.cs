// Stand-in for 2D Toolkit tk2dCamera and tk2dCameraAnchor: the orthographic UI camera of one unit per
// pixel, centred on zero, and an anchor that would pin its object to a point of a camera's view.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
	static tk2dCamera sInstance;

	/// <summary>The first tk2dCamera of the world; a new one on a GameObject "tk2dCamera" when there
	/// is none.</summary>
	public static tk2dCamera Instance
	{
		get
		{
			if (sInstance == null) sInstance = FindObjectOfType<tk2dCamera>();
			if (sInstance == null) sInstance = new GameObject("tk2dCamera").AddComponent<tk2dCamera>();
			return sInstance;
		}
	}

	/// <summary>The screen in world units, from Screen.width and Screen.height in pixels.</summary>
	public Rect ScreenExtents
	{
		get
		{
			float w = Screen.width, h = Screen.height;
			return new Rect(-w * 0.5f, -h * 0.5f, w, h);
		}
	}

	void Awake()
	{
		if (sInstance == null) sInstance = this;
		Camera cam = camera;
		cam.orthographic = true;
		cam.orthographicSize = Screen.height * 0.5f;
	}
}

public class tk2dCameraAnchor : MonoBehaviour
{
	[SerializeField] Camera mAnchorCamera;
	[SerializeField] Vector2 mAnchorOffsetPixels;

	public Camera AnchorCamera
	{
		get { return mAnchorCamera; }
		set { mAnchorCamera = value; }
	}

	public Vector2 AnchorOffsetPixels
	{
		get { return mAnchorOffsetPixels; }
		set { mAnchorOffsetPixels = value; }
	}
}
