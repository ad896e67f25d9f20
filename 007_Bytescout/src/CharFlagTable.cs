internal partial class CharFlagTable : ICharClassifier {
	private static readonly ushort[] charFlags;
	public int GetCharWidth(char b) {
		// The char's code unit is the array index, and the ushort entry widens to int.
		return charFlags[b];
	}
}
