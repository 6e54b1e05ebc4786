// Stand-in for the Unity engine: GUIUtility (the system clipboard, kept in memory).
namespace UnityEngine
{
	public class GUIUtility
	{
		static string s_copyBuffer = "";

		public static string systemCopyBuffer
		{
			get => s_copyBuffer;
			set => s_copyBuffer = value ?? "";
		}
	}
}
