/*
 * Exposes the mixedreality set's single pose action by forwarding to the static SteamVR_Actions
 * getter, which needs PreInitialize to have run.
 */
namespace Valve.VR
{
    using UnityEngine;


    public class SteamVR_Input_ActionSet_mixedreality : SteamVR_ActionSet
    {
        public virtual SteamVR_Action_Pose ExternalCamera
        {
            get
            {
                return SteamVR_Actions.mixedreality_ExternalCamera;
            }
        }
    }
}
