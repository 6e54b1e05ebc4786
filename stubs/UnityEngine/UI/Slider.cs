// Stand-in for the Unity engine: UnityEngine.UI.Slider (value clamped to min/max, whole numbers, onValueChanged).
using System;
using System.Globalization;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] private float m_MinValue = 0;
		[SerializeField] private float m_MaxValue = 1;
		[SerializeField] private bool m_WholeNumbers = false;
		[SerializeField] protected float m_Value;
		[SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

		protected Slider() { }

		public float minValue
		{
			get => m_MinValue;
			set
			{
				if (m_MinValue == value)
					return;
				m_MinValue = value;
				Set(m_Value);
			}
		}

		public float maxValue
		{
			get => m_MaxValue;
			set
			{
				if (m_MaxValue == value)
					return;
				m_MaxValue = value;
				Set(m_Value);
			}
		}

		public bool wholeNumbers
		{
			get => m_WholeNumbers;
			set
			{
				if (m_WholeNumbers == value)
					return;
				m_WholeNumbers = value;
				Set(m_Value);
			}
		}

		public virtual float value
		{
			get => wholeNumbers ? Mathf.Round(m_Value) : m_Value;
			set => Set(value);
		}

		public virtual void SetValueWithoutNotify(float input)
		{
			Set(input, false);
		}

		public SliderEvent onValueChanged
		{
			get => m_OnValueChanged;
			set => m_OnValueChanged = value;
		}

		private float ClampValue(float input)
		{
			float newValue = Mathf.Clamp(input, minValue, maxValue);
			if (wholeNumbers)
				newValue = Mathf.Round(newValue);
			return newValue;
		}

		protected virtual void Set(float input, bool sendCallback = true)
		{
			float newValue = ClampValue(input);
			if (m_Value == newValue)
				return;
			// At this point Unity also moves the fill and handle rects. The stub keeps only the
			// number, so nothing visual follows a change.
			m_Value = newValue;
			if (sendCallback)
				m_OnValueChanged.Invoke(newValue);
		}

		// the driver's `type <path> <value>`: the user moved the slider to that value
		internal override bool DriverType(string text)
		{
			if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float typed))
				return false;
			value = typed;
			return true;
		}

		internal override string DriverShow() => DriverState(value.ToString("0.###", CultureInfo.InvariantCulture));
	}
}
