using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Loads texts and textures from the build resources, the streaming assets or the current
/// project's streaming assets, runs the coroutines of plain classes, and holds the back-end and
/// conversion-server communicators. Found in the scene or created on first use, and kept across
/// scene loads.
/// </summary>
public class ResourcesManager : MonoBehaviour
{
	public enum locationType
	{
		resource,
		streamingAssets,
		projectStreamingAssets
	}

	#region Singleton

	private static ResourcesManager _instance;
	public static ResourcesManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<ResourcesManager>();
				if (_instance == null)
				{
					GameObject go = new GameObject("ResourcesManager");
					_instance = go.AddComponent<ResourcesManager>();
				}
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	private static BackendCommunicator _backendCommunicator;
	public static BackendCommunicator backendCommunicator
	{
		get
		{
			if (_backendCommunicator == null)
				_backendCommunicator = new BackendCommunicator();
			return _backendCommunicator;
		}
	}

	/// <summary>
	/// The conversion-server client lives on the manager's object.
	/// </summary>
	public static GltfCommunicator GLTFCommunicator
	{
		get
		{
			GltfCommunicator communicator = Instance.GetComponent<GltfCommunicator>();
			if (communicator == null)
				communicator = Instance.gameObject.AddComponent<GltfCommunicator>();
			return communicator;
		}
	}

	#endregion

	private void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(this);
			return;
		}
		_instance = this;
	}

	/// <summary>
	/// Forces the creation of the manager (and its communicators) before the scene uses it.
	/// </summary>
	public void Init()
	{
		if (_backendCommunicator == null)
			_backendCommunicator = new BackendCommunicator();
	}

	public bool IsInternetConnected()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	#region Text

	/// <summary>
	/// Reads a text file and gives its content to the callback ("" when it can't be read). A build
	/// resource is named without extension and answers at once; a file of the streaming assets is
	/// read at once too, unless readAsUrl asks to fetch it through a web request (a later frame).
	/// </summary>
	public void LoadText(locationType location, string folder, string file, Callback<string> callback, bool readAsUrl = false)
	{
		if (location == locationType.resource)
		{
			string path = CombineResourcePath(folder, file);
			TextAsset asset = Resources.Load<TextAsset>(path);
			if (asset == null)
				Debug.LogWarning("Text resource not found " + path);
			if (callback != null)
				callback(asset != null ? asset.text : string.Empty);
			return;
		}

		string filePath = GetFilePath(location, folder, file);
		if (readAsUrl)
		{
			StartCoroutine(LoadTextFromUrl(filePath, callback));
			return;
		}

		string text = string.Empty;
		try
		{
			if (File.Exists(filePath))
				text = File.ReadAllText(filePath);
			else
				Debug.LogWarning("Text file not found " + filePath);
		}
		catch (Exception e)
		{
			Debug.LogWarning("Can't read " + filePath + " : " + e.Message);
		}
		if (callback != null)
			callback(text);
	}

	private IEnumerator LoadTextFromUrl(string path, Callback<string> callback)
	{
		string url = path.Contains("://") ? path : new Uri(Path.GetFullPath(path)).AbsoluteUri;
		using (UnityWebRequest www = UnityWebRequest.Get(url))
		{
			yield return www.SendWebRequest();
			string text = www.result == UnityWebRequest.Result.Success ? www.downloadHandler.text : string.Empty;
			if (callback != null)
				callback(text);
		}
	}

	#endregion

	#region Texture

	/// <summary>
	/// Reads an image file into a texture; the callback gets null when it can't be read.
	/// </summary>
	public void LoadTexture(locationType location, string folder, string file, Callback<Texture2D> callback)
	{
		Texture2D texture = null;
		if (location == locationType.resource)
		{
			texture = Resources.Load<Texture2D>(CombineResourcePath(folder, file));
		}
		else
		{
			texture = LoadTextureFile(GetFilePath(location, folder, file));
		}
		if (callback != null)
			callback(texture);
	}

	/// <summary>
	/// Texture of a downloaded texture package (material textures or cube maps in the streaming
	/// assets), or null when it is not there.
	/// </summary>
	public Texture LoadTexture(string textureName)
	{
		string texturesFolder = Utils.GetStreamingAssetPathForCurrentPlatform() + "/Textures";
		foreach (string folderType in new string[] { "MaterialTextures", "CubeMaps" })
		{
			string path = texturesFolder + "/" + folderType + "/" + textureName;
			if (File.Exists(path))
			{
				Texture2D texture = LoadTextureFile(path);
				if (texture != null)
					texture.name = Path.GetFileNameWithoutExtension(textureName);
				return texture;
			}
		}
		Debug.LogWarning("Texture not found " + textureName);
		return null;
	}

	private Texture2D LoadTextureFile(string path)
	{
		try
		{
			if (!File.Exists(path))
			{
				Debug.LogWarning("Texture file not found " + path);
				return null;
			}
			Texture2D texture = new Texture2D(2, 2);
			if (texture.LoadImage(File.ReadAllBytes(path)))
				return texture;
		}
		catch (Exception e)
		{
			Debug.LogWarning("Can't read texture " + path + " : " + e.Message);
		}
		return null;
	}

	#endregion

	#region Paths

	private static string CombineResourcePath(string folder, string file)
	{
		// Resources are named without extension.
		string name = Path.HasExtension(file) ? Path.ChangeExtension(file, null) : file;
		return string.IsNullOrEmpty(folder) ? name : folder.TrimEnd('/') + "/" + name;
	}

	/// <summary>
	/// Streaming assets: {SA}/{folder}/{file}. Project streaming assets: {SA}/{project}/{folder}/{file},
	/// the project being the previewed one or the edited player.
	/// </summary>
	private static string GetFilePath(locationType location, string folder, string file)
	{
		string root = Utils.GetStreamingAssetPathForCurrentPlatform();
		if (location == locationType.projectStreamingAssets)
			root += "/" + GetCurrentProjectName();
		if (!string.IsNullOrEmpty(folder))
			root += "/" + folder.Trim('/');
		return root + "/" + file;
	}

	private static string GetCurrentProjectName()
	{
		if (AbstractControler.IsEditorMode)
			return ModelEditor.Instance.PlayerId;
		if (AbstractControler.IsPreviewMode || AbstractControler.IsPreviewSandBoxVRMode)
			return ModelPreview.Instance.ProjectName;
		return string.Empty;
	}

	#endregion
}
