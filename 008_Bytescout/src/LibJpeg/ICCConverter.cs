/*
 * Converts colours between two ICC profiles by calling the Windows colour management library
 * (mscms.dll) through P/Invoke. Each conversion copies or pins the profile bytes so native code
 * can read them, opens both profiles from memory, builds a colour transform from a logical colour
 * space header, translates the pixels, then deletes the transform and closes the profiles before
 * it releases the memory. ConvertCMYKROW works on one row of CMYK samples using the profiles
 * passed to the constructor, while Convert and Convert2 translate a whole encoded image in place
 * and return it as BMP bytes. The static header built in the type initializer is shared by
 * ConvertCMYKROW and Convert.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace LibJpeg
{
	public class ICCConverter
	{
		private const uint PROFILE_FILENAME = 1u;
		private const uint PROFILE_READ = 1u;
		private const uint PROFILE_MEMBUFFER = 2u;
		private const uint INTENT_ABSOLUTE_COLORIMETRIC = 3u;
		private const uint FILE_SHARE_READ = 1u;
		private const uint FILE_SHARE_WRITE = 2u;
		private const uint OPEN_EXISTING = 3u;
		private const uint ENABLE_GAMUT_CHECKING = 65536u;
		private const uint USE_RELATIVE_COLORIMETRIC = 131072u;
		private const uint FAST_TRANSLATE = 262144u;
		private const int LCS_SIGNATURE = 1347637059;

		/// <summary>
		/// Pixel layouts for TranslateBitmapBits; Convert and Convert2 pass BM_BGRTRIPLETS for both
		/// the source and the destination.
		/// </summary>
		internal enum BMFORMAT
		{
			BM_x555RGB = 0,
			BM_x555XYZ = 257,
			BM_x555Yxy = 258,
			BM_x555Lab = 259,
			BM_x555G3CH = 260,
			BM_RGBTRIPLETS = 2,
			BM_BGRTRIPLETS = 4,
			BM_XYZTRIPLETS = 513,
			BM_YxyTRIPLETS = 514,
			BM_LabTRIPLETS = 515,
			BM_G3CHTRIPLETS = 516,
			BM_5CHANNEL = 517,
			BM_6CHANNEL = 518,
			BM_7CHANNEL = 519,
			BM_8CHANNEL = 520,
			BM_GRAY = 521,
			BM_xRGBQUADS = 8,
			BM_xBGRQUADS = 16,
			BM_xG3CHQUADS = 772,
			BM_KYMCQUADS = 773,
			BM_CMYKQUADS = 32,
			BM_10b_RGB = 9,
			BM_10b_XYZ = 1025,
			BM_10b_Yxy = 1026,
			BM_10b_Lab = 1027,
			BM_10b_G3CH = 1028,
			BM_NAMED_INDEX = 1029,
			BM_16b_RGB = 10,
			BM_16b_XYZ = 1281,
			BM_16b_Yxy = 1282,
			BM_16b_Lab = 1283,
			BM_16b_G3CH = 1284,
			BM_16b_GRAY = 1285,
			BM_565RGB = 1,
			BM_32b_scRGB = 1537,
			BM_32b_scARGB = 1538,
			BM_S2DOT13FIXED_scRGB = 1539,
			BM_S2DOT13FIXED_scARGB = 1540
		}
		public struct CIEXYZ
		{
			private int ciexyx;

			private int ciexyy;

			private int ciexyz;
		}
		public struct CIEXYZTRIPLE
		{
			public ICCConverter.CIEXYZ ciexyzRed;

			public ICCConverter.CIEXYZ ciexyzGreen;

			public ICCConverter.CIEXYZ ciexyBlue;
		}
		/// <summary>
		/// Describes a profile for OpenColorProfile; every caller sets dwType to 2
		/// (PROFILE_MEMBUFFER), so pProfileData must point at the profile bytes and cbDataSize must
		/// give their length.
		/// </summary>
		public struct tagPROFILE
		{
			public int dwType;

			public IntPtr pProfileData;

			public int cbDataSize;
		}
		internal enum COLORTYPE
		{
			COLOR_GRAY = 1,
			COLOR_RGB,
			COLOR_XYZ,
			COLOR_Yxy,
			COLOR_Lab,
			COLOR_3_CHANNEL,
			COLOR_CMYK,
			COLOR_5_CHANNEL,
			COLOR_6_CHANNEL,
			COLOR_7_CHANNEL,
			COLOR_8_CHANNEL,
			COLOR_NAMED
		}
		/// <summary>
		/// Logical colour space header passed by ref to CreateColorTransform; the Unicode charset
		/// and the fixed 260-character filename set its marshalled size, which becomes lcsSize.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct HPROFILE
		{
			public uint lcsSignature;

			public uint lcsVersion;

			public uint lcsSize;

			public int lcsCSType;

			public int lcsIntent;

			public int lcsGammaRed;

			public int lcsGammaGreen;

			public int lcsGammaBlue;

			public ICCConverter.CIEXYZTRIPLE lcsEndpoints;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string lcsFilename;
		}
		/// <summary>
		/// Progress callback type for TranslateBitmapBits; the callers pass null.
		/// </summary>
		public delegate bool ICMProgressProcCallback(int ulMax, int ulCurrent, int ulCallbackData);
		private struct RGB
		{
			public ushort r, g, b;
		}
		internal enum GamutMappingIntent
		{
			LCS_GM_ABS_COLORIMETRIC = 8,
			LCS_GM_BUSINESS = 1,
			LCS_GM_GRAPHICS = 2,
			LCS_GM_IMAGES = 4
		}
		internal enum LogicalColorSpace
		{
			LCS_CALIBRATED_RGB = 0,
			LCS_WINDOWS_COLOR_SPACE = 1466527264,
			LCS_sRGB = 1934772034
		}
		private struct CMYK
		{
			public ushort c, m, y, k;
		}

		/// <summary>
		/// The two TranslateColors overloads differ only in whether the colour types are passed as
		/// the COLORTYPE enum or as plain ints.
		/// </summary>
		[DllImport("mscms.dll", SetLastError = true)]
		private static extern bool TranslateColors(IntPtr hColorTransform, IntPtr paInputColors, uint nColors, ICCConverter.COLORTYPE ctInput, IntPtr paOutputColors, ICCConverter.COLORTYPE ctOutput);
		[DllImport("mscms.dll", SetLastError = true)]
		private static extern bool TranslateColors(IntPtr hColorTransform, IntPtr paInputColors, uint nColors, int input, IntPtr paOutputColors, int output);
		[DllImport("mscms.dll", SetLastError = true)]
		private static extern IntPtr OpenColorProfile(ref ICCConverter.tagPROFILE pProfile, uint dwDesiredAccess, uint dwShareMode, uint dwCreationMode);
		[DllImport("mscms.dll", SetLastError = true)]
		private static extern bool TranslateBitmapBits(IntPtr hColorTransform, IntPtr pSrcBits, ICCConverter.BMFORMAT bmInput, int dwWidth, int dwHeight, int dwInputStride, IntPtr pDestBits, ICCConverter.BMFORMAT bmOutput, int dwOutputStride, ICCConverter.ICMProgressProcCallback pfnCallback, int ulCallbackData);
		[DllImport("mscms.dll", SetLastError = true)]
		private static extern bool CloseColorProfile(IntPtr hProfile);
		[DllImport("mscms.dll", SetLastError = true)]
		private static extern bool DeleteColorTransform(IntPtr hColorTransform);
		[DllImport("mscms.dll", SetLastError = true)]
		private static extern IntPtr CreateColorTransform(ref ICCConverter.HPROFILE pHeader, IntPtr hTargetColorSpace, IntPtr hDeviceLink, uint dwFlags);

		/// <summary>
		/// Shared, read-only after the type initializer runs, and passed by ref to
		/// CreateColorTransform in ConvertCMYKROW and Convert.
		/// </summary>
		private static ICCConverter.HPROFILE profileHeader;

		private byte[] imageProfile;

		private byte[] monitorProfile;

		/// <summary>
		/// Only stores the references; the arrays are read on every call to ConvertCMYKROW, so
		/// changing them afterwards changes later conversions.
		/// </summary>
		public ICCConverter(byte[] from, byte[] to)
		{
			this.imageProfile = from;
			this.monitorProfile = to;
		}

		static ICCConverter()
		{
			ICCConverter.profileHeader = default(ICCConverter.HPROFILE);
			// The signature equals LCS_SIGNATURE, the intent equals LCS_GM_IMAGES and the colour
			// space type equals LCS_sRGB.
			ICCConverter.profileHeader.lcsSignature = 1347637059u;
			ICCConverter.profileHeader.lcsIntent = 4;
			ICCConverter.profileHeader.lcsCSType = 1934772034;
			ICCConverter.profileHeader.lcsVersion = 1024u;
			// lcsSize is measured on the marshalled layout, including the 260-character filename
			// buffer, not on the managed struct.
			ICCConverter.profileHeader.lcsSize = (uint)Marshal.SizeOf(ICCConverter.profileHeader);
		}

		/// <summary>
		/// Expects four bytes per sample in ba (at least samples * 4 bytes) and returns three bytes
		/// per sample; the native profiles and the transform are built again on every call.
		/// </summary>
		public byte[] ConvertCMYKROW(byte[] ba, int samples)
		{
			// Each colour entry sent to or returned by TranslateColors takes 8 bytes here: four
			// 16-bit channels for CMYK.
			byte[] a = new byte[samples * 8];
			byte[] cmyk = new byte[samples * 8];
			// Each input byte is inverted and written to the odd byte of its 16-bit channel, which
			// is the high byte in little-endian order, so 0 becomes 0xFF00 (65280) and 255 becomes
			// 0; the even low bytes stay zero.
			for (int i = 0; i < samples; i++)
			{
				cmyk[i * 8 + 1] = (byte)(255 - ba[i * 4]);
				cmyk[i * 8 + 3] = (byte)(255 - ba[i * 4 + 1]);
				cmyk[i * 8 + 5] = (byte)(255 - ba[i * 4 + 2]);
				cmyk[i * 8 + 7] = (byte)(255 - ba[i * 4 + 3]);
			}
			ICCConverter.tagPROFILE monitorProfileInfo;
			monitorProfileInfo.dwType = 2;
			IntPtr monitorProfileData = Marshal.AllocHGlobal(this.monitorProfile.Length);
			Marshal.Copy(this.monitorProfile, 0, monitorProfileData, this.monitorProfile.Length);
			monitorProfileInfo.pProfileData = monitorProfileData;
			monitorProfileInfo.cbDataSize = this.monitorProfile.Length;
			// The arguments 1, 1 and 3 match PROFILE_READ, FILE_SHARE_READ and OPEN_EXISTING; the
			// unmanaged copy of the profile must stay allocated until the handle is closed.
			IntPtr monitorProfileHandle = ICCConverter.OpenColorProfile(ref monitorProfileInfo, 1u, 1u, 3u);
			ICCConverter.tagPROFILE imageProfileInfo;
			imageProfileInfo.dwType = 2;
			IntPtr imageProfileData = Marshal.AllocHGlobal(this.imageProfile.Length);
			Marshal.Copy(this.imageProfile, 0, imageProfileData, this.imageProfile.Length);
			imageProfileInfo.pProfileData = imageProfileData;
			imageProfileInfo.cbDataSize = this.imageProfile.Length;
			IntPtr imageProfileHandle = ICCConverter.OpenColorProfile(ref imageProfileInfo, 1u, 1u, 3u);
			// The monitor profile goes in the target colour space slot and the image profile in
			// the device link slot; 131075 is USE_RELATIVE_COLORIMETRIC (131072) plus 3.
			IntPtr transform = ICCConverter.CreateColorTransform(ref ICCConverter.profileHeader, monitorProfileHandle, imageProfileHandle, 131075u);
			IntPtr cmykBuffer = Marshal.AllocHGlobal(cmyk.Length);
			IntPtr rgbBuffer = Marshal.AllocHGlobal(a.Length);
			Marshal.Copy(cmyk, 0, cmykBuffer, cmyk.Length);
			// Translates samples colour entries from COLOR_CMYK to COLOR_RGB between the two
			// unmanaged buffers, which are copied back and freed right after.
			ICCConverter.TranslateColors(transform, cmykBuffer, (uint)samples, ICCConverter.COLORTYPE.COLOR_CMYK, rgbBuffer, ICCConverter.COLORTYPE.COLOR_RGB);
			Marshal.Copy(rgbBuffer, a, 0, a.Length);
			Marshal.FreeHGlobal(cmykBuffer);
			Marshal.FreeHGlobal(rgbBuffer);
			byte[] rgb = new byte[samples * 3];
			// Takes the high byte of the third, second and first 16-bit output words, in that
			// order, so each output triplet holds them reversed; for sample 1 these are a[13],
			// a[11] and a[9].
			for (int i = 0; i < samples; i++)
			{
				rgb[i * 3] = a[i * 8 + 5];
				rgb[i * 3 + 1] = a[i * 8 + 3];
				rgb[i * 3 + 2] = a[i * 8 + 1];
			}
			// The transform is deleted and the profiles are closed before their unmanaged copies
			// are freed, because the handles may still use that memory.
			ICCConverter.DeleteColorTransform(transform);
			ICCConverter.CloseColorProfile(monitorProfileHandle);
			ICCConverter.CloseColorProfile(imageProfileHandle);
			Marshal.FreeHGlobal(monitorProfileData);
			Marshal.FreeHGlobal(imageProfileData);
			return rgb;
		}

		/// <summary>
		/// Decodes imageFile with GDI+, converts its pixels in place and returns the result encoded
		/// as a BMP, whatever the input format was.
		/// </summary>
		public static byte[] Convert(byte[] imageFile, byte[] fromProfile, byte[] toProfile)
		{
			ICCConverter.tagPROFILE toProfileInfo;
			toProfileInfo.dwType = 2;
			// Pinning keeps the garbage collector from moving the arrays while mscms reads them,
			// and the pins are freed only after the profiles are closed.
			GCHandle toProfilePin = GCHandle.Alloc(toProfile, GCHandleType.Pinned);
			toProfileInfo.pProfileData = toProfilePin.AddrOfPinnedObject();
			toProfileInfo.cbDataSize = toProfile.Length;
			IntPtr toProfileHandle = ICCConverter.OpenColorProfile(ref toProfileInfo, 1u, 1u, 3u);
			ICCConverter.tagPROFILE fromProfileInfo;
			fromProfileInfo.dwType = 2;
			GCHandle fromProfilePin = GCHandle.Alloc(fromProfile, GCHandleType.Pinned);
			fromProfileInfo.pProfileData = fromProfilePin.AddrOfPinnedObject();
			fromProfileInfo.cbDataSize = fromProfile.Length;
			IntPtr fromProfileHandle = ICCConverter.OpenColorProfile(ref fromProfileInfo, 1u, 1u, 3u);
			// Only the target profile handle and flags of 3 are given, with no device link; a zero
			// handle skips to the error path below.
			IntPtr transform = ICCConverter.CreateColorTransform(ref ICCConverter.profileHeader, toProfileHandle, IntPtr.Zero, 3u);
			if (!(transform == IntPtr.Zero))
			{
				// The decoded bitmap is copied into a new Bitmap so the source can be disposed and
				// the copy can be locked for writing.
				Bitmap bitmap = (Bitmap)Bitmap.FromStream(new MemoryStream(imageFile), false, false);
				Bitmap converted = new Bitmap(bitmap);
				bitmap.Dispose();
				// Locking as Format24bppRgb gives three bytes per pixel stored B, G, R, which is
				// why BM_BGRTRIPLETS is used; Stride can include row padding, so a width of 10
				// gives 30 pixel bytes and a stride of 32.
				BitmapData bitmapData = converted.LockBits(new Rectangle(0, 0, converted.Width, converted.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
				// Source and destination are the same Scan0 with the same stride, so the pixels
				// are rewritten in place inside the locked buffer.
				ICCConverter.TranslateBitmapBits(transform, bitmapData.Scan0, ICCConverter.BMFORMAT.BM_BGRTRIPLETS, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bitmapData.Scan0, ICCConverter.BMFORMAT.BM_BGRTRIPLETS, bitmapData.Stride, null, 0);
				converted.UnlockBits(bitmapData);
				MemoryStream memoryStream = new MemoryStream();
				converted.Save(memoryStream, ImageFormat.Bmp);
				ICCConverter.DeleteColorTransform(transform);
				ICCConverter.CloseColorProfile(toProfileHandle);
				ICCConverter.CloseColorProfile(fromProfileHandle);
				fromProfilePin.Free();
				toProfilePin.Free();
				return memoryStream.ToArray();
			}
			// SetLastError = true on the imports is what makes the error code from
			// CreateColorTransform readable here.
			int lastWin32Error = Marshal.GetLastWin32Error();
			throw new Exception("Profile conversion error code:" + lastWin32Error);
		}

		/// <summary>
		/// Follows the same steps as Convert, but builds its own header on each call and passes the
		/// source profile handle in the device link slot of CreateColorTransform.
		/// </summary>
		public static byte[] Convert2(byte[] imageFile, byte[] fromProfile, byte[] toProfile)
		{
			ICCConverter.HPROFILE header = default(ICCConverter.HPROFILE);
			header.lcsSignature = 1347637059u;
			header.lcsIntent = 4;
			header.lcsCSType = 1934772034;
			header.lcsVersion = 1024u;
			header.lcsSize = (uint)Marshal.SizeOf(header);
			ICCConverter.tagPROFILE toProfileInfo;
			toProfileInfo.dwType = 2;
			GCHandle toProfilePin = GCHandle.Alloc(toProfile, GCHandleType.Pinned);
			toProfileInfo.pProfileData = toProfilePin.AddrOfPinnedObject();
			toProfileInfo.cbDataSize = toProfile.Length;
			IntPtr toProfileHandle = ICCConverter.OpenColorProfile(ref toProfileInfo, 1u, 1u, 3u);
			ICCConverter.tagPROFILE fromProfileInfo;
			fromProfileInfo.dwType = 2;
			GCHandle fromProfilePin = GCHandle.Alloc(fromProfile, GCHandleType.Pinned);
			fromProfileInfo.pProfileData = fromProfilePin.AddrOfPinnedObject();
			fromProfileInfo.cbDataSize = fromProfile.Length;
			IntPtr fromProfileHandle = ICCConverter.OpenColorProfile(ref fromProfileInfo, 1u, 1u, 3u);
			// The header is a local, so calls to Convert2 share no state; a zero transform goes to
			// the error path below.
			IntPtr transform = ICCConverter.CreateColorTransform(ref header, toProfileHandle, fromProfileHandle, 3u);
			if (!(transform == IntPtr.Zero))
			{
				Bitmap bitmap = (Bitmap)Bitmap.FromStream(new MemoryStream(imageFile), false, false);
				Bitmap converted = new Bitmap(bitmap);
				bitmap.Dispose();
				BitmapData bitmapData = converted.LockBits(new Rectangle(0, 0, converted.Width, converted.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
				ICCConverter.TranslateBitmapBits(transform, bitmapData.Scan0, ICCConverter.BMFORMAT.BM_BGRTRIPLETS, bitmapData.Width, bitmapData.Height, bitmapData.Stride, bitmapData.Scan0, ICCConverter.BMFORMAT.BM_BGRTRIPLETS, bitmapData.Stride, null, 0);
				converted.UnlockBits(bitmapData);
				MemoryStream memoryStream = new MemoryStream();
				converted.Save(memoryStream, ImageFormat.Bmp);
				// Here a profile is closed before the transform is deleted, but the pinned arrays
				// are still freed last.
				ICCConverter.CloseColorProfile(toProfileHandle);
				ICCConverter.DeleteColorTransform(transform);
				ICCConverter.CloseColorProfile(fromProfileHandle);
				fromProfilePin.Free();
				toProfilePin.Free();
				return memoryStream.ToArray();
			}
			int lastWin32Error = Marshal.GetLastWin32Error();
			throw new Exception("Profile conversion error code:" + lastWin32Error);
		}
	}
}
