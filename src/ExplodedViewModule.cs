using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Exploded view of the model: every part moves away from the centre of the model by factor times
/// its own offset from that centre. The positions before the explosion are kept, so factor 0 puts
/// the parts back.
/// </summary>
public class ExplodedViewModule : MonoBehaviour
{
	protected const float MAX_FACTOR = 2f;

	protected bool _isModuleActive = false;
	protected float _factor = 0f;

	private List<Transform> _parts;
	private Dictionary<Transform, Vector3> _startPositions;
	private Dictionary<Transform, Vector3> _offsets;

	public bool IsModuleActive => _isModuleActive;

	public virtual void SetActive(bool active)
	{
		_isModuleActive = active;
		if (active && (_parts == null || _factor == 0f))
			CaptureParts();
		// the places before the explosion are kept for the sandbox's reset, which puts back the saved parts
		if (active)
		{
			foreach (Transform part in _parts)
			{
				if (part != null)
					ControlerPreview.Instance.SaveAssemblyTransformForGameObjectChildren(part.gameObject);
			}
		}
	}

	/// <summary>
	/// Takes the parts of the model (objects with a mesh, not edges nor animation helpers), parents
	/// first, with their place and their offset from the centre of the model.
	/// </summary>
	protected void CaptureParts()
	{
		_parts = new List<Transform>();
		_startPositions = new Dictionary<Transform, Vector3>();
		_offsets = new Dictionary<Transform, Vector3>();

		GameObject root = ModelScene3D.SceneObjects;
		if (root == null || root.transform.childCount == 0)
			return;
		Transform model = root.transform.GetChild(0);
		Vector3 center = Utils.GetBoundsForGameobjectAndItChildren(model.gameObject).center;

		List<KeyValuePair<int, Transform>> byDepth = new List<KeyValuePair<int, Transform>>();
		foreach (MeshRenderer renderer in model.GetComponentsInChildren<MeshRenderer>())
		{
			GameObject part = renderer.gameObject;
			if (part.CompareTag("Edge") || part.CompareTag("AnimationObject"))
				continue;
			byDepth.Add(new KeyValuePair<int, Transform>(Depth(part.transform, model), part.transform));
		}
		byDepth.Sort((a, b) => a.Key.CompareTo(b.Key));

		foreach (KeyValuePair<int, Transform> entry in byDepth)
		{
			Transform part = entry.Value;
			_parts.Add(part);
			_startPositions[part] = part.position;
			_offsets[part] = Utils.GetBoundsForGameobjectAndItChildren(part.gameObject).center - center;
		}
	}

	private static int Depth(Transform t, Transform root)
	{
		int depth = 0;
		while (t != null && t != root)
		{
			depth++;
			t = t.parent;
		}
		return depth;
	}

	/// <summary>
	/// Sets the explosion (0 = assembled, up to MAX_FACTOR).
	/// </summary>
	public void SetFactor(float factor)
	{
		_factor = Mathf.Clamp(factor, 0f, MAX_FACTOR);
		if (_parts == null)
			return;
		foreach (Transform part in _parts)
		{
			if (part != null)
				part.position = _startPositions[part] + _offsets[part] * _factor;
		}
	}
}
