// Stand-in for the Oculus integration: OvrAvatar, which creates its two Touch controller objects once the driver connects the headset.
using System;
using UnityEngine;

public class OvrAvatar : MonoBehaviour
{
	public OvrAvatarTouchController ControllerLeft { get; private set; }
	public OvrAvatarTouchController ControllerRight { get; private set; }

	// a headset connected before the start has its controllers from the first frame
	void Awake()
	{
		Update();
	}

	void Update()
	{
		if (!DriverState.VRConnected || ControllerLeft != null) return;
		ControllerLeft = CreateController("controller_left", -0.2f);
		ControllerRight = CreateController("controller_right", 0.2f);
	}

	// held where a standing user holds it: a metre up, beside the body, pointing 30 degrees down
	OvrAvatarTouchController CreateController(string name, float side)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(transform, false);
		go.transform.localPosition = new Vector3(side, 1f, 0.3f);
		go.transform.localRotation = Quaternion.Euler(30f, 0f, 0f);
		DriverState.TrackHand(side < 0f ? "Left" : "Right", go.transform);
		return go.AddComponent<OvrAvatarTouchController>();
	}
}

public class OvrAvatarTouchController : MonoBehaviour
{
}
