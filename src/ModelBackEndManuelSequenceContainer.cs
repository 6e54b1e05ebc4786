using System;

/// <summary>
/// One sequence of a manual, with its place in the manual.
/// </summary>
[Serializable]
public class ModelBackEndManuelSequenceContainer : ModelBackEndGeneric<ModelBackEndManuelSequenceContainer>
{
	public int id;
	public string sequence_id = string.Empty;
	public int order_id;
}
