/*
 * Implements the controller contract for Oculus Touch input. Controller objects come from the
 * serialized avatar's left and right controllers, and button, axis and touch queries read OVRInput
 * against the active controller. A button lookup has two stages: the ButtonTypes value and hand
 * pick an OVRInput.Button, then the press kind picks Get, GetDown or GetUp. The base class's
 * Update drives these queries every frame.
 */
using UnityEngine;

public class OculusController : AbstractVRController
{
    [SerializeField]
    private OvrAvatar _avatar;

    public override HeadsetType GetCurrentHeadsetType()
    {
        // Returns OculusRiftS only when the reported refresh rate equals 79.999f exactly as a
        // float. Every other rate, including 80f, yields OculusRift.
        return UnityEngine.XR.XRDevice.refreshRate == 79.999f ? HeadsetType.OculusRiftS : HeadsetType.OculusRift;
    }

    /// <summary>
    /// Check these before calling the Get…Hand methods below, which dereference the avatar's
    /// controllers without a null test.
    /// </summary>
    public override bool IsControllerLeftHandInstantiate()
    {
        return _avatar.ControllerLeft != null;
    }
    public override bool IsControllerRightHandInstantiate()
    {
        return _avatar.ControllerRight != null;
    }
    public override GameObject GetControllerLeftHand()
    {
        return _avatar.ControllerLeft.gameObject;
    }
    public override GameObject GetControllerRightHand()
    {
        return _avatar.ControllerRight.gameObject;
    }
    public override GameObject GetControllerModelLeftHand()
    {
        return _avatar.ControllerLeft.gameObject;
    }
    public override GameObject GetControllerModelRightHand()
    {
        return _avatar.ControllerRight.gameObject;
    }

    #region Primary/Secondary Inputs
    /// <summary>
    /// The Right default applies only when called through an OculusController-typed reference; the
    /// base class and its role overloads always pass a hand explicitly. Unmatched hands or buttons
    /// return false.
    /// </summary>
    public override bool GetControllerButtonState(ButtonTypes buttonType, ButtonPressTypes pressType, ControllerHand hand = ControllerHand.Right)
    {
        switch (hand)
        {
            case ControllerHand.Right:
                switch (buttonType)
                {
                    // The right hand uses buttons One and Two plus the Secondary-prefixed triggers
                    // and stick, which OVRInput's combined mapping assigns to the right Touch
                    // controller.
                    case ButtonTypes.ButtonA:
                        return GetControllerButtonStateForPressType(OVRInput.Button.One, pressType);
                    case ButtonTypes.ButtonB:
                        return GetControllerButtonStateForPressType(OVRInput.Button.Two, pressType);
                    case ButtonTypes.StartMenu:
                        // Both hands map StartMenu to the same Start button. A Start press
                        // therefore makes the base Update fire both the primary and the secondary
                        // startMenu delegates.
                        return GetControllerButtonStateForPressType(OVRInput.Button.Start, pressType);
                    case ButtonTypes.MediusTrigger:
                        return GetControllerButtonStateForPressType(OVRInput.Button.SecondaryHandTrigger, pressType);
                    case ButtonTypes.IndexTrigger:
                        return GetControllerButtonStateForPressType(OVRInput.Button.SecondaryIndexTrigger, pressType);
                    case ButtonTypes.Thumbstick:
                        return GetControllerButtonStateForPressType(OVRInput.Button.SecondaryThumbstick, pressType);
                    default:
                        break;
                }
                break;
            case ControllerHand.Left:
                switch (buttonType)
                {
                    // The left hand uses buttons Three and Four plus the Primary-prefixed triggers
                    // and stick.
                    case ButtonTypes.ButtonA:
                        return GetControllerButtonStateForPressType(OVRInput.Button.Three, pressType);
                    case ButtonTypes.ButtonB:
                        return GetControllerButtonStateForPressType(OVRInput.Button.Four, pressType);
                    case ButtonTypes.StartMenu:
                        return GetControllerButtonStateForPressType(OVRInput.Button.Start, pressType);
                    case ButtonTypes.MediusTrigger:
                        return GetControllerButtonStateForPressType(OVRInput.Button.PrimaryHandTrigger, pressType);
                    case ButtonTypes.IndexTrigger:
                        return GetControllerButtonStateForPressType(OVRInput.Button.PrimaryIndexTrigger, pressType);
                    case ButtonTypes.Thumbstick:
                        return GetControllerButtonStateForPressType(OVRInput.Button.PrimaryThumbstick, pressType);
                    default:
                        break;
                }
                break;
            default:
                break;
        }

        return false;
    }

    /// <summary>
    /// Second stage of the lookup. Press reads the held state, and PressDown and PressUp read the
    /// single-frame transitions, all against OVRInput.Controller.Active.
    /// </summary>
    private bool GetControllerButtonStateForPressType(OVRInput.Button buttton, ButtonPressTypes pressType)
    {
        switch (pressType)
        {
            case ButtonPressTypes.PressUp:
                return OVRInput.GetUp(buttton, OVRInput.Controller.Active);
            case ButtonPressTypes.PressDown:
                return OVRInput.GetDown(buttton, OVRInput.Controller.Active);
            case ButtonPressTypes.Press:
                return OVRInput.Get(buttton, OVRInput.Controller.Active);
            default:
                return false;
        }
    }

    /// <summary>
    /// The default here is Left, unlike the button query's Right; it likewise applies only to
    /// OculusController-typed calls.
    /// </summary>
    public override Vector2 GetAxis(ControllerHand hand = ControllerHand.Left)
    {
        switch (hand)
        {
            case ControllerHand.Right:
                return OVRInput.Get(OVRInput.RawAxis2D.RThumbstick, OVRInput.Controller.Active);
            case ControllerHand.Left:
                return OVRInput.Get(OVRInput.RawAxis2D.LThumbstick, OVRInput.Controller.Active);
            default:
                break;
        }

        return Vector2.zero;
    }
    #endregion

    #region Axis State
    /// <summary>
    /// Decides by stick deflection rather than a touch sensor. A stick at (0.3, 0.4) has magnitude
    /// 0.5 and counts as touched, while (0.3, 0.3), at about 0.42, does not.
    /// </summary>
    public override bool IsAxisTouched(ControllerHand hand)
    {
        switch (hand)
        {
            case ControllerHand.Right:
                return OVRInput.Get(OVRInput.RawAxis2D.RThumbstick, OVRInput.Controller.Active).magnitude >= 0.5f;
            case ControllerHand.Left:
                return OVRInput.Get(OVRInput.RawAxis2D.LThumbstick, OVRInput.Controller.Active).magnitude >= 0.5f;
            default:
                break;
        }

        return false;
    }
    #endregion
}
