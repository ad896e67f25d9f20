using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// The RGB color structure
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct RGBColor
	{
		/// <summary>
		/// Red Color
		/// </summary>
		public double R;
		/// <summary>
		/// Green Color
		/// </summary>
		public double G;
		/// <summary>
		/// Blue Color
		/// </summary>
		public double B;
	}
}
