using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Kept on a part whose material was changed at run time (material animations): the colours and
/// tilings its renderer materials had before, so the change can be undone.
/// </summary>
public class MaterialRuntimeMetaData : MonoBehaviour
{
	public List<Color> _originalColors = new List<Color>();
	public List<Vector2> _originalTilings = new List<Vector2>();

	/// <summary>
	/// Stores the original materials of the renderer once (the first change wins).
	/// </summary>
	public static void SaveOriginalMaterials(Renderer renderer)
	{
		if (renderer == null || renderer.GetComponent<MaterialRuntimeMetaData>() != null)
		{
			return;
		}
		MaterialRuntimeMetaData metaData = renderer.gameObject.AddComponent<MaterialRuntimeMetaData>();
		foreach (Material material in renderer.materials)
		{
			metaData._originalColors.Add(material != null ? material.color : Color.white);
			metaData._originalTilings.Add(material != null ? material.mainTextureScale : Vector2.one);
		}
	}

	/// <summary>
	/// Puts back the original materials of the renderer, if they were changed.
	/// </summary>
	public static void RestoreOriginalMaterials(Renderer renderer)
	{
		if (renderer == null)
		{
			return;
		}
		MaterialRuntimeMetaData metaData = renderer.GetComponent<MaterialRuntimeMetaData>();
		if (metaData == null)
		{
			return;
		}
		Material[] materials = renderer.materials;
		for (int i = 0; i < materials.Length && i < metaData._originalColors.Count; i++)
		{
			if (materials[i] != null)
			{
				materials[i].color = metaData._originalColors[i];
				materials[i].mainTextureScale = metaData._originalTilings[i];
			}
		}
	}
}
