/*
 * Draws two temporary line renderers used while picking edges: a short segment laid across a
 * direction at a point, and a line whose first end stays where it was created while the second end
 * follows later positions. Subclasses supply both widths through the abstract size methods, and
 * the edge entity data comes from the controller. The cross material is loaded once into a static
 * field shared by every instance, while the cross renderer is built on first use and then reused,
 * only its rotation, width and endpoints being updated.
 */
using UnityEngine;

public abstract class AbstractLineSelectionModule : MonoBehaviour
{
    protected static Material _matDynamicAxisCrossDotted;
    protected LineRenderer _lineRenderCrossDotted;
    protected LineRenderer _lineRenderer;

    protected abstract float GetSizeLineRenderer(Vector3 position);
    protected abstract float GetSizeCrossDotted();

    protected EntityParameters GetEdgeEntityParameter()
    {
        return AbstractControler.AbstractInstance.GetEdgeEntityParameter();
    }

    #region Create edge, cross dotted and line renderer

    protected void CreateTemporyDynamicCrossDotted(GameObject goSelected, Vector3 position, Vector3 orientation)
    {
        float size = GetSizeCrossDotted();

        // The cross runs perpendicular to the orientation, found with a cross product against up;
        // when the orientation is parallel to up that product is zero, so right is used instead,
        // e.g. orientation (0,1,0) gives (0,0,-1).
        Vector3 normalVector = Vector3.Cross(orientation, Vector3.up).normalized;
        if (normalVector == new Vector3(0, 0, 0))
        {
            normalVector = Vector3.Cross(orientation, Vector3.right).normalized;
        }

        // The segment is centred on position and is 2 × size long.
        var positions = new[]
        {
            position - normalVector * size,
            position + normalVector * size
        };
        if (_matDynamicAxisCrossDotted == null)
        {
            _matDynamicAxisCrossDotted = Resources.Load<Material>("Materials/Editor/LineRenderStepEditorMaterialCross");
        }

        if (_lineRenderCrossDotted == null)
        {
            _lineRenderCrossDotted = Utils.CreateLineRenderer(goSelected.transform,
                _matDynamicAxisCrossDotted, "DynamicCrossDotted",
                new Color(1, 1, 0, 0.8f), LineAlignment.TransformZ);
        }

        _lineRenderCrossDotted.gameObject.transform.eulerAngles = new Vector3(orientation.y, orientation.x, orientation.z);
        // The width is 1.5 times the half-length taken from GetSizeCrossDotted.
        _lineRenderCrossDotted.startWidth = size * 1.5f;
        _lineRenderCrossDotted.endWidth = size * 1.5f;
        _lineRenderCrossDotted.SetPositions(positions);
    }

    protected void DestroyCrossDotted()
    {
        if (_lineRenderCrossDotted != null)
        {
            Destroy(_lineRenderCrossDotted.gameObject);
        }
    }

    protected virtual void CreateLineRenderer(GameObject gameobjectSource, Vector3 position)
    {
        Material matDynamic = Resources.Load<Material>("Materials/Common/GUIOverlay");
        _lineRenderer = Utils.CreateLineRenderer(gameobjectSource.transform, matDynamic, "LineRenderer", Color.white,
            LineAlignment.View);
        _lineRenderer.transform.localRotation = Quaternion.Euler(0, 90, 0);
        // Both endpoints start at the same point, so the line has zero length until
        // SetLineRendererBetweenPoints moves index 1.
        _lineRenderer.SetPositions(new Vector3[] {position, position});
    }

    protected void SetLineRendererBetweenPoints(Vector3 position)
    {
        if (_lineRenderer != null)
        {
            // The width is recomputed from the new endpoint on every call, and the call does
            // nothing before CreateLineRenderer has made a renderer.
            float size = GetSizeLineRenderer(position);
            _lineRenderer.startWidth = size;
            _lineRenderer.endWidth = size;
            _lineRenderer.SetPosition(1, position);
        }
    }

    protected void DestroyLineRenderer()
    {
        if (_lineRenderer != null)
        {
            Destroy(_lineRenderer.gameObject);
        }
    }

    #endregion
}
