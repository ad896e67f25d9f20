internal partial class CharCodeTable : CharMapBase {
	private static readonly ushort[] codes;
	public int GetCharCode(char c) {
		// Indexes by the char's UTF-16 value; a value past the array's end throws
		// IndexOutOfRangeException.
		return codes[c];
	}
}
