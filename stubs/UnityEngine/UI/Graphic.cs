// Stand-in for the Unity engine: UnityEngine.UI.Graphic and MaskableGraphic (colour, material; nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] protected Material m_Material;
		[SerializeField] private Color m_Color = Color.white;

		public static Material defaultGraphicMaterial => Canvas.GetDefaultCanvasMaterial();

		public virtual Color color
		{
			get => m_Color;
			set => m_Color = value;
		}

		public virtual Material defaultMaterial => defaultGraphicMaterial;

		public virtual Material material
		{
			get => m_Material != null ? m_Material : defaultMaterial;
			set => m_Material = value;
		}

		/// <summary>
		/// Unity passes the material through the object's IMaterialModifier components, such as
		/// masks, but this stub returns it unchanged.
		/// </summary>
		public virtual Material materialForRendering => material;

		public virtual Texture mainTexture => null;

		public RectTransform rectTransform => transform as RectTransform;
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}
