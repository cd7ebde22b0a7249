/*
 * Opaque 400-byte native block whose pointer serves as the engine handle.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 400)]
[UnsafeValueType]
[NativeCppClass]
internal struct TET_s
{
    private Int64 data;

}
