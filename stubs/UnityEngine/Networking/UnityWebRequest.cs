// Stand-in for the Unity engine: UnityEngine.Networking.UnityWebRequest (real HTTP through HttpClient, file:// read from disk; failures are reported in result/error, never thrown).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		public enum Result
		{
			InProgress,
			Success,
			ConnectionError,
			ProtocolError,
			DataProcessingError
		}

		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbPOST = "POST";

		// One client for all requests, as the engine keeps one connection pool; cookies are kept between requests.
		private static readonly CookieContainer s_Cookies = new CookieContainer();
		private static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler
		{
			AllowAutoRedirect = true,
			MaxAutomaticRedirections = 32,
			AutomaticDecompression = DecompressionMethods.All,
			UseCookies = true,
			CookieContainer = s_Cookies
		})
		{
			Timeout = System.Threading.Timeout.InfiniteTimeSpan
		};

		private readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private string m_Url = "";
		private string m_Method = kHttpVerbGET;
		private Task m_Task;
		private CancellationTokenSource m_Cancel;
		private volatile bool m_Done;
		private volatile bool m_Aborted;
		private bool m_Disposed;
		private Result m_Result = Result.InProgress;
		private string m_Error;
		private long m_ResponseCode;
		private long m_DownloadedBytes;
		private long m_ContentLength = -1;
		private volatile bool m_UploadDone;

		public UnityWebRequest() { }

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url;
			this.method = method;
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		#region Factories

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
		}

		// A string body is sent form-encoded (URL-escaped), as the engine does.
		public static UnityWebRequest Post(string uri, string postData)
		{
			UnityWebRequest request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
			byte[] payload = null;
			if (!string.IsNullOrEmpty(postData))
				payload = Encoding.UTF8.GetBytes(UrlEncode(postData));
			request.uploadHandler = new UploadHandlerRaw(payload) { contentType = "application/x-www-form-urlencoded" };
			return request;
		}

		// Form URL-encoding: letters, digits and -_.* stay, a space becomes '+', other bytes become %xx.
		private static string UrlEncode(string s)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*')
					sb.Append(c);
				else if (c == ' ')
					sb.Append('+');
				else
					sb.Append('%').Append(b.ToString("x2"));
			}
			return sb.ToString();
		}

		#endregion

		#region Request settings

		public string url
		{
			get => m_Url;
			set
			{
				CheckNotSent();
				m_Url = value ?? "";
			}
		}

		public string method
		{
			get => m_Method;
			set
			{
				CheckNotSent();
				if (string.IsNullOrEmpty(value))
					throw new ArgumentException("Cannot set a UnityWebRequest's method to an empty or null string");
				m_Method = value.ToUpperInvariant();
			}
		}

		public DownloadHandler downloadHandler { get; set; }

		public UploadHandler uploadHandler { get; set; }

		public void SetRequestHeader(string name, string value)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("Cannot set a Request Header with a null or empty name");
			if (value == null)
				throw new ArgumentException("Cannot set a Request header with a null");
			CheckNotSent();
			m_RequestHeaders[name] = value;
		}

		private void CheckNotSent()
		{
			if (m_Task != null)
				throw new InvalidOperationException("UnityWebRequest has already been sent and its properties cannot be changed");
		}

		#endregion

		#region Results

		public bool isDone => m_Done;

		public Result result => m_Done ? m_Result : Result.InProgress;

		public string error => m_Done ? m_Error : null;

		public long responseCode => Interlocked.Read(ref m_ResponseCode);

		public float downloadProgress
		{
			get
			{
				if (m_Task == null)
					return -1f;
				if (m_Done)
					return 1f;
				long length = Interlocked.Read(ref m_ContentLength);
				if (length <= 0)
					return 0f;
				return Mathf.Clamp01((float)Interlocked.Read(ref m_DownloadedBytes) / length);
			}
		}

		/// <summary>
		/// In this stub upload progress only jumps from 0 to 1, once response headers arrive or the
		/// file has been read; Unity reports the fraction of the body sent so far.
		/// </summary>
		public float uploadProgress
		{
			get
			{
				if (m_Task == null)
					return -1f;
				if (m_Done || m_UploadDone)
					return 1f;
				return 0f;
			}
		}
		#endregion

		#region Sending

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (m_Disposed)
				throw new ObjectDisposedException("UnityWebRequest");
			if (m_Task != null)
				throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");

			UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation(this);
			m_Cancel = new CancellationTokenSource();
			byte[] body = uploadHandler != null ? uploadHandler.data : null;
			string bodyType = uploadHandler != null ? uploadHandler.contentType : null;
			Dictionary<string, string> headers = new Dictionary<string, string>(m_RequestHeaders, StringComparer.OrdinalIgnoreCase);
			DownloadHandler download = downloadHandler;
			CancellationToken token = m_Cancel.Token;
			m_Task = Task.Run(() => Run(body, bodyType, headers, download, token));
			return operation;
		}

		public void Abort()
		{
			if (m_Task == null || m_Done)
				return;
			m_Aborted = true;
			try
			{
				m_Cancel?.Cancel();
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private async Task Run(byte[] body, string bodyType, Dictionary<string, string> headers, DownloadHandler download, CancellationToken token)
		{
			Result result = Result.Success;
			string error = null;
			try
			{
				Uri target = ResolveUrl(m_Url);
				if (target == null)
				{
					result = Result.ConnectionError;
					error = "Malformed URL";
				}
				else if (target.IsFile)
				{
					ReadFile(target, download, ref result, ref error);
				}
				else
				{
					(result, error) = await SendHttp(target, body, bodyType, headers, download, token).ConfigureAwait(false);
				}
			}
			catch (OperationCanceledException)
			{
				result = Result.ConnectionError;
				error = m_Aborted ? "Request aborted" : "Request timeout";
			}
			catch (HttpRequestException e)
			{
				result = Result.ConnectionError;
				error = ConnectionErrorText(e);
			}
			catch (Exception e)
			{
				result = Result.ConnectionError;
				error = e.Message;
			}
			m_Result = result;
			m_Error = error;
			download?.Complete();
			m_Done = true;
		}

		private static Uri ResolveUrl(string url)
		{
			if (string.IsNullOrEmpty(url))
				return null;
			if (Uri.TryCreate(url, UriKind.Absolute, out Uri u) && (u.Scheme == Uri.UriSchemeHttp || u.Scheme == Uri.UriSchemeHttps || u.IsFile))
				return u;
			// A URL without a scheme is taken as http, as the engine does.
			if (Uri.TryCreate("http://" + url, UriKind.Absolute, out u))
				return u;
			return null;
		}

		private void ReadFile(Uri target, DownloadHandler download, ref Result result, ref string error)
		{
			string path = target.LocalPath;
			if (!File.Exists(path))
			{
				result = Result.ConnectionError;
				error = "Cannot connect to destination host";
				return;
			}
			byte[] data = File.ReadAllBytes(path);
			Interlocked.Exchange(ref m_ContentLength, data.LongLength);
			m_UploadDone = true;
			download?.Receive(data, data.Length);
			Interlocked.Exchange(ref m_DownloadedBytes, data.LongLength);
		}

		private async Task<(Result, string)> SendHttp(Uri target, byte[] body, string bodyType, Dictionary<string, string> headers, DownloadHandler download, CancellationToken token)
		{
			using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(m_Method), target))
			{
				if (body != null)
				{
					ByteArrayContent content = new ByteArrayContent(body);
					string type = headers.TryGetValue("Content-Type", out string explicitType) ? explicitType : (string.IsNullOrEmpty(bodyType) ? "application/octet-stream" : bodyType);
					content.Headers.TryAddWithoutValidation("Content-Type", type);
					message.Content = content;
				}
				foreach (KeyValuePair<string, string> header in headers)
				{
					if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
						continue;
					if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
						message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}

				using (HttpResponseMessage response = await s_Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
				{
					m_UploadDone = true;
					Interlocked.Exchange(ref m_ResponseCode, (long)response.StatusCode);
					long? length = response.Content.Headers.ContentLength;
					Interlocked.Exchange(ref m_ContentLength, length ?? -1);
					if (download != null)
						download.SetContentType(response.Content.Headers.ContentType);

					using (Stream stream = await response.Content.ReadAsStreamAsync(token).ConfigureAwait(false))
					{
						byte[] buffer = new byte[81920];
						int read;
						while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false)) > 0)
						{
							download?.Receive(buffer, read);
							Interlocked.Add(ref m_DownloadedBytes, read);
						}
					}

					int code = (int)response.StatusCode;
					if (code >= 400)
						return (Result.ProtocolError, "HTTP/" + response.Version.ToString(2) + " " + code + " " + (response.ReasonPhrase ?? StatusText(code)));
					return (Result.Success, null);
				}
			}
		}

		private static string StatusText(int code)
		{
			return ((HttpStatusCode)code).ToString();
		}

		private static string ConnectionErrorText(HttpRequestException e)
		{
			for (Exception inner = e; inner != null; inner = inner.InnerException)
			{
				if (inner is System.Net.Sockets.SocketException se)
				{
					if (se.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound || se.SocketErrorCode == System.Net.Sockets.SocketError.NoData
						|| se.SocketErrorCode == System.Net.Sockets.SocketError.TryAgain)
						return "Cannot resolve destination host";
					return "Cannot connect to destination host";
				}
				if (inner is System.Security.Authentication.AuthenticationException)
					return "Unable to complete SSL connection";
			}
			return "Cannot connect to destination host";
		}

		#endregion

		public void Dispose()
		{
			if (m_Disposed)
				return;
			m_Disposed = true;
			Abort();
			downloadHandler?.Dispose();
			uploadHandler?.Dispose();
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation(UnityWebRequest request)
		{
			webRequest = request;
		}

		public UnityWebRequest webRequest { get; internal set; }

		public override bool isDone => webRequest.isDone;
	}
}
