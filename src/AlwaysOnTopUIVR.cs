using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Makes every UI graphic on this object and its children draw on top of the 3D scene.
/// </summary>
public class AlwaysOnTopUIVR : MonoBehaviour
{
   
    /// <summary>
    /// Grab all UI elements children and attribute them a new material that is always on top of all
    /// </summary>
    void Awake()
    {
        List<Graphic> AllGraphics = GetComponents<Graphic>().ToList();
        // GetComponentsInChildren also returns this object's own components, so those are handled
        // twice.
        AllGraphics.AddRange(GetComponentsInChildren<Graphic>().ToList());

        foreach (var graphicElement in AllGraphics)
        {
            var mat = graphicElement.materialForRendering;
            if (mat != null)
            {
                // A copy is made per graphic so the Z test change does not touch the source
                // material.
                Material materialCopy = new Material(mat);
                // A Z test of Always disables depth rejection for the UI shader.
                materialCopy.SetInt("unity_GUIZTestMode", (int)UnityEngine.Rendering.CompareFunction.Always); 
                graphicElement.material = materialCopy;
            }
        }
    }


}
