/*
 * Collects cross-reference entries in insertion order. It keeps parallel lists of entries and
 * object numbers, and keyIndex maps each ObjectKey to its list position. AddEntry stamps the
 * number on the entry and replaces any earlier entry with the same key in place. PrevOffset reads
 * /Prev or /Previous from the trailer. BuildXrefStream writes the entries as fixed-width binary
 * rows, adds /W, /Index, /Length and possibly /DecodeParms to the trailer, and returns the smaller
 * of two Flate-compressed encodings.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal class XrefTable {
	private Dictionary<ObjectKey, int> keyIndex;

	private List<int> numbers;

	private List<XrefEntry> entries;

	private PdfDictionary trailer;

	private long startOffset;

	private int size;

	private EntryKind format;

	/// <summary>
	/// -1 means "not read yet". An absent /Prev is not cached, so the trailer is read again on
	/// every call in that case.
	/// </summary>
	private int prevOffset = -1;

	private string label = null;

	public XrefTable(long startOffset) {
		StartOffset = startOffset;
		keyIndex = new Dictionary<ObjectKey, int>();
		entries = new List<XrefEntry>();
		numbers = new List<int>();
	}

	public Dictionary<ObjectKey, int> KeyIndex => keyIndex;

	public List<int> Numbers {
		get => numbers;

		set => numbers = value;
	}

	public List<XrefEntry> Entries {
		get => entries;

		set => entries = value;
	}

	public PdfDictionary Trailer {
		get => trailer;

		set => trailer = value;
	}

	public long StartOffset {
		get => startOffset;

		set => startOffset = value;
	}

	public int Size {
		get => size;

		set => size = value;
	}

	public int PrevOffset {
		get {
			if (prevOffset != -1) {
				return prevOffset;
			}
			string value = trailer["/Prev"];
			if (value == null) value = trailer["/Previous"];
			if (value == null) {
				return -1;
			}
			// int.Parse throws when the trailer value is not a plain integer.
			prevOffset = int.Parse(value);
			return prevOffset;
		}
	}

	public void AddEntry(int number, XrefEntry entry) {
		entry.Number = number;
		ObjectKey key = entry.Key;
		// A duplicate key keeps its original position, so entries and numbers stay aligned.
		if (keyIndex.ContainsKey(key)) {
			int index = keyIndex[key];
			entries[index] = entry;
			numbers[index] = number;
			return;
		}
		keyIndex.Add(entry.Key, entries.Count);
		entries.Add(entry);
		numbers.Add(number);
	}

	public string Label {
		get => label;

		set => label = value;
	}

	public EntryKind Format {
		get => format;
		set => format = value;
	}

	/// <summary>
	/// Requires at least one entry, because numbers[0] is read, and a non-null trailer.
	/// </summary>
	public MemoryStream BuildXrefStream() {
		byte[] widths = new byte[3];
		widths[0] = 1;
		long maxOffset = 0;
		int maxGeneration = 0;
		for (int position = 0; position < entries.Count; position++) {
			XrefEntry entry = entries[position];
			if (entry.Offset > maxOffset) maxOffset = entry.Offset;
			if (entry.Generation > maxGeneration) maxGeneration = entry.Generation;
		}
		// Byte width is ceil(log2(max + 1) / 8). For example, a maximum offset of 70000 gives log2
		// of about 16.1, so 3 bytes. If every generation is 0, log2(1) = 0, the width is 0 and the
		// generation column is omitted.
		widths[1] = (byte) Math.Ceiling(Math.Log(maxOffset + 1, 2) / 8);
		widths[2] = (byte) Math.Ceiling(Math.Log(maxGeneration + 1, 2) / 8);
		byte rowLength = (byte) (widths[0] + widths[1] + widths[2]);
		MemoryStream data = new MemoryStream();
		int previous = numbers[0];
		int count = 1;
		string index = previous.ToString();
		// Builds /Index as start/count pairs of consecutive numbers. For example, numbers 0, 1, 2,
		// 5, 6 give "0 3 5 2".
		for (int position = 0; position < entries.Count; position++) {
			XrefEntry entry = entries[position];
			int number = numbers[position];
			if (position > 0) {
				if (number - previous != 1) {
					index = index + " " + count.ToString() + " " + number.ToString();
					previous = number;
					count = 1;
				} else {
					count++;
					previous = number;
				}
			}
			byte[] kindBytes = new byte[(int) widths[0]];
			byte[] offsetBytes = new byte[(int) widths[1]];
			byte[] generationBytes = new byte[(int) widths[2]];
			kindBytes[0] = entry.EntryKind;
			// Each value is filled low byte first and then reversed into big-endian order. For
			// example, offset 0x012345 with width 3 becomes 01 23 45.
			uint generation = (uint) entry.Generation;
			for (int k = 0; k < generationBytes.Length; k++) {
				generationBytes[k] = (byte) (generation & 255);
				generation >>= 8;
			}
			Array.Reverse(generationBytes);
			uint offset = (uint) entry.Offset;
			for (int k = 0; k < offsetBytes.Length; k++) {
				offsetBytes[k] = (byte) (offset & 255);
				offset >>= 8;
			}
			Array.Reverse(offsetBytes);
			data.Write(kindBytes, 0, kindBytes.Length);
			data.Write(offsetBytes, 0, offsetBytes.Length);
			data.Write(generationBytes, 0, generationBytes.Length);
		}
		index = index + " " + count.ToString();
		trailer.Add("/W", "[" + widths[0].ToString() + " " + widths[1].ToString() + " " + widths[2].ToString() + "]");
		if (index.IndexOf(' ') > 0) {
			trailer.Add("/Index", "[" + index + "]");
		}
		// Compresses two candidates, one with the Up predictor over rows of rowLength bytes and
		// one without. /DecodeParms with Predictor 12 is added only when the predicted version is
		// smaller.
		MemoryStream predicted = PdfRewriter.ApplyUpPredictor(data.ToArray(), rowLength);
		MemoryStream compressed = new MemoryStream();
		FlateCompressor compressor = new FlateCompressor(compressed, 6);
		compressor.Write(predicted.ToArray(), 0, (int) predicted.Length);
		compressor.jww();
		predicted = compressed;
		compressed = new MemoryStream();
		compressor = new FlateCompressor(compressed, 6);
		compressor.Write(data.ToArray(), 0, (int) data.Length);
		compressor.jww();
		data = compressed;
		if (predicted.Length < data.Length) {
			trailer.Add("/DecodeParms", "<</Columns " + rowLength.ToString() + "/Predictor 12>>");
			data = predicted;
		}
		// /Length is the byte count of the compressed stream that is returned.
		trailer.Add("/Length", data.Length.ToString());
		return data;
	}

	public enum EntryKind {
		Table,
		Stream
	}
}
