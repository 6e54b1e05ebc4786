/*
 * Abstract base for scene marker elements carrying only a marker name; CreateCopy returns null and
 * SendBroadcast does nothing unless a subclass overrides them.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public abstract class ModelSceneMarkerElement
{
	#region Public fields
	[XmlElement("MarkerName")]
	public string m_markerName = string.Empty;
	#endregion

	#region Public
	public ModelSceneMarkerElement()
	{
	}

	public ModelSceneMarkerElement(ModelSceneMarkerElement toCopy)
	{
		this.m_markerName = toCopy.m_markerName;
	}

	public virtual ModelSceneMarkerElement CreateCopy()
	{
		return null;
	}

	public virtual void SendBroadcast(bool undo)
	{
	}
	#endregion
}
