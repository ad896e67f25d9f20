/*
 * Defines a serializable exception derived from SystemException, with constructors for no
 * arguments, a message, a message plus inner exception, and deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace PDFCore.Interop
{
	[Serializable]
	internal class LoadLibraryException : SystemException
	{
		public LoadLibraryException() { }
		public LoadLibraryException(String message) : base(message) { }
		public LoadLibraryException(String message, System.Exception innerException) : base(message, innerException) { }
		protected LoadLibraryException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
