/*
 * Opaque 56-byte block behind m_ii; imageid reads its first 32-bit field.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 56)]
[NativeCppClass]
[UnsafeValueType]
internal struct TET_image_info
{
    private Int64 data;

}
