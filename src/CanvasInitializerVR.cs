/*
 * Converts a canvas to world space in Awake, places it for VR and points its worldCamera at the
 * main camera. The render mode read before any change picks the branch. A world-space canvas is
 * moved to a fixed spot and then detached from its parent. Overlay and other canvases are hung
 * under a shared "InterfaceUIVR" object on the main camera. The overlay layout also depends on the
 * headset type and on words in the GameObject name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
public class CanvasInitializerVR : MonoBehaviour
{
    /// <summary>
    /// Modify the place and the rotation of the canvas in the VR scene
    /// </summary>
    void Awake()
    {
        Canvas currentCanvas = GetComponent<Canvas>();
        // Captured before the render mode is changed, so the check near the end still sees the
        // original mode.
        RenderMode currentRenderMode = currentCanvas.renderMode;
        // Camera.main needs a camera tagged MainCamera in the scene; the same camera becomes
        // worldCamera at the end.
        GameObject _camera = Camera.main.gameObject;

        // Change the canvas as canvas space world and attribute the right camera to it.
        if (currentRenderMode == RenderMode.WorldSpace)
        {
            currentCanvas.renderMode = RenderMode.WorldSpace;
            RectTransform canvasRt = this.gameObject.GetComponent<RectTransform>();
            canvasRt.localPosition = new Vector3(0, 1000, 1200);
            canvasRt.localScale = Vector3.one;
        }
        else if (currentRenderMode == RenderMode.ScreenSpaceOverlay)
        {
            currentCanvas.renderMode = RenderMode.WorldSpace;

            // Found by name, so every canvas passing through these branches shares one parent
            // rather than creating its own.
            GameObject _parent = GameObject.Find("InterfaceUIVR");
            if (_parent == null)
                _parent = new GameObject("InterfaceUIVR");

            _parent.transform.parent = _camera.transform;
            currentCanvas.transform.SetParent(_parent.transform, false);
            _parent.transform.localPosition = Vector3.zero;
            _parent.transform.localScale = Vector3.one;
            _parent.transform.localEulerAngles = Vector3.zero;

            // The parent scales each canvas unit to 0.0007. A canvas at (550, 700, 200) therefore
            // sits near (-0.005, 0.25, 0.84) in camera-local space, and a 1500-unit canvas spans
            // about 1.05 units.
            _parent.transform.localPosition = new Vector3(-0.39f, -0.24f, 0.7f);
            _parent.transform.localScale = Vector3.one * 0.0007f;


            RectTransform canvasRt = this.gameObject.GetComponent<RectTransform>();

            float heightWidth = 1500f;
            // "Loading" is tested before "Message", so a name containing both gets the 3000 size
            // and the loading position.
            if (canvasRt.gameObject.name.Contains("Loading"))
                heightWidth = 3000;
            if (VRManager.Instance.CurrentHeadset == VRHeadsetType.OCULUS)
            {
                if (canvasRt.gameObject.name.Contains("Loading"))
                    canvasRt.localPosition = new Vector3(550, 400, -300);
                else if (canvasRt.gameObject.name.Contains("Message"))
                    canvasRt.localPosition = new Vector3(550, 700, -301);
                else
                    canvasRt.localPosition = new Vector3(550, 700, 200);
            }
            else
            {
                if (canvasRt.gameObject.name.Contains("Loading"))
                    canvasRt.localPosition = new Vector3(600, 320, -440);
                else if (canvasRt.gameObject.name.Contains("Message"))
                    canvasRt.localPosition = new Vector3(550, 700, -441);
                else
                    canvasRt.localPosition = new Vector3(550, 700, 200);
            }
            canvasRt.sizeDelta = new Vector2(heightWidth, heightWidth);
            canvasRt.localEulerAngles = Vector3.zero;
            canvasRt.localScale = Vector3.one;
        }
        else
        {
            currentCanvas.renderMode = RenderMode.WorldSpace;
            
            GameObject _parent = GameObject.Find("InterfaceUIVR");
            if (_parent == null)
                _parent = new GameObject("InterfaceUIVR");
            _parent.transform.parent = _camera.transform;
            // Plain parent assignment keeps the world pose; the local values set below then
            // replace it.
            currentCanvas.transform.parent = _parent.transform;
            
            _parent.transform.localPosition = Vector3.zero;
            _parent.transform.localScale = Vector3.one;
            _parent.transform.localEulerAngles = Vector3.zero;

            _parent.transform.localPosition = new Vector3(-0.39f, -0.24f, 0.7f);
            _parent.transform.localScale = Vector3.one * 0.0007f;

            RectTransform canvasRt = this.gameObject.GetComponent<RectTransform>();
            canvasRt.localPosition = new Vector3(600, 460, 0);
            canvasRt.localEulerAngles = Vector3.zero;
            canvasRt.localScale = Vector3.one;
        }

        // Uses the original mode, so only canvases that began in world space are detached, keeping
        // the world position reached from (0, 1000, 1200) under their previous parent.
        if (currentRenderMode == RenderMode.WorldSpace)
            currentCanvas.transform.SetParent(null);
        currentCanvas.worldCamera = _camera.GetComponent<Camera>();
    }
}
