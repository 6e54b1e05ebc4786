using System;
using System.Collections.Generic;

/// <summary>
/// A sequence of a player: its texts, its thumbnail and its steps (ordered by id).
/// </summary>
[Serializable]
public class ModelBackEndSequence : ModelBackEndGeneric<ModelBackEndSequence>
{
	public int id;
	public string name = string.Empty;
	public string description = string.Empty;
	public ModelBackEndAttachments thumbnail;
	public List<ModelBackEndStep> steps = new List<ModelBackEndStep>();

	public ModelBackEndSequence()
	{
	}

	#region Steps

	public void SortStepsById()
	{
		if (steps != null)
			steps.Sort((a, b) => a.id.CompareTo(b.id));
	}

	public ModelBackEndStep GetBackEndStepWithId(string stepId)
	{
		if (steps == null)
			return null;
		return steps.Find(s => s != null && s.id.ToString() == stepId);
	}

	/// <summary>
	/// Makes room at index: the steps at that place or after move one place on, then the new step
	/// takes the index.
	/// </summary>
	public void InsertNewStepAndUpdateId(ModelBackEndStep newStep, int index)
	{
		if (steps == null)
			steps = new List<ModelBackEndStep>();
		foreach (ModelBackEndStep step in steps)
		{
			if (step.id >= index)
				step.id++;
		}
		newStep.id = index;
		steps.Add(newStep);
	}

	/// <summary>
	/// Removes the step and closes the gap: the steps after it move one place back.
	/// </summary>
	public void RemoveStepAndUpdateId(string stepId)
	{
		ModelBackEndStep removed = GetBackEndStepWithId(stepId);
		if (removed == null)
			return;
		steps.Remove(removed);
		foreach (ModelBackEndStep step in steps)
		{
			if (step.id > removed.id)
				step.id--;
		}
	}

	/// <summary>
	/// Writes the steps of the scene into the back-end steps: each POI updates the step of the
	/// same id (texts and the POI description as XML).
	/// </summary>
	public void UpdateAllBackEndStepsWithPois(ModelScene scene)
	{
		if (scene == null || scene.m_poisModel == null)
			return;
		foreach (ModelScenePOI poi in scene.m_poisModel)
		{
			if (poi == null)
				continue;
			ModelBackEndStep step = GetBackEndStepWithId(poi.m_id);
			if (step != null)
				step.UpdateWithPoi(poi);
		}
	}

	public void UpdateStepMedia(string stepId, ModelBackEndAttachments media)
	{
		ModelBackEndStep step = GetBackEndStepWithId(stepId);
		if (step != null && media != null)
			step.UpdateMedia(media);
	}

	public void RemoveStepMedia(string stepId, ModelBackEndAttachments media)
	{
		ModelBackEndStep step = GetBackEndStepWithId(stepId);
		if (step != null && media != null)
			step.RemoveMedia(media);
	}

	#endregion
}
