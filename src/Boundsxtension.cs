/*
 * Tests whether one Bounds holds another; checking only the target's min and max corners is enough
 * for axis-aligned boxes.
 */
using UnityEngine;

public static class Boundsxtension
{
    public static bool ContainBounds(this Bounds bounds, Bounds target)
    {
        if (bounds.Contains(target.min) && bounds.Contains(target.max))
        {
            return true;
        }

        return false;
    }
}
