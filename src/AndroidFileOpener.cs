/*
 * OpenFile takes a path and one of three file kinds; its body performs no action.
 */
using UnityEngine;

public class AndroidFileOpener
{
    public enum fileType
    {
        Image,
        Video,
        PDF
    }

    public static void OpenFile(string textureUrl, fileType type)
    {
    }
}
