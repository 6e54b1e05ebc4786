// Stand-in for the Unity engine: UnityEngine.UI.ScrollRect (the vertical normalized position; no layout or inertia pass).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		// Where the content is scrolled to: 0 is left/bottom, 1 is right/top.
		[SerializeField] private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

		protected ScrollRect() { }

		public float verticalNormalizedPosition
		{
			get => m_NormalizedPosition.y;
			set => m_NormalizedPosition = new Vector2(m_NormalizedPosition.x, Mathf.Clamp01(value));
		}
	}
}
