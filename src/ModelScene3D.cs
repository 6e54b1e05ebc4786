using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The 3D part of a POI (&lt;Scene3D&gt;): the sources (model, light), the recorded state of parts
/// (objects), the animations of the step, the start transforms of the sequence (transform setters,
/// first POI only) and the editor information. The loaded model lives under the static
/// SceneObjects root, shared by every POI.
/// The animations run on a step timeline: LoadAndPlayAnims plays them (or jumps them to their end /
/// start), and "_ANIMATION_STEP_ENDED" is broadcast when a played step reaches its end.
/// </summary>
[Serializable, XmlRoot("Scene3D")]
public class ModelScene3D
{
	#region public fields
	/// <summary>
	/// Version of the animation system the POI was written with (see OldAnimationSystemConverter).
	/// </summary>
	[XmlElement("VersionNumber")]
	public float m_versionNumber = 0f;

	[XmlElement("Unit")]
	public MeasureUnit m_unit = MeasureUnit.none;

	[XmlArray("Sources")]
	[XmlArrayItem("Glb", typeof(ModelScene3DGlb))]
	[XmlArrayItem("Light", typeof(ModelScene3DLight))]
	public List<ModelScene3DSource> m_models3Dsources = new List<ModelScene3DSource>();

	[XmlArray("Objects"), XmlArrayItem("Object")]
	public List<ModelScene3DObject> m_objects = new List<ModelScene3DObject>();

	[XmlArray("Animations")]
	[XmlArrayItem("Translate", typeof(ModelScene3DTranslateAnimation))]
	[XmlArrayItem("Material", typeof(ModelScene3DMaterialAnimation))]
	[XmlArrayItem("CrossSection", typeof(ModelScene3DCrossSectionAnimation))]
	[XmlArrayItem("Exploded", typeof(ModelScene3DExplodedViewAnimation))]
	[XmlArrayItem("Ruler", typeof(ModelScene3DRulerAnimation))]
	[XmlArrayItem("Annotation", typeof(ModelScene3DAnnotationAnimation))]
	public List<ModelScene3DAnimation> m_animations = new List<ModelScene3DAnimation>();

	[XmlArray("TransformSetters")]
	[XmlArrayItem("TransformSetter", typeof(TransformSetter))]
	[XmlArrayItem("GlobalTransformSetter", typeof(GlobalTransformSetter))]
	public List<TransformSetter> m_transformSetters = new List<TransformSetter>();

	[XmlElement("EditorInfo")]
	public ModelScene3DEditorStepInfo m_Editorobjects = new ModelScene3DEditorStepInfo();

	/// <summary>
	/// Annotations of the step on the back end (editor); the annotation animations name them by id.
	/// </summary>
	[XmlIgnore, JsonIgnore]
	public List<ModelBackEndAnnotation> _annotations = new List<ModelBackEndAnnotation>();
	#endregion

	#region private fields
	public const string SCENEOBJECTSNAME = "SceneObjects";

	private static GameObject _sceneObjects;
	private static Dictionary<int, GameObject> _objectsByHash;

	private Coroutine _timeline;
	private float _time;
	private bool _isPaused;
	private bool _isPlaying;
	private bool _isDone = true;
	#endregion

	#region static
	/// <summary>
	/// Root of the loaded model (null until a model is loaded).
	/// </summary>
	public static GameObject SceneObjects
	{
		get { return _sceneObjects != null ? _sceneObjects : null; }
	}

	public static GameObject GetOrCreateSceneObjects()
	{
		if (_sceneObjects == null)
		{
			_sceneObjects = new GameObject(SCENEOBJECTSNAME);
			_objectsByHash = null;
		}
		return _sceneObjects;
	}

	/// <summary>
	/// Removes the loaded model from the scene.
	/// </summary>
	public static void Reset3DScene(bool isOnDestroy = false)
	{
		if (_sceneObjects != null)
		{
			UnityEngine.Object.Destroy(_sceneObjects);
		}
		_sceneObjects = null;
		_objectsByHash = null;
	}

	/// <summary>
	/// Name of an object relative to the scene objects root ("SceneObjects/" and a leading "/"
	/// removed).
	/// </summary>
	public static string CleanObjectName(string fullName)
	{
		if (string.IsNullOrEmpty(fullName))
		{
			return string.Empty;
		}
		string name = fullName.TrimStart('/');
		if (name.StartsWith(SCENEOBJECTSNAME + "/"))
		{
			name = name.Substring(SCENEOBJECTSNAME.Length + 1);
		}
		return name;
	}

	/// <summary>
	/// Full name of an object of the model: its path under the scene objects root.
	/// </summary>
	public static string GetRecursiveNamePath(GameObject go)
	{
		if (go == null)
		{
			return string.Empty;
		}
		string path = go.name;
		Transform parent = go.transform.parent;
		while (parent != null && (_sceneObjects == null || parent.gameObject != _sceneObjects))
		{
			path = parent.name + "/" + path;
			parent = parent.parent;
		}
		return path;
	}

	/// <summary>
	/// Finds an object of the model by its full name (with or without "SceneObjects/").
	/// </summary>
	public static GameObject FindSceneObject(string fullName)
	{
		if (string.IsNullOrEmpty(fullName))
		{
			return null;
		}
		if (_sceneObjects != null)
		{
			Transform found = _sceneObjects.transform.Find(CleanObjectName(fullName));
			if (found != null)
			{
				return found.gameObject;
			}
		}
		return GameObject.Find(fullName);
	}

	/// <summary>
	/// Finds an object of the model by the hash of its full name (Animator.StringToHash).
	/// </summary>
	public static GameObject GetGameObjectFromHashInScene(int hash)
	{
		if (_sceneObjects == null)
		{
			return null;
		}
		GameObject go;
		if (_objectsByHash != null && _objectsByHash.TryGetValue(hash, out go) && go != null)
		{
			return go;
		}
		// The table is built again when an object is not in it (model changed since).
		_objectsByHash = new Dictionary<int, GameObject>();
		foreach (Transform t in _sceneObjects.GetComponentsInChildren<Transform>(true))
		{
			if (t.gameObject == _sceneObjects)
			{
				continue;
			}
			string name = GetRecursiveNamePath(t.gameObject);
			_objectsByHash[Animator.StringToHash(name)] = t.gameObject;
			_objectsByHash[Animator.StringToHash(SCENEOBJECTSNAME + "/" + name)] = t.gameObject;
		}
		return _objectsByHash.TryGetValue(hash, out go) ? go : null;
	}

	/// <summary>
	/// Bounds of the visible parts of the model (null without any).
	/// </summary>
	public static Bounds? GetSceneObjectsBounds()
	{
		if (_sceneObjects == null)
		{
			return null;
		}
		Bounds? bounds = null;
		foreach (Renderer renderer in _sceneObjects.GetComponentsInChildren<Renderer>())
		{
			if (!renderer.enabled || !renderer.gameObject.activeInHierarchy || renderer.CompareTag("Edge") || renderer.CompareTag("AnimationObject"))
			{
				continue;
			}
			if (bounds.HasValue)
			{
				Bounds b = bounds.Value;
				b.Encapsulate(renderer.bounds);
				bounds = b;
			}
			else
			{
				bounds = renderer.bounds;
			}
		}
		return bounds;
	}
	#endregion

	#region public
	public ModelScene3D()
	{
	}

	public ModelScene3D(ModelScene3D toCopy)
	{
		m_versionNumber = toCopy.m_versionNumber;
		m_unit = toCopy.m_unit;
		m_models3Dsources = new List<ModelScene3DSource>();
		foreach (ModelScene3DSource source in toCopy.m_models3Dsources)
		{
			m_models3Dsources.Add(source.CreateCopy());
		}
		m_objects = new List<ModelScene3DObject>();
		foreach (ModelScene3DObject obj in toCopy.m_objects)
		{
			m_objects.Add(new ModelScene3DObject(obj));
		}
		m_animations = new List<ModelScene3DAnimation>();
		foreach (ModelScene3DAnimation anim in toCopy.m_animations)
		{
			m_animations.Add(anim.CreateCopy());
		}
		m_transformSetters = new List<TransformSetter>();
		if (toCopy.m_transformSetters != null)
		{
			foreach (TransformSetter setter in toCopy.m_transformSetters)
			{
				m_transformSetters.Add(setter.CreateCopy());
			}
		}
		m_Editorobjects = toCopy.m_Editorobjects != null ? new ModelScene3DEditorStepInfo(toCopy.m_Editorobjects) : new ModelScene3DEditorStepInfo();
		_annotations = new List<ModelBackEndAnnotation>();
		if (toCopy._annotations != null)
		{
			foreach (ModelBackEndAnnotation annotation in toCopy._annotations)
			{
				_annotations.Add(new ModelBackEndAnnotation(annotation));
			}
		}
	}

	#region Sources
	/// <summary>
	/// Moves the whole model (assembly transform of the first model source).
	/// </summary>
	public void SetTransformAssembly(Vector3 position, Vector3 orientation, Vector3 scale)
	{
		ModelScene3DGlb glb = m_models3Dsources.Find(s => s is ModelScene3DGlb) as ModelScene3DGlb;
		if (glb != null)
		{
			glb.SetTransform(position, orientation, scale);
		}
	}

	/// <summary>
	/// Applies the light settings and the assembly transform of this POI's sources, without
	/// loading anything.
	/// </summary>
	public void LoadObjectForLightAndSetTransformForAssemblyOnly()
	{
		foreach (ModelScene3DSource source in m_models3Dsources)
		{
			source.ApplyConfig();
		}
	}
	#endregion

	#region Annotations
	public void AddNewAnnotation(ModelBackEndAnnotation annotation)
	{
		if (annotation != null)
		{
			_annotations.Add(annotation);
		}
	}

	public void RemoveAnnotation(string annotationId)
	{
		_annotations.RemoveAll(a => a != null && a.id.ToString() == annotationId);
		List<ModelScene3DAnimation> removed = m_animations.FindAll(a => a is ModelScene3DAnnotationAnimation && ((ModelScene3DAnnotationAnimation)a).m_message == annotationId);
		foreach (ModelScene3DAnimation anim in removed)
		{
			anim.Kill();
			m_animations.Remove(anim);
		}
	}

	public string GetAnnotationTextForId(string annotationId)
	{
		ModelBackEndAnnotation annotation = _annotations.Find(a => a != null && a.id.ToString() == annotationId);
		return annotation != null ? annotation.text : string.Empty;
	}

	public void UpdateMessageAnnotation(string annotationId, string message)
	{
		ModelBackEndAnnotation annotation = _annotations.Find(a => a != null && a.id.ToString() == annotationId);
		if (annotation != null)
		{
			annotation.text = message;
		}
	}
	#endregion

	#region Objects and transform setters
	/// <summary>
	/// Copies of the recorded objects that have a transform setter.
	/// </summary>
	public List<ModelScene3DObject> GetAllScene3DObjectWithTransformSetter()
	{
		List<ModelScene3DObject> result = new List<ModelScene3DObject>();
		if (m_transformSetters == null)
		{
			return result;
		}
		foreach (ModelScene3DObject obj in m_objects)
		{
			if (m_transformSetters.Exists(s => s.IsForObject(obj.m_objectName)))
			{
				result.Add(new ModelScene3DObject(obj));
			}
		}
		return result;
	}

	public void SetTransformSetters()
	{
		if (m_transformSetters == null)
		{
			return;
		}
		foreach (TransformSetter setter in m_transformSetters)
		{
			setter.Apply();
		}
	}

	public void SetTransformAlphaOnGameObject(string gameObjectName)
	{
		if (m_transformSetters == null)
		{
			return;
		}
		foreach (TransformSetter setter in m_transformSetters)
		{
			if (setter.IsForObject(gameObjectName))
			{
				setter.ApplyAlpha();
			}
		}
	}

	public GameObject GetGameObjectFromHash(int hash)
	{
		return GetGameObjectFromHashInScene(hash);
	}

	/// <summary>
	/// Shows, hides or removes the parts as recorded in m_objects.
	/// </summary>
	public void ApplyObjectsState()
	{
		foreach (ModelScene3DObject obj in m_objects)
		{
			GameObject go = obj.GetGameObject();
			if (go == null)
			{
				continue;
			}
			if (!obj.m_isNotDelete)
			{
				go.SetActive(false);
				continue;
			}
			foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>(true))
			{
				if (!renderer.CompareTag("Edge"))
				{
					renderer.enabled = obj.m_isMasked;
				}
			}
		}
	}
	#endregion

	#region Animations
	public bool HasAnimations()
	{
		return m_animations != null && m_animations.Count > 0;
	}

	/// <summary>
	/// True when an animation takes time (instant ones are applied at once).
	/// </summary>
	public bool HasAnimationsToPlay()
	{
		return m_animations != null && m_animations.Exists(a => a.m_duration > 0f || a.m_delay > 0f || a.IsNeverEnding());
	}

	public bool HasNotNeverEndingAnimationsToPlay()
	{
		return m_animations != null && m_animations.Exists(a => !a.IsNeverEnding() && (a.m_duration > 0f || a.m_delay > 0f));
	}

	public bool IsAnimationsDone()
	{
		return _isDone;
	}

	/// <summary>
	/// Length of the step: the end of its last timed animation (with or without the delays).
	/// </summary>
	public float GetDuration(bool withDelay)
	{
		float duration = 0f;
		if (m_animations == null)
		{
			return duration;
		}
		foreach (ModelScene3DAnimation anim in m_animations)
		{
			float end = (withDelay ? anim.m_delay : 0f) + Mathf.Max(0f, anim.m_duration);
			duration = Mathf.Max(duration, end);
		}
		return duration;
	}

	public void UpdateAnimation(List<ModelScene3DAnimation> anims)
	{
		m_animations = anims != null ? new List<ModelScene3DAnimation>(anims) : new List<ModelScene3DAnimation>();
	}

	/// <summary>
	/// Finds the objects of the animations and captures their start states (once).
	/// </summary>
	public void InitAnimations()
	{
		foreach (ModelScene3DAnimation anim in m_animations)
		{
			if (!anim.IsInit)
			{
				anim.InitAnim(GetAnimationGameObject(anim), ModelScene3DAnimation.AnimationModeToPlay.normal);
			}
		}
	}

	/// <summary>
	/// The POI becomes current: its part states are applied; nothing plays until PlayAnimation is
	/// asked (after the camera move).
	/// </summary>
	public void WaitToStartPOI()
	{
		StopTimeline();
		_isPaused = false;
		_isDone = !HasAnimationsToPlay();
		ApplyObjectsState();
		InitAnimations();
	}

	/// <summary>
	/// Plays the animations of the POI.
	/// fwd: towards the end state (else back to the start state); playAnim: over time (else at
	/// once); isFirstLoad: loads the sources first (default state); isIntermediate: a POI passed
	/// over on the way to another one (no end broadcast); isGoToMode: no timeline, the state at
	/// time (or at the end when time is -1) is applied at once.
	/// </summary>
	public void LoadAndPlayAnims(bool fwd, bool playAnim, bool isFirstLoad, bool isIntermediate, bool isGoToMode = false, float time = -1f)
	{
		if (isFirstLoad)
		{
			_isDone = false;
			ResourcesManager.Instance.StartCoroutine(LoadSourcesAndPlayCoroutine(fwd, playAnim, isGoToMode, time));
			return;
		}
		PlayAnims(fwd, playAnim, isIntermediate, isGoToMode, time);
	}

	public void StopAnimation()
	{
		StopTimeline();
		RewindAll();
		_isPaused = false;
		_isDone = true;
	}

	public void KillAllAnimations()
	{
		StopTimeline();
		foreach (ModelScene3DAnimation anim in m_animations)
		{
			anim.Kill();
		}
		_isPaused = false;
		_isDone = true;
	}

	public void PauseAnimation()
	{
		_isPaused = true;
	}

	/// <summary>
	/// Plays on; a step that is over plays again from its start (the replay).
	/// </summary>
	public void UnPauseAnimation()
	{
		_isPaused = false;
		if (_isDone && !_isPlaying && HasNotNeverEndingAnimationsToPlay())
		{
			PlayAnims(true, true, false, false, -1f);
		}
	}

	/// <summary>
	/// The step is over: a running timeline jumps to its end, without a new end broadcast.
	/// </summary>
	public void DoneAnimation()
	{
		if (_isPlaying)
		{
			StopTimeline();
			ApplyAllAtTime(GetDuration(true));
		}
		_isDone = true;
	}

	/// <summary>
	/// The instant material (transparency) animations are put in their end state.
	/// </summary>
	public void PlayAllTransparencyAnimationWith0DelayAnd0Duration()
	{
		foreach (ModelScene3DAnimation anim in m_animations)
		{
			if (anim is ModelScene3DMaterialAnimation && anim.m_delay == 0f && anim.m_duration == 0f)
			{
				anim.MoveToEnd(GetAnimationGameObject(anim));
			}
		}
	}

	public void RewindAllMaterialAnim()
	{
		for (int i = m_animations.Count - 1; i >= 0; i--)
		{
			if (m_animations[i] is ModelScene3DMaterialAnimation)
			{
				m_animations[i].Rewind(GetAnimationGameObject(m_animations[i]));
			}
		}
	}

	/// <summary>
	/// The last cross-section animation before the given one (all of this POI's when it is not the
	/// POI of the animation).
	/// </summary>
	public ModelScene3DCrossSectionAnimation FindPreviousCrossSectionAnimationForAnimation(ModelScene3DCrossSectionAnimation currentAnimation, bool inCurrentPoi)
	{
		int end = m_animations.Count;
		if (inCurrentPoi)
		{
			int index = m_animations.IndexOf(currentAnimation);
			if (index >= 0)
			{
				end = index;
			}
		}
		for (int i = end - 1; i >= 0; i--)
		{
			if (m_animations[i] is ModelScene3DCrossSectionAnimation && m_animations[i] != currentAnimation)
			{
				return (ModelScene3DCrossSectionAnimation)m_animations[i];
			}
		}
		return null;
	}

	public List<ModelScene3DAnimation> GetAllAnimationsForAnAnimationType(AnimationType type)
	{
		return m_animations.FindAll(a => a.GetAnimationType() == type);
	}
	#endregion

	#region Xml
	public static ModelScene3D ParseXml(XmlReader reader)
	{
		ModelScene3D result = new ModelScene3D();
		int depth = reader.Depth;
		if (reader.IsEmptyElement)
		{
			return result;
		}
		reader.Read();
		while (reader.Depth > depth)
		{
			if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
			{
				switch (reader.Name)
				{
					case "VersionNumber": result.m_versionNumber = ParseHelper.GetValueAsFloat(reader); break;
					case "Unit":
						MeasureUnit unit;
						if (Enum.TryParse(ParseHelper.GetValueAsString(reader), true, out unit))
						{
							result.m_unit = unit;
						}
						break;
					// Wrappers: their children are read by the next turns of the loop.
					case "Sources":
					case "Objects":
					case "Animations":
					case "TransformSetters":
						break;
					case "Glb": result.m_models3Dsources.Add(ModelScene3DGlb.ParseXml(reader)); break;
					case "Light": result.m_models3Dsources.Add(ModelScene3DLight.ParseXml(reader)); break;
					case "Object": result.m_objects.Add(ModelScene3DObject.ParseXml(reader)); break;
					case "Translate": result.m_animations.Add(ModelScene3DTranslateAnimation.ParseXml(reader)); break;
					case "Material": result.m_animations.Add(ModelScene3DMaterialAnimation.ParseXml(reader)); break;
					case "CrossSection": result.m_animations.Add(ModelScene3DCrossSectionAnimation.ParseXml(reader)); break;
					case "Exploded": result.m_animations.Add(ModelScene3DExplodedViewAnimation.ParseXml(reader)); break;
					case "Ruler": result.m_animations.Add(ModelScene3DRulerAnimation.ParseXml(reader)); break;
					case "Annotation": result.m_animations.Add(ModelScene3DAnnotationAnimation.ParseXml(reader)); break;
					case "TransformSetter": result.m_transformSetters.Add(TransformSetter.ParseXml(reader)); break;
					case "GlobalTransformSetter": result.m_transformSetters.Add(GlobalTransformSetter.ParseXml(reader)); break;
					case "EditorInfo": result.m_Editorobjects = ModelScene3DEditorStepInfo.ParseXml(reader); break;
					default:
						Debug.LogWarning("reader.Name not found " + reader.Name);
						break;
				}
			}
			reader.Read();
		}
		return result;
	}
	#endregion
	#endregion

	#region private
	private GameObject GetAnimationGameObject(ModelScene3DAnimation anim)
	{
		if (anim.m_GameObject != null)
		{
			return anim.m_GameObject;
		}
		GameObject go = null;
		if (anim.m_hashNameObject != 0)
		{
			go = GetGameObjectFromHashInScene(anim.m_hashNameObject);
		}
		if (go == null && !string.IsNullOrEmpty(anim.m_fullNameGameObject))
		{
			go = FindSceneObject(anim.m_fullNameGameObject);
		}
		anim.m_GameObject = go;
		return go;
	}

	private IEnumerator LoadSourcesAndPlayCoroutine(bool fwd, bool playAnim, bool isGoToMode, float time)
	{
		GameObject root = GetOrCreateSceneObjects();
		bool error = false;
		foreach (ModelScene3DSource source in new List<ModelScene3DSource>(m_models3Dsources))
		{
			yield return ResourcesManager.Instance.StartCoroutine(source.LoadCoroutine(root, () => { error = true; }));
			if (error)
			{
				break;
			}
		}
		if (error)
		{
			_isDone = true;
			AbstractView.AbstractInstance.ShowMessagePopupSimpleButton("INTERNALM3PSYSAZA_Error", "INTERNALM3PSYSAZA_ErrorLoadingAssembly", null, "INTERNALM3PSYSAZA_Close");
			yield break;
		}
		_objectsByHash = null;
		ApplyObjectsState();
		PlayAnims(fwd, playAnim, true, isGoToMode, time);

		Messenger.Broadcast("_LOADING_FINISHED_");
		// the model is in place: the editors set the camera of the current step on it
		Messenger.Broadcast("_LOADING_ASYNC_SEQUENTIAL_FINISHED_");
		if (!AbstractControler.IsEditorMode)
		{
			Messenger.Broadcast("_MODEL_LOADED_");
		}
	}

	private void PlayAnims(bool fwd, bool playAnim, bool isIntermediate, bool isGoToMode, float time)
	{
		StopTimeline();
		_isPaused = false;
		InitAnimations();

		if (!fwd)
		{
			RewindAll();
			_isDone = true;
			return;
		}

		// A POI played again starts from its start state.
		if (m_animations.Exists(a => a.HasBeenApplied))
		{
			RewindAll();
		}
		ApplyObjectsState();

		if (!playAnim || isGoToMode)
		{
			ApplyAllAtTime(time >= 0f ? time : GetDuration(true));
			_isDone = true;
			if (playAnim && !isIntermediate && time < 0f)
			{
				Messenger.Broadcast("_ANIMATION_STEP_ENDED");
			}
			return;
		}

		_isDone = false;
		_timeline = ResourcesManager.Instance.StartCoroutine(TimelineCoroutine(isIntermediate));
	}

	private IEnumerator TimelineCoroutine(bool isIntermediate)
	{
		_isPlaying = true;
		_time = 0f;
		float end = GetDuration(true);
		ApplyAllAtTime(_time);
		while (_time < end)
		{
			yield return null;
			if (!_isPaused)
			{
				_time = Mathf.Min(end, _time + Time.deltaTime);
				ApplyAllAtTime(_time);
			}
		}
		_isPlaying = false;
		_timeline = null;
		_isDone = true;
		if (!isIntermediate)
		{
			Messenger.Broadcast("_ANIMATION_STEP_ENDED");
		}
	}

	private void ApplyAllAtTime(float time)
	{
		foreach (ModelScene3DAnimation anim in m_animations)
		{
			anim.ApplyTime(GetAnimationGameObject(anim), time);
		}
	}

	private void RewindAll()
	{
		for (int i = m_animations.Count - 1; i >= 0; i--)
		{
			m_animations[i].Rewind(GetAnimationGameObject(m_animations[i]));
		}
	}

	private void StopTimeline()
	{
		if (_timeline != null && ResourcesManager.Instance != null)
		{
			ResourcesManager.Instance.StopCoroutine(_timeline);
		}
		_timeline = null;
		_isPlaying = false;
	}
	#endregion
}
