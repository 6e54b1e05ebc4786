using System;

/// <summary>
/// One metadata entry of a 3D part (from the CAD file): its type, its title and its value.
/// </summary>
[Serializable]
public class Metadata
{
	public string Type;
	public string Title;
	public string Value;

	public Metadata()
	{
	}
}
