using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

/// <summary>
/// Raw pointer view of pixel data. The data is either memory supplied by the caller or bits locked
/// from a Bitmap. Dispose unlocks a bitmap this class locked itself.
/// </summary>
internal class FastBitmap : IDisposable
{
	/// <summary>
	/// Gets the pointer to the first pixel of the bitmap pixel data
	/// </summary>
	private IntPtr handle;
	private Int32 width;
	private Int32 height;
	private Int32 stride;
	private System.Drawing.Imaging.PixelFormat pixelFormat;

	/// <summary>
	/// Gets the pointer to the first byte of the bitmap pixel data
	/// </summary>
	unsafe private Byte* scan0Pointer;
	unsafe public Byte* Scan0Pointer
	{
		get
		{
			return scan0Pointer;
		}
		private set
		{
			scan0Pointer = value;
		}
	}
	/// <summary>
	/// Gets the pointer to the first pixel of the bitmap pixel data, shifted by the channel offset
	/// </summary>
	unsafe private Byte* pixelPointer;
	unsafe public Byte* PixelPointer
	{
		get
		{
			return pixelPointer;
		}
		private set
		{
			pixelPointer = value;
		}
	}
	/// <summary>
	/// Gets the pointer to the end of the bitmap pixel data
	/// </summary>
	unsafe private Byte* endPointer;
	unsafe public Byte* EndPointer
	{
		get
		{
			return endPointer;
		}
		private set
		{
			endPointer = value;
		}
	}
	/// <summary>
	/// Get the number of bytes per pixel
	/// </summary>
	private Int32 bytesPerPixel;
	public Int32 BytesPerPixel
	{
		get
		{
			return bytesPerPixel;
		}
		private set
		{
			bytesPerPixel = value;
		}
	}

	public Int32 ChannelOffset
	{
		get
		{
			// This is 0 for 8bpp indexed and 1 for every other format. In 24bpp BGR data,
			// PixelPointer therefore starts at green.
			return (pixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed) ? 1 : 0;
		}
	}

	public global::System.IntPtr Handle
	{
		get
		{
			return handle;
		}
	}

	public global::System.Int32 Width
	{
		get
		{
			return width;
		}
	}

	public global::System.Int32 Height
	{
		get
		{
			return height;
		}
	}

	public global::System.Int32 Stride
	{
		get
		{
			return stride;
		}
	}

	public System.Drawing.Imaging.PixelFormat PixelFormat
	{
		get
		{
			return pixelFormat;
		}
	}

	private global::System.Drawing.Color defaultColor;

	public global::System.Drawing.Color DefaultColor
	{
		get
		{
			return defaultColor;
		}
		set
		{
			defaultColor = value;
		}
	}

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="pointer"></param>
	/// <param name="width"></param>
	/// <param name="height"></param>
	/// <param name="stride"></param>
	/// <param name="pixelFormat"></param>
	public FastBitmap(global::System.IntPtr pointer, global::System.Int32 width, global::System.Int32 height, global::System.Int32 stride, global::System.Drawing.Imaging.PixelFormat pixelFormat) {
		// The caller keeps the pointed-to memory alive for the whole life of this object.
		Initialize(pointer, width, height, stride, pixelFormat);
	}

	/// <summary>
	/// Constructor for locked bitmap data
	/// </summary>
	/// <param name="bitmapData"></param>
	public FastBitmap(global::System.Drawing.Imaging.BitmapData bitmapData) {
		Initialize(bitmapData.Scan0, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bitmapData.PixelFormat);
	}

	unsafe private void Initialize(IntPtr pointer, Int32 imageWidth, Int32 imageHeight, Int32 imageStride, System.Drawing.Imaging.PixelFormat format) {
		handle = pointer;
		width = imageWidth;
		height = imageHeight;
		stride = imageStride;
		pixelFormat = format;
		Scan0Pointer = (byte*)pointer.ToPointer();
		PixelPointer = (byte*)pointer.ToPointer() + ChannelOffset;
		// Points one byte past the last row. Stride 300 and height 100 give scan0 + 30000.
		EndPointer = (byte*)pointer.ToPointer() + imageStride * imageHeight;
		// Bits per pixel are divided by 8: 24 bits give 3 and 32 give 4. Formats under 8 bits give
		// 0.
		BytesPerPixel = global::System.Drawing.Image.GetPixelFormatSize(format) / Int32.Parse("8");
	}

	private global::System.Drawing.Imaging.BitmapData lockedData;

    private global::System.Drawing.Bitmap lockedBitmap;

	/// <summary>
	/// Constructor for a bitmap
	/// </summary>
	/// <param name="sourceBitmap"></param>
	/// <param name="accessMode"></param>
	public FastBitmap(global::System.Drawing.Bitmap sourceBitmap, global::System.Drawing.Imaging.ImageLockMode accessMode = global::System.Drawing.Imaging.ImageLockMode.ReadOnly) {
		// Locks in the bitmap's own format, so no conversion happens. The bits stay locked until
		// Dispose.
		lockedData = sourceBitmap.LockBits(new global::System.Drawing.Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height), accessMode, sourceBitmap.PixelFormat);
		lockedBitmap = sourceBitmap;
		Initialize(lockedData.Scan0, lockedData.Width, lockedData.Height, lockedData.Stride, lockedData.PixelFormat);
	}

	/// <summary>
	/// Destructor
	/// </summary>
	~FastBitmap()
	{
		// The finalizer passes false because lockedBitmap may already be finalized. UnlockBits is
		// only safe from Dispose().
		Dispose(false);
	}

	/// <summary>
	/// Clean memory
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	private Boolean ownsMemory;
	/// <summary>
	/// Unlock bitmap data and clean memory
	/// </summary>
	/// <param name="disposing"></param>
	protected virtual void Dispose(Boolean disposing) {
		if (disposing)
		{
			if (lockedData != null && lockedBitmap != null)
			{
				lockedBitmap.UnlockBits(lockedData);
				// Clearing both fields makes a second Dispose skip UnlockBits.
				lockedData = null;
				lockedBitmap = null;
			}
		}

		// Only memory flagged as owned is freed. It was not allocated by a Bitmap.
		if (ownsMemory && handle != IntPtr.Zero)
		{
			Marshal.FreeHGlobal(handle);
			GC.RemoveMemoryPressure(stride * height);
			handle = IntPtr.Zero;
		}
	}
}
