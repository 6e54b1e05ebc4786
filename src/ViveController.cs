/*
 * Implements the abstract VR controller on SteamVR. It finds the left and right pose components
 * among its children, maps abstract buttons and the axis to SteamVR actions, and keeps a list of
 * connected device indices from the DeviceConnected event. A hand counts as detected only when its
 * pose's device index is in that list, and the listener lives between OnEnable and OnDisable. In
 * every hand lookup, Left maps to LeftHand and any other value to RightHand.
 */
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;

public class ViveController : AbstractVRController
{
    /// <summary>
    /// The fixed base is the first child of this transform.
    /// </summary>
    public override GameObject FixedBase => transform.GetChild(0).gameObject;

	SteamVR_Behaviour_Pose _leftControllerTracked;
	SteamVR_Behaviour_Pose _rightControllerTracked;

	void OnEnable()
	{
        SteamVR_Events.DeviceConnected.Listen(OnDeviceConnected);
	}

    private void OnDisable()
    {
        SteamVR_Events.DeviceConnected.Remove(OnDeviceConnected);
    }

    /// <summary>
    /// If the first pose's source is LeftHand, it is taken as left and the second as right;
    /// otherwise the two are swapped. At least two poses must exist under this object.
    /// </summary>
    public void Awake()
    {
        var _behaviourPoses = GetComponentsInChildren<SteamVR_Behaviour_Pose>();
        _leftControllerTracked = (_behaviourPoses[0].inputSource == Valve.VR.SteamVR_Input_Sources.LeftHand) ? _behaviourPoses[0] : _behaviourPoses[1];
        _rightControllerTracked = (_behaviourPoses[0].inputSource == Valve.VR.SteamVR_Input_Sources.LeftHand) ? _behaviourPoses[1] : _behaviourPoses[0];
    }

    /// <summary>
    /// Each connect adds an index and each disconnect removes one occurrence of it, so presence
    /// here means the device is currently reported connected.
    /// </summary>
    private List<int> _indexDevicesConnected = new List<int>();
    private void OnDeviceConnected(int index, bool connected)
    {
        if(connected == true)
        {
            _indexDevicesConnected.Add(index);
        }
        else
        {
            _indexDevicesConnected.Remove(index);
        }
    }

    public override HeadsetType GetCurrentHeadsetType()
    {
        return HeadsetType.Vive;
    }

    public override bool IsControllerLeftHandInstantiate()
	{
        // Unity's overloaded comparison also treats a destroyed pose as null.
        return _leftControllerTracked != null;
	}

    public override bool IsControllerRightHandInstantiate()
	{
        return _rightControllerTracked != null;
	}

    public override GameObject GetControllerLeftHand()
	{
        return _leftControllerTracked ? _leftControllerTracked.gameObject : null;
	}

    public override GameObject GetControllerRightHand()
	{
        return _rightControllerTracked ? _rightControllerTracked.gameObject : null;
	}

    public override GameObject GetControllerModelLeftHand()
    {
        // The model is looked up at the child path Model/body under the pose.
        return _leftControllerTracked ? _leftControllerTracked.transform.Find("Model/body").gameObject : null;
    }

    public override GameObject GetControllerModelRightHand()
    {
        return _rightControllerTracked ? _rightControllerTracked.transform.Find("Model/body").gameObject : null;
    }

    public override bool GetControllerButtonState(ButtonTypes buttonType, ButtonPressTypes pressType, ControllerHand hand)
	{
		// ButtonA reads Menu, MediusTrigger reads GrabGrip, IndexTrigger reads GrabPinch and
		// Thumbstick reads Teleport. ButtonB, StartMenu and unlisted buttons always read false.
		switch (buttonType)
		{
			case ButtonTypes.ButtonA:
                return GetControllerButtonStateForPressType(SteamVR_Actions.default_Menu, pressType, hand);
			case ButtonTypes.ButtonB:
                return false;
			case ButtonTypes.StartMenu:
                return false;
			case ButtonTypes.MediusTrigger:
                return GetControllerButtonStateForPressType(SteamVR_Actions.default_GrabGrip, pressType, hand);
			case ButtonTypes.IndexTrigger:
                return GetControllerButtonStateForPressType(SteamVR_Actions.default_GrabPinch, pressType, hand);
            case ButtonTypes.Thumbstick:
                return GetControllerButtonStateForPressType(SteamVR_Actions.default_Teleport, pressType, hand);
            default:
                return false;
		}
	}

	private bool GetControllerButtonStateForPressType(SteamVR_Action_Boolean action, ButtonPressTypes pressType, ControllerHand hand)
    {
        SteamVR_Input_Sources source = ((hand == ControllerHand.Left) ? SteamVR_Input_Sources.LeftHand : SteamVR_Input_Sources.RightHand);
        // Press is held, PressDown is true only on the first frame, and PressUp is true only on
        // the release frame.
        switch ( pressType )
		{
			case ButtonPressTypes.Press:
                return action.GetState(source);
			case ButtonPressTypes.PressDown:
                return action.GetStateDown(source);
			case ButtonPressTypes.PressUp:
                return action.GetStateUp(source);
            default:
                return false;
		}
	}

	public override Vector2 GetAxis(ControllerHand hand)
	{
        SteamVR_Input_Sources source = ((hand == ControllerHand.Left) ? SteamVR_Input_Sources.LeftHand : SteamVR_Input_Sources.RightHand);
        return SteamVR_Actions.default_Axis.GetAxis(source);
	}

	public override bool IsAxisTouched(ControllerHand hand)
	{
        SteamVR_Input_Sources source = ((hand == ControllerHand.Left) ? SteamVR_Input_Sources.LeftHand : SteamVR_Input_Sources.RightHand);
        // Any nonzero axis counts as touched, so a reading of exactly zero reads as untouched.
        return SteamVR_Actions.default_Axis.GetAxis(source) != Vector2.zero;
	}

    /// <summary>
    /// Returns the pose's device index, or -1 when that index is not in the connected list.
    /// </summary>
    public int GetIndexController(ControllerHand hand)
    {
        int indexControllerTracked = -1;
        if(hand == ControllerHand.Left)
        {
            indexControllerTracked = _leftControllerTracked.GetDeviceIndex();
        }
        else
        {
            indexControllerTracked = _rightControllerTracked.GetDeviceIndex();
        }

        if(_indexDevicesConnected.Contains(indexControllerTracked) == false)
        {
            return -1;
        }
        else
        {
            return indexControllerTracked;
        }
    }

    public override bool IsControllerHandDetected(ControllerHand hand)
    {
        if(GetIndexController(hand) != -1)
        {
            return true;
        }

        return false;
        
    }
}
