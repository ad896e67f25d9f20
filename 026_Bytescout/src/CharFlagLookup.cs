/*
 * Returns a character's flag bits from one static table shared by every instance.
 */
using System.Drawing.Drawing2D; 
 
internal partial class CharFlagLookup : CharTableBase {
		private static readonly ushort[] charFlags;

		public int GetCharFlags(char c) {
			// Indexes by the char's code; codes past the table's length throw
			// IndexOutOfRangeException.
			return charFlags[(int)c];
		}
}
