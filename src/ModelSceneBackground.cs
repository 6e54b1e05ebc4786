/*
 * Holds a scene's background settings (clear colour, skybox name and fixed-skybox flag) and
 * applies them to a Unity camera and the global render settings. ConfigureCamera is the entry
 * point: it sets the colour, then loads a cube map into a shared skybox material, clears the
 * skybox, or rescales the shared background sphere. Instances share a static default: after
 * ResetDefaultStates the first instance built becomes that default, and later ones start from its
 * values, which ParseXml then overrides element by element. Loading a new sky ends with a
 * coroutine that refreshes reflection probes two frames later.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Background
/// </summary>
[Serializable]
public class ModelSceneBackground
{
	#region public fields

	[XmlElement("BackgroundColor")]
	public Color m_backgroundColor = new Color(0.94509804f, 0.94509804f, 0.94509804f);

	[XmlElement("Skybox")]
	public string m_skybox = "";

	[XmlElement("FixedSkybox")]
	public bool? m_fixedSkybox;

	[JsonIgnore]
	private static ModelSceneBackground defaultState;

	[JsonIgnore]
	private static GameObject BackGroundSphere;

	/// <summary>
	/// test if the field m_fixedSkybox need to be serialize or deserialize
	/// </summary>
	/// <returns></returns>
	public bool ShouldSerializem_fixedSkybox()
	{
		// XmlSerializer and Json.NET both honour this ShouldSerialize pattern, so a null flag is
		// left out of the output.
		return m_fixedSkybox.HasValue;
	}

	public ModelSceneBackground()
	{
		// The first instance built after ResetDefaultStates becomes the default itself, so later
		// edits or parsing on it shape every instance built after it.
		if (defaultState == null)
		{
			defaultState = this;
		}
		else
		{
			this.m_backgroundColor = ModelSceneBackground.defaultState.m_backgroundColor;
			this.m_skybox = ModelSceneBackground.defaultState.m_skybox;
			this.m_fixedSkybox = ModelSceneBackground.defaultState.m_fixedSkybox;
		}
	}

	public ModelSceneBackground(ModelSceneBackground toCopy)
	{
		this.m_backgroundColor = toCopy.m_backgroundColor;
		this.m_skybox = toCopy.m_skybox;
		this.m_fixedSkybox = toCopy.m_fixedSkybox;
	}

	public void ConfigureCamera(ref Camera cam)
	{
		cam.backgroundColor = this.m_backgroundColor;
		// Taken when the name is non-empty and the sphere is absent or shows another material;
		// Unity suffixes per-renderer material copies with " (Instance)", so sky "Sea" matches
		// only a sphere material named "Sea (Instance)".
		if ((this.m_skybox != "" || this.m_skybox != string.Empty) && (ModelSceneBackground.BackGroundSphere == null || this.m_skybox + " (Instance)" != ModelSceneBackground.BackGroundSphere.GetComponent<Renderer>().material.name))
		{
			Skybox skybox = cam.gameObject.GetComponent<Skybox>();
			if (skybox == null)
			{
				skybox = cam.gameObject.AddComponent<Skybox>();
			}
			// Reapplies only when the camera has no sky material or one with another name;
			// ApplySkybox renames the material to m_skybox, so repeated calls with the same name
			// load nothing.
			if (skybox.material == null)
			{
				this.ApplySkybox(ref cam);
			}
			else if (skybox.material.name != this.m_skybox)
			{
				this.ApplySkybox(ref cam);
			}
			// Returning here skips UpdateSizeSkybox for this call.
			return;
		}
		// An empty name removes any existing sky; a non-empty name that matches the sphere falls
		// through to the resize only.
		if (this.m_skybox == "" || this.m_skybox == string.Empty)
		{
			if (cam.gameObject.GetComponent<Skybox>() != null)
			{
				this.ResetSkybox(ref cam);
			}
		}
		this.UpdateSizeSkybox();
	}

	private void ApplySkybox(ref Camera cam)
	{
		// The skybox is the void skybox material holding the cube map of that name.
		this.SetCubeMapToRenderSettingSkyBox(Resources.Load<Cubemap>("Skyboxes/" + this.m_skybox));
		// This rename is what the name comparison in ConfigureCamera checks on the next call.
		if (RenderSettings.skybox != null)
		{
			RenderSettings.skybox.name = this.m_skybox;
		}
	}

	private void SetCubeMapToRenderSettingSkyBox(Cubemap cm)
	{
		// Resources.Load returns null when no cube map of that name exists, and then nothing
		// changes.
		if (cm != null)
		{
			// With no global sky yet, the void material goes onto Camera.main's Skybox component,
			// which must already exist, and also becomes RenderSettings.skybox, so both share one
			// material.
			if (RenderSettings.skybox == null)
			{
				Skybox skybox = Camera.main.gameObject.GetComponent<Skybox>();
				skybox.material = Resources.Load<Material>("DONOTDELETE/DONOTDELETE_VoidSkybox");
				skybox.material.name = this.m_skybox;
				RenderSettings.skybox = skybox.material;
				CameraManager.Instance.InitSkyboxMaterial(skybox.material);
			}
			// Setting the cube map on the shared material's _Tex property changes the camera sky
			// and the global sky together.
			RenderSettings.skybox.SetTexture("_Tex", cm);
			this.ApplyRenderSetting();
			// This class is not a MonoBehaviour, so the coroutine is hosted on the
			// ResourcesManager instance.
			ResourcesManager.Instance.StartCoroutine(this.RefreshReflectionProbeCoroutine());
		}
	}

	private System.Collections.IEnumerator RefreshReflectionProbeCoroutine()
	{
		// Two frame ends pass with the new sky before the reflection probes are refreshed and
		// camera rendering is unfrozen.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		AbstractControler.AbstractInstance.RefreshReflectionProb();
		CameraManager.Instance.UnFreezeCamRenderAfterOneFrame();
	}

	private void ApplyRenderSetting()
	{
		RenderSettings.ambientMode = AmbientMode.Skybox;
		DynamicGI.UpdateEnvironment();
	}

	private void UpdateSizeSkybox()
	{
		if (ModelSceneBackground.BackGroundSphere != null)
		{
			// Uniform scale is 80 times the far clip distance, e.g. a far plane of 1000 gives
			// 80000 on each axis.
			ModelSceneBackground.BackGroundSphere.transform.localScale = Vector3.one * Camera.main.farClipPlane * 80f;
		}
	}

	private void ResetSkybox(ref Camera cam)
	{
		cam.gameObject.GetComponent<Skybox>().material = null;
		RenderSettings.skybox = null;
		// Flat ambient replaces skybox ambient before the environment is recomputed, so lighting
		// stops sampling the cleared sky.
		RenderSettings.ambientMode = AmbientMode.Flat;
		DynamicGI.UpdateEnvironment();
		this.DestroyBackgroundSphere();
	}

	/// <summary>
	/// Destroy the background sphere
	/// </summary>
	private void DestroyBackgroundSphere()
	{
		if (ModelSceneBackground.BackGroundSphere != null)
		{
			// Unity's null comparison treats a destroyed object as null, so the field still
			// compares equal to null afterwards.
			UnityEngine.Object.DestroyImmediate(ModelSceneBackground.BackGroundSphere);
		}
	}
	#endregion

	#region Pubic static fields
	/// <summary>
	/// Reset the static value defaultState
	/// </summary>
	public static void ResetDefaultStates()
	{
		ModelSceneBackground.defaultState = null;
	}

	/// <summary>
	/// Parse xml for modeleSceneBackground
	/// </summary>
	/// <param name="reader"></param>
	/// <returns></returns>
	public static ModelSceneBackground ParseXml(XmlReader reader)
	{
		// The result starts from the default's values, or becomes the default when none exists, so
		// absent child elements keep those values.
		ModelSceneBackground result = new ModelSceneBackground();
		int depth = reader.Depth;
		// Starting on the element itself, the first loop steps to its first child; the second runs
		// until the reader is back at the element's end tag, which the caller's loop then reads
		// past.
		while (reader.Depth == depth)
		{
			reader.Read();
		}
		while (reader.Depth > depth)
		{
			// Empty elements such as <Skybox/> are skipped and leave the previous value.
			if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
			{
				switch (reader.Name)
				{
					case "BackgroundColor":
						result.m_backgroundColor = ParseHelper.GetValueAsColor(reader);
						break;
					case "Skybox":
						result.m_skybox = ParseHelper.GetValueAsString(reader);
						break;
					case "FixedSkybox":
						result.m_fixedSkybox = new bool?(ParseHelper.GetValueAsBool(reader));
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
