/// <summary>
/// Listener of a VR controller button event (AbstractVRController).
/// </summary>
public delegate void VrControllerDelegate();
