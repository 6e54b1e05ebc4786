/*
 * Deactivates its own GameObject on every enable whenever showOnMobile is set.
 */
using UnityEngine;

public class ShowHideUIOnMobile : MonoBehaviour
{
    public bool showOnMobile;

    public void OnEnable()
    {
        if (showOnMobile)
        {
            gameObject.SetActive(false);
        }
    }
}
