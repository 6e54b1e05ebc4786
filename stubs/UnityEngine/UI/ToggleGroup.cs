// Stand-in for the Unity engine: UnityEngine.UI.ToggleGroup (at most one toggle on, optional switch-off).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] private bool m_AllowSwitchOff;

		protected List<Toggle> m_Toggles = new List<Toggle>();

		protected ToggleGroup() { }

		public bool allowSwitchOff
		{
			get => m_AllowSwitchOff;
			set => m_AllowSwitchOff = value;
		}

		protected override void Start()
		{
			EnsureValidState();
			base.Start();
		}

		protected override void OnEnable()
		{
			EnsureValidState();
			base.OnEnable();
		}

		// Drops destroyed toggles and toggles that left for another group (an Instantiate copy starts from the original's list).
		private void Prune()
		{
			// Unity's ToggleGroup has no such pass: its list changes only through RegisterToggle
			// and UnregisterToggle, and its queries read the list as it is.
			m_Toggles.RemoveAll(t => t == null || t.group != this);
		}

		private void ValidateToggleIsInGroup(Toggle toggle)
		{
			Prune();
			if (toggle == null || !m_Toggles.Contains(toggle))
				throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", new object[] { toggle, this }));
		}

		public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
		{
			ValidateToggleIsInGroup(toggle);
			for (int i = 0; i < m_Toggles.Count; i++)
			{
				if (m_Toggles[i] == toggle)
					continue;
				if (sendCallback)
					m_Toggles[i].isOn = false;
				else
					m_Toggles[i].SetIsOnWithoutNotify(false);
			}
		}

		public void UnregisterToggle(Toggle toggle)
		{
			if (m_Toggles.Contains(toggle))
				m_Toggles.Remove(toggle);
		}

		public void RegisterToggle(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle))
				m_Toggles.Add(toggle);
		}

		public void EnsureValidState()
		{
			Prune();
			if (!allowSwitchOff && !AnyTogglesOn() && m_Toggles.Count != 0)
			{
				m_Toggles[0].isOn = true;
				NotifyToggleOn(m_Toggles[0]);
			}

			IEnumerable<Toggle> activeToggles = ActiveToggles();
			if (activeToggles.Count() > 1)
			{
				Toggle firstActive = GetFirstActiveToggle();
				foreach (Toggle toggle in activeToggles)
				{
					if (toggle == firstActive)
						continue;
					toggle.isOn = false;
				}
			}
		}

		public bool AnyTogglesOn()
		{
			Prune();
			return m_Toggles.Find(x => x.isOn) != null;
		}

		public IEnumerable<Toggle> ActiveToggles()
		{
			Prune();
			return m_Toggles.Where(x => x.isOn);
		}

		/// <summary>
		/// Unity's ToggleGroup also offers SetAllTogglesOff, which this stub lacks.
		/// </summary>
		public Toggle GetFirstActiveToggle()
		{
			return ActiveToggles().FirstOrDefault();
		}
	}
}
