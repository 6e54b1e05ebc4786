using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using System.Text;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using RestSharp;
using RestSharp.Contrib;
using Newtonsoft.Json;
using DG.Tweening;

public class GltfCommunicator : MonoBehaviour
{
	private string _token = "";
	private string _loginGltf = "sysadmin";
	private string _passwordGltf = "<password>";

	private Callback<string, string> _callbackSendAssemblyDone;
	private string _currentDocumentId;
	private string _pathAssembly;
	private string _nameAssembly;
	private int _nbFileSent;
	private float _nbFileDownloading;
	private float _progressConvert;
	private float _loadingProgressXml;
	private float _loadingProgressSDGlb;
	private float _loadingProgressMDGlb;
	private float _loadingProgressHDGlb;
	private int _convertAnim;
	private bool _isCreoAssembly;
	private bool _unzipXmlOnly;

	private List<FileData> _missingFilesList = new List<FileData>();
	private MemoryStream _assemblyGltf;
	private string _assemblyXml;
	private Callback _callbackEndDownload;
	private Callback _callbackError;
	private Callback<byte[], ModelVersion> _callbackZipFile;
	private int _nbFilesReceived = -1;

	private bool _isConverting;
	private Callback<DocumentInfo> _callbackDocumentInfo;
	private class FileData
	{
		public string name;
		public string path;
		public bool isLibraryFile;
		public FileData(string name, string path, bool isLibrary = false)
		{
			this.name = name;
			this.path = path;
			this.isLibraryFile = isLibrary;
		}
	}
	#region WelvoZo XML response

	[XmlRoot(ElementName = "conversion")]
	public class ConversionIdServerAnswer
	{
		[XmlAttribute(AttributeName = "id")]
		public string _id;
	}

	[XmlRoot(ElementName = "status")]
	public class StatusConversionServerAnswer
	{
		[XmlAttribute(AttributeName = "missingFiles")]
		public string MissingFiles { get; set; }
		[XmlAttribute(AttributeName = "sdConversionFinished")]
		public bool SdConversionFinished { get; set; }
		[XmlAttribute(AttributeName = "allConversionFinished")]
		public bool AllConversionFinished { get; set; }
		[XmlText]
		public string Text { get; set; }
	}

	#endregion

	#region WelvoZo Json request Responses
	[Serializable]
	public class DocumentInfo
	{
		[SerializeField]
		public bool sdFile;
		[SerializeField]
		public bool mdFile;
		[SerializeField]
		public bool hdFile;
		[SerializeField]
		public bool xmlFile;
		[SerializeField]
		public bool conversionFailedSaveFiles;
		[SerializeField]
		public string conversionFailedMissingFiles;
		[SerializeField]
		public string idTft;
		[SerializeField]
		public string title;
		[SerializeField]
		public string authoringTool;
		[SerializeField]
		public string author;
		[SerializeField]
		public string userId;
		[SerializeField]
		public string companyId;
		[SerializeField]
		public string creationDateTimestamp;
		[SerializeField]
		public string modificationDateTimestamp;
		[SerializeField]
		public double revisionNumber;
		[SerializeField]
		public int size;
		[SerializeField]
		public bool thumbnail;
	}
	#endregion

	#region WelvoZo public Request

	private string GetServerUrl()
	{
		if (!string.IsNullOrEmpty(My3DplayerManager.Instance.OverrideServerUrl))
		{
			return My3DplayerManager.Instance.OverrideServerUrl;
		}
		return EditorConfigConst.WELVOZOURL;
	}

	/// <summary>
	/// Use to handle error when server is HS
	/// </summary>
	public void SetDownloadId(string Id)
	{
		_currentDocumentId = Id;
	}

	public string GetCurrentDocumentId()
	{
		return _currentDocumentId;
	}
	public void Clear()
	{
		ClearZipFile();
		_nbFileSent = 0;
		_loadingProgressXml = 0f;
		_loadingProgressSDGlb = 0f;
		_loadingProgressMDGlb = 0f;
		_loadingProgressHDGlb = 0f;
		_nbFileDownloading = 0f;

		_nbFilesReceived = -1;
		_callbackEndDownload = null;
		_callbackError = null;
		_callbackZipFile = null;
		_isConverting = false;
		_callbackSendAssemblyDone = null;
		_callbackDocumentInfo = null;
	}

	public void StopAndDeleteCurrentRunningConversion()
	{
		if (_isConverting)
		{
			if (!string.IsNullOrEmpty(_currentDocumentId))
			{
				DeleteCurrentDocumentFromServer();
				Clear();
			}
		}
	}

	private IEnumerator CheckToken()
	{
		if (_token == string.Empty)
		{
			yield return StartCoroutine(LoginCoroutine());
		}
	}

	private IEnumerator LoginCoroutine()
	{
		if (string.IsNullOrEmpty(_token))
		{
			string authenticationBody = "<authenticate><header login=\"" + _loginGltf + "\" password=\"" + _passwordGltf + "\" timeout=\"30\"/></authenticate>";
			byte[] encodedAuthenticationBody = Encoding.UTF8.GetBytes(authenticationBody);
			yield return StartCoroutine(PostRequestRawData(GetServerUrl() + "flow?module=portal&cmd=authenticate", encodedAuthenticationBody, null, GetTokenFromLoginAnswer, null, false));
		}
	}

	private void GetTokenFromLoginAnswer(string text)
	{
		if (!string.IsNullOrEmpty(text))
		{
			if (text.Split('"').Length > 1)
			{
				_token = text.Split('"')[1];
				Debug.Log("Logged to gltf converter server done");
			}
			else
			{
				Debug.LogError("Gltf converter server doesn't return a token " + text);
			}
		}
		else
		{
			Debug.LogError("Gltf converter server doesn't return a token ");
		}
	}

	// A request built before the first login gets the token that the login gave.
	private string WithToken(string uri)
	{
		return System.Text.RegularExpressions.Regex.Replace(uri, "_AuthenticationKey=(?=&|$)", "_AuthenticationKey=" + _token);
	}

	private string HideToken(string uri)
	{
		return string.IsNullOrEmpty(_token) || string.IsNullOrEmpty(uri) ? uri : uri.Replace(_token, "***");
	}

	public void DownloadCurrentModelAndUnzip(Callback callbackEnd = null, Callback callbackError = null, ModelVersion version = ModelVersion.SD)
	{
		DownloadModelAndUnzip(_currentDocumentId, callbackEnd, callbackError, version);
	}

	public void DownloadModelAndUnzip(string documentID, Callback callbackEnd = null, Callback callbackError = null, ModelVersion version = ModelVersion.SD)
	{
		AbstractView.AbstractInstance?.SetLoadingScreenInfoId("INTERNALM3PSYSAZA_Download3D");

		_unzipXmlOnly = false;
		ClearZipFile();
		_callbackEndDownload = callbackEnd;
		_callbackError = callbackError;

		DownloadModelForVersion(documentID, version, true, true);
	}

	public void DownloadZippedModelsAndAssemblyXmlToStoreIt(string documentID, bool downloadSD, bool downloadMD, bool downloadHD, Callback<byte[], ModelVersion> callbackZip = null, Callback callbackEnd = null, Callback callbackError = null)
	{
		AbstractView.AbstractInstance?.SetLoadingScreenInfoId("INTERNALM3PSYSAZA_Download3D");

		_nbFilesReceived = 1 + (downloadSD ? 1 : 0) + (downloadMD ? 1 : 0) + (downloadHD ? 1 : 0);
		_nbFileDownloading = _nbFilesReceived;

		_loadingProgressXml = 0f;
		_loadingProgressSDGlb = 0f;
		_loadingProgressMDGlb = 0f;
		_loadingProgressHDGlb = 0f;
		_unzipXmlOnly = true;
		ClearZipFile();
		_callbackZipFile = callbackZip;
		_callbackEndDownload = callbackEnd;
		_callbackError = callbackError;

		//Always download XML
		StartCoroutine(GetRequest(GetUrlForDownloadRequest(documentID, ModelVersion.XML), ModelVersion.XML, ReceiveFile, true));

		if (downloadSD)
		{
			StartCoroutine(GetRequest(GetUrlForDownloadRequest(documentID, ModelVersion.SD), ModelVersion.SD, ReceiveFile, true));
		}
		if (downloadMD)
		{
			StartCoroutine(GetRequest(GetUrlForDownloadRequest(documentID, ModelVersion.MD), ModelVersion.MD, ReceiveFile, true));
		}
		if (downloadHD)
		{
			StartCoroutine(GetRequest(GetUrlForDownloadRequest(documentID, ModelVersion.HD), ModelVersion.HD, ReceiveFile, true));
		}
	}

	public void DownloadZippedModelVersionOnlyToStoreIt(string documentID, ModelVersion version = ModelVersion.SD, Callback<byte[], ModelVersion> callbackZip = null, Callback callbackError = null)
	{
		_nbFilesReceived = 0;
		_unzipXmlOnly = true;
		ClearZipFile();
		_callbackZipFile = callbackZip;
		_callbackError = callbackError;

		DownloadModelForVersion(documentID, version, false);
	}

	private void DownloadModelForVersion(string documentID, ModelVersion version = ModelVersion.SD, bool downloadXml = true, bool updateProgressBar = false)
	{
		if (string.IsNullOrEmpty(documentID) && !string.IsNullOrEmpty(_currentDocumentId))
		{
			Debug.Log("Set the documentId with _currentDocumentId stored in the GltfCommunicator class because the document id pass as parameters is null or empty");
			documentID = _currentDocumentId;
		}

		_nbFileDownloading = 2;//By default always download the model and xml assembly files;
		_loadingProgressXml = 0f;
		_loadingProgressSDGlb = 0f;
		_loadingProgressMDGlb = 0f;
		_loadingProgressHDGlb = 0f;
		//Always download xml but the model by given version

		StartCoroutine(GetRequest(GetUrlForDownloadRequest(documentID, version), version, ReceiveFile, updateProgressBar));

		if ((version != ModelVersion.XML) && downloadXml)
		{
			StartCoroutine(GetRequest(GetUrlForDownloadRequest(documentID, ModelVersion.XML), ModelVersion.XML, ReceiveFile, updateProgressBar));
		}
	}

	private string GetUrlForDownloadRequest(string documentID, ModelVersion version = ModelVersion.SD)
	{
		string request = GetServerUrl() + "edrawing/download?_AuthenticationKey=" + _token +
		"&id=" + documentID + "&fileType=" + version.ToString().ToLower();
		return request;
	}

	private void ReceiveFile(byte[] zip, ModelVersion version = ModelVersion.SD)
	{
		if (!_unzipXmlOnly || (_unzipXmlOnly && version == ModelVersion.XML) )
		{
			if (_loadingProgressSDGlb == 1f && _loadingProgressXml == 1f)
			{
				AbstractView.AbstractInstance?.SetLoadingScreenPercentage(0f);
				AbstractView.AbstractInstance?.SetLoadingScreenInfoId("INTERNALM3PSYSAZA_LOADINGSCREEN");
			}

			if (zip != null)
				DecompressZip(zip, version);
			if (!_unzipXmlOnly && _assemblyGltf != null && _assemblyXml != null)
			{
				StartCoroutine(WaitAndCallEndCallback());
			}
			else
			{
				GC.Collect();
			}

		}

		if (_unzipXmlOnly)
		{
			if (zip != null)
				_callbackZipFile?.Invoke(zip, version);
			_nbFilesReceived--;
			if (_nbFilesReceived == 0)
			{
				StartCoroutine(WaitAndCallEndCallback());
			}
		}
		zip = null;
	}

	public MemoryStream GetAssemblyGltfStream()
	{
		if (_assemblyGltf == null)
		{
			Debug.LogError("m3p Error, Assembly gltf is null !");
		}
		return _assemblyGltf;
	}

	public string GetAssemblyXml()
	{
		if (_assemblyXml == null)
		{
			Debug.LogError("m3p Error, Assembly.xml is null !");
		}
		return _assemblyXml;
	}
	public void CleanAssemblyXml()
    {
		_assemblyXml = null;
		GC.Collect();
	}

	private IEnumerator WaitAndCallEndCallback()
	{
		GC.Collect();
		yield return new WaitForEndOfFrame();//Arrondi la progressBar a 100% sinon on a 99%

		_callbackEndDownload?.Invoke();
		_callbackEndDownload = null;
	}

	public void ConvertFile(string stPath, Callback<string, string> callback, bool forceConversion = false)
	{
		if (_callbackSendAssemblyDone != null)
		{
			Debug.LogWarning("Warning : a callback for Send assembly file to tft is already set ... check your computing order");
		}
		_callbackSendAssemblyDone = callback;

		string extension = Utils.GetExtensionFormFilePath(stPath).ToLower();
		_isCreoAssembly = extension == ".prt" || extension == ".asm";

		ZipAndSendAssemblyHeaderFile(stPath, forceConversion);
	}

	public void ForceConversionForCurrentDocument()
	{
		bool startConversion = false;
		if (_nbFileSent == 1 && _nameAssembly.ToLowerInvariant().EndsWith("sldasm"))
		{
			startConversion = true;
		}
		SendZippedFile("", null, 
		(string result) => 
		{
			CheckServerConversionStatus(0.5f);
		}, _currentDocumentId, true, true, startConversion);
	}

	private void ZipAndSendAssemblyHeaderFile(string filePath, bool forceConversion = false)
	{
		_currentDocumentId = null;
		_pathAssembly = filePath;

		_nameAssembly = Utils.FormatFileNameWithManyDot(filePath);
		FileData fileDataToZip = new FileData("", filePath, false);
		List<FileData> filesToZip = new List<FileData>();
		filesToZip.Add(fileDataToZip);

		StartCoroutine(CompressFilesToZipArchive(filesToZip, delegate (byte[] bytes)
		{
			_nbFileSent = 1;
			_isConverting = true;
			SendZippedFile(_nameAssembly, bytes, ReceiveNewAssemblyAnswerFromServer, null, forceConversion, true, false);
		}, false));


	}

	private void SendZippedFile(string assemblyName, byte[] zipFile, Callback<string> callbackServerAnswer = null, string id = null, bool forceConversion = false, bool startConversion = true, bool headAssemblyOnly = false)
	{
		ControlerGlobal.Instance.UpdateNewPlayerCurrentFileLoading(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_Converting"));

		Dictionary<string, string> headers = new Dictionary<string, string>();
		if (zipFile != null)
		{
			headers.Add("Content-Encoding", "zip");
		}

		string request = GetServerUrl() + "edrawing/convert?_AuthenticationKey=" + _token +
		"&Converter=dk" +
		(string.IsNullOrEmpty(assemblyName) ? "" : "&filename=" + HttpUtility.UrlEncode(assemblyName)) +
		(id != null ? "&id=" + id : "") +
		(forceConversion ? "&ForceConversion=true" : "") +
		(startConversion ? "&start=true" : "") +
		(headAssemblyOnly ? "&headConversion=true" : "");

		StartCoroutine(PostRequestRawData(request, zipFile, headers, callbackServerAnswer));
	}

	private void ReceiveNewAssemblyAnswerFromServer(string response)
	{
		if (!string.IsNullOrEmpty(response))
		{
			ConversionIdServerAnswer conversionIdServerAnswer = Utils.Deserialize<ConversionIdServerAnswer>(response);
			if (conversionIdServerAnswer != null)
			{
				_currentDocumentId = conversionIdServerAnswer._id;
				Debug.Log("new id = " + _currentDocumentId);


				CheckServerConversionStatus();
			}
			else
			{
				Debug.LogError("conversionId id null " + response);
			}

		}
		else
		{
			Debug.LogError("New assembly id null and empty");
		}
	}

	private void CheckServerConversionStatus(float additionalWaitTime = -1f)
	{
		StartCoroutine(CheckServerConversionStatusCoroutine(additionalWaitTime));
	}
	IEnumerator CheckServerConversionStatusCoroutine(float additionalWaitTime = -1f)
	{
		if (additionalWaitTime > 0)
		{
			yield return new WaitForSeconds(additionalWaitTime);
		}

		yield return new WaitForSeconds(0.5f);

		if (!_isConverting)
		{
			yield break;
		}

		string request = GetServerUrl() + "edrawing/status?_AuthenticationKey=" + _token +
		"&Converter=dk" +
		"&id=" + _currentDocumentId;
		StartCoroutine(GetRequest(request, GetConversionStatusAnswer));
	}

	private void GetConversionStatusAnswer(string response)
	{
		response = Utils.GetCleanedSpecialCharacterString(response);

		StatusConversionServerAnswer status = Utils.Deserialize<StatusConversionServerAnswer>(response);
		if (status != null)
		{
			switch (status.Text)
			{
				case "NOT_CONVERTED":
				case "CONVERTING":
					CheckServerConversionStatus();
					UpdateProgressBarAndText("INTERNALM3PSYSAZA_Converting");
					break;
				case "CONVERTED":
					_isConverting = false;
					if (_callbackSendAssemblyDone != null)
					{
						_callbackSendAssemblyDone(_currentDocumentId, string.Empty);
						_callbackSendAssemblyDone = null;
					}
					break;
                case "NOT_FOUND":
					AbstractView.AbstractInstance.ShowMessagePopupSimpleButton("INTERNALM3PSYSAZA_ConvertionFailedTitle", "INTERNALM3PSYSAZA_ConvertionFailed", AbstractControler.AbstractInstance.BackToMainMenu, "INTERNALM3PSYSAZA_Close");
					break;
				case "FAILED":
					if (string.IsNullOrEmpty(status.MissingFiles))
					{
						DeleteFromServer(_currentDocumentId);
						_isConverting = false;
						AbstractView.AbstractInstance.ShowMessagePopupSimpleButton("INTERNALM3PSYSAZA_ConvertionFailedTitle", "INTERNALM3PSYSAZA_ConvertionFailed", AbstractControler.AbstractInstance.BackToMainMenu, "INTERNALM3PSYSAZA_Close");
					}
					else
					{
						CheckMissingFiles(response);
					}
					break;
				default:
					CheckServerConversionStatus();
					break;
			}
		}
	}

	public void GetInfosForCurrentDocument(Callback<DocumentInfo> callback = null)
	{
		GetInfosForDocumentId(_currentDocumentId, callback);
	}

	public void GetInfosForDocumentId(string documentId, Callback<DocumentInfo> callback = null)
	{
		_callbackDocumentInfo = callback;
		string request = GetServerUrl() + "edrawing/info?_AuthenticationKey=" + _token +
		"&Converter=dk" +
		"&id=" + documentId;
		_callbackError = GetErrorOnInfoAnswer;
		StartCoroutine(GetRequest(request, GetInfoAnswer));
	}

	private void GetInfoAnswer(string response)
	{
		DocumentInfo infos = JsonUtility.FromJson<DocumentInfo>(response);
		_callbackDocumentInfo?.Invoke(infos);
		_callbackDocumentInfo = null;
	}

	private void GetErrorOnInfoAnswer()
	{
		_callbackDocumentInfo?.Invoke(null);
		_callbackDocumentInfo = null;
    }

	private void CheckMissingFiles(string response)
	{
		string filesListString = response.Split(new string[] { "missingFiles=\"" }, StringSplitOptions.None)[1].Split(new string[] { "\"" }, StringSplitOptions.None)[0];
		List<FileData> parsedMissingFiles = ParseMissingFiles(Utils.ReplaceAllSpecialCharcterEncodedInString(filesListString));
		if (parsedMissingFiles.Count > 0)
		{
			if (!CheckMissingFilesInPathAndSendFoundedFiles(parsedMissingFiles, _pathAssembly))
			{
				AskMissingFilesToUser(parsedMissingFiles);
			}
		}
	}

	bool CheckMissingFilesInPathAndSendFoundedFiles(List<FileData> missingFiles, string FolderPath)
	{
		if (FindAllPartsInFolderAndUpdateMissingFilesList(missingFiles, FolderPath))
		{
			//Verifie si tout les fichiers a envoyer ne sont pas null sinon on reste dans la popup
			List<FileData> foundFiles = missingFiles.FindAll(file => file.path != null);
			Debug.Log("Send back " + foundFiles.Count.ToString() + "/" + missingFiles.Count.ToString());
			StartCoroutine(CompressFilesToZipArchive(foundFiles, delegate (byte[] bytes)
			{
				_nbFileSent += foundFiles.Count;
				SendZippedFile("Assembly-parts", bytes, delegate (string result)
				{
					CheckServerConversionStatus(0.5f);
				}, _currentDocumentId, false, true, false);
			}, false));

			return true;
		}
		return false;
	}

	List<FileData> ParseMissingFiles(string files)
	{
		List<FileData> fileDataList = new List<FileData>();
		files = files.Replace("\\", "/").Replace("\r\n", ";");
		List<string> filesListString = files.Split('|').ToList().Distinct().ToList();
		foreach(string f in filesListString)
		{
			if (!string.IsNullOrEmpty(f))
			{
				FileData fileData;
				if (f.Contains("[Library]"))
				{
					fileData = new FileData(Utils.FormatFileNameWithManyDot(f.Replace("[Library]", "").Trim()), null, true);
				}
				else
				{
					fileData = new FileData(Utils.FormatFileNameWithManyDot(f.Trim()), null);
				}
				fileDataList.Add(fileData);
			}
		}
		return fileDataList;
	}

	bool FindAllPartsInFolderAndUpdateMissingFilesList(List<FileData> missingFiles, string pathToSearch)
	{
		pathToSearch = Path.GetDirectoryName(pathToSearch);
		List<string> filesInFolder = Directory.GetFiles(pathToSearch).ToList();


		bool anyPathFound = false;
		for (int i = 0; i < missingFiles.Count; i++)
		{
			string path = FindPartPathInPartList(missingFiles[i].name, filesInFolder);
			if (path != null)
			{
				missingFiles[i].path = path;
				anyPathFound = true;
			}
		}
		return anyPathFound;
	}

	string FindPartPathInPartList(string partName, List<string> files)
	{
		string foundPath = null;
		string formatedPartName = partName.ToLower();
		Dictionary<int, string> creoIndexFileName = null;
		if (_isCreoAssembly)
        {
			creoIndexFileName = new Dictionary<int, string>();
			formatedPartName = partName.Replace(Utils.GetExtensionFormFilePath(partName), "").ToLower();
		}
		foreach (string file in files)
		{
			string fileName = Path.GetFileName(file).ToLower();

			if (_isCreoAssembly)
			{
				fileName = Utils.FormatIsCreoName(Path.GetFileName(file)).Replace(Utils.FormatIsCreoExtensionWithIndex(Utils.GetExtensionFormFilePath(file)), "").ToLower();
				if(fileName == formatedPartName && Utils.IsCreoNameWhithIndex(file))
				{
					creoIndexFileName.Add(Utils.GetCreoExtensionIndex(Path.GetFileName(file)), file);
				}
			}
			else
			{
				if (fileName == formatedPartName)
				{
					foundPath = file;
					break;
				}
			}
		}

		//Récupère le path du fichier avec le plus haut numéro de version
		if(_isCreoAssembly && creoIndexFileName.Count > 0)
        {
			foundPath = creoIndexFileName.OrderByDescending(pair => pair.Key).First().Value;
        }

		return foundPath;
	}


	private void AskMissingFilesToUser(List<FileData> listMissingFile)
	{
		_missingFilesList = listMissingFile;

		string elements = null;
		for (int i = 0; i < listMissingFile.Count; ++i)
		{
			if(i == 0)
            {
				elements = listMissingFile[i].name + (listMissingFile[i].isLibraryFile ? "[Library]" : "");
			}
			else
            {
				elements += "\n" + listMissingFile[i].name + (listMissingFile[i].isLibraryFile ? "[Library]" : "");
			}
		}

		ViewGlobal.Instance.ShowHideNewPlayerMissingPart(true);
		ViewGlobal.Instance.SetNewPlayerMissingElements(elements);
	}

	public void IgnoreMissingFileAndForceConvert()
	{
		ViewGlobal.Instance.ShowHideNewPlayerMissingPart(false);
		ForceConversionForCurrentDocument();
	}

	public void SetMissingFileWithPath(string lostFilePath)
	{
		// A folder that holds none of the missing files leaves the popup open for another one.
		if (CheckMissingFilesInPathAndSendFoundedFiles(_missingFilesList, lostFilePath))
			ViewGlobal.Instance.ShowHideNewPlayerMissingPart(false);
	}

	public void DeleteCurrentDocumentFromServer()
	{
		DeleteFromServer(_currentDocumentId);
	}

	public void DeleteFromServer(string documentID)
	{
		Debug.Log("Delete From Server " + documentID);
		string request = GetServerUrl() + "edrawing/delete?_AuthenticationKey=" + _token +
		"&id=" + documentID;
		StartCoroutine(GetRequest(request, delegate (string result)
		{
			Debug.Log("Delete request result " + result);
		}));
	}

	IEnumerator CompressFilesToZipArchive(List<FileData> files, Callback<byte[]> callbackZip, bool tftSendOnly = false)
	{
		//Attends deux frames au cas ou il ne soit pas key-framé
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		byte[] bytes = null;
		if (!tftSendOnly)
		{
			ControlerGlobal.Instance.UpdateNewPlayerCurrentFileLoading(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_WaitingZipfiles"));
		}
		using (var ms = new MemoryStream())
		{
			using (ZipArchive archive = new ZipArchive(ms, ZipArchiveMode.Create))
			{
				for (int i = 0; i < files.Count; ++i)
				{
					if (!tftSendOnly && i > 0)
					{
						ControlerGlobal.Instance.UpdateNewPlayerLoadingBar((float)i / (float)files.Count);
					}
					if (!string.IsNullOrEmpty(files[i].path))
					{
						archive.CreateEntryFromFile(files[i].path, Utils.FormatFileNameWithManyDot(files[i].path));
					}
					//Yield return null for webgl to avoid error
					yield return null;
					if (!tftSendOnly)
					{
						UpdateProgressBarAndText("INTERNALM3PSYSAZA_WaitingZipfiles");
					}
				}
			}
			bytes = ms.ToArray();
			ms.Flush();
		}
		callbackZip(bytes);
	}

	private void DecompressZip(byte[] zip, ModelVersion version = ModelVersion.SD)
	{
		if (zip.Length != 0)
		{
#if UNITY_WEBGL && !UNITY_EDITOR
			DecompressZipWebgl(zip, version);
#else
			using (MemoryStream inputStream = new MemoryStream(zip))
			{
				using (ZipArchive archive = new ZipArchive(inputStream))
				{
					for (int i = 0; i < archive.Entries.Count; ++i)
					{
						using (Stream s = archive.Entries[i].Open())
						{
							switch (version)
							{
								case ModelVersion.SD:
								case ModelVersion.MD:
								case ModelVersion.HD:
									_assemblyGltf = new MemoryStream();
									s.CopyTo(_assemblyGltf);
									break;
								case ModelVersion.XML:
									using (var sr = new StreamReader(s))
									{
										_assemblyXml = sr.ReadToEnd();
									}
									break;
							}
						}
					}
				}
			}
#endif
		}
		else
		{
			Debug.LogError("Byte 0 length " + version.ToString());
			AbstractView.AbstractInstance.ShowMessagePopupSimpleButton("INTERNALM3PSYSAZA_Error", "INTERNALM3PSYSAZA_LoadingFailedEmptyFile", AbstractControler.AbstractInstance.BackToMainMenu, "INTERNALM3PSYSAZA_Close");

		}
		zip = null;
	}

	private void DecompressZipWebgl(byte[] zip, ModelVersion version = ModelVersion.SD)
	{
		if (version == ModelVersion.XML)
		{
			if (lzip.entryExists(null, "Assembly.xml", zip))
			{
				_assemblyXml = Encoding.UTF8.GetString(lzip.entry2Buffer(null, "Assembly.xml", zip, null));
			}
		}
		else
		{
			string fileName = "Assembly.glb";
			if (lzip.entryExists(null, fileName, zip))
			{
				byte[] buffer = lzip.entry2Buffer(null, fileName, zip, null);
				if (buffer != null)
				{
					_assemblyGltf = new MemoryStream();
					_assemblyGltf.Write(buffer, 0, buffer.Length);
				}
				else
				{
					_callbackError?.Invoke();
				}
			}
		}
	}

	public void ClearZipFile()
	{
		_assemblyGltf = null;
		_assemblyXml = null;
	}

	public void SendConvertedFile(List<string> filesPath, Callback<string> callback, Callback<float> callbackSize = null)
	{
		List<FileData> filesToZip = new List<FileData>();
		foreach (string file in filesPath)
		{
			filesToZip.Add(new FileData("", file));
		}

		StartCoroutine(CompressFilesToZipArchive(filesToZip, delegate (byte[] bytes)
		{
			if (callbackSize != null)
			{
				callbackSize(bytes.Length);
			}

			SendConvertedCompressedFile(bytes, delegate (string result)
			{
				ConversionIdServerAnswer conversionIdServerAnswer = Utils.Deserialize<ConversionIdServerAnswer>(result);
				if (conversionIdServerAnswer != null)
				{
					callback(conversionIdServerAnswer._id);
				}
				else
				{
					callback(string.Empty);
				}
			});
		}, true));
	}

	private void SendConvertedCompressedFile(byte[] zipFile, Callback<string> callback, Callback<float> callbackRequestProgress = null)
	{
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Disposition", "attachment; filename=\"Assembly.glb\"");

		string request = GetServerUrl() + "edrawing/add-converted?_AuthenticationKey=" + _token;
		StartCoroutine(PostRequestRawData(request, zipFile, headers, callback, callbackRequestProgress));
	}

	public void GetThumbnail(string documentID = "", string fileName = "", Callback<Texture2D> callbackEnd = null)
	{
		_callbackError = null;
		if (documentID == "")
		{
			documentID = _currentDocumentId;
		}

		string request = GetServerUrl() + "edrawing/thumbnail-download?_AuthenticationKey=" + _token +
		"&id=" + documentID+
		"&filename=" + fileName;
		Debug.Log("Get " + HideToken(request));
		StartCoroutine(GetRequestTexture2D(request, callbackEnd));
	}

	public void SendThumbnail(string fileName, byte[] rawImage, string documentID = "", Callback<string> callbackEnd = null)
	{
		_callbackError = null;
		if (documentID == "")
		{
			documentID = _currentDocumentId;
		}

		string request = GetServerUrl()  + "edrawing/thumbnail-upload?_AuthenticationKey=" + _token +
		"&id=" + documentID+
		"&filename=" + fileName;
		Debug.Log("Send " + HideToken(request));
		StartCoroutine(PostRequestRawData(request, rawImage, null, delegate (string result) {

			Debug.Log("Send Thumbnail done " + result);
			if(callbackEnd != null)
            {
				callbackEnd(documentID);
			}
			}, null));
	}

	public void SendDatas(string data, Callback callbackError = null, Callback callbackEnd = null, string documentID = "")
	{
		if (documentID == "")
		{
			documentID = _currentDocumentId;
		}

		_callbackError = callbackError;

		Dictionary<string, string> headers = new Dictionary<string, string>();
		string request = GetServerUrl() + "edrawing/viewerdata?_AuthenticationKey=" + _token +
		"&id=" + documentID;
		byte[] bodyRaw = Encoding.UTF8.GetBytes("{ \"viewerData\":\"" + data + "\"}");

		Debug.Log("Send data " + HideToken(request));
		StartCoroutine(PostRequestRawData(request, bodyRaw, headers, delegate (string result) {

			if (callbackEnd != null)
			{
				callbackEnd();
			}

		}, null));
	}

	public void GetDatasForDocumentId(Callback callbackError = null, Callback<string> callback = null, string documentId = "")
	{
		if (documentId == "")
		{
			documentId = _currentDocumentId;
		}

		_callbackError = callbackError;

		string request = GetServerUrl() + "edrawing/viewerdata?_AuthenticationKey=" + _token +
		"&id=" + documentId;
		StartCoroutine(GetRequest(request, callback));
	}
	#endregion

	#region WelvoZo private Request
	private IEnumerator PostRequestRawData(string uri, byte[] postData, Dictionary<string, string> headers = null, Callback<string> cbf = null, Callback<float> callbackRequestProgress = null, bool checkToken = true)
	{
		// each request answers its own caller's error, whatever later requests set
		Callback callbackError = _callbackError;
		if (checkToken)
		{
			yield return CheckToken();
			uri = WithToken(uri);
		}
		var request = new UnityWebRequest(uri, UnityWebRequest.kHttpVerbPOST);
		request.uploadHandler = new UploadHandlerRaw(postData);
		request.downloadHandler = new DownloadHandlerBuffer();

		if (headers != null && headers.Count > 0)
		{
			foreach (var header in headers)
			{
				request.SetRequestHeader(header.Key, header.Value);
			}
		}
		request.SendWebRequest();
		while (!request.isDone)
		{
			if(callbackRequestProgress != null)
			{
				callbackRequestProgress(request.uploadProgress);
			}
			yield return new WaitForEndOfFrame();
		}
		if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
		{
			Debug.LogWarning("Error with the post request " + HideToken(uri) + " " + request.error);
			callbackError?.Invoke();
		}
		else
		{
			if (cbf != null)
			{
				if (request.downloadHandler.text != null && !request.downloadHandler.text.Equals(string.Empty))
				{
					cbf(WebUtility.HtmlDecode(request.downloadHandler.text));
				}
			}
		}
		request.Dispose();
	}

	private IEnumerator GetRequest(string uri, Callback<string> cbf = null)
	{
		// each request answers its own caller's error, whatever later requests set
		Callback callbackError = _callbackError;
		yield return CheckToken();
		uri = WithToken(uri);

		UnityWebRequest www = UnityWebRequest.Get(uri);
		www.SendWebRequest();
		while (!www.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
		{
			Debug.LogWarning("Error with the get request " + HideToken(uri) + " " + www.error);
			callbackError?.Invoke();
		}
		else
		{
			if (cbf != null)
			{
				if (www.downloadHandler.text != null && !www.downloadHandler.text.Equals(string.Empty))
				{
					cbf(WebUtility.HtmlDecode(www.downloadHandler.text));
				}
			}
		}
		www.Dispose();
	}

	private IEnumerator GetRequestTexture2D(string uri, Callback<Texture2D> cbf = null)
	{
		// each request answers its own caller's error, whatever later requests set
		Callback callbackError = _callbackError;
		yield return CheckToken();
		uri = WithToken(uri);

		UnityWebRequest www = UnityWebRequest.Get(uri);
		www.SendWebRequest();
		while (!www.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
		{
			Debug.LogWarning("Error with the get request " + HideToken(uri) + " " + www.error);
			callbackError?.Invoke();
		}
		else
		{
			if (cbf != null)
			{
				if (www.downloadHandler.data != null && www.downloadHandler.data.Length > 0)
				{
					Texture2D tex = new Texture2D(2, 2);
					tex.LoadImage(www.downloadHandler.data);
					cbf(tex);
				}
                else
                {
					cbf(null);
                }
			}
		}
		www?.Dispose();
	}

	private IEnumerator GetRequest(string uri, ModelVersion version = ModelVersion.SD, Callback<byte[], ModelVersion> cbf = null, bool udpateProgressBar = false)
	{
		yield return CheckToken();
		uri = WithToken(uri);

		UnityWebRequest www = UnityWebRequest.Get(uri);
		www.SendWebRequest();
		while (!www.isDone)
		{
			yield return new WaitForEndOfFrame();
			if (udpateProgressBar)
			{
				switch (version)
				{
					case ModelVersion.SD:
						_loadingProgressSDGlb = www.downloadProgress;
						break;
					case ModelVersion.MD:
						_loadingProgressMDGlb = www.downloadProgress;
						break;
					case ModelVersion.HD:
						_loadingProgressHDGlb = www.downloadProgress;
						break;
					case ModelVersion.XML:
						_loadingProgressXml = www.downloadProgress;
						break;
				}
				AbstractView.AbstractInstance?.SetLoadingScreenPercentage((_loadingProgressXml + _loadingProgressSDGlb + _loadingProgressMDGlb + _loadingProgressHDGlb) / _nbFileDownloading);
			}
		}
		if (udpateProgressBar)
		{
			switch (version)
			{
				case ModelVersion.SD:
					_loadingProgressSDGlb = 1f;
					break;
				case ModelVersion.MD:
					_loadingProgressMDGlb = 1f;
					break;
				case ModelVersion.HD:
					_loadingProgressHDGlb = 1f;
					break;
				case ModelVersion.XML:
					_loadingProgressXml = 1f;
					break;
			}
			AbstractView.AbstractInstance?.SetLoadingScreenPercentage((_loadingProgressXml + _loadingProgressSDGlb + _loadingProgressMDGlb + _loadingProgressHDGlb) / _nbFileDownloading);
		}
		if (version == ModelVersion.XML && www.responseCode == 404)
		{
			// A document converted without its assembly XML loads without edges and metadata.
			_assemblyXml = string.Empty;
			cbf?.Invoke(null, version);
		}
		else if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
		{
			Debug.LogWarning("Error with the get request " + HideToken(uri) + " " + www.error);
			_callbackError?.Invoke();
		}
		else
		{
			if (cbf != null)
			{
				cbf(www.downloadHandler.data, version);
			}
		}
		www?.Dispose();
	}

	private void UpdateProgressBarAndText(string textId)
	{
		_progressConvert = (_progressConvert + 0.1f) % 1f;
		ControlerGlobal.Instance.UpdateNewPlayerLoadingBar(_progressConvert);

		string text = InternalLangManager.Instance.GetString(textId);
		for (int i = 0; i < _convertAnim; ++i)
		{
			text += ".";
		}
		++_convertAnim;
		if (_convertAnim > 4)
		{
			_convertAnim = 0;
		}
		ControlerGlobal.Instance.UpdateNewPlayerCurrentFileLoading(text);
	}

	#endregion
}
