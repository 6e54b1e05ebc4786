// Stand-in for the Unity engine: WWWForm (URL-encoded or multipart/form-data body) and the multipart form sections.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		private readonly List<byte[]> m_FormData = new List<byte[]>();
		private readonly List<string> m_FieldNames = new List<string>();
		private readonly List<string> m_FileNames = new List<string>();
		private readonly List<string> m_Types = new List<string>();
		private readonly byte[] m_Boundary;
		private bool m_ContainsFiles;

		public WWWForm()
		{
			m_Boundary = Networking.UnityWebRequest.GenerateBoundary();
		}

		public void AddField(string fieldName, string value)
		{
			AddField(fieldName, value, Encoding.UTF8);
		}

		public void AddField(string fieldName, string value, Encoding e)
		{
			m_FieldNames.Add(fieldName);
			m_FileNames.Add(null);
			m_FormData.Add(e.GetBytes(value ?? ""));
			m_Types.Add("text/plain; charset=\"" + e.WebName + "\"");
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public void AddBinaryData(string fieldName, byte[] contents)
		{
			AddBinaryData(fieldName, contents, null, null);
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			AddBinaryData(fieldName, contents, fileName, null);
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_ContainsFiles = true;
			bool isPng = contents != null && contents.Length > 8 && contents[0] == 0x89 && contents[1] == 0x50 && contents[2] == 0x4e
				&& contents[3] == 0x47 && contents[4] == 0x0d && contents[5] == 0x0a && contents[6] == 0x1a && contents[7] == 0x0a;
			if (fileName == null)
				fileName = fieldName + (isPng ? ".png" : ".dat");
			if (mimeType == null)
				mimeType = isPng ? "image/png" : "application/octet-stream";
			m_FieldNames.Add(fieldName);
			m_FileNames.Add(fileName);
			m_FormData.Add(contents ?? new byte[0]);
			m_Types.Add(mimeType);
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> result = new Dictionary<string, string>();
				if (m_ContainsFiles)
					result["Content-Type"] = "multipart/form-data; boundary=\"" + Encoding.UTF8.GetString(m_Boundary, 0, m_Boundary.Length) + "\"";
				else
					result["Content-Type"] = "application/x-www-form-urlencoded";
				return result;
			}
		}

		public byte[] data
		{
			get
			{
				MemoryStream body = new MemoryStream();
				if (m_ContainsFiles)
				{
					byte[] dDash = Encoding.ASCII.GetBytes("--");
					byte[] crlf = Encoding.ASCII.GetBytes("\r\n");
					for (int i = 0; i < m_FormData.Count; i++)
					{
						body.Write(crlf, 0, crlf.Length);
						body.Write(dDash, 0, dDash.Length);
						body.Write(m_Boundary, 0, m_Boundary.Length);
						body.Write(crlf, 0, crlf.Length);
						StringBuilder head = new StringBuilder();
						head.Append("Content-Type: ").Append(m_Types[i]).Append("\r\n");
						head.Append("Content-disposition: form-data; name=\"").Append(m_FieldNames[i]).Append('"');
						if (m_FileNames[i] != null)
							head.Append("; filename=\"").Append(m_FileNames[i]).Append('"');
						head.Append("\r\n\r\n");
						byte[] headBytes = Encoding.UTF8.GetBytes(head.ToString());
						body.Write(headBytes, 0, headBytes.Length);
						body.Write(m_FormData[i], 0, m_FormData[i].Length);
					}
					body.Write(crlf, 0, crlf.Length);
					body.Write(dDash, 0, dDash.Length);
					body.Write(m_Boundary, 0, m_Boundary.Length);
					body.Write(dDash, 0, dDash.Length);
					body.Write(crlf, 0, crlf.Length);
				}
				else
				{
					for (int i = 0; i < m_FormData.Count; i++)
					{
						byte[] name = Encoding.UTF8.GetBytes(UrlEncode(m_FieldNames[i]));
						byte[] value = Encoding.UTF8.GetBytes(UrlEncode(Encoding.UTF8.GetString(m_FormData[i])));
						if (i > 0)
							body.WriteByte((byte)'&');
						body.Write(name, 0, name.Length);
						body.WriteByte((byte)'=');
						body.Write(value, 0, value.Length);
					}
				}
				return body.ToArray();
			}
		}

		// Form URL-encoding: letters, digits and -_.* stay, a space becomes '+', other bytes become %xx.
		internal static string UrlEncode(string s) => UrlEncode(s, Encoding.UTF8);

		internal static string UrlEncode(string s, Encoding e)
		{
			if (string.IsNullOrEmpty(s))
				return s ?? "";
			StringBuilder sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*')
					sb.Append(c);
				else if (c == ' ')
					sb.Append('+');
				else
					sb.Append('%').Append(((int)b).ToString("x2"));
			}
			return sb.ToString();
		}
	}
}

namespace UnityEngine.Networking
{
	public interface IMultipartFormSection
	{
		string sectionName { get; }
		byte[] sectionData { get; }
		string fileName { get; }
		string contentType { get; }
	}

	public class MultipartFormDataSection : IMultipartFormSection
	{
		private readonly string m_Name;
		private readonly byte[] m_Data;
		private readonly string m_ContentType;

		public MultipartFormDataSection(string name, byte[] data, string contentType)
		{
			if (data == null || data.Length < 1)
				throw new ArgumentException("Cannot create a multipart form data section without body data");
			m_Name = name;
			m_Data = data;
			m_ContentType = contentType;
		}

		public MultipartFormDataSection(string name, byte[] data) : this(name, data, null) { }

		public MultipartFormDataSection(byte[] data) : this(null, data) { }

		public MultipartFormDataSection(string name, string data, Encoding encoding, string contentType)
		{
			if (string.IsNullOrEmpty(data))
				throw new ArgumentException("Cannot create a multipart form data section without body data");
			if (encoding == null)
				encoding = Encoding.UTF8;
			m_Name = name;
			m_Data = encoding.GetBytes(data);
			m_ContentType = contentType != null && !contentType.Contains("encoding=") ? contentType.Trim() + "; encoding=" + encoding.WebName : contentType;
		}

		public MultipartFormDataSection(string name, string data, string contentType) : this(name, data, Encoding.UTF8, contentType) { }

		public MultipartFormDataSection(string name, string data) : this(name, data, "text/plain") { }

		public MultipartFormDataSection(string data) : this(null, data) { }

		public string sectionName => m_Name;
		public byte[] sectionData => m_Data;
		public string fileName => null;
		public string contentType => m_ContentType;
	}

	public class MultipartFormFileSection : IMultipartFormSection
	{
		private readonly string m_Name;
		private readonly byte[] m_Data;
		private readonly string m_FileName;
		private readonly string m_ContentType;

		public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType)
		{
			if (data == null || data.Length < 1)
				throw new ArgumentException("Cannot create a multipart form file section without body data");
			if (string.IsNullOrEmpty(fileName))
				fileName = "file.dat";
			if (string.IsNullOrEmpty(contentType))
				contentType = "application/octet-stream";
			m_Name = string.IsNullOrEmpty(name) ? "file" : name;
			m_Data = data;
			m_FileName = fileName;
			m_ContentType = contentType;
		}

		public MultipartFormFileSection(byte[] data) : this(null, data, null, null) { }

		public MultipartFormFileSection(string fileName, byte[] data) : this(null, data, fileName, null) { }

		public MultipartFormFileSection(string name, string data, Encoding dataEncoding, string fileName)
			: this(name, (dataEncoding ?? Encoding.UTF8).GetBytes(data ?? ""), fileName, "text/plain; charset=" + (dataEncoding ?? Encoding.UTF8).WebName)
		{
		}

		public MultipartFormFileSection(string data, Encoding dataEncoding, string fileName) : this(null, data, dataEncoding, fileName) { }

		public MultipartFormFileSection(string data, string fileName) : this(data, null, fileName) { }

		public string sectionName => m_Name;
		public byte[] sectionData => m_Data;
		public string fileName => m_FileName;
		public string contentType => m_ContentType;
	}
}
