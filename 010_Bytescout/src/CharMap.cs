internal partial class CharMap : CharLookupBase {
	private static readonly ushort[] values;
	/// <summary>
	/// Indexes the table by the char's code unit; codes past its end throw.
	/// </summary>
	public int GetCharValue(char c) {
		return values [c];
	}
	public CharMap() {
	}
}
