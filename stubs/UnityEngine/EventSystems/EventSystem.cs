// Stand-in for the Unity engine: UnityEngine.EventSystems.EventSystem (current system, selected object, select/deselect events).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

		public static EventSystem current
		{
			get { return m_EventSystems.Count > 0 ? m_EventSystems[0] : null; }
			set
			{
				int index = m_EventSystems.IndexOf(value);
				if (index > 0)
				{
					m_EventSystems.RemoveAt(index);
					m_EventSystems.Insert(0, value);
				}
				else if (index < 0 && value != null)
				{
					m_EventSystems.Insert(0, value);
				}
			}
		}

		private GameObject m_CurrentSelected;
		private bool m_SelectionGuard;

		public GameObject currentSelectedGameObject => m_CurrentSelected;

		public bool alreadySelecting => m_SelectionGuard;

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
			{
				Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
				return;
			}

			m_SelectionGuard = true;
			if (selected == m_CurrentSelected)
			{
				m_SelectionGuard = false;
				return;
			}

			try
			{
				UIEventExecution.Execute<IDeselectHandler>(m_CurrentSelected, h => h.OnDeselect(pointer));
				m_CurrentSelected = selected;
				UIEventExecution.Execute<ISelectHandler>(m_CurrentSelected, h => h.OnSelect(pointer));
			}
			finally
			{
				m_SelectionGuard = false;
			}
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		internal override string DriverShow() => m_CurrentSelected != null ? "[selected " + m_CurrentSelected.name + "]" : null;

		protected override void OnEnable()
		{
			base.OnEnable();
			if (!m_EventSystems.Contains(this))
				m_EventSystems.Add(this);
		}

		protected override void OnDisable()
		{
			m_EventSystems.Remove(this);
			base.OnDisable();
		}

		public override string ToString()
		{
			return "Selected: " + currentSelectedGameObject;
		}
	}

	// Calls a handler interface on the enabled components of a GameObject, as ExecuteEvents.Execute does.
	internal static class UIEventExecution
	{
		internal static bool Execute<T>(GameObject target, Action<T> functor) where T : class, IEventSystemHandler
		{
			if (target == null)
				return false;

			bool handled = false;
			// Unity's ExecuteEvents sends nothing to an inactive GameObject; here its
			// non-Behaviour components are still called.
			foreach (Component component in target.GetComponents<Component>())
			{
				if (component is T handler)
				{
					if (component is Behaviour behaviour && !behaviour.isActiveAndEnabled)
						continue;
					// A handler's exception propagates and skips the remaining handlers, while
					// Unity logs it and goes on.
					functor(handler);
					handled = true;
				}
			}
			return handled;
		}
	}
}
