// Stand-in for the Unity engine: RectTransform (anchors, pivot, anchoredPosition, sizeDelta, rect; no layout pass).
using System;

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

		public enum Axis { Horizontal = 0, Vertical = 1 }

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

		void Changed() { hasChanged = true; }

		public Vector2 anchorMin { get => m_anchorMin; set { m_anchorMin = value; Changed(); } }

		public Vector2 anchorMax { get => m_anchorMax; set { m_anchorMax = value; Changed(); } }

		public Vector2 anchoredPosition { get => m_anchoredPosition; set { m_anchoredPosition = value; Changed(); } }

		public Vector3 anchoredPosition3D
		{
			get => new Vector3(m_anchoredPosition.x, m_anchoredPosition.y, m_localPosition.z);
			set
			{
				m_anchoredPosition = new Vector2(value.x, value.y);
				m_localPosition = new Vector3(m_localPosition.x, m_localPosition.y, value.z);
				Changed();
			}
		}

		public Vector2 sizeDelta { get => m_sizeDelta; set { m_sizeDelta = value; Changed(); } }

		public Vector2 pivot { get => m_pivot; set { m_pivot = value; Changed(); } }

		public Vector2 offsetMin
		{
			get => m_anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot);
			set
			{
				Vector2 offsetChange = value - (m_anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot));
				m_sizeDelta -= offsetChange;
				m_anchoredPosition += Vector2.Scale(offsetChange, Vector2.one - m_pivot);
				Changed();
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
				Changed();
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

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Rect pr = ParentRect;
			Vector2 sd = m_sizeDelta;
			if (axis == Axis.Horizontal)
				sd.x = size - pr.width * (m_anchorMax.x - m_anchorMin.x);
			else
				sd.y = size - pr.height * (m_anchorMax.y - m_anchorMin.y);
			sizeDelta = sd;
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			int axis = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float anchorValue = end ? 1f : 0f;
			Vector2 aMin = m_anchorMin, aMax = m_anchorMax, sd = m_sizeDelta, ap = m_anchoredPosition;
			if (axis == 0) { aMin.x = anchorValue; aMax.x = anchorValue; sd.x = size; ap.x = end ? -inset - size * (1f - m_pivot.x) : inset + size * m_pivot.x; }
			else { aMin.y = anchorValue; aMax.y = anchorValue; sd.y = size; ap.y = end ? -inset - size * (1f - m_pivot.y) : inset + size * m_pivot.y; }
			m_anchorMin = aMin; m_anchorMax = aMax; m_sizeDelta = sd; m_anchoredPosition = ap;
			Changed();
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			if (fourCornersArray == null || fourCornersArray.Length < 4)
			{
				Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
				return;
			}
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			if (fourCornersArray == null || fourCornersArray.Length < 4)
			{
				Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
				return;
			}
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++)
				fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
		}

		public void ForceUpdateRectTransforms() { }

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
