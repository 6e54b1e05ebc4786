/*
 * Snapshots an object's world position, world rotation and local scale so HasBeenUpdated can later
 * report whether any of them changed, using Unity's approximate equality for vectors and
 * quaternions.
 */
using UnityEngine;

internal class TransformValues
{
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 scale;

    public TransformValues(GameObject gameobject)
    {
        position = gameobject.transform.position;
        rotation = gameobject.transform.rotation;
        scale = gameobject.transform.localScale;
    }

    public TransformValues(Transform transform)
    {
        position = transform.position;
        rotation = transform.rotation;
        scale = transform.localScale;
    }

    public bool HasBeenUpdated(GameObject gameobject)
    {
        if (position != gameobject.transform.position || rotation != gameobject.transform.rotation || scale != gameobject.transform.localScale)
        {
            return true;
        }

        return false;
    }
}
