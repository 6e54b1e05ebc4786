/*
 * Gives one editor material to every renderer under a target object and takes it back again. The
 * animation value decides which: above zero, each renderer's original materials are saved through
 * MaterialRuntimeMetaData and each of its material instances gets m_material's settings; zero or
 * below, the saved materials are restored. StartAnim and Rewind clear _lastValue before calling
 * the base, and Kill rewinds the target after the base Kill. The copy constructor makes new
 * ModelEditorMaterial objects, so a copy can be edited without changing its source.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Gives a material (ModelEditorMaterial) to an object and its children. ISswMaterial marks the
/// material read from the CAD file (swOriginalModelMaterial keeps it when the user overrides it).
/// XML element &lt;Material&gt;.
/// </summary>
[Serializable]
public class ModelScene3DMaterialAnimation : ModelScene3DAnimation
{
	[XmlElement("Material")]
	public ModelEditorMaterial m_material;

	[XmlElement("IsSwMaterial")]
	public bool ISswMaterial = false;

	[XmlElement("SwOriginalMaterial")]
	public ModelEditorMaterial swOriginalModelMaterial;

	[XmlElement("SwMaterialName")]
	public string swMatName = string.Empty;

	public ModelScene3DMaterialAnimation()
	{
		m_duration = 0f;
	}

	public ModelScene3DMaterialAnimation(ModelScene3DMaterialAnimation toCopy) : base(toCopy)
	{
		// A null material stays null in the copy; any other material is duplicated rather than
		// shared.
		m_material = toCopy.m_material != null ? new ModelEditorMaterial(toCopy.m_material) : null;
		ISswMaterial = toCopy.ISswMaterial;
		swOriginalModelMaterial = toCopy.swOriginalModelMaterial != null ? new ModelEditorMaterial(toCopy.swOriginalModelMaterial) : null;
		swMatName = toCopy.swMatName;
	}

	public override AnimationType GetAnimationType()
	{
		return AnimationType.Material;
	}

	public override ModelScene3DAnimation CreateCopy()
	{
		return new ModelScene3DMaterialAnimation(this);
	}

	public override void StartAnim(GameObject go, bool fwd, AnimationModeToPlay mode)
	{
		// Editing a material applies it again even when the value did not change.
		_lastValue = -1f;
		base.StartAnim(go, fwd, mode);
	}

	public override void Rewind(GameObject go)
	{
		// Cleared here for the same reason as in StartAnim, before the base rewind runs.
		_lastValue = -1f;
		base.Rewind(go);
	}

	/// <summary>
	/// The object gets its own materials back.
	/// </summary>
	public override void Kill()
	{
		base.Kill();
		// Rewind needs m_GameObject, so it runs on the target that the animation still refers to
		// after base.Kill.
		Rewind(m_GameObject);
	}

	protected override void ApplyValue(GameObject go, float value)
	{
		if (go == null)
		{
			return;
		}
		// GetComponentsInChildren without an argument skips inactive children, so renderers under
		// hidden objects are neither changed nor restored.
		foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
		{
			// Renderers tagged Edge keep whatever material they have, both when applying and when
			// restoring.
			if (renderer.CompareTag("Edge"))
			{
				continue;
			}
			// The material is not blended: any value above zero applies it in full, so 0.01 and 1
			// give the same result. A null m_material falls through to restore even for positive
			// values.
			if (value > 0f && m_material != null)
			{
				// The originals are saved before anything is changed, so the restore branch can
				// put them back.
				MaterialRuntimeMetaData.SaveOriginalMaterials(renderer);
				// In Unity, renderer.materials returns instances for this renderer, so the edit
				// leaves the shared materials of other objects untouched.
				foreach (Material material in renderer.materials)
				{
					m_material.ApplyToMaterial(material);
				}
			}
			else
			{
				MaterialRuntimeMetaData.RestoreOriginalMaterials(renderer);
			}
		}
	}

	protected override bool ParseTag(XmlReader reader)
	{
		switch (reader.Name)
		{
			case "Material": m_material = ModelEditorMaterial.ParseXml(reader); return true;
			case "IsSwMaterial": ISswMaterial = ParseHelper.GetValueAsBool(reader); return true;
			case "SwOriginalMaterial": swOriginalModelMaterial = ModelEditorMaterial.ParseXml(reader); return true;
			case "SwMaterialName": swMatName = ParseHelper.GetValueAsString(reader); return true;
		}
		return false;
	}

	public static ModelScene3DMaterialAnimation ParseXml(XmlReader reader)
	{
		ModelScene3DMaterialAnimation result = new ModelScene3DMaterialAnimation();
		result.ParseChildren(reader);
		return result;
	}
}
