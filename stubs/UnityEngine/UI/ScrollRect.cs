// Stand-in for the Unity engine: UnityEngine.UI.ScrollRect (content, viewport, normalized position with onValueChanged; no layout or inertia pass).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IScrollHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IInitializePotentialDragHandler
	{
		public enum MovementType
		{
			Unrestricted,
			Elastic,
			Clamped
		}

		public enum ScrollbarVisibility
		{
			Permanent,
			AutoHide,
			AutoHideAndExpandViewport
		}

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] private RectTransform m_Content;
		[SerializeField] private bool m_Horizontal = true;
		[SerializeField] private bool m_Vertical = true;
		[SerializeField] private MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] private float m_Elasticity = 0.1f;
		[SerializeField] private bool m_Inertia = true;
		[SerializeField] private float m_DecelerationRate = 0.135f;
		[SerializeField] private float m_ScrollSensitivity = 1.0f;
		[SerializeField] private RectTransform m_Viewport;
		[SerializeField] private Scrollbar m_HorizontalScrollbar;
		[SerializeField] private Scrollbar m_VerticalScrollbar;
		[SerializeField] private ScrollbarVisibility m_HorizontalScrollbarVisibility;
		[SerializeField] private ScrollbarVisibility m_VerticalScrollbarVisibility;
		[SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		// Where the content is scrolled to: 0 is left/bottom, 1 is right/top.
		[SerializeField] private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
		private Vector2 m_Velocity;

		protected ScrollRect() { }

		public RectTransform content { get => m_Content; set => m_Content = value; }
		public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
		public bool vertical { get => m_Vertical; set => m_Vertical = value; }
		public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
		public float elasticity { get => m_Elasticity; set => m_Elasticity = value; }
		public bool inertia { get => m_Inertia; set => m_Inertia = value; }
		public float decelerationRate { get => m_DecelerationRate; set => m_DecelerationRate = value; }
		public float scrollSensitivity { get => m_ScrollSensitivity; set => m_ScrollSensitivity = value; }
		public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
		public ScrollbarVisibility horizontalScrollbarVisibility { get => m_HorizontalScrollbarVisibility; set => m_HorizontalScrollbarVisibility = value; }
		public ScrollbarVisibility verticalScrollbarVisibility { get => m_VerticalScrollbarVisibility; set => m_VerticalScrollbarVisibility = value; }
		public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }

		public Scrollbar horizontalScrollbar
		{
			get => m_HorizontalScrollbar;
			set
			{
				m_HorizontalScrollbar = value;
				if (value != null)
					value.SetValueWithoutNotify(m_NormalizedPosition.x);
			}
		}

		public Scrollbar verticalScrollbar
		{
			get => m_VerticalScrollbar;
			set
			{
				m_VerticalScrollbar = value;
				if (value != null)
					value.SetValueWithoutNotify(m_NormalizedPosition.y);
			}
		}

		public Vector2 normalizedPosition
		{
			get => m_NormalizedPosition;
			set => SetNormalizedPosition(value);
		}

		public float horizontalNormalizedPosition
		{
			get => m_NormalizedPosition.x;
			set => SetNormalizedPosition(new Vector2(value, m_NormalizedPosition.y));
		}

		public float verticalNormalizedPosition
		{
			get => m_NormalizedPosition.y;
			set => SetNormalizedPosition(new Vector2(m_NormalizedPosition.x, value));
		}

		private void SetNormalizedPosition(Vector2 value)
		{
			if (m_MovementType != MovementType.Unrestricted)
				value = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
			if (value == m_NormalizedPosition)
				return;
			m_NormalizedPosition = value;
			if (m_HorizontalScrollbar != null)
				m_HorizontalScrollbar.SetValueWithoutNotify(value.x);
			if (m_VerticalScrollbar != null)
				m_VerticalScrollbar.SetValueWithoutNotify(value.y);
			m_OnValueChanged.Invoke(value);
		}

		public virtual void StopMovement()
		{
			m_Velocity = Vector2.zero;
		}

		public virtual void OnScroll(PointerEventData data) { }
		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { m_Velocity = Vector2.zero; }
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData) { }
		public virtual void OnEndDrag(PointerEventData eventData) { }
	}
}
