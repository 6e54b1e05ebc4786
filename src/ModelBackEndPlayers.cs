using System;
using System.Collections.Generic;

/// <summary>
/// The projects of a user: players and manuals.
/// </summary>
[Serializable]
public class ModelBackEndPlayers : ModelBackEndGeneric<ModelBackEndPlayers>
{
	public List<ModelBackEndPlayer> players = new List<ModelBackEndPlayer>();
	public List<ModelBackEndManuel> manuels = new List<ModelBackEndManuel>();
}
