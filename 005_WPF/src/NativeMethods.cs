using System;
using System.Runtime.InteropServices;

/// <summary>
/// Windows GDI calls of the control.
/// </summary>
internal static class NativeMethods
{
    [DllImport("gdi32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool DeleteObject(IntPtr hObject);
}
