// Stand-in for the Unity engine: UnityEngine.UI.RawImage (texture; nothing is drawn).
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		[SerializeField] private Texture m_Texture;

		protected RawImage() { }

		public Texture texture
		{
			get => m_Texture;
			set => m_Texture = value;
		}

		// like Unity, a raw image without a texture draws the white texture
		static Texture2D s_WhiteTexture;

		public override Texture mainTexture => m_Texture != null ? m_Texture : s_WhiteTexture != null ? s_WhiteTexture : (s_WhiteTexture = new Texture2D(4, 4));
	}
}
