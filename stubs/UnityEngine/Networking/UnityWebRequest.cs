// Stand-in for the Unity engine: UnityEngine.Networking.UnityWebRequest (real HTTP through HttpClient, file:// read from disk; failures are reported in result/error, never thrown).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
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
		public const string kHttpVerbHEAD = "HEAD";
		public const string kHttpVerbPOST = "POST";
		public const string kHttpVerbPUT = "PUT";
		public const string kHttpVerbCREATE = "CREATE";
		public const string kHttpVerbDELETE = "DELETE";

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
		private Dictionary<string, string> m_ResponseHeaders;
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
		private long m_UploadedBytes;
		private volatile bool m_UploadDone;

		public UnityWebRequest() { }

		public UnityWebRequest(string url)
		{
			this.url = url;
		}

		public UnityWebRequest(Uri uri)
		{
			this.uri = uri;
		}

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public UnityWebRequest(Uri uri, string method)
		{
			this.uri = uri;
			this.method = method;
		}

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url;
			this.method = method;
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public UnityWebRequest(Uri uri, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.uri = uri;
			this.method = method;
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		#region Factories

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
		}

		public static UnityWebRequest Get(Uri uri)
		{
			return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
		}

		public static UnityWebRequest Delete(string uri)
		{
			return new UnityWebRequest(uri, kHttpVerbDELETE);
		}

		public static UnityWebRequest Head(string uri)
		{
			return new UnityWebRequest(uri, kHttpVerbHEAD);
		}

		public static UnityWebRequest Put(string uri, byte[] bodyData)
		{
			return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
		}

		public static UnityWebRequest Put(string uri, string bodyData)
		{
			return Put(uri, Encoding.UTF8.GetBytes(bodyData));
		}

		// A string body is sent form-encoded (URL-escaped), as the engine does.
		public static UnityWebRequest Post(string uri, string postData)
		{
			UnityWebRequest request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
			byte[] payload = null;
			if (!string.IsNullOrEmpty(postData))
				payload = Encoding.UTF8.GetBytes(WWWForm.UrlEncode(postData));
			request.uploadHandler = new UploadHandlerRaw(payload) { contentType = "application/x-www-form-urlencoded" };
			return request;
		}

		public static UnityWebRequest Post(string uri, string postData, string contentType)
		{
			UnityWebRequest request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
			byte[] payload = string.IsNullOrEmpty(postData) ? null : Encoding.UTF8.GetBytes(postData);
			request.uploadHandler = new UploadHandlerRaw(payload) { contentType = contentType };
			return request;
		}

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			UnityWebRequest request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
			byte[] payload = formData != null ? formData.data : null;
			request.uploadHandler = new UploadHandlerRaw(payload != null && payload.Length > 0 ? payload : null);
			if (formData != null)
			{
				foreach (KeyValuePair<string, string> header in formData.headers)
					request.SetRequestHeader(header.Key, header.Value);
			}
			return request;
		}

		public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
		{
			WWWForm form = new WWWForm();
			if (formFields != null)
			{
				foreach (KeyValuePair<string, string> field in formFields)
					form.AddField(field.Key, field.Value);
			}
			return Post(uri, form);
		}

		public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
		{
			return Post(uri, multipartFormSections, GenerateBoundary());
		}

		public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections, byte[] boundary)
		{
			UnityWebRequest request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
			byte[] payload = SerializeFormSections(multipartFormSections, boundary);
			request.uploadHandler = new UploadHandlerRaw(payload)
			{
				contentType = "multipart/form-data; boundary=" + Encoding.UTF8.GetString(boundary, 0, boundary.Length)
			};
			return request;
		}

		public static byte[] GenerateBoundary()
		{
			byte[] boundary = new byte[40];
			System.Random random = new System.Random();
			for (int i = 0; i < 40; i++)
			{
				int randomChar = random.Next(48, 110);
				if (randomChar > 57)
					randomChar += 7;
				if (randomChar > 90)
					randomChar += 6;
				boundary[i] = (byte)randomChar;
			}
			return boundary;
		}

		public static byte[] SerializeFormSections(List<IMultipartFormSection> multipartFormSections, byte[] boundary)
		{
			if (multipartFormSections == null || multipartFormSections.Count == 0)
				return null;
			byte[] crlf = Encoding.UTF8.GetBytes("\r\n");
			byte[] dDash = Encoding.ASCII.GetBytes("--");
			MemoryStream body = new MemoryStream();
			foreach (IMultipartFormSection section in multipartFormSections)
			{
				body.Write(crlf, 0, crlf.Length);
				body.Write(dDash, 0, dDash.Length);
				body.Write(boundary, 0, boundary.Length);
				body.Write(crlf, 0, crlf.Length);
				StringBuilder head = new StringBuilder("Content-Disposition: form-data");
				if (!string.IsNullOrEmpty(section.sectionName))
					head.Append("; name=\"").Append(section.sectionName).Append('"');
				if (!string.IsNullOrEmpty(section.fileName))
					head.Append("; filename=\"").Append(section.fileName).Append('"');
				head.Append("\r\n");
				if (!string.IsNullOrEmpty(section.contentType))
					head.Append("Content-Type: ").Append(section.contentType).Append("\r\n");
				head.Append("\r\n");
				byte[] headBytes = Encoding.UTF8.GetBytes(head.ToString());
				body.Write(headBytes, 0, headBytes.Length);
				byte[] data = section.sectionData;
				if (data != null)
					body.Write(data, 0, data.Length);
			}
			body.Write(crlf, 0, crlf.Length);
			body.Write(dDash, 0, dDash.Length);
			body.Write(boundary, 0, boundary.Length);
			body.Write(dDash, 0, dDash.Length);
			body.Write(crlf, 0, crlf.Length);
			return body.ToArray();
		}

		public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);

		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null)
				return null;
			if (s == "")
				return "";
			return WWWForm.UrlEncode(s, e);
		}

		public static string UnEscapeURL(string s) => UnEscapeURL(s, Encoding.UTF8);

		public static string UnEscapeURL(string s, Encoding e)
		{
			if (s == null)
				return null;
			if (s.IndexOf('%') < 0 && s.IndexOf('+') < 0)
				return s;
			return WebUtility.UrlDecode(s);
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

		public Uri uri
		{
			get => Uri.TryCreate(m_Url, UriKind.Absolute, out Uri u) ? u : null;
			set => url = value != null ? value.OriginalString : "";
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

		// Seconds; 0 waits as long as it takes.
		public int timeout { get; set; }

		public bool chunkedTransfer { get; set; }

		public bool useHttpContinue { get; set; } = true;

		public int redirectLimit { get; set; } = 32;

		public bool disposeDownloadHandlerOnDispose { get; set; } = true;

		public bool disposeUploadHandlerOnDispose { get; set; } = true;

		public void SetRequestHeader(string name, string value)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("Cannot set a Request Header with a null or empty name");
			if (value == null)
				throw new ArgumentException("Cannot set a Request header with a null");
			CheckNotSent();
			m_RequestHeaders[name] = value;
		}

		public string GetRequestHeader(string name)
		{
			return m_RequestHeaders.TryGetValue(name, out string v) ? v : null;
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

		[Obsolete("UnityWebRequest.isNetworkError is deprecated. Use (UnityWebRequest.result == UnityWebRequest.Result.ConnectionError) instead.")]
		public bool isNetworkError => result == Result.ConnectionError;

		[Obsolete("UnityWebRequest.isHttpError is deprecated. Use (UnityWebRequest.result == UnityWebRequest.Result.ProtocolError) instead.")]
		public bool isHttpError => result == Result.ProtocolError;

		public string error => m_Done ? m_Error : null;

		public long responseCode => Interlocked.Read(ref m_ResponseCode);

		public bool isModifiable => m_Task == null;

		public ulong downloadedBytes => (ulong)Interlocked.Read(ref m_DownloadedBytes);

		public ulong uploadedBytes => (ulong)Interlocked.Read(ref m_UploadedBytes);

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

		public string GetResponseHeader(string name)
		{
			Dictionary<string, string> headers = m_Done ? m_ResponseHeaders : null;
			if (headers == null || name == null)
				return null;
			return headers.TryGetValue(name, out string v) ? v : null;
		}

		public Dictionary<string, string> GetResponseHeaders()
		{
			return m_Done ? m_ResponseHeaders : null;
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
			m_Cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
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
			m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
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
				if (useHttpContinue == false)
					message.Headers.ExpectContinue = false;

				using (HttpResponseMessage response = await s_Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
				{
					m_UploadedBytes = body != null ? body.LongLength : 0;
					m_UploadDone = true;
					Interlocked.Exchange(ref m_ResponseCode, (long)response.StatusCode);
					Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
						responseHeaders[h.Key] = string.Join(", ", h.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
						responseHeaders[h.Key] = string.Join(", ", h.Value);
					m_ResponseHeaders = responseHeaders;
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
			if (disposeDownloadHandlerOnDispose)
				downloadHandler?.Dispose();
			if (disposeUploadHandlerOnDispose)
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

		public override float progress => webRequest.isDone ? 1f : Mathf.Max(0f, webRequest.downloadProgress);
	}
}
