// Stand-in for the Unity engine: LineRenderer (positions, widths, colours, space; nothing is drawn).
using System;

namespace UnityEngine
{
	public enum LineAlignment
	{
		View = 0,
		Local = 1,
		TransformZ = 1
	}

	public sealed class LineRenderer : Renderer
	{
		private Vector3[] m_Positions = new Vector3[] { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f) };
		private int m_OwnerId;

		public LineRenderer()
		{
			m_OwnerId = GetInstanceID();
		}

		// an Instantiate copy shares the positions of its original until it changes one
		private void EnsureOwn()
		{
			if (m_OwnerId == GetInstanceID()) return;
			m_Positions = (Vector3[])m_Positions.Clone();
			m_OwnerId = GetInstanceID();
		}

		public int positionCount
		{
			get => m_Positions.Length;
			set
			{
				if (value < 0) value = 0;
				Vector3[] resized = new Vector3[value];
				Array.Copy(m_Positions, resized, Math.Min(value, m_Positions.Length));
				m_Positions = resized;
				m_OwnerId = GetInstanceID();
			}
		}

		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public float widthMultiplier { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public bool useWorldSpace { get; set; } = true;
		public LineAlignment alignment { get; set; } = LineAlignment.View;

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			EnsureOwn();
			m_Positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			if (index < 0 || index >= m_Positions.Length)
			{
				Debug.LogError("LineRenderer.GetPosition index out of bounds!");
				return Vector3.zero;
			}
			return m_Positions[index];
		}

		// copies as many positions as positionCount allows, as in Unity
		public void SetPositions(Vector3[] positions)
		{
			if (positions == null) return;
			EnsureOwn();
			Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
		}

		private Bounds PositionsBounds(Matrix4x4 m)
		{
			Bounds b = new Bounds(m.MultiplyPoint3x4(m_Positions[0]), Vector3.zero);
			for (int i = 1; i < m_Positions.Length; i++) b.Encapsulate(m.MultiplyPoint3x4(m_Positions[i]));
			b.Expand(Math.Max(startWidth, endWidth) * widthMultiplier);
			return b;
		}

		// the positions' box, grown by the line width
		internal override bool GetLocalBounds(out Bounds local)
		{
			local = new Bounds();
			if (m_Positions.Length == 0) return false;
			local = PositionsBounds(useWorldSpace && transform != null ? transform.worldToLocalMatrix : Matrix4x4.identity);
			return true;
		}

		internal override Bounds GetWorldBounds()
		{
			if (m_Positions.Length == 0 || !useWorldSpace) return base.GetWorldBounds();
			return PositionsBounds(Matrix4x4.identity);
		}
	}
}
