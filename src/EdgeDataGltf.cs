using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The edges of one mesh of the model and the parts that show that mesh (LinkedgameObjects). The
/// loader keeps the edges as read from the converter (_edgesXml:
/// &lt;Edges&gt;&lt;Edge type="Line"&gt;&lt;Point&gt;...&lt;/Point&gt;...&lt;/Edge&gt;...&lt;/Edges&gt;) until the
/// edges are first shown (ConvertAndCleanEdgeXml).
/// </summary>
public class EdgeDataGltf
{
	[XmlRoot("Edges")]
	public class EdgesXml
	{
		[XmlElement("Edge")]
		public List<EdgeGltf> Edges = new List<EdgeGltf>();
	}

	public List<EdgeGltf> EdgeGltf = new List<EdgeGltf>();
	public List<GameObject> LinkedgameObjects = new List<GameObject>();

	/// <summary>
	/// Edges not read yet (converter XML).
	/// </summary>
	public string _edgesXml = string.Empty;

	public EdgeDataGltf()
	{
	}

	/// <summary>
	/// Reads the edges still in XML and drops the ones that can't be drawn; false when nothing is
	/// left to draw (or no part shows the mesh).
	/// </summary>
	public bool ConvertAndCleanEdgeXml(bool isDatakit)
	{
		if (EdgeGltf == null)
		{
			EdgeGltf = new List<EdgeGltf>();
		}
		if (!string.IsNullOrEmpty(_edgesXml))
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(EdgesXml));
				EdgesXml edges = serializer.Deserialize(new StringReader(_edgesXml)) as EdgesXml;
				if (edges != null && edges.Edges != null)
				{
					EdgeGltf.AddRange(edges.Edges);
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("Edges can't be read : " + e.Message);
			}
			_edgesXml = string.Empty;
		}
		EdgeGltf.RemoveAll(edge => edge == null || !edge.IsValid());
		LinkedgameObjects.RemoveAll(go => go == null);
		return EdgeGltf.Count > 0 && LinkedgameObjects.Count > 0;
	}
}
