/*
 * Defines the shared base for VR input backends. Subclasses answer per-hand queries for buttons,
 * thumbstick axis and controller objects, and this class maps the primary and secondary roles onto
 * left and right through _primaryHand. Each frame, Update polls every button and press kind for
 * both roles and invokes the matching public delegate field when one is assigned. Role-based
 * getters resolve the hand before calling the abstract members. Changing the primary hand
 * therefore swaps every role lookup and which delegate set each physical hand drives.
 */
using System;
using UnityEngine;
using UnityEngine.XR;

/// <summary>
/// As a MonoBehaviour, Unity calls the inherited Update on the concrete subclass component every
/// frame while it is enabled; the subclass does not need to declare Update itself.
/// </summary>
public abstract class AbstractVRController : MonoBehaviour
{
    /// <summary>
    /// Declaration order sets the order in which Update dispatches buttons. A value added here is
    /// polled each frame but fires no delegate until Update's switch gets a matching case.
    /// </summary>
    public enum ButtonTypes
    {
        ButtonA = 0,
        ButtonB,
        StartMenu,
        IndexTrigger,
        MediusTrigger,
        Thumbstick,
    }
    /// <summary>
    /// Press is the held state; PressDown and PressUp are the transitions. Update checks them in
    /// this numeric order, so if a backend reports Press and PressDown in the same frame, the
    /// OnPress delegate runs before the OnPressDown one.
    /// </summary>
    public enum ButtonPressTypes
    {
        Press = 0,
        PressDown,
        PressUp,
    }

    /// <summary>
    /// Physical hands. The abstract per-hand queries take this type, while the role-based overloads
    /// take HandType.
    /// </summary>
    public enum ControllerHand
    {
        Right = 0,
        Left,
    }

    /// <summary>
    /// A role rather than a physical hand, resolved through _primaryHand. For example, with
    /// _primaryHand = Right, SecondaryHand means Left.
    /// </summary>
    public enum HandType
    {
        PrimaryHand = 0,
        SecondaryHand,
    }

    /// <summary>
    /// Physical hand playing the primary role. It starts as Right and changes through PrimaryHand
    /// or ChangePrimaryHand; the secondary hand is always the other one.
    /// </summary>
    private ControllerHand _primaryHand = ControllerHand.Right;

    /// <summary>
    /// Protected so subclasses can read the serialized object directly; Base and FixedBase expose
    /// the same reference to other code.
    /// </summary>
    [SerializeField]
    protected GameObject _base;
    [SerializeField]
    private GameObject _head;
    [SerializeField]
    private SpriteRenderer _fadeSpriteRenderer;

    #region Getters/Setters
    /// <summary>
    /// Setting this has the same effect as ChangePrimaryHand(hand), except that any subclass
    /// override of that virtual method is bypassed.
    /// </summary>
    public ControllerHand PrimaryHand
    {
        get { return _primaryHand; }
        set { _primaryHand = value; }
    }

    /// <summary>
    /// Returns the same serialized _base as Base. It is virtual so a subclass can return a
    /// different object here, while Base keeps returning _base.
    /// </summary>
    public virtual GameObject FixedBase
    {
        get { return _base; }
    }
    public GameObject Base
    {
        get { return _base; }
    }
    public GameObject Head
    {
        get { return _head; }
    }
    public SpriteRenderer FadeSpriteRenderer
    {
        get { return _fadeSpriteRenderer; }
    }
    #endregion

    /// <summary>
    /// Primary-role callbacks, invoked by Update with no arguments. Handlers can be combined with
    /// += and a null field is simply skipped. Which physical hand drives them follows _primaryHand
    /// as it stands during each frame's poll.
    /// </summary>
    public VrControllerDelegate m_buttonAPrimaryControllerOnPressUp;
    public VrControllerDelegate m_buttonBPrimaryControllerOnPressUp;
    public VrControllerDelegate m_startMenuPrimaryControllerOnPressUp;
    public VrControllerDelegate m_indexTriggerPrimaryControllerOnPressUp;
    public VrControllerDelegate m_mediusTriggerPrimaryControllerOnPressUp;
    public VrControllerDelegate m_thumbstickPrimaryControllerOnPressUp;
    public VrControllerDelegate m_buttonAPrimaryControllerOnPressDown;
    public VrControllerDelegate m_buttonBPrimaryControllerOnPressDown;
    public VrControllerDelegate m_startMenuPrimaryControllerOnPressDown;
    public VrControllerDelegate m_indexTriggerPrimaryControllerOnPressDown;
    public VrControllerDelegate m_mediusTriggerPrimaryControllerOnPressDown;
    public VrControllerDelegate m_thumbstickPrimaryControllerOnPressDown;
    public VrControllerDelegate m_buttonAPrimaryControllerOnPress;
    public VrControllerDelegate m_buttonBPrimaryControllerOnPress;
    public VrControllerDelegate m_startMenuPrimaryControllerOnPress;
    public VrControllerDelegate m_indexTriggerPrimaryControllerOnPress;
    public VrControllerDelegate m_mediusTriggerPrimaryControllerOnPress;
    public VrControllerDelegate m_thumbstickPrimaryControllerOnPress;

    /// <summary>
    /// Secondary-role counterparts of the fields above, driven by whichever hand is not the primary
    /// one.
    /// </summary>
    public VrControllerDelegate m_buttonASecondaryControllerOnPressUp;
    public VrControllerDelegate m_buttonBSecondaryControllerOnPressUp;
    public VrControllerDelegate m_startMenuSecondaryControllerOnPressUp;
    public VrControllerDelegate m_indexTriggerSecondaryControllerOnPressUp;
    public VrControllerDelegate m_mediusTriggerSecondaryControllerOnPressUp;
    public VrControllerDelegate m_thumbstickSecondaryControllerOnPressUp;
    public VrControllerDelegate m_buttonASecondaryControllerOnPressDown;
    public VrControllerDelegate m_buttonBSecondaryControllerOnPressDown;
    public VrControllerDelegate m_startMenuSecondaryControllerOnPressDown;
    public VrControllerDelegate m_indexTriggerSecondaryControllerOnPressDown;
    public VrControllerDelegate m_mediusTriggerSecondaryControllerOnPressDown;
    public VrControllerDelegate m_thumbstickSecondaryControllerOnPressDown;
    public VrControllerDelegate m_buttonASecondaryControllerOnPress;
    public VrControllerDelegate m_buttonBSecondaryControllerOnPress;
    public VrControllerDelegate m_startMenuSecondaryControllerOnPress;
    public VrControllerDelegate m_indexTriggerSecondaryControllerOnPress;
    public VrControllerDelegate m_mediusTriggerSecondaryControllerOnPress;
    public VrControllerDelegate m_thumbstickSecondaryControllerOnPress;

    /// <summary>
    /// Backend-specific queries that every concrete controller must implement. Everything
    /// role-based in this class ends up calling one of these with a concrete ControllerHand.
    /// </summary>
    public abstract HeadsetType GetCurrentHeadsetType();
    public abstract bool IsControllerLeftHandInstantiate();
    public abstract bool IsControllerRightHandInstantiate();
    public abstract GameObject GetControllerLeftHand();
    public abstract GameObject GetControllerRightHand();
    public abstract GameObject GetControllerModelLeftHand();
    public abstract GameObject GetControllerModelRightHand();

    /// <summary>
    /// Raw per-hand query: true when the given press kind holds for that button on that physical
    /// hand in the current frame. The overload taking HandType resolves the role and then calls
    /// this one.
    /// </summary>
    public abstract bool GetControllerButtonState(ButtonTypes buttonType, ButtonPressTypes pressType, ControllerHand hand);
    public abstract Vector2 GetAxis(ControllerHand hand);


    /// <summary>
    /// Does nothing here. An override supplies any backend setup; nothing in this class calls it.
    /// </summary>
    public virtual void Init()
    {
    }

    /// <summary>
    /// Polls 6 buttons × 3 press kinds × 2 roles = 36 queries per frame and fires the delegate for
    /// each query that reports true. A subclass that overrides Update must call base.Update(), or
    /// these delegates stop firing.
    /// </summary>
    protected virtual void Update()
    {
        // Enum.GetValues returns the values sorted numerically, so ButtonA is visited first and
        // Thumbstick last.
        foreach (ButtonTypes buttonType in Enum.GetValues(typeof(ButtonTypes)))
        {
            foreach (ButtonPressTypes buttonPressType in Enum.GetValues(typeof(ButtonPressTypes)))
            {
                // Goes through the HandType overload, which maps PrimaryHand to _primaryHand. For
                // example, with _primaryHand = Left, holding the left index trigger fires
                // m_indexTriggerPrimaryControllerOnPress.
                if (GetControllerButtonState(buttonType, buttonPressType, HandType.PrimaryHand))
                {
                    switch (buttonType)
                    {
                        // Each inner switch picks one of this button's three delegates by press
                        // kind. A press kind without a case fires nothing.
                        case ButtonTypes.ButtonA:
                            switch (buttonPressType)
                            {
                                case ButtonPressTypes.PressUp:
                                    CallDelegateNonNull(m_buttonAPrimaryControllerOnPressUp);
                                    break;
                                case ButtonPressTypes.PressDown:
                                    CallDelegateNonNull(m_buttonAPrimaryControllerOnPressDown);
                                    break;
                                case ButtonPressTypes.Press:
                                    CallDelegateNonNull(m_buttonAPrimaryControllerOnPress);
                                    break;
                            }
                            break;
                        case ButtonTypes.ButtonB:
                            switch (buttonPressType)
                            {
                                case ButtonPressTypes.PressUp:
                                    CallDelegateNonNull(m_buttonBPrimaryControllerOnPressUp);
                                    break;
                                case ButtonPressTypes.PressDown:
                                    CallDelegateNonNull(m_buttonBPrimaryControllerOnPressDown);
                                    break;
                                case ButtonPressTypes.Press:
                                    CallDelegateNonNull(m_buttonBPrimaryControllerOnPress);
                                    break;
                            }
                            break;
                        case ButtonTypes.StartMenu:
                            switch (buttonPressType)
                            {
                                case ButtonPressTypes.PressUp:
                                    CallDelegateNonNull(m_startMenuPrimaryControllerOnPressUp);
                                    break;
                                case ButtonPressTypes.PressDown:
                                    CallDelegateNonNull(m_startMenuPrimaryControllerOnPressDown);
                                    break;
                                case ButtonPressTypes.Press:
                                    CallDelegateNonNull(m_startMenuPrimaryControllerOnPress);
                                    break;
                            }
                            break;
                        case ButtonTypes.IndexTrigger:
                            switch (buttonPressType)
                            {
                                case ButtonPressTypes.PressUp:
                                    CallDelegateNonNull(m_indexTriggerPrimaryControllerOnPressUp);
                                    break;
                                case ButtonPressTypes.PressDown:
                                    CallDelegateNonNull(m_indexTriggerPrimaryControllerOnPressDown);
                                    break;
                                case ButtonPressTypes.Press:
                                    CallDelegateNonNull(m_indexTriggerPrimaryControllerOnPress);
                                    break;
                            }
                            break;
                        case ButtonTypes.MediusTrigger:
                            switch (buttonPressType)
                            {
                                case ButtonPressTypes.PressUp:
                                    CallDelegateNonNull(m_mediusTriggerPrimaryControllerOnPressUp);
                                    break;
                                case ButtonPressTypes.PressDown:
                                    CallDelegateNonNull(m_mediusTriggerPrimaryControllerOnPressDown);
                                    break;
                                case ButtonPressTypes.Press:
                                    CallDelegateNonNull(m_mediusTriggerPrimaryControllerOnPress);
                                    break;
                            }
                            break;
                        case ButtonTypes.Thumbstick:
                            switch (buttonPressType)
                            {
                                case ButtonPressTypes.PressUp:
                                    CallDelegateNonNull(m_thumbstickPrimaryControllerOnPressUp);
                                    break;
                                case ButtonPressTypes.PressDown:
                                    CallDelegateNonNull(m_thumbstickPrimaryControllerOnPressDown);
                                    break;
                                case ButtonPressTypes.Press:
                                    CallDelegateNonNull(m_thumbstickPrimaryControllerOnPress);
                                    break;
                            }
                            break;
                    }
                }
                // Checked independently of the primary result, so both roles can fire for the same
                // button and press kind in one frame when the backend reports both hands as true.
                if (GetControllerButtonState(buttonType, buttonPressType, HandType.SecondaryHand))
                {
                    switch (buttonType)
                    {
                        case ButtonTypes.ButtonA:
                            switch (buttonPressType)
                            {
                                case ButtonPressTypes.PressUp:
                                    CallDelegateNonNull(m_buttonASecondaryControllerOnPressUp);
                                    break;
                                case ButtonPressTypes.PressDown:
                                    CallDelegateNonNull(m_buttonASecondaryControllerOnPressDown);
                                    break;
                                case ButtonPressTypes.Press:
                                    CallDelegateNonNull(m_buttonASecondaryControllerOnPress);
                                    break;
                            }
                            break;
                        case ButtonTypes.ButtonB:
                            switch (buttonPressType)
                            {
                                case ButtonPressTypes.PressUp:
                                    CallDelegateNonNull(m_buttonBSecondaryControllerOnPressUp);
                                    break;
                                case ButtonPressTypes.PressDown:
                                    CallDelegateNonNull(m_buttonBSecondaryControllerOnPressDown);
                                    break;
                                case ButtonPressTypes.Press:
                                    CallDelegateNonNull(m_buttonBSecondaryControllerOnPress);
                                    break;
                            }
                            break;
                        case ButtonTypes.StartMenu:
                            switch (buttonPressType)
                            {
                                case ButtonPressTypes.PressUp:
                                    CallDelegateNonNull(m_startMenuSecondaryControllerOnPressUp);
                                    break;
                                case ButtonPressTypes.PressDown:
                                    CallDelegateNonNull(m_startMenuSecondaryControllerOnPressDown);
                                    break;
                                case ButtonPressTypes.Press:
                                    CallDelegateNonNull(m_startMenuSecondaryControllerOnPress);
                                    break;
                            }
                            break;
                        case ButtonTypes.IndexTrigger:
                            switch (buttonPressType)
                            {
                                case ButtonPressTypes.PressUp:
                                    CallDelegateNonNull(m_indexTriggerSecondaryControllerOnPressUp);
                                    break;
                                case ButtonPressTypes.PressDown:
                                    CallDelegateNonNull(m_indexTriggerSecondaryControllerOnPressDown);
                                    break;
                                case ButtonPressTypes.Press:
                                    CallDelegateNonNull(m_indexTriggerSecondaryControllerOnPress);
                                    break;
                            }
                            break;
                        case ButtonTypes.MediusTrigger:
                            switch (buttonPressType)
                            {
                                case ButtonPressTypes.PressUp:
                                    CallDelegateNonNull(m_mediusTriggerSecondaryControllerOnPressUp);
                                    break;
                                case ButtonPressTypes.PressDown:
                                    CallDelegateNonNull(m_mediusTriggerSecondaryControllerOnPressDown);
                                    break;
                                case ButtonPressTypes.Press:
                                    CallDelegateNonNull(m_mediusTriggerSecondaryControllerOnPress);
                                    break;
                            }
                            break;
                        case ButtonTypes.Thumbstick:
                            switch (buttonPressType)
                            {
                                case ButtonPressTypes.PressUp:
                                    CallDelegateNonNull(m_thumbstickSecondaryControllerOnPressUp);
                                    break;
                                case ButtonPressTypes.PressDown:
                                    CallDelegateNonNull(m_thumbstickSecondaryControllerOnPressDown);
                                    break;
                                case ButtonPressTypes.Press:
                                    CallDelegateNonNull(m_thumbstickSecondaryControllerOnPress);
                                    break;
                            }
                            break;
                    }
                }
            }
        }
    }

    #region Delegate
    /// <summary>
    /// Invokes only when at least one handler is attached. A handler that throws propagates out of
    /// Update and skips the rest of that frame's polling.
    /// </summary>
    void CallDelegateNonNull(VrControllerDelegate delegateToCall)
    {
        if (delegateToCall != null)
        {
            delegateToCall();
        }
    }
    #endregion

    #region Primary/Secondary Controller/Model
    /// <summary>
    /// Resolves the primary role to a controller object: Left maps to the left-hand getter and any
    /// other value to the right-hand one.
    /// </summary>
    public GameObject GetPrimaryHand()
    {
        return (_primaryHand == ControllerHand.Left) ? GetControllerLeftHand() : GetControllerRightHand();
    }
    /// <summary>
    /// Mirror of GetPrimaryHand: the hand not chosen as primary.
    /// </summary>
    public GameObject GetSecondaryHand()
    {
        return (_primaryHand == ControllerHand.Left) ? GetControllerRightHand() : GetControllerLeftHand();
    }

    /// <summary>
    /// Returns null only for a ControllerHand value outside the two declared ones, such as one cast
    /// from an integer.
    /// </summary>
    public virtual GameObject GetControllerByHand(ControllerHand hand)
    {
        switch(hand)
        {
            case ControllerHand.Right:
                return GetControllerRightHand();
            case ControllerHand.Left:
                return GetControllerLeftHand();
        }

        return null;
    }
    /// <summary>
    /// Returns null only for a HandType value outside the two declared ones; otherwise the role
    /// resolves through _primaryHand.
    /// </summary>
    public virtual GameObject GetControllerByHandType(HandType hand)
    {
        switch (hand)
        {
            case HandType.PrimaryHand:
                return GetPrimaryHand();
            case HandType.SecondaryHand:
                return GetSecondaryHand();
        }

        return null;
    }

    /// <summary>
    /// Same role resolution as GetPrimaryHand, but returns the model object, which a backend may
    /// implement as the same object as the controller.
    /// </summary>
    public GameObject GetPrimaryHandModel()
    {
        return (_primaryHand == ControllerHand.Left) ? GetControllerModelLeftHand() : GetControllerModelRightHand();
    }
    public GameObject GetSecondaryHandModel()
    {
        return (_primaryHand == ControllerHand.Left) ? GetControllerModelRightHand() : GetControllerModelLeftHand();
    }

    /// <summary>
    /// Model counterpart of GetControllerByHand, with the same null result for undeclared hand
    /// values.
    /// </summary>
    public virtual GameObject GetControllerModelByHand(ControllerHand hand)
    {
        switch (hand)
        {
            case ControllerHand.Right:
                return GetControllerModelRightHand();
            case ControllerHand.Left:
                return GetControllerModelLeftHand();
        }

        return null;
    }
    /// <summary>
    /// Model counterpart of GetControllerByHandType.
    /// </summary>
    public virtual GameObject GetControllerModelByHandType(HandType hand)
    {
        switch (hand)
        {
            case HandType.PrimaryHand:
                return GetPrimaryHandModel();
            case HandType.SecondaryHand:
                return GetSecondaryHandModel();
        }

        return null;
    }
    /// <summary>
    /// Classifies the model by a case-sensitive substring test on its name. "controller_right"
    /// gives Right, while "RightHand", or any name lacking lowercase "right", gives Left. A null
    /// argument throws.
    /// </summary>
    public virtual ControllerHand GetControllerModelHand(GameObject controllerModel)
    {
        return controllerModel.name.Contains("right") ? ControllerHand.Right : ControllerHand.Left;
    }
    #endregion

    #region Primary/Secondary Inputs
    /// <summary>
    /// Role-based entry point used by Update. With only a button given, it asks for PressUp on the
    /// primary hand, so GetControllerButtonState(ButtonTypes.ButtonA) is true in the frame the
    /// backend reports ButtonA's PressUp on that hand.
    /// </summary>
    public bool GetControllerButtonState(ButtonTypes buttonType, ButtonPressTypes pressType = ButtonPressTypes.PressUp, HandType hand = HandType.PrimaryHand)
    {
        // Any value other than PrimaryHand, including an undeclared one, is treated as the
        // secondary hand.
        return GetControllerButtonState(buttonType, pressType, (hand == HandType.PrimaryHand) ? _primaryHand : GetSecondaryControllerHand());
    }
    /// <summary>
    /// Thumbstick vector for a role, defaulting to the primary hand. It uses the same role
    /// resolution as the button query.
    /// </summary>
    public Vector2 GetAxis(HandType hand = HandType.PrimaryHand)
    {
        return GetAxis((hand == HandType.PrimaryHand) ? _primaryHand : GetSecondaryControllerHand());
    }
    #endregion

    #region Axis State
    /// <summary>
    /// Always the opposite of _primaryHand; the role overloads use it for every non-primary
    /// HandType.
    /// </summary>
    private ControllerHand GetSecondaryControllerHand()
    {
        return (_primaryHand == ControllerHand.Left) ? ControllerHand.Right : ControllerHand.Left;
    }
    /// <summary>
    /// Role overload that forwards to the ControllerHand version, which backends override.
    /// </summary>
    public bool IsAxisTouched(HandType hand = HandType.PrimaryHand)
    {
        return IsAxisTouched((hand == HandType.PrimaryHand) ? _primaryHand : GetSecondaryControllerHand());
    }

    /// <summary>
    /// Default reports no touch for either hand. OculusController overrides this with a thumbstick
    /// deflection threshold.
    /// </summary>
    public virtual bool IsAxisTouched(ControllerHand hand)
    {
        return false;
    }
    #endregion

    #region Other Controller/Hand Functions
    /// <summary>
    /// Swaps primary and secondary: one call turns Right into Left, and a second call restores it.
    /// The PrimaryHand setter does not route through this method.
    /// </summary>
    public virtual void ChangePrimaryHand()
    {
        _primaryHand = _primaryHand == ControllerHand.Left ? ControllerHand.Right : ControllerHand.Left;
    }

    /// <summary>
    /// Assigns the primary hand directly; passing the current value changes nothing.
    /// </summary>
    public virtual void ChangePrimaryHand(ControllerHand hand)
    {
        _primaryHand = hand;
    }

    /// <summary>
    /// Default treats both hands as present; nothing in this class consults it.
    /// </summary>
    public virtual bool IsControllerHandDetected(ControllerHand hand)
    {
        return true;
    }
    #endregion
}
