/*
 * Implements the controller contract with no input. Buttons never report true, the axis is always
 * zero, and both hands are scene objects assigned in the inspector that also serve as their own
 * models.
 */
using UnityEngine;

public class EmulatorController : AbstractVRController
{
    [SerializeField]
    private GameObject _leftHand;
    [SerializeField]
    private GameObject _rightHand;

    public override Vector2 GetAxis(ControllerHand hand)
    {
        return Vector2.zero;
    }
    /// <summary>
    /// Because this is always false, the base Update never invokes any button delegate with this
    /// backend.
    /// </summary>
    public override bool GetControllerButtonState(ButtonTypes buttonType, ButtonPressTypes pressType, ControllerHand hand)
    {
        return false;
    }
    public override bool IsControllerLeftHandInstantiate()
    {
        return true;
    }
    public override bool IsControllerRightHandInstantiate()
    {
        return true;
    }
    #region Getters/Setters
    public override GameObject GetControllerLeftHand()
    {
        return _leftHand;
    }
    public override GameObject GetControllerRightHand()
    {
        return _rightHand;
    }
    public override GameObject GetControllerModelLeftHand()
    {
        return _leftHand;
    }
    public override GameObject GetControllerModelRightHand()
    {
        return _rightHand;
    }
    #endregion
    public override HeadsetType GetCurrentHeadsetType()
    {
        return HeadsetType.Emulated;
    }
}
