/*
 * Base MonoBehaviour for a player model: it owns the loaded scene description (`m_scene`) and
 * exposes player-facing operations on it. Identity ids are read from and written to the
 * `GlobalModelManager` singleton rather than stored here. Animation calls are forwarded to the
 * scene and do nothing when no scene is loaded, while the POI-changing methods dereference
 * `m_scene` directly, so a scene must be built first, by `CreateNewDefaultState` or by a subclass.
 * `UpdateModelSceneData` records editor changes (delete, material, mask) as per-POI object entries
 * and material animations. `OnDestroy` runs `ResetAll` before dropping the scene references.
 */
using UnityEngine;

/// <summary>
/// Abstract Model implement shared public propertys and methods of player Model
/// </summary>
public abstract class AbstractModel : MonoBehaviour
{
    /// <summary>
    /// Stays null until `CreateNewDefaultState` or a subclass assigns `m_scene`.
    /// </summary>
    public ModelScene Scene { get { return m_scene; } }
    /// <summary>
    /// Read from the singleton on every access, so it reflects the latest `SetSequenceId` call from
    /// any model.
    /// </summary>
    public string SequenceId { get { return GlobalModelManager.Instance.SequenceId; } }

    /// <summary>
    /// Reads the singleton's `ProjectId`, not a separate player id. Callers always get a non-empty
    /// string, "-1" when the project id is null or empty.
    /// </summary>
    public string PlayerId
    {
        get
        {
            if (string.IsNullOrEmpty(GlobalModelManager.Instance.ProjectId))
                return "-1";
            return GlobalModelManager.Instance.ProjectId;
        }
    }

    /// <summary>
    /// Holds "PROJECT_SELECTION" until a subclass overwrites `_projectName`.
    /// </summary>
    public string ProjectName { get { return _projectName; } }

    protected ModelScene m_scene;
    protected string _projectName = "PROJECT_SELECTION";
    protected string _sequenceName = "SequenceSelection";
    /// <summary>
    /// Created at construction and recreated by `InitInstance`. `IsObject3DListInit` and
    /// `FillObject3DList` assume it is non-null, which no longer holds after `OnDestroy`.
    /// </summary>
    protected Object3DList _scene3d = new Object3DList();

    /// <summary>
    /// Replaces the list with a fresh one, discarding any elements and `_isInit` state gathered
    /// before.
    /// </summary>
    protected virtual void InitInstance()
    {
        _scene3d = new Object3DList();
    }

    /// <summary>
    /// `ResetAll(true)` must run before the references are cleared, so the static scene and light
    /// resets happen while this model is still intact.
    /// </summary>
    protected virtual void OnDestroy()
    {
        ResetAll(true);
        _scene3d = null;
        m_scene = null;
    }

    /// <summary>
    /// The scene and light resets are static calls, so they affect the shared 3D scene and not just
    /// this instance; `isOnDestroy` is only forwarded to `ModelScene3D`. Disabling the global
    /// `CLIP_PLANE` shader keyword stops clipping from carrying over to whatever renders next.
    /// </summary>
    public virtual void ResetAll(bool isOnDestroy = false)
    {
        ModelScene3D.Reset3DScene(isOnDestroy);
        ModelScene3DLight.Reset3DScene();
        Shader.DisableKeyword("CLIP_PLANE");
    }

    /// <summary>
    /// The three setters write straight through to `GlobalModelManager`; no state is kept on this
    /// component.
    /// </summary>
    public void SetPlayerId(string id)
    {
        GlobalModelManager.Instance.SetPlayerId(id);
    }

    public void SetSequenceId(string id)
    {
        GlobalModelManager.Instance.SetSequenceId(id);
    }

    public void SetProjectId(string id)
    {
        GlobalModelManager.Instance.SetProjectId(id);
    }

    /// <summary>
    /// This and the following animation wrappers are silent no-ops while `m_scene` is null.
    /// </summary>
    public virtual void ResetAllreadyPlayedAnimation()
    {
        if (m_scene != null)
        {
            m_scene.ResetAllreadyPlayedAnimation();
        }
    }

    public virtual void PlayAnimationIfNotAllreadyPlayed()
    {
        if (m_scene != null)
        {
            m_scene.PlayAnimationIfNotAllreadyPlayed();
        }
    }

    // Play current POI animation
    public virtual void PlayAnimation()
    {
        if (m_scene != null)
        {
            m_scene.PlayAnimationCurrentPOI();
        }
    }

    /// <summary>
    /// A call with no arguments resolves to the parameterless overload above, because C# prefers a
    /// candidate that needs no default values. This overload is reached only when at least one
    /// argument is given, and a `timeToStop` of -1 is passed through as-is.
    /// </summary>
    public virtual void PlayAnimation(bool isFastMode = false, float timeToStop = -1)
    {
        if (m_scene != null)
        {
            m_scene.PlayAnimationCurrentPoiToTime(isFastMode, timeToStop);
        }
    }

    public virtual void ForcePlayCurrentAnimationToEnd()
    {
        if (m_scene != null)
        {
            m_scene.ForceAnimationCurrentPoiToEnd();
        }
    }

    /// <summary>
    /// Always forwards the fixed flags true, true, false after the index and fast-mode values.
    /// </summary>
    public virtual void PlayAnimationPoi(int indexPoi, bool isFastMode = false)
    {
        if (m_scene != null)
        {
            m_scene.PlayAnimationPoi(indexPoi, isFastMode, true, true, false);
        }
    }

    public virtual void PauseAnimation()
    {
        if (m_scene != null)
        {
            m_scene.PauseAnimation();
        }
    }

    public virtual void UnPauseAnimation()
    {
        if (m_scene != null)
        {
            m_scene.UnPauseAnimation();
        }
    }

    public virtual void StopAnimation()
    {
        if (m_scene != null)
        {
            m_scene.StopAnimation();
        }
    }

    public virtual void EndLastAnimationPOI()
    {
        if (m_scene != null)
        {
            m_scene.DoneAnimation();
        }
    }

    public void RestartAnimation()
    {
        if (m_scene != null)
        {
            m_scene.RestartAnimation();
        }
    }

    /// <summary>
    /// Reports not paused when no scene is loaded.
    /// </summary>
    public bool IsPausedScene()
    {
        if (m_scene == null) return false;
        return m_scene.IsPaused;
    }

    public bool HasCurrentPOIAnimations()
    {
        if (m_scene == null) return false;
        return m_scene.HasCurrentPoiAnimations();
    }

    /// <summary>
    /// Converts a list position into that POI's `m_id` and then changes by id. The index must lie
    /// within `m_poisModel`, and the avatar's POI-zone placement is switched off before the change.
    /// </summary>
    public virtual void ChangePOIWithPoiPosition(int poiIndex, bool forceUpdate = false)
    {
        VRManager.Instance.SetAvatarPositionOnPoiZone(false);
        m_scene.ChangePOI(m_scene.m_poisModel[poiIndex].m_id, forceUpdate);
    }

    public virtual void ChangePOIWithId(string poiID, bool forceUpdate = false)
    {
        VRManager.Instance.SetAvatarPositionOnPoiZone(false);
        m_scene.ChangePOI(poiID, forceUpdate);
    }

    /// <summary>
    /// Unlike the string overload, a numeric id goes through `SetPOI` rather than `ChangePOI`.
    /// </summary>
    public virtual void ChangePOIWithId(int id, bool forceUpdate = false)
    {
        VRManager.Instance.SetAvatarPositionOnPoiZone(false);
        m_scene.SetPOI(id, forceUpdate);
    }

    /// <summary>
    /// `sens` is forwarded unchanged with the second argument fixed to false.
    /// </summary>
    public virtual void ChangePOIWithAdding(int sens)
    {
        VRManager.Instance.SetAvatarPositionOnPoiZone(false);

        m_scene.ChangePOIWithAdding(sens, false);
    }

    public virtual void ChangeToFirstPOI()
    {
        ChangePOIWithPoiPosition(0);
    }

    /// <summary>
    /// Needs at least one POI, since it reads index Count - 1. It forces the update and, unlike
    /// `ChangeToFirstPOI`, leaves the avatar's POI-zone placement as it is.
    /// </summary>
    public virtual void ChangeToLastPOI()
    {
        m_scene.ChangePOI((m_scene.m_poisModel[m_scene.m_poisModel.Count - 1].m_id), true);
    }

    /// <summary>
    /// Compares the scene's raw current index with the last index; for example, with 5 POIs it is
    /// true only when the index is 4.
    /// </summary>
    public bool isLastPOI()
    {
        if (m_scene != null)
        {
            if (m_scene.GetCurrentPOIindex() == m_scene.m_poisModel.Count - 1)
                return true;
            else
                return false;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Maps the scene's -1 (no current POI) and a missing scene to 0, so callers always receive a
    /// usable index.
    /// </summary>
    public int GetCurrentPOIindex()
    {
        if (m_scene != null)
        {
            if (m_scene.GetCurrentPOIindex() == -1) return 0;
            return m_scene.GetCurrentPOIindex();
        }
        else
        {
            return 0;
        }
    }

    public int GetPOICount()
    {
        if (m_scene != null && m_scene.m_poisModel != null)
        {
            return m_scene.m_poisModel.Count;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Throws if `_scene3d` was set to null by `OnDestroy`.
    /// </summary>
    public bool IsObject3DListInit()
    {
        return _scene3d._isInit;
    }

    public Object3DList GetObject3DList()
    {
        return _scene3d;
    }

    public void FillObject3DList()
    {
        _scene3d.InitObject3DElements();
    }

    /// <summary>
    /// Finds the current POI's stored entry for the edited object by stripping "SceneObjects/" from
    /// each stored name; for example, "SceneObjects/Body/Door" matches an editor object whose
    /// recursive name is "Body/Door". `Replace` strips every occurrence of that text, not just a
    /// leading one. If an entry exists it is updated; otherwise one is created for the handled
    /// parameters.
    /// </summary>
    public void UpdateModelSceneData(Object3DElementEditor currentEditorObjMdl, Object3DElement.ObjectParam param)
    {
        ModelScene3DObject objToEdit = m_scene.GetCurrentPOIModel().m_scene3DModel.m_objects.Find((ModelScene3DObject o) =>{return o.m_objectName.Replace("SceneObjects/", "") == currentEditorObjMdl.GetRecursiveName(); });
        // Si l'objet existe deja dans la liste on le modifie
        if (objToEdit != null)
        {
            // Clears the temporary SolidWorks-material flag first; the material branch can set it
            // again further down.
            objToEdit.SetSolidworksMatTemporaryObject(false);

            switch (param)
            {
                case Object3DElement.ObjectParam.delete:
                    objToEdit.m_isNotDelete = currentEditorObjMdl.IsNotDelete();
                    break;
                // An existing material animation for this object is matched by the hash of the
                // full stored name, including its "SceneObjects/" prefix.
                case Object3DElement.ObjectParam.material:
                    // On cherche un animationMaterial deja crée dans la liste
                    ModelScene3DMaterialAnimation matAnimModel = (ModelScene3DMaterialAnimation)m_scene.GetCurrentPOIModel().m_scene3DModel.m_animations.Find((ModelScene3DAnimation obj) => { return obj is ModelScene3DMaterialAnimation && obj.m_hashNameObject == Animator.StringToHash(objToEdit.m_objectName); });
                    // On l'ajoute a la liste que s'il a un animMaterial en cours
                    if (currentEditorObjMdl.IsMaterialed())
                    {
                        // On supprime l'ancien si on modifie que le material
                        if (matAnimModel != null)
                        {
                            // Rewinding first returns the object to its earlier materials before
                            // the new material is applied.
                            if (matAnimModel.m_material != null)
                            {
                                matAnimModel.Rewind(objToEdit.GetGameObject());
                            }

                            // Removing it here and re-adding it below moves the animation to the
                            // end of the POI's animation list.
                            m_scene.GetCurrentPOIModel().m_scene3DModel.m_animations.Remove(matAnimModel);
                            ModelEditorMaterial newMaterialModel = currentEditorObjMdl.GetMaterialedMaterial();

                            // When both materials exist the existing instance is updated in place;
                            // otherwise the editor's material reference replaces it.
                            if (matAnimModel.m_material != null && newMaterialModel != null)
                            {
                                matAnimModel.m_material.UpdateMaterial(newMaterialModel);
                            }
                            else
                            {
                                matAnimModel.m_material = currentEditorObjMdl.GetMaterialedMaterial();
                            }

                            // The SolidWorks flag is cleared on both the editor object and the
                            // animation so the two stay consistent.
                            currentEditorObjMdl.SetIsSwMaterial(false);
                            matAnimModel.ISswMaterial = false;

                            // `InitAnim` prepares the animation on the object before `StartAnim`
                            // applies it.
                            matAnimModel.InitAnim(objToEdit.GetGameObject(), ModelScene3DAnimation.AnimationModeToPlay.normal);
                            matAnimModel.StartAnim(objToEdit.GetGameObject(), true, ModelScene3DAnimation.AnimationModeToPlay.normal);
                            m_scene.GetCurrentPOIModel().m_scene3DModel.m_animations.Add(matAnimModel);
                        }
                        // Sinon on ajoute un materialAnimation
                        else
                        {
                            // On réinitialise les materiaux si on ajoute un objet avec un matériel custom
                            RewindAllMaterialAnim();
                            // Rewinding every material animation first and reapplying them all
                            // afterwards makes each custom material reapply in list order, with
                            // the new one last.
                            matAnimModel = new ModelScene3DMaterialAnimation();
                            // On assigne le material du currentEditorObjMdl au matAnimModel
                            matAnimModel.m_material = currentEditorObjMdl.GetMaterialedMaterial();
                            // On assigne la fullName de l'objet au matAnimModel
                            matAnimModel.SetHashIdAndSceneObjectFullName(objToEdit.m_objectName);
                            currentEditorObjMdl.SetHasMaterialAnimation(true);
                            matAnimModel.InitAnim(objToEdit.GetGameObject(), ModelScene3DAnimation.AnimationModeToPlay.normal);
                            m_scene.GetCurrentPOIModel().m_scene3DModel.m_animations.Add(matAnimModel);
                            // Et on réinitialise tous les materials custom
                            ApplyllMaterialAnim();
                        }
                    }
                    else
                    {
                        // Si on retire le materialAnimation, on remet les materials Originels
                        if (matAnimModel != null)
                        {
                            // The material is removed from the object, and the saved original
                            // SolidWorks material decides what happens next.
                            matAnimModel.Rewind(objToEdit.GetGameObject());
                            if (matAnimModel.swOriginalModelMaterial != null)
                            {
                                // With an original SolidWorks material saved, the animation is
                                // kept and restored to that material instead of being dropped; the
                                // editor object is marked as materialed with a new material built
                                // from the restored albedo color.
                                matAnimModel.m_material.UpdateMaterial(matAnimModel.swOriginalModelMaterial);
                                matAnimModel.swMatName = matAnimModel.m_material.m_swName;
                                currentEditorObjMdl.SetIsMaterialed(true);
                                currentEditorObjMdl.SetMaterialedMaterial(new ModelEditorMaterial(matAnimModel.m_material.m_albedoColor), false);

                                //Check pour savoir s'il faut enlever l'animation
                                if (currentEditorObjMdl.GetFirstMaterialedObjectParent(currentEditorObjMdl) != null)
                                {
                                    // When a materialed parent exists, the animation moves to the
                                    // end of the list as a non-SolidWorks material. Otherwise it
                                    // stays in place, flagged as a SolidWorks material, and the
                                    // object is marked temporary.
                                    m_scene.GetCurrentPOIModel().m_scene3DModel.m_animations.Remove(matAnimModel);
                                    objToEdit.SetSolidworksMatTemporaryObject(false);
                                    matAnimModel.ISswMaterial = false;
                                    currentEditorObjMdl.SetIsSwMaterial(false);
                                    m_scene.GetCurrentPOIModel().m_scene3DModel.m_animations.Add(matAnimModel);
                                }
                                else
                                {
                                    matAnimModel.ISswMaterial = true;
                                    objToEdit.SetSolidworksMatTemporaryObject(true);
                                }

                                currentEditorObjMdl.SetHasMaterialAnimation(true);

                                matAnimModel.InitAnim(objToEdit.GetGameObject(), ModelScene3DAnimation.AnimationModeToPlay.normal);
                                matAnimModel.StartAnim(objToEdit.GetGameObject(), true, ModelScene3DAnimation.AnimationModeToPlay.normal);                              
                            }
                            else
                            {
                                // Without a saved original, the animation is dropped and the
                                // editor's material-animation flag is cleared.
                                m_scene.GetCurrentPOIModel().m_scene3DModel.m_animations.Remove(matAnimModel);
                                currentEditorObjMdl.SetHasMaterialAnimation(false);
                            }
                        }
                    }
                    break;
                case Object3DElement.ObjectParam.masked:
                    // Stores the inverse of the editor's `IsMasked` value.
                    objToEdit.m_isMasked = !currentEditorObjMdl.IsMasked();
                    break;
                default:
                    break;
            }
        }
        // sinon on la crée et l'ajoute a la liste objects
        else
        {
            // The new entry is added to `m_objects` only by the delete, mask and
            // materialed-material branches. An unmaterialed material edit or any other parameter
            // stores nothing.
            objToEdit = new ModelScene3DObject(currentEditorObjMdl.GetGameObject());
            switch (param)
            {
                case Object3DElement.ObjectParam.delete:
                    objToEdit.m_isNotDelete = currentEditorObjMdl.IsNotDelete();
                    objToEdit.SetSolidworksMatTemporaryObject(false);
                    m_scene.GetCurrentPOIModel().m_scene3DModel.m_objects.Add(objToEdit);
                    break;
                case Object3DElement.ObjectParam.material:
                    if (currentEditorObjMdl.IsMaterialed())
                    {
                        RewindAllMaterialAnim();
                        ModelScene3DMaterialAnimation matAnim = new ModelScene3DMaterialAnimation();
                        matAnim.m_material = currentEditorObjMdl.GetMaterialedMaterial();
                        matAnim.SetHashIdAndSceneObjectFullName(objToEdit.m_objectName);
                        currentEditorObjMdl.SetHasMaterialAnimation(true);
                        matAnim.InitAnim(objToEdit.GetGameObject(), ModelScene3DAnimation.AnimationModeToPlay.normal);
                        m_scene.GetCurrentPOIModel().m_scene3DModel.m_animations.Add(matAnim);
                        // Both the new animation and the new object entry are registered on the
                        // current POI before all material animations are reapplied.
                        m_scene.GetCurrentPOIModel().m_scene3DModel.m_objects.Add(objToEdit);
                        ApplyllMaterialAnim();
                    }
                    break;
                case Object3DElement.ObjectParam.masked:
                    objToEdit.m_isMasked = !currentEditorObjMdl.IsMasked();
                    m_scene.GetCurrentPOIModel().m_scene3DModel.m_objects.Add(objToEdit);
                    break;
                default:
                    break;
            }
        }
    }

    private void RewindAllMaterialAnim()
    {
        // Delegates to the current POI's 3D model, so only that POI's material animations are
        // rewound.
        m_scene.GetCurrentPOIModel().m_scene3DModel.RewindAllMaterialAnim();
    }

    /// <summary>
    /// Restarts every material animation of the current POI on the GameObject resolved from its
    /// name hash, including ones that were not changed.
    /// </summary>
    private void ApplyllMaterialAnim()
    {
        foreach (var anim in m_scene.GetCurrentPOIModel().m_scene3DModel.m_animations)
        {
            if (anim is ModelScene3DMaterialAnimation)
            {
                ((ModelScene3DMaterialAnimation)anim).StartAnim(m_scene.GetCurrentPOIModel().m_scene3DModel.GetGameObjectFromHash(anim.m_hashNameObject), true, ModelScene3DAnimation.AnimationModeToPlay.normal);
            }
        }
    }

    /// <summary>
    /// Creating new model Default State 
    /// </summary>
    /// <param name="modelId">Project ID</param>
    public void CreateNewDefaultState(string modelId)
    {
        // Replaces any existing scene with a fresh one, whose default state gets the current
        // animation-system version number. The skybox name follows `IsExternalViewerVersion`,
        // while the fixed-skybox flag follows a separate flag,
        // `AbstractControler.IsExternalViewerMode`.
        m_scene = new ModelScene();
        m_scene.m_defaultStateModel = new ModelScenePOI();
        m_scene.m_defaultStateModel.m_scene3DModel.m_versionNumber = OldAnimationSystemConverter.m_currentVersionNumber;
        m_scene.m_defaultStateModel.m_sceneCameraModel.Background.m_skybox = My3DplayerManager.Instance.IsExternalViewerVersion? "Degrade13" : "Degrade11";
        if (AbstractControler.IsExternalViewerMode)
        {
            m_scene.m_defaultStateModel.m_sceneCameraModel.Background.m_fixedSkybox = true;
        }
        // The sources are added in order: the GLB identified by `modelId` first, then a light with
        // its default configuration.
        m_scene.m_defaultStateModel.m_scene3DModel.m_models3Dsources.Add(new ModelScene3DGlb(modelId));

        ModelScene3DLight light = new ModelScene3DLight();
        light.ApplyDefaultConfig();
        m_scene.m_defaultStateModel.m_scene3DModel.m_models3Dsources.Add(light);

        // The new scene starts with an empty POI list, so index-based POI methods need POIs to be
        // added first.
        m_scene.m_poisModel = new System.Collections.Generic.List<ModelScenePOI>();
        m_scene.m_poisModel.Clear();
    }

    /// <summary>
    /// Return the default state MeasureUnit (return none if state not load)
    /// </summary>
    /// <returns></returns>
    public MeasureUnit GetDefaultStateMeasureUnit()
    {
        // Logs a warning and returns `MeasureUnit.none` when either the scene or its default state
        // is missing.
        if (m_scene != null && m_scene.m_defaultStateModel != null)
        {
            return m_scene.m_defaultStateModel.m_scene3DModel.m_unit;
        }
        Debug.LogWarning("Default steate not load, please load it before geting measure unit");
        return MeasureUnit.none;
    }

    /// <summary>
    /// Return the current model limits (return null if state not load)
    /// </summary>
    /// <returns></returns>
    public ModelLimits GetCurrentModelLimits()
    {
        // The null-conditional makes this return null when no scene is loaded.
        return m_scene?.GetCurrentModelLimits();
    }

    /// <summary>
    /// Apply MeasureUnit to the Default state model
    /// </summary>
    /// <param name="unit">Measure UNIT</param>
    public virtual void SetDefaultStateMeasureUnit(MeasureUnit unit)
    {
        // When no default state is loaded, the unit is not stored anywhere; only a warning is
        // logged.
        if (m_scene != null && m_scene.m_defaultStateModel != null)
        {
            m_scene.m_defaultStateModel.m_scene3DModel.m_unit = unit;
            return;
        }
        Debug.LogWarning("Default steate not load, please load it before seting measure unit");
    }

    /// <summary>
    /// Requires a loaded scene with a default state, and computes the unit only while it is still
    /// `MeasureUnit.none`, so an explicitly set unit is never overwritten.
    /// </summary>
    protected void CheckUnitMeasure()
    {
        if (m_scene.m_defaultStateModel.m_scene3DModel.m_unit == MeasureUnit.none)
            m_scene.m_defaultStateModel.ComputeUnitMeasure();
    }

    /// <summary>
    /// Runs only in the preview version with a scene loaded. It dereferences the default state
    /// without a check.
    /// </summary>
    protected void CheckLoadingScreenImage()
    {
        if (My3DplayerManager.Instance.IsPreviewVersion && m_scene != null)
        {
            ModelSceneMarkerTexture markerTex = null;

            // On cherche dans le defaultState la loading image
            if (m_scene.m_defaultStateModel.m_sceneMarkerModel != null)
            {
                // The first POI's marker is consulted only when the default state has no marker
                // model at all, not when that model simply finds no loading image.
                markerTex = m_scene.m_defaultStateModel.m_sceneMarkerModel.CheckLoadingImage();
            }
            else if (m_scene.m_poisModel != null && m_scene.m_poisModel.Count > 0 && m_scene.m_poisModel[0].m_sceneMarkerModel != null)
            {
                markerTex = m_scene.m_poisModel[0].m_sceneMarkerModel.CheckLoadingImage();
            }

            // A marker without a URL counts as no image and clears any loading image already
            // shown.
            if (markerTex != null && markerTex.m_url != null)
                AbstractView.AbstractInstance.SetLoadingImage(markerTex);
            else
                AbstractView.AbstractInstance.ClearLoadingImage();
        }
    }

    /// <summary>
    /// Applies only in external viewer mode, and rewrites the current POI's id and its annotation
    /// messages through `Utils.SpecialCaracterHandle` with true.
    /// </summary>
    protected void CaracterSpecialCheck(ModelScene ms3D)
    {
        if (AbstractControler.IsExternalViewerMode)
        {
            ms3D.CurrentPOI.m_id = Utils.SpecialCaracterHandle(ms3D.CurrentPOI.m_id, true);
            for (int i = 0; i < ms3D.CurrentPOI.m_scene3DModel.m_animations.Count; i++)
            {
                // The exact-type comparison skips any subclass of
                // `ModelScene3DAnnotationAnimation`.
                if (ms3D.CurrentPOI.m_scene3DModel.m_animations[i].GetType() == typeof(ModelScene3DAnnotationAnimation))
                {
                    ((ModelScene3DAnnotationAnimation)ms3D.CurrentPOI.m_scene3DModel.m_animations[i]).m_message = Utils.SpecialCaracterHandle(((ModelScene3DAnnotationAnimation)ms3D.CurrentPOI.m_scene3DModel.m_animations[i]).m_message, true);
                }
            }
        }
    }

    protected AbstractModel() { }
    /// <summary>
    /// Both statics are shared by every instance and subclass of this model.
    /// </summary>
    public static string AssemblyName = string.Empty;
    public static float _time = 0;
}
