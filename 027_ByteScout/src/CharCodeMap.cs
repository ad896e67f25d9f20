internal partial class CharCodeMap : CharMapBase {
	private static readonly ushort[] codeTable;
	public int GetCode(char character) {
		// Indexes by the char's UTF-16 value; characters past the table's end throw
		// IndexOutOfRangeException.
		return codeTable[(int)character];
	}
}
