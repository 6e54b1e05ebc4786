using System;

/// <summary>
/// A text annotation of a step, stored on the back end.
/// </summary>
[Serializable]
public class ModelBackEndAnnotation : ModelBackEndGeneric<ModelBackEndAnnotation>
{
	public int id;
	public string text = string.Empty;

	public ModelBackEndAnnotation()
	{
	}

	public ModelBackEndAnnotation(ModelBackEndAnnotation toCopy)
	{
		id = toCopy.id;
		text = toCopy.text;
	}
}
