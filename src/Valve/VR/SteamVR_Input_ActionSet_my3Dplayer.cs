/*
 * Exposes the eight actions of the my3Dplayer set as virtual instance properties, each forwarding
 * to a static getter on SteamVR_Actions. The instance keeps no state of its own, so every object
 * of this class returns the same shared actions, and only after SteamVR_Actions.PreInitialize has
 * created them.
 */
namespace Valve.VR
{
    using UnityEngine;

    /// <summary>
    /// Used to get the actions in the action set my3Dplayer. See SteamVR_Actions.my3Dplayer for an instance of this class.
    /// </summary>
    public class SteamVR_Input_ActionSet_my3Dplayer : SteamVR_ActionSet
    {
        /// <summary>
        /// Boolean input; the Menu, System, Touchpad and Grip properties that follow are booleans
        /// as well.
        /// </summary>
        public virtual SteamVR_Action_Boolean Trigger
        {
            get
            {
                return SteamVR_Actions.my3Dplayer_Trigger;
            }
        }

        public virtual SteamVR_Action_Boolean Menu
        {
            get
            {
                return SteamVR_Actions.my3Dplayer_Menu;
            }
        }

        public virtual SteamVR_Action_Boolean System
        {
            get
            {
                return SteamVR_Actions.my3Dplayer_System;
            }
        }

        public virtual SteamVR_Action_Boolean Touchpad
        {
            get
            {
                return SteamVR_Actions.my3Dplayer_Touchpad;
            }
        }

        /// <summary>
        /// The set's only two-component action.
        /// </summary>
        public virtual SteamVR_Action_Vector2 TouchpadAxis
        {
            get
            {
                return SteamVR_Actions.my3Dplayer_TouchpadAxis;
            }
        }

        public virtual SteamVR_Action_Boolean Grip
        {
            get
            {
                return SteamVR_Actions.my3Dplayer_Grip;
            }
        }

        /// <summary>
        /// The set's only pose action, listed in actionsPose alongside the default and mixedreality
        /// poses.
        /// </summary>
        public virtual SteamVR_Action_Pose Pose
        {
            get
            {
                return SteamVR_Actions.my3Dplayer_Pose;
            }
        }

        /// <summary>
        /// The set's only skeleton action.
        /// </summary>
        public virtual SteamVR_Action_Skeleton SkeletonRightHand
        {
            get
            {
                return SteamVR_Actions.my3Dplayer_SkeletonRightHand;
            }
        }
    }
}
