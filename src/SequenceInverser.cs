using System;

/// <summary>
/// Builds the inverse of the current sequence (its steps in reverse order) and hands back the new sequence id.
/// The copy is made on the back end, then each step takes its new place as its id, in the step and in the POI
/// it holds, and the copy is saved.
/// </summary>
public class SequenceInverser
{
    public void InverseSequence(Callback<int> onDone)
    {
        GlobalModelManager.Instance.DuplicateCurrentSequence((ModelBackEndSequence copy) =>
        {
            copy.SortStepsById();
            copy.steps.Reverse();
            for (int i = 0; i < copy.steps.Count; i++)
            {
                copy.steps[i].Id = i;
                if (!string.IsNullOrEmpty(copy.steps[i].xml))
                {
                    ModelScenePOI poi = ModelScenePOI.LoadFromText(copy.steps[i].xml);
                    poi.m_id = i.ToString();
                    copy.steps[i].xml = poi.GetXMLFrags();
                }
            }
            GlobalModelManager.Instance.UpdateSequence(GlobalModelManager.Instance.ProjectId, copy, (ModelBackEndSequence inversed) => onDone(inversed.id));
        });
    }
}
