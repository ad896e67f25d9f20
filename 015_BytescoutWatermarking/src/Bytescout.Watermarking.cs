using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml.XPath;

namespace Bytescout.Watermarking
{
	/// <summary>
	/// This exception is thrown when the operation with the watermark/watermarking task cannot be performed
	/// due to some reason which could be the wrong parameters of the operation, 
	/// impossibility of execute the current file type watermarking
	/// </summary>
	public class WatermarkingException : Exception
	{
		public WatermarkingException()
		{
		}

		public WatermarkingException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Keeps the underlying failure as InnerException, so callers see the watermarking message
		/// and its cause together.
		/// </summary>
		public WatermarkingException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

	}
}
