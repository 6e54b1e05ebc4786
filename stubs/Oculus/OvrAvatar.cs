// Stand-in for the Oculus integration: OvrAvatar, which creates its two Touch controller objects once the driver connects the headset.
using System;
using UnityEngine;

public class OvrAvatar : MonoBehaviour
{
	public OvrAvatarTouchController ControllerLeft { get; private set; }
	public OvrAvatarTouchController ControllerRight { get; private set; }

	void Update()
	{
		if (!DriverState.VRConnected || ControllerLeft != null) return;
		ControllerLeft = CreateController("controller_left");
		ControllerRight = CreateController("controller_right");
	}

	OvrAvatarTouchController CreateController(string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(transform, false);
		return go.AddComponent<OvrAvatarTouchController>();
	}
}

public class OvrAvatarTouchController : MonoBehaviour
{
}
