// Stand-in for the Unity engine: UnityEngine.Networking download and upload handlers (DownloadHandlerBuffer, UploadHandlerRaw).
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

		/// <summary>
		/// Dispose does nothing in this stub, so the received bytes stay readable afterwards;
		/// Unity's Dispose frees the handler's native buffer.
		/// </summary>
		public virtual void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
		public DownloadHandlerBuffer() { }
	}

	public class UploadHandler : IDisposable
	{
		protected byte[] m_Data;

		public byte[] data => m_Data;

		public string contentType { get; set; }

		public virtual void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data)
		{
			m_Data = data != null && data.Length == 0 ? null : data;
		}
	}
}
