// Stand-in for the Unity engine: UnityEngine.UI.Toggle (isOn with onValueChanged, toggle groups).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ToggleTransition
		{
			None,
			Fade
		}

		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		public ToggleTransition toggleTransition = ToggleTransition.Fade;
		public Graphic graphic;
		public ToggleEvent onValueChanged = new ToggleEvent();

		[SerializeField] private ToggleGroup m_Group;
		[SerializeField] private bool m_IsOn;

		protected Toggle() { }

		public ToggleGroup group
		{
			get => m_Group;
			set => SetToggleGroup(value, true);
		}

		public bool isOn
		{
			get => m_IsOn;
			set => Set(value);
		}

		public void SetIsOnWithoutNotify(bool value)
		{
			Set(value, false);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetToggleGroup(m_Group, false);
			PlayEffect();
		}

		protected override void OnDisable()
		{
			SetToggleGroup(null, false);
			base.OnDisable();
		}

		private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			if (m_Group != null)
				m_Group.UnregisterToggle(this);
			if (setMemberValue)
				m_Group = newGroup;
			if (newGroup != null && IsActive())
				newGroup.RegisterToggle(this);
			if (newGroup != null && isOn && IsActive())
				newGroup.NotifyToggleOn(this);
		}

		private void Set(bool value, bool sendCallback = true)
		{
			if (m_IsOn == value)
				return;
			m_IsOn = value;
			if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
			{
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this, sendCallback);
				}
			}
			PlayEffect();
			if (sendCallback)
				onValueChanged.Invoke(m_IsOn);
		}

		// The check mark is shown or hidden through its renderer alpha, as the fade does.
		private void PlayEffect()
		{
			if (graphic == null)
				return;
			graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, 0f, true);
		}

		private bool InternalToggle()
		{
			if (!IsActive() || !IsInteractable())
				return false;
			isOn = !isOn;
			return true;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			InternalToggle();
		}

		internal override string DriverShow() => DriverState(m_IsOn ? "on" : "off");

		internal override bool DriverClick() => InternalToggle();
	}
}
