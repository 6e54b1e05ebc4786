// Stand-in for the Unity engine: UnityEngine.Networking download and upload handlers (DownloadHandlerBuffer, DownloadHandlerTexture, UploadHandlerRaw) and UnityWebRequestTexture.
using System;
using System.IO;
using System.Net.Http.Headers;
using System.Text;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		private readonly MemoryStream m_Buffer = new MemoryStream();
		private readonly object m_Lock = new object();
		private byte[] m_Data;
		private Encoding m_Encoding;
		private volatile bool m_IsDone;

		public bool isDone => m_IsDone;

		public string error => null;

		public byte[] data => GetData();

		public string text => GetText();

		// Called from the request's worker as the body arrives.
		internal void Receive(byte[] buffer, int length)
		{
			lock (m_Lock)
				m_Buffer.Write(buffer, 0, length);
		}

		internal void SetContentType(MediaTypeHeaderValue contentType)
		{
			if (contentType == null || string.IsNullOrEmpty(contentType.CharSet))
				return;
			try
			{
				m_Encoding = Encoding.GetEncoding(contentType.CharSet.Trim('"'));
			}
			catch (ArgumentException)
			{
				m_Encoding = null;
			}
		}

		internal void Complete()
		{
			lock (m_Lock)
				m_Data = m_Buffer.ToArray();
			m_IsDone = true;
		}

		protected virtual byte[] GetData()
		{
			lock (m_Lock)
				return m_Data ?? m_Buffer.ToArray();
		}

		protected virtual string GetText()
		{
			byte[] bytes = GetData();
			if (bytes == null || bytes.Length == 0)
				return "";
			return (m_Encoding ?? Encoding.UTF8).GetString(bytes);
		}

		public virtual void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
		public DownloadHandlerBuffer() { }

		public static string GetContent(UnityWebRequest www)
		{
			return www.downloadHandler is DownloadHandlerBuffer buffer ? buffer.text : null;
		}
	}

	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		private readonly bool m_Readable = true;
		private Texture2D m_Texture;

		public DownloadHandlerTexture() { }

		public DownloadHandlerTexture(bool readable)
		{
			m_Readable = readable;
		}

		// The texture is made from the downloaded image on first access (on the main thread).
		public Texture2D texture
		{
			get
			{
				if (m_Texture == null && isDone)
				{
					byte[] bytes = data;
					if (bytes != null && bytes.Length > 0)
					{
						Texture2D tex = new Texture2D(2, 2);
						if (tex.LoadImage(bytes, !m_Readable))
							m_Texture = tex;
					}
				}
				return m_Texture;
			}
		}

		public static Texture2D GetContent(UnityWebRequest www)
		{
			return www.downloadHandler is DownloadHandlerTexture handler ? handler.texture : null;
		}
	}

	public class UploadHandler : IDisposable
	{
		protected byte[] m_Data;

		public byte[] data => m_Data;

		public string contentType { get; set; }

		public float progress => 0f;

		public virtual void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data)
		{
			m_Data = data != null && data.Length == 0 ? null : data;
		}
	}

	public static class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string uri)
		{
			return GetTexture(uri, false);
		}

		public static UnityWebRequest GetTexture(string uri, bool nonReadable)
		{
			return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
		}
	}
}
