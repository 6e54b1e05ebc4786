/*
 * Exposes the thirteen actions of the default set as instance properties. Each property forwards
 * to the matching static getter on SteamVR_Actions, so the instance itself holds no action state,
 * and results depend on SteamVR_Actions.PreInitialize having created the actions.
 * SteamVR_Actions._default returns a GetCopy of an object of this class.
 */
namespace Valve.VR
{
    using UnityEngine;


    /// <summary>
    /// The property types match the typed arrays in SteamVR_Actions.InitializeActionArrays:
    /// boolean, pose, skeleton, single and vector2.
    /// </summary>
    public class SteamVR_Input_ActionSet_default : SteamVR_ActionSet
    {

        public virtual SteamVR_Action_Boolean InteractUI
        {
            get
            {
                return SteamVR_Actions.default_InteractUI;
            }
        }

        public virtual SteamVR_Action_Boolean Teleport
        {
            get
            {
                return SteamVR_Actions.default_Teleport;
            }
        }

        public virtual SteamVR_Action_Boolean GrabPinch
        {
            get
            {
                return SteamVR_Actions.default_GrabPinch;
            }
        }

        public virtual SteamVR_Action_Boolean GrabGrip
        {
            get
            {
                return SteamVR_Actions.default_GrabGrip;
            }
        }

        /// <summary>
        /// Returns the default set's only pose action, which SteamVR_Input lists in actionsPose.
        /// </summary>
        public virtual SteamVR_Action_Pose Pose
        {
            get
            {
                return SteamVR_Actions.default_Pose;
            }
        }

        /// <summary>
        /// The left-hand and right-hand skeleton properties read separate actions created from
        /// separate paths.
        /// </summary>
        public virtual SteamVR_Action_Skeleton SkeletonLeftHand
        {
            get
            {
                return SteamVR_Actions.default_SkeletonLeftHand;
            }
        }

        public virtual SteamVR_Action_Skeleton SkeletonRightHand
        {
            get
            {
                return SteamVR_Actions.default_SkeletonRightHand;
            }
        }

        /// <summary>
        /// A single-valued action, unlike the neighbouring boolean properties.
        /// </summary>
        public virtual SteamVR_Action_Single Squeeze
        {
            get
            {
                return SteamVR_Actions.default_Squeeze;
            }
        }

        public virtual SteamVR_Action_Boolean HeadsetOnHead
        {
            get
            {
                return SteamVR_Actions.default_HeadsetOnHead;
            }
        }

        public virtual SteamVR_Action_Boolean SnapTurnLeft
        {
            get
            {
                return SteamVR_Actions.default_SnapTurnLeft;
            }
        }

        public virtual SteamVR_Action_Boolean SnapTurnRight
        {
            get
            {
                return SteamVR_Actions.default_SnapTurnRight;
            }
        }

        public virtual SteamVR_Action_Boolean Menu
        {
            get
            {
                return SteamVR_Actions.default_Menu;
            }
        }

        /// <summary>
        /// A two-component action, listed in actionsVector2.
        /// </summary>
        public virtual SteamVR_Action_Vector2 Axis
        {
            get
            {
                return SteamVR_Actions.default_Axis;
            }
        }
    }
}
