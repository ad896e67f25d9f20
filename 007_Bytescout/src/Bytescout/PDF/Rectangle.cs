using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// The rectangle structure
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Rectangle
	{
		/// <summary>
		/// Left coordinate
		/// </summary>
		public double Left;
		/// <summary>
		/// Top coordinate
		/// </summary>
		public double Top;
		/// <summary>
		/// Right coordinate
		/// </summary>
		public double Right;
		/// <summary>
		/// Bottom coordinate
		/// </summary>
		public double Bottom;
	}
}
