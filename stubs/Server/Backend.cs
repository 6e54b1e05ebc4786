// Stands in for the back end that BackendCommunicator calls (routes under /api/, JSON bodies, the session token
// in "Authorization: Bearer"), and for the statistics server (/stats/).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class M3PServer
{
	/// <summary> Salt of the publication password hash, shared with the client's Encryption class. </summary>
	const string PASSWORD_SALT = "YOUR_HASH_SALT";

	/// <summary> Route segments that are names, not ids. </summary>
	static readonly HashSet<string> LITERALS = new HashSet<string> { "login", "me", "rights", "loading-image", "samples", "mail", "code", "config" };

	JObject _organisation;
	List<JObject> _users = new List<JObject>();
	List<JObject> _players = new List<JObject>();
	List<JObject> _manuels = new List<JObject>();
	JObject _news;
	JObject _versions;
	string _defaultLangs = "";
	Dictionary<string, string> _defaultStates = new Dictionary<string, string>();
	Dictionary<string, string> _texts = new Dictionary<string, string>();
	Dictionary<string, string> _publicationPasswords = new Dictionary<string, string>();
	Dictionary<string, double> _publicationExpiries = new Dictionary<string, double>();
	Dictionary<string, JObject> _tokens = new Dictionary<string, JObject>();
	Dictionary<string, byte[]> _mediaFiles = new Dictionary<string, byte[]>();
	HashSet<string> _granted = new HashSet<string>();
	int _nextId = 1000;

	/// <summary> The statistics received, one line each. </summary>
	public readonly List<string> Statistics = new List<string>();

	/// <summary> The publication mails the back end would have sent. </summary>
	public readonly List<string> Mails = new List<string>();

	#region Rights

	/// <summary>
	/// Grants a right (canUseEditorFatClient, canCreateAnotherPlayer, unlimited, contractUnlimited). Only a test's
	/// own in-process call does this: the seed, the routes and the settings never grant one.
	/// </summary>
	public void Grant(string right)
	{
		lock (_lock)
			_granted.Add(right);
	}

	bool Granted(string right)
	{
		return _granted.Contains(right);
	}

	JObject Rights()
	{
		return new JObject { ["canUseEditorFatClient"] = Granted("canUseEditorFatClient"), ["canCreateAnotherPlayer"] = Granted("canCreateAnotherPlayer"), ["playerMaxAllowed"] = Granted("canCreateAnotherPlayer") ? 100 : 1 };
	}

	#endregion

	#region Data

	void LoadSeed(string folder)
	{
		JObject seed = JObject.Parse(File.ReadAllText(Path.Combine(folder, "data.json")).Replace("{server}", Url));
		_organisation = (JObject)seed["organisation"];
		_users = seed["users"].Cast<JObject>().ToList();
		_players = seed["players"].Cast<JObject>().ToList();
		_manuels = seed["manuels"].Cast<JObject>().ToList();
		_news = (JObject)seed["news"];
		_versions = (JObject)seed["versions"];
		_defaultLangs = File.ReadAllText(Path.Combine(folder, "langs.csv"));
		foreach (string file in Directory.GetFiles(Path.Combine(folder, "projects")))
		{
			string name = Path.GetFileName(file);
			string id = name.Substring(0, name.IndexOf('_'));
			if (name.EndsWith("_texts.csv"))
				_texts[id] = File.ReadAllText(file);
		}
		foreach (string file in Directory.GetFiles(Path.Combine(folder, "media")))
			_mediaFiles[Path.GetFileName(file)] = File.ReadAllBytes(file);
		foreach (JToken id in seed.SelectTokens("$..id"))
			_nextId = Math.Max(_nextId, (int)id + 1);
	}

	/// <summary>
	/// Publishes a new build of an application: the version check of the clients then sees it.
	/// </summary>
	public void PublishBuild(string app, string timestamp, bool forceUpdate)
	{
		lock (_lock)
			((JArray)_versions["_appVersions"]).Add(new JObject { ["_app"] = app, ["_version"] = "next", ["_timestamp"] = timestamp, ["_forceUpdate"] = forceUpdate, ["_downloadLink"] = Url + "/dl/" + app + "Setup.exe" });
	}

	static double Now()
	{
		return Math.Floor(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0);
	}

	int NewId()
	{
		return _nextId++;
	}

	/// <summary>
	/// A change to a project: its time of change and the organisation's move on.
	/// </summary>
	void Touch(JObject project)
	{
		double now = Math.Max(Now(), (double)project["lastUpdated"] + 1);
		project["lastUpdated"] = now;
		_organisation["lastUpdated"] = Math.Max(now, (double)_organisation["lastUpdated"] + 1);
	}

	/// <summary>
	/// A change to a sequence: its player's and those of the manuals that hold it, whose lists and texts are built from it.
	/// </summary>
	void Touch(JObject player, string sequenceId)
	{
		Touch(player);
		foreach (JObject manuel in _manuels.Where(m => m["sequencesContainer"].Any(c => (string)c["sequence_id"] == sequenceId)))
			Touch(manuel);
	}

	JObject FindProject(List<JObject> list, string id)
	{
		return list.FirstOrDefault(p => (string)p["id"] == id);
	}

	JObject FindSequence(string sequenceId, out JObject player)
	{
		foreach (JObject p in _players)
		{
			JObject sequence = p["sequences"].Cast<JObject>().FirstOrDefault(s => (string)s["id"] == sequenceId);
			if (sequence != null)
			{
				player = p;
				return sequence;
			}
		}
		player = null;
		return null;
	}

	JObject UserJson(JObject user)
	{
		JObject answer = (JObject)user.DeepClone();
		answer.Remove("password");
		answer["organisation"] = _organisation.DeepClone();
		answer["organisation"]["unlimited"] = Granted("unlimited");
		return answer;
	}

	JObject ProjectJson(JObject project)
	{
		JObject answer = (JObject)project.DeepClone();
		answer.Remove("sample");
		if (answer["publication"] is JObject publication)
			publication["contractUnlimited"] = Granted("contractUnlimited");
		return answer;
	}

	/// <summary>
	/// A new player or manual: the fields the client sent, a new id, the owner, and its own texts.
	/// </summary>
	JObject NewProject(JObject body, JObject user, bool isPlayer)
	{
		JObject project = new JObject { ["id"] = NewId(), ["ownerId"] = (string)user["id"], ["name"] = (string)body["name"] ?? "", ["description"] = (string)body["description"] ?? "", ["language"] = (string)body["language"] ?? "fr", ["thumbnail"] = body["thumbnail"], ["published"] = false, ["publication"] = null, ["lastUpdated"] = 0.0 };
		if (isPlayer)
		{
			project["documentId"] = (string)body["documentId"] ?? "";
			project["lastUpdatedDocumentId"] = Now();
			project["sequences"] = new JArray();
		}
		else
			project["sequencesContainer"] = new JArray();
		Touch(project);
		return project;
	}

	JObject NewSequence(string name, string description, JToken thumbnail, JArray steps)
	{
		return new JObject { ["id"] = NewId(), ["name"] = name ?? "", ["description"] = description ?? "", ["thumbnail"] = thumbnail, ["steps"] = steps ?? new JArray(NewStep(0)) };
	}

	static JObject NewStep(int index)
	{
		return new JObject { ["id"] = index, ["name"] = "", ["description"] = "", ["xml"] = "", ["medias"] = new JArray(), ["annotations"] = new JArray() };
	}

	JObject Duplicate(JObject project, string suffix, JObject user, bool isPlayer)
	{
		JObject copy = (JObject)project.DeepClone();
		copy.Remove("sample");
		copy["id"] = NewId();
		copy["ownerId"] = (string)user["id"];
		copy["name"] = (string)project["name"] + suffix;
		copy["published"] = false;
		copy["publication"] = null;
		if (isPlayer)
			foreach (JObject sequence in copy["sequences"])
				sequence["id"] = NewId();
		else
			foreach (JObject container in copy["sequencesContainer"])
				container["id"] = NewId();
		CopyFiles((string)project["id"], (string)copy["id"]);
		Touch(copy);
		return copy;
	}

	void CopyFiles(string from, string to)
	{
		if (_texts.ContainsKey(from))
			_texts[to] = _texts[from];
		if (_defaultStates.ContainsKey(from))
			_defaultStates[to] = _defaultStates[from];
	}

	/// <summary>
	/// The project information that the local library stores (the client's ProjectModel).
	/// </summary>
	JObject ProjectInfo(JObject project, bool isPlayer)
	{
		string id = (string)project["id"];
		string pubCode = (string)(project["publication"] as JObject)?["pubCode"] ?? "";
		JObject info = new JObject
		{
			["pubCode"] = pubCode,
			["publicationId"] = pubCode,
			["presemptionDate"] = _publicationExpiries.TryGetValue(pubCode, out double expiry) ? expiry : 0,
			["cryptedPassword"] = _publicationPasswords.TryGetValue(pubCode, out string password) ? password : "",
			["contractUnlimited"] = Granted("contractUnlimited"),
			["localizedPlayerTitle"] = TextLine("project" + id + "_title", (string)project["name"]),
			["localizedPlayerDescription"] = TextLine("project" + id + "_description", (string)project["description"]),
			["loadingImageUrl"] = MediaUrl(_organisation["image"]),
		};
		if (isPlayer)
		{
			JArray sequences = (JArray)project["sequences"];
			info["playerId"] = id;
			info["documentId"] = project["documentId"];
			info["lastUpdatedDocumentId"] = project["lastUpdatedDocumentId"];
			info["playerLastModification"] = project["lastUpdated"];
			info["playerThumbnailUrl"] = MediaUrl(project["thumbnail"]);
			info["sequencesThumbnailUrlList"] = new JArray(sequences.Select(s => MediaUrl(s["thumbnail"])).Where(u => u != ""));
			info["playerMediaUrlList"] = new JArray(sequences.SelectMany(s => s["steps"]).SelectMany(s => s["medias"]).Cast<JObject>()
				.Select(m => new JObject { ["url"] = MediaUrl(m), ["extension"] = m["mimeType"] }));
			info["sequencesIdList"] = new JArray(sequences.Select(s => (string)s["id"]));
		}
		else
		{
			info["manuelId"] = id;
			info["manuelLastModification"] = project["lastUpdated"];
			info["manuelThumbnailUrl"] = MediaUrl(project["thumbnail"]);
			info["publicationInfos"] = new JArray(ManuelPlayers(project).Select(p => ProjectInfo(p, true)));
		}
		return info;
	}

	string MediaUrl(JToken attachment)
	{
		string storageId = attachment is JObject ? (string)attachment["storageId"] : null;
		return string.IsNullOrEmpty(storageId) ? "" : Url + "/api/media/" + storageId;
	}

	/// <summary>
	/// A published project shares its files, and a published manual those of its players.
	/// </summary>
	bool Shared(JObject project)
	{
		return project["publication"]?.Type == JTokenType.Object || _manuels.Any(m => m["publication"]?.Type == JTokenType.Object && ManuelPlayers(m).Contains(project));
	}

	IEnumerable<JObject> ManuelPlayers(JObject manuel)
	{
		return manuel["sequencesContainer"].Select(c => { JObject player; FindSequence((string)c["sequence_id"], out player); return player; }).Where(p => p != null).Distinct();
	}

	/// <summary>
	/// The steps of a sequence as a scene: the player's default state (as the model viewer saved it, or the
	/// default camera and the converted model), then a POI per step (the POI the editor saved, or one with the step's texts).
	/// </summary>
	string StepsXml(JObject player, JObject sequence)
	{
		StringBuilder xml = new StringBuilder("<Scene><DefaultState>");
		string document = System.Security.SecurityElement.Escape((string)player["documentId"]);
		xml.Append(_defaultStates.TryGetValue((string)player["id"], out string state) && state.Trim() != "" ? state : "<Id>-1</Id><Camera><SlideShowTime>10</SlideShowTime></Camera><Scene3D><Sources><Glb><Id>" + document + "</Id><FileName>" + document + "</FileName></Glb></Sources></Scene3D>");
		xml.Append("</DefaultState>");
		xml.Append("<POIs>");
		foreach (JObject step in sequence["steps"].OrderBy(s => (int)s["id"]))
		{
			string stepXml = (string)step["xml"];
			xml.Append(!string.IsNullOrWhiteSpace(stepXml) ? stepXml : Poi((string)step["id"], "POITitle", (string)step["name"], "POIDescription", (string)step["description"]));
		}
		return xml.Append("</POIs></Scene>").ToString();
	}

	/// <summary>
	/// The sequence selection page of a player or a manual: a POI per sequence ("player|sequence") with its title and
	/// description.
	/// </summary>
	string SequencesXml(JObject project, IEnumerable<JObject> sequences)
	{
		StringBuilder xml = new StringBuilder("<Scene>");
		xml.Append("<DefaultState><Id>-1</Id><Interface><InterfaceFileName>DefaultProjectPage</InterfaceFileName></Interface><Markers>" + Text("PlayerProjectName", (string)project["name"]) + "</Markers></DefaultState>");
		xml.Append("<POIs>");
		foreach (JObject sequence in sequences)
		{
			FindSequence((string)sequence["id"], out JObject owner);
			xml.Append(Poi(owner["id"] + "|" + sequence["id"], "SequenceTitle", (string)sequence["name"], "SequenceDescription", (string)sequence["description"]));
		}
		return xml.Append("</POIs></Scene>").ToString();
	}

	/// <summary>
	/// The texts file of a project: the lines uploaded (or seeded) for it, then a line in each of its languages for every
	/// name and description of the project, its sequences and their steps that it has none for, and the header's title of
	/// each sequence ("STex" and its id) as its name's line gives it.
	/// </summary>
	string Texts(JObject project, bool isPlayer)
	{
		List<JObject> sequences = (isPlayer ? project["sequences"].Cast<JObject>() : project["sequencesContainer"].Select(c => FindSequence((string)c["sequence_id"], out _))).Where(s => s != null).ToList();
		string stored = _texts.TryGetValue((string)project["id"], out string texts) ? texts : "Id;" + string.Join(";", _defaultLangs.Split('\n').Skip(1).Where(l => l.Contains(';')).Select(l => l.Split(';')[0]));
		List<string> lines = stored.Replace("\r", "").Split('\n').Where(l => l != "" && !sequences.Any(s => l.StartsWith("STex" + s["id"] + ";"))).ToList();
		Dictionary<string, string> translations = new Dictionary<string, string>();
		foreach (string line in lines.Skip(1))
			translations.TryAdd(line.Split(';')[0], line.Substring(line.Split(';')[0].Length));
		IEnumerable<JToken> named = new[] { project }.Concat(sequences).Concat(sequences.SelectMany(s => s["steps"]));
		foreach (string text in named.SelectMany(n => new[] { (string)n["name"], (string)n["description"] }).Where(t => !string.IsNullOrEmpty(t)))
			if (translations.TryAdd(text, string.Concat(Enumerable.Repeat(";" + text, lines[0].Split(';').Length - 1))))
				lines.Add(text + translations[text]);
		lines.AddRange(sequences.Where(s => (string)s["name"] != "").Select(s => "STex" + s["id"] + translations[(string)s["name"]]));
		return string.Join("\n", lines) + "\n";
	}

	/// <summary>
	/// A line of a texts file: the same text in each default language.
	/// </summary>
	string TextLine(string key, string text)
	{
		int languages = _defaultLangs.Split('\n').Skip(1).Count(l => l.Contains(';'));
		return key + string.Concat(Enumerable.Repeat(";" + text, languages));
	}

	static string Poi(string id, string titleMarker, string title, string descriptionMarker, string description, string root = "POI")
	{
		string markers = Text(titleMarker, title) + (descriptionMarker != null ? Text(descriptionMarker, description) : "");
		return "<" + root + "><Id>" + id + "</Id><Markers>" + markers + "</Markers></" + root + ">";
	}

	static string Text(string marker, string value)
	{
		return "<Text><MarkerName>" + marker + "</MarkerName><Value>" + System.Security.SecurityElement.Escape(value ?? "") + "</Value></Text>";
	}

	#endregion

	#region Routes

	async Task HandleApi(HttpContext context)
	{
		string method = context.Request.Method;
		string[] route = ((string)context.Request.RouteValues["route"] ?? "").Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
		byte[] body = await ReadBody(context.Request);
		object answer;
		lock (_lock)
			answer = Route(method, route, body, context.Request);
		if (answer is int status)
			await Answer(context, status, null, null);
		else if (answer is byte[] bytes)
			await Answer(context, 200, "application/octet-stream", bytes);
		else if (answer is string text)
			await Answer(context, 200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
		else
			await Answer(context, 200, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer)));
	}

	/// <summary>
	/// The answer of a request: a JSON value, a text, bytes, or a status code alone.
	/// </summary>
	object Route(string method, string[] route, byte[] body, HttpRequest request)
	{
		string r = method + " " + string.Join("/", route.Select((segment, i) => i % 2 == 1 && !LITERALS.Contains(segment) ? "*" : segment));
		string text = Encoding.UTF8.GetString(body);
		JObject json = body.Length > 0 && (request.ContentType ?? "").StartsWith("application/json") ? JObject.Parse(text) : new JObject();
		string id = route.Length > 1 ? route[1] : null;
		string sub = route.Length > 3 ? route[3] : null;

		// Open routes: login, the version check, and what a published project shares with the applications
		// that open it by its code.
		if (r == "POST auth/login")
		{
			JObject user = _users.FirstOrDefault(u => (string)u["login"] == (string)json["login"] && (string)u["password"] == (string)json["password"]);
			if (user == null)
				return 401;
			string token = Guid.NewGuid().ToString("N");
			_tokens[token] = user;
			return new JObject { ["token"] = token };
		}
		if (r == "GET versions")
			return _versions;
		if (r == "GET publications/*/project")
		{
			JObject published = _players.Concat(_manuels).FirstOrDefault(p => (string)(p["publication"] as JObject)?["pubCode"] == id);
			return published == null ? 404 : ProjectInfo(published, _players.Contains(published));
		}
		if (r == "GET media/*")
			return _mediaFiles.TryGetValue(id, out byte[] file) ? file : 404;

		string authorization = request.Headers["Authorization"].ToString();
		JObject me;
		if (!authorization.StartsWith("Bearer ") || !_tokens.TryGetValue(authorization.Substring(7), out me))
		{
			JObject shared = route.Length > 1 ? FindProject(route[0] == "players" ? _players : _manuels, id) : null;
			if (method != "GET" || shared == null || !Shared(shared) || !(route.Last().EndsWith(".xml") || route.Last().EndsWith(".csv")))
				return 401;
			me = null;
		}

		List<JObject> projects = route[0] == "manuels" ? _manuels : _players;
		JObject project = id != null && (route[0] == "players" || route[0] == "manuels" || route[0] == "projects") ? FindProject(projects, id) ?? FindProject(_manuels, id) : null;
		bool isPlayer = project != null && _players.Contains(project);
		JObject sequence = null;
		if (project != null && isPlayer && sub != null && route[2] == "sequences")
			sequence = project["sequences"].Cast<JObject>().FirstOrDefault(s => (string)s["id"] == sub);

		switch (r)
		{
			case "GET users/me":
				return UserJson(me);
			case "GET organisations/rights":
				return Rights();
			case "PUT organisations/loading-image":
				_organisation["image"] = JObject.Parse(text);
				_organisation["lastUpdated"] = Math.Max(Now(), (double)_organisation["lastUpdated"] + 1);
				return _organisation;
			case "DELETE organisations/loading-image":
				_organisation["image"] = null;
				_organisation["lastUpdated"] = Math.Max(Now(), (double)_organisation["lastUpdated"] + 1);
				return _organisation;
			case "GET news":
				return _news;
			case "GET players":
				return new JObject { ["players"] = new JArray(_players.Where(p => (string)p["ownerId"] == (string)me["id"]).Select(ProjectJson)), ["manuels"] = new JArray(_manuels.Where(p => (string)p["ownerId"] == (string)me["id"]).Select(ProjectJson)) };
			case "GET players/samples":
				return new JArray(_players.Where(p => (bool?)p["sample"] == true).Select(ProjectJson));
			case "POST players":
			case "POST manuels":
				JObject created = NewProject(json, me, route[0] == "players");
				projects.Add(created);
				return ProjectJson(created);
			case "GET players/*/project":
			case "GET manuels/*/project":
				return project == null ? new JObject { ["status"] = "NOT_FOUND" } : ProjectInfo(project, isPlayer);
		}

		if (route[0] == "sequences" && route.Length > 2)
		{
			JObject owner;
			sequence = FindSequence(id, out owner);
			if (sequence == null)
				return 404;
			JArray steps = (JArray)sequence["steps"];
			Touch(owner, id);
			if (r == "POST sequences/*/steps")
			{
				int index = (int)json["index"];
				foreach (JObject step in steps.Where(s => (int)s["id"] >= index))
					step["id"] = (int)step["id"] + 1;
				JObject created = NewStep(index);
				steps.Add(created);
				return created;
			}
			JObject removed = steps.Cast<JObject>().FirstOrDefault(s => (string)s["id"] == route[3]);
			if (r != "DELETE sequences/*/steps/*" || removed == null)
				return 404;
			removed.Remove();
			foreach (JObject step in steps.Where(s => (int)s["id"] > (int)removed["id"]))
				step["id"] = (int)step["id"] - 1;
			return 200;
		}

		if (r == "POST players/*/steps/*/annotations")
			return new JObject { ["id"] = NewId(), ["text"] = (string)json["text"] ?? "" };
		if (r == "DELETE steps/*/annotations/*")
		{
			foreach (JObject annotation in _players.SelectMany(p => p["sequences"]).SelectMany(s => s["steps"]).SelectMany(s => s["annotations"]).Cast<JObject>().Where(a => (string)a["id"] == sub).ToList())
				annotation.Remove();
			return 200;
		}

		if (r == "POST media")
		{
			string storageId = Guid.NewGuid().ToString("N");
			string name = request.Query["filename"].ToString();
			JObject attachment = new JObject { ["id"] = NewId(), ["name"] = name, ["storageId"] = storageId, ["mimeType"] = MimeType(name), ["progress"] = 100 };
			_mediaFiles[storageId] = body;
			return attachment;
		}
		if (r == "DELETE media/*")
			return _mediaFiles.Remove(id) ? 200 : 404;
		if (r == "POST publications/mail")
		{
			string mail = "Mail to " + json["recipients"] + " (" + json["language"] + "): " + json["pubUrl"];
			Mails.Add(mail);
			Console.WriteLine(mail);
			return 200;
		}

		if (project == null || (isPlayer && sub != null && route[2] == "sequences" && sequence == null))
			return 404;

		switch (r)
		{
			case "GET players/*":
			case "GET manuels/*":
				return ProjectJson(project);
			case "PUT players/*":
			case "PUT manuels/*":
				foreach (string field in new[] { "name", "description", "language", "thumbnail", "sequencesContainer" })
					if (json[field] != null && project[field] != null || json[field] != null && field == "thumbnail")
						project[field] = json[field];
				if (isPlayer && json["documentId"] != null && (string)json["documentId"] != (string)project["documentId"])
				{
					project["documentId"] = json["documentId"];
					project["lastUpdatedDocumentId"] = Now();
				}
				Touch(project);
				return ProjectJson(project);
			case "DELETE players/*":
			case "DELETE manuels/*":
				projects.Remove(project);
				Touch(project);
				return 200;
			case "PUT players/*/language":
			case "PUT manuels/*/language":
				project["language"] = json["language"];
				Touch(project);
				return ProjectJson(project);
			case "PUT players/*/updated":
				Touch(project);
				return 200;
			case "POST players/*/duplicate":
			case "POST manuels/*/duplicate":
				JObject copy = Duplicate(project, (string)json["suffix"] ?? "", me, isPlayer);
				projects.Add(copy);
				return ProjectJson(copy);
			case "GET players/*/default-state":
				return _defaultStates.TryGetValue(id, out string state) ? state : "";
			case "PUT players/*/default-state":
				// the editor sends the XML fragment as a quoted string
				_defaultStates[id] = text.Trim('"');
				Touch(project);
				return text;
			case "GET players/*/sequences.xml":
				return SequencesXml(project, project["sequences"].Cast<JObject>());
			case "GET manuels/*/sequences.xml":
				return SequencesXml(project, project["sequencesContainer"].OrderBy(c => (int)c["order_id"]).Select(c => FindSequence((string)c["sequence_id"], out _)).Where(s => s != null));
			case "GET players/*/texts.csv":
			case "GET manuels/*/texts.csv":
				return Texts(project, isPlayer);
			case "PUT players/*/texts.csv":
			case "PUT manuels/*/texts.csv":
				_texts[id] = text;
				Touch(project);
				return text;
			case "GET players/*/langs.csv":
			case "GET manuels/*/langs.csv":
				return _defaultLangs;
			case "POST players/*/sequences":
				JObject newSequence = NewSequence((string)json["name"], (string)json["description"], json["thumbnail"], null);
				((JArray)project["sequences"]).Add(newSequence);
				Touch(project);
				return newSequence;
			case "GET players/*/sequences/*":
				return sequence;
			case "PUT players/*/sequences/*":
				sequence["name"] = (string)json["name"] ?? "";
				sequence["description"] = (string)json["description"] ?? "";
				sequence["thumbnail"] = json["thumbnail"];
				if (json["steps"] is JArray sentSteps)
					sequence["steps"] = sentSteps;
				Touch(project, sub);
				return sequence;
			case "DELETE players/*/sequences/*":
				sequence.Remove();
				Touch(project, sub);
				_manuels.SelectMany(m => m["sequencesContainer"]).Where(c => (string)c["sequence_id"] == sub).ToList().ForEach(c => c.Remove());
				return 200;
			case "POST players/*/sequences/*/duplicate":
				JObject sequenceCopy = NewSequence((string)sequence["name"] + (string)json["suffix"], (string)sequence["description"], sequence["thumbnail"], (JArray)sequence["steps"].DeepClone());
				((JArray)project["sequences"]).Add(sequenceCopy);
				Touch(project);
				return sequenceCopy;
			case "GET players/*/sequences/*/steps.xml":
				return StepsXml(project, sequence);
			case "POST manuels/*/sequences":
				JObject container = new JObject { ["id"] = NewId(), ["sequence_id"] = (string)json["sequence_id"], ["order_id"] = project["sequencesContainer"].Count() };
				((JArray)project["sequencesContainer"]).Add(container);
				Touch(project);
				return container;
			case "DELETE manuels/*/sequences/*":
				JToken held = project["sequencesContainer"].FirstOrDefault(c => (string)c["id"] == sub);
				if (held == null)
					return 404;
				held.Remove();
				Touch(project);
				return 200;
			case "GET projects/*/publication":
				return project["publication"].Type == JTokenType.Object ? ProjectJson(project)["publication"] : 404;
			case "POST projects/*/publication":
			case "POST projects/*/publication/code":
				JObject publication = project["publication"] as JObject ?? new JObject { ["id"] = NewId(), ["access"] = "public", ["expires"] = false, ["delay"] = "", ["hasPassword"] = false };
				if (publication["pubCode"] == null || route.Length > 3)
					MovePublication(publication, NewPublicationCode());
				project["publication"] = publication;
				project["published"] = true;
				Touch(project);
				return ProjectJson(project)["publication"];
			case "PUT projects/*/publication/config":
				if (!(project["publication"] is JObject configured))
					return 404;
				string code = (string)configured["pubCode"];
				configured["expires"] = (bool?)json["expires"] ?? false;
				configured["delay"] = (string)json["delay"] ?? "";
				if ((bool)configured["expires"] && double.TryParse((string)configured["delay"], out double days))
					_publicationExpiries[code] = Now() + days * 86400;
				else
					_publicationExpiries.Remove(code);
				string password = (string)json["pwd"] ?? "";
				configured["hasPassword"] = password != "";
				configured["access"] = password != "" ? "private" : "public";
				if (password != "")
					_publicationPasswords[code] = Hash(password);
				else
					_publicationPasswords.Remove(code);
				Touch(project);
				return ProjectJson(project)["publication"];
			case "DELETE projects/*/publication":
				project["publication"] = null;
				project["published"] = false;
				Touch(project);
				return 200;
		}
		return 404;
	}

	string NewPublicationCode()
	{
		const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
		return new string(Enumerable.Range(0, 6).Select(i => letters[RandomNumberGenerator.GetInt32(letters.Length)]).ToArray());
	}

	/// <summary>
	/// A new code for a publication: its password and expiry follow it.
	/// </summary>
	void MovePublication(JObject publication, string code)
	{
		string old = (string)publication["pubCode"];
		if (old != null && _publicationPasswords.Remove(old, out string password))
			_publicationPasswords[code] = password;
		if (old != null && _publicationExpiries.Remove(old, out double expiry))
			_publicationExpiries[code] = expiry;
		publication["pubCode"] = code;
	}

	static string Hash(string password)
	{
		return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(PASSWORD_SALT + password)));
	}

	static string MimeType(string fileName)
	{
		switch (Path.GetExtension(fileName ?? "").ToLowerInvariant())
		{
			case ".png": return "image/png";
			case ".jpg":
			case ".jpeg": return "image/jpeg";
			case ".mp4": return "video/mp4";
			case ".pdf": return "application/pdf";
			default: return "application/octet-stream";
		}
	}

	async Task HandleStatistic(HttpContext context)
	{
		string line = Encoding.UTF8.GetString(await ReadBody(context.Request)) + context.Request.QueryString;
		lock (_lock)
			Statistics.Add(line);
		Console.WriteLine("Statistic: " + line);
		await Answer(context, 200, null, null);
	}

	#endregion
}
