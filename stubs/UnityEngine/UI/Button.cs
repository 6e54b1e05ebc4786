// Stand-in for the Unity engine: UnityEngine.UI.Button (onClick raised by a click when active and interactable).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		protected Button() { }

		public ButtonClickedEvent onClick
		{
			get => m_OnClick;
			set => m_OnClick = value;
		}

		private bool Press()
		{
			if (!IsActive() || !IsInteractable())
				return false;
			m_OnClick.Invoke();
			return true;
		}

		internal override bool DriverClick() => Press();
	}
}
