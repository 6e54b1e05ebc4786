using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen image that stands in for the 3D view while the camera render is frozen; the frozen
/// frame is the main texture of the RawImage material.
/// </summary>
public class SnapshotFreezeCameraView : MonoBehaviour
{
	public RawImage _rawImage;

	/// <summary>
	/// Shows the material's current texture again, e.g. after the screen ratio changed.
	/// </summary>
	public void RefreshTexture()
	{
		if (_rawImage.material != null)
		{
			_rawImage.texture = _rawImage.material.mainTexture;
		}
	}
}
