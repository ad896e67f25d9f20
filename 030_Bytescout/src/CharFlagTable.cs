internal partial class CharFlagTable : ICharClassifier {
	private static readonly ushort[] flagTable;
	public int GetCharWidth(char a) {
		// Looks up the width by the character's UTF-16 code value.
		return flagTable[(int)a];
	}
	public CharFlagTable() {
	}
}
