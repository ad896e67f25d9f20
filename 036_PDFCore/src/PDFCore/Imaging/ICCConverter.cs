/*
 * Converts single CMYK colors to RGB through the LittleCMS library, choosing the 32-bit or 64-bit
 * native DLL from IntPtr.Size on every call. The constructor opens an embedded CMYK profile and an
 * sRGB profile and builds one 8-bit CMYK-to-RGB transform. ConvertCMYKToRGB then runs that shared
 * transform on one pixel at a time. The finalizer releases the native handles.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Drawing;

namespace PDFCore.Imaging
{
	internal class ICCConverter
	{
		/// <summary>
		/// Rendering intents. The constructor passes a literal 0 to the transform, which this enum
		/// names Perceptual.
		/// </summary>
		public enum Intent
		{
			Perceptual = 0,
			RelativeColorimetric = 1,
			Saturation = 2,
			AbsoluteColorimetric = 3
		}
		/// <summary>
		/// Pixel layouts in the LittleCMS bit encoding: the color space is shifted to bit 16, the
		/// channel count to bit 3, and bytes per channel sit in the low bits. Optional flags mark
		/// extra channel (bit 7), swapped order (bit 10), byte-swapped 16-bit values (bit 11),
		/// planar layout (bit 12) and floating point (bit 22).
		/// </summary>
		public enum Format : uint
		{
		/// <summary>
		/// Example: (4&lt;&lt;16)|(3&lt;&lt;3)|1 = 262144 + 24 + 1 = 262169, three channels of one
		/// byte each.
		/// </summary>
		Rgb8      = (((4)<<16)|((3)<<3)|(1)),
		Rgba8     = (((4)<<16)|((3)<<3)|(1)|((1)<<7)),
		Rgba8Planar = (Rgba8 | ((1) << 12)),
		Gbr8      = (((4)<<16)|((3)<<3)|(1)|((1)<<10)),
		Rgb16     = (((4)<<16)|((3)<<3)|(2)),
		Rgb16Planar = (Rgb16 | ((1)<<12)),
		Rgba16    = (((4)<<16)|((3)<<3)|(2)|((1)<<7)),
		Rgba16se = 264436,
		Rgb16se  = (((4)<<16)|((3)<<3)|(2)|((1)<<11)),

		Lab8      = (((10)<<16)|((3)<<3)|(1)),
		Lab16     = (((10)<<16)|((3)<<3)|(2)),
		Xyz16     = (((9)<<16)|((4)<<3)|(2)),
		Yxy16     = (((14)<<16)|((3)<<3)|(2)),

		// CMYK
		Cmyk8     = ( ((6)<<16)|((4)<<3)|(1)),

		/// <summary>
		/// The 4 in the byte field together with the bit 22 float flag gives 4-byte floats; RgbDBL
		/// uses 0 in that field.
		/// </summary>
		RgbFLT    = (((4)<<16)|((3)<<3)|(4)|((1)<<22)), //4456476

		RgbDBL    = (((4)<<16)|((3)<<3)|(0)|((1)<<22)), //4456472

		}

		/// <summary>
		/// Native profile and transform handles, wrapped in HandleRef with this instance so the
		/// object stays alive during native calls.
		/// </summary>
		HandleRef InputProfile;
		HandleRef OutputProfile;
		HandleRef Transform;

		public ICCConverter()
		{
			// Checks that the LittleCMS library is available before any native call is made.
			ExternalDLLs.isLCMSAvailable();

			// The CMYK profile is read from a manifest resource whose name is prefixed with the
			// executing assembly's name.
			InputProfile = LoadProfile(Assembly.GetExecutingAssembly().GetName().Name + ".USWebCoatedSWOP.icc", this);

			IntPtr _OutProfile = (IntPtr.Size == 8 ? CmsCreateSRGBProfile64() : CmsCreateSRGBProfile());
			OutputProfile = new HandleRef(this, _OutProfile);

			// Input is four 8-bit CMYK bytes per pixel and output is three 8-bit RGB bytes, with
			// intent 0 and no flags.
			IntPtr _Transform = (IntPtr.Size == 8 ? CmsCreateTransform64(InputProfile, Format.Cmyk8, OutputProfile, Format.Rgb8, 0, 0x0000) : CmsCreateTransform(InputProfile, Format.Cmyk8, OutputProfile, Format.Rgb8, 0, 0x0000));

			Transform = new HandleRef(this, _Transform);
		}

		/// <summary>
		/// Deletes the transform before closing the two profiles it was built from.
		/// </summary>
		~ICCConverter()
		{
			if (IntPtr.Size == 8)
			{
				CmsDeleteTransform64(Transform);
				CmsCloseProfile64(OutputProfile);
				CmsCloseProfile64(InputProfile);
			}
			else
			{
				CmsDeleteTransform(Transform);
				CmsCloseProfile(OutputProfile);
				CmsCloseProfile(InputProfile);
			}
		}
		/// <summary>
		/// Reads the whole resource into unmanaged memory, opens a profile from it, then frees the
		/// buffer.
		/// </summary>
		public static HandleRef LoadProfile(string name, object wrapper)
		{
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
			{
				byte[] data = new byte[stream.Length];

				stream.Read(data, 0, (int)stream.Length);

				IntPtr Buffer = Marshal.AllocHGlobal(data.Length);
				Marshal.Copy(data, 0, Buffer, data.Length);
				IntPtr _Profile = (IntPtr.Size == 8 ? CmsOpenProfileFromMem64(Buffer, (uint)data.Length) : CmsOpenProfileFromMem(Buffer, (uint)data.Length));
				Marshal.FreeHGlobal(Buffer);

				return new HandleRef(wrapper, _Profile);
			}
		}
		/// <summary>
		/// Same as the resource overload, but reads from a caller-supplied stream that it leaves
		/// open.
		/// </summary>
		public static HandleRef LoadProfile(System.IO.Stream stream, object wrapper)
		{
			byte[] data = new byte[stream.Length];

			stream.Read(data, 0, (int)stream.Length);

			IntPtr Buffer = Marshal.AllocHGlobal(data.Length);
			Marshal.Copy(data, 0, Buffer, data.Length);
			IntPtr _Profile = (IntPtr.Size == 8 ? CmsOpenProfileFromMem64(Buffer, (uint)data.Length) : CmsOpenProfileFromMem(Buffer, (uint)data.Length));
			Marshal.FreeHGlobal(Buffer);

			return new HandleRef(wrapper, _Profile);
		}
		/// <summary>
		/// Converts one CMYK pixel and returns a new 3-byte array in R, G, B order.
		/// </summary>
		public byte[] ConvertCMYKToRGB(byte C, byte M, byte Y, byte K)
		{
			byte[] CMYK = new byte[4];
			CMYK[0] = C;
			CMYK[1] = M;
			CMYK[2] = Y;
			CMYK[3] = K;
			IntPtr ptr = Marshal.AllocHGlobal(CMYK.Length);

			Marshal.Copy(CMYK, 0, ptr, CMYK.Length);

			byte[] RGB = new byte[3];
			IntPtr ptr2 = Marshal.AllocHGlobal(RGB.Length);

			// The zeroed RGB array is copied into the unmanaged output buffer before the transform
			// fills it.
			Marshal.Copy(RGB, 0, ptr2, RGB.Length);
			if (IntPtr.Size == 8)
			{
				// The final argument 1 is the pixel count, so the transform reads 4 bytes and
				// writes 3.
				CmsDoTransform64(Transform, ptr, ptr2, 1);
			}
			else
			{
				CmsDoTransform(Transform, ptr, ptr2, 1);
			}
			// Results are copied back to managed memory before both unmanaged buffers are freed.
			Marshal.Copy(ptr2, RGB, 0, RGB.Length);
			Marshal.FreeHGlobal(ptr);
			Marshal.FreeHGlobal(ptr2);
			return RGB;
		}

		/// <summary>
		/// Entry points for 32-bit processes.
		/// </summary>
		[DllImport("lcms2.dll", EntryPoint = "cmsCreate_sRGBProfile")]
		static extern IntPtr CmsCreateSRGBProfile();
		[DllImport("lcms2.dll", EntryPoint = "cmsOpenProfileFromFile")]
		static extern IntPtr CmsOpenProfileFromFile(string ICCProfile, string sAccess);
		[DllImport("lcms2.dll", EntryPoint = "cmsOpenProfileFromMem")]
		static extern IntPtr CmsOpenProfileFromMem(IntPtr data, uint length);
		[DllImport("lcms2.dll", EntryPoint = "cmsCreateTransform")]
		static extern IntPtr CmsCreateTransform(HandleRef Input, Format InputFormat, HandleRef Output, Format OutputFormat, int Intent, uint dwFlags);
		[DllImport("lcms2.dll", EntryPoint = "cmsDoTransform")]
		static extern void CmsDoTransform(HandleRef hTransform, IntPtr InputBuffer, IntPtr OutputBuffer, uint size);
		[DllImport("lcms2.dll", EntryPoint = "cmsDeleteTransform")]
		static extern void CmsDeleteTransform(HandleRef hTransform);
		[DllImport("lcms2.dll", EntryPoint = "cmsCloseProfile")]
		static extern int CmsCloseProfile(HandleRef hprofile);

		/// <summary>
		/// The same entry points from the 64-bit library, used when IntPtr.Size is 8.
		/// </summary>
		[DllImport("lcms264.dll", EntryPoint = "cmsCreate_sRGBProfile")]
		static extern IntPtr CmsCreateSRGBProfile64();
		[DllImport("lcms264.dll", EntryPoint = "cmsOpenProfileFromFile")]
		static extern IntPtr CmsOpenProfileFromFile64(string ICCProfile, string sAccess);
		[DllImport("lcms264.dll", EntryPoint = "cmsOpenProfileFromMem")]
		static extern IntPtr CmsOpenProfileFromMem64(IntPtr data, uint length);
		[DllImport("lcms264.dll", EntryPoint = "cmsCreateTransform")]
		static extern IntPtr CmsCreateTransform64(HandleRef Input, Format InputFormat, HandleRef Output, Format OutputFormat, int Intent, uint dwFlags);
		[DllImport("lcms264.dll", EntryPoint = "cmsDoTransform")]
		static extern void CmsDoTransform64(HandleRef hTransform, IntPtr InputBuffer, IntPtr OutputBuffer, uint size);
		[DllImport("lcms264.dll", EntryPoint = "cmsDeleteTransform")]
		static extern void CmsDeleteTransform64(HandleRef hTransform);
		[DllImport("lcms264.dll", EntryPoint = "cmsCloseProfile")]
		static extern int CmsCloseProfile64(HandleRef hprofile);
	}
}
