// Stand-in for the Unity engine: UnityEngine.UI.Graphic and MaskableGraphic (colour, material, raycast target; nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] protected Material m_Material;
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private bool m_RaycastTarget = true;

		public static Material defaultGraphicMaterial => Canvas.GetDefaultCanvasMaterial();

		public virtual Color color
		{
			get => m_Color;
			set => m_Color = value;
		}

		public virtual bool raycastTarget
		{
			get => m_RaycastTarget;
			set => m_RaycastTarget = value;
		}

		public virtual Material defaultMaterial => defaultGraphicMaterial;

		public virtual Material material
		{
			get => m_Material != null ? m_Material : defaultMaterial;
			set => m_Material = value;
		}

		public virtual Material materialForRendering => material;

		public virtual Texture mainTexture => null;

		public RectTransform rectTransform => transform as RectTransform;

		public Canvas canvas => GetComponentInParent<Canvas>();

		// Found without adding one: GetComponent on a placeholder object would add it.
		public CanvasRenderer canvasRenderer
		{
			get
			{
				CanvasRenderer r = (CanvasRenderer)gameObject.FindComponent(typeof(CanvasRenderer));
				return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
			}
		}

		// No meshes or layout to rebuild.
		public virtual void SetAllDirty() { }
		public virtual void SetLayoutDirty() { }
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }

		public virtual void SetNativeSize() { }

		// The fade acts at once, as when it has run its duration.
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			canvasRenderer.SetAlpha(alpha);
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}
