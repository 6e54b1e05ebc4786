// Stand-in for the Unity engine: UnityEngine.UI.Text (legacy text label; holds its text, nothing is drawn).
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = string.Empty;

		protected Text() { }

		public virtual string text
		{
			get => m_Text;
			set => m_Text = value ?? string.Empty;
		}

		public override Texture mainTexture => null;

		// A disabled label is not drawn.
		internal override string DriverShow() => enabled ? UITextUtility.Quote(m_Text) : null;
	}

	internal static class UITextUtility
	{
		internal static string Quote(string text)
		{
			return "\"" + (text ?? string.Empty).Replace("\r", "").Replace("\n", "\\n") + "\"";
		}
	}
}
