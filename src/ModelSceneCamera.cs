/*
 * Describes how a scene camera is set up: projection, background, speeds, limits, controls, drag
 * smoothing, slideshow time, auto-rotation and saved positions, and applies the projection and
 * background to a Unity camera. The first instance built after ResetDefaultStates is the shared
 * default with every sub-object filled. Later instances start with null sub-objects, -1 numbers, a
 * null rotation flag and TransitionType.none, all meaning "use the default", and the properties
 * resolve those to the default's values. ParseXml fills an instance by handing nested elements to
 * each sub-type's ParseXml, and GetXMLFrags writes it back as bare child elements.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[Serializable, XmlRoot("Camera")]
public class ModelSceneCamera
{
	#region public enum
	/// <summary>
	/// none doubles as the "not set" marker that TransitionTypeValue replaces with the default's
	/// value.
	/// </summary>
	public enum TransitionType
	{
		direct,
		polaire,
		none
	}

	#endregion

	#region public fields
	[XmlElement("ProjectionType")]
	public ModelSceneProjection m_modelProjectionType = new ModelSceneProjection();

	[XmlElement("Background")]
	public ModelSceneBackground m_background = new ModelSceneBackground();

	[XmlElement("Speeds")]
	public ModelSpeeds m_speeds = new ModelSpeeds();

	[XmlElement("Limits")]
	public ModelLimits m_limits = new ModelLimits();

	[XmlElement("Controls")]
	public ModelSceneControls m_controls = new ModelSceneControls();

	[XmlElement("SmoothDrag")]
	public float m_smoothDragMovement = 1f;

	[XmlElement("SlideShowTime")]
	public float m_slideShowTime = 10f;

	[XmlElement("AutoCameraRotation")]
	public bool? m_autoCameraRotation = new bool?(false);

	/// <summary>
	/// Ignored by both serializers, so it never appears in GetXMLFrags output or JSON and is only
	/// set in code.
	/// </summary>
	[XmlIgnore, JsonIgnore]
	public ModelSceneCamera.TransitionType m_transitionType = ModelSceneCamera.TransitionType.polaire;

	/// <summary>
	/// Has no initializer: the default instance leaves it null, while other instances and copies
	/// start with an empty list.
	/// </summary>
	[XmlArray("Positions"), XmlArrayItem("Position")]
	public List<ModelSceneCameraPosition> m_cameraPositions;

	#endregion

	#region private static fields

	[XmlIgnore]
	public static int m_cameraPositionIndex = -1;

	private static ModelSceneCamera defaultState;

	#endregion

	#region public properties

	/// <summary>
	/// Test if the field m_autoCameraRotation need to be serialize or deserialize
	/// </summary>
	/// <returns></returns>
	public bool ShouldSerializem_autoCameraRotation()
	{
		return m_autoCameraRotation.HasValue;
	}

	/// <summary>
	/// Return speeds
	/// </summary>
	public ModelSpeeds Speeds
	{
		get
		{
			// A null field means inherit; this fallback reads defaultState without a null check,
			// so a default must exist when it runs.
			if (this.m_speeds == null)
			{
				return defaultState.m_speeds;
			}
			else
			{
				return this.m_speeds;
			}
		}
	}

	/// <summary>
	/// Return limits
	/// </summary>
	public ModelLimits Limits
	{
		get
		{
			if (this.m_limits == null)
			{
				return defaultState.m_limits;
			}
			else
			{
				return this.m_limits;
			}
		}
	}

	/// <summary>
	/// Return the value of transitionType
	/// </summary>
	public ModelSceneCamera.TransitionType TransitionTypeValue
	{
		get
		{
			// Example: a parsed camera starts at none and, with the default at polaire, reports
			// polaire; with no default it reports none.
			if (this.m_transitionType == ModelSceneCamera.TransitionType.none)
			{
				if (ModelSceneCamera.defaultState == null)
				{
					return ModelSceneCamera.TransitionType.none;
				}
				return ModelSceneCamera.defaultState.m_transitionType;
			}
			return this.m_transitionType;
		}
	}

	/// <summary>
	/// Return modelProjectionType
	/// </summary>
	public ModelSceneProjection ModelProjectionType
	{
		get
		{
			if (this.m_modelProjectionType == null)
			{
				return defaultState.m_modelProjectionType;
			}
			return this.m_modelProjectionType;
		}
	}

	/// <summary>
	/// Return background
	/// </summary>
	public ModelSceneBackground Background
	{
		get
		{
			// Unlike Speeds and Limits, this getter returns null when neither the instance nor a
			// default has a background.
			if (this.m_background == null)
			{
				if (ModelSceneCamera.defaultState == null)
				{
					return null;
				}
				return ModelSceneCamera.defaultState.m_background;
			}
			return this.m_background;
		}
	}

	#endregion

	#region public

	public ModelSceneCamera()
	{
		// Field initializers run before this body, so the sub-objects they create become each
		// sub-type's default; the objects assigned here copy those values but are not the defaults
		// themselves.
		if (ModelSceneCamera.defaultState == null)
		{
			this.m_modelProjectionType = new ModelSceneProjection();
			this.m_background = new ModelSceneBackground();
			this.m_speeds = new ModelSpeeds();
			this.m_limits = new ModelLimits();
			this.m_controls = new ModelSceneControls();
			this.m_transitionType = ModelSceneCamera.TransitionType.polaire;
			ModelSceneCamera.defaultState = this;
		}
		else
		{
			// Every setting is blanked to its inherit value, so only what ParseXml or code sets
			// later overrides the default.
			this.m_smoothDragMovement = -1f;
			this.m_slideShowTime = -1f;
			this.m_autoCameraRotation = null;
			this.m_transitionType = ModelSceneCamera.TransitionType.none;
			this.m_cameraPositions = new List<ModelSceneCameraPosition>();
			this.m_modelProjectionType = null;
			this.m_background = null;
			this.m_speeds = null;
			this.m_limits = null;
			this.m_controls = null;
		}
	}

	public ModelSceneCamera(ModelSceneCamera toCopy)
	{
		// Deep copy: each non-null sub-object and every position is duplicated, so edits to the
		// copy leave the source unchanged.
		this.m_modelProjectionType = ((toCopy.m_modelProjectionType != null) ? new ModelSceneProjection(toCopy.m_modelProjectionType) : null);
		this.m_background = ((toCopy.m_background != null) ? new ModelSceneBackground(toCopy.m_background) : null);
		this.m_speeds = ((toCopy.m_speeds != null) ? new ModelSpeeds(toCopy.m_speeds) : null);
		this.m_limits = ((toCopy.m_limits != null) ? new ModelLimits(toCopy.m_limits) : null);
		this.m_controls = ((toCopy.m_controls != null) ? new ModelSceneControls(toCopy.m_controls) : null);
		this.m_smoothDragMovement = toCopy.m_smoothDragMovement;
		this.m_slideShowTime = toCopy.m_slideShowTime;
		this.m_autoCameraRotation = toCopy.m_autoCameraRotation;
		this.m_transitionType = toCopy.m_transitionType;
		this.m_cameraPositions = new List<ModelSceneCameraPosition>();
		if (toCopy.m_cameraPositions != null)
		{
			foreach (ModelSceneCameraPosition toCopy2 in toCopy.m_cameraPositions)
			{
				this.m_cameraPositions.Add(new ModelSceneCameraPosition(toCopy2));
			}
		}
	}

	/// <summary>
	/// Apply this ModelSceneCamera on the camera
	/// </summary>
	/// <param name="camera"></param>
	public void ConfigureCamera(ref Camera camera)
	{
		if (TransitionTypeValue == TransitionType.polaire)
		{
			// Polar transitions start from an unrotated camera before projection and background
			// are applied.
			camera.transform.localRotation = Quaternion.identity;
		}
		ModelProjectionType.ConfigureCamera(ref camera);
		ApplyConfigBackground(ref camera);
	}

	/// <summary>
	/// Apply background.
	/// </summary>
	/// <param name="camera"></param>
	public void ApplyConfigBackground(ref Camera camera)
	{
		// In external viewer mode a camera without its own background gets a private copy of the
		// default's, so later changes to it leave the shared default alone.
		if(AbstractControler.IsExternalViewerMode && this.m_background == null)
		{
			this.m_background = new ModelSceneBackground(defaultState.m_background);
		}

		if (this.Background != null)
		{
			this.Background.ConfigureCamera(ref camera);
		}
	}

	/// <summary>
	/// Reset the value defaultValue for all model
	/// </summary>
	public static void ResetDefaultStates()
	{
		ModelSceneCamera.defaultState = null;
		ModelSceneProjection.ResetDefaultStates();
		ModelSceneBackground.ResetDefaultStates();
		ModelSpeeds.ResetDefaultStates();
		ModelLimits.ResetDefaultStates();
		ModelSceneControls.ResetDefaultStates();
	}

	/// <summary>
	/// Recreate a xml string
	/// </summary>
	/// <returns></returns>
	public string GetXMLFrags()
	{
		MemoryStream memoryStream = new MemoryStream();
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(ModelSceneCamera));
		XmlSerializerNamespaces xmlSerializerNamespaces = new XmlSerializerNamespaces();
		// Mapping the empty prefix to the empty namespace keeps XmlSerializer from adding xmlns
		// attributes to the root.
		xmlSerializerNamespaces.Add("", "");
		XmlWriterSettings xmlWriterSettings = new XmlWriterSettings
		{
			OmitXmlDeclaration = true,
			Encoding = Encoding.UTF8
		};
		XmlWriter xmlWriter = XmlWriter.Create(memoryStream, xmlWriterSettings);
		// Null sub-objects and a null AutoCameraRotation are omitted, while -1 placeholders are
		// written as values.
		xmlSerializer.Serialize(xmlWriter, this, xmlSerializerNamespaces);
		memoryStream.Position = 0L;
		string text;
		using (StreamReader streamReader = new StreamReader(memoryStream))
		{
			text = streamReader.ReadToEnd();
		}
		// Removing the root tags leaves only the children, e.g.
		// <Camera><SmoothDrag>1</SmoothDrag></Camera> becomes <SmoothDrag>1</SmoothDrag>.
		text = text.Replace("<Camera>", "").Replace("</Camera>", "");
		return text;
	}

	/// <summary>
	/// In the internalViewer, empty the camera used by the last mode
	/// </summary>
	public void EmptyCameraParametersButPositions()
	{
		this.m_smoothDragMovement = -1f;
		this.m_slideShowTime = -1f;
		this.m_autoCameraRotation = null;
		this.m_transitionType = ModelSceneCamera.TransitionType.none;
		// The projection is kept unless its value is 24, the field's initial value; the
		// float.Epsilon bound makes this an exact match, so 24 clears it and 24.5 keeps it.
		if (this.m_modelProjectionType != null && Math.Abs(this.m_modelProjectionType.m_value - 24f) < float.Epsilon)
		{
			this.m_modelProjectionType = null;
		}
		this.m_background = null;
		this.m_speeds = null;
		this.m_limits = null;
		this.m_controls = null;
	}

	/// <summary>
	/// Parse xml for modeleSceneCamera
	/// </summary>
	/// <param name="reader"></param>
	/// <returns></returns>
	public static ModelSceneCamera ParseXml(XmlReader reader)
	{
		// Starts from an inherit-everything instance, or from the default itself when none exists,
		// and overwrites only the elements present.
		ModelSceneCamera result = new ModelSceneCamera();
		int depth = reader.Depth;
		while (reader.Depth == depth)
		{
			reader.Read();
		}
		while (reader.Depth > depth)
		{
			if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
			{
				switch (reader.Name)
				{
					// The Positions wrapper needs no parser of its own: the loop keeps reading,
					// meets its Position children at a greater depth and handles them in the
					// Position case.
					case "Positions":
						break;
					case "ProjectionType":
						// Each nested parser consumes its element's subtree up to the end tag, so
						// inner elements such as the projection's own ProjectionType never reach
						// this switch.
						result.m_modelProjectionType = ModelSceneProjection.ParseXml(reader);
						break;
					case "Background":
						result.m_background = ModelSceneBackground.ParseXml(reader);
						break;
					case "Speeds":
						result.m_speeds = ModelSpeeds.ParseXml(reader);
						break;
					case "Limits":
						result.m_limits = ModelLimits.ParseXml(reader);
						break;
					case "Controls":
						result.m_controls = ModelSceneControls.ParseXml(reader);
						break;
					case "SmoothDrag":
						result.m_smoothDragMovement = ParseHelper.GetValueAsFloat(reader);
						break;
					case "SlideShowTime":
						result.m_slideShowTime = ParseHelper.GetValueAsFloat(reader);
						break;
					case "AutoCameraRotation":
						result.m_autoCameraRotation = new bool?(ParseHelper.GetValueAsBool(reader));
						break;
					case "Position":
						// Relies on m_cameraPositions holding a list, which is the case for every
						// instance except the default.
						result.m_cameraPositions.Add(ModelSceneCameraPosition.ParseXml(reader));
						break;
					default:
						//display a warning if there is a bad tag name
						Debug.LogWarning("reader.Name not found " + reader.Name);
						break;
				}
			}
			reader.Read();
		}
		return result;
	}

	#endregion
}
