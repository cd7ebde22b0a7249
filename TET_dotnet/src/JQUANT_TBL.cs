/*
 * Opaque 130-byte native block, marked as holding an array that may overflow.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 130)]
[NativeCppClass]
[UnsafeValueType]
internal struct JQUANT_TBL
{
    private Int16 data;

}
