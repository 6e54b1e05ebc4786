/*
 * Each frame, places this object on the y = 0 plane directly beneath the assigned camera, rotated
 * only by the camera's yaw.
 */
using UnityEngine;

public class BaseViveUpdaterVR : MonoBehaviour
{
    [SerializeField]
    private GameObject _cameraVive;

    void Update()
    {
        gameObject.transform.position = new Vector3(_cameraVive.transform.position.x, 0.0f, _cameraVive.transform.position.z);
        gameObject.transform.eulerAngles = new Vector3(0.0f, _cameraVive.transform.rotation.eulerAngles.y, 0.0f);
    }
}
