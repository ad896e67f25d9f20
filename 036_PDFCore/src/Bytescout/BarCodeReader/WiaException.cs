using System;

namespace Bytescout.BarCodeReader
{
	/// <summary>
	/// WIA Exception object.
	/// </summary>
	public class WIAException : Exception
	{
		/// <summary>
		/// WIA Exception object.
		/// </summary>
		public WIAException()
			: base()
		{ }
		/// <summary>
		/// WIA Exception object.
		/// </summary>
		public WIAException(string message)
			: base(message)
		{ }

		/// <summary>
		/// WIA Exception object.
		/// </summary>
		public WIAException(string message, Exception innerException)
			: base(message, innerException)
		{ }
	}

	/// <summary>
	/// WIA Exception object.
	/// </summary>
	public class WIAExceptionWIA2IsNotAvailable : WIAException
	{
		/// <summary>
		/// WIA Exception object.
		/// </summary>
		public WIAExceptionWIA2IsNotAvailable()
			: base()
		{ }
	}

	/// <summary>
	/// WIA Exception object.
	/// </summary>
	public class WIAExceptionWIA1IsNotAvailable : WIAException
	{
		/// <summary>
		/// WIA Exception object.
		/// </summary>
		public WIAExceptionWIA1IsNotAvailable()
			: base()
		{ }
	}
}
