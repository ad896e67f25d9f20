/// <summary>
/// Pairs a ushort Index with an int Value, both mutable internal fields.
/// </summary>
internal class RecordIndexEntry {
	#region Vars

	internal ushort Index;
	internal int Value;

	#endregion

	#region Constructors

	internal RecordIndexEntry(ushort index, int value) {
		Index = index;
		Value = value;
	}

	#endregion
}
