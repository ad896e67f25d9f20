/*
 * Defines a BarcodeException subtype whose two constructors pass the message, and optionally an
 * inner exception, straight to the base class.
 */
using System;

namespace Bytescout.BarCode
{
	public class BarcodeProfileException : BarcodeException
	{
		public BarcodeProfileException(string message)
			: base(message)
		{
		}

		public BarcodeProfileException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
