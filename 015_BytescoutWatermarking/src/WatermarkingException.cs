using System;

namespace Bytescout.Watermarking
{
	/// <summary>
	/// Exception thrown by the Watermarking library.
	/// </summary>
	public class WatermarkingException : Exception
	{
		/// <summary>
		/// Creates a new instance of the WatermarkingException class.
		/// </summary>
		public WatermarkingException()
			: base()
		{ }

		/// <summary>
		/// Creates a new instance of the WatermarkingException class.
		/// </summary>
		/// <param name="message">Message that describes the error.</param>
		public WatermarkingException(string message)
			: base(message)
		{ }

		/// <summary>
		/// Creates a new instance of the WatermarkingException class.
		/// </summary>
		/// <param name="message">Message that describes the error.</param>
		/// <param name="innerException">Exception that caused this exception. For example, ApplicationException.</param>
		public WatermarkingException(string message, Exception innerException)
			: base(message, innerException)
		{ }
	}
}
