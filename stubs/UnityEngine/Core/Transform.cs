// Stand-in for the Unity engine: Transform (hierarchy, local and world position/rotation/scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		internal Transform() { }


		internal virtual Vector3 GetLocalPosition() => m_localPosition;

		internal virtual void SetLocalPosition(Vector3 value) { m_localPosition = value; }

		#region Local

		public Vector3 localPosition
		{
			get => GetLocalPosition();
			set { SetLocalPosition(value); }
		}

		public Quaternion localRotation
		{
			get => m_localRotation;
			set { m_localRotation = value; }
		}

		public Vector3 localEulerAngles
		{
			get => m_localRotation.eulerAngles;
			set { m_localRotation = Quaternion.Euler(value); }
		}

		public Vector3 localScale
		{
			get => m_localScale;
			set { m_localScale = value; }
		}

		#endregion

		#region World

		public Vector3 position
		{
			get => m_parent == null ? GetLocalPosition() : m_parent.TransformPoint(GetLocalPosition());
			set { SetLocalPosition(m_parent == null ? value : m_parent.InverseTransformPoint(value)); }
		}

		public Quaternion rotation
		{
			get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value);
		}

		/// <summary>
		/// Multiplies the scales axis by axis and ignores the parents' rotations, while Unity
		/// derives lossyScale from the world matrix, so the two differ under a rotated parent with
		/// uneven scale.
		/// </summary>
		public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

		public Vector3 forward
		{
			get => rotation * Vector3.forward;
			set => rotation = Quaternion.LookRotation(value);
		}

		public Vector3 right
		{
			get => rotation * Vector3.right;
			set => rotation = Quaternion.FromToRotation(Vector3.right, value);
		}

		public Vector3 up
		{
			get => rotation * Vector3.up;
			set => rotation = Quaternion.FromToRotation(Vector3.up, value);
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(GetLocalPosition(), m_localRotation, m_localScale);
				return m_parent == null ? local : m_parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
		#endregion

		#region Space conversions

		static Vector3 Divide(Vector3 v, Vector3 s) => new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = GetLocalPosition() + m_localRotation * Vector3.Scale(m_localScale, position);
			return m_parent == null ? p : m_parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = m_parent == null ? position : m_parent.InverseTransformPoint(position);
			return Divide(Quaternion.Inverse(m_localRotation) * (p - GetLocalPosition()), m_localScale);
		}

		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

		public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

		public Vector3 InverseTransformVector(Vector3 vector) => InverseTransformPoint(vector) - InverseTransformPoint(Vector3.zero);
		#endregion

		#region Moves

		public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion eulerRot = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
				localRotation = m_localRotation * eulerRot;
			else
			{
				Quaternion r = rotation;
				rotation = r * (Quaternion.Inverse(r) * eulerRot * r);
			}
		}

		public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			Vector3 worldAxis = relativeTo == Space.Self ? TransformDirection(axis) : axis;
			rotation = Quaternion.AngleAxis(angle, worldAxis) * rotation;
		}

		public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);

		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude < 1e-12f)
				return;
			rotation = Quaternion.LookRotation(dir, worldUp);
		}

		#endregion

		#region Hierarchy

		public Transform parent
		{
			get => m_parent;
			set => SetParent(value, true);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_parent != null)
					t = t.m_parent;
				return t;
			}
		}

		public int childCount => m_children.Count;

		public Transform GetChild(int index)
		{
			// a placeholder holds the children that its prefab would have held
			while (index >= m_children.Count && m_children.Count == 0 && m_gameObject != null && m_gameObject.m_placeholder && !m_gameObject.m_destroyed)
				Placeholders.MakeChild("Child", m_gameObject, m_gameObject.m_placeholderDepth + 1, this is RectTransform);
			if (index < 0 || index >= m_children.Count)
				throw new UnityException("Transform child out of bounds");
			return m_children[index];
		}

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, m_parent))
				return;
			for (Transform t = p; t != null; t = t.m_parent)
				if (t == this)
				{
					Debug.LogError("Cannot make a transform a child of itself or of its own children");
					return;
				}
			bool wasLive = Engine.IsLive(m_gameObject);
			GameObject oldRoot = root.m_gameObject;
			Vector3 wPos = position;
			Quaternion wRot = rotation;
			Vector3 wScale = lossyScale;

			if (m_parent != null)
				m_parent.m_children.Remove(this);
			else
				Engine.UnregisterRoot(m_gameObject);
			m_parent = p;
			if (p != null)
				p.m_children.Add(this);
			else
			{
				m_gameObject.m_inScene = oldRoot.m_inScene;
				m_gameObject.m_sceneHandle = oldRoot.m_sceneHandle;
				m_gameObject.m_dontDestroyOnLoad = oldRoot.m_dontDestroyOnLoad;
				if (m_gameObject.m_inScene)
					Engine.RegisterRoot(m_gameObject);
			}

			if (worldPositionStays)
			{
				m_localRotation = p == null ? wRot : Quaternion.Inverse(p.rotation) * wRot;
				m_localScale = p == null ? wScale : Divide(wScale, p.lossyScale);
				SetLocalPosition(p == null ? wPos : p.InverseTransformPoint(wPos));
			}

			bool isLive = Engine.IsLive(m_gameObject);
			if (!wasLive && isLive)
				Engine.Activate(m_gameObject);
			else if (wasLive && !isLive)
				Engine.Deactivate(m_gameObject);
		}

		public Transform Find(string n)
		{
			if (n == null)
				return null;
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0)
					continue;
				if (part == "..")
				{
					current = current.m_parent;
					if (current == null)
						return null;
					continue;
				}
				Transform next = null;
				foreach (Transform c in current.m_children)
					if (!c.m_destroyed && c.m_gameObject.name == part)
					{
						next = c;
						break;
					}
				if (next == null)
					return null;
				current = next;
			}
			return current;
		}

		public int GetSiblingIndex()
		{
			if (m_parent != null)
				return m_parent.m_children.IndexOf(this);
			return Engine.RootIndex(m_gameObject);
		}

		public void SetSiblingIndex(int index)
		{
			if (m_parent == null)
			{
				Engine.SetRootIndex(m_gameObject, index);
				return;
			}
			List<Transform> list = m_parent.m_children;
			list.Remove(this);
			if (index < 0)
				index = 0;
			if (index > list.Count)
				index = list.Count;
			list.Insert(index, this);
		}

		public IEnumerator GetEnumerator()
		{
			// like Unity: enumerates the children present at each step
			for (int i = 0; i < m_children.Count; i++)
				yield return m_children[i];
		}

		#endregion
	}
}
