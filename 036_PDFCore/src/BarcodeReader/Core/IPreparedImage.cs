/*
 * Disposable image that exposes width, height, the backing Bitmap, one row of bytes at a time, and
 * a Clone method.
 */
namespace BarcodeReader.Core
{
    using System;
    using System.Drawing;

    internal interface IPreparedImage : IDisposable 
    {
        int Width { get; }
        int Height { get; }
        Bitmap Bitmap { get; }
        byte[] GetRow(int y);
        IPreparedImage Clone();
    }
}
