/// <summary>
/// Identifies an object by number and generation. Equality compares both fields, and the hash
/// shifts the number left five bits before XORing in the generation.
/// </summary>
internal struct ObjectKey {
	public readonly int Number;

	public readonly int Generation;

	public ObjectKey(int number, int generation) {
		Number = number;
		Generation = generation;
	}

	public override int GetHashCode() {
		return Number << 5 ^ Generation;
	}

	public override bool Equals(object obj) {
		if (!(obj is ObjectKey)) {
			return false;
		}
		ObjectKey other = (ObjectKey) obj;
		return Number == other.Number && Generation == other.Generation;
	}
}
