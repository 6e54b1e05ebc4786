using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using UnityEngine;

/// <summary>
/// Reads the value of the XML element the reader is on, for the hand-written scene parsers
/// (ParseXml of the ModelScene* classes). The reader is left on the end tag of the element, as the
/// parsers expect. Values are read in the form XmlSerializer writes them (invariant numbers,
/// "true"/"false", vectors as &lt;x/&gt;&lt;y/&gt;&lt;z/&gt; and colours as &lt;r/&gt;&lt;g/&gt;&lt;b/&gt;&lt;a/&gt;
/// children); vectors and colours also accept a text "x, y, z" / "(x, y, z)" and colours "#RRGGBB[AA]".
/// </summary>
public static class ParseHelper
{
	public static string GetValueAsString(XmlReader reader)
	{
		return ReadContent(reader, null);
	}

	public static bool GetValueAsBool(XmlReader reader)
	{
		string value = ReadContent(reader, null).Trim();
		return value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "1";
	}

	public static float GetValueAsFloat(XmlReader reader)
	{
		return ParseFloat(ReadContent(reader, null));
	}

	public static Vector2 GetValueAsVector2(XmlReader reader)
	{
		Dictionary<string, string> children = new Dictionary<string, string>();
		string text = ReadContent(reader, children);
		if (children.Count > 0)
		{
			return new Vector2(GetChild(children, "x"), GetChild(children, "y"));
		}
		float[] values = ParseList(text);
		return new Vector2(values.Length > 0 ? values[0] : 0f, values.Length > 1 ? values[1] : 0f);
	}

	public static Vector3 GetValueAsVector3(XmlReader reader)
	{
		Dictionary<string, string> children = new Dictionary<string, string>();
		string text = ReadContent(reader, children);
		if (children.Count > 0)
		{
			return new Vector3(GetChild(children, "x"), GetChild(children, "y"), GetChild(children, "z"));
		}
		float[] values = ParseList(text);
		return new Vector3(values.Length > 0 ? values[0] : 0f, values.Length > 1 ? values[1] : 0f, values.Length > 2 ? values[2] : 0f);
	}

	public static Color GetValueAsColor(XmlReader reader)
	{
		Dictionary<string, string> children = new Dictionary<string, string>();
		string text = ReadContent(reader, children);
		if (children.Count > 0)
		{
			return new Color(GetChild(children, "r"), GetChild(children, "g"), GetChild(children, "b"), children.ContainsKey("a") ? GetChild(children, "a") : 1f);
		}
		text = text.Trim();
		if (text.StartsWith("#"))
		{
			return ParseHexColor(text.Substring(1));
		}
		float[] values = ParseList(text);
		if (values.Length < 3)
		{
			return Color.white;
		}
		Color color = new Color(values[0], values[1], values[2], values.Length > 3 ? values[3] : 1f);
		// Colours written in 0-255 are brought back to 0-1.
		if (color.r > 1f || color.g > 1f || color.b > 1f || color.a > 1f)
		{
			color = new Color(color.r / 255f, color.g / 255f, color.b / 255f, values.Length > 3 ? color.a / 255f : 1f);
		}
		return color;
	}

	#region private
	/// <summary>
	/// Text of the element; its child elements (one level) go to children by name. Leaves the
	/// reader on the end tag of the element.
	/// </summary>
	private static string ReadContent(XmlReader reader, Dictionary<string, string> children)
	{
		if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
		{
			return string.Empty;
		}
		int depth = reader.Depth;
		StringBuilder text = new StringBuilder();
		string currentChild = null;
		StringBuilder childText = null;
		reader.Read();
		while (reader.Depth > depth && !reader.EOF)
		{
			if (reader.Depth == depth + 1)
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						currentChild = reader.Name;
						childText = new StringBuilder();
						if (reader.IsEmptyElement)
						{
							if (children != null)
							{
								children[currentChild] = string.Empty;
							}
							currentChild = null;
						}
						break;
					case XmlNodeType.EndElement:
						if (currentChild != null && children != null)
						{
							children[currentChild] = childText.ToString();
						}
						currentChild = null;
						break;
					case XmlNodeType.Text:
					case XmlNodeType.CDATA:
					case XmlNodeType.SignificantWhitespace:
					case XmlNodeType.Whitespace:
						text.Append(reader.Value);
						break;
				}
			}
			else if (reader.Depth == depth + 2 && currentChild != null && (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA))
			{
				childText.Append(reader.Value);
			}
			reader.Read();
		}
		// Whitespace around child elements is not a value.
		if (children != null && children.Count > 0)
		{
			return text.ToString().Trim();
		}
		return text.ToString();
	}

	private static float GetChild(Dictionary<string, string> children, string name)
	{
		string value;
		return children.TryGetValue(name, out value) ? ParseFloat(value) : 0f;
	}

	private static float ParseFloat(string text)
	{
		float value;
		if (float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return 0f;
	}

	private static float[] ParseList(string text)
	{
		string[] parts = text.Trim().Trim('(', ')').Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
		float[] values = new float[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			values[i] = ParseFloat(parts[i]);
		}
		return values;
	}

	private static Color ParseHexColor(string hex)
	{
		try
		{
			float r = Convert.ToInt32(hex.Substring(0, 2), 16) / 255f;
			float g = Convert.ToInt32(hex.Substring(2, 2), 16) / 255f;
			float b = Convert.ToInt32(hex.Substring(4, 2), 16) / 255f;
			float a = hex.Length >= 8 ? Convert.ToInt32(hex.Substring(6, 2), 16) / 255f : 1f;
			return new Color(r, g, b, a);
		}
		catch (Exception)
		{
			return Color.white;
		}
	}
	#endregion
}
