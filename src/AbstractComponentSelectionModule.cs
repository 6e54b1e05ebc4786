using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Logic for the selection component.
/// 
/// </summary>
public abstract class AbstractComponentSelectionModule : MonoBehaviour
{
    /// <summary> Distance error </summary>
    private const int DELTA_SELECT = 10;
    /// <summary>
    /// Screen position captured at button down; a release counts as a click only if the cursor
    /// moved less than DELTA_SELECT pixels since then, so camera drags do not select.
    /// </summary>
    private Vector2 _mousePos;

    protected List<Object3DElement> _selectionList = new List<Object3DElement>();
    protected Object3DElement _virtualSelectedObject;
    protected Vector3 m_selectionCenter = Vector3.zero;

    /// <summary> Get the virtual selected element</summary>
    public Object3DElement VirtualSelectedObject
    {
        get { return _virtualSelectedObject; }
    }

    /// <summary>
    /// Method triggered on left click on an object
    /// </summary>
    /// <param name="gameObject">The gameobject clicked</param>
    protected abstract void OnLeftClickOnObject(GameObject gameObject);

    /// <summary>
    /// Method triggered on right click on an object
    /// </summary>
    /// <param name="gameObject">The gameobject clicked</param>
    protected abstract void OnRightClickOnObject(GameObject gameObject);

    /// <summary>
    /// Get current selected objects center point
    /// </summary>
    /// <returns>The current selection center</returns>
    public Vector3 GetSelectionCenter()
    {
        return m_selectionCenter;
    }

    /// <summary>
    /// Initialise tool
    /// </summary>
    public virtual void Init()
    {
    }

    /// <summary>
    /// Clear the selection
    /// </summary>
    public virtual void Clear()
    {
        _selectionList.Clear();
        _virtualSelectedObject = null;
    }

    /// <summary>
    /// Handle mouse inputs
    /// </summary>
    public virtual void Update()
    {
        //disable if loading screen visible
        if (!AbstractView.AbstractInstance.IsLoadingScreen)
        {
            // Recorded even when 3D is not clickable, so a press that starts over the UI still
            // sets the reference point for the matching release.
            if (Input.GetMouseButtonDown((int) MouseButton.LeftMouse) ||
                Input.GetMouseButtonDown((int) MouseButton.RightMouse))
            {
                _mousePos = Input.mousePosition;
            }

            if (AbstractView.AbstractInstance.Is3DClickable())
            {
                if (Input.GetMouseButtonUp((int) MouseButton.LeftMouse) ||
                    Input.GetMouseButtonUp((int) MouseButton.RightMouse))
                {
                    // Example: press at (100,100), release at (106,108) is 10 pixels away, which
                    // is not under 10, so it is treated as a drag and ignored.
                    if (Vector2.Distance(_mousePos, Input.mousePosition) < DELTA_SELECT)
                    {
                        // Uses the main camera's culling mask as the layer mask, so only layers
                        // the camera renders can be hit.
                        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var hit, 1000000.0f,
                            Camera.main.cullingMask))
                        {
                            //if left and not edge tag click
                            if (Input.GetMouseButtonUp((int) MouseButton.LeftMouse) &&
                                !hit.collider.gameObject.CompareTag("Edge"))
                            {
                                // Hits on objects tagged "Edge" are skipped here and do not reach
                                // the click handlers at all.
                                OnLeftClickOnObject(hit.collider.gameObject);
                            }

                            //if right and not edge tag click
                            if (Input.GetMouseButtonUp((int) MouseButton.RightMouse) &&
                                !hit.collider.gameObject.CompareTag("Edge"))
                            {
                                OnRightClickOnObject(hit.collider.gameObject);
                            }
                        }
                        else //out off limits
                        {
                            // A click on empty space passes null, which subclasses receive as
                            // "clicked nothing".
                            if (Input.GetMouseButtonUp((int) MouseButton.LeftMouse))
                                OnLeftClickOnObject(null);
                            if (Input.GetMouseButtonUp((int) MouseButton.RightMouse))
                                OnRightClickOnObject(null);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reload the virtual selected object
    /// </summary>
    public virtual void ReloadVirtualSelectedObject()
    {
        CreateVirtualSelectedObject();
    }

    /// <summary>
    /// Hide the selected elements
    /// </summary>
    /// <param name="forceHideIfAtLeastOneIsShow">Is a selection with at least one nonhidden element (display can change)</param>
    public virtual void HideShowObjectSelected(bool forceHideIfAtLeastOneIsShow = false, bool updateXml = false)
    {
        //if at least one element is shown then show selection
        if (forceHideIfAtLeastOneIsShow && _selectionList.Count > 0)
        {
            // If any selected element is masked, the whole selection is shown; only when all are
            // visible does it toggle.
            if (_selectionList.Exists(e => e.IsMasked()))
            {
                VirtualSelectedObject.SetMasked(false, updateXml);
            }
            else
            {
                VirtualSelectedObject.SetMasked(!VirtualSelectedObject.IsMasked(), updateXml);
            }
        }
        else
        {
            VirtualSelectedObject.SetMasked(!VirtualSelectedObject.IsMasked(), updateXml);
        }

        // Pushes the virtual object's new mask state to every selected element, so the virtual
        // object must be set before this call.
        ChangeSelection(Object3DElement.ObjectParam.visibility);
        AbstractView.AbstractInstance.UpdateTreeView();
    }

    /// <summary>
    /// Create the virtual selected object
    /// </summary>
    public virtual void CreateVirtualSelectedObject()
    {
        // Assumes _virtualSelectedObject is already assigned; with an empty list it is labelled as
        // a multi-selection without a mesh.
        if (_selectionList.Count < 1)
        {
            _virtualSelectedObject.SetName(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_MultiSelection"));
            _virtualSelectedObject.SetHasMesh(false);
        }
        else if (_selectionList.Count == 1)
        {
            _virtualSelectedObject.SetHasMesh(_selectionList[0].HasMesh());
            _virtualSelectedObject.SetName(_selectionList[0].GetName());
            _virtualSelectedObject.SetParentModel(_selectionList[0].GetParentModel());
            // With several elements the first one supplies mesh flag, parent model and game
            // object; the bool differs from the single-element case.
            _virtualSelectedObject.SetGameObject(_selectionList[0].GetGameObject(), true);
        }
        else
        {
            _virtualSelectedObject.SetName(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_MultiSelection"));
            _virtualSelectedObject.SetHasMesh(_selectionList[0].HasMesh());
            _virtualSelectedObject.SetParentModel(_selectionList[0].GetParentModel());
            _virtualSelectedObject.SetGameObject(_selectionList[0].GetGameObject(), false);
        }

        // The center is reset here and is not computed from the selection in this class.
        m_selectionCenter = Vector3.zero;
    }

    #region SelectionList

    /// <summary>
    /// Set an object selected, clear the selection
    /// </summary>
    /// <param name="gameObject">The gameObject to be selected</param>
    public void SetSelected(GameObject gameObject)
    {
        SetSelected(AbstractControler.AbstractInstance.GetObject3DElementForGameObject(gameObject));
    }

    /// <summary>
    /// Set an object selected, clear the selection
    /// </summary>
    /// <param name="mdl">The object to be selected</param>
    public void SetSelected(Object3DElement mdl)
    {
        // Replaces only slot 0; any further selected elements stay in the list and keep their
        // selected state.
        if (_selectionList.Count > 0)
        {
            if (_selectionList[0] != null)
            {
                _selectionList[0].SetSelected(false);
                // The previous element's game object is reactivated as it leaves the selection.
                _selectionList[0].GetGameObject().SetActive(true);
            }
            _selectionList[0] = mdl;
        }
        else
        {
            _selectionList.Add(mdl);
        }

        // mdl may be null, in which case slot 0 holds null and nothing is marked selected.
        if (_selectionList[0] != null)
            _selectionList[0].SetSelected(true);
    }

    /// <summary>
    /// Add or remove an object from the selection list
    /// </summary>
    /// <param name="gameObject">The object to be added or removed</param>
    public void AddToSelection(GameObject gameObject)
    {
        AddToSelection(AbstractControler.AbstractInstance.GetObject3DElementForGameObject(gameObject));
    }

    /// <summary>
    /// Add or remove an object from the selection list
    /// </summary>
    /// <param name="mdl">The object to be added or removed</param>
    public void AddToSelection(Object3DElement mdl)
    {
        if (mdl != null)
        {
            // Toggles membership: a second call with the same element removes it. Null is ignored.
            if (_selectionList.Contains(mdl))
            {
                mdl.SetSelected(false);
                _selectionList.Remove(mdl);
            }
            else
            {
                _selectionList.Add(mdl);
                mdl.SetSelected(true);
            }
        }
    }


    /// <summary>
    /// Deselect all the object selected
    /// </summary>
    public void Deselect()
    {
        while (_selectionList.Count > 0)
        {
            // A null entry stops element-by-element removal and clears the rest of the list
            // without calling SetSelected(false) on the remaining items.
            if (_selectionList[0] != null)
            {
                _selectionList[0].SetSelected(false);
                _selectionList.RemoveAt(0);
            }
            else
            {
                _selectionList.Clear();
            }
        }
    }

    /// <summary>
    /// Get all the object selected
    /// </summary>
    /// <returns>List of Object3DElement selected</returns>
    public List<Object3DElement> GetSelectionList()
    {
        // Returns the live list, so callers that modify it change the selection directly.
        return _selectionList;
    }

    /// <summary>
    /// Get all gameObject selected
    /// </summary>
    /// <param name="getChildToo">Get children of all gameObjects too</param>
    /// <returns>List of gameObject selected</returns>
    public List<GameObject> GetSelectionGameObjectList(bool getChildToo = false)
    {
        List<GameObject> l_go = new List<GameObject>();
        if (_selectionList != null && _selectionList.Count > 0)
        {
            foreach (Object3DElement elem in _selectionList)
            {
                // Null entries (an empty selection slot) are skipped.
                if (elem == null)
                    continue;
                l_go.Add(elem.GetGameObject());
                if (getChildToo)
                    elem.GetAllChildGameObjects(l_go);
            }
        }

        return l_go;
    }

    /// <summary>
    /// Update a element value or state and update the gameobjects depending who currently selected
    /// </summary>
    /// <param name="param">The param to update</param>
    public virtual void ChangeSelection(Object3DElement.ObjectParam param)
    {
        foreach (Object3DElement elem in _selectionList)
        {
            switch (param)
            {
                case Object3DElement.ObjectParam.visibility:
                    // Only the visibility parameter is handled; other values leave elements
                    // untouched.
                    elem.SetMasked(_virtualSelectedObject.IsMasked(), false);
                    break;
            }
        }
    }

    /// <summary>
    /// Clear the selection
    /// </summary>
    public void ClearSelection()
    {
        // Allocates a new list instead of clearing, so a list previously returned by
        // GetSelectionList keeps the old entries; selected flags are not reset.
        _selectionList = new List<Object3DElement>();
        _virtualSelectedObject = null;
    }

    /// <summary>
    /// Get the bounds of the current selection.
    /// </summary>
    public Bounds CalculateBoundsForCurrentSelection()
    {
        // The model limits are the fallback when nothing is selected or no selected element has
        // colliders.
        Bounds bounds = AbstractControler.AbstractInstance.GetCurrentModelLimits().GetBoundsLimits();
        if (_selectionList.Count > 0)
        {
            // The first bounds found replace the fallback, later ones are encapsulated.
            bool firstBoundsFound = false;

            Bounds? objectBounds = new Bounds?();
            foreach (Object3DElement element in _selectionList)
            {
                objectBounds = element != null ? GetObjectBounds(element) : null;
                if (objectBounds != null)
                {
                    if (firstBoundsFound)
                    {
                        bounds.Encapsulate(objectBounds.Value);
                    }
                    else
                    {
                        bounds = objectBounds.Value;
                        firstBoundsFound = true;
                    }
                }
            }
        }

        return bounds;
    }

    /// <summary>
    /// Uses the element's own collider if present, otherwise the union of all child colliders;
    /// returns null when there are none.
    /// </summary>
    private Bounds? GetObjectBounds(Object3DElement element)
    {
        if (element.GetGameObject().GetComponent<Collider>() != null)
        {
            return element.GetGameObject().GetComponent<Collider>().bounds;
        }
        else
        {
            Collider[] collidersFromChild = element.GetGameObject().GetComponentsInChildren<Collider>();
            if (collidersFromChild.Length > 0)
            {
                var bounds = collidersFromChild[0].bounds;
                for (int i = 1; i < collidersFromChild.Length; i++)
                {
                    bounds.Encapsulate(collidersFromChild[i].bounds);
                }

                return bounds;
            }
        }

        return null;
    }

    #endregion
}
