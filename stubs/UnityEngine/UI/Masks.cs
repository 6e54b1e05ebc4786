// Stand-in for the Unity engine: UnityEngine.UI.Mask and RectMask2D (state only, nothing is clipped).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Mask : UIBehaviour
	{
		[SerializeField] private bool m_ShowMaskGraphic = true;

		protected Mask() { }

		public bool showMaskGraphic
		{
			get => m_ShowMaskGraphic;
			set => m_ShowMaskGraphic = value;
		}

		public RectTransform rectTransform => transform as RectTransform;

		public Graphic graphic => (Graphic)gameObject.FindComponent(typeof(Graphic));

		public virtual bool MaskEnabled() => IsActive() && graphic != null;
	}

	public class RectMask2D : UIBehaviour
	{
		[SerializeField] private Vector4 m_Padding;

		protected RectMask2D() { }

		public Vector4 padding
		{
			get => m_Padding;
			set => m_Padding = value;
		}

		public RectTransform rectTransform => transform as RectTransform;
	}
}
