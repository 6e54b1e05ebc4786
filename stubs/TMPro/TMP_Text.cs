// Stand-in for TextMesh Pro: TMP_Text and TextMeshProUGUI (hold their text; nothing is drawn).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] protected string m_text = string.Empty;

		public virtual string text
		{
			get => m_text;
			set
			{
				if (m_text == value)
					return;
				m_text = value ?? string.Empty;
			}
		}

		#region SetText

		public void SetText(string sourceText)
		{
			text = sourceText;
		}
		#endregion

		// A disabled label is not drawn.
		internal override string DriverShow() => enabled ? UITextUtility.Quote(m_text) : null;
	}

	public class TextMeshProUGUI : TMP_Text
	{
		protected TextMeshProUGUI() { }
	}
}
