using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// The dictionary pair for custom SetInfo(...) method
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct DictionaryPair
	{
		/// <summary>
		/// The key
		/// </summary>
		public uint Key;
		/// <summary>
		/// The value
		/// </summary>
		public CosObjectBase Value;
	}
}
