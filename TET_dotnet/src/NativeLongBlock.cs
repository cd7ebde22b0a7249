/*
 * Opaque 36-byte native block, marked as holding an array that may overflow.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeLongBlock
{
    private Int64 data;

}
