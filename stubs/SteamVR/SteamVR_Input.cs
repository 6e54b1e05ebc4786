// Stand-in for the SteamVR runtime (Valve.VR): SteamVR_Input, the registry that the generated SteamVR_Actions fills (nothing reads it headless),
// and the runtime start (the generated SteamVR_Actions.PreInitialize is found by name and run once).
using System;
using System.Reflection;

namespace Valve.VR
{
	public static class SteamVR_Input
	{
		public static SteamVR_ActionSet[] actionSets;
		public static SteamVR_Action[] actions;
		public static ISteamVR_Action_In[] actionsIn;
		public static ISteamVR_Action_Out[] actionsOut;
		public static SteamVR_Action_Vibration[] actionsVibration;
		public static SteamVR_Action_Pose[] actionsPose;
		public static SteamVR_Action_Boolean[] actionsBoolean;
		public static SteamVR_Action_Single[] actionsSingle;
		public static SteamVR_Action_Vector2[] actionsVector2;
		public static SteamVR_Action_Vector3[] actionsVector3;
		public static SteamVR_Action_Skeleton[] actionsSkeleton;
		public static ISteamVR_Action_In[] actionsNonPoseNonSkeletonIn;

		public static bool initialized { get; private set; }

		// Runs the generated SteamVR_Actions.PreInitialize once (it lives in the scripts' assembly, so it is looked up by name).
		public static void Initialize()
		{
			if (initialized) return;
			initialized = true;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType("Valve.VR.SteamVR_Actions", false);
				MethodInfo preInitialize = type?.GetMethod("PreInitialize", BindingFlags.Public | BindingFlags.Static);
				if (preInitialize != null)
				{
					preInitialize.Invoke(null, null);
					return;
				}
			}
		}

		// The registry is filled by the generated code; headless nothing looks an action or a set up by its path.
		public static void PreinitializeActionSetDictionaries()
		{
		}

		public static void PreinitializeActionDictionaries()
		{
		}

		public static void PreinitializeFinishActionSets()
		{
		}
	}
}
