/*
 * Forwards this object's trigger enter and exit events to callbacks set through
 * SetCallbackOnEnterAndExit, passing the other collider's GameObject. Events arriving before that
 * call, or after destruction clears the callbacks, are ignored.
 */
using UnityEngine;

public class ColliderController : MonoBehaviour
{
    private Callback<GameObject> OnEnterCallback;
    private Callback<GameObject> OnExitCallback;

    private void OnDestroy()
    {
        OnEnterCallback = null;
        OnExitCallback = null;
    }
    /// <summary>
    /// Replaces both callbacks at once; passing null for either one silences that event.
    /// </summary>
    public void SetCallbackOnEnterAndExit(Callback<GameObject> enter, Callback<GameObject> exit)
    {
        OnEnterCallback = enter;
        OnExitCallback = exit;
    }
    public void OnTriggerEnter(Collider other)
    {
        if (OnEnterCallback != null)
        {
            OnEnterCallback(other.gameObject);
        }
    }
    public void OnTriggerExit(Collider other)
    {
        if (OnExitCallback != null)
        {
            OnExitCallback(other.gameObject);
        }
    }
}
