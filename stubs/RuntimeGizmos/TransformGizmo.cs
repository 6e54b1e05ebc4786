// Stand-in for the runtime transform gizmo (RuntimeGizmos.TransformGizmo, with the members the project added to it):
// holds the target list and the transform space; nothing is drawn, a move handle is dragged by the driver's call.
using System.Collections.Generic;
using UnityEngine;

namespace RuntimeGizmos
{
	public enum TransformSpace { Global, Local }

	public class TransformGizmo : MonoBehaviour
	{
		public TransformSpace space = TransformSpace.Global;

		// Project addition: called once a move of the selection ends.
		public Callback _onEndMovingSelectionCallback;

		readonly List<Transform> _targets = new List<Transform>();
		Bounds? _clampBounds;

		public void AddTarget(Transform target, bool addCommand = true)
		{
			if (target == null || _targets.Contains(target)) return;
			_targets.Add(target);
			ClampTargets();
		}

		public void RemoveTarget(Transform target, bool addCommand = true)
		{
			_targets.Remove(target);
		}

		public void ClearTargets(bool addCommand = true)
		{
			_targets.Clear();
		}

		// Project addition: the targets' positions are kept inside these bounds.
		public void ClampPositionInBounds(Bounds bounds)
		{
			_clampBounds = bounds;
			ClampTargets();
		}

		// Project addition: the current targets (a copy).
		public List<Transform> GetListOfCurrentTargets()
		{
			_targets.RemoveAll(t => t == null);
			return new List<Transform>(_targets);
		}

		// The user's drag of a move handle (driver: call TransformGizmo.Translate x y z): the targets move by that
		// much, in the gizmo's space, then the end of the move is reported.
		public void Translate(float x, float y, float z)
		{
			if (!enabled) return;
			foreach (Transform t in GetListOfCurrentTargets())
				t.position += space == TransformSpace.Local ? t.rotation * new Vector3(x, y, z) : new Vector3(x, y, z);
			ClampTargets();
			_onEndMovingSelectionCallback?.Invoke();
		}

		void ClampTargets()
		{
			if (_clampBounds == null) return;
			Bounds b = _clampBounds.Value;
			foreach (Transform t in _targets)
			{
				if (t == null) continue;
				Vector3 p = t.position;
				Vector3 min = b.min;
				Vector3 max = b.max;
				Vector3 clamped = new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
				if (clamped != p) t.position = clamped;
			}
		}

		void OnDisable()
		{
			ClearTargets();
		}
	}
}
