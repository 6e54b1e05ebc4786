/*
 * Mirrors VR settings between PlayerPrefs, the toggles of an options menu and VRManager. Each time
 * the menu is enabled, the saved integer prefs are cast back to their enums and the matching
 * toggle is switched on. The edge toggles instead follow My3DplayerManager's current value. The
 * On... handlers are called from the toggles. Each stores the new choice under the same key that
 * loading reads and forwards it to VRManager, so a choice made here is applied at once and
 * restored on the next enable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MenuOptionsVR : MonoBehaviour
{
    [SerializeField] Toggle _toggleTeleportation;
    [SerializeField] Toggle _toggleFlyThrough;
    [SerializeField] Toggle _toggleWalkThrough;
    [SerializeField] Toggle _toggleDroitier;
    [SerializeField] Toggle _toggleGaucher;
    /// <summary>
    /// _toggleMove and _toggleStay show the true and false sides of the single ForceTeleportVR
    /// flag.
    /// </summary>
    [SerializeField] Toggle _toggleMove;
    [SerializeField] Toggle _toggleStay;
    [SerializeField] Toggle _toggleThrough;
    [SerializeField] Toggle _toggleCollide;
    [SerializeField] Toggle _toggleParabolla;
    [SerializeField] Toggle _toggleStraight;
    [SerializeField] Toggle _toggleShowEdge;
    [SerializeField] Toggle _toggleHideEdge;


    private void OnEnable()
    {
        // Reloads on every enable, so reopening the menu shows what is stored rather than the
        // toggles' last state.
        LoadPlayerPrefs();
    }

    private void LoadPlayerPrefs()
    {
        // Movement Type
        if (PlayerPrefs.HasKey("MoveModeVR"))
        {
            Debug.Log("Init options with " + ((MoveMode)PlayerPrefs.GetInt("MoveModeVR")).ToString());
            // A stored number that matches none of the listed cases sets no toggle, so the toggles
            // keep their current state.
            switch ((MoveMode)PlayerPrefs.GetInt("MoveModeVR"))
            {
                case MoveMode.Teleport:
                    _toggleTeleportation.Set(true, false);
                    break;
                case MoveMode.Flythrough:
                    _toggleFlyThrough.Set(true, false);
                    break;
                case MoveMode.Walkthrough:
                    _toggleWalkThrough.Set(true, false);
                    break;
                default:
                    break;

            }
        }

        // Primary hand
        if (PlayerPrefs.HasKey("PrimaryHandVR"))
        {
            switch ((AbstractVRController.ControllerHand)PlayerPrefs.GetInt("PrimaryHandVR"))
            {
                case AbstractVRController.ControllerHand.Right:
                    _toggleDroitier.Set(true, false);
                    break;
                case AbstractVRController.ControllerHand.Left:
                    _toggleGaucher.Set(true, false);
                    break;
            }
        }

        // Force teleportation
        if (PlayerPrefs.HasKey("ForceTeleportVR"))
        {
            // Stored as 1 or 0, and any other number reads as false. Both toggles are set so that
            // exactly one of them shows as on.
            bool forceTeleport = PlayerPrefs.GetInt("ForceTeleportVR") == 1;
            _toggleMove.Set(forceTeleport, false);
            _toggleStay.Set(!forceTeleport, false);
        }

        // Mode Straight or parabola
        if (PlayerPrefs.HasKey("LaserModeVR"))
        {
            switch ((LaserPointerMode)PlayerPrefs.GetInt("LaserModeVR"))
            {
                case LaserPointerMode.Parabolic:
                    _toggleParabolla.Set(true, false);
                    break;

                case LaserPointerMode.Ray:
                    _toggleStraight.Set(true, false);
                    break;
            }
        }

        // Collision with the model on teleport
        if (PlayerPrefs.HasKey("CollisionVR"))
        {
            switch ((TeleportCollisionMode)PlayerPrefs.GetInt("CollisionVR"))
            {
                case TeleportCollisionMode.Collide:
                    _toggleCollide.Set(true, false);
                    break;
                case TeleportCollisionMode.Through:
                    _toggleThrough.Set(true, false);
                    break;
            }
        }

        // Edge visibility is not read from PlayerPrefs but taken from My3DplayerManager at each
        // enable.
        _toggleShowEdge.Set(My3DplayerManager.Instance.ShowEdge, false);
        _toggleHideEdge.Set(!My3DplayerManager.Instance.ShowEdge, false);
    }



    /************************************************************************************
     ******************************* PLAYER PREFS ***************************************
     ************************************************************************************/
    private void SavePlayerPrefsMoveMode(MoveMode mode)
    {
        // Keys and int casts must match those in LoadPlayerPrefs. Otherwise a saved value is not
        // found, or it maps to the wrong enum member.
        PlayerPrefs.SetInt("MoveModeVR", (int)mode);
        // Logs the value read back from PlayerPrefs right after storing it.
        Debug.Log("Save player prefs " + ((MoveMode)PlayerPrefs.GetInt("MoveModeVR")).ToString());
    }

    private void SavePlayerPrefsPrimaryHand(AbstractVRController.ControllerHand mode)
    {
        PlayerPrefs.SetInt("PrimaryHandVR", (int)mode);
    }

    private void SavePlayerPrefsForceTeleportation(bool force)
    {
        PlayerPrefs.SetInt("ForceTeleportVR", force ? 1 : 0);
    }

    private void SavePlayerPrefsLazerRay(LaserPointerMode mode)
    {
        PlayerPrefs.SetInt("LaserModeVR", (int)mode);
    }

    private void SavePlayerPrefsCollision(TeleportCollisionMode mode)
    {
        PlayerPrefs.SetInt("CollisionVR", (int)mode);
    }

    /***********************************************************************************/

    /************************************************************************************
     ********************************* ON CLICK UI **************************************
     ************************************************************************************/

    #region On Click
    public void OnDisplacementTeleportClick(bool value)
    {
        // A false value is ignored, so only the toggle being switched on stores and applies its
        // mode.
        if (value)
        {
            SavePlayerPrefsMoveMode(MoveMode.Teleport);
            VRManager.Instance.OnChangeDisplacementMode(MoveMode.Teleport);
        }
    }

    public void OnDisplacementFlyThroughClick(bool value)
    {
        if (value)
        {
            SavePlayerPrefsMoveMode(MoveMode.Flythrough);
            VRManager.Instance.OnChangeDisplacementMode(MoveMode.Flythrough);
        }
    }

    public void OnDisplacementWalkThroughClick(bool value)
    {
        if (value)
        {
            SavePlayerPrefsMoveMode(MoveMode.Walkthrough);
            VRManager.Instance.OnChangeDisplacementMode(MoveMode.Walkthrough);
        }
    }


    public void OnLeftHandPrimaryChange(bool value)
    {
        if (value)
        {
            SavePlayerPrefsPrimaryHand(AbstractVRController.ControllerHand.Left);
            VRManager.Instance.OnChangePrimaryHand(AbstractVRController.ControllerHand.Left);
        }
    }

    public void OnRightHandPrimaryChange(bool value)
    {
        if (value)
        {
            SavePlayerPrefsPrimaryHand(AbstractVRController.ControllerHand.Right);
            VRManager.Instance.OnChangePrimaryHand(AbstractVRController.ControllerHand.Right);
        }
    }

    /// <summary>
    /// Unlike the other handlers, this one stores and applies false as well as true, because one
    /// flag carries both the Move and Stay choices.
    /// </summary>
    public void OnForcedTeleportationChange(bool forceTeleportation)
    {
        SavePlayerPrefsForceTeleportation(forceTeleportation);
        VRManager.Instance.OnChangeForcedTeleportation(forceTeleportation);
    }

    public void OnRayCastParabolaModeChange(bool value)
    {
        if (value)
        {
            SavePlayerPrefsLazerRay(LaserPointerMode.Parabolic);
            VRManager.Instance.OnChangeRaycast(LaserPointerMode.Parabolic);
        }
    }

    public void OnRayCastRayStraightModeChange(bool value)
    {
        if (value)
        {
            SavePlayerPrefsLazerRay(LaserPointerMode.Ray);
            VRManager.Instance.OnChangeRaycast(LaserPointerMode.Ray);
        }
    }

    public void OnCollisionCollideChange(bool value)
    {
        if (value)
        {
            SavePlayerPrefsCollision(TeleportCollisionMode.Collide);
            VRManager.Instance.OnChangeCollision(TeleportCollisionMode.Collide);
        }
    }

    public void OnCollisionThroughChange(bool value)
    {
        if (value)
        {
            SavePlayerPrefsCollision(TeleportCollisionMode.Through);
            VRManager.Instance.OnChangeCollision(TeleportCollisionMode.Through);
        }
    }

    public void OnShowHideEdge(bool show)
    {
        // Goes straight to the controller and writes no PlayerPrefs, so this choice is not saved
        // by this menu.
        AbstractControler.AbstractInstance.ShowHideEdge(show, false);
    }

    #endregion
}
