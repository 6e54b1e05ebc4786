// Stand-in for the Unity engine: UnityEngine.UI.Scrollbar (value 0..1 with steps, size, onValueChanged).
using System;
using System.Globalization;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
		public enum Direction
		{
			LeftToRight,
			RightToLeft,
			BottomToTop,
			TopToBottom
		}

		[Serializable]
		public class ScrollEvent : UnityEvent<float> { }

		[SerializeField] private RectTransform m_HandleRect;
		[SerializeField] private Direction m_Direction = Direction.LeftToRight;
		[SerializeField] private float m_Value;
		[SerializeField] private float m_Size = 0.2f;
		[SerializeField] private int m_NumberOfSteps = 0;
		[SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();

		protected Scrollbar() { }

		public RectTransform handleRect
		{
			get => m_HandleRect;
			set => m_HandleRect = value;
		}

		public Direction direction
		{
			get => m_Direction;
			set => m_Direction = value;
		}

		public float value
		{
			get
			{
				float val = m_Value;
				if (m_NumberOfSteps > 1)
					val = Mathf.Round(val * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
				return val;
			}
			set => Set(value);
		}

		public virtual void SetValueWithoutNotify(float input)
		{
			Set(input, false);
		}

		public float size
		{
			get => m_Size;
			set => m_Size = Mathf.Clamp01(value);
		}

		public int numberOfSteps
		{
			get => m_NumberOfSteps;
			set
			{
				if (m_NumberOfSteps == value)
					return;
				m_NumberOfSteps = value;
				Set(m_Value);
			}
		}

		public ScrollEvent onValueChanged
		{
			get => m_OnValueChanged;
			set => m_OnValueChanged = value;
		}

		protected virtual void Set(float input, bool sendCallback = true)
		{
			float currentValue = value;
			m_Value = Mathf.Clamp01(input);
			if (currentValue == value)
				return;
			if (sendCallback)
				m_OnValueChanged.Invoke(value);
		}

		internal override string DriverShow() => DriverState(value.ToString("0.###", CultureInfo.InvariantCulture));
	}
}
