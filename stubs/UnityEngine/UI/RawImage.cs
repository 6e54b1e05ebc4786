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

		public override Texture mainTexture => m_Texture;
	}
}
