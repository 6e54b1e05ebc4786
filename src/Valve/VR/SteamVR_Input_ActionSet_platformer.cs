/*
 * Exposes the platformer set's two actions, a two-component Move and a boolean Jump, by forwarding
 * to static SteamVR_Actions getters that need PreInitialize to have run.
 */
namespace Valve.VR
{
    using UnityEngine;


    public class SteamVR_Input_ActionSet_platformer : SteamVR_ActionSet
    {

        public virtual SteamVR_Action_Vector2 Move
        {
            get
            {
                return SteamVR_Actions.platformer_Move;
            }
        }

        public virtual SteamVR_Action_Boolean Jump
        {
            get
            {
                return SteamVR_Actions.platformer_Jump;
            }
        }
    }
}
