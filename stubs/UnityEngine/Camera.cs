// Stand-in for Unity's Camera: its view and projection and the conversions between world, viewport
// and screen points. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float orthographicSize = 5f;
		public bool orthographic;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public TransparencySortMode transparencySortMode;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;
		/// <summary>Set by a script; below zero, the aspect of the pixel rect.</summary>
		[NonSerialized] float mAspect = -1f;

		/// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.AllGameObjects())
				{
					if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					foreach (Component c in go.mComponents)
					{
						Camera cam = c as Camera;
						if (cam != null && !cam.mDestroyed && cam.enabled) return cam;
					}
				}
				return null;
			}
		}

		/// <summary>Unity 4's name for orthographic.</summary>
		public bool isOrthoGraphic
		{
			get { return orthographic; }
			set { orthographic = value; }
		}

		public float aspect
		{
			get
			{
				if (mAspect > 0f) return mAspect;
				Rect r = PixelRect();
				return r.height > 0f ? r.width / r.height : 1f;
			}
			set { mAspect = value; }
		}

		/// <summary>World to camera space, where the camera looks down -z. The camera's scale is
		/// ignored, so camera-space distances are world distances.</summary>
		public Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
				float h = orthographicSize, w = h * aspect;
				return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
			}
		}

		/// <summary>x, y from 0 to 1 across the camera's rect; z the distance along forward.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(c.x, c.y, c.z, 1f);
			return new Vector3((clip.x / clip.w + 1f) * 0.5f, (clip.y / clip.w + 1f) * 0.5f, -c.z);
		}

		/// <summary>x, y in pixels from the bottom left; z the distance along forward.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect r = PixelRect();
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = PixelRect();
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		/// <summary>z of the point is the distance from the camera along forward.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 near = Unproject(position, -1f);
			Vector3 c = orthographic ? new Vector3(near.x, near.y, -position.z) : near * (position.z / -near.z);
			return CameraToWorld(c);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		/// <summary>From the near plane through the far plane; parallel to forward if orthographic.</summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = CameraToWorld(Unproject(position, -1f));
			Vector3 far = CameraToWorld(Unproject(position, 1f));
			return new Ray(near, far - near);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

		/// <summary>The camera-space point of a viewport point at a depth in normalized device
		/// coordinates (-1 near, 1 far).</summary>
		Vector3 Unproject(Vector3 viewport, float ndcZ)
		{
			return projectionMatrix.inverse.MultiplyPoint(new Vector3(viewport.x * 2f - 1f, viewport.y * 2f - 1f, ndcZ));
		}

		Vector3 CameraToWorld(Vector3 c)
		{
			return transform.position + transform.rotation * new Vector3(c.x, c.y, -c.z);
		}

		Rect PixelRect()
		{
			float w = targetTexture != null ? targetTexture.width : Screen.width;
			float h = targetTexture != null ? targetTexture.height : Screen.height;
			return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
		}
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public enum TransparencySortMode { Default, Perspective, Orthographic }
}
