using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Thumbnail panel of the settings menu: shows the document thumbnail and replaces it with a
/// screenshot (with a flash) or a local image. Subclasses say where the thumbnail is stored.
/// </summary>
public class UIPrintScreenPanel : MonoBehaviour
{
	#region Editable Attributes
	[SerializeField]
	protected RawImage _imagePicture;
	[SerializeField]
	protected GameObject _FlashEditorPrefab;
	#endregion

	public virtual void Start()
	{
		SetImagePicture();
	}

	#region callback
	public void OnClickTakeScreenShot()
	{
		DisplayFlash();
		TakeScreenShoot();
	}

	public virtual void OnClickOpenImage()
	{
		ShowOpenFileDialogCoroutine();
	}

	public virtual void OnClickSaveImage()
	{
		ShowSaveFileDialogCoroutine();
	}
	#endregion

	/// <summary>
	/// Asks the user for an image file; the chosen path goes to SetImagePath.
	/// </summary>
	protected void ShowOpenFileDialogCoroutine()
	{
		StartCoroutine(OpenFileDialog());
	}

	private IEnumerator OpenFileDialog()
	{
		yield return FileBrowser.WaitForLoadDialog(PlayerPrefs.GetString("FileBrowserPath", ""));
		if (FileBrowser.Success)
		{
			SetImagePath(FileBrowser.Result[0]);
		}
	}

	/// <summary>
	/// Asks the user where to save the shown thumbnail.
	/// </summary>
	protected void ShowSaveFileDialogCoroutine()
	{
		StartCoroutine(SaveFileDialog());
	}

	private IEnumerator SaveFileDialog()
	{
		yield return FileBrowser.WaitForSaveDialog(PlayerPrefs.GetString("FileBrowserPath", ""), "thumbnail.png");
		Texture2D picture = _imagePicture.texture as Texture2D;
		if (FileBrowser.Success && picture != null)
		{
			File.WriteAllBytes(FileBrowser.Result[0], picture.EncodeToPNG());
		}
	}

	protected virtual void TakeScreenShoot()
	{
	}

	/// <summary>
	/// Loads the stored thumbnail and shows it through SetImageWithTexture.
	/// </summary>
	protected virtual void SetImagePicture()
	{
	}

	protected virtual void SetImagePath(string imagePath)
	{
	}

	/// <summary>
	/// Flashes the whole canvas.
	/// </summary>
	public virtual void DisplayFlash()
	{
		FlashViewEditor flash = Instantiate(_FlashEditorPrefab, GameObject.Find("Canvas").transform).GetComponent<FlashViewEditor>();
		flash.Init(0f, 0f, 0f, 0f);
	}

	protected void SetImageWithTexture(Texture2D texture)
	{
		_imagePicture.texture = texture;
	}
}
