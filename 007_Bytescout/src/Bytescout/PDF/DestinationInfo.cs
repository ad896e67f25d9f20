using System;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// The destination information 
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct DestinationInfo
	{
		/// <summary>
		/// The destination type
		/// </summary>
		public DestinationType Type;
		/// <summary>
		/// The page index
		/// </summary>
		public int PageIndex;
		/// <summary>
		/// These four coordinates have no documented meaning here; the destination Type decides how
		/// they are used.
		/// </summary>
		public double a;
		public double b;
		public double c;
		public double d;
	}
}
