// Stand-in for TextMesh Pro: TMP_InputField (text, content type, character limit, focus and the edit events; typed text comes from the driver).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : Selectable, ISubmitHandler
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

		[Serializable]
		public class SelectionEvent : UnityEvent<string> { }

		[SerializeField] protected TMP_Text m_TextComponent;
		[SerializeField] protected Graphic m_Placeholder;
		[SerializeField] private ContentType m_ContentType = ContentType.Standard;
		[SerializeField] private InputType m_InputType = InputType.Standard;
		[SerializeField] private LineType m_LineType = LineType.SingleLine;
		[SerializeField] private int m_CharacterLimit = 0;
		[SerializeField] private bool m_ReadOnly = false;
		[SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
		[SerializeField] private SelectionEvent m_OnSelect = new SelectionEvent();
		[SerializeField] private SelectionEvent m_OnDeselect = new SelectionEvent();
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] protected string m_Text = string.Empty;
		private bool m_AllowInput;
		private int m_CaretPosition;

		protected TMP_InputField() { }

		#region Child graphics

		// The prefab would have held a "Text" and a "Placeholder" child label.
		public TMP_Text textComponent
		{
			get
			{
				if (m_TextComponent == null && gameObject.m_placeholder)
					m_TextComponent = MakeLabel("Text");
				return m_TextComponent;
			}
			set
			{
				m_TextComponent = value;
				UpdateLabel();
			}
		}

		public Graphic placeholder
		{
			get
			{
				if (m_Placeholder == null && gameObject.m_placeholder)
					m_Placeholder = MakeLabel("Placeholder");
				return m_Placeholder;
			}
			set
			{
				m_Placeholder = value;
				UpdateLabel();
			}
		}

		private TMP_Text MakeLabel(string childName)
		{
			GameObject child = Placeholders.MakeChild(childName, gameObject, gameObject.m_placeholderDepth + 1, true);
			TMP_Text label = child.AddComponent<TextMeshProUGUI>();
			if (childName == "Text")
				label.text = ShownText();
			else
				label.enabled = string.IsNullOrEmpty(m_Text);
			return label;
		}

		#endregion

		#region Settings and events

		public InputType inputType { get => m_InputType; set => m_InputType = value; }
		public LineType lineType { get => m_LineType; set => m_LineType = value; }
		public bool multiLine => m_LineType != LineType.SingleLine;
		public bool readOnly { get => m_ReadOnly; set => m_ReadOnly = value; }
		public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
		public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
		public SelectionEvent onSelect { get => m_OnSelect; set => m_OnSelect = value; }
		public SelectionEvent onDeselect { get => m_OnDeselect; set => m_OnDeselect = value; }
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

		#endregion

		#region Text

		public string text
		{
			get => m_Text;
			set => SetText(value, true);
		}

		public void SetTextWithoutNotify(string input)
		{
			SetText(input, false);
		}

		protected void SetText(string value, bool sendCallback = true)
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
			if (sendCallback)
				m_OnValueChanged.Invoke(m_Text);
			UpdateLabel();
		}

		private string ShownText() => m_InputType == InputType.Password ? new string('*', m_Text.Length) : m_Text;

		private void UpdateLabel()
		{
			if (m_TextComponent != null)
				m_TextComponent.text = ShownText();
			if (m_Placeholder != null)
				m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
		}

		#endregion

		#region Focus

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable())
				return;
			m_AllowInput = true;
			m_CaretPosition = m_Text.Length;
		}

		public void DeactivateInputField(bool clearSelection = false)
		{
			if (!m_AllowInput)
				return;
			m_AllowInput = false;
			if (IsInteractable())
				m_OnEndEdit.Invoke(m_Text);
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			m_OnSelect.Invoke(m_Text);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
			m_OnDeselect.Invoke(m_Text);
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

		#endregion

		#region Driver

		internal override string DriverShow() => InputFieldUtility.Show(m_Text, m_InputType == InputType.Password || m_ContentType == ContentType.Password, IsInteractable());

		// The user clicked into the field, typed the whole text (it replaces the field's text) and left the field.
		internal override bool DriverType(string typed)
		{
			if (!IsActive() || !IsInteractable() || m_ReadOnly)
				return false;
			EventSystem system = EventSystem.current;
			bool viaSystem = system != null && !system.alreadySelecting;
			if (viaSystem)
			{
				if (system.currentSelectedGameObject != gameObject)
					system.SetSelectedGameObject(gameObject);
			}
			else
			{
				m_OnSelect.Invoke(m_Text);
			}
			m_AllowInput = true;

			SetText(typed, false);
			m_OnValueChanged.Invoke(m_Text);

			if (viaSystem && system.currentSelectedGameObject == gameObject)
			{
				system.SetSelectedGameObject(null);
			}
			else
			{
				DeactivateInputField();
				m_OnDeselect.Invoke(m_Text);
			}
			return true;
		}

		#endregion
	}
}
