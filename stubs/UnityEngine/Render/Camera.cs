// Stand-in for the Unity engine: Camera (projection, screen/viewport/world conversions on the stand-in screen;
// nothing is drawn). Unity's conventions: left-handed world, the camera looks along its transform's +Z,
// screen origin at the bottom-left.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public class Camera : Behaviour
	{
		private float m_Aspect = -1f;
		private Matrix4x4? m_Projection;
		private Matrix4x4? m_WorldToCamera;
		private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public float depth { get; set; }
		public RenderTexture targetTexture { get; set; }

		// every camera made, in order (Camera.main is read often: a registry avoids walking the whole scene)
		private static readonly List<Camera> s_Cameras = new List<Camera>();

		public Camera()
		{
			lock (s_Cameras) s_Cameras.Add(this);
		}

		// enabled cameras on active objects of the loaded scenes
		private static List<Camera> Live()
		{
			List<Camera> res = new List<Camera>();
			lock (s_Cameras)
			{
				s_Cameras.RemoveAll(c => ReferenceEquals(c, null) || c.m_destroyed);
				foreach (Camera c in s_Cameras)
				{
					if (c.enabled && c.gameObject != null && Engine.IsLive(c.gameObject)) res.Add(c);
				}
			}
			return res;
		}

		// the first enabled camera on an active object tagged "MainCamera"
		public static Camera main
		{
			get
			{
				foreach (Camera c in Live())
				{
					if (c.CompareTag("MainCamera")) return c;
				}
				return null;
			}
		}

		// `show`: where the main camera looks from (in VR, the headset's place)
		internal override string DriverShow()
		{
			if (this != main) return null;
			Vector3 p = transform.position;
			return "[main camera at " + p.x.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + " " + p.y.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + " " + p.z.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "]";
		}

		#region Viewport

		// the normalized viewport rectangle
		public Rect rect
		{
			get => m_Rect;
			set => m_Rect = value;
		}

		private int TargetWidth => targetTexture != null ? targetTexture.width : Screen.width;
		private int TargetHeight => targetTexture != null ? targetTexture.height : Screen.height;

		public Rect pixelRect
		{
			get
			{
				float w = TargetWidth, h = TargetHeight;
				float xMin = Mathf.Clamp01(m_Rect.xMin), yMin = Mathf.Clamp01(m_Rect.yMin);
				float xMax = Mathf.Clamp01(m_Rect.xMax), yMax = Mathf.Clamp01(m_Rect.yMax);
				return new Rect(xMin * w, yMin * h, Math.Max(0f, xMax - xMin) * w, Math.Max(0f, yMax - yMin) * h);
			}
			set
			{
				float w = TargetWidth, h = TargetHeight;
				m_Rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
			}
		}

		public int pixelWidth => (int)Math.Round(pixelRect.width);
		public int pixelHeight => (int)Math.Round(pixelRect.height);

		// width / height of the viewport unless set
		public float aspect
		{
			get
			{
				if (m_Aspect > 0f) return m_Aspect;
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
			set => m_Aspect = value;
		}
		#endregion

		#region Matrices

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_Projection.HasValue) return m_Projection.Value;
				if (orthographic)
				{
					float hh = orthographicSize, hw = orthographicSize * aspect;
					return Matrix4x4.Ortho(-hw, hw, -hh, hh, nearClipPlane, farClipPlane);
				}
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set => m_Projection = value;
		}

		// camera space is right-handed with the camera looking along -Z (OpenGL), as in Unity
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (m_WorldToCamera.HasValue) return m_WorldToCamera.Value;
				Matrix4x4 camToWorld = Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1f, 1f, -1f));
				return camToWorld.inverse;
			}
			set => m_WorldToCamera = value;
		}

		public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

		#endregion

		#region Conversions

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 camPoint = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(camPoint.x, camPoint.y, camPoint.z, 1f);
			float w = clip.w;
			if (Math.Abs(w) < 1e-20f) w = 1e-20f;
			return new Vector3(clip.x / w * 0.5f + 0.5f, clip.y / w * 0.5f + 0.5f, -camPoint.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

		// camera-space points of a viewport point on the near and far planes
		private void Unproject(Vector3 viewport, out Vector3 nearPoint, out Vector3 farPoint)
		{
			Matrix4x4 inv = projectionMatrix.inverse;
			float x = viewport.x * 2f - 1f, y = viewport.y * 2f - 1f;
			nearPoint = inv.MultiplyPoint(new Vector3(x, y, -1f));
			farPoint = inv.MultiplyPoint(new Vector3(x, y, 1f));
		}

		// position.z is the distance in front of the camera
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Unproject(position, out Vector3 n, out Vector3 f);
			float dz = f.z - n.z;
			float t = Math.Abs(dz) < 1e-20f ? 0f : (-position.z - n.z) / dz;
			Vector3 camPoint = n + (f - n) * t;
			return cameraToWorldMatrix.MultiplyPoint3x4(camPoint);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

		// starts on the near plane, as in Unity
		public Ray ViewportPointToRay(Vector3 pos)
		{
			Unproject(pos, out Vector3 n, out Vector3 f);
			Matrix4x4 toWorld = cameraToWorldMatrix;
			Vector3 origin = toWorld.MultiplyPoint3x4(n);
			Vector3 far = toWorld.MultiplyPoint3x4(f);
			return new Ray(origin, far - origin);
		}

		public Ray ScreenPointToRay(Vector3 pos) => ViewportPointToRay(ScreenToViewportPoint(pos));

		#endregion

		#region Rendering (nothing is drawn)

		public void SetReplacementShader(Shader shader, string replacementTag)
		{
		}

		public void ResetReplacementShader()
		{
		}
		#endregion
	}
}
