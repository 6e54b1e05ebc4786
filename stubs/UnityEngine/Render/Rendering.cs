// Stand-in for the Unity engine: the UnityEngine.Rendering enums the scripts use.
using System;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1,
		TwoSided = 2,
		ShadowsOnly = 3
	}

	public enum AmbientMode
	{
		Skybox = 0,
		Trilight = 1,
		Flat = 3,
		Custom = 4
	}

	public enum DefaultReflectionMode
	{
		Skybox = 0,
		Custom = 1
	}

	public enum ReflectionProbeMode
	{
		Baked = 0,
		Realtime = 1,
		Custom = 2
	}

	public enum ReflectionProbeRefreshMode
	{
		OnAwake = 0,
		EveryFrame = 1,
		ViaScripting = 2
	}

	public enum CompareFunction
	{
		Disabled = 0,
		Never = 1,
		Less = 2,
		Equal = 3,
		LessEqual = 4,
		Greater = 5,
		NotEqual = 6,
		GreaterEqual = 7,
		Always = 8
	}

	public enum IndexFormat
	{
		UInt16 = 0,
		UInt32 = 1
	}
}
