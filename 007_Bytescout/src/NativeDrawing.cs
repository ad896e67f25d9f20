/*
 * Holds HRESULT status codes and P/Invoke declarations for the user32 and gdi32 calls that get and
 * release device contexts, select and delete GDI objects, set text and background colors and draw
 * text, plus a RECT-shaped struct for passing rectangles.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

internal static class NativeDrawing
{
   // HRESULT codes

   internal const uint Success = 0x00;

   internal const uint Aborted = 0x8000_4004;

   internal const uint AccessDenied = 0x8007_0005;

   internal const uint Failed = 0x8000_4005;

   internal const uint InvalidHandle = 0x8007_0006;

   internal const uint InvalidArgument = 0x8007_0057;

   internal const uint NoInterface = 0x8000_4002;

   internal const uint NotImplemented = 0x8000_4001;

   internal const uint OutOfMemory = 0x8007_000E;

   internal const uint NullPointer = 0x8000_4003;

   internal const uint Unexpected = 0x8000_FFFF;

   internal const uint Pending = 0x8000_000A;

   internal const uint DispatchError = 0x8004_0200;

   /// <summary>
   /// A non-zero value that is still not an error, since an HRESULT signals failure only through
   /// its top bit, which this value leaves clear.
   /// </summary>
   internal const uint FalseResult = 1;

   internal const int One = 1;

   internal const int Four = 4;

   internal const int ThirtyTwo = 32;

   [DllImport("user32.dll")]
   internal static extern IntPtr GetDC(IntPtr windowHandle);

   [DllImport("user32.dll")]
   internal static extern bool ReleaseDC(IntPtr windowHandle, IntPtr deviceContext);

   [DllImport("user32.dll", CharSet = CharSet.Unicode)]
   internal static extern uint DrawText(IntPtr deviceContext, string text, int length, ref NativeRect rect, int format);

   [DllImport("gdi32.dll")]
   internal static extern IntPtr SelectObject(IntPtr deviceContext, IntPtr graphicsObject);

   [DllImport("gdi32.dll")]
   internal static extern bool DeleteObject(IntPtr graphicsObject);

   [DllImport("gdi32.dll", SetLastError = true)]
   internal static extern IntPtr CreateCompatibleDC(IntPtr deviceContext);

   [DllImport("gdi32.dll")]
   internal static extern int SetTextColor(IntPtr deviceContext, int color);

   [DllImport("gdi32.dll")]
   internal static extern int SetBkColor(IntPtr deviceContext, int color);

   /// <summary>
   /// The field order matches the Win32 RECT, so the struct can go by ref to DrawText; Right and
   /// Bottom are edges, not sizes.
   /// </summary>
   public struct NativeRect
   {
      public int Left;
      public int Top;
      public int Right;
      public int Bottom;

      /// <summary>
      /// For example, Rectangle(10, 20, 30, 40) gives Left 10, Top 20, Right 40 and Bottom 60,
      /// because Right and Bottom add the width and height to the origin.
      /// </summary>
      public NativeRect(Rectangle rectangle)
      {
         Left = rectangle.Left;
         Top = rectangle.Top;
         Right = rectangle.Right;
         Bottom = rectangle.Bottom;
      }
   }
}
