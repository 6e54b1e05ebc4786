using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// Generic abstract class of a UI window
/// </summary>
public abstract class AbstractWindowView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    /// <summary>
    /// is window open ?
    /// </summary>
    [SerializeField]
    protected bool _isOpen;
    /// <summary>
    /// is window open at start ?
    /// </summary>
    [SerializeField]
    private bool _openAtStart;

    protected bool _isInsideWindow;
    /// <summary>
    /// is mouse inside the window ?
    /// </summary>
    public bool IsInsideWindow {
        get { return _isInsideWindow; }
    }

    /// <summary>
    /// is window open ?
    /// </summary>
    public bool IsOpen {
        get { return _isOpen; }
    }

    /// <summary>
    /// Guards Init so the open-at-start state is applied once; later calls leave the current open
    /// state untouched.
    /// </summary>
    private bool _isFirstTimeInit = true;

    /// <summary>
    /// Triggered by Unity at the deactivation of the window, marks the mouse as outside the window
    /// </summary>
    public virtual void OnDisable() {
        // Passes null because the handler ignores its argument; this clears the pointer flag so a
        // panel hidden under the mouse never stays marked as hovered.
        OnPointerExit(null);
    }

    /// <summary>
    /// empty start, to make a non abstract method not forced to be overiden
    /// </summary>
    protected virtual void Start() {

    }

    /// <summary>
    /// Initialise a the window. Triggered by child implementation 1 time at the first open.
    /// </summary>
    protected virtual void Init () {
        // Runs only on the first call; Init does nothing on its own until a derived class calls
        // it.
        if (_isFirstTimeInit) {
            if (_openAtStart) {
                // Goes through the virtual open and close methods so overrides in derived windows
                // also run for the initial state.
                OnClickOpenWindow();
            } else {
                OnClickCloseWindow();
            }
            _isFirstTimeInit = false;
        }
    }

    /// <summary>
    /// Return the rect of the RectTransform, usually used for debugging size
    /// </summary>
    public virtual Rect GetRectWindow() {
        // Looks up the RectTransform on every call, so this requires one on the same GameObject.
        return GetComponent<RectTransform>().rect;
    }
    /// <summary>
    /// Retrive the width of the RectTransform, help to shaw the size of the window
    /// </summary>
    public virtual float WidthWindow {
        get { return GetComponent<RectTransform>().rect.width; }
    }
    /// <summary>
    /// Retrive the height of the RectTransform, help to shaw the size of the window
    /// </summary>
    public virtual float HeightWindow {
        get { return GetComponent<RectTransform>().rect.height; }
    }

    /// <summary>
    /// Trigged by unity when mouse enter in the window, use to disable click in 3D scene
    /// </summary>
    public virtual void OnPointerEnter (PointerEventData eventData) {
        // The flag only follows enter and exit events; SetInsideWindow can override it until the
        // next event.
        _isInsideWindow = true;
    }
    /// <summary>
    /// Trigged by unity when mouse exit of the window, use to disable click in 3D scene
    /// </summary>
    public virtual void OnPointerExit (PointerEventData eventData) {
        _isInsideWindow = false;
    }

    /// <summary>
    /// force to be inside even if the mouse exit
    /// </summary>
    public virtual void SetInsideWindow (bool isInside) {
        // Overwrites the hover flag directly; a later pointer enter or exit event replaces this
        // value.
        _isInsideWindow = isInside;
    }

    /// <summary>
    /// Open window. Used when open directly from Unity
    /// </summary>
    public virtual void OnClickOpenWindow() {
        _isOpen = true;
    }

    /// <summary>
    /// Close window. Used when close directly from Unity
    /// </summary>
    public virtual void OnClickCloseWindow() {
        _isOpen = false;
    }
}
