using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// 12-byte native block. colorspaceid reads its first 32-bit field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
[UnsafeValueType]
internal struct TET_color_info
{
    private Int32 data;

}
