// Stand-in for the Unity engine: UnityEngine.UI.Selectable (interactable, colours, navigation, selection) with ColorBlock and Navigation.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
	{
		private static readonly List<Selectable> s_Selectables = new List<Selectable>();

		[SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
		[SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private Graphic m_TargetGraphic;

		protected Selectable() { }

		public Navigation navigation
		{
			get => m_Navigation;
			set => m_Navigation = value;
		}

		public ColorBlock colors
		{
			get => m_Colors;
			set => m_Colors = value;
		}

		public Graphic targetGraphic
		{
			// Unity's getter only returns the field; filling it on first read, and adding an Image
			// when the object has no Graphic, is this stub's own.
			get
			{
				// The prefab would have wired the object's own graphic as the target graphic.
				if (m_TargetGraphic == null && gameObject.m_placeholder)
				{
					Graphic g = (Graphic)gameObject.FindComponent(typeof(Graphic));
					m_TargetGraphic = g != null ? g : gameObject.AddComponent<Image>();
				}
				return m_TargetGraphic;
			}
			set => m_TargetGraphic = value;
		}

		public bool interactable
		{
			get => m_Interactable;
			set
			{
				if (m_Interactable == value)
					return;
				m_Interactable = value;
				if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
					EventSystem.current.SetSelectedGameObject(null);
			}
		}

		// a click on a control that does nothing else (an input field, a slider) selects it
		internal override bool DriverClick() => IsActive() && IsInteractable();

		// Interactable itself and allowed by the canvas groups above it.
		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
				return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (CanvasGroup group in t.gameObject.GetComponents<CanvasGroup>())
				{
					if (!group.enabled)
						continue;
					if (!group.interactable)
						return false;
					if (group.ignoreParentGroups)
						stop = true;
				}
				if (stop)
					break;
			}
			return true;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (!s_Selectables.Contains(this))
				s_Selectables.Add(this);
		}

		protected override void OnDisable()
		{
			s_Selectables.Remove(this);
			base.OnDisable();
		}

		#region Navigation

		/// <summary>
		/// Positions here are transform positions. Unity's FindSelectable starts from the point on
		/// this control's rect edge in that direction and compares the other controls by their rect
		/// centres.
		/// </summary>
		public Selectable FindSelectable(Vector3 dir)
		{
			dir = dir.normalized;
			Vector3 pos = transform.position;
			float maxScore = float.NegativeInfinity;
			Selectable bestPick = null;
			foreach (Selectable sel in s_Selectables)
			{
				if (sel == this || sel == null)
					continue;
				if (!sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None)
					continue;
				Vector3 myVector = sel.transform.position - pos;
				float dot = Vector3.Dot(dir, myVector);
				if (dot <= 0f)
					continue;
				float score = dot / myVector.sqrMagnitude;
				if (score > maxScore)
				{
					maxScore = score;
					bestPick = sel;
				}
			}
			return bestPick;
		}

		public virtual Selectable FindSelectableOnUp()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit)
				return m_Navigation.selectOnUp;
			if ((m_Navigation.mode & Navigation.Mode.Vertical) != 0)
				return FindSelectable(transform.rotation * Vector3.up);
			return null;
		}

		public virtual Selectable FindSelectableOnDown()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit)
				return m_Navigation.selectOnDown;
			if ((m_Navigation.mode & Navigation.Mode.Vertical) != 0)
				return FindSelectable(transform.rotation * Vector3.down);
			return null;
		}

		#endregion

		#region Event handlers (no visual transition is drawn)

		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }

		#endregion

		internal override string DriverShow() => IsInteractable() ? null : "[disabled]";

		internal string DriverState(string state) => IsInteractable() ? "[" + state + "]" : "[" + state + ", disabled]";
	}

	/// <summary>
	/// Only the normal colour is held. Unity's ColorBlock also has highlighted, pressed, selected
	/// and disabled colours, a colour multiplier and a fade duration.
	/// </summary>
	[Serializable]
	public struct ColorBlock
	{
		[SerializeField] private Color m_NormalColor;

		public Color normalColor { get => m_NormalColor; set => m_NormalColor = value; }

		public static ColorBlock defaultColorBlock
		{
			get
			{
				ColorBlock c = new ColorBlock();
				c.m_NormalColor = new Color32(255, 255, 255, 255);
				return c;
			}
		}
	}

	[Serializable]
	public struct Navigation
	{
		[Flags]
		public enum Mode
		{
			None = 0,
			Horizontal = 1,
			Vertical = 2,
			Automatic = 3,
			Explicit = 4
		}

		[SerializeField] private Mode m_Mode;
		[SerializeField] private Selectable m_SelectOnUp;
		[SerializeField] private Selectable m_SelectOnDown;

		public Mode mode { get => m_Mode; set => m_Mode = value; }
		public Selectable selectOnUp { get => m_SelectOnUp; set => m_SelectOnUp = value; }
		public Selectable selectOnDown { get => m_SelectOnDown; set => m_SelectOnDown = value; }

		public static Navigation defaultNavigation
		{
			get
			{
				Navigation n = new Navigation();
				n.m_Mode = Mode.Automatic;
				return n;
			}
		}
	}
}
