/*
 * Exposes the four actions of the buggy set as instance properties, each forwarding to the
 * matching static getter on SteamVR_Actions, so they return usable values only after
 * SteamVR_Actions.PreInitialize has run.
 */
namespace Valve.VR
{
    using UnityEngine;

    
    public class SteamVR_Input_ActionSet_buggy : SteamVR_ActionSet
    {

        /// <summary>
        /// Reads shared static state, so every instance returns the same action; being virtual, a
        /// subclass could return another one.
        /// </summary>
        public virtual SteamVR_Action_Vector2 Steering
        {
            get
            {
                return SteamVR_Actions.buggy_Steering;
            }
        }

        public virtual SteamVR_Action_Single Throttle
        {
            get
            {
                return SteamVR_Actions.buggy_Throttle;
            }
        }

        public virtual SteamVR_Action_Boolean Brake
        {
            get
            {
                return SteamVR_Actions.buggy_Brake;
            }
        }

        public virtual SteamVR_Action_Boolean Reset
        {
            get
            {
                return SteamVR_Actions.buggy_Reset;
            }
        }
    }
}
