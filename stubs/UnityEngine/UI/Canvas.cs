// Stand-in for the Unity engine: Canvas, RenderMode and CanvasGroup (state only, nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public sealed class Canvas : Behaviour
	{
		private static Material s_DefaultCanvasMaterial;

		[SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
		[SerializeField] private Camera m_Camera;
		[SerializeField] private float m_ScaleFactor = 1f;
		[SerializeField] private float m_ReferencePixelsPerUnit = 100f;

		public RenderMode renderMode
		{
			get => m_RenderMode;
			set => m_RenderMode = value;
		}

		public Camera worldCamera
		{
			get => m_Camera;
			set => m_Camera = value;
		}

		public float scaleFactor
		{
			get => m_ScaleFactor;
			set => m_ScaleFactor = value > 0f ? value : 1f;
		}

		public float referencePixelsPerUnit
		{
			get => m_ReferencePixelsPerUnit;
			set => m_ReferencePixelsPerUnit = value;
		}

		// A canvas is a root canvas when no enabled canvas is above it.
		public bool isRootCanvas
		{
			get
			{
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					Canvas c = (Canvas)t.gameObject.FindComponent(typeof(Canvas));
					if (c != null && c.enabled)
						return false;
				}
				return true;
			}
		}

		public static Material GetDefaultCanvasMaterial()
		{
			if (s_DefaultCanvasMaterial == null)
				s_DefaultCanvasMaterial = (Material)Placeholders.MakeAsset(typeof(Material), "Default UI Material");
			return s_DefaultCanvasMaterial;
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] private float m_Alpha = 1f;
		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private bool m_IgnoreParentGroups;

		public float alpha
		{
			get => m_Alpha;
			set => m_Alpha = Mathf.Clamp01(value);
		}

		public bool interactable
		{
			get => m_Interactable;
			set => m_Interactable = value;
		}

		public bool ignoreParentGroups
		{
			get => m_IgnoreParentGroups;
			set => m_IgnoreParentGroups = value;
		}

		/// <summary>
		/// Only a group that is faded or not interactable reports anything. For example, alpha 0.5
		/// with interactable false gives "[alpha 0.5, not interactable]".
		/// </summary>
		internal override string DriverShow()
		{
			if (m_Alpha >= 1f && m_Interactable)
				return null;
			List<string> parts = new List<string>();
			if (m_Alpha < 1f)
				parts.Add("alpha " + m_Alpha.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
			if (!m_Interactable)
				parts.Add("not interactable");
			return "[" + string.Join(", ", parts) + "]";
		}
	}
}
