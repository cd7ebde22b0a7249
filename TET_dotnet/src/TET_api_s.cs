/*
 * Opaque 360-byte native block; only its size and sequential layout are declared.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 360)]
[NativeCppClass]
internal struct TET_api_s
{
    private Int64 data;

}
