using System;

/// <summary>
/// The logged-in user and its organisation.
/// </summary>
[Serializable]
public class ModelBackEndUser : ModelBackEndGeneric<ModelBackEndUser>
{
	public int id;
	public string login = string.Empty;
	public string firstName = string.Empty;
	public string lastName = string.Empty;
	public string email = string.Empty;
	public ModelBackEndOrganisation organisation;

	/// <summary>
	/// An organisation is unlimited only when the back end says so; without an organisation it is
	/// not.
	/// </summary>
	public bool IsUnlimitedOrganisation()
	{
		return organisation != null && organisation.unlimited;
	}
}
