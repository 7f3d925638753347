using System.Runtime.InteropServices;

/// <summary>
/// The block that the host hands the filter. Offsets are fixed, whatever the pointer size;
/// SettingsForm reads and writes Iterations and Alternating through their byte offsets.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
public unsafe struct filtersettings
{
	[FieldOffset(0)] public byte* SourceData;
	[FieldOffset(8)] public byte* DestinationData;
	[FieldOffset(16)] public int Width;
	[FieldOffset(20)] public int Height;
	[FieldOffset(24)] public int Stride;
	[FieldOffset(28)] public int PixelSize;
	// n < 0: |n| erosions, n > 0: n dilations, 0: a copy.
	[FieldOffset(76)] public int Iterations;
	// 1: each of the |n| steps is a pair of passes, the one that the sign names first.
	[FieldOffset(80)] public int Alternating;
}
