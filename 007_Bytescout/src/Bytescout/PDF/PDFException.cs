/*
 * Base exception for the library, exposed to COM through an auto-dual class interface, with the
 * three standard Exception constructors.
 */
using System;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class PDFException : Exception
	{
		public PDFException()
		{
		}

		public PDFException(string message)
			: base(message)
		{
		}

		public PDFException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
