// Stand-in for the Unity engine: UnityEngine.UI.Image (sprite, fill amount; nothing is drawn).
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private float m_FillAmount = 1.0f;

		protected Image() { }

		public Sprite sprite
		{
			get => m_Sprite;
			set => m_Sprite = value;
		}

		public float fillAmount
		{
			get => m_FillAmount;
			set => m_FillAmount = Mathf.Clamp01(value);
		}

		public override Texture mainTexture => m_Sprite != null ? m_Sprite.texture : null;
	}
}
