/*
 * Adds a one-time snapshot of a 3D object's position, rotation, scale and mesh visibility. The
 * snapshot is taken the first time the object is selected or masked without an XML update, and
 * LoadBackTransform restores it. After a restore the next change can take a new snapshot. Copies
 * carry the object reference, flags and a deep copy of the child selection, but not the snapshot.
 */
using System.Collections.Generic;
using UnityEngine;

public class Object3DElementPreview : Object3DElement
{
    private bool _modified; //S'il a été modifié, on n'autorise qu'un seul changement
    private Vector3 _position;
    private Quaternion _rotation;
    private Vector3 _scale;
    private bool _visible = true;

    public Object3DElementPreview() : base()
    {
        m_selection = new List<Object3DElement>();
    }

    public override Object3DElement CreateCopy()
    {
        return new Object3DElementPreview(this);
    }

    public Object3DElementPreview(Object3DElementPreview tocopy)
    {
        m_ref3DObject = tocopy.m_ref3DObject;
        m_parent = tocopy.m_parent;
        m_hasMesh = tocopy.m_hasMesh;
        m_isNotMasked = tocopy.m_isNotMasked;
        m_isSelected = tocopy.m_isSelected;
        m_objectName = tocopy.m_objectName;
        m_selection = new List<Object3DElement>();
        foreach (Object3DElementPreview obj in tocopy.m_selection)
        {
            m_selection.Add(obj.CreateCopy());
        }
    }

    /// <summary>
    /// Every element of the list must be an Object3DElementPreview, because the foreach casts each
    /// one.
    /// </summary>
    public Object3DElementPreview(List<Object3DElement> tocopy)
    {
        m_selection = new List<Object3DElement>();
        foreach (Object3DElementPreview obj in tocopy)
        {
            m_selection.Add(obj.CreateCopy());
        }
    }

    public override void SetSelected(bool b)
    {
        if (b)
        {
            SaveTransform();
        }
        base.SetSelected(b);
    }

    public override void SetMasked(bool b, bool updateXml = false)
    {
        if (!updateXml)
        {
            SaveTransform();
        }
        base.SetMasked(b, updateXml);
    }

    public void SaveTransform()
    {
        // Only the first change is recorded, so later selections or masks keep the original state.
        if (!_modified)
        {
            _modified = true;
            _position = m_ref3DObject.transform.position;
            _rotation = m_ref3DObject.transform.rotation;
            _scale = m_ref3DObject.transform.localScale;
            if (m_hasMesh)
            {
                _visible = m_ref3DObject.GetComponent<MeshRenderer>().enabled;
            }
        }
    }

    public void LoadBackTransform()
    {
        if (_modified)
        {
            m_ref3DObject.transform.position = _position;
            m_ref3DObject.transform.rotation = _rotation;
            m_ref3DObject.transform.localScale = _scale;
            // Restoring visibility calls SetMasked, which calls SaveTransform. _modified is
            // cleared only afterwards, so that call cannot overwrite the snapshot. Objects without
            // a mesh keep _visible at true and are unmasked.
            SetMasked(!_visible);
            _modified = false;
        }
    }
}
