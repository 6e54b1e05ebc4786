// Stand-in for the Unity engine: UnityEngine.UI.RawImage (texture, uvRect; nothing is drawn).
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		[SerializeField] private Texture m_Texture;
		[SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		protected RawImage() { }

		public Texture texture
		{
			get => m_Texture;
			set => m_Texture = value;
		}

		public Rect uvRect
		{
			get => m_UVRect;
			set => m_UVRect = value;
		}

		public override Texture mainTexture => m_Texture;

		public override void SetNativeSize()
		{
			Texture tex = mainTexture;
			RectTransform rt = rectTransform;
			if (tex == null || rt == null)
				return;
			int w = Mathf.RoundToInt(tex.width * uvRect.width);
			int h = Mathf.RoundToInt(tex.height * uvRect.height);
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(w, h);
		}
	}
}
