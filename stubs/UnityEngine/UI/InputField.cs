// Stand-in for the Unity engine: UnityEngine.UI.InputField (text, content type, character limit, onValueChanged/onEndEdit; typed text comes from the driver).
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, ISubmitHandler
	{
		public enum ContentType
		{
			Standard,
			Autocorrected,
			IntegerNumber,
			DecimalNumber,
			Alphanumeric,
			Name,
			EmailAddress,
			Password,
			Pin,
			Custom
		}

		public enum InputType
		{
			Standard,
			AutoCorrect,
			Password
		}

		public enum LineType
		{
			SingleLine,
			MultiLineSubmit,
			MultiLineNewline
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected Text m_TextComponent;
		[SerializeField] protected Graphic m_Placeholder;
		[SerializeField] private ContentType m_ContentType = ContentType.Standard;
		[SerializeField] private InputType m_InputType = InputType.Standard;
		[SerializeField] private LineType m_LineType = LineType.SingleLine;
		[SerializeField] private int m_CharacterLimit = 0;
		[SerializeField] private bool m_ReadOnly = false;
		[SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] protected string m_Text = string.Empty;
		private bool m_AllowInput;
		private int m_CaretPosition;

		protected InputField() { }

		public Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
		public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
		public InputType inputType { get => m_InputType; set => m_InputType = value; }
		public LineType lineType { get => m_LineType; set => m_LineType = value; }
		public bool multiLine => m_LineType != LineType.SingleLine;
		public bool readOnly { get => m_ReadOnly; set => m_ReadOnly = value; }
		public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
		public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public bool isFocused => m_AllowInput;

		public ContentType contentType
		{
			get => m_ContentType;
			set
			{
				m_ContentType = value;
				if (value == ContentType.Password)
					m_InputType = InputType.Password;
				if (value == ContentType.IntegerNumber || value == ContentType.DecimalNumber || value == ContentType.Pin)
					m_LineType = LineType.SingleLine;
			}
		}

		public int characterLimit
		{
			get => m_CharacterLimit;
			set
			{
				m_CharacterLimit = Math.Max(0, value);
				if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit)
					SetText(m_Text.Substring(0, m_CharacterLimit), true);
			}
		}

		public int caretPosition
		{
			get => m_CaretPosition;
			set => m_CaretPosition = Mathf.Clamp(value, 0, m_Text.Length);
		}

		public string text
		{
			get => m_Text;
			set => SetText(value, true);
		}

		public void SetTextWithoutNotify(string input)
		{
			SetText(input, false);
		}

		private void SetText(string value, bool sendCallback)
		{
			if (m_Text == value)
				return;
			if (value == null)
				value = "";
			value = value.Replace("\0", string.Empty);
			if (m_LineType == LineType.SingleLine)
				value = value.Replace("\n", "").Replace("\t", "");
			value = InputFieldUtility.Filter(value, (int)m_ContentType);
			if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
				value = value.Substring(0, m_CharacterLimit);
			m_Text = value;
			if (m_CaretPosition > m_Text.Length)
				m_CaretPosition = m_Text.Length;
			UpdateLabel();
			if (sendCallback)
				m_OnValueChanged.Invoke(m_Text);
		}

		private void UpdateLabel()
		{
			if (m_TextComponent != null)
				m_TextComponent.text = m_InputType == InputType.Password ? new string('*', m_Text.Length) : m_Text;
			if (m_Placeholder != null)
				m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
		}

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable())
				return;
			m_AllowInput = true;
			m_CaretPosition = m_Text.Length;
		}

		public void DeactivateInputField()
		{
			if (!m_AllowInput)
				return;
			m_AllowInput = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (IsActive() && IsInteractable() && !isFocused)
				ActivateInputField();
		}

		protected override void OnDisable()
		{
			m_AllowInput = false;
			base.OnDisable();
		}

		internal override string DriverShow() => InputFieldUtility.Show(m_Text, m_InputType == InputType.Password || m_ContentType == ContentType.Password, IsInteractable());

		// The user typed the whole text: it replaces the field's text, then editing ends.
		internal override bool DriverType(string typed)
		{
			if (!IsActive() || !IsInteractable() || m_ReadOnly)
				return false;
			m_AllowInput = true;
			SetText(typed, false);
			m_OnValueChanged.Invoke(m_Text);
			m_AllowInput = false;
			m_OnEndEdit.Invoke(m_Text);
			return true;
		}
	}

	// Shared by InputField and TMP_InputField (content types have the same order in both).
	internal static class InputFieldUtility
	{
		// ContentType order: Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom
		internal static string Filter(string text, int contentType)
		{
			text = text ?? "";
			if (contentType != 2 && contentType != 3 && contentType != 4 && contentType != 8)
				return text;
			StringBuilder sb = new StringBuilder();
			bool dot = false;
			foreach (char c in text)
			{
				switch (contentType)
				{
					case 2:
						if (char.IsDigit(c) || (c == '-' && sb.Length == 0))
							sb.Append(c);
						break;
					case 3:
						if (char.IsDigit(c) || (c == '-' && sb.Length == 0))
							sb.Append(c);
						else if ((c == '.' || c == ',') && !dot)
						{
							dot = true;
							sb.Append(c);
						}
						break;
					case 4:
						if (char.IsLetterOrDigit(c))
							sb.Append(c);
						break;
					case 8:
						if (char.IsDigit(c))
							sb.Append(c);
						break;
				}
			}
			return sb.ToString();
		}

		internal static string Show(string text, bool password, bool interactable)
		{
			string shown = password ? "\"" + new string('*', (text ?? "").Length) + "\"" : UITextUtility.Quote(text);
			return interactable ? shown : shown + " [disabled]";
		}
	}
}
