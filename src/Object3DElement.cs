using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One part (node) of the loaded model as seen by the selection, the tree view and the editors:
/// its GameObject, its parent element, whether it holds a mesh, and its shown / selected state.
/// The selection modules also use an element as the "virtual" object standing for the whole
/// selection (m_selection holds the selected elements).
/// </summary>
public class Object3DElement
{
	public enum ObjectParam
	{
		visibility,
		delete,
		material,
		masked
	}

	#region public fields
	public List<Object3DElement> m_selection = new List<Object3DElement>();
	public GameObject m_ref3DObject;
	public Object3DElement m_parent;
	public List<Object3DElement> m_children = new List<Object3DElement>();
	public bool m_hasMesh;
	public bool m_isNotMasked = true;
	public bool m_isSelected;
	public string m_objectName = string.Empty;
	#endregion

	#region protected fields
	/// <summary>
	/// False for a virtual element standing for several objects: its changes are not applied on
	/// its GameObject.
	/// </summary>
	protected bool m_isLinkedToGameObject = true;
	protected bool m_isColladaTextured;
	#endregion

	#region public
	public Object3DElement()
	{
	}

	public Object3DElement(GameObject go, Object3DElement parent)
	{
		InitWithGameObject(go, parent);
	}

	public Object3DElement(Object3DElement toCopy)
	{
		m_ref3DObject = toCopy.m_ref3DObject;
		m_parent = toCopy.m_parent;
		m_hasMesh = toCopy.m_hasMesh;
		m_isNotMasked = toCopy.m_isNotMasked;
		m_isSelected = toCopy.m_isSelected;
		m_objectName = toCopy.m_objectName;
		m_isLinkedToGameObject = toCopy.m_isLinkedToGameObject;
		m_isColladaTextured = toCopy.m_isColladaTextured;
		m_selection = new List<Object3DElement>(toCopy.m_selection);
	}

	/// <summary>
	/// Makes this element stand for a part of the model.
	/// </summary>
	public void InitWithGameObject(GameObject go, Object3DElement parent)
	{
		m_ref3DObject = go;
		m_parent = parent;
		m_objectName = go != null ? go.name : string.Empty;
		m_hasMesh = go != null && go.GetComponent<MeshFilter>() != null && go.GetComponent<Renderer>() != null;
		m_isLinkedToGameObject = true;
		if (parent != null && !parent.m_children.Contains(this))
		{
			parent.m_children.Add(this);
		}
		Renderer renderer = go != null ? go.GetComponent<Renderer>() : null;
		m_isNotMasked = renderer == null || renderer.enabled;
	}

	public virtual Object3DElement CreateCopy()
	{
		return new Object3DElement(this);
	}

	public virtual void SetSelected(bool b)
	{
		m_isSelected = b;
	}

	public bool IsSelected()
	{
		return m_isSelected;
	}

	public GameObject GetGameObject()
	{
		return m_ref3DObject;
	}

	public void SetGameObject(GameObject go, bool isLinkedToGameObject)
	{
		m_ref3DObject = go;
		m_isLinkedToGameObject = isLinkedToGameObject;
	}

	public bool IsMasked()
	{
		return !m_isNotMasked;
	}

	/// <summary>
	/// Hides (true) or shows the part and its children: renderers and colliders are switched.
	/// </summary>
	public virtual void SetMasked(bool masked, bool updateXml = false)
	{
		m_isNotMasked = !masked;
		if (m_isLinkedToGameObject && m_ref3DObject != null)
		{
			foreach (Renderer renderer in m_ref3DObject.GetComponentsInChildren<Renderer>(true))
			{
				if (!renderer.CompareTag("Edge") && !renderer.CompareTag("AnimationObject"))
				{
					renderer.enabled = !masked;
				}
			}
			foreach (Collider collider in m_ref3DObject.GetComponentsInChildren<Collider>(true))
			{
				collider.enabled = !masked;
			}
		}
		foreach (Object3DElement child in m_children)
		{
			child.SetMaskedState(masked);
		}
	}

	public string GetName()
	{
		return m_objectName;
	}

	public void SetName(string name)
	{
		m_objectName = name;
	}

	public bool HasMesh()
	{
		return m_hasMesh;
	}

	public void SetHasMesh(bool hasMesh)
	{
		m_hasMesh = hasMesh;
	}

	public Object3DElement GetParentModel()
	{
		return m_parent;
	}

	public void SetParentModel(Object3DElement parent)
	{
		m_parent = parent;
	}

	/// <summary>
	/// The elements a virtual selection stands for (none when nothing is selected).
	/// </summary>
	public List<Object3DElement> GetSelections()
	{
		return m_selection;
	}

	/// <summary>
	/// Adds the GameObjects of every descendant of the part to the list.
	/// </summary>
	public void GetAllChildGameObjects(List<GameObject> list)
	{
		if (m_ref3DObject == null)
		{
			return;
		}
		foreach (Transform child in m_ref3DObject.GetComponentsInChildren<Transform>(true))
		{
			if (child.gameObject != m_ref3DObject && !child.CompareTag("Edge") && !child.CompareTag("AnimationObject") && !list.Contains(child.gameObject))
			{
				list.Add(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Full name of the part: its path under the scene objects root.
	/// </summary>
	public string GetRecursiveName()
	{
		if (m_ref3DObject == null)
		{
			return m_objectName;
		}
		return ModelScene3D.CleanObjectName(ModelScene3D.GetRecursiveNamePath(m_ref3DObject));
	}

	public bool IsColladaTextured()
	{
		return m_isColladaTextured;
	}

	public virtual bool IsMaterialed()
	{
		return false;
	}
	#endregion

	#region protected
	/// <summary>
	/// Records the shown state of a child whose parent was shown or hidden.
	/// </summary>
	protected void SetMaskedState(bool masked)
	{
		m_isNotMasked = !masked;
		foreach (Object3DElement child in m_children)
		{
			child.SetMaskedState(masked);
		}
	}
	#endregion
}
