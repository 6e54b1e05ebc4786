// Stand-in for the Unity engine: UnityEngine.UI.Text (legacy text label; holds its text, nothing is drawn).
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField] private Font m_Font;
		[SerializeField] private int m_FontSize = 14;
		[SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;
		[SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
		[SerializeField] private bool m_RichText = true;
		[SerializeField] private bool m_BestFit;
		[SerializeField] private int m_MinSize = 10;
		[SerializeField] private int m_MaxSize = 40;
		[SerializeField] private float m_LineSpacing = 1f;
		[SerializeField] protected string m_Text = string.Empty;

		protected Text() { }

		public virtual string text
		{
			get => m_Text;
			set => m_Text = value ?? string.Empty;
		}

		public Font font
		{
			get => m_Font;
			set => m_Font = value;
		}

		public int fontSize
		{
			get => m_FontSize;
			set => m_FontSize = value;
		}

		public FontStyle fontStyle
		{
			get => m_FontStyle;
			set => m_FontStyle = value;
		}

		public TextAnchor alignment
		{
			get => m_Alignment;
			set => m_Alignment = value;
		}

		public bool supportRichText
		{
			get => m_RichText;
			set => m_RichText = value;
		}

		public bool resizeTextForBestFit
		{
			get => m_BestFit;
			set => m_BestFit = value;
		}

		public int resizeTextMinSize
		{
			get => m_MinSize;
			set => m_MinSize = value;
		}

		public int resizeTextMaxSize
		{
			get => m_MaxSize;
			set => m_MaxSize = value;
		}

		public float lineSpacing
		{
			get => m_LineSpacing;
			set => m_LineSpacing = value;
		}

		// No font metrics: about half the font size per character, one font size per line.
		public virtual float preferredWidth => UITextUtility.PreferredWidth(m_Text, m_FontSize);
		public virtual float preferredHeight => UITextUtility.PreferredHeight(m_Text, m_FontSize * m_LineSpacing);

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

		internal static float PreferredWidth(string text, float fontSize)
		{
			if (string.IsNullOrEmpty(text))
				return 0f;
			int longest = 0;
			foreach (string line in text.Split('\n'))
				longest = Mathf.Max(longest, line.Length);
			return longest * fontSize * 0.5f;
		}

		internal static float PreferredHeight(string text, float lineHeight)
		{
			if (string.IsNullOrEmpty(text))
				return 0f;
			return text.Split('\n').Length * lineHeight;
		}
	}
}
