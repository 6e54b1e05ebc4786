// Stand-in for TextMesh Pro: TMP_InputField (text, placeholder, focus and onEndEdit; typed text comes from the driver).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
	/// <summary>
	/// A single-line input field whose text the driver sets whole; leaving the field fires only
	/// onEndEdit, and only while the field is interactable.
	/// </summary>
	public class TMP_InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[SerializeField] protected Graphic m_Placeholder;
		[SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] protected string m_Text = string.Empty;
		private bool m_AllowInput;

		protected TMP_InputField() { }

		#region Placeholder

		public Graphic placeholder
		{
			get
			{
				// Unlike TextMesh Pro, whose getter returns just the assigned graphic, a missing
				// placeholder is built here as a child label when the GameObject's m_placeholder
				// flag is set.
				if (m_Placeholder == null && gameObject.m_placeholder)
					m_Placeholder = MakePlaceholder();
				return m_Placeholder;
			}
			set
			{
				m_Placeholder = value;
				UpdatePlaceholder();
			}
		}

		private TMP_Text MakePlaceholder()
		{
			GameObject child = Placeholders.MakeChild("Placeholder", gameObject, gameObject.m_placeholderDepth + 1, true);
			TMP_Text label = child.AddComponent<TextMeshProUGUI>();
			label.enabled = string.IsNullOrEmpty(m_Text);
			return label;
		}

		private void UpdatePlaceholder()
		{
			if (m_Placeholder != null)
				m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
		}

		#endregion

		#region Text and events

		public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }

		public string text
		{
			get => m_Text;
			set => SetText(value);
		}

		public void SetTextWithoutNotify(string input)
		{
			SetText(input);
		}

		// a single-line field: no NUL, line breaks or tabs
		private void SetText(string value)
		{
			if (m_Text == value)
				return;
			if (value == null)
				value = "";
			m_Text = value.Replace("\0", string.Empty).Replace("\n", "").Replace("\t", "");
			UpdatePlaceholder();
		}

		#endregion

		#region Focus

		private void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable())
				return;
			m_AllowInput = true;
		}

		private void DeactivateInputField()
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
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		protected override void OnDisable()
		{
			m_AllowInput = false;
			base.OnDisable();
		}

		#endregion

		#region Driver

		internal override string DriverShow() => IsInteractable() ? UITextUtility.Quote(m_Text) : UITextUtility.Quote(m_Text) + " [disabled]";

		// The user clicked into the field, typed the whole text (it replaces the field's text) and left the field.
		internal override bool DriverType(string typed)
		{
			if (!IsActive() || !IsInteractable())
				return false;
			EventSystem system = EventSystem.current;
			bool viaSystem = system != null && !system.alreadySelecting;
			if (viaSystem && system.currentSelectedGameObject != gameObject)
				system.SetSelectedGameObject(gameObject);
			m_AllowInput = true;

			SetText(typed);

			if (viaSystem && system.currentSelectedGameObject == gameObject)
				system.SetSelectedGameObject(null);
			else
				DeactivateInputField();
			return true;
		}

		#endregion
	}
}
