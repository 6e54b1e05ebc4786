// Stand-in for the Unity engine: UnityEngine.UI.Image (sprite, fill, native size; nothing is drawn).
using System.Globalization;

namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple = 0,
			Sliced = 1,
			Tiled = 2,
			Filled = 3
		}

		public enum FillMethod
		{
			Horizontal = 0,
			Vertical = 1,
			Radial90 = 2,
			Radial180 = 3,
			Radial360 = 4
		}

		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Type m_Type = Type.Simple;
		[SerializeField] private bool m_PreserveAspect;
		[SerializeField] private bool m_FillCenter = true;
		[SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
		[SerializeField] private float m_FillAmount = 1.0f;
		[SerializeField] private bool m_FillClockwise = true;
		[SerializeField] private int m_FillOrigin;
		private Sprite m_OverrideSprite;

		protected Image() { }

		public Sprite sprite
		{
			get => m_Sprite;
			set => m_Sprite = value;
		}

		public Sprite overrideSprite
		{
			get => activeSprite;
			set => m_OverrideSprite = value;
		}

		private Sprite activeSprite => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite;

		public Type type
		{
			get => m_Type;
			set => m_Type = value;
		}

		public bool preserveAspect
		{
			get => m_PreserveAspect;
			set => m_PreserveAspect = value;
		}

		public bool fillCenter
		{
			get => m_FillCenter;
			set => m_FillCenter = value;
		}

		public FillMethod fillMethod
		{
			get => m_FillMethod;
			set => m_FillMethod = value;
		}

		public float fillAmount
		{
			get => m_FillAmount;
			set => m_FillAmount = Mathf.Clamp01(value);
		}

		public bool fillClockwise
		{
			get => m_FillClockwise;
			set => m_FillClockwise = value;
		}

		public int fillOrigin
		{
			get => m_FillOrigin;
			set => m_FillOrigin = value;
		}

		public override Texture mainTexture => activeSprite != null ? activeSprite.texture : null;

		public override void SetNativeSize()
		{
			Sprite s = activeSprite;
			RectTransform rt = rectTransform;
			if (s == null || rt == null)
				return;
			Canvas c = canvas;
			float pixelsPerUnit = s.pixelsPerUnit / (c != null ? c.referencePixelsPerUnit : 100f);
			if (pixelsPerUnit <= 0f)
				pixelsPerUnit = 1f;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(s.rect.width / pixelsPerUnit, s.rect.height / pixelsPerUnit);
		}

		// A filled image (progress bar) shows how much of it is filled.
		internal override string DriverShow()
		{
			if (m_Type != Type.Filled || !enabled)
				return null;
			return "[fill " + m_FillAmount.ToString("0.##", CultureInfo.InvariantCulture) + "]";
		}
	}
}
