/// <summary>
/// Describes one cross-reference entry by offset, generation and type character, plus a number that
/// stays -1 until assigned and a Marked flag. An 'n' entry whose generation exceeds 65535 is stored
/// as 'f'. EntryKind maps 'f' to 0, 'c' to 2 and any other type to 1. Key returns (-1, -1) before a
/// number is set and uses generation 0 for 'c' entries. Equality compares only offset and
/// generation, while the copy constructor copies every field.
/// </summary>
internal class XrefEntry {
	private long offset;

	private int generation;

	private char type;

	public long Offset {
		get => offset;
		set => offset = value;
	}

	public int Generation {
		get => generation;
		set => generation = value;
	}

	public char Type {
		get => type;
		set => type = value;
	}

	public byte EntryKind {
		get {
			switch (type) {
				case 'f':
					return 0;
				case 'c':
					return 2;
				case 'n':
					break;
			}
			return 1;
		}
	}

	public int Number {
		get => number;
		set => number = value;
	}

	public bool Marked {
		get => marked;
		set => marked = value;
	}

	private int number = -1;

	private bool marked = false;

	public XrefEntry(long offset, int generation, char type) {
		Offset = offset;
		Generation = generation;
		if (generation > 65535 && type == 'n') {
			Type = 'f';
		} else {
			Type = type;
		}
	}

	public XrefEntry(XrefEntry other) {
		Number = other.Number;
		Offset = other.Offset;
		Generation = other.Generation;
		Type = other.Type;
		Marked = other.Marked;
	}

	public ObjectKey Key {
		get {
			if (!(number > -1)) {
				return new ObjectKey(-1, -1);
			}
			if (type == 'c') {
				return new ObjectKey(Number, 0);
			}
			return new ObjectKey(Number, Generation);
		}
	}

	public override int GetHashCode() {
		return (int) (Offset << 5 ^ Number ^ Generation);
	}

	public override bool Equals(object obj) {
		if (!(obj is XrefEntry)) {
			return false;
		}
		XrefEntry other = (XrefEntry) obj;
		return Offset == other.Offset && Generation == other.Generation;
	}

	public override string ToString() {
		return number.ToString() + " " + Offset.ToString();
	}
}
