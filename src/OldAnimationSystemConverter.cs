using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Brings scenes written with an older animation system up to the current version
/// (ModelScene3D.m_versionNumber) and lists the texture packages the material animations of the
/// default state need.
/// </summary>
public class OldAnimationSystemConverter
{
	/// <summary>
	/// Version of the animation system written by this player.
	/// </summary>
	public static float m_currentVersionNumber = 2.1f;

	/// <summary>
	/// Material animations written before 1.4 had no texture packages: their empty texture names
	/// are set to "none" ("-666").
	/// </summary>
	private const float c_firstTexturesVersion = 1.4f;

	public OldAnimationSystemConverter()
	{
	}

	/// <summary>
	/// Converts the scene, one POI per frame.
	/// </summary>
	public IEnumerator ConvertCoroutine(ModelScene ms)
	{
		if (ms == null)
		{
			yield break;
		}
		ConvertPoi(ms.m_defaultStateModel);
		if (ms.m_poisModel != null)
		{
			foreach (ModelScenePOI poi in ms.m_poisModel)
			{
				ConvertPoi(poi);
				yield return null;
			}
		}
	}

	public void ConvertModelSceneToNewAnimation(ModelScene ms)
	{
		if (ms == null)
		{
			return;
		}
		ConvertPoi(ms.m_defaultStateModel);
		if (ms.m_poisModel != null)
		{
			foreach (ModelScenePOI poi in ms.m_poisModel)
			{
				ConvertPoi(poi);
			}
		}
	}

	/// <summary>
	/// Updates the material animations of the default state (old ones when convertOld) and
	/// returns the number of texture packages they name.
	/// </summary>
	public static int UpDateOldMaterialAnimation(ModelScene ms, bool convertOld)
	{
		if (ms == null || ms.m_defaultStateModel == null || ms.m_defaultStateModel.m_scene3DModel == null)
		{
			return 0;
		}
		int nbTextures = 0;
		foreach (ModelScene3DAnimation anim in ms.m_defaultStateModel.m_scene3DModel.m_animations)
		{
			ModelScene3DMaterialAnimation materialAnim = anim as ModelScene3DMaterialAnimation;
			if (materialAnim == null || materialAnim.m_material == null)
			{
				continue;
			}
			if (convertOld)
			{
				ClearTextures(materialAnim.m_material);
			}
			foreach (string textureName in GetTextureNames(materialAnim.m_material))
			{
				if (ModelEditorMaterial.HasTexture(textureName))
				{
					nbTextures++;
				}
			}
		}
		return nbTextures;
	}

	private static void ConvertPoi(ModelScenePOI poi)
	{
		if (poi == null || poi.m_scene3DModel == null)
		{
			return;
		}
		ModelScene3D scene3D = poi.m_scene3DModel;
		if (scene3D.m_versionNumber >= m_currentVersionNumber)
		{
			return;
		}
		if (scene3D.m_versionNumber < c_firstTexturesVersion)
		{
			foreach (ModelScene3DAnimation anim in scene3D.m_animations)
			{
				ModelScene3DMaterialAnimation materialAnim = anim as ModelScene3DMaterialAnimation;
				if (materialAnim != null && materialAnim.m_material != null)
				{
					ClearTextures(materialAnim.m_material);
				}
			}
		}
		scene3D.m_versionNumber = m_currentVersionNumber;
	}

	private static void ClearTextures(ModelEditorMaterial material)
	{
		if (string.IsNullOrEmpty(material.m_albedoTextureName)) material.m_albedoTextureName = ModelEditorMaterial.NOTEXTURE;
		if (string.IsNullOrEmpty(material.m_metallicTextureName)) material.m_metallicTextureName = ModelEditorMaterial.NOTEXTURE;
		if (string.IsNullOrEmpty(material.m_NormalTextureName)) material.m_NormalTextureName = ModelEditorMaterial.NOTEXTURE;
		if (string.IsNullOrEmpty(material.m_HeightTextureName)) material.m_HeightTextureName = ModelEditorMaterial.NOTEXTURE;
		if (string.IsNullOrEmpty(material.m_OcclusionTextureName)) material.m_OcclusionTextureName = ModelEditorMaterial.NOTEXTURE;
		if (string.IsNullOrEmpty(material.m_EmissionTextureName)) material.m_EmissionTextureName = ModelEditorMaterial.NOTEXTURE;
	}

	private static List<string> GetTextureNames(ModelEditorMaterial material)
	{
		return new List<string>()
		{
			material.m_albedoTextureName,
			material.m_metallicTextureName,
			material.m_NormalTextureName,
			material.m_HeightTextureName,
			material.m_OcclusionTextureName,
			material.m_EmissionTextureName
		};
	}
}
