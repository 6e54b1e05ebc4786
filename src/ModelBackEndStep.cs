using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// A step of a sequence on the back end. Its id is its place in the sequence and is also the id
/// of the matching POI of the scene; medias and annotations belong to the step.
/// </summary>
[Serializable]
public class ModelBackEndStep : ModelBackEndGeneric<ModelBackEndStep>
{
	public int id;
	public string name = string.Empty;
	public string description = string.Empty;
	public string xml = string.Empty;
	public List<ModelBackEndAttachments> medias = new List<ModelBackEndAttachments>();
	public List<ModelBackEndAnnotation> annotations = new List<ModelBackEndAnnotation>();

	/// <summary>
	/// Sets the place of the step in its sequence.
	/// </summary>
	[JsonIgnore]
	public int Id
	{
		set { id = value; }
	}

	/// <summary>
	/// Removes the media stored under that storage id (or, for an upload not finished, that name).
	/// </summary>
	public void RemoveMedia(string mediaId)
	{
		if (medias == null)
			return;
		medias.RemoveAll(m => m != null && ((!string.IsNullOrEmpty(m.storageId) && m.storageId == mediaId) || m.id.ToString() == mediaId));
	}

	/// <summary>
	/// Adds the media or replaces the entry of the same upload (same storage id, or same name while
	/// the upload has no storage id yet).
	/// </summary>
	public void UpdateMedia(ModelBackEndAttachments media)
	{
		if (medias == null)
			medias = new List<ModelBackEndAttachments>();
		int index = medias.FindIndex(m => IsSameMedia(m, media));
		if (index != -1)
			medias[index] = media;
		else
			medias.Add(media);
	}

	public void RemoveMedia(ModelBackEndAttachments media)
	{
		if (medias == null)
			return;
		medias.RemoveAll(m => IsSameMedia(m, media));
	}

	static bool IsSameMedia(ModelBackEndAttachments a, ModelBackEndAttachments b)
	{
		if (a == null || b == null)
			return false;
		if (!string.IsNullOrEmpty(a.storageId) && !string.IsNullOrEmpty(b.storageId))
			return a.storageId == b.storageId;
		return a.name == b.name;
	}

	/// <summary>
	/// Takes what the editor changed in the POI of the step: its texts, its annotations and its
	/// scene description (the POI as XML).
	/// </summary>
	public void UpdateWithPoi(ModelScenePOI poi)
	{
		if (poi.m_sceneMarkerModel != null)
		{
			name = poi.m_sceneMarkerModel.CheckPOITitle() ?? string.Empty;
			description = poi.m_sceneMarkerModel.CheckPOIDescription() ?? string.Empty;
		}
		if (poi.m_scene3DModel != null)
			RevertSpecialCaseChangeFromBackup(poi.m_scene3DModel._annotations);
		xml = poi.GetXMLFrags();
	}

	/// <summary>
	/// Cancelling the changes of a step puts back the annotations the step had at the backup; the
	/// ones created since then are dropped from the step.
	/// </summary>
	public void RevertSpecialCaseChangeFromBackup(List<ModelBackEndAnnotation> backupAnnotations)
	{
		annotations = new List<ModelBackEndAnnotation>();
		if (backupAnnotations != null)
		{
			foreach (ModelBackEndAnnotation annotation in backupAnnotations)
			{
				if (annotation != null)
					annotations.Add(new ModelBackEndAnnotation(annotation));
			}
		}
	}
}
