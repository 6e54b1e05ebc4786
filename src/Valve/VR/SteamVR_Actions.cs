/*
 * Builds and registers the SteamVR input actions for five action sets: default, platformer, buggy,
 * mixedreality and my3Dplayer. PreInitialize is the only public entry point, and it runs a fixed
 * sequence. It creates the set objects and publishes them to SteamVR_Input.actionSets, then lets
 * SteamVR_Input build its set dictionaries. Next it creates the 28 action objects from their path
 * strings and publishes them in typed arrays, and finally lets SteamVR_Input build its action
 * dictionaries and finish the sets. The private static p_ fields are the shared state: every
 * public property returns GetCopy of one of them, and the set classes read their actions back
 * through these properties.
 */
namespace Valve.VR
{
    using UnityEngine;

    
    /// <summary>
    /// Has only static members, so all access goes through the static properties, and those depend
    /// on PreInitialize having filled the fields.
    /// </summary>
    public class SteamVR_Actions
    {

        /// <summary>
        /// Set instance for the path /actions/default, assigned in StartPreInitActionSets; like
        /// every p_ field here it stays null until PreInitialize runs, so reading a public property
        /// earlier calls GetCopy on a null field.
        /// </summary>
        private static SteamVR_Input_ActionSet_default p__default;

        /// <summary>
        /// Set for /actions/platformer; the action paths that begin with this prefix are Move and
        /// Jump.
        /// </summary>
        private static SteamVR_Input_ActionSet_platformer p_platformer;

        /// <summary>
        /// Set for /actions/buggy, the prefix of the four p_buggy_ action paths.
        /// </summary>
        private static SteamVR_Input_ActionSet_buggy p_buggy;

        /// <summary>
        /// Set for /actions/mixedreality, whose only action path is ExternalCamera.
        /// </summary>
        private static SteamVR_Input_ActionSet_mixedreality p_mixedreality;

        /// <summary>
        /// Set for /actions/my3Dplayer, the prefix of the eight p_my3Dplayer_ action paths.
        /// </summary>
        private static SteamVR_Input_ActionSet_my3Dplayer p_my3Dplayer;

        /// <summary>
        /// Action fields are named p_&lt;set&gt;_&lt;action&gt;, matching the path
        /// /actions/&lt;set&gt;/in/&lt;action&gt; given to SteamVR_Action.Create in PreInitActions;
        /// the field's type decides which typed array the action joins in InitializeActionArrays.
        /// </summary>
        private static SteamVR_Action_Boolean p_default_InteractUI;

        private static SteamVR_Action_Boolean p_default_Teleport;

        private static SteamVR_Action_Boolean p_default_GrabPinch;

        private static SteamVR_Action_Boolean p_default_GrabGrip;

        /// <summary>
        /// The default set's only pose action; it goes into actionsPose and is left out of
        /// actionsNonPoseNonSkeletonIn.
        /// </summary>
        private static SteamVR_Action_Pose p_default_Pose;

        /// <summary>
        /// Skeleton actions such as this one go into actionsSkeleton and are excluded from
        /// actionsNonPoseNonSkeletonIn.
        /// </summary>
        private static SteamVR_Action_Skeleton p_default_SkeletonLeftHand;

        private static SteamVR_Action_Skeleton p_default_SkeletonRightHand;

        /// <summary>
        /// Single-valued action, one of the two entries in actionsSingle together with
        /// p_buggy_Throttle.
        /// </summary>
        private static SteamVR_Action_Single p_default_Squeeze;

        private static SteamVR_Action_Boolean p_default_HeadsetOnHead;

        private static SteamVR_Action_Boolean p_default_SnapTurnLeft;

        private static SteamVR_Action_Boolean p_default_SnapTurnRight;

        private static SteamVR_Action_Boolean p_default_Menu;

        /// <summary>
        /// Two-component action, one of the four entries in actionsVector2.
        /// </summary>
        private static SteamVR_Action_Vector2 p_default_Axis;

        private static SteamVR_Action_Vector2 p_platformer_Move;

        private static SteamVR_Action_Boolean p_platformer_Jump;

        private static SteamVR_Action_Vector2 p_buggy_Steering;

        private static SteamVR_Action_Single p_buggy_Throttle;

        private static SteamVR_Action_Boolean p_buggy_Brake;

        private static SteamVR_Action_Boolean p_buggy_Reset;

        /// <summary>
        /// With p_default_Pose and p_my3Dplayer_Pose, this makes up all three entries of
        /// actionsPose.
        /// </summary>
        private static SteamVR_Action_Pose p_mixedreality_ExternalCamera;

        private static SteamVR_Action_Boolean p_my3Dplayer_Trigger;

        private static SteamVR_Action_Boolean p_my3Dplayer_Menu;

        private static SteamVR_Action_Boolean p_my3Dplayer_System;

        private static SteamVR_Action_Boolean p_my3Dplayer_Touchpad;

        private static SteamVR_Action_Vector2 p_my3Dplayer_TouchpadAxis;

        private static SteamVR_Action_Boolean p_my3Dplayer_Grip;

        private static SteamVR_Action_Pose p_my3Dplayer_Pose;

        /// <summary>
        /// Third and last entry of actionsSkeleton.
        /// </summary>
        private static SteamVR_Action_Skeleton p_my3Dplayer_SkeletonRightHand;
        

        /// <summary>
        /// Carries a leading underscore because default is a reserved C# keyword; the getter
        /// returns GetCopy of p__default, typed as the default set class.
        /// </summary>
        public static SteamVR_Input_ActionSet_default _default
        {
            get
            {
                // GetCopy runs again on every read instead of the field being returned directly.
                return p__default.GetCopy<SteamVR_Input_ActionSet_default>();
            }
        }

        /// <summary>
        /// Same pattern as _default: one GetCopy call on the matching field per read.
        /// </summary>
        public static SteamVR_Input_ActionSet_platformer platformer
        {
            get
            {
                return p_platformer.GetCopy<SteamVR_Input_ActionSet_platformer>();
            }
        }

        public static SteamVR_Input_ActionSet_buggy buggy
        {
            get
            {
                return p_buggy.GetCopy<SteamVR_Input_ActionSet_buggy>();
            }
        }

        public static SteamVR_Input_ActionSet_mixedreality mixedreality
        {
            get
            {
                return p_mixedreality.GetCopy<SteamVR_Input_ActionSet_mixedreality>();
            }
        }

        public static SteamVR_Input_ActionSet_my3Dplayer my3Dplayer
        {
            get
            {
                return p_my3Dplayer.GetCopy<SteamVR_Input_ActionSet_my3Dplayer>();
            }
        }
        

        /// <summary>
        /// Must run before any property of this class or of the set classes is read. Each step
        /// needs the one before it. The set dictionaries are built from the actionSets array filled
        /// in the first step, the action getters used by InitializeActionArrays read fields that
        /// PreInitActions assigns, and the action dictionaries are built only after the typed
        /// arrays exist.
        /// </summary>
        public static void PreInitialize()
        {
            // Assigns the five set fields and SteamVR_Input.actionSets; both later steps depend on
            // them.
            StartPreInitActionSets();
            SteamVR_Input.PreinitializeActionSetDictionaries();
            // Must come before InitializeActionArrays, whose getters call GetCopy on these fields.
            PreInitActions();
            InitializeActionArrays();
            // Runs after InitializeActionArrays, so the typed arrays are already in place.
            SteamVR_Input.PreinitializeActionDictionaries();
            // Last step, once both the set dictionaries and the action dictionaries have been
            // prepared.
            SteamVR_Input.PreinitializeFinishActionSets();
        }

        /// <summary>
        /// Creates each set from its path, then publishes them; the array literal reads the public
        /// properties, so it stores what GetCopy returns rather than the raw fields.
        /// </summary>
        private static void StartPreInitActionSets()
        {
            p__default = SteamVR_ActionSet.Create<SteamVR_Input_ActionSet_default>("/actions/default");

            p_platformer = SteamVR_ActionSet.Create<SteamVR_Input_ActionSet_platformer>("/actions/platformer");

            p_buggy = SteamVR_ActionSet.Create<SteamVR_Input_ActionSet_buggy>("/actions/buggy");

            p_mixedreality = SteamVR_ActionSet.Create<SteamVR_Input_ActionSet_mixedreality>("/actions/mixedreality");

            p_my3Dplayer = SteamVR_ActionSet.Create<SteamVR_Input_ActionSet_my3Dplayer>("/actions/my3Dplayer");

            // This order fixes each set's index: default 0, platformer 1, buggy 2, mixedreality 3,
            // my3Dplayer 4.
            SteamVR_Input.actionSets = new SteamVR_ActionSet[] {
                    _default,
                    platformer,
                    buggy,
                    mixedreality,
                    my3Dplayer};
        }

        /// <summary>
        /// Every action getter follows this pattern: GetCopy on its backing field, typed as that
        /// field's own action class and evaluated again on each read.
        /// </summary>
        public static SteamVR_Action_Boolean default_InteractUI
        {
            get
            {
                return p_default_InteractUI.GetCopy<SteamVR_Action_Boolean>();
            }
        }

        public static SteamVR_Action_Boolean default_Teleport
        {
            get
            {
                return p_default_Teleport.GetCopy<SteamVR_Action_Boolean>();
            }
        }

        public static SteamVR_Action_Boolean default_GrabPinch
        {
            get
            {
                return p_default_GrabPinch.GetCopy<SteamVR_Action_Boolean>();
            }
        }

        public static SteamVR_Action_Boolean default_GrabGrip
        {
            get
            {
                return p_default_GrabGrip.GetCopy<SteamVR_Action_Boolean>();
            }
        }

        /// <summary>
        /// The set classes' Pose properties resolve through getters like this one.
        /// </summary>
        public static SteamVR_Action_Pose default_Pose
        {
            get
            {
                return p_default_Pose.GetCopy<SteamVR_Action_Pose>();
            }
        }

        public static SteamVR_Action_Skeleton default_SkeletonLeftHand
        {
            get
            {
                return p_default_SkeletonLeftHand.GetCopy<SteamVR_Action_Skeleton>();
            }
        }

        public static SteamVR_Action_Skeleton default_SkeletonRightHand
        {
            get
            {
                return p_default_SkeletonRightHand.GetCopy<SteamVR_Action_Skeleton>();
            }
        }

        public static SteamVR_Action_Single default_Squeeze
        {
            get
            {
                return p_default_Squeeze.GetCopy<SteamVR_Action_Single>();
            }
        }

        public static SteamVR_Action_Boolean default_HeadsetOnHead
        {
            get
            {
                return p_default_HeadsetOnHead.GetCopy<SteamVR_Action_Boolean>();
            }
        }

        public static SteamVR_Action_Boolean default_SnapTurnLeft
        {
            get
            {
                return p_default_SnapTurnLeft.GetCopy<SteamVR_Action_Boolean>();
            }
        }

        public static SteamVR_Action_Boolean default_SnapTurnRight
        {
            get
            {
                return p_default_SnapTurnRight.GetCopy<SteamVR_Action_Boolean>();
            }
        }

        public static SteamVR_Action_Boolean default_Menu
        {
            get
            {
                return p_default_Menu.GetCopy<SteamVR_Action_Boolean>();
            }
        }

        public static SteamVR_Action_Vector2 default_Axis
        {
            get
            {
                return p_default_Axis.GetCopy<SteamVR_Action_Vector2>();
            }
        }

        public static SteamVR_Action_Vector2 platformer_Move
        {
            get
            {
                return p_platformer_Move.GetCopy<SteamVR_Action_Vector2>();
            }
        }

        public static SteamVR_Action_Boolean platformer_Jump
        {
            get
            {
                return p_platformer_Jump.GetCopy<SteamVR_Action_Boolean>();
            }
        }

        public static SteamVR_Action_Vector2 buggy_Steering
        {
            get
            {
                return p_buggy_Steering.GetCopy<SteamVR_Action_Vector2>();
            }
        }

        public static SteamVR_Action_Single buggy_Throttle
        {
            get
            {
                return p_buggy_Throttle.GetCopy<SteamVR_Action_Single>();
            }
        }

        public static SteamVR_Action_Boolean buggy_Brake
        {
            get
            {
                return p_buggy_Brake.GetCopy<SteamVR_Action_Boolean>();
            }
        }

        public static SteamVR_Action_Boolean buggy_Reset
        {
            get
            {
                return p_buggy_Reset.GetCopy<SteamVR_Action_Boolean>();
            }
        }

        public static SteamVR_Action_Pose mixedreality_ExternalCamera
        {
            get
            {
                return p_mixedreality_ExternalCamera.GetCopy<SteamVR_Action_Pose>();
            }
        }

        public static SteamVR_Action_Boolean my3Dplayer_Trigger
        {
            get
            {
                return p_my3Dplayer_Trigger.GetCopy<SteamVR_Action_Boolean>();
            }
        }

        public static SteamVR_Action_Boolean my3Dplayer_Menu
        {
            get
            {
                return p_my3Dplayer_Menu.GetCopy<SteamVR_Action_Boolean>();
            }
        }

        public static SteamVR_Action_Boolean my3Dplayer_System
        {
            get
            {
                return p_my3Dplayer_System.GetCopy<SteamVR_Action_Boolean>();
            }
        }

        public static SteamVR_Action_Boolean my3Dplayer_Touchpad
        {
            get
            {
                return p_my3Dplayer_Touchpad.GetCopy<SteamVR_Action_Boolean>();
            }
        }

        public static SteamVR_Action_Vector2 my3Dplayer_TouchpadAxis
        {
            get
            {
                return p_my3Dplayer_TouchpadAxis.GetCopy<SteamVR_Action_Vector2>();
            }
        }

        public static SteamVR_Action_Boolean my3Dplayer_Grip
        {
            get
            {
                return p_my3Dplayer_Grip.GetCopy<SteamVR_Action_Boolean>();
            }
        }

        public static SteamVR_Action_Pose my3Dplayer_Pose
        {
            get
            {
                return p_my3Dplayer_Pose.GetCopy<SteamVR_Action_Pose>();
            }
        }

        public static SteamVR_Action_Skeleton my3Dplayer_SkeletonRightHand
        {
            get
            {
                return p_my3Dplayer_SkeletonRightHand.GetCopy<SteamVR_Action_Skeleton>();
            }
        }

        /// <summary>
        /// Publishes the 28 actions to SteamVR_Input in several views: one array of all actions,
        /// one of all inputs, one per value type, and one of inputs that are neither poses nor
        /// skeletons. Each element is read through a getter, so this relies on PreInitActions
        /// having assigned every field.
        /// </summary>
        private static void InitializeActionArrays()
        {
            // actions and actionsIn hold the same 28 entries in the same order, grouped by set:
            // default 13, platformer 2, buggy 4, mixedreality 1, my3Dplayer 8.
            SteamVR_Input.actions = new SteamVR_Action[] {
                    default_InteractUI,
                    default_Teleport,
                    default_GrabPinch,
                    default_GrabGrip,
                    default_Pose,
                    default_SkeletonLeftHand,
                    default_SkeletonRightHand,
                    default_Squeeze,
                    default_HeadsetOnHead,
                    default_SnapTurnLeft,
                    default_SnapTurnRight,
                    default_Menu,
                    default_Axis,
                    platformer_Move,
                    platformer_Jump,
                    buggy_Steering,
                    buggy_Throttle,
                    buggy_Brake,
                    buggy_Reset,
                    mixedreality_ExternalCamera,
                    my3Dplayer_Trigger,
                    my3Dplayer_Menu,
                    my3Dplayer_System,
                    my3Dplayer_Touchpad,
                    my3Dplayer_TouchpadAxis,
                    my3Dplayer_Grip,
                    my3Dplayer_Pose,
                    my3Dplayer_SkeletonRightHand};
            // Every path created in PreInitActions uses the /in/ segment, so this list matches
            // actions element for element.
            SteamVR_Input.actionsIn = new ISteamVR_Action_In[] {
                    default_InteractUI,
                    default_Teleport,
                    default_GrabPinch,
                    default_GrabGrip,
                    default_Pose,
                    default_SkeletonLeftHand,
                    default_SkeletonRightHand,
                    default_Squeeze,
                    default_HeadsetOnHead,
                    default_SnapTurnLeft,
                    default_SnapTurnRight,
                    default_Menu,
                    default_Axis,
                    platformer_Move,
                    platformer_Jump,
                    buggy_Steering,
                    buggy_Throttle,
                    buggy_Brake,
                    buggy_Reset,
                    mixedreality_ExternalCamera,
                    my3Dplayer_Trigger,
                    my3Dplayer_Menu,
                    my3Dplayer_System,
                    my3Dplayer_Touchpad,
                    my3Dplayer_TouchpadAxis,
                    my3Dplayer_Grip,
                    my3Dplayer_Pose,
                    my3Dplayer_SkeletonRightHand};
            // Zero-length arrays rather than null: no output or vibration action is defined, so
            // loops over these arrays simply do nothing.
            SteamVR_Input.actionsOut = new ISteamVR_Action_Out[0];
            SteamVR_Input.actionsVibration = new SteamVR_Action_Vibration[0];
            // The typed arrays split the 28 actions with each one in exactly one array: 3 pose +
            // 16 boolean + 2 single + 4 vector2 + 3 skeleton = 28.
            SteamVR_Input.actionsPose = new SteamVR_Action_Pose[] {
                    default_Pose,
                    mixedreality_ExternalCamera,
                    my3Dplayer_Pose};
            SteamVR_Input.actionsBoolean = new SteamVR_Action_Boolean[] {
                    default_InteractUI,
                    default_Teleport,
                    default_GrabPinch,
                    default_GrabGrip,
                    default_HeadsetOnHead,
                    default_SnapTurnLeft,
                    default_SnapTurnRight,
                    default_Menu,
                    platformer_Jump,
                    buggy_Brake,
                    buggy_Reset,
                    my3Dplayer_Trigger,
                    my3Dplayer_Menu,
                    my3Dplayer_System,
                    my3Dplayer_Touchpad,
                    my3Dplayer_Grip};
            SteamVR_Input.actionsSingle = new SteamVR_Action_Single[] {
                    default_Squeeze,
                    buggy_Throttle};
            SteamVR_Input.actionsVector2 = new SteamVR_Action_Vector2[] {
                    default_Axis,
                    platformer_Move,
                    buggy_Steering,
                    my3Dplayer_TouchpadAxis};
            // No Vector3 action is defined, so this array is empty rather than null.
            SteamVR_Input.actionsVector3 = new SteamVR_Action_Vector3[0];
            SteamVR_Input.actionsSkeleton = new SteamVR_Action_Skeleton[] {
                    default_SkeletonLeftHand,
                    default_SkeletonRightHand,
                    my3Dplayer_SkeletonRightHand};
            // All inputs except the 3 pose and 3 skeleton actions, so 28 - 6 = 22 entries, in the
            // same relative order as actionsIn.
            SteamVR_Input.actionsNonPoseNonSkeletonIn = new ISteamVR_Action_In[] {
                    default_InteractUI,
                    default_Teleport,
                    default_GrabPinch,
                    default_GrabGrip,
                    default_Squeeze,
                    default_HeadsetOnHead,
                    default_SnapTurnLeft,
                    default_SnapTurnRight,
                    default_Menu,
                    default_Axis,
                    platformer_Move,
                    platformer_Jump,
                    buggy_Steering,
                    buggy_Throttle,
                    buggy_Brake,
                    buggy_Reset,
                    my3Dplayer_Trigger,
                    my3Dplayer_Menu,
                    my3Dplayer_System,
                    my3Dplayer_Touchpad,
                    my3Dplayer_TouchpadAxis,
                    my3Dplayer_Grip};
        }

        /// <summary>
        /// Creates each action object from its full path. Every path has the form
        /// /actions/&lt;set&gt;/in/&lt;name&gt;, and the generic argument fixes the action class
        /// that the getters later ask GetCopy for.
        /// </summary>
        private static void PreInitActions()
        {

            p_default_InteractUI = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/InteractUI");

            p_default_Teleport = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/Teleport");

            p_default_GrabPinch = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/GrabPinch");

            p_default_GrabGrip = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/GrabGrip");

            p_default_Pose = SteamVR_Action.Create<SteamVR_Action_Pose>("/actions/default/in/Pose");

            p_default_SkeletonLeftHand = SteamVR_Action.Create<SteamVR_Action_Skeleton>("/actions/default/in/SkeletonLeftHand");

            p_default_SkeletonRightHand = SteamVR_Action.Create<SteamVR_Action_Skeleton>("/actions/default/in/SkeletonRightHand");

            p_default_Squeeze = SteamVR_Action.Create<SteamVR_Action_Single>("/actions/default/in/Squeeze");

            p_default_HeadsetOnHead = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/HeadsetOnHead");

            p_default_SnapTurnLeft = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/SnapTurnLeft");

            p_default_SnapTurnRight = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/SnapTurnRight");

            p_default_Menu = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/default/in/Menu");

            p_default_Axis = SteamVR_Action.Create<SteamVR_Action_Vector2>("/actions/default/in/Axis");

            // From here on, the paths belong to the other four sets, following the same form.
            p_platformer_Move = SteamVR_Action.Create<SteamVR_Action_Vector2>("/actions/platformer/in/Move");

            p_platformer_Jump = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/platformer/in/Jump");

            p_buggy_Steering = SteamVR_Action.Create<SteamVR_Action_Vector2>("/actions/buggy/in/Steering");

            p_buggy_Throttle = SteamVR_Action.Create<SteamVR_Action_Single>("/actions/buggy/in/Throttle");

            p_buggy_Brake = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/buggy/in/Brake");

            p_buggy_Reset = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/buggy/in/Reset");

            p_mixedreality_ExternalCamera = SteamVR_Action.Create<SteamVR_Action_Pose>("/actions/mixedreality/in/ExternalCamera");

            p_my3Dplayer_Trigger = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/my3Dplayer/in/Trigger");

            p_my3Dplayer_Menu = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/my3Dplayer/in/Menu");

            p_my3Dplayer_System = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/my3Dplayer/in/System");

            p_my3Dplayer_Touchpad = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/my3Dplayer/in/Touchpad");

            p_my3Dplayer_TouchpadAxis = SteamVR_Action.Create<SteamVR_Action_Vector2>("/actions/my3Dplayer/in/TouchpadAxis");

            p_my3Dplayer_Grip = SteamVR_Action.Create<SteamVR_Action_Boolean>("/actions/my3Dplayer/in/Grip");

            p_my3Dplayer_Pose = SteamVR_Action.Create<SteamVR_Action_Pose>("/actions/my3Dplayer/in/Pose");

            p_my3Dplayer_SkeletonRightHand = SteamVR_Action.Create<SteamVR_Action_Skeleton>("/actions/my3Dplayer/in/SkeletonRightHand");
        }
    }
}
