// Stand-in for the Unity engine: RectTransform (anchors, pivot, anchoredPosition, sizeDelta, rect; no layout pass).
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		internal Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
		internal Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
		internal Vector2 m_anchoredPosition = Vector2.zero;
		internal Vector2 m_sizeDelta = new Vector2(100f, 100f);
		internal Vector2 m_pivot = new Vector2(0.5f, 0.5f);

		public RectTransform() { }

		Rect ParentRect => m_parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

		Vector2 AnchorReference()
		{
			Rect pr = ParentRect;
			return new Vector2(
				pr.xMin + pr.width * (m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x),
				pr.yMin + pr.height * (m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y));
		}

		internal override Vector3 GetLocalPosition()
		{
			Vector2 a = AnchorReference();
			return new Vector3(a.x + m_anchoredPosition.x, a.y + m_anchoredPosition.y, m_localPosition.z);
		}

		internal override void SetLocalPosition(Vector3 value)
		{
			Vector2 a = AnchorReference();
			m_anchoredPosition = new Vector2(value.x - a.x, value.y - a.y);
			m_localPosition = value;
		}

		public Vector2 anchorMin { get => m_anchorMin; set { m_anchorMin = value; } }

		public Vector2 anchorMax { get => m_anchorMax; set { m_anchorMax = value; } }

		public Vector2 anchoredPosition { get => m_anchoredPosition; set { m_anchoredPosition = value; } }

		public Vector2 sizeDelta { get => m_sizeDelta; set { m_sizeDelta = value; } }

		public Vector2 pivot { get => m_pivot; set { m_pivot = value; } }

		public Vector2 offsetMin
		{
			get => m_anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot);
			set
			{
				Vector2 offsetChange = value - (m_anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot));
				m_sizeDelta -= offsetChange;
				m_anchoredPosition += Vector2.Scale(offsetChange, Vector2.one - m_pivot);
			}
		}

		public Vector2 offsetMax
		{
			get => m_anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot);
			set
			{
				Vector2 offsetChange = value - (m_anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot));
				m_sizeDelta += offsetChange;
				m_anchoredPosition += Vector2.Scale(offsetChange, m_pivot);
			}
		}

		public Rect rect
		{
			get
			{
				Rect pr = ParentRect;
				float w = pr.width * (m_anchorMax.x - m_anchorMin.x) + m_sizeDelta.x;
				float h = pr.height * (m_anchorMax.y - m_anchorMin.y) + m_sizeDelta.y;
				return new Rect(-m_pivot.x * w, -m_pivot.y * h, w, h);
			}
		}

		internal void CopyRectFrom(RectTransform o)
		{
			m_anchorMin = o.m_anchorMin;
			m_anchorMax = o.m_anchorMax;
			m_anchoredPosition = o.m_anchoredPosition;
			m_sizeDelta = o.m_sizeDelta;
			m_pivot = o.m_pivot;
		}
	}
}
