/*
 * Draws a clip-plane cross section by setting global shader values and by disabling the colliders
 * that the cut removes. The public setters store axis, slider fraction, direction, slice-only flag
 * and override colour, then call UpdateCrossSection. It maps the fraction onto two extreme points
 * taken from the current model limits along the axis, padded by 2 units, and sends the plane
 * normal and point to the shaders. On an end-of-slider update it asks the controller to slice on
 * the plane; otherwise it removes any existing slicer. Colliders lying wholly inside the cut-away
 * box are disabled and kept in a static list, so reset and later updates can enable them again.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Service for the Cross section
/// </summary>
public class CrossSectionModule : MonoBehaviour
{
    protected bool _isInversed = false;
    /// <summary>
    /// Together with endSlider, this moves the shader section point to an end of the padded range,
    /// while the slicer still gets the slider position.
    /// </summary>
    protected bool _sliceOnly = false;
    protected Color? _overrideColor = null;

    /// <summary>
    /// Each nonzero component selects the limits used on that axis; UpdateCrossSection needs this
    /// to differ from zero on its first call, so that the min/max list gets filled.
    /// </summary>
    protected Vector3 _axis = new Vector3(1, 0, 0);
    /// <summary>
    /// A fraction from 0 to 1 between the min and max extreme points; 0.5 is the midpoint.
    /// </summary>
    protected float _sliderPosition = 0.5f;
    protected Vector3 _finalPosition = Vector3.zero;
    protected Vector3 _startPosition = Vector3.zero;
    /// <summary>
    /// Holds exactly two entries, min then max, once UpdateModelLimitsAndExtremePointForAxis has
    /// run.
    /// </summary>
    protected List<Vector3> _minMaxModelsLimits = new List<Vector3>();
    /// <summary>
    /// The axis the current limits were computed for; zero means none have been computed yet.
    /// </summary>
    protected Vector3 _axisModelLimits = Vector3.zero;

    protected bool _isModuleActive = false;
    protected bool _isCrossSectionEnable = false;

    /// <summary>
    /// Static, so every instance shares the same record of disabled colliders.
    /// </summary>
    private static List<Collider> _disabledColliders = new List<Collider>();

    public bool IsModuleActive => _isModuleActive;
    public bool IsCrossSectionEnable => _isCrossSectionEnable;

    /// <summary>
    /// Start the Module
    /// </summary>
    public virtual void SetActive(bool active)
    {
        _isModuleActive = active;
    }

    /// <summary>
    /// Stop the Cross Section Module and remove all Cross Section from the scene
    /// </summary>
    public void ResetAndDisableCrossSectionModule()
    {
        // Resetting _axisModelLimits to zero forces a new limit computation on the next update and
        // makes GetUpdatedCurrentCrossSectionPositionWithUpdatedCurrentLimits return 0.
        Shader.DisableKeyword("CLIP_PLANE");
        _axis = new Vector3(1, 0, 0);
        _sliderPosition = 0.5f;
        _isInversed = false;
        _axisModelLimits = Vector3.zero;
        ReenableAllDisabledColliers();
        _isCrossSectionEnable = false;
    }

    /// <summary>
    /// Set the cross Section
    /// </summary>
    public void SetCrossSectionValue(Vector3 axis, float sliderPosition, bool isInversed, bool sliceOnly,
        Color? color, bool endSlider)
    {
        _sliceOnly = sliceOnly;
        _axis = axis;
        _sliderPosition = sliderPosition;
        _isInversed = isInversed;
        _overrideColor = color;
        // endSlider true performs the slice; false only moves the clip plane and removes any
        // existing slicer.
        UpdateCrossSection(endSlider);
    }


    /// <summary>
    /// Change crossSection axis
    /// </summary>
    public void ChangeCrossSectionAxis(Vector3 axis)
    {
        _axis = axis;

        UpdateCrossSection(true);
    }

    /// <summary>
    /// Change crossSection slider position
    /// </summary>
    protected void ChangeCrossSectionSliderValue(float sliderPosition, bool endSlider = true)
    {
        _sliderPosition = sliderPosition;

        UpdateCrossSection(endSlider);
    }

    /// <summary>
    /// Change crossSection direction
    /// </summary>
    public void ChangeCrossSectionInverse()
    {
        _isInversed = !_isInversed;

        UpdateCrossSection(true);
    }

    /// <summary>
    /// Update X, Y, Z Axis
    /// </summary>
    protected void UpdateCrossSection(bool endSlider = false)
    {
        // Limits are computed again only when the axis changes, not on every slider move.
        if (_axisModelLimits != _axis)
        {
            UpdateModelLimitsAndExtremePointForAxis(_axis);
            _axisModelLimits = _axis;
        }

        // Example: min (-12,0,0), max (12,0,0), slider 0.25 gives (-6,0,0).
        _finalPosition = Vector3.Lerp(_minMaxModelsLimits[0], _minMaxModelsLimits[1], _sliderPosition);
        var finalPositionVector3 = _finalPosition;
        // The start is the extreme point opposite the side the normal faces, max when not inversed
        // and min when inversed.
        _startPosition = _isInversed ? _minMaxModelsLimits[0] : _minMaxModelsLimits[1];

        if (_sliceOnly & endSlider)
        {
            _finalPosition = _isInversed ? _minMaxModelsLimits[1] : _minMaxModelsLimits[0];
            _startPosition = _isInversed ? _minMaxModelsLimits[0] : _minMaxModelsLimits[1];
        }

        float finalInverse = _isInversed ? -1 : 1;

        Shader.EnableKeyword("CLIP_PLANE");
        Shader.SetGlobalFloat("_BackfaceExtrusion", 0);
        // Inversion flips the plane normal, e.g. axis (1,0,0) becomes (-1,0,0).
        Vector3 planeNormalSorted = finalInverse * _axis;
        Shader.SetGlobalVector("_SectionPlane", planeNormalSorted);
        Shader.SetGlobalVector("_SectionPoint", _finalPosition);

        Shader.SetGlobalFloat("_useOverrideColor", _overrideColor != null ? 1 : 0);
        if (_overrideColor != null)
        {
            Shader.SetGlobalColor("_OverrideColor", (Color) _overrideColor);
        }

        // The slicer gets the slider position saved before any slice-only change.
        if (endSlider)
        {
            AbstractControler.AbstractInstance.SliceOnPlane(finalPositionVector3, planeNormalSorted, true,
                _overrideColor);
        }
        else
        {
            AbstractControler.AbstractInstance.StopSlicerModuleAndRemoveExistingSlicer();
        }

        UpdateCollidersObjects();
        _isCrossSectionEnable = true;
    }

    /// <summary>
    /// Update _minMaxModelsLimits limits list
    /// </summary>
    private void UpdateModelLimitsAndExtremePointForAxis(Vector3 axis)
    {
        // Recorded colliders are enabled while the limits are recalculated and then disabled
        // again, so the recorded set stays the same.
        ReenableAllDisabledColliers();
        ModelLimits.RecalculateLimits();
        _minMaxModelsLimits = GetExtremePointsLimitFromAxis(axis);
        DisableAllDisabledColliersList();
    }

    /// <summary>
    /// Get Extreme Points from Axis
    /// </summary>
    private List<Vector3> GetExtremePointsLimitFromAxis(Vector3 axis)
    {
        ModelLimits limits = AbstractControler.AbstractInstance.GetCurrentModelLimits();
        // Example: axis (1,0,0), PanXmin -10, PanXmax 10 gives min (-12,0,0) and max (12,0,0);
        // components of axes that are not selected stay 0.
        var min = new Vector3(axis.x != 0 ? limits.GetPanXmin() - 2 : 0, axis.y != 0 ? limits.GetPanYmin() - 2 : 0,
            axis.z != 0 ? limits.GetPanZmin() - 2 : 0);
        var max = new Vector3(axis.x != 0 ? limits.GetPanXmax() + 2 : 0, axis.y != 0 ? limits.GetPanYmax() + 2 : 0,
            axis.z != 0 ? limits.GetPanZmax() + 2 : 0);
        var list = new List<Vector3>();
        list.Add(min);
        list.Add(max);
        return list;
    }

    /// <summary>
    /// Update the cross section position to match current limit boundaries.
    /// Returns the updated position.
    /// </summary>
    public float GetUpdatedCurrentCrossSectionPositionWithUpdatedCurrentLimits()
    {
        float sliderPosition = 0;
        if (_axisModelLimits != Vector3.zero)
        {
            // The plane's world position is kept while the limits change: it is taken from the old
            // range, turned back into a fraction of the new range and clamped to 0..1, so a plane
            // now outside the model snaps to an end.
            var planePosition = Vector3.Lerp(_minMaxModelsLimits[0], _minMaxModelsLimits[1], _sliderPosition);
            UpdateModelLimitsAndExtremePointForAxis(_axisModelLimits);
            sliderPosition = Utils.InverseLerp(_minMaxModelsLimits[0], _minMaxModelsLimits[1], planePosition);
            sliderPosition = Mathf.Clamp(sliderPosition, 0, 1);
            _sliderPosition = sliderPosition;
            UpdateCrossSection(true);
        }

        return sliderPosition;
    }

    /// <summary>
    /// Update all colider in scene to deactivate and reactivate them
    /// </summary>
    private void UpdateCollidersObjects()
    {
        // Colliders the alpha check leaves disabled are dropped from the list as well.
        if (_disabledColliders.Count > 0)
        {
            ReenableAllDisabledColliers(true);
            _disabledColliders.Clear();
        }

        var limits = AbstractControler.AbstractInstance.GetCurrentModelLimits();

        // The box spans from start to final position along the axis.
        Vector3 center = _startPosition + (_finalPosition - _startPosition) / 2;
        // Across the axis, the box is twice the model span plus 1 so that it covers the whole
        // model, e.g. an X span of 20 gives 42; along the axis it is the distance between start
        // and final.
        Vector3 extents = new Vector3(
            _axis.x == 0 ? (Mathf.Abs(limits.GetPanXmin() - limits.GetPanXmax()) + 1) * 2 : Mathf.Abs((_finalPosition - _startPosition).x),
            _axis.y == 0 ? (Mathf.Abs(limits.GetPanYmin() - limits.GetPanYmax()) + 1) * 2 : Mathf.Abs((_finalPosition - _startPosition).y),
            _axis.z == 0 ? (Mathf.Abs(limits.GetPanZmin() - limits.GetPanZmax()) + 1) * 2 : Mathf.Abs((_finalPosition - _startPosition).z)
        );
        var bounds = new Bounds(center, extents);
        // OverlapBox takes half extents, and it checks all layers but skips triggers.
        var overlaps = Physics.OverlapBox(center, extents / 2, Quaternion.Euler(_axis),
            ~0, QueryTriggerInteraction.Ignore);
        foreach (var c in overlaps)
        {
            // Only colliders whose bounds lie fully inside the box are disabled; colliders the
            // plane cuts through stay enabled.
            if (IsinsideCrossSection(c, bounds))
            {
                _disabledColliders.Add(c);
                c.enabled = false;
            }
        }
    }

    /// <summary>
    /// Check if the collider is inside the cross section
    /// </summary>
    private bool IsinsideCrossSection(Collider colliderToTest, Bounds bounds)
    {
        return bounds.Contains(colliderToTest.bounds.min) && bounds.Contains(colliderToTest.bounds.max);
    }

    /// <summary>
    /// Reenable all colliders in the list
    /// </summary>
    /// <param name="checkAlpha">Apply checkAlpha on reenable to minimize raycast unneccessary detection for hidden objects</param>
    private void ReenableAllDisabledColliers(bool checkAlpha = false)
    {
        if (_disabledColliders.Count > 0)
        {
            for (var i = 0; i < _disabledColliders.Count; i++)
            {
                if (_disabledColliders[i] != null)
                {
                    // Only UpdateCollidersObjects passes checkAlpha; reset and limit recalculation
                    // enable colliders without it.
                    if (checkAlpha) //only renable if visible
                    {
                        var meshRendered = _disabledColliders[i].GetComponent<MeshRenderer>();
                        if (meshRendered != null)
                        {
                            // A renderer keeps its collider disabled only if every material is in
                            // mode 2 with alpha 0; colliders without a MeshRenderer are always
                            // reenabled.
                            if (meshRendered.materials.ToList().Exists(mat =>
                                mat.GetFloat("_Mode") != 2.0f ||
                                mat.GetFloat("_Mode") == 2.0f && mat.color.a != 0))
                            {
                                _disabledColliders[i].enabled = true;
                            }
                        }
                        else
                        {
                            _disabledColliders[i].enabled = true;
                        }
                    }
                    else
                    {
                        _disabledColliders[i].enabled = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Disable Colliders from the list
    /// </summary>
    private void DisableAllDisabledColliersList()
    {
        if (_disabledColliders.Count > 0)
        {
            // The colliders stay in the list, so a later reset or update can enable them again.
            for (var i = 0; i < _disabledColliders.Count; i++)
            {
                if (_disabledColliders[i] != null)
                {
                    _disabledColliders[i].enabled = false;
                }
            }
        }
    }
}
