/*
 * An empty, sequentially laid-out class that ScriptTextOut takes as its clip rectangle.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal class NativeRectPointer
{
}
