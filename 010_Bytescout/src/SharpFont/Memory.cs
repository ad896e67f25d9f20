/*
 * Delegate that native code calls through a cdecl pointer, passing a NativeReference<Memory> and a
 * size and returning an IntPtr.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using SharpFont.Internal;

namespace SharpFont
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate IntPtr AllocFunc(NativeReference<Memory> memory, IntPtr size);
}
