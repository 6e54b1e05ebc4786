/*
 * Sets its own GameObject active each time the component is enabled.
 */
using UnityEngine;

public class ShowHideUIOnStandalone : MonoBehaviour
{
    public void OnEnable()
    {
        gameObject.SetActive(true);
    }
}
