/*
 * Holds a model's edge data, turns it into line meshes parented under each linked object, and lets
 * the user toggle those meshes or pick one edge with a ray. AddEdgesCollection must be called
 * first. The first ShowHideEdges call then starts the ConvertAndDrawDatakitEdge coroutine, which
 * cleans each entry, drops failures and calls DrawEdges. DrawEdges tessellates lines, polylines,
 * circles and ellipses into point pairs, and CreateEdge turns those pairs into line meshes; later
 * toggles only switch the stored renderers. Picking runs from EdgeOnMouseOver or EdgeOnPosition
 * into EdgeOnRayOver, which finds the nearest segment, rejects hidden hits, fills _entityParameter
 * through CalculEdgeParameters and draws a highlight from its points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Coroutines started here run on this component, so disabling or destroying it stops an edge
/// conversion that is still running.
/// </summary>
public class EdgeModule : MonoBehaviour
{
    /// <summary>
    /// Written only when EdgeOnRayOver accepts an edge, so it holds the last ray that picked
    /// something, not the last ray tested.
    /// </summary>
    private Ray _rayPrevious = new Ray();
    #region Get/Set
    public Ray RayPrevious { get => _rayPrevious; }

    /// <summary>
    /// Flipped by ShowHideEdges before the drawing coroutine has finished, so it can read true
    /// while the meshes are still being built.
    /// </summary>
    private bool _isShowEdge = false;
    public bool IsShowEdge { get => _isShowEdge; }

    /// <summary>
    /// Replaced as a whole by SetEntityParameter and CalculEdgeParameters;
    /// CreateTemporyEdgeHighlight reads its type and points, so it must be set before a highlight
    /// is built.
    /// </summary>
    private EntityParameters _entityParameter;

    public EntityParameters EntityParameter
    {
        get
        {
            return _entityParameter;
        }

        set
        {
            _entityParameter = value;
        }
    }

    /// <summary>
    /// Updated only by EdgeOnMouseOver; EdgeOnPosition keeps whatever mode the last mouse call
    /// left, and that mode picks the highlight colour.
    /// </summary>
    private EdgeSelectionType _selectionModeType = EdgeSelectionType.Default;

    /// <summary>
    /// Recomputed on every EdgeOnRayOver pass from the selected renderer's bounds: a bounds
    /// diagonal of 10 gives 10 / 5 * 3 = 6, and the occlusion test then uses 6 / 100 = 0.06.
    /// </summary>
    private float selectionThreshold = 1f;
    private float selectionThresholdFactor = 3f;
    #endregion

    #region Datakit conversion
    /// <summary>
    /// Passed to ConvertAndCleanEdgeXml. When false, FlipX mirrors X, and a CurveTft edge may be
    /// recognised as a circle.
    /// </summary>
    private bool _isDatakitConvert = false;
    #endregion

    /// <summary>
    /// True only while a starting-mode conversion runs; non-starting conversions leave it false.
    /// </summary>
    private bool _isLoadingEdges = false;
    public bool IsLoadingEdges => _isLoadingEdges;

    /// <summary>
    /// Shared with the caller by reference. Conversion removes failed entries from it in place, and
    /// DrawEdges writes tessellated points back into its items.
    /// </summary>
    private List<EdgeDataGltf> _edgesCollection;
    /// <summary>
    /// Stays null until DrawEdges runs; once it is non-null, ShowHideEdges only toggles these
    /// renderers and never converts again.
    /// </summary>
    private List<MeshRenderer> _edgesMeshRenderers;

    public bool HasModelEdges => (_edgesCollection != null && _edgesCollection.Count > 0);

    /// <summary>
    /// Only the reference is stored. The renderer list is not reset here, so if edges were already
    /// drawn, a new collection is not drawn by later toggles.
    /// </summary>
    public void AddEdgesCollection(List<EdgeDataGltf> edges, bool isDatakit)
    {
        _edgesCollection = edges;
        _isDatakitConvert = isDatakit;
    }

    /// <summary>
    /// Builds parameters with an empty point list, so a highlight built from them would have zero
    /// positions.
    /// </summary>
    public void SetEntityParameter(GameObject gameobjectLinked, Vector3 positionToSet, Vector3 orientationToSet, EntityType typeToSet)
    {
        List<Vector3> points = new List<Vector3>();
        _entityParameter = new EntityParameters(gameobjectLinked, positionToSet, orientationToSet, typeToSet, points, null);
    }

    /// <summary>
    /// Toggles only when the requested state differs from the current one: show = true while edges
    /// are hidden flips them on, while show = true when they are already shown does nothing.
    /// </summary>
    public void ShowHideEdges(bool show, bool isStarting = false)
    {
        if (show != _isShowEdge)
        {
            ShowHideEdges(isStarting);
        }
    }

    /// <summary>
    /// Unconditional toggle. With no edges it shows the warning popup unless starting, forces both
    /// show flags to false and returns without the broadcast.
    /// </summary>
    public void ShowHideEdges(bool isStarting = false)
    {
        if (_edgesCollection == null || (_edgesCollection != null && _edgesCollection.Count == 0))
        {
            if (!isStarting)
            {
                string explanationMessage = Utils.ReplaceLinkWithUrl(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_NoEdgesWarningMessage")
                                                                         , InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_DocumentationLink"), "", "#0645AD");

                AbstractView.AbstractInstance.ShowMessagePopupSimpleButtonWithMessageString("INTERNALM3PSYSAZA_NoEdgesWarningTitle",
                                                                                            explanationMessage,
                                                                                            null,
                                                                                            "INTERNALM3PSYSAZA_Close");
            }
            My3DplayerManager.Instance.ShowEdge = false;
            _isShowEdge = false;
            return;
        }

        // First call: the coroutine builds the meshes over several frames; new edge objects start
        // active, which matches the flag being flipped to true just below.
        if (_edgesMeshRenderers == null)
        {
            StartCoroutine(ConvertAndDrawDatakitEdge(isStarting));
        }
        else
        {
            // The argument is the negation of the old state, i.e. the new state assigned on the
            // following line.
            foreach (MeshRenderer meshRenderer in _edgesMeshRenderers)
            {
                meshRenderer.gameObject.SetActive(!_isShowEdge);
            }
        }
        _isShowEdge = !_isShowEdge;

        // Runs after every toggle so that edges of hidden, transparent or collider-disabled
        // parents stay off; on the first call the list is still null, and CreateEdge applies the
        // same kind of test instead.
        ShowHideEdgesFromParentRender();
        Messenger.Broadcast<bool>("_ON_SHOW_HIDE_EDGE_", _isShowEdge);
    }

    /// <summary>
    /// An edge renderer is enabled only when its parent has an enabled MeshRenderer whose material
    /// colour alpha is above 0 and an enabled Collider; a parent with no Collider turns its edge
    /// off here.
    /// </summary>
    private void ShowHideEdgesFromParentRender()
    {
        if (_edgesMeshRenderers != null)
        {
            foreach (MeshRenderer meshRenderer in _edgesMeshRenderers)
            {
                // CreateEdge parents each edge object directly under its linked geometry object,
                // so this is that object.
                var edgeParent = meshRenderer.transform.parent.gameObject;
                bool parentactive = edgeParent.GetComponent<MeshRenderer>() != null && edgeParent.GetComponent<MeshRenderer>().enabled && edgeParent.GetComponent<MeshRenderer>().material.color.a > 0;
                bool parentColliderActive = edgeParent.GetComponent<Collider>() != null && edgeParent.GetComponent<Collider>().enabled;
                bool shouldactiveedge = parentactive && parentColliderActive;
                if (!shouldactiveedge)
                {
                    meshRenderer.enabled = false;
                }
                else
                {
                    meshRenderer.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Starting mode shows the full loading screen with an "i/n" counter and sets _isLoadingEdges;
    /// otherwise only the light loading screen is shown, with no counter.
    /// </summary>
    private IEnumerator ConvertAndDrawDatakitEdge(bool isStarting = false)
    {
        if (isStarting)
        {
            AbstractView.AbstractInstance.ShowLoadingScreen("INTERNALM3PSYSAZA_LoadingEdges");
            _isLoadingEdges = true;
        }
        else
        {
            AbstractView.AbstractInstance.ShowLightLoadingScreen();
        }
        // Lets the loading screen render once before the conversion work begins.
        yield return new WaitForEndOfFrame();

        bool outOfMemory = false;
        if (_edgesCollection != null)
        {
            int nbEdge = _edgesCollection.Count;
            AbstractView.AbstractInstance.SetLoadingScreenTopText("0/" + _edgesCollection.Count.ToString());
            // The index advances only when an entry is kept; a removal shifts the next entry into
            // slot i. With entries A, B, C where A fails, A is removed and i stays 0, so B is
            // checked next.
            for (int i = 0; i < _edgesCollection.Count && !outOfMemory;)
            {
                if (!(_edgesCollection[i].ConvertAndCleanEdgeXml(_isDatakitConvert)))
                {
                    _edgesCollection.RemoveAt(i);
                }
                else
                {
                    ++i;
                }

                // Yields a frame every 50 kept entries; since i does not move on removal, it also
                // yields after each removal while i sits on a multiple of 50, such as 0. The
                // counter shows kept entries over the original total.
                if (i % 50 == 0)
                {
                    if (isStarting)
                    {
                        AbstractView.AbstractInstance.SetLoadingScreenTopText(i.ToString() + "/" + nbEdge.ToString());
                    }
                    yield return new WaitForEndOfFrame();
                }
            }

            if (isStarting)
            {
                AbstractView.AbstractInstance.ClearLoadingScreenTopText();
            }

            // Forces a single collection after all entries are processed, not one per batch.
            System.GC.Collect();
        }

        if (!outOfMemory)
        {
            DrawEdges();
        }

        if (isStarting)
        {
            _isLoadingEdges = false;
            // In preview or external viewer mode the loading screen is closed through a broadcast
            // message instead of a direct call.
            if (AbstractControler.IsPreviewMode || AbstractControler.IsExternalViewerMode)
            {
                Messenger.Broadcast("_ON_HIDE_LOADING_SCREEN_");
            }
            else
            {
                AbstractView.AbstractInstance.HideLoadingScreen();
            }
        }
        else
        {
            AbstractView.AbstractInstance.HideLightLoadingScreen();
        }
    }

    /// <summary>
    /// Builds one combined point list per entry, in which each consecutive pair is one segment, and
    /// creates one mesh for every object linked to that entry. The material is static, shared by
    /// all instances, loaded once and forced to black.
    /// </summary>
    private void DrawEdges()
    {
        if (mat == null)
        {
            mat = Resources.Load<Material>("Materials/Editor/BlackLineRenderer");
            mat.color = new Color(0f, 0f, 0f);
        }
        _edgesMeshRenderers = new List<MeshRenderer>();

        if (_edgesCollection != null)
        {
            foreach (EdgeDataGltf edgesData in _edgesCollection)
            {
                List<Vector3> result = new List<Vector3>();
                foreach (EdgeGltf item in edgesData.EdgeGltf)
                {
                    switch (item._type)
                    {
                        // Line and CurveTft points are used as they are and are expected to
                        // already be in segment pairs.
                        case EdgeType.Line:
                        case EdgeType.CurveTft:
                            if (item._points != null && item._points.Count > 0)
                            {
                                result.AddRange(item._points);
                            }
                            break;
                        // Needs at least 3 points. GetPointsFromPolyline doubles the interior
                        // points of item._points in place: A,B,C,D becomes A,B,B,C,C,D, i.e. the
                        // segments AB, BC and CD, which EdgeOnRayOver later scans.
                        case EdgeType.Polyline:
                            if (item._points != null && item._points.Count > 2)
                            {
                                result.AddRange(GetPointsFromPolyline(item._points));
                            }
                            break;
                        case EdgeType.Circle:
                            // Stored back into item._points so that picking and
                            // CalculEdgeParameters see the tessellated pairs; the step is
                            // _defaultTesselation, 5 degrees.
                            item._points = GetPointsFromCirclePrameters(item, _defaultTesselation);
                            if (item._points != null && item._points.Count > 0)
                            {
                                result.AddRange(item._points);
                            }
                            break;
                        case EdgeType.Ellipse:
                            item._points = GetPointsFromEllipsePrameters(item, _defaultTesselation);
                            if (item._points != null && item._points.Count > 0)
                            {
                                result.AddRange(item._points);
                            }
                            break;
                        case EdgeType.Parabol:
                            break;
                        case EdgeType.None:
                            break;
                    }
                }

                // An entry with no drawable points creates no mesh for any of its linked objects.
                if (result.Count > 0)
                {
                    foreach (GameObject goLinked in edgesData.LinkedgameObjects)
                    {
                        CreateEdge(goLinked, result);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Index i maps to vertex i under Lines topology, so vertices (0,1), (2,3) and so on become
    /// separate segments.
    /// </summary>
    private void CreateEdge(GameObject goNodeGeometry, List<Vector3> vs)
    {
        Mesh mesh = new Mesh();
        mesh.SetVertices(vs);

        int[] indices = new int[vs.Count];

        for (int i = 0; i < vs.Count; ++i)
        {
            indices[i] = i;
        }

        mesh.SetIndices(indices, MeshTopology.Lines, 0, true);
        GameObject edgeObject = new GameObject("Edge");
        edgeObject.tag = "Edge";
        // The edge object sits at the parent's origin with unit local scale, so its local-space
        // points line up with the parent's geometry.
        edgeObject.transform.parent = goNodeGeometry.transform;
        edgeObject.transform.localPosition = new Vector3(0, 0, 0);
        edgeObject.transform.localRotation = new Quaternion(0, 0, 0, 0);
        edgeObject.transform.localScale = Vector3.one;

        MeshFilter filter = edgeObject.AddComponent<MeshFilter>();
        filter.mesh = mesh;
        MeshRenderer renderer = edgeObject.AddComponent<MeshRenderer>();

        renderer.material = mat;
        renderer.shadowCastingMode = ShadowCastingMode.Off;
        // Initial visibility: the object needs an enabled MeshRenderer with alpha above 0, and
        // either the nearest Collider on it or its ancestors must be enabled or there must be none
        // at all.
        bool parentactive = goNodeGeometry.GetComponent<MeshRenderer>() != null && goNodeGeometry.GetComponent<MeshRenderer>().enabled && goNodeGeometry.GetComponent<Renderer>().material.color.a > 0;
        bool parentColliderActive = (goNodeGeometry.GetComponentInParent<Collider>() != null && goNodeGeometry.GetComponentInParent<Collider>().enabled) || goNodeGeometry.GetComponentInParent<Collider>() == null;
        bool shouldactiveedge = parentactive && parentColliderActive;
        if (!shouldactiveedge)
        {
            renderer.enabled = false;
        }

        _edgesMeshRenderers.Add(renderer);
    }

    /// <summary>
    /// Works only while edges are shown. It records the selection mode used for the highlight
    /// colour and casts from the main camera through the mouse position.
    /// </summary>
    public bool EdgeOnMouseOver(GameObject objectselected, bool changedorientation = false, EdgeSelectionType selectionModeType = EdgeSelectionType.Default)
    {
        if (IsShowEdge)
        {
            _selectionModeType = selectionModeType;

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            return EdgeOnRayOver(ray, objectselected, changedorientation);
        }
        return false;
    }

    /// <summary>
    /// Builds the ray from startPosition toward endPosition and leaves _selectionModeType
    /// unchanged.
    /// </summary>
    public bool EdgeOnPosition(Vector3 startPosition, Vector3 endPosition, GameObject objectselected, bool changedorientation = false)
    {
        if (IsShowEdge)
        {
            Ray ray = new Ray(startPosition, (endPosition - startPosition).normalized);
            return EdgeOnRayOver(ray, objectselected, changedorientation);
        }
        return false;
    }
    /// <summary>
    /// Scans only entries linked to objectselected. The first entry that yields a candidate ends
    /// the search: it returns true if the point is visible and false if it is hidden, and later
    /// entries are not tried.
    /// </summary>
    public bool EdgeOnRayOver(Ray ray, GameObject objectselected, bool changedorientation = false)
    {
        if (_edgesCollection != null)
        {
            foreach (EdgeDataGltf edgedata in _edgesCollection.FindAll(edgeData => edgeData.LinkedgameObjects.Contains(objectselected)))
            {
                float closestDistance = Mathf.Infinity;
                // The ray is moved into the object's local space once, because the edge points are
                // stored in that space.
                Vector3 objectSelectedInverseTransform = objectselected.transform.InverseTransformPoint(ray.origin);
                Vector3 directionInverseTransform = objectselected.transform.InverseTransformDirection(ray.direction);
                EdgeGltf currentEdgeFoundGltf = null;
                Vector3[] currentLineFound = null;
                Vector3 closestclickpoint = new Vector3(0, 0, 0);
                selectionThreshold = objectselected.GetComponent<Renderer>().bounds.size.magnitude / 5 * selectionThresholdFactor;
                // Any existing highlight is removed as soon as a linked entry is examined, so a
                // failed pick on this object leaves no highlight.
                if (goEdgeHighlight != null)
                {
                    UnityEngine.Object.Destroy(goEdgeHighlight);
                }
                if (edgedata.EdgeGltf != null)
                {
                    foreach (EdgeGltf edges in edgedata.EdgeGltf)
                    {

                        Vector3 c1; //crossing point on edge
                        Vector3 c2; //crossing point on ray
                        Vector3[] points = new Vector3[2];
                        if (edges._points != null)
                        {
                            // Points are read as pairs (0,1), (2,3) and so on; a trailing odd
                            // point is ignored.
                            for (int i = 0; i < edges._points.Count - 1; i += 2)
                            {
                                points[0] = edges._points[i];
                                points[1] = edges._points[i + 1];

                                if (Utils.ClosestPointsOnTwoLines(out c1, out c2, objectSelectedInverseTransform, directionInverseTransform, points[0], points[1] - points[0]))
                                {
                                    Vector3 projectedpoint = Utils.ProjectPointOnLineSegment(points[0], points[1], c1);
                                    // Both points are in local space, while selectionThreshold
                                    // comes from world-space bounds.
                                    float edgeDistance = (projectedpoint - c1).magnitude;

                                    // The comparison is strict, so a distance exactly equal to the
                                    // threshold is rejected, and on equal distances the earlier
                                    // segment wins.
                                    if (edgeDistance < closestDistance && edgeDistance < selectionThreshold)
                                    {
                                        closestDistance = edgeDistance;
                                        currentEdgeFoundGltf = edges;
                                        // This stores a copy of the current pair, so later pairs
                                        // of the same edge do not overwrite it.
                                        currentLineFound = new Vector3[] { points[0], points[1] };
                                        closestclickpoint = projectedpoint;
                                    }
                                }
                            }
                        }
                    }
                }

                // Infinity remains only when no segment came under the threshold.
                if (closestDistance != Mathf.Infinity)
                {
                    if (!EdgeIsBehindObjectSelected(objectselected, closestclickpoint))
                    {
                        CalculEdgeParameters(objectselected, edgedata, currentEdgeFoundGltf, currentLineFound, closestclickpoint, changedorientation);
                        CreateTemporyEdgeHighlight(objectselected);
                        _rayPrevious = ray;
                        return true;
                    }
                    return false;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Casts from the camera toward the candidate's world position, then brings the hit back into
    /// local space. The edge counts as visible when the hit lies within selectionThreshold / 100 of
    /// it; if nothing is hit, the default hit point is the world origin.
    /// </summary>
    private bool EdgeIsBehindObjectSelected(GameObject objectselected, Vector3 closestSelected)
    {
        RaycastHit hit;
        Physics.Raycast(Camera.main.transform.position, objectselected.transform.TransformPoint(closestSelected) - Camera.main.transform.position, out hit);

        Vector3 closestpoint = objectselected.transform.InverseTransformPoint(hit.point);

        if (AlmostEqual(closestSelected, closestpoint, selectionThreshold / 100)) //seuil detection
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Inclusive: a distance exactly equal to precision counts as equal.
    /// </summary>
    public static bool AlmostEqual(Vector3 v1, Vector3 v2, float precision)
    {
        bool equal = true;
        if ((v1 - v2).magnitude > precision)
        {
            equal = false;
        }
        return equal;
    }

    /// <summary>
    /// Chooses an anchor point, an axis and an entity type for each edge kind. The result is stored
    /// as world-space EntityParameters whose points are the edge's local points.
    /// </summary>
    private void CalculEdgeParameters(GameObject objectselected, EdgeDataGltf edgesData, EdgeGltf Edge, Vector3[] line, Vector3 closestClickPoint, bool changedorientation = false)
    {
        Vector3 pointtoset = Vector3.zero;
        Vector3 orientation = Vector3.zero;
        EntityType entityType = EntityType.Line;
        List<Vector3> points = new List<Vector3>();
        List<Vector3> tmppoints = new List<Vector3>();
        switch (Edge._type)
        {
            case EdgeType.Line:
                pointtoset = closestClickPoint;
                // The axis runs along the picked segment, from its second point to its first.
                orientation = (line[0] - line[1]);
                entityType = EntityType.Line;
                break;
            case EdgeType.Circle:
                pointtoset = FlipX(Edge._center);
                // The plane normal comes from the first, second and middle points. For 72 points
                // the middle index is (72 - 1) / 2 = 35.
                orientation = Utils.NormaltoPlaneFrom3Points(FlipX(Edge._points[0]), FlipX(Edge._points[1]), FlipX(Edge._points[(Edge._points.Count - 1) / 2]));
                entityType = EntityType.Circle;

                //completing brep circle : some times there is only one half of circle so we completed it.
                foreach (EdgeGltf item in edgesData.EdgeGltf)
                {
                    if (item._startEndPoints != null && item._startEndPoints.Count > 1)
                    {
                        if (Edge._startEndPoints != null && Edge._startEndPoints.Count > 1 && (item._center == Edge._center && item._startEndPoints[0] == Edge._startEndPoints[1] && item._startEndPoints[1] == Edge._startEndPoints[0]))
                        {
                            tmppoints = new List<Vector3>(item._points);
                            tmppoints.Reverse();
                        }

                    }
                }
                break;
            case EdgeType.Ellipse:
                pointtoset = FlipX(Edge._center);
                orientation = Utils.NormaltoPlaneFrom3Points(FlipX(Edge._points[0]), FlipX(Edge._points[1]), FlipX(Edge._points[(Edge._points.Count - 1) / 2]));
                entityType = EntityType.Circle;
                break;
            case EdgeType.CurveTft:
                if (!_isDatakitConvert && GLTFCurveIsCircle(Edge))
                {
                    // GLTFCurveIsCircle stores the center back in the points' own space, so it is
                    // used here without FlipX.
                    pointtoset = Edge._center;
                    orientation = Utils.NormaltoPlaneFrom3Points(FlipX(Edge._points[0]), FlipX(Edge._points[1]), FlipX(Edge._points[(Edge._points.Count - 1) / 2]));
                    entityType = EntityType.Circle;
                }
                else
                {
                    pointtoset = closestClickPoint;
                    orientation = line[0] - line[1];
                    entityType = EntityType.Curve;
                }
                break;
            case EdgeType.Polyline:
                pointtoset = closestClickPoint;
                // For a polyline the normal comes from the first, last and middle points.
                orientation = Utils.NormaltoPlaneFrom3Points(FlipX(Edge._points[0]), FlipX(Edge._points[Edge._points.Count - 1]), FlipX(Edge._points[(Edge._points.Count - 1) / 2]));
                entityType = EntityType.Curve;
                break;
            case EdgeType.Parabol:
                break;
            case EdgeType.None:
                break;
        }

        points = new List<Vector3>(Edge._points);
        points.AddRange(tmppoints);
        // Uses a non-short-circuit &, so both sides are evaluated. With changedorientation the
        // previous orientation is kept; otherwise the axis is negated and turned into a world
        // direction.
        if (_entityParameter != null & changedorientation)
        {
            orientationtemp = _entityParameter.orientation;
        }
        else
        {
            orientationtemp = objectselected.transform.TransformDirection(-orientation);
        }
        _entityParameter = new EntityParameters(objectselected, objectselected.transform.TransformPoint(pointtoset), orientationtemp, entityType, points, null);
    }

    /// <summary>
    /// Scratch value, written only in CalculEdgeParameters just before it is used.
    /// </summary>
    Vector3 orientationtemp;

    /// <summary>
    /// Samples the point triples (i, i+1, i+3) with a step of 3 and keeps each finite circle
    /// center. With 20 points, i runs over 0, 3, 6, 9 and 12, so nbloop = 5 and one center must
    /// appear at least 5 / 2 = 2 times.
    /// </summary>
    private bool GLTFCurveIsCircle(EdgeGltf edges)
    {
        List<Vector3?> centersByThreePointsList = new List<Vector3?>();
        int nbloop = 0;
        for (int i = 0; i < edges._points.Count - 5; i = i + 3)
        {
            Vector3? centerByThreePoints = Utils.GetCenterOfCercleByThreePoints(FlipX(edges._points[i]), FlipX(edges._points[i + 1]), FlipX(edges._points[i + 3]));
            if (centerByThreePoints != null
                && !float.IsNaN(((Vector3)centerByThreePoints).x)
                && !float.IsNaN(((Vector3)centerByThreePoints).y)
                && !float.IsNaN(((Vector3)centerByThreePoints).z)
                && !float.IsInfinity(((Vector3)centerByThreePoints).x)
                && !float.IsInfinity(((Vector3)centerByThreePoints).y)
                && !float.IsInfinity(((Vector3)centerByThreePoints).z))
            {
                centersByThreePointsList.Add(centerByThreePoints);
            }
            nbloop++;
        }

        // Grouping uses Equals, so centers must match exactly. With fewer than 6 points no triple
        // is sampled, nbloop stays 0 and the empty list gives false.
        foreach (var group in centersByThreePointsList
                            .GroupBy(obj => obj)
                            .Select(g => new { Name = g.Key, DuplicateCount = g.Count() }))
        {
            if (group.DuplicateCount >= nbloop / 2)
            {
                edges._center = FlipX((Vector3)group.Name);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// With the conversion flag set, points pass through unchanged; otherwise X is negated, so
    /// applying it twice restores the input.
    /// </summary>
    private Vector3 FlipX(Vector3 vector3)
    {
        if (_isDatakitConvert)
        {
            return vector3;
        }
        else
        {
            return new Vector3(-vector3.x, vector3.y, vector3.z);
        }
    }

    /// <summary>
    /// Static, so these materials are shared by all instances and loaded lazily on first use.
    /// </summary>
    static Material mat;
    static Material matHighlight;

    private GameObject goEdgeHighlight;
    /// <summary>
    /// Only one highlight exists at a time. The LineRenderer works in local space, so the edge's
    /// local points follow the object. Width is camera distance / 1000: an object 50 units away
    /// gets a width of 0.05.
    /// </summary>
    private void CreateTemporyEdgeHighlight(GameObject goSelected)
    {
        if (matHighlight == null)
        {
            matHighlight = Resources.Load<Material>("Materials/Editor/HighlightLineRender");
        }

        if (goEdgeHighlight != null)
        {
            UnityEngine.Object.Destroy(goEdgeHighlight);
        }

        goEdgeHighlight = new GameObject();
        goEdgeHighlight.transform.parent = goSelected.transform;
        goEdgeHighlight.transform.localPosition = new Vector3(0, 0, 0);
        goEdgeHighlight.transform.localRotation = new Quaternion(0, 0, 0, 0);
        goEdgeHighlight.transform.localScale = Vector3.one;

        goEdgeHighlight.name = "EdgeHighlight";

        LineRenderer lineRenderer = goEdgeHighlight.AddComponent<LineRenderer>();
        lineRenderer.material = matHighlight;
        var colorEntity = GetColorEntityWithCurrentSelectionType(_entityParameter.type);
        // Colours are set only for these four types; any other type keeps the LineRenderer's
        // default colours.
        if (_entityParameter.type == EntityType.Line || _entityParameter.type == EntityType.Circle || _entityParameter.type == EntityType.Point || _entityParameter.type == EntityType.Curve)
        {
            lineRenderer.startColor = colorEntity;
            lineRenderer.endColor = colorEntity;
        }

        float width = Utils.GetDistanceFromCamera(goSelected.transform.position) / 1000;

        lineRenderer.startWidth = width;
        lineRenderer.endWidth = width;

        lineRenderer.useWorldSpace = false;
        lineRenderer.positionCount = _entityParameter.points.Count;
        // Points are drawn as one continuous strip, so the pairs, including the duplicated points,
        // join into a single line.
        lineRenderer.SetPositions(_entityParameter.points.ToArray());

        lineRenderer.enabled = true;
    }

    private Color _defaultCircleColor = new Color(0.5f, 1f, 1f);
    private Color _defaultLineColor = new Color(0f, 1, 0f);
    private Color _defaultCurveColor = new Color(0f, 0f, 1f);
    private Color _defaultSelectionColor = new Color(0, 1f, 0f); //#00FF00FF vert
    private Color _nonSelectableColor = new Color(1, 0f, 0f);
    /// <summary>
    /// In Default mode each type gets its own colour. A mode that matches the type gives green, and
    /// any other combination gives red: a Circle in StraightLine mode returns _nonSelectableColor.
    /// </summary>
    private Color GetColorEntityWithCurrentSelectionType(EntityType entityType)
    {
        switch (entityType)
        {
            case EntityType.Line:
                if (_selectionModeType == EdgeSelectionType.Default) return _defaultLineColor;
                else if (_selectionModeType == EdgeSelectionType.StraightLine) return _defaultSelectionColor;
                break;
            case EntityType.Circle:
                if (_selectionModeType == EdgeSelectionType.Default) return _defaultCircleColor;
                else if (_selectionModeType == EdgeSelectionType.Circle) return _defaultSelectionColor;
                break;
            case EntityType.Curve:
                if (_selectionModeType == EdgeSelectionType.Default) return _defaultCurveColor;
                else if (_selectionModeType == EdgeSelectionType.NonStraightLine) return _defaultSelectionColor;
                break;
        }

        return _nonSelectableColor;
    }

    public void DestroyEdgeHighlight()
    {
        if (goEdgeHighlight != null)
        {
            UnityEngine.Object.Destroy(goEdgeHighlight);
        }
    }

    /// <summary>
    /// Step in degrees between tessellated points for circles and ellipses.
    /// </summary>
    private float _defaultTesselation = 5f;
    /// <summary>
    /// Builds a rotation matrix from the three direction vectors. With no start and end points the
    /// whole 0 to 360 degree sweep is drawn; otherwise both angles are measured from the point at
    /// 360 degrees, and a negative direction sign mirrors the angles and swaps start and end.
    /// </summary>
    private static List<Vector3> GetPointsFromCirclePrameters(EdgeGltf item, float tesselation = 2)
    {
        List<Vector3> result = new List<Vector3>();
        Matrix4x4 m = new Matrix4x4(item._direction[0], item._direction[1], item._direction[2], Vector3.zero);
        bool inverse = false;
        float startAngle = 0;
        float endAngle = 360;
        if (item._startEndPoints != null)
        {
            Vector3 startRadiusVectorFromCenter = item._startEndPoints[0] - item._center;
            Vector3 endRadiusVectorFromCenter = item._startEndPoints[1] - item._center;

            Vector3 point1WithoutDirection = Utils.MoveToAngleWithDirection(item._center, 1, item._radiuses[0], m);
            Vector3 point2WithoutDirection = Utils.MoveToAngleWithDirection(item._center, 2, item._radiuses[0], m);

            Vector3 normal = Utils.NormaltoPlaneFrom3Points(item._center, item._startEndPoints[0], point1WithoutDirection);
            float directionSigned = Utils.AngleSigned(point1WithoutDirection - item._center, point2WithoutDirection - item._center, normal);
            startAngle = Utils.SignedAngleBetweenVector3(Utils.MoveToAngleWithDirection(item._center, 360, item._radiuses[0], m) - item._center, startRadiusVectorFromCenter, normal);
            endAngle = Utils.SignedAngleBetweenVector3(Utils.MoveToAngleWithDirection(item._center, 360, item._radiuses[0], m) - item._center, endRadiusVectorFromCenter, normal);
            inverse = directionSigned < 0;
            if (directionSigned < 0)
            {
                float tmp = startAngle;
                startAngle = endAngle;
                endAngle = tmp;
            }
        }
        float length = Mathf.Abs(endAngle - startAngle);
        // The step adds the fractional part of the sweep spread over its length: a 90.5 degree arc
        // gives 5 + 0.5 / 90.5, about 5.0055. A full 360 degree circle gives 5, so 72 steps
        // produce 144 points.
        float inc = tesselation + (length - (int)length) / length;
        // Arcs under 4 degrees return empty. A zero-length arc's inc is 0 / 0, but it returns here
        // before inc is used.
        if (IsEdgeException(startAngle, endAngle)) //if < 4 ! dont add 2 points defore
        {
            return result;
        }
        if (startAngle <= endAngle)
        {
            // Each step adds the pair (angle, angle + inc), so the last segment can overshoot
            // endAngle by up to one step.
            for (float angle = startAngle; angle < endAngle; angle += inc)
            {
                result.Add(Utils.MoveToAngleWithDirection(item._center, (inverse ? -1f : 1f) * angle, item._radiuses[0], m));
                result.Add(Utils.MoveToAngleWithDirection(item._center, (inverse ? -1f : 1f) * (angle + inc), item._radiuses[0], m));
            }
        }
        else
        {
            // Wrapping arc: start 350 and end 20 runs 350 to 360 and then 0 to 20.
            for (float angle = startAngle; angle < 360; angle += inc)
            {
                result.Add(Utils.MoveToAngleWithDirection(item._center, (inverse ? -1f : 1f) * angle, item._radiuses[0], m));
                result.Add(Utils.MoveToAngleWithDirection(item._center, (inverse ? -1f : 1f) * (angle + inc), item._radiuses[0], m));

            }
            for (float angle = 0; angle < endAngle; angle += inc)
            {
                result.Add(Utils.MoveToAngleWithDirection(item._center, (inverse ? -1f : 1f) * angle, item._radiuses[0], m));
                result.Add(Utils.MoveToAngleWithDirection(item._center, (inverse ? -1f : 1f) * (angle + inc), item._radiuses[0], m));
            }
        }

        return result;
    }

    /// <summary>
    /// Duplicates the interior points in place and returns the same list: A,B,C,D becomes
    /// A,B,B,C,C,D, three segment pairs.
    /// </summary>
    private static List<Vector3> GetPointsFromPolyline(List<Vector3> polylinePoints)
    {

        for (int i = 1; i < polylinePoints.Count - 1; i += 2)
        {
            polylinePoints.Insert(i + 1, polylinePoints[i]);
        }

        return polylinePoints;
    }

    /// <summary>
    /// Same sweep logic as the circle version, using the min and max radii.
    /// </summary>
    private static List<Vector3> GetPointsFromEllipsePrameters(EdgeGltf item, float tesselation = 2)
    {
        List<Vector3> result = new List<Vector3>();
        Matrix4x4 m = new Matrix4x4(item._direction[0], item._direction[1], item._direction[2], Vector3.zero);
        bool inverse = false;
        float startAngle = 0;
        float endAngle = 360;

        if (item._startEndPoints != null)
        {
            Vector3 startRadiusVectorFromCenter = item._startEndPoints[0] - item._center;
            Vector3 endRadiusVectorFromCenter = item._startEndPoints[1] - item._center;
            startAngle = Utils.AngleBetweenVector3(item._center, item._startEndPoints[0]);
            endAngle = Utils.AngleBetweenVector3(item._center, item._startEndPoints[1]);

            Vector3 point1WithoutDirection = Utils.MoveToAngleWithDirectionRadiusMinMax(item._center, 1, item._radiuses, m);
            Vector3 point2WithoutDirection = Utils.MoveToAngleWithDirectionRadiusMinMax(item._center, 2, item._radiuses, m);

            Vector3 normal = Utils.NormaltoPlaneFrom3Points(item._center, item._startEndPoints[0], point1WithoutDirection);
            float directionSigned = Utils.AngleSigned(point1WithoutDirection - item._center, point2WithoutDirection - item._center, normal);
            startAngle = Utils.SignedAngleBetweenVector3(Utils.MoveToAngleWithDirectionRadiusMinMax(item._center, 360, item._radiuses, m) - item._center, startRadiusVectorFromCenter, normal);
            endAngle = Utils.SignedAngleBetweenVector3(Utils.MoveToAngleWithDirectionRadiusMinMax(item._center, 360, item._radiuses, m) - item._center, endRadiusVectorFromCenter, normal);
            inverse = directionSigned < 0;
            if (directionSigned < 0)
            {
                float tmp = startAngle;

                startAngle = endAngle;
                endAngle = tmp;
            }
        }
        float length = Mathf.Abs(endAngle - startAngle);
        float inc = tesselation + (length - (int)length) / length;
        Vector3 startPoint = Utils.MoveToAngleWithDirectionRadiusMinMax(item._center, (inverse ? -1f : 1f) * startAngle, item._radiuses, m);
        // Returns empty when the point computed for startAngle matches neither stored endpoint, or
        // when the arc is under 4 degrees.
        if (item._startEndPoints != null)
        {
            if ((!Utils.IsSamePoint(startPoint, item._startEndPoints[0]) && !Utils.IsSamePoint(startPoint, item._startEndPoints[1]))
               || IsEdgeException(startAngle, endAngle)) //if < 4 ! dont add 2 points defore
            {
                return result;
            }
        }

        if (startAngle <= endAngle)
        {
            for (float angle = startAngle; angle < endAngle; angle += inc)
            {
                result.Add(Utils.MoveToAngleWithDirectionRadiusMinMax(item._center, (inverse ? -1f : 1f) * angle, item._radiuses, m));
                result.Add(Utils.MoveToAngleWithDirectionRadiusMinMax(item._center, (inverse ? -1f : 1f) * (angle + inc), item._radiuses, m));
            }
        }
        else
        {
            for (float angle = startAngle; angle < 360; angle += inc)
            {
                result.Add(Utils.MoveToAngleWithDirectionRadiusMinMax(item._center, (inverse ? -1f : 1f) * angle, item._radiuses, m));
                result.Add(Utils.MoveToAngleWithDirectionRadiusMinMax(item._center, (inverse ? -1f : 1f) * (angle + inc), item._radiuses, m));

            }
            for (float angle = 0; angle < endAngle; angle += inc)
            {
                result.Add(Utils.MoveToAngleWithDirectionRadiusMinMax(item._center, (inverse ? -1f : 1f) * angle, item._radiuses, m));
                result.Add(Utils.MoveToAngleWithDirectionRadiusMinMax(item._center, (inverse ? -1f : 1f) * (angle + inc), item._radiuses, m));
            }
        }
        return result;
    }

    /// <summary>
    /// Measures the sweep upward from start to end, wrapping at 360. Start 358 and end 1 give 1 +
    /// 360 - 358 = 3, which is true; start 0 and end 360 give 360, which is false.
    /// </summary>
    public static bool IsEdgeException(float startAngle, float endAngle)
    {
        float angle = Mathf.Abs(endAngle - startAngle);
        if (startAngle > endAngle)
        {
            angle = Mathf.Abs((endAngle + 360) - startAngle);
        }
        if (angle < 4)
        {
            return true;
        }
        return false;
    }
}
