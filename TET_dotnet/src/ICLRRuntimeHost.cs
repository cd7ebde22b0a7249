/*
 * Opaque 8-byte native block laid out sequentially, with no readable members.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ICLRRuntimeHost
{
    private Int64 data;

}
