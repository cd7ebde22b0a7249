/*
 * Opaque 12-byte native block; only its size and layout are declared.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct NativeIntBlockB
{
    private Int32 data;

}
