// Stand-in for the Unity engine: UnityEngine.UI.Selectable (interactable, transition settings, navigation, selection) with ColorBlock, Navigation, SpriteState.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition
		{
			None,
			ColorTint,
			SpriteSwap,
			Animation
		}

		private static readonly List<Selectable> s_Selectables = new List<Selectable>();

		[SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
		[SerializeField] private Transition m_Transition = Transition.ColorTint;
		[SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField] private SpriteState m_SpriteState;
		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private Graphic m_TargetGraphic;

		protected Selectable() { }

		public static Selectable[] allSelectablesArray => s_Selectables.ToArray();

		public Navigation navigation
		{
			get => m_Navigation;
			set => m_Navigation = value;
		}

		public Transition transition
		{
			get => m_Transition;
			set => m_Transition = value;
		}

		public ColorBlock colors
		{
			get => m_Colors;
			set => m_Colors = value;
		}

		public SpriteState spriteState
		{
			get => m_SpriteState;
			set => m_SpriteState = value;
		}

		public Graphic targetGraphic
		{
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

		public virtual void Select()
		{
			EventSystem system = EventSystem.current;
			if (system == null || system.alreadySelecting)
				return;
			system.SetSelectedGameObject(gameObject);
		}

		#region Navigation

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

		public virtual Selectable FindSelectableOnLeft()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit)
				return m_Navigation.selectOnLeft;
			if ((m_Navigation.mode & Navigation.Mode.Horizontal) != 0)
				return FindSelectable(transform.rotation * Vector3.left);
			return null;
		}

		public virtual Selectable FindSelectableOnRight()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit)
				return m_Navigation.selectOnRight;
			if ((m_Navigation.mode & Navigation.Mode.Horizontal) != 0)
				return FindSelectable(transform.rotation * Vector3.right);
			return null;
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

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
		}

		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }

		#endregion

		internal override string DriverShow() => IsInteractable() ? null : "[disabled]";

		internal string DriverState(string state) => IsInteractable() ? "[" + state + "]" : "[" + state + ", disabled]";
	}

	[Serializable]
	public struct ColorBlock
	{
		[SerializeField] private Color m_NormalColor;
		[SerializeField] private Color m_HighlightedColor;
		[SerializeField] private Color m_PressedColor;
		[SerializeField] private Color m_SelectedColor;
		[SerializeField] private Color m_DisabledColor;
		[SerializeField] private float m_ColorMultiplier;
		[SerializeField] private float m_FadeDuration;

		public Color normalColor { get => m_NormalColor; set => m_NormalColor = value; }
		public Color highlightedColor { get => m_HighlightedColor; set => m_HighlightedColor = value; }
		public Color pressedColor { get => m_PressedColor; set => m_PressedColor = value; }
		public Color selectedColor { get => m_SelectedColor; set => m_SelectedColor = value; }
		public Color disabledColor { get => m_DisabledColor; set => m_DisabledColor = value; }
		public float colorMultiplier { get => m_ColorMultiplier; set => m_ColorMultiplier = value; }
		public float fadeDuration { get => m_FadeDuration; set => m_FadeDuration = value; }

		public static ColorBlock defaultColorBlock
		{
			get
			{
				ColorBlock c = new ColorBlock();
				c.m_NormalColor = new Color32(255, 255, 255, 255);
				c.m_HighlightedColor = new Color32(245, 245, 245, 255);
				c.m_PressedColor = new Color32(200, 200, 200, 255);
				c.m_SelectedColor = new Color32(245, 245, 245, 255);
				c.m_DisabledColor = new Color32(200, 200, 200, 128);
				c.m_ColorMultiplier = 1.0f;
				c.m_FadeDuration = 0.1f;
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
		[SerializeField] private bool m_WrapAround;
		[SerializeField] private Selectable m_SelectOnUp;
		[SerializeField] private Selectable m_SelectOnDown;
		[SerializeField] private Selectable m_SelectOnLeft;
		[SerializeField] private Selectable m_SelectOnRight;

		public Mode mode { get => m_Mode; set => m_Mode = value; }
		public bool wrapAround { get => m_WrapAround; set => m_WrapAround = value; }
		public Selectable selectOnUp { get => m_SelectOnUp; set => m_SelectOnUp = value; }
		public Selectable selectOnDown { get => m_SelectOnDown; set => m_SelectOnDown = value; }
		public Selectable selectOnLeft { get => m_SelectOnLeft; set => m_SelectOnLeft = value; }
		public Selectable selectOnRight { get => m_SelectOnRight; set => m_SelectOnRight = value; }

		public static Navigation defaultNavigation
		{
			get
			{
				Navigation n = new Navigation();
				n.m_Mode = Mode.Automatic;
				n.m_WrapAround = false;
				return n;
			}
		}
	}

	[Serializable]
	public struct SpriteState
	{
		[SerializeField] private Sprite m_HighlightedSprite;
		[SerializeField] private Sprite m_PressedSprite;
		[SerializeField] private Sprite m_SelectedSprite;
		[SerializeField] private Sprite m_DisabledSprite;

		public Sprite highlightedSprite { get => m_HighlightedSprite; set => m_HighlightedSprite = value; }
		public Sprite pressedSprite { get => m_PressedSprite; set => m_PressedSprite = value; }
		public Sprite selectedSprite { get => m_SelectedSprite; set => m_SelectedSprite = value; }
		public Sprite disabledSprite { get => m_DisabledSprite; set => m_DisabledSprite = value; }
	}
}
