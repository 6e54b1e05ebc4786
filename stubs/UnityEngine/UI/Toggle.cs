// Stand-in for the Unity engine: UnityEngine.UI.Toggle (isOn with onValueChanged, toggle groups).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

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
			// Unity plays the checkmark graphic's fade before this callback; the stub holds no
			// graphic, so only the state and the event change.
			if (sendCallback)
				onValueChanged.Invoke(m_IsOn);
		}

		private bool InternalToggle()
		{
			if (!IsActive() || !IsInteractable())
				return false;
			isOn = !isOn;
			return true;
		}

		internal override string DriverShow() => DriverState(m_IsOn ? "on" : "off");

		internal override bool DriverClick() => InternalToggle();
	}
}
