// Stand-in for the Unity engine: AudioListener (nothing is heard).
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
	}
}
