/*
 * Builds cross-section, exploded-view, ruler and annotation animations, plays them on the current
 * page through ControlerExternalViewer, and reads back parameters of animations already on that
 * page. Each play path freezes camera rendering, then replaces or appends the animation, then asks
 * for rendering to resume one frame later. Cross-section generation shares two fields that cache
 * the min/max extreme points for the last axis used. The cache is refreshed when the axis changes,
 * when it is reset, or when parameters are read back. The three small types at the end copy values
 * out of existing animations for callers.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationExternalViewerManager
{
    /// <summary>
    /// Axis for which _minMaxModelsLimitsForCrossectionAxis was last computed. Zero means nothing
    /// is cached, so the next generation with a nonzero axis recomputes the limits.
    /// </summary>
    Vector3 _currentAxisModelLimitsCrossSection = Vector3.zero;
    /// <summary>
    /// After UpdateModelLimitsAndExtremePointForAxis it holds exactly two points: [0] the min
    /// extreme point and [1] the max extreme point along the cached axis.
    /// </summary>
    List<Vector3> _minMaxModelsLimitsForCrossectionAxis = new List<Vector3>();

    public void ResetCrossSectionLimits()
    {
        // Clearing the cached axis makes the next GenerateCrossSectionAnimation recompute limits
        // even for the same nonzero axis, picking up model changes.
        _currentAxisModelLimitsCrossSection = Vector3.zero;
    }
    /// <summary>
    /// Duration given to every animation generated here.
    /// </summary>
    float _defaultDuration = 1f;

    /// <summary>
    /// With replaceExisitingAnimation true, the controller replaces the existing animation and
    /// receives revertCurrentAnimations. With false, the animation is appended and the revert flag
    /// is not passed on. Rendering is frozen around either call and released one frame later.
    /// </summary>
    private void AddNewAndPlayAnimations(ModelScene3DAnimation animation, bool replaceExisitingAnimation = true, bool revertCurrentAnimations = true)
    {
        CameraManager.Instance.FreezeCamRender();
        if (replaceExisitingAnimation)
        {
            ControlerExternalViewer.Instance.ReplaceAndPlayExistingAnimationInCurrentPage(animation, revertCurrentAnimations);
        }
        else
        {
            ControlerExternalViewer.Instance.AddAnimationsAndPlayCurrentPage(animation);
        }
        CameraManager.Instance.UnFreezeCamRenderAfterOneFrame();
    }

    /// <summary>
    /// Same freeze/unfreeze wrapping, but the controller replaces the animation at the given page
    /// index.
    /// </summary>
    private void ReplaceWhithIndAndPlayAnimations(ModelScene3DAnimation animation, int indexAnimationToReplaceWith, bool revertCurrentAnimations = true)
    {
        CameraManager.Instance.FreezeCamRender();
        ControlerExternalViewer.Instance.ReplaceAtIndexAndPlayExistingAnimationInCurrentPage(animation, indexAnimationToReplaceWith, revertCurrentAnimations);
        CameraManager.Instance.UnFreezeCamRenderAfterOneFrame();
    }

    #region CrossSection

    /// <summary>
    /// Cross-section animations already on the page are reverted here, so the replace call below
    /// passes revertCurrentAnimations false. resetLimits forces the cached extreme points to be
    /// recomputed.
    /// </summary>
    public void GenerateAndPlayCrossSectionAnimation(Vector3 axis, float positionSlider, bool isInversed, Color? colorSection, bool sectionOnly, bool endSlicer, bool resetLimits = false)
    {
        if (resetLimits)
        {
            ResetCrossSectionLimits();
        }
        CameraManager.Instance.FreezeCamRender();
        ControlerExternalViewer.Instance.RevertAnimationsOfTypeInCurrentPage(AnimationType.CrossSection);
        var anim = GenerateCrossSectionAnimation(axis, positionSlider, isInversed, colorSection, sectionOnly, endSlicer);
        AddNewAndPlayAnimations(anim, true, false);
    }

    private ModelScene3DAnimation GenerateCrossSectionAnimation(Vector3 axis, float positionSlider, bool isInversed, Color? colorSection, bool sectionOnly, bool endSlicer)
    {
        var anim = new ModelScene3DCrossSectionAnimation();
        anim.m_delay = 0;

        anim.m_duration = _defaultDuration;
        // Sign flips with isInversed. For example, axis (1,0,0) gives forward (-1,0,0) when not
        // inversed and (1,0,0) when inversed.
        anim.m_forwardAxis = ((isInversed ? 1 : -1) * axis);

        // Limits are recomputed only when the axis differs from the cached one. Otherwise the
        // cached points are reused.
        if (_currentAxisModelLimitsCrossSection != axis)
        {
            UpdateModelLimitsAndExtremePointForAxis(axis);
            _currentAxisModelLimitsCrossSection = axis;
        }

        // positionSlider interpolates between the extreme points, and Vector3.Lerp clamps it to
        // 0..1. Example: axis (0,1,0) with Y pan limits 0..10 gives min (0,-2,0) and max (0,12,0),
        // and a slider of 0.5 gives (0,5,0).
        Vector3 endPosition = Vector3.Lerp(_minMaxModelsLimitsForCrossectionAxis[0], _minMaxModelsLimitsForCrossectionAxis[1], positionSlider);

        // The non-short-circuit & gives the same result as && on bools. When both flags are set,
        // the start flips to the opposite extreme from the default. The default starts at min when
        // not inversed and at max when inversed.
        if (endSlicer & sectionOnly)
        {
            anim.m_startPosition = isInversed ? _minMaxModelsLimitsForCrossectionAxis[0] : _minMaxModelsLimitsForCrossectionAxis[1];
        }
        else
        {
            anim.m_startPosition = isInversed ? _minMaxModelsLimitsForCrossectionAxis[1] : _minMaxModelsLimitsForCrossectionAxis[0];
        }
        anim.m_finalPosition = endPosition;
        anim.m_isInversed = isInversed;

        anim.m_sectionColorEnable = colorSection.HasValue;
        // A null color is stored as black, and m_sectionColorEnable stays false so it is not
        // applied.
        anim.m_sectionColor = colorSection ==null ? Color.black : (Color)colorSection;
        anim.m_sectionOnly = sectionOnly;
        anim.m_forceGenerateSliceAfterAnim = endSlicer;
        return anim;
    }

    /// <summary>
    /// Global model limits are recalculated before the extreme points are read from the current
    /// limits.
    /// </summary>
    void UpdateModelLimitsAndExtremePointForAxis(Vector3 axis) {
        ModelLimits.RecalculateLimits();
        _minMaxModelsLimitsForCrossectionAxis = GetExtremePointsLimitFromAxis(axis);
    }

    List<Vector3> GetExtremePointsLimitFromAxis(Vector3 axis)
    {
        ModelLimits modelLimits = AbstractControler.AbstractInstance.GetCurrentModelLimits();

        // A component with exact value 0 in the axis yields 0. Any other value, negative included,
        // takes the pan minimum minus a margin of 2. Example: axis (0,0,1) with Zmin 3 gives
        // (0,0,1).
        Vector3 extremePointMin = new Vector3(axis.x == 0 ? 0 : modelLimits.GetPanXmin() - 2, axis.y == 0 ? 0 : modelLimits.GetPanYmin() - 2, axis.z == 0 ? 0 : modelLimits.GetPanZmin() - 2);
        // Mirrors the min point, using pan maxima plus the same margin of 2.
        Vector3 extremePointMax = new Vector3(axis.x == 0 ? 0 : modelLimits.GetPanXmax() + 2, axis.y == 0 ? 0 : modelLimits.GetPanYmax() + 2, axis.z == 0 ? 0 : modelLimits.GetPanZmax() + 2);
        
        var list = new List<Vector3>();
        list.Add(extremePointMin);
        list.Add(extremePointMax);
        return list;
    }

    /// <summary>
    /// Returns null when the page has no cross-section animation. With several, it logs an error
    /// and uses the first. The initializer replaces the constructor's default slider of 0.5 with
    /// the position recomputed against the current limits.
    /// </summary>
    public CrossSectionParameters GetCrossSectionParametersFromAnimation()
    {
        var crossSetionAnimsList = ControlerExternalViewer.Instance.GetAllAnimationsOfTypeInCurrentPage(AnimationType.CrossSection);
        if (crossSetionAnimsList.Count == 0)
        {
            return null;
        }
        else if(crossSetionAnimsList.Count > 1)
        {
            Debug.LogError("More than one cross section animation, should not happened !!!");
        }
        return new CrossSectionParameters((ModelScene3DCrossSectionAnimation)crossSetionAnimsList[0])
        {
            _positionSlider = GetUpdatedCurrentCrossSectionPositionWithUpdatedCurrentLimits(((ModelScene3DCrossSectionAnimation)crossSetionAnimsList[0]).m_forwardAxis,
            ((ModelScene3DCrossSectionAnimation)crossSetionAnimsList[0]).m_finalPosition)
        };
    }

    /// <summary>
    /// The stored forward axis may be the negated axis. Only zero versus nonzero components affect
    /// the extreme points, so the min/max come out the same. The result is clamped to 0..1 so it
    /// can be used as a slider value.
    /// </summary>
    float GetUpdatedCurrentCrossSectionPositionWithUpdatedCurrentLimits(Vector3 axisCrossSectionAnim, Vector3 positionCrossSection)
    {
        // This also overwrites the cached extreme points, so the cached axis is updated to match.
        UpdateModelLimitsAndExtremePointForAxis(axisCrossSectionAnim);
        _currentAxisModelLimitsCrossSection = axisCrossSectionAnim;
        return Mathf.Clamp(Utils.InverseLerp(_minMaxModelsLimitsForCrossectionAxis[0], _minMaxModelsLimitsForCrossectionAxis[1], positionCrossSection), 0f, 1f);
    }

    #endregion

    #region Exploded View

    /// <summary>
    /// Assembly transforms are reset before generation, so the bounds read in SetExplodedAnimation
    /// reflect the state after that reset.
    /// </summary>
    public void GenerateAndPlayExplodedViewAnimation(GameObject target, Vector3 axis, float factor, int level = -1)
    {
        CameraManager.Instance.FreezeCamRender();
        ControlerExternalViewer.Instance.ResetTransformAssembly();
        var anim = GenerateExplodedViewAnimation(target, axis, factor, level);
        AddNewAndPlayAnimations(anim, true, false);
    }

    private ModelScene3DAnimation GenerateExplodedViewAnimation(GameObject target, Vector3 axis, float factor, int level = -1)
    {
        var anim = new ModelScene3DExplodedViewAnimation();
        anim.m_fullNameGameObject = AbstractControler.AbstractInstance.GetObject3DElementRecursiveNameForGameObject(target);
        anim.m_GameObject = target;
        anim.m_delay = 0;
        anim.m_duration = _defaultDuration;
        anim.m_distance = factor;
        anim.m_levelImpacted = level;

        var listgameObjectsToSetAnim = new List<GameObject>();
        // Collects the target and its descendants down to level, with -1 meaning unlimited depth.
        GetChildrenGameObjectForMaxLevel(ref listgameObjectsToSetAnim, target.transform, level);

        foreach (var gameObj in listgameObjectsToSetAnim)
        {
            SetExplodedAnimation(ref anim, target.transform.position, gameObj, factor, axis);
        }

        return anim;
    }

    /// <summary>
    /// Depth-limited walk. -1 recurses without limit. 0 checks only the node itself. 1 also checks
    /// direct children, and so on. A node is added only if it has a MeshRenderer and neither
    /// excluded tag. Children tagged Edge or AnimationObject are skipped along with their whole
    /// subtrees. Negative levels other than -1 stop after the node itself.
    /// </summary>
    private void GetChildrenGameObjectForMaxLevel(ref List<GameObject> results, Transform node, int levelMax)
    {
        if (node.GetComponent<MeshRenderer>() != null && !node.CompareTag("Edge") && !node.CompareTag("AnimationObject"))
        {
            results.Add(node.gameObject);
        }
        if (levelMax > 0 || levelMax == -1)
        {
            int childrenCount = node.childCount;
            if (childrenCount > 0)
            {
                for (int i = 0; i < childrenCount; i++)
                {
                    if (!node.GetChild(i).gameObject.CompareTag("Edge") && !node.GetChild(i).gameObject.CompareTag("AnimationObject"))
                    {
                        GetChildrenGameObjectForMaxLevel(ref results, node.GetChild(i), levelMax == -1 ? levelMax : levelMax - 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Appends one entry per object to four parallel lists, so index i refers to the same object in
    /// each of them.
    /// </summary>
    private void SetExplodedAnimation(ref ModelScene3DExplodedViewAnimation anim, Vector3 centerPosition, GameObject objToAnim, float factor, Vector3 axis)
    {
        Vector3 sceneViewCenter = centerPosition;
        Bounds bounds = new Bounds();

        // Objects collected by GetChildrenGameObjectForMaxLevel always have a MeshRenderer, so
        // this branch is the one taken from GenerateExplodedViewAnimation.
        if (objToAnim.GetComponent<MeshRenderer>())
        {
            bounds = objToAnim.GetComponent<MeshRenderer>().bounds;
        }
        else
        {
            bounds = Utils.GetBoundsForGameobjectAndItChildren(objToAnim);
        }
        // Offset of the object's bounds center from the target's position, which serves as the
        // explosion center.
        Vector3 defaultCenter = bounds.center - sceneViewCenter;

        // Only axis components equal to exactly 1 contribute, so a component of -1 gives no
        // movement on that axis.
        Vector3 translationToApply = new Vector3(axis.x == 1 ? ((bounds.center.x - sceneViewCenter.x) * factor) : 0,
           axis.y == 1 ? ((bounds.center.y - sceneViewCenter.y) * factor) : 0,
           axis.z == 1 ? ((bounds.center.z - sceneViewCenter.z) * factor) : 0);

        // Example: offset (2,1,0), axis (1,0,0), factor 3. Translation (6,0,0) minus offset
        // (2,1,0) gives (4,-1,0), rounded to 0.00001.
        Vector3 boundcenter = Utils.RoundVector3(translationToApply - defaultCenter, .00001);

        anim.m_values.Add(boundcenter.magnitude);
        // The direction is stored in the object's local space while its length is stored
        // separately in m_values. A zero vector normalizes to zero.
        anim.m_axisLocal.Add(objToAnim.transform.InverseTransformDirection(boundcenter.normalized));
        anim.m_fullNameGameObjects.Add(Utils.GetRecursiveNamePath(objToAnim));
        anim.m_gameObjects.Add(objToAnim.gameObject);
    }

    /// <summary>
    /// Returns null when no exploded animation exists. With several, it logs an error and reads
    /// only the first.
    /// </summary>
    public ExplodedViewParameters GetExplodedViewParametersFromAnimation()
    {
        var explodedAnimsList = ControlerExternalViewer.Instance.GetAllAnimationsOfTypeInCurrentPage(AnimationType.Exploded);
        if (explodedAnimsList.Count == 0)
        {
            return null;
        }
        else if (explodedAnimsList.Count > 1)
        {
            Debug.LogError("More than one exploded view animation, should not happened !!!");
        }
        return new ExplodedViewParameters((ModelScene3DExplodedViewAnimation)explodedAnimsList[0]);
    }
    

    #endregion
    #region Ruler

    /// <summary>
    /// Rulers are appended rather than replacing, so several can coexist on a page.
    /// </summary>
    public void GenerateAndPlayRulerAnimation(GameObject firstObject, Vector3 firstObjectLocalPosition,
        GameObject secondObject, Vector3 secondObjectLocalPosition, Vector3? orientationLocal = null,
        RulerPreview.RulerType rulerType = RulerPreview.RulerType.BetweenPoints, float distance = -1f, 
        Vector3? shiftGlobalPosition = null, List<Vector3> curvePointsLocalPosition = null)
    {
        var anim = GenerateRulerAnimation(firstObject, firstObjectLocalPosition, secondObject,
        secondObjectLocalPosition, orientationLocal, rulerType, distance, shiftGlobalPosition, curvePointsLocalPosition);
        AddNewAndPlayAnimations(anim, false, false);
    }

    ModelScene3DAnimation GenerateRulerAnimation(GameObject firstObject, Vector3 firstObjectLocalPosition, 
        GameObject secondObject, Vector3 secondObjectLocalPosition, Vector3? orientationLocal = null, 
        RulerPreview.RulerType rulerType = RulerPreview.RulerType.BetweenPoints, float distance = -1f, 
        Vector3? shiftGlobalPosition = null, List<Vector3> curvePointsLocalPosition = null)
    {
        var animation = new ModelScene3DRulerAnimation();
        animation.m_delay = 0;
        animation.m_duration = _defaultDuration;

        animation.m_GameObject = firstObject;
        animation.m_fullNameGameObject = AbstractControler.AbstractInstance.GetObject3DElementRecursiveNameForGameObject(firstObject);
        animation.m_lineStartPoint = firstObjectLocalPosition;
        animation.m_SecondGameObject = secondObject;
        animation.m_fullNameSecondGameObject = AbstractControler.AbstractInstance.GetObject3DElementRecursiveNameForGameObject(secondObject);
        animation.m_secondLineStartPoint = secondObjectLocalPosition;
        // A missing orientation or shift becomes the zero vector.
        animation.m_LocalOrientation = orientationLocal.HasValue ? orientationLocal.Value : Vector3.zero;
        animation.m_rulerType = rulerType;
        animation.m_distance = distance;
        animation.m_shift = shiftGlobalPosition.HasValue ? shiftGlobalPosition.Value : Vector3.zero;

        animation.m_curvePoints = curvePointsLocalPosition;

        return animation;
    }

    /// <summary>
    /// Produces one entry per ruler animation, in page order. A second object name is reported only
    /// for the two between-points types, and only when that object is non-null. Otherwise it is
    /// null.
    /// </summary>
    public List<RulerParameters> GetRulersParametersFromAnimations()
    {
        var listRulerAnimations = ControlerExternalViewer.Instance.GetAllAnimationsOfTypeInCurrentPage(AnimationType.Ruler);
        var returnList = new List<RulerParameters>();
        foreach (var elem in listRulerAnimations)
        {
            var animRuler = (ModelScene3DRulerAnimation)elem;
            if(animRuler.m_rulerType == RulerPreview.RulerType.BetweenPoints || animRuler.m_rulerType == RulerPreview.RulerType.BetweenPoints3Axis)
            {
                returnList.Add(new RulerParameters(animRuler.m_GameObject.name, animRuler.m_SecondGameObject != null? animRuler.m_SecondGameObject.name : null, animRuler.m_rulerType));
            }
            else
            {
                returnList.Add(new RulerParameters(animRuler.m_GameObject.name, null, animRuler.m_rulerType));
            }
        }
        return returnList;
    }
    #endregion

    #region Annotation

    public void GenerateAndPlayAnnotationAnimation(GameObject target, Vector3 startPoint, Vector3 endPoint,
        string message, Color backgroundColor, string creatorName, double creationTime, string updatorName = null, long updateTime = -1, int replaceExistingAnimationIndex = -1)
    {
        var anim = GenerateAnnotationAnimation(target, startPoint, endPoint, message, backgroundColor, creatorName, creationTime, updatorName, updateTime);
        // -1 means append. The new annotation is then selected as the last index of the page's
        // annotation list. Any other value replaces the annotation at that index, with the default
        // revert of current animations.
        if (replaceExistingAnimationIndex == -1)
        {
            AddNewAndPlayAnimations(anim, false, false);
            ViewExternalViewer.Instance.ForceSelectAnnotationIndex(ControlerExternalViewer.Instance.GetAllAnimationsOfTypeInCurrentPage(AnimationType.Annotation).Count - 1);
            ViewExternalViewer.Instance.SelectAnnotationIndexForFooterAnnotation();
        }
        else
        {
            ReplaceWhithIndAndPlayAnimations(anim, replaceExistingAnimationIndex);
        }

    }

    ModelScene3DAnimation GenerateAnnotationAnimation(GameObject target, Vector3 startPoint, Vector3 endPoint,
        string message, Color backgroundColor, string creatorName, double creationTime, string updatorName = null, double updateTime = -1)
    {
        var anim = new ModelScene3DAnnotationAnimation();
        anim.m_delay = 0;
        anim.m_duration = _defaultDuration;
        anim.m_backgroundColor = backgroundColor;
        anim.m_fullNameGameObject = AbstractControler.AbstractInstance.GetObject3DElementRecursiveNameForGameObject(target);
        anim.m_GameObject = target;
        anim.m_lineStartPoint = startPoint;
        anim.m_lineEndPoint = endPoint;
        anim.m_message = message;
        anim.m_creationDate = creationTime;
        anim.m_creatorName = creatorName;
        // An update time of -1 means never updated, so the last update date and name fall back to
        // the creation date and creator.
        anim.m_lastUpdateDate = updateTime == -1 ? creationTime : updateTime;
        anim.m_lastUpdateName = updatorName == null ? creatorName : updatorName;

        return anim;
    }

    /// <summary>
    /// Each entry is a two-element list: [object name, message], in page order.
    /// </summary>
    public List<List<string>> GetAnnotationsNameList()
    {
        var list = new List<List<string>>();
        foreach (var elem in ControlerExternalViewer.Instance.GetAllAnimationsOfTypeInCurrentPage(AnimationType.Annotation))
        {
            var annotation = (ModelScene3DAnnotationAnimation)elem;
            list.Add(new List<string>() { annotation.m_GameObject.name, annotation.m_message });
        }

        return list;
    }

    #endregion
    #region TransformSetters

    /// <summary>
    /// Setters with a null gameobject are logged and skipped, so the list can be shorter than the
    /// setter count.
    /// </summary>
    public List<string> GetTransformSettersNameList()
    {
        var list = new List<string>();
        foreach (var elem in ControlerExternalViewer.Instance.GetAllTransfromSettersInCurrentPage())
        {
            if (elem._gameobject != null)
            {
                list.Add(elem._gameobject.name);
            }
            else
            {
                Debug.LogWarning("Setter with null gameobject, should not happened, check");
            }
        }
        return list;
    }


    #endregion
}
/// <summary>
/// Axis flags are true for any nonzero component of the stored forward axis, so the sign is lost.
/// Direction is carried by _isInversed instead.
/// </summary>
public class CrossSectionParameters
{
    public bool _axisX, _axisY, _axisZ;
    public float _positionSlider;
    public bool _isInversed;
    public Color? _colorSection;
    public bool _sectionOnly;
    public CrossSectionParameters(ModelScene3DCrossSectionAnimation anim)
    {
        _axisX = anim.m_forwardAxis.x != 0;
        _axisY = anim.m_forwardAxis.y != 0;
        _axisZ = anim.m_forwardAxis.z != 0;
        _isInversed = anim.m_isInversed;
        // A disabled section color comes back as null rather than the stored black.
        _colorSection = anim.m_sectionColorEnable ? anim.m_sectionColor : (Color?)null;
        _sectionOnly = anim.m_sectionOnly;
        // Placeholder value that GetCrossSectionParametersFromAnimation overwrites with the
        // position recomputed from the current limits.
        _positionSlider = 0.5f; 
    }
}

/// <summary>
/// Copies the stored distance factor and depth level, where -1 means unlimited depth as in
/// GetChildrenGameObjectForMaxLevel.
/// </summary>
public class ExplodedViewParameters
{
    public int _levelImpacted;
    public float _distance;
    public ExplodedViewParameters (ModelScene3DExplodedViewAnimation anim)
    {
        _distance = anim.m_distance;
        _levelImpacted = anim.m_levelImpacted;
    }
}

/// <summary>
/// _secondObjectName is null for ruler types other than the two between-points types, or when no
/// second object is set.
/// </summary>
public struct RulerParameters
{
    public string _firstObjectName;
    public string _secondObjectName;
    public RulerPreview.RulerType _type;
    public RulerParameters(string firstObjectName, string secondObjectName, RulerPreview.RulerType type)
    {
        _firstObjectName = firstObjectName;
        _secondObjectName = secondObjectName;
        _type = type;
    }
}
