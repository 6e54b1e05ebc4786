using System;
using System.Collections;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Client of the back-end REST API (base EditorConfigConst.M3PURL, JSON bodies, the session token
/// in an "Authorization: Bearer" header). Every request runs as a coroutine on ResourcesManager and
/// answers through its callback on a later frame; a failed request never throws: a text callback
/// gets "" (the version check gets a text starting with "Can't read"), a texture or bytes callback
/// gets null, a media upload gets an attachment with progress -1, a login gets false.
///
/// Routes (all under {M3PURL}/api/):
///   POST auth/login {login,password} -> {token}          GET  users/me -> user
///   GET  organisations/rights -> rights                  PUT/DELETE organisations/loading-image (attachment) -> organisation
///   GET  players -> {players,manuels}                    GET  players/samples -> [player]
///   GET/PUT/DELETE players/{id}, POST players            PUT  players/{id}/language {language}
///   PUT  players/{id}/updated                            POST players/{id}/duplicate {suffix}
///   GET/PUT players/{id}/default-state (text)            GET  players/{id}/project, manuels/{id}/project, publications/{code}/project -> project info
///   GET  players/{id}/sequences.xml, manuels/{id}/sequences.xml, players/{id}/sequences/{sid}/steps.xml (text)
///   GET/PUT players/{id}/texts.csv, manuels/{id}/texts.csv (text), GET players/{id}/langs.csv, manuels/{id}/langs.csv
///   POST players/{id}/sequences (sequence)               GET/PUT/DELETE players/{id}/sequences/{sid}
///   POST players/{id}/sequences/{sid}/duplicate {suffix}
///   POST sequences/{sid}/steps {index} -> step           DELETE sequences/{sid}/steps/{stepId}
///   POST players/{id}/steps/{stepId}/annotations {text} -> annotation    DELETE steps/{stepId}/annotations/{annotationId}
///   POST manuels, GET/PUT/DELETE manuels/{id}, PUT manuels/{id}/language, POST manuels/{id}/duplicate
///   POST manuels/{id}/sequences {sequence_id} -> container   DELETE manuels/{id}/sequences/{sid}
///   GET/POST/DELETE projects/{id}/publication, POST projects/{id}/publication/code, PUT projects/{id}/publication/config
///   POST publications/mail (mail)
///   POST media?filename=NAME (raw bytes) -> attachment   GET/DELETE media/{storageId}
///   GET  news -> news list                               GET  versions -> version list
/// </summary>
public class BackendCommunicator
{
	private const string JSON = "application/json";
	private const string TEXT = "text/plain; charset=utf-8";
	private const string BYTES = "application/octet-stream";

	private string _token = string.Empty;

	#region Session

	public void SetToken(string token)
	{
		_token = token ?? string.Empty;
	}

	/// <summary>
	/// Logs in with the login and password stored in GlobalModelManager; true when the back end
	/// gave a token.
	/// </summary>
	public void CheckLoginWithLoginAndPassword(Callback<bool> callback)
	{
		string body = JsonConvert.SerializeObject(new { login = GlobalModelManager.Instance.Login, password = GlobalModelManager.Instance.Password });
		Send("POST", "auth/login", body, JSON, (ok, text) =>
		{
			bool logged = false;
			if (ok)
			{
				try
				{
					LoginAnswer answer = JsonConvert.DeserializeObject<LoginAnswer>(text);
					if (answer != null && !string.IsNullOrEmpty(answer.token))
					{
						_token = answer.token;
						logged = true;
					}
				}
				catch (JsonException e)
				{
					Debug.LogWarning("Can't read login answer : " + e.Message);
				}
			}
			if (callback != null)
				callback(logged);
		});
	}

	[Serializable]
	private class LoginAnswer
	{
		public string token;
	}

	public void GetUserWithLogin(Callback<string> callback)
	{
		GetText("users/me", callback);
	}

	public void GetVersionNumber(Callback<string> callback)
	{
		Send("GET", "versions", (string)null, null, (ok, text) =>
		{
			if (callback != null)
				callback(ok ? text : "Can't read version number : " + text);
		});
	}

	public void GetNews(Callback<string> callback)
	{
		GetText("news", callback);
	}

	#endregion

	#region Organisation

	public void GetOrganisationRights(Callback<string> callback)
	{
		GetText("organisations/rights", callback);
	}

	public void UpdateOrganisationLoadingImage(ModelBackEndAttachments image, Callback<string> callback)
	{
		SendText("PUT", "organisations/loading-image", ModelBackEndAttachments.Serialize(image), JSON, callback);
	}

	public void ResetOrganisationLoadingImage()
	{
		SendText("DELETE", "organisations/loading-image", null, null, null);
	}

	#endregion

	#region Players

	public void GetAllPlayersForCurrentUser(Callback<string> callback)
	{
		GetText("players", callback);
	}

	/// <summary>
	/// The answer is a bare JSON array of players.
	/// </summary>
	public void GetAllSamplePlayers(Callback<string> callback)
	{
		GetText("players/samples", callback);
	}

	public void GetPlayerbyID(string playerId, Callback<string> callback)
	{
		GetText("players/" + Esc(playerId), callback);
	}

	public void CreatePlayer(ModelBackEndPlayer player, Callback<string> callback)
	{
		SendText("POST", "players", player.Serialize(), JSON, callback);
	}

	public void UpdatePlayer(ModelBackEndPlayer player, Callback<string> callback)
	{
		if (player == null)
		{
			Fail("UpdatePlayer", "no player", callback);
			return;
		}
		SendText("PUT", "players/" + player.id, player.Serialize(), JSON, callback);
	}

	public void UpdateLanguagePlayer(string playerId, string language, Callback<string> callback)
	{
		SendText("PUT", "players/" + Esc(playerId) + "/language", JsonConvert.SerializeObject(new { language = language }), JSON, callback);
	}

	public void SetPlayerUpdated(string playerId)
	{
		SendText("PUT", "players/" + Esc(playerId) + "/updated", null, null, null);
	}

	public void DeletePlayer(string playerId, Callback callback)
	{
		SendDone("DELETE", "players/" + Esc(playerId), callback);
	}

	public void DuplicatePlayer(string playerId, Callback<string> callback, string suffix = "")
	{
		SendText("POST", "players/" + Esc(playerId) + "/duplicate", JsonConvert.SerializeObject(new { suffix = suffix ?? "" }), JSON, callback);
	}

	public void GetDefaultState(string playerId, Callback<string> callback)
	{
		GetText("players/" + Esc(playerId) + "/default-state", callback);
	}

	public void UpdatePlayerDefaultState(string playerId, string defaultState, Callback<string> callback)
	{
		SendText("PUT", "players/" + Esc(playerId) + "/default-state", defaultState ?? "", TEXT, callback);
	}

	#endregion

	#region Project information (local library)

	public void GetPlayerInfoWithPublicationCode(string publicationCode, Callback<string> callback)
	{
		GetText("publications/" + Esc(publicationCode) + "/project", callback);
	}

	public void GetPlayerInfoWithPlayerId(string playerId, Callback<string> callback)
	{
		GetText("players/" + Esc(playerId) + "/project", callback);
	}

	public void GeManuelInfoWitManuelId(string manuelId, Callback<string> callback)
	{
		GetText("manuels/" + Esc(manuelId) + "/project", callback);
	}

	public void GetXMLSequenceListForPlayerId(string playerId, Callback<string> callback)
	{
		GetText("players/" + Esc(playerId) + "/sequences.xml", callback);
	}

	public void GetXmlSequenceListForManuelId(string manuelId, Callback<string> callback)
	{
		GetText("manuels/" + Esc(manuelId) + "/sequences.xml", callback);
	}

	public void GetXMLStepList(string projectId, string sequenceId, Callback<string> callback)
	{
		GetText("players/" + Esc(projectId) + "/sequences/" + Esc(sequenceId) + "/steps.xml", callback);
	}

	public void GetLangFileForPlayer(string playerId, Callback<string> callback)
	{
		GetText("players/" + Esc(playerId) + "/langs.csv", callback);
	}

	public void GetTextFileForPlayer(string playerId, Callback<string> callback)
	{
		GetText("players/" + Esc(playerId) + "/texts.csv", callback);
	}

	public void GetLangFileForManuel(string manuelId, Callback<string> callback)
	{
		GetText("manuels/" + Esc(manuelId) + "/langs.csv", callback);
	}

	public void GetTextFileForManuel(string manuelId, Callback<string> callback)
	{
		GetText("manuels/" + Esc(manuelId) + "/texts.csv", callback);
	}

	public void UpdateLangFileLanguageTextForPlayer(string playerId, byte[] csv, Callback<string> callback)
	{
		SendBytes("PUT", "players/" + Esc(playerId) + "/texts.csv", csv, TEXT, callback);
	}

	public void UpdateLangFileLanguageTextForManuel(string manuelId, byte[] csv, Callback<string> callback)
	{
		SendBytes("PUT", "manuels/" + Esc(manuelId) + "/texts.csv", csv, TEXT, callback);
	}

	#endregion

	#region Manuels

	public void CreateManuel(ModelBackEndManuel manuel, Callback<string> callback)
	{
		SendText("POST", "manuels", manuel.Serialize(), JSON, callback);
	}

	public void UpdateManuel(ModelBackEndManuel manuel, Callback<string> callback)
	{
		if (manuel == null)
		{
			Fail("UpdateManuel", "no manual", callback);
			return;
		}
		SendText("PUT", "manuels/" + manuel.id, manuel.Serialize(), JSON, callback);
	}

	public void UpdateLanguageManuel(string manuelId, string language, Callback<string> callback)
	{
		SendText("PUT", "manuels/" + Esc(manuelId) + "/language", JsonConvert.SerializeObject(new { language = language }), JSON, callback);
	}

	public void DeleteManuel(string manuelId, Callback callback)
	{
		SendDone("DELETE", "manuels/" + Esc(manuelId), callback);
	}

	public void DuplicateManuel(string manuelId, Callback<string> callback, string suffix = "")
	{
		SendText("POST", "manuels/" + Esc(manuelId) + "/duplicate", JsonConvert.SerializeObject(new { suffix = suffix ?? "" }), JSON, callback);
	}

	public void CreateSequenceContainer(string manuelId, string sequenceId, Callback<string> callback)
	{
		SendText("POST", "manuels/" + Esc(manuelId) + "/sequences", JsonConvert.SerializeObject(new { sequence_id = sequenceId }), JSON, callback);
	}

	public void DeleteSequenceManuel(string manuelId, string sequenceId)
	{
		SendText("DELETE", "manuels/" + Esc(manuelId) + "/sequences/" + Esc(sequenceId), null, null, null);
	}

	#endregion

	#region Publication

	public void GetPublicationForProjectId(string projectId, Callback<string> callback)
	{
		GetText("projects/" + Esc(projectId) + "/publication", callback);
	}

	public void PublicateProjectForProjectId(string projectId, Callback<string> callback)
	{
		SendText("POST", "projects/" + Esc(projectId) + "/publication", "{}", JSON, callback);
	}

	public void ChangePublicationIdForProjectId(string projectId, Callback<string> callback)
	{
		SendText("POST", "projects/" + Esc(projectId) + "/publication/code", "{}", JSON, callback);
	}

	public void UpdatePublicationConfigPlayerForProjectId(string projectId, ModelBackEndPublicationConfig config, Callback<string> callback)
	{
		SendText("PUT", "projects/" + Esc(projectId) + "/publication/config", ModelBackEndPublicationConfig.Serialize(config), JSON, callback);
	}

	public void RemovePublicationForPlayerId(string projectId)
	{
		SendText("DELETE", "projects/" + Esc(projectId) + "/publication", null, null, null);
	}

	public void SendPublicationMail(ModelBackEndMail mail)
	{
		SendText("POST", "publications/mail", ModelBackEndMail.Serialize(mail), JSON, null);
	}

	#endregion

	#region Sequences and steps

	public void GetSequence(string projectId, string sequenceId, Callback<string> callback)
	{
		GetText("players/" + Esc(projectId) + "/sequences/" + Esc(sequenceId), callback);
	}

	public void CreateSequence(string projectId, ModelBackEndSequence sequence, Callback<string> callback)
	{
		SendText("POST", "players/" + Esc(projectId) + "/sequences", ModelBackEndSequence.Serialize(sequence), JSON, callback);
	}

	public void UpdateSequence(string projectId, string sequenceId, ModelBackEndSequence sequence, Callback<string> callback)
	{
		SendText("PUT", "players/" + Esc(projectId) + "/sequences/" + Esc(sequenceId), ModelBackEndSequence.Serialize(sequence), JSON, callback);
	}

	public void DeleteSequence(string projectId, string sequenceId)
	{
		SendText("DELETE", "players/" + Esc(projectId) + "/sequences/" + Esc(sequenceId), null, null, null);
	}

	public void DuplicateSequence(string projectId, string sequenceId, Callback<string> callback, string suffix = "")
	{
		SendText("POST", "players/" + Esc(projectId) + "/sequences/" + Esc(sequenceId) + "/duplicate", JsonConvert.SerializeObject(new { suffix = suffix ?? "" }), JSON, callback);
	}

	/// <summary>
	/// The new step comes back with the index it was asked for. A failed creation is only logged:
	/// the caller has nothing to build a step from.
	/// </summary>
	public void CreateStep(string sequenceId, int index, Callback<string, int> callback)
	{
		Send("POST", "sequences/" + Esc(sequenceId) + "/steps", JsonConvert.SerializeObject(new { index = index }), JSON, (ok, text) =>
		{
			if (ok)
			{
				if (callback != null)
					callback(text, index);
			}
			else
				Debug.LogError("Step not created : " + text);
		});
	}

	public void DeleteStep(string sequenceId, string stepId, Callback callback = null)
	{
		SendDone("DELETE", "sequences/" + Esc(sequenceId) + "/steps/" + Esc(stepId), callback);
	}

	public void CreateAnnotation(string projectId, string stepId, string text, Callback<string> callback)
	{
		SendText("POST", "players/" + Esc(projectId) + "/steps/" + Esc(stepId) + "/annotations", JsonConvert.SerializeObject(new { text = text }), JSON, callback);
	}

	public void DeleteAnnotation(string stepId, string annotationId)
	{
		SendText("DELETE", "steps/" + Esc(stepId) + "/annotations/" + Esc(annotationId), null, null, null);
	}

	#endregion

	#region Media

	/// <summary>
	/// Uploads a local file. A file that can't be read fails like a refused upload.
	/// </summary>
	public void CreateMedia(string path, Callback<string> callback)
	{
		byte[] data = null;
		try
		{
			data = File.ReadAllBytes(path);
		}
		catch (Exception e)
		{
			Debug.LogError("Can't read media file " + path + " : " + e.Message);
		}
		string fileName = Path.GetFileName(path ?? "");
		if (data == null)
		{
			if (callback != null)
				callback(FailedUpload(fileName));
			return;
		}
		CreateMedia(fileName, data, callback);
	}

	public void CreateMedia(string fileName, byte[] data, Callback<string> callback)
	{
		Send("POST", "media?filename=" + Esc(fileName), data ?? new byte[0], BYTES, (ok, text) =>
		{
			if (callback != null)
				callback(ok ? text : FailedUpload(fileName));
		});
	}

	static string FailedUpload(string fileName)
	{
		ModelBackEndAttachments failed = new ModelBackEndAttachments();
		failed.name = fileName;
		failed.progress = -1;
		return failed.Serialize();
	}

	public void DeleteMedia(string storageId)
	{
		SendText("DELETE", "media/" + Esc(storageId), null, null, null);
	}

	public void GetMediaTexture2DById(string storageId, Callback<Texture2D> callback)
	{
		ResourcesManager.Instance.StartCoroutine(RequestCoroutine("GET", Url("media/" + Esc(storageId)), null, null, (ok, www) =>
		{
			if (callback != null)
				callback(ok ? ToTexture(www.downloadHandler.data) : null);
		}));
	}

	/// <summary>
	/// Downloads an image from a full address; the callback gets the texture (null on failure) and
	/// the path given with the request.
	/// </summary>
	public IEnumerator GetRequestTextureAndReturnWithString(string url, string path, Callback<Texture2D, string> callback)
	{
		return RequestCoroutine("GET", url, null, null, (ok, www) =>
		{
			if (callback != null)
				callback(ok ? ToTexture(www.downloadHandler.data) : null, path);
		});
	}

	/// <summary>
	/// Downloads a file from a full address; the callback gets the bytes (null on failure) and the
	/// path given with the request.
	/// </summary>
	public IEnumerator GetRequestBytesAndReturnWithString(string url, string path, Callback<byte[], string> callback)
	{
		return RequestCoroutine("GET", url, null, null, (ok, www) =>
		{
			if (callback != null)
				callback(ok ? www.downloadHandler.data : null, path);
		});
	}

	static Texture2D ToTexture(byte[] data)
	{
		if (data == null || data.Length == 0)
			return null;
		Texture2D texture = new Texture2D(2, 2);
		if (!texture.LoadImage(data))
			return null;
		return texture;
	}

	#endregion

	#region Requests

	static string Esc(string segment)
	{
		return Uri.EscapeDataString(segment ?? "");
	}

	static string Url(string route)
	{
		return EditorConfigConst.M3PURL.TrimEnd('/') + "/api/" + route;
	}

	static void Fail(string what, string error, Callback<string> callback)
	{
		Debug.LogWarning(what + " not sent : " + error);
		if (callback != null)
			callback(string.Empty);
	}

	void GetText(string route, Callback<string> callback)
	{
		SendText("GET", route, null, null, callback);
	}

	/// <summary>
	/// The callback gets the answer text, or "" when the request failed.
	/// </summary>
	void SendText(string method, string route, string body, string contentType, Callback<string> callback)
	{
		Send(method, route, body, contentType, (ok, text) =>
		{
			if (callback != null)
				callback(ok ? text : string.Empty);
		});
	}

	void SendBytes(string method, string route, byte[] body, string contentType, Callback<string> callback)
	{
		Send(method, route, body ?? new byte[0], contentType, (ok, text) =>
		{
			if (callback != null)
				callback(ok ? text : string.Empty);
		});
	}

	/// <summary>
	/// The callback runs when the request ends, whatever its result.
	/// </summary>
	void SendDone(string method, string route, Callback callback)
	{
		Send(method, route, (byte[])null, null, (ok, text) =>
		{
			if (callback != null)
				callback();
		});
	}

	void Send(string method, string route, string body, string contentType, Callback<bool, string> onDone)
	{
		Send(method, route, body != null ? Encoding.UTF8.GetBytes(body) : null, contentType, onDone);
	}

	/// <summary>
	/// onDone gets true and the answer text, or false and the error text.
	/// </summary>
	void Send(string method, string route, byte[] body, string contentType, Callback<bool, string> onDone)
	{
		ResourcesManager.Instance.StartCoroutine(RequestCoroutine(method, Url(route), body, contentType, (ok, www) =>
		{
			string text = string.Empty;
			if (ok)
				text = www.downloadHandler != null ? www.downloadHandler.text : string.Empty;
			else
				text = www.error;
			onDone(ok, text ?? string.Empty);
		}));
	}

	IEnumerator RequestCoroutine(string method, string url, byte[] body, string contentType, Callback<bool, UnityWebRequest> onDone)
	{
		UnityWebRequest www = new UnityWebRequest(url, method);
		www.downloadHandler = new DownloadHandlerBuffer();
		if (body != null)
		{
			www.uploadHandler = new UploadHandlerRaw(body);
			if (!string.IsNullOrEmpty(contentType))
				www.SetRequestHeader("Content-Type", contentType);
		}
		if (!string.IsNullOrEmpty(_token))
			www.SetRequestHeader("Authorization", "Bearer " + _token);

		yield return www.SendWebRequest();

		bool ok = www.result == UnityWebRequest.Result.Success;
		if (!ok)
			Debug.LogWarning(method + " " + url + " failed : " + www.error);
		onDone(ok, www);
		www.Dispose();
	}

	#endregion
}
