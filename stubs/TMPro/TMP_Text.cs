// Stand-in for TextMesh Pro: TMP_Text, TextMeshProUGUI and TextMeshPro (hold their text and settings; sizes are estimated, nothing is drawn).
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] protected string m_text = string.Empty;
		[SerializeField] protected TMP_FontAsset m_fontAsset;
		[SerializeField] protected float m_fontSize = 36;
		[SerializeField] protected float m_fontSizeMin = 18;
		[SerializeField] protected float m_fontSizeMax = 72;
		[SerializeField] protected bool m_enableAutoSizing;
		[SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
		[SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
		[SerializeField] protected bool m_enableWordWrapping = true;
		[SerializeField] protected TextOverflowModes m_overflowMode = TextOverflowModes.Overflow;
		[SerializeField] protected bool m_isRichText = true;
		[SerializeField] protected Vector4 m_margin = Vector4.zero;
		[SerializeField] protected float m_characterSpacing;
		[SerializeField] protected float m_wordSpacing;
		[SerializeField] protected float m_lineSpacing;
		[SerializeField] protected float m_paragraphSpacing;
		[SerializeField] protected int m_maxVisibleCharacters = 99999;
		[SerializeField] protected int m_maxVisibleLines = 99999;

		protected bool m_havePropertiesChanged;

		public virtual string text
		{
			get => m_text;
			set
			{
				if (m_text == value)
					return;
				m_text = value ?? string.Empty;
				m_havePropertiesChanged = true;
			}
		}

		public TMP_FontAsset font { get => m_fontAsset; set { m_fontAsset = value; m_havePropertiesChanged = true; } }
		public float fontSize { get => m_fontSize; set { m_fontSize = value; m_havePropertiesChanged = true; } }
		public float fontSizeMin { get => m_fontSizeMin; set => m_fontSizeMin = value; }
		public float fontSizeMax { get => m_fontSizeMax; set => m_fontSizeMax = value; }
		public bool enableAutoSizing { get => m_enableAutoSizing; set => m_enableAutoSizing = value; }
		public FontStyles fontStyle { get => m_fontStyle; set { m_fontStyle = value; m_havePropertiesChanged = true; } }
		public TextAlignmentOptions alignment { get => m_textAlignment; set { m_textAlignment = value; m_havePropertiesChanged = true; } }
		public bool enableWordWrapping { get => m_enableWordWrapping; set { m_enableWordWrapping = value; m_havePropertiesChanged = true; } }
		public TextOverflowModes overflowMode { get => m_overflowMode; set { m_overflowMode = value; m_havePropertiesChanged = true; } }
		public bool richText { get => m_isRichText; set { m_isRichText = value; m_havePropertiesChanged = true; } }
		public Vector4 margin { get => m_margin; set { m_margin = value; m_havePropertiesChanged = true; } }
		public float characterSpacing { get => m_characterSpacing; set { m_characterSpacing = value; m_havePropertiesChanged = true; } }
		public float wordSpacing { get => m_wordSpacing; set { m_wordSpacing = value; m_havePropertiesChanged = true; } }
		public float lineSpacing { get => m_lineSpacing; set { m_lineSpacing = value; m_havePropertiesChanged = true; } }
		public float paragraphSpacing { get => m_paragraphSpacing; set { m_paragraphSpacing = value; m_havePropertiesChanged = true; } }
		public int maxVisibleCharacters { get => m_maxVisibleCharacters; set { m_maxVisibleCharacters = value; m_havePropertiesChanged = true; } }
		public int maxVisibleLines { get => m_maxVisibleLines; set { m_maxVisibleLines = value; m_havePropertiesChanged = true; } }

		public bool havePropertiesChanged
		{
			get => m_havePropertiesChanged;
			set => m_havePropertiesChanged = value;
		}

		// Nothing is laid out, so the text never overflows its box.
		public bool isTextOverflowing => false;

		#region SetText

		public void SetText(string sourceText)
		{
			text = sourceText;
		}

		public void SetText(string sourceText, bool syncTextInputBox)
		{
			text = sourceText;
		}

		public void SetText(StringBuilder sourceText)
		{
			text = sourceText != null ? sourceText.ToString() : string.Empty;
		}

		public void SetText(string sourceText, float arg0) => text = Format(sourceText, arg0);
		public void SetText(string sourceText, float arg0, float arg1) => text = Format(sourceText, arg0, arg1);
		public void SetText(string sourceText, float arg0, float arg1, float arg2) => text = Format(sourceText, arg0, arg1, arg2);

		// TextMesh Pro's own format: {i} is the i-th argument, {i:n} shows it with n decimals.
		private static string Format(string sourceText, params float[] args)
		{
			if (sourceText == null)
				return string.Empty;
			return Regex.Replace(sourceText, @"\{(\d+)(?::(\d+))?\}", m =>
			{
				int index = int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
				if (index >= args.Length)
					return m.Value;
				if (m.Groups[2].Success)
					return args[index].ToString("F" + m.Groups[2].Value, CultureInfo.InvariantCulture);
				return args[index].ToString(CultureInfo.InvariantCulture);
			});
		}

		#endregion

		#region Sizes (estimated: no font metrics)

		// The text without its rich-text tags.
		public string GetParsedText()
		{
			if (!m_isRichText || string.IsNullOrEmpty(m_text))
				return m_text ?? string.Empty;
			return Regex.Replace(m_text, "<[^>]*>", string.Empty);
		}

		public virtual float preferredWidth => UITextUtility.PreferredWidth(GetParsedText(), m_fontSize) + m_margin.x + m_margin.z;

		public virtual float preferredHeight => UITextUtility.PreferredHeight(GetParsedText(), m_fontSize) + m_margin.y + m_margin.w;

		public Vector2 GetPreferredValues() => new Vector2(preferredWidth, preferredHeight);

		public Vector2 GetPreferredValues(float width, float height) => GetPreferredValues();

		public Vector2 GetPreferredValues(string text)
		{
			string parsed = m_isRichText ? Regex.Replace(text ?? string.Empty, "<[^>]*>", string.Empty) : text;
			return new Vector2(UITextUtility.PreferredWidth(parsed, m_fontSize), UITextUtility.PreferredHeight(parsed, m_fontSize));
		}

		public Vector2 GetPreferredValues(string text, float width, float height) => GetPreferredValues(text);

		#endregion

		// No mesh to build.
		public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
		{
			m_havePropertiesChanged = false;
		}

		// A disabled label is not drawn.
		internal override string DriverShow() => enabled ? UITextUtility.Quote(m_text) : null;
	}

	public class TextMeshProUGUI : TMP_Text
	{
		protected TextMeshProUGUI() { }
	}

	public class TextMeshPro : TMP_Text
	{
		protected TextMeshPro() { }
	}
}
