/*
 * A manual as the back end stores it, read from and written to JSON through the shared
 * ModelBackEndGeneric helpers.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A manual: an ordered list of sequences taken from players.
/// </summary>
[Serializable]
public class ModelBackEndManuel : ModelBackEndAbstractPlayerManuel
{
	public List<ModelBackEndManuelSequenceContainer> sequencesContainer = new List<ModelBackEndManuelSequenceContainer>();

	public ModelBackEndManuel()
	{
	}

	public override ProjectType GetProjectType()
	{
		return ProjectType.Manuel;
	}

	/// <summary>
	/// Gives null for an empty reply or one that does not parse.
	/// </summary>
	public static ModelBackEndManuel Deserialize(string json)
	{
		return ModelBackEndGeneric<ModelBackEndManuel>.Deserialize(json);
	}

	/// <summary>
	/// Leaves out null fields, using the shared settings.
	/// </summary>
	public string Serialize()
	{
		return ModelBackEndGeneric<ModelBackEndManuel>.Serialize(this);
	}
}
