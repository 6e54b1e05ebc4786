// Stand-in for namespaces that the scripts only name in a `using` and never use (MadGoat ZipUtils,
// EasyUI PickerWheelUI, HTC Pointer3D, SYSAZA QRCodeGenerator, DifferenceReport3D).
// Each holds one internal placeholder type: a namespace with no type at all does not exist for another assembly.
// (Kongregate is used: see Kongregate/WebGLMemoryStats.cs.)

namespace Com.MadGoat.ZipUtils
{
	internal static class NamespacePlaceholder { }
}

namespace EasyUI.PickerWheelUI
{
	internal static class NamespacePlaceholder { }
}

namespace HTC.UnityPlugin.Pointer3D
{
	internal static class NamespacePlaceholder { }
}

namespace SYSAZA.QRCodeGenerator
{
	internal static class NamespacePlaceholder { }
}

namespace DifferenceReport3D
{
	internal static class NamespacePlaceholder { }
}
