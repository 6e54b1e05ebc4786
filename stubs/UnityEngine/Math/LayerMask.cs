// Stand-in for the Unity engine: LayerMask (layer bit masks and the project's layer names).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		private int m_Mask;

		// Unity's built-in layers plus the project's user layers (the project settings are not in the repository)
		private static readonly string[] s_Names = CreateNames();

		private static string[] CreateNames()
		{
			string[] names = new string[32];
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			names[8] = "VREnvironment";
			names[9] = "VRZonePoi";
			names[10] = "VRTP";
			return names;
		}

		public static implicit operator int(LayerMask mask) => mask.m_Mask;

		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (s_Names)
			{
				for (int i = 0; i < 32; i++)
				{
					if (s_Names[i] == layerName) return i;
				}
				// a layer the project names but the stand-in does not know yet: give it the next free user layer
				for (int i = 8; i < 32; i++)
				{
					if (s_Names[i] == null)
					{
						s_Names[i] = layerName;
						return i;
					}
				}
			}
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
