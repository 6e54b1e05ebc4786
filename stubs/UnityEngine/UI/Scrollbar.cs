// Stand-in for the Unity engine: UnityEngine.UI.Scrollbar (value 0..1).
using System.Globalization;

namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
		[SerializeField] private float m_Value;

		protected Scrollbar() { }

		public float value
		{
			get => m_Value;
			// Unity's setter also fires onValueChanged; this stub has no such event.
			set => m_Value = Mathf.Clamp01(value);
		}

		internal override string DriverShow() => DriverState(value.ToString("0.###", CultureInfo.InvariantCulture));
	}
}
