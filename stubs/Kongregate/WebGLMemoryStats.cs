// Stand-in for the WebGL memory statistics plug-in (Kongregate.WebGLMemoryStats): the used memory is the managed heap of this process.
using System;

namespace Kongregate
{
	public static class WebGLMemoryStats
	{
		// Bytes in use.
		public static uint GetUsedMemorySize()
		{
			return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false));
		}
	}
}
