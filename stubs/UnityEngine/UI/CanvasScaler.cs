// Stand-in for the Unity engine: UnityEngine.UI.CanvasScaler (a constant pixel size: applies its scale factor to the root canvas) and GraphicRaycaster.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		[SerializeField] protected float m_ScaleFactor = 1;

		protected CanvasScaler() { }

		public float scaleFactor { get => m_ScaleFactor; set { m_ScaleFactor = Mathf.Max(0.01f, value); Handle(); } }

		protected override void OnEnable()
		{
			base.OnEnable();
			Handle();
		}

		protected virtual void Update()
		{
			Handle();
		}

		// Applies the scale to the canvas on this object when it is a root canvas (constant pixel size).
		protected virtual void Handle()
		{
			if (!isActiveAndEnabled)
				return;
			Canvas canvas = (Canvas)gameObject.FindComponent(typeof(Canvas));
			if (canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace)
				return;
			canvas.scaleFactor = m_ScaleFactor;
			canvas.referencePixelsPerUnit = 100;
		}
	}

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		protected GraphicRaycaster() { }
	}
}
