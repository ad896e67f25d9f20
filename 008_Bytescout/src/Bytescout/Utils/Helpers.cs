using System;
using System.Collections;

namespace Bytescout.Utils
{
	/// <summary>
	/// Small helpers of the extractor classes.
	/// </summary>
	internal static class Helpers
	{
		/// <summary>
		/// True when <paramref name="index"/> is a valid index of the list.
		/// </summary>
		internal static bool CheckBounds(ICollection list, int index)
		{
			return list != null && index >= 0 && index < list.Count;
		}
	}
}
