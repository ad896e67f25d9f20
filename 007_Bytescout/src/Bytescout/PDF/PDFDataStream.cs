/*
 * Wraps a native data-stream handle and forwards position, size, read, write, copy and close
 * requests to Module1 functions. The constructors get that handle in one of four ways: from a byte
 * array copied into a buffer from coreNewMem, from a file path passed as an ANSI string, as a new
 * empty stream, or by adopting a pointer that already exists. ReadBuffer and WriteBuffer move data
 * through a temporary native buffer that is freed in a finally block. Dispose, the finalizer and
 * Destroy all end in Dispose(bool), which drops the engine reference and deletes the kept buffer.
 */
using System;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	public class PDFDataStream : IDisposable
	{
		~PDFDataStream()
		{
			Dispose(false);
		}


		public virtual void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The flag is never read, so both paths do the same work; m_disposed turns every call
		/// after the first into a no-op.
		/// </summary>
		protected unsafe virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposeManagedResources)
		{
			if (this.m_disposed == false)
			{
				this.m_lpEngine = null;
				if (this.m_lpTempMemory != null)
				{
					// Releasing the byte-array copy only here keeps it alive for as long as the
					// native stream may read it.
					Module1.coreDeleteMem(this.m_lpTempMemory);
				}
				this.m_disposed = true;
			}
		}

		internal unsafe void *GetPtr()
		{
			return this.m_lpPDFDataStream;
		}

		public unsafe PDFDataStream(PDFDocEngine Library, byte[] Source, int Length)
		{
			this.m_disposed = false;
			this.m_lpEngine = Library;
			// Source must hold at least Length bytes, or Marshal.Copy throws after the native
			// buffer is already allocated.
			byte* mem = (byte*)Module1.coreNewMem((uint)Length);
			this.m_lpTempMemory = mem;
			System.IntPtr dest = (System.IntPtr)this.m_lpTempMemory;
			Marshal.Copy(Source, 0, dest, Length);
			this.m_lpPDFDataStream = Module1.PDFDataStream_New(Library.GetPtr(), this.m_lpTempMemory, (uint)Length);
		}

		public unsafe PDFDataStream(PDFDocEngine Library, string FileName, FileOpenMode Mode)
		{
			this.m_disposed = false;
			this.m_lpEngine = Library;
			this.m_lpTempMemory = null;
			// The name is converted to the ANSI code page, and FreeHGlobal in the finally block
			// frees it even if the native open throws.
			sbyte* ansiName = (sbyte*)(void*)Marshal.StringToHGlobalAnsi(FileName);
			try
			{
				this.m_lpPDFDataStream = Module1.PDFDataStream_NewFromFile(Library.GetPtr(), ansiName, (int)Mode);
			}
			finally
			{
				Marshal.FreeHGlobal((System.IntPtr)(void*)ansiName);
			}
		}

		public unsafe PDFDataStream(PDFDocEngine Library)
		{
			this.m_disposed = false;
			this.m_lpEngine = Library;
			this.m_lpPDFDataStream = Module1.PDFDataStream_New(Library.GetPtr(), 0u);
			this.m_lpTempMemory = null;
		}

		/// <summary>
		/// Adopts a handle made elsewhere, with no engine and no owned buffer, so Dispose has
		/// nothing to delete for it.
		/// </summary>
		internal unsafe PDFDataStream(void* Ptr)
		{
			this.m_disposed = false;
			this.m_lpEngine = null;
			this.m_lpTempMemory = null;
			this.m_lpPDFDataStream = Ptr;
		}

		public unsafe int Position
		{
			get
			{
				long position = Module1.PDFDataStream_GetPosition(this.m_lpPDFDataStream);
				// The long is narrowed unchecked, so positions above int.MaxValue wrap to negative
				// numbers.
				int result = (int)position;
				return result;
			}
			set
			{
				// A negative value becomes a large unsigned one; for example, -1 is passed as
				// 4294967295.
				Module1.PDFDataStream_SetPosition(this.m_lpPDFDataStream, (uint)value);
			}
		}

		public unsafe int Size
		{
			get
			{
				long size = Module1.PDFDataStream_GetSize(this.m_lpPDFDataStream);
				int result = (int)size;
				return result;
			}
			set
			{
				Module1.PDFDataStream_SetSize(this.m_lpPDFDataStream, (uint)value);
			}
		}

		public unsafe void Clear()
		{
			Module1.PDFDataStream_Clear(this.m_lpPDFDataStream, 0u);
		}

		public unsafe void Close()
		{
			Module1.PDFDataStream_Close(this.m_lpPDFDataStream);
		}

		public unsafe void CopyTo(PDFDataStream TargetStream)
		{
			Module1.PDFDataStream_CopyTo(this.m_lpPDFDataStream, TargetStream.GetPtr());
		}

		public unsafe int ReadBuffer(byte[] Buffer, int Count)
		{
			// The temporary buffer holds Count bytes and is deleted in finally, even if the native
			// read throws.
			byte* mem = (byte*)Module1.coreNewMem((uint)Count);
			int result;
			try
			{
				long read = Module1.PDFDataStream_ReadBuffer(this.m_lpPDFDataStream, (void*)mem, (uint)Count);
				result = (int)read;
				System.IntPtr source = (System.IntPtr)((void*)mem);
				// All Count bytes are copied whatever the returned count is, so Buffer must be at
				// least Count long.
				Marshal.Copy(source, Buffer, 0, Count);
			}
			finally
			{
				Module1.coreDeleteMem((void*)mem);
			}
			return result;
		}

		public unsafe int WriteBuffer(byte[] Buffer, int Count)
		{
			int result;
			byte* mem = (byte*)Module1.coreNewMem((uint)Count);
			try
			{
				System.IntPtr intPtr = (System.IntPtr)((void*)mem);
				Marshal.Copy(Buffer, 0, intPtr, Count);
				long written = Module1.PDFDataStream_WriteBuffer(this.m_lpPDFDataStream, (void*)mem, (uint)Count);
				result = (int)written;
			}
			finally
			{
				Module1.coreDeleteMem((void*)mem);
			}
			return result;
		}

		public unsafe int ReadChar()
		{
			long character = Module1.PDFDataStream_ReadChar(this.m_lpPDFDataStream);
			int result = (int)character;
			return result;
		}

		public unsafe int ReadChar2()
		{
			long character = Module1.PDFDataStream_ReadChar2(this.m_lpPDFDataStream);
			int result = (int)character;
			return result;
		}

		public unsafe int WriteChar(sbyte Character)
		{
			long written = Module1.PDFDataStream_WriteChar(this.m_lpPDFDataStream, Character);
			int result = (int)written;
			return result;
		}

		public void Destroy()
		{
			// Finalization is suppressed first, so the object cannot be disposed a second time by
			// the finalizer.
			GC.SuppressFinalize(this);
			Dispose(false);
		}

		/// <summary>
		/// Native handle passed to every Module1 call, and handed out through GetPtr so that CopyTo
		/// can use it as a target.
		/// </summary>
		private unsafe void *m_lpPDFDataStream;

		private PDFDocEngine m_lpEngine;

		/// <summary>
		/// Non-null only for the byte-array constructor, which owns it until disposal.
		/// </summary>
		private unsafe byte *m_lpTempMemory;

		private bool m_disposed;
	}
}
