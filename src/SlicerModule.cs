/*
 * Cuts the whole scene model with a plane, using the BzKovSoft ObjectSlicer, and keeps the
 * resulting piece so that it can be removed later. InitModule runs one synchronous slice on a cube
 * placed far away and destroys both the cube and the result. SliceMesh optionally stores a fill
 * color and starts a coroutine. The coroutine attaches a BzSliceableBase to the scene root, may
 * show a loading screen, and slices. Its callback swaps in the new piece and removes the
 * component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BzKovSoft.ObjectSlicer;

public class SlicerModule : MonoBehaviour
{
    public bool _isInit = false;
    private class ObjectSlicerInitializerObj : BzSliceableBase
    {
        protected override void OnSliceFinished(BzSliceTryResult result)
        {
        }
    }

    private GameObject _slicedGameObject = null;
    private Color? _currentColor = null;

    public void InitModule()
    {
        // Warm up the slicer once with a throwaway object
        if (!_isInit)
        {
            _isInit = true;
            GameObject warmUpCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            warmUpCube.transform.position = new Vector3(-100000, 0, 0);
            ObjectSlicerInitializerObj obj = warmUpCube.AddComponent<ObjectSlicerInitializerObj>();
            obj.Asynchronously = false;
            // The callback destroys both the sliced output and the cube.
            Action<BzSliceTryResult> callback = x => { Destroy(x.outObjectSliced); Destroy(warmUpCube); };
            obj.Slice(new Plane(Vector3.up, Vector3.zero), callback);
        }
    }

    public void SliceMesh(Vector3 position, Vector3 normal, bool updateSliceColor = false, Color? color = null, bool asynchronous = false)
    {
        if (updateSliceColor)
        {
            _currentColor = color;
        }
        StartCoroutine(SliceMeshCoroutine(position, normal, asynchronous));
    }

    private IEnumerator SliceMeshCoroutine(Vector3 position, Vector3 normal, bool asynchronous = false)
    {
        // The component is only removed in the slice callback, so while it is still attached a new
        // request is ignored.
        if (ModelScene3D.SceneObjects.GetComponent<BzSliceableBase>() == null)
        {
            // Fix inversion on X axis
            GameObject sceneObjects = ModelScene3D.SceneObjects;
            if (sceneObjects.transform.GetChild(0).localScale.x == -1)
            {
                normal = new Vector3(-normal.x, -normal.y, -normal.z);
            }

            BzSliceableBase sliceableAsync = sceneObjects.AddComponent<BzSliceableBase>();
            sliceableAsync.Asynchronously = asynchronous;
            sliceableAsync.SliceColor = _currentColor;
            Plane plane = new Plane(normal, position);

            // The loading screen is shown except while a preview slideshow is running; waiting for
            // two frame ends before the slice lets it be drawn.
            if ((AbstractControler.IsPreviewMode && !ModelPreview.Instance.IsSlideshowing()) || !AbstractControler.IsPreviewMode)
            {
                AbstractView.AbstractInstance.ShowLightLoadingScreen();
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
            }

            sliceableAsync.Slice(plane, new Action<BzSliceTryResult>(x =>
            {
                // Only the newest slice result is kept: the previous one is destroyed before the
                // new one is stored.
                DestroySlicedGameObject();
                Destroy(sliceableAsync);
                _slicedGameObject = x.outObjectSliced;
                AbstractView.AbstractInstance.HideLightLoadingScreen();
                CameraManager.Instance.UnFreezeCamRenderAfterOneFrame();
            }));
        }
    }

    public void DestroySlicedGameObject()
    {
        if (_slicedGameObject != null)
        {
            Destroy(_slicedGameObject);
            _slicedGameObject = null;
        }
    }
}
