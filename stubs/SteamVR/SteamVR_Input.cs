// Stand-in for the SteamVR runtime (Valve.VR): SteamVR_Input, the registry that the generated SteamVR_Actions fills,
// and the runtime start (the generated SteamVR_Actions.PreInitialize is found by name and run once) with the device watcher.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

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

		static readonly Dictionary<string, SteamVR_ActionSet> _setsByPath = new Dictionary<string, SteamVR_ActionSet>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, SteamVR_Action> _actionsByPath = new Dictionary<string, SteamVR_Action>(StringComparer.OrdinalIgnoreCase);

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

		public static void PreinitializeActionSetDictionaries()
		{
			_setsByPath.Clear();
			if (actionSets == null) return;
			foreach (SteamVR_ActionSet set in actionSets)
			{
				if (set != null && set.GetPath() != null) _setsByPath[set.GetPath()] = set;
			}
		}

		public static void PreinitializeActionDictionaries()
		{
			_actionsByPath.Clear();
			if (actions == null) return;
			foreach (SteamVR_Action action in actions)
			{
				if (action != null && action.GetPath() != null) _actionsByPath[action.GetPath()] = action;
			}
		}

		// Gives each set the actions under its path ("/actions/<set>/in/<name>").
		public static void PreinitializeFinishActionSets()
		{
			foreach (KeyValuePair<string, SteamVR_ActionSet> pair in _setsByPath)
			{
				List<SteamVR_Action> list = new List<SteamVR_Action>();
				foreach (KeyValuePair<string, SteamVR_Action> a in _actionsByPath)
				{
					if (a.Key.StartsWith(pair.Key + "/", StringComparison.OrdinalIgnoreCase))
					{
						a.Value.actionSet = pair.Value;
						list.Add(a.Value);
					}
				}
				pair.Value.actions = list.ToArray();
			}
		}
	}
}
