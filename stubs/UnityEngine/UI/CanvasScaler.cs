// Stand-in for the Unity engine: UnityEngine.UI.CanvasScaler (sets the canvas scale factor from the 1920x1080 screen) and GraphicRaycaster.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode
		{
			ConstantPixelSize,
			ScaleWithScreenSize,
			ConstantPhysicalSize
		}

		public enum ScreenMatchMode
		{
			MatchWidthOrHeight = 0,
			Expand = 1,
			Shrink = 2
		}

		public enum Unit
		{
			Centimeters,
			Millimeters,
			Inches,
			Points,
			Picas
		}

		[SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
		[SerializeField] protected float m_ReferencePixelsPerUnit = 100;
		[SerializeField] protected float m_ScaleFactor = 1;
		[SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800, 600);
		[SerializeField] protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
		[SerializeField] protected float m_MatchWidthOrHeight = 0;
		[SerializeField] protected Unit m_PhysicalUnit = Unit.Points;
		[SerializeField] protected float m_FallbackScreenDPI = 96;
		[SerializeField] protected float m_DefaultSpriteDPI = 96;

		protected CanvasScaler() { }

		public ScaleMode uiScaleMode { get => m_UiScaleMode; set { m_UiScaleMode = value; Handle(); } }
		public float referencePixelsPerUnit { get => m_ReferencePixelsPerUnit; set { m_ReferencePixelsPerUnit = value; Handle(); } }
		public float scaleFactor { get => m_ScaleFactor; set { m_ScaleFactor = Mathf.Max(0.01f, value); Handle(); } }
		public Vector2 referenceResolution { get => m_ReferenceResolution; set { m_ReferenceResolution = value; Handle(); } }
		public ScreenMatchMode screenMatchMode { get => m_ScreenMatchMode; set { m_ScreenMatchMode = value; Handle(); } }
		public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set { m_MatchWidthOrHeight = value; Handle(); } }
		public Unit physicalUnit { get => m_PhysicalUnit; set { m_PhysicalUnit = value; Handle(); } }
		public float fallbackScreenDPI { get => m_FallbackScreenDPI; set { m_FallbackScreenDPI = value; Handle(); } }
		public float defaultSpriteDPI { get => m_DefaultSpriteDPI; set { m_DefaultSpriteDPI = Mathf.Max(1, value); Handle(); } }

		protected override void OnEnable()
		{
			base.OnEnable();
			Handle();
		}

		protected virtual void Update()
		{
			Handle();
		}

		// Applies the scale to the canvas on this object when it is a root canvas.
		protected virtual void Handle()
		{
			if (!isActiveAndEnabled)
				return;
			Canvas canvas = (Canvas)gameObject.FindComponent(typeof(Canvas));
			if (canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace)
				return;
			float scale;
			switch (m_UiScaleMode)
			{
				case ScaleMode.ScaleWithScreenSize:
					scale = ScreenSizeScale();
					break;
				case ScaleMode.ConstantPhysicalSize:
					scale = PhysicalSizeScale();
					break;
				default:
					scale = m_ScaleFactor;
					break;
			}
			canvas.scaleFactor = scale;
			canvas.referencePixelsPerUnit = m_ReferencePixelsPerUnit;
		}

		private float ScreenSizeScale()
		{
			Vector2 screenSize = new Vector2(Screen.width, Screen.height);
			const float kLogBase = 2;
			switch (m_ScreenMatchMode)
			{
				case ScreenMatchMode.Expand:
					return Mathf.Min(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
				case ScreenMatchMode.Shrink:
					return Mathf.Max(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
				default:
					float logWidth = Mathf.Log(screenSize.x / m_ReferenceResolution.x, kLogBase);
					float logHeight = Mathf.Log(screenSize.y / m_ReferenceResolution.y, kLogBase);
					float logWeightedAverage = Mathf.Lerp(logWidth, logHeight, m_MatchWidthOrHeight);
					return Mathf.Pow(kLogBase, logWeightedAverage);
			}
		}

		private float PhysicalSizeScale()
		{
			float currentDpi = Screen.dpi;
			float dpi = currentDpi == 0 ? m_FallbackScreenDPI : currentDpi;
			float targetDPI = 1;
			switch (m_PhysicalUnit)
			{
				case Unit.Centimeters: targetDPI = 2.54f; break;
				case Unit.Millimeters: targetDPI = 25.4f; break;
				case Unit.Inches: targetDPI = 1; break;
				case Unit.Points: targetDPI = 72; break;
				case Unit.Picas: targetDPI = 6; break;
			}
			return dpi / targetDPI;
		}
	}

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		public enum BlockingObjects
		{
			None = 0,
			TwoD = 1,
			ThreeD = 2,
			All = 3
		}

		[SerializeField] private bool m_IgnoreReversedGraphics = true;
		[SerializeField] protected BlockingObjects m_BlockingObjects = BlockingObjects.None;

		protected GraphicRaycaster() { }

		public bool ignoreReversedGraphics { get => m_IgnoreReversedGraphics; set => m_IgnoreReversedGraphics = value; }
		public BlockingObjects blockingObjects { get => m_BlockingObjects; set => m_BlockingObjects = value; }

		public override Camera eventCamera
		{
			get
			{
				Canvas canvas = (Canvas)gameObject.FindComponent(typeof(Canvas));
				if (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay || (canvas.renderMode == RenderMode.ScreenSpaceCamera && canvas.worldCamera == null))
					return null;
				return canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
			}
		}
	}
}
