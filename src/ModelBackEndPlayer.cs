using System;
using System.Collections.Generic;

/// <summary>
/// A player: a converted CAD document (documentId on the conversion server) and its sequences.
/// </summary>
[Serializable]
public class ModelBackEndPlayer : ModelBackEndAbstractPlayerManuel
{
	public string documentId = string.Empty;
	public double lastUpdatedDocumentId;
	public List<ModelBackEndSequence> sequences = new List<ModelBackEndSequence>();

	public ModelBackEndPlayer()
	{
	}

	public override ProjectType GetProjectType()
	{
		return ProjectType.Player;
	}

	public static ModelBackEndPlayer Deserialize(string json)
	{
		return ModelBackEndGeneric<ModelBackEndPlayer>.Deserialize(json);
	}

	public string Serialize()
	{
		return ModelBackEndGeneric<ModelBackEndPlayer>.Serialize(this);
	}
}
