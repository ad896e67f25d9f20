/*
 * Holds a native engine handle and lends it, through GetPtr, to the wrappers it creates. The atom
 * methods convert strings to and from numeric atoms by calling Module1, with each input string
 * marshalled as an ANSI HGlobal copy that is freed in finally. AddDocument, AddImage and
 * AddPDFDataStream simply construct the matching wrapper with this engine as its first argument.
 * GetHardwareID hands off to LicenseInfo.Machine, and Destroy suppresses finalization before
 * calling Dispose(false).
 */
using System;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	public partial class PDFDocEngine : IDisposable
	{
		/// <summary>
		/// Native engine handle sent with every Module1 call here and given to child wrappers by
		/// GetPtr.
		/// </summary>
		private unsafe void* m_lpPDFDocEngine;

		private bool m_disposed;

		~PDFDocEngine()
		{
			Dispose(false);
		}

		public virtual void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		internal unsafe void* GetPtr()
		{
			return this.m_lpPDFDocEngine;
		}

		public unsafe uint StringToAtom(string Str)
		{
			uint result;
			System.IntPtr ptr = Marshal.StringToHGlobalAnsi(Str);
			try
			{
				// The ANSI copy is valid only until the finally block frees it.
				result = Module1.PDFDocEngine_StringToAtom(this.m_lpPDFDocEngine, (sbyte*)ptr.ToPointer());
			}
			finally
			{
				Marshal.FreeHGlobal((System.IntPtr)ptr);
			}
			return result;
		}

		public unsafe string AtomToString(uint Atom)
		{
			string result = null;
			void* star = Module1.PDFDocEngine_AtomToString(this.m_lpPDFDocEngine, Atom);
			// Characters up to the terminating zero are copied into a new managed string.
			result = new string((sbyte*)star);
			return result;
		}

		/// <summary>
		/// The boolean crosses the native boundary as a single byte.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool AtomExistsForString(string Str)
		{
			bool result;
			System.IntPtr ptr = Marshal.StringToHGlobalAnsi(Str);
			try
			{
				result = Module1.PDFDocEngine_AtomExistsForString(this.m_lpPDFDocEngine, (sbyte*)ptr.ToPointer());
			}
			finally
			{
				Marshal.FreeHGlobal((System.IntPtr)ptr);
			}
			return result;
		}

		public Document AddDocument(PDFDataStream AStream)
		{
			PDFDocEngine engine = null;
			PDFDataStream stream = null;
			engine = this;
			stream = AStream;
			// The same stream object is passed on, not a copy of it.
			Document document = new Document(engine, stream);
			return document;
		}

		public Document AddDocument()
		{
			PDFDocEngine engine = null;
			engine = this;
			Document document = new Document(engine);
			return document;
		}

		public unsafe Image AddImage(HBITMAP__* BitmapHandle)
		{
			PDFDocEngine engine = null;
			engine = this;
			HBITMAP__* handle = BitmapHandle;
			Image image = new Image(engine, handle);
			return image;
		}

		/// <summary>
		/// BufferSize and Index are passed separately from the array, so the array's own length is
		/// not checked against BufferSize here.
		/// </summary>
		public Image AddImage(byte[] Buffer, uint BufferSize, uint Index)
		{
			PDFDocEngine engine = null;
			byte[] buffer = null;
			uint bufferSize = BufferSize;
			uint index = Index;
			engine = this;
			buffer = Buffer;
			Image image = new Image(engine, buffer, bufferSize, index);
			return image;
		}

		public Image AddImage(PDFDataStream AStream, uint Index)
		{
			PDFDocEngine engine = null;
			PDFDataStream stream = null;
			uint index = Index;
			engine = this;
			stream = AStream;
			Image image = new Image(engine, stream, index);
			return image;
		}

		public Image AddImage(string FileName, uint Index)
		{
			PDFDocEngine engine = null;
			string fileName = FileName;
			uint index = Index;
			engine = this;
			Image image = new Image(engine, fileName, index);
			return image;
		}

		public Image AddImage(uint Width, uint Height, ColorBitDepth Depth, ColorSpaceType Space)
		{
			PDFDocEngine engine = null;
			uint width = Width;
			uint height = Height;
			ColorBitDepth colorBitDepth = Depth;
			ColorSpaceType colorSpaceType = Space;
			engine = this;
			Image image = new Image(engine, width, height, colorBitDepth, colorSpaceType);
			return image;
		}

		public PDFDataStream AddPDFDataStream()
		{
			PDFDocEngine engine = null;
			engine = this;
			// Same as calling new PDFDataStream(this), which creates an empty native stream.
			PDFDataStream pdfDataStream = new PDFDataStream(engine);
			return pdfDataStream;
		}

		public string GetHardwareID()
		{
			return LicenseInfo.Machine.GetHardwareID();
		}

		public void Destroy()
		{
			GC.SuppressFinalize(this);
			Dispose(false);
		}
	}
}
