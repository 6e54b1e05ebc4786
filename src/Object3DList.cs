using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The elements of every part of the loaded model (ModelScene3D.SceneObjects), in hierarchy order:
/// Object3DElementPreview in the Preview modes, Object3DElementEditor elsewhere. Applies the part
/// states recorded in a POI and keeps the start transforms the "reset" actions go back to.
/// </summary>
public class Object3DList
{
	public bool _isInit = false;

	private List<Object3DElement> _elements = new List<Object3DElement>();
	private Dictionary<GameObject, Object3DElement> _elementByGameObject = new Dictionary<GameObject, Object3DElement>();

	private struct SavedTransform
	{
		public Transform transform;
		public Vector3 localPosition;
		public Quaternion localRotation;
		public Vector3 localScale;
	}
	private List<SavedTransform> _savedTransforms = new List<SavedTransform>();

	#region public
	public Object3DList()
	{
	}

	public List<Object3DElement> GetObject3DElements()
	{
		return _elements;
	}

	/// <summary>
	/// Builds the elements from the loaded model.
	/// </summary>
	public void InitObject3DElements()
	{
		_elements = new List<Object3DElement>();
		_elementByGameObject = new Dictionary<GameObject, Object3DElement>();
		GameObject root = ModelScene3D.SceneObjects;
		if (root == null)
		{
			_isInit = false;
			return;
		}
		for (int i = 0; i < root.transform.childCount; i++)
		{
			AddElementRecursive(root.transform.GetChild(i).gameObject, null);
		}
		_isInit = true;
	}

	/// <summary>
	/// The element of a part (or of the nearest parent part known).
	/// </summary>
	public Object3DElement GetModelOf(GameObject go)
	{
		Transform t = go != null ? go.transform : null;
		while (t != null)
		{
			Object3DElement element;
			if (_elementByGameObject.TryGetValue(t.gameObject, out element))
			{
				return element;
			}
			t = t.parent;
		}
		return null;
	}

	/// <summary>
	/// Number of levels of parts under the part (0 without children).
	/// </summary>
	public int GetMaxChildrenForGameObject(GameObject go)
	{
		Object3DElement element = GetModelOf(go);
		return element != null ? GetDepth(element) : 0;
	}

	/// <summary>
	/// Editor start: the parts that the default state gives a material are marked so.
	/// </summary>
	public void InitScene3DObjectEditor(ModelScene scene)
	{
		if (scene == null || scene.m_defaultStateModel == null || scene.m_defaultStateModel.m_scene3DModel == null)
		{
			return;
		}
		LoadMaterialState(scene.m_defaultStateModel.m_scene3DModel, true);
	}

	/// <summary>
	/// The parts that a POI gives a material are marked so (for the default state, the marks of
	/// another POI are first removed).
	/// </summary>
	public void LoadMaterialState(ModelScene3D scene3D, bool isDefault)
	{
		if (isDefault)
		{
			foreach (Object3DElementEditor element in _elements.OfType<Object3DElementEditor>())
			{
				element.SetHasMaterialAnimation(false);
				element.SetIsMaterialed(false);
			}
		}
		foreach (ModelScene3DAnimation anim in scene3D.m_animations)
		{
			ModelScene3DMaterialAnimation materialAnim = anim as ModelScene3DMaterialAnimation;
			if (materialAnim == null)
			{
				continue;
			}
			Object3DElementEditor element = GetModelOf(scene3D.GetGameObjectFromHash(anim.m_hashNameObject)) as Object3DElementEditor;
			if (element == null)
			{
				continue;
			}
			element.SetHasMaterialAnimation(true);
			element.SetIsSwMaterial(materialAnim.ISswMaterial);
			if (materialAnim.m_material != null)
			{
				element.SetIsMaterialed(true);
				element.SetMaterialedMaterial(new ModelEditorMaterial(materialAnim.m_material), false);
			}
		}
	}

	/// <summary>
	/// Applies the part states recorded in a POI (for the default state, every part is first
	/// shown and put back).
	/// </summary>
	public void LoadPOIState(ModelScene3D scene3D, bool isDefault)
	{
		if (scene3D == null)
		{
			return;
		}
		if (isDefault)
		{
			foreach (Object3DElement element in _elements)
			{
				if (element.m_parent == null)
				{
					element.SetMasked(false, true);
				}
				if (element is Object3DElementEditor)
				{
					((Object3DElementEditor)element).SetIsNotDelete(true);
				}
			}
		}
		foreach (ModelScene3DObject obj in scene3D.m_objects)
		{
			Object3DElement element = GetModelOf(obj.GetGameObject());
			if (element == null || element.GetGameObject() != obj.GetGameObject())
			{
				continue;
			}
			if (element is Object3DElementEditor)
			{
				((Object3DElementEditor)element).SetIsNotDelete(obj.m_isNotDelete);
			}
			else if (element.GetGameObject() != null)
			{
				element.GetGameObject().SetActive(obj.m_isNotDelete);
			}
			element.SetMasked(!obj.m_isMasked, true);
		}
	}

	public void ResetHighlightAndTransparency(ModelScene3D scene3D)
	{
		foreach (Object3DElement element in _elements)
		{
			if (element.IsSelected())
			{
				element.SetSelected(false);
			}
		}
	}

	public void UpdateHighlightAndTransparency(ModelScene3D scene3D)
	{
		if (scene3D != null)
		{
			scene3D.PlayAllTransparencyAnimationWith0DelayAnd0Duration();
		}
	}

	/// <summary>
	/// Forgets the elements (end of the VR sandbox).
	/// </summary>
	public void RemoveAndClean()
	{
		_elements = new List<Object3DElement>();
		_elementByGameObject = new Dictionary<GameObject, Object3DElement>();
		_savedTransforms = new List<SavedTransform>();
		_isInit = false;
	}

	/// <summary>
	/// Keeps the transforms of the object and of everything under it, so LoadBackElementTransform
	/// can put them back.
	/// </summary>
	public void SaveTransformForObjectChildren(GameObject go)
	{
		if (go == null)
		{
			return;
		}
		foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
		{
			Object3DElement element;
			if (_elementByGameObject.TryGetValue(t.gameObject, out element) && element is Object3DElementPreview)
			{
				((Object3DElementPreview)element).SaveTransform();
				continue;
			}
			if (_savedTransforms.Exists(s => s.transform == t))
			{
				continue;
			}
			SavedTransform saved = new SavedTransform();
			saved.transform = t;
			saved.localPosition = t.localPosition;
			saved.localRotation = t.localRotation;
			saved.localScale = t.localScale;
			_savedTransforms.Add(saved);
		}
	}

	/// <summary>
	/// Puts the saved transforms back.
	/// </summary>
	public void LoadBackElementTransform()
	{
		foreach (Object3DElement element in _elements)
		{
			if (element is Object3DElementPreview)
			{
				((Object3DElementPreview)element).LoadBackTransform();
			}
		}
		foreach (SavedTransform saved in _savedTransforms)
		{
			if (saved.transform != null)
			{
				saved.transform.localPosition = saved.localPosition;
				saved.transform.localRotation = saved.localRotation;
				saved.transform.localScale = saved.localScale;
			}
		}
	}
	#endregion

	#region private
	private void AddElementRecursive(GameObject go, Object3DElement parent)
	{
		if (go.CompareTag("Edge") || go.CompareTag("AnimationObject"))
		{
			return;
		}
		Object3DElement element;
		if (AbstractControler.IsPreviewMode || AbstractControler.IsPreviewSandBoxVRMode)
		{
			element = new Object3DElementPreview();
			element.InitWithGameObject(go, parent);
		}
		else
		{
			element = new Object3DElementEditor(go, parent);
		}
		_elements.Add(element);
		_elementByGameObject[go] = element;
		for (int i = 0; i < go.transform.childCount; i++)
		{
			AddElementRecursive(go.transform.GetChild(i).gameObject, element);
		}
	}

	private int GetDepth(Object3DElement element)
	{
		int depth = 0;
		foreach (Object3DElement child in element.m_children)
		{
			depth = Mathf.Max(depth, GetDepth(child) + 1);
		}
		return depth;
	}
	#endregion
}
