/*
 * Opaque 88-byte native block behind m_gi; CharInfoId reads its first Int32.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 88)]
[NativeCppClass]
[UnsafeValueType]
internal struct TET_char_info
{
    private Int64 data;

}
