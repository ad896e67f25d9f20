/*
 * Converts characters to integer codes through a static lookup table.
 */
#pragma warning disable 1591

	internal partial class CharCodeMap3: CharTableBase {
		private static readonly ushort[] codes;
		/// <summary>
		/// The char's numeric value is the index, so chars past the table's end throw.
		/// </summary>
		public int GetCode(char a) { return  (int) codes[a];}

	}

#pragma warning restore 1591
