/*
 * Opaque 20-byte native block; only its size and layout are declared.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct NativeIntBlockA
{
    private Int32 data;

}
