/*
 * Names the XML files for the user interface, its style and the loading screen, each paired with a
 * location string that defaults to "streamingassets" for interface and style and "resource" for
 * the loading screen. There is no shared default: new instances take the field initializers, the
 * copy constructor duplicates all six strings, ParseXml overrides those present, and GetXMLFrags
 * serializes the whole object to text.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[Serializable, XmlRoot("Interface")]
public class ModelSceneInterface
{
	#region public fields
	[XmlElement("InterfaceFileName")]
	public string m_uiXmlFileName = "";

	[XmlElement("InterfaceLocalization")]
	public string m_interfaceLocalization = "streamingassets";

	[XmlElement("StyleFileName")]
	public string m_styleXmlFileName = string.Empty;

	[XmlElement("StyleLocalization")]
	public string m_styleLocalization = "streamingassets";

	[XmlElement("LoadingStyleFileName")]
	public string m_LoadingScreenXmlFileName = "LoadingScreen";

	[XmlElement("LoadingLocalization")]
	public string m_LoadingScreenLocalization = "resource";
	#endregion

	#region public
	public ModelSceneInterface()
	{
	}

	/// <summary>
	/// Copy constructor
	/// </summary>
	/// <param name="toCopy"></param>
	public ModelSceneInterface(ModelSceneInterface toCopy)
	{
		this.m_uiXmlFileName = toCopy.m_uiXmlFileName;
		this.m_interfaceLocalization = toCopy.m_interfaceLocalization;
		this.m_styleXmlFileName = toCopy.m_styleXmlFileName;
		this.m_styleLocalization = toCopy.m_styleLocalization;
		this.m_LoadingScreenXmlFileName = toCopy.m_LoadingScreenXmlFileName;
		this.m_LoadingScreenLocalization = toCopy.m_LoadingScreenLocalization;
	}

	/// <summary>
	/// Recreate a xml file
	/// </summary>
	/// <returns></returns>
	public string GetXMLFrags()
	{
		MemoryStream memoryStream = new MemoryStream();
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(ModelSceneInterface));
		XmlSerializerNamespaces xmlSerializerNamespaces = new XmlSerializerNamespaces();
		// The empty prefix mapping keeps xmlns attributes off the root element.
		xmlSerializerNamespaces.Add("", "");
		XmlWriterSettings xmlWriterSettings = new XmlWriterSettings
		{
			OmitXmlDeclaration = true,
			Encoding = Encoding.UTF8
		};
		XmlWriter xmlWriter = XmlWriter.Create(memoryStream, xmlWriterSettings);
		// Unlike the camera version, the <Interface> root element stays in the returned text.
		xmlSerializer.Serialize(xmlWriter, this, xmlSerializerNamespaces);
		// Rewinding lets the reader start at the first byte written.
		memoryStream.Position = 0L;
		string result;
		using (StreamReader streamReader = new StreamReader(memoryStream))
		{
			result = streamReader.ReadToEnd();
		}
		return result;
	}

	/// <summary>
	/// PArse xml for ModelSceneInterface
	/// </summary>
	/// <param name="reader"></param>
	/// <returns></returns>
	public static ModelSceneInterface ParseXml(XmlReader reader)
	{
		// Values absent from the XML keep the field initializers.
		ModelSceneInterface result = new ModelSceneInterface();
		int depth = reader.Depth;
		while (reader.Depth == depth)
		{
			reader.Read();
		}
		while (reader.Depth > depth)
		{
			// Empty elements are skipped, so <StyleFileName/> leaves the initial empty string.
			if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
			{
				switch (reader.Name)
				{
					case "InterfaceFileName":
						result.m_uiXmlFileName = ParseHelper.GetValueAsString(reader);
						break;
					case "InterfaceLocalization":
						result.m_interfaceLocalization = ParseHelper.GetValueAsString(reader);
						break;
					case "StyleFileName":
						result.m_styleXmlFileName = ParseHelper.GetValueAsString(reader);
						break;
					case "StyleLocalization":
						result.m_styleLocalization = ParseHelper.GetValueAsString(reader);
						break;
					case "LoadingStyleFileName":
						result.m_LoadingScreenXmlFileName = ParseHelper.GetValueAsString(reader);
						break;
					case "LoadingLocalization":
						result.m_LoadingScreenLocalization = ParseHelper.GetValueAsString(reader);
						break;
					default:
						//display a warning if there is a bad tag name
						Debug.LogWarning("reader.Name not found " + reader.Name);
						break;
				}
			}
			reader.Read();
		}
		return result;
	}
	#endregion
}
