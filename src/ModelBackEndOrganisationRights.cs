using System;

/// <summary>
/// What the organisation of the user may do. Every right is refused until the back end grants it.
/// </summary>
[Serializable]
public class ModelBackEndOrganisationRights : ModelBackEndGeneric<ModelBackEndOrganisationRights>
{
	public bool canUseEditorFatClient = false;
	public bool canCreateAnotherPlayer = false;
	public int playerMaxAllowed = 1;
}
