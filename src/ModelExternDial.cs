using System;

/// <summary>
/// Global information handed over by the hosting page (or built locally): the back-end server and
/// the user language.
/// </summary>
[Serializable]
public class ModelExternDial
{
	[Serializable]
	public class ServerInfo
	{
		public string BackendURL = string.Empty;
	}

	[Serializable]
	public class UserInfo
	{
		public string Langague = "fr";
	}

	public ServerInfo server = new ServerInfo();
	public UserInfo user = new UserInfo();
}
