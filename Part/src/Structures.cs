using System.Runtime.InteropServices;

// The settings structures that the host program passes by pointer. They have no fields: Module1
// reads and writes them by byte offset.

/// <summary>
/// Doubles at offsets 0 to 160 and ints at offsets 168 to 312.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 316)]
internal struct SG8002
{
}

/// <summary>
/// Model, pin settings and slave address as ints from offset 40, the four output frequencies and
/// the reference frequency as doubles from 312, the status byte at 356 and the 32-byte memory at
/// 389.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 424)]
internal struct SG8500
{
}

/// <summary>
/// Output frequency at 16, the memory images from 112, the order code at 240, the CSEL at 528,
/// the error text at 1024 and the settings as ints from 1944.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 2068)]
internal struct SG8101
{
}

/// <summary>
/// Four ints: Build, Major, Minor, Revision.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct DNVersion
{
}
