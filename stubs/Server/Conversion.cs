// Stands in for the CAD conversion server that GltfCommunicator calls (/flow, /edrawing/*); an uploaded Assembly.glb converts to itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SharpGLTF.Schema2;

public partial class M3PServer
{
	const string ConvertedModel = "Assembly.glb";
	const string ConvertedAssembly = "Assembly.xml";

	readonly HashSet<string> _conversionTokens = new HashSet<string>();
	readonly Dictionary<string, ConversionDocument> _conversionDocuments = new Dictionary<string, ConversionDocument>();
	int _nextConversionDocument = 1000;

	class ConversionDocument
	{
		public string Status = "NOT_CONVERTED";
		public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		public readonly Dictionary<string, byte[]> Thumbnails = new Dictionary<string, byte[]>();
		public string ViewerData;
		public bool Forced;
		public string MissingFiles = "";
	}

	partial void LoadConversionSeed(string seedFolder)
	{
		string folder = Path.Combine(seedFolder, "documents");
		if (!Directory.Exists(folder))
			return;
		lock (_lock)
		{
			foreach (string documentFolder in Directory.GetDirectories(folder))
			{
				ConversionDocument document = new ConversionDocument();
				foreach (string file in Directory.GetFiles(documentFolder))
					document.Files[Path.GetFileName(file)] = File.ReadAllBytes(file);
				ConvertToItself(document);
				_conversionDocuments[Path.GetFileName(documentFolder)] = document;
			}
		}
	}

	partial void MapConversion(WebApplication app)
	{
		app.Map("/flow", HandleConversionLogin);
		app.Map("/edrawing/{command}", HandleConversion);
	}

	async Task HandleConversionLogin(HttpContext context)
	{
		HttpRequest request = context.Request;
		if (!HttpMethods.IsPost(request.Method) || request.Query["module"] != "portal" || request.Query["cmd"] != "authenticate")
		{
			await Answer(context, 404, null, null);
			return;
		}
		string token = Guid.NewGuid().ToString("N");
		lock (_lock)
			_conversionTokens.Add(token);
		await Answer(context, 200, "text/xml", Encoding.UTF8.GetBytes("<authenticate key=\"" + token + "\"/>"));
	}

	async Task HandleConversion(HttpContext context)
	{
		HttpRequest request = context.Request;
		byte[] body = HttpMethods.IsPost(request.Method) ? await ReadBody(request) : null;
		(int status, string contentType, byte[] content) answer;
		lock (_lock)
			answer = ConversionAnswer((string)request.RouteValues["command"], request, body);
		await Answer(context, answer.status, answer.contentType, answer.content);
	}

	/// <summary>
	/// The answer to one /edrawing/ command; body is null for a GET.
	/// </summary>
	(int, string, byte[]) ConversionAnswer(string command, HttpRequest request, byte[] body)
	{
		if (!_conversionTokens.Contains(request.Query["_AuthenticationKey"].ToString()))
			return ConversionText(401, "Not authenticated");
		string id = request.Query["id"];
		string fileName = request.Query["filename"];
		ConversionDocument document = null;
		if (id != null)
			_conversionDocuments.TryGetValue(id, out document);
		bool post = body != null;
		if (post && (command == "add-converted" || command == "convert" && id == null))
		{
			document = new ConversionDocument();
			id = NewConversionDocumentId();
			_conversionDocuments[id] = document;
		}
		else if (command != "status" && (document == null || command == "download" && document.Status != "CONVERTED"))
			return ConversionText(404, document == null ? "Document not found" : "Document " + id + " is not converted");

		switch (command)
		{
			case "convert" when post:
				ReadUploadedZip(body, document.Files);
				document.Forced |= request.Query["ForceConversion"] == "true";
				document.Status = "CONVERTING";
				return ConversionText(200, "<conversion id=\"" + id + "\"/>");
			case "add-converted" when post:
				ReadUploadedZip(body, document.Files);
				if (!ConvertToItself(document))
				{
					_conversionDocuments.Remove(id);
					return ConversionText(400, "No " + ConvertedModel + " in the upload");
				}
				return ConversionText(200, "<conversion id=\"" + id + "\"/>");
			case "status" when !post:
				string status = document == null ? "NOT_FOUND" : document.Status;
				if (status == "CONVERTING")
					ConvertToItself(document);
				return ConversionText(200, "<status" + (status == "FAILED" && document.MissingFiles != "" ? " missingFiles=\"" + SecurityElement.Escape(document.MissingFiles) + "\"" : "") + ">" + status + "</status>");
			case "download" when !post:
				string fileType = request.Query["fileType"];
				string name = fileType == "xml" ? ConvertedAssembly : fileType == "sd" || fileType == "md" || fileType == "hd" ? ConvertedModel : null;
				if (name == null)
					return ConversionText(400, "Unknown fileType " + fileType);
				if (!document.Files.ContainsKey(name))
					return ConversionText(404, "No " + name + " for document " + id);
				return (200, "application/zip", ZipConvertedFile(name, document.Files[name]));
			case "info" when !post:
				bool converted = document.Status == "CONVERTED";
				return (200, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { sdFile = converted, mdFile = converted, hdFile = converted })));
			case "delete" when !post:
				_conversionDocuments.Remove(id);
				return ConversionText(200, "OK");
			case "thumbnail-upload" when post:
				if (string.IsNullOrEmpty(fileName))
					return ConversionText(400, "No filename");
				document.Thumbnails[fileName] = body;
				return ConversionText(200, "OK");
			case "thumbnail-download" when !post:
				byte[] thumbnail;
				if (fileName == null || !document.Thumbnails.TryGetValue(fileName, out thumbnail))
					return ConversionText(404, "No thumbnail " + fileName);
				return (200, fileName.EndsWith(".png") ? "image/png" : "application/octet-stream", thumbnail);
			case "viewerdata":
				if (post)
					document.ViewerData = Encoding.UTF8.GetString(body);
				else if (document.ViewerData == null)
					return ConversionText(404, "No viewer data");
				return ConversionText(200, post ? "OK" : document.ViewerData);
		}
		return ConversionText(404, "Unknown command " + command);
	}

	/// <summary>
	/// Converts the document to itself: a glb and the files it refers to (buffers, images) become one glb holding
	/// them all. A referred file that was not sent is reported missing; a forced conversion goes on with a blank
	/// image in place of a missing image. Anything that can't be read fails.
	/// </summary>
	static bool ConvertToItself(ConversionDocument document)
	{
		byte[] model;
		document.Status = "FAILED";
		document.MissingFiles = "";
		if (!document.Files.TryGetValue(ConvertedModel, out model) || model.Length < 20 || Encoding.ASCII.GetString(model, 0, 4) != "glTF")
			return false;
		string folder = Path.Combine(Path.GetTempPath(), "m3p-conversion-" + Guid.NewGuid().ToString("N"));
		try
		{
			JObject json = JObject.Parse(Encoding.UTF8.GetString(model, 20, BitConverter.ToInt32(model, 12)));
			List<string> missing = new List<string>();
			foreach (string kind in new[] { "buffers", "images" })
				foreach (JToken item in json[kind] ?? new JArray())
					if (item["uri"] != null && !((string)item["uri"]).StartsWith("data:") && !document.Files.ContainsKey((string)item["uri"]))
						missing.Add((string)item["uri"]);
			if (missing.Count > 0 && !document.Forced)
			{
				document.MissingFiles = string.Join("|", missing);
				return false;
			}
			Directory.CreateDirectory(folder);
			foreach (KeyValuePair<string, byte[]> file in document.Files)
				File.WriteAllBytes(Path.Combine(folder, file.Key), file.Value);
			foreach (string image in missing)
				File.WriteAllBytes(Path.Combine(folder, image), BlankImage());
			using (MemoryStream converted = new MemoryStream())
			{
				ModelRoot.Load(Path.Combine(folder, ConvertedModel)).WriteGLB(converted);
				document.Files[ConvertedModel] = converted.ToArray();
			}
			document.Status = "CONVERTED";
			return true;
		}
		catch (Exception)
		{
			// a file that can't be read fails the conversion, as a converter's would
			return false;
		}
		finally
		{
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
		}
	}

	/// <summary> A white image of one pixel (PNG). </summary>
	static byte[] BlankImage()
	{
		return Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGP4DwQACfsD/fteaysAAAAASUVORK5CYII=");
	}

	string NewConversionDocumentId()
	{
		string id;
		do
			id = "D" + _nextConversionDocument++;
		while (_conversionDocuments.ContainsKey(id));
		return id;
	}

	/// <summary>
	/// Adds the zip's files by name; a body that is not a zip adds nothing.
	/// </summary>
	static void ReadUploadedZip(byte[] zip, Dictionary<string, byte[]> files)
	{
		try
		{
			using (ZipArchive archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read))
			{
				foreach (ZipArchiveEntry entry in archive.Entries)
				{
					using (Stream stream = entry.Open())
					using (MemoryStream memory = new MemoryStream())
					{
						stream.CopyTo(memory);
						if (entry.Name != "")
							files[entry.Name] = memory.ToArray();
					}
				}
			}
		}
		catch (InvalidDataException)
		{
		}
	}

	static byte[] ZipConvertedFile(string name, byte[] content)
	{
		using (MemoryStream memory = new MemoryStream())
		{
			using (ZipArchive archive = new ZipArchive(memory, ZipArchiveMode.Create, true))
			using (Stream stream = archive.CreateEntry(name).Open())
				stream.Write(content, 0, content.Length);
			return memory.ToArray();
		}
	}

	static (int, string, byte[]) ConversionText(int status, string text)
	{
		return (status, text.StartsWith("<") ? "text/xml" : "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
	}
}
