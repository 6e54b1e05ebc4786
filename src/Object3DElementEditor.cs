using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Element of a part in the editors (StepEditor, ModelViewer, ExternalViewer): adds the deleted
/// state and the material the user gave to the part (colour panel).
/// </summary>
public class Object3DElementEditor : Object3DElement
{
	#region private fields
	private bool _isNotDelete = true;
	private bool _isMaterialed;
	private bool _isSwMaterial;
	private bool _hasMaterialAnimation;
	private ModelEditorMaterial _materialedMaterial;
	private Color _highlightColor = Color.white;
	#endregion

	#region public
	public Object3DElementEditor() : base()
	{
	}

	public Object3DElementEditor(GameObject go, Object3DElement parent) : base(go, parent)
	{
		Renderer renderer = go != null ? go.GetComponent<Renderer>() : null;
		if (renderer != null && renderer.material != null)
		{
			_highlightColor = renderer.material.color;
		}
	}

	public Object3DElementEditor(Object3DElementEditor toCopy) : base(toCopy)
	{
		_isNotDelete = toCopy._isNotDelete;
		_isMaterialed = toCopy._isMaterialed;
		_isSwMaterial = toCopy._isSwMaterial;
		_hasMaterialAnimation = toCopy._hasMaterialAnimation;
		_materialedMaterial = toCopy._materialedMaterial != null ? new ModelEditorMaterial(toCopy._materialedMaterial) : null;
		_highlightColor = toCopy._highlightColor;
	}

	public override Object3DElement CreateCopy()
	{
		return new Object3DElementEditor(this);
	}

	public bool IsNotDelete()
	{
		return _isNotDelete;
	}

	/// <summary>
	/// Removes (false) or puts back the part in the scene.
	/// </summary>
	public void SetIsNotDelete(bool isNotDelete)
	{
		_isNotDelete = isNotDelete;
		if (m_isLinkedToGameObject && m_ref3DObject != null)
		{
			m_ref3DObject.SetActive(isNotDelete);
		}
	}

	/// <summary>
	/// In the editors a part hidden or shown by the user (not read from the XML) is written into
	/// the current step, or the default state in the model viewer.
	/// </summary>
	public override void SetMasked(bool masked, bool updateXml = false)
	{
		base.SetMasked(masked, updateXml);
		if (!updateXml && m_isLinkedToGameObject && m_ref3DObject != null && AbstractControler.IsEditorMode)
		{
			ModelEditor.Instance.UpdateModelSceneData(this, ObjectParam.masked);
		}
	}

	public override bool IsMaterialed()
	{
		return _isMaterialed;
	}

	public void SetIsMaterialed(bool isMaterialed)
	{
		_isMaterialed = isMaterialed;
	}

	public void SetIsSwMaterial(bool isSwMaterial)
	{
		_isSwMaterial = isSwMaterial;
	}

	public void SetHasMaterialAnimation(bool hasMaterialAnimation)
	{
		_hasMaterialAnimation = hasMaterialAnimation;
	}

	public ModelEditorMaterial GetMaterialedMaterial()
	{
		return _materialedMaterial;
	}

	/// <summary>
	/// Stores the material of the part; with apply, it is shown on the part (null puts the
	/// original materials back).
	/// </summary>
	public void SetMaterialedMaterial(ModelEditorMaterial material, bool apply)
	{
		_materialedMaterial = material;
		if (apply)
		{
			ApplyMaterialOnRenderers();
		}
	}

	/// <summary>
	/// Changes the colour of the part's material; with apply, it is shown on the part.
	/// </summary>
	public void SetMaterialedColor(Color color, bool apply)
	{
		if (_materialedMaterial == null)
		{
			_materialedMaterial = new ModelEditorMaterial(color);
		}
		else
		{
			_materialedMaterial.m_albedoColor = color;
		}
		_isMaterialed = true;
		if (apply)
		{
			ApplyMaterialOnRenderers();
		}
	}

	public Color GetHighlightColor()
	{
		return _materialedMaterial != null ? _materialedMaterial.m_albedoColor : _highlightColor;
	}

	/// <summary>
	/// The nearest ancestor of the element that has a material of its own (null without any).
	/// </summary>
	public Object3DElementEditor GetFirstMaterialedObjectParent(Object3DElementEditor element)
	{
		Object3DElement parent = element != null ? element.m_parent : null;
		while (parent != null)
		{
			Object3DElementEditor editorParent = parent as Object3DElementEditor;
			if (editorParent != null && editorParent.IsMaterialed())
			{
				return editorParent;
			}
			parent = parent.m_parent;
		}
		return null;
	}
	#endregion

	#region private
	private void ApplyMaterialOnRenderers()
	{
		if (!m_isLinkedToGameObject || m_ref3DObject == null)
		{
			return;
		}
		foreach (Renderer renderer in m_ref3DObject.GetComponentsInChildren<Renderer>(true))
		{
			if (renderer.CompareTag("Edge") || renderer.CompareTag("AnimationObject"))
			{
				continue;
			}
			if (_materialedMaterial != null)
			{
				MaterialRuntimeMetaData.SaveOriginalMaterials(renderer);
				foreach (Material material in renderer.materials)
				{
					_materialedMaterial.ApplyToMaterial(material);
				}
			}
			else
			{
				MaterialRuntimeMetaData.RestoreOriginalMaterials(renderer);
			}
		}
	}
	#endregion
}
