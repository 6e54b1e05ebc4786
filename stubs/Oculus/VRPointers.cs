// Stand-in for the Oculus integration's UI pointer classes as the project renamed them (gaze pointer,
// ray input module, ray raycaster): they keep the ray's transform and the pointer's shown state; nothing is drawn.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VRGazePointer : MonoBehaviour
{
	public static VRGazePointer instance;
	public Transform rayTransform;
	public bool IsShown { get; private set; }

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public void RequestShow()
	{
		IsShown = true;
	}

	public void RequestHide()
	{
		IsShown = false;
	}
}

public class VRInputModule : PointerInputModule
{
	public Transform rayTransform;
}

public class VRRaycaster : GraphicRaycaster
{
	public GameObject pointer;
}
