/*
 * Decodes an object stream's data through StreamFilters, then splits it at the offset given by
 * dictionary.alcs. The bytes before that offset become a whitespace-separated header of
 * object-number/offset pairs, and the bytes after it become the object data. The indexer finds an
 * object number among the even-indexed tokens and slices its bytes up to the next pair's offset.
 * It then removes adjacent 254/255 byte pairs, decodes the result as Latin-1, and strips leading
 * and trailing lines that are blank or start with '%'. HasKey scans the same even-indexed tokens.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class ObjectStream : PdfObject {
	public string[] Tokens;

	private string header;

	public ObjectStream(long offset, int number, PdfDictionary dictionary, byte[] data, PdfDocument2 document) : base(offset, number, dictionary, data) {
		Data = StreamFilters.ApplyFilters(this, document);
		// Returns without splitting when the data is empty or begins with the bytes 66, 84, 10; in
		// that case Tokens stays null and Data keeps the whole decoded stream.
		if (Data.Length == 0 || Data[0] == 66 && Data[1] == 84 && Data[2] == 10) return;
		int first = dictionary.alcs;
		// An offset that is negative or past the end treats the whole stream as header, leaving
		// the object data empty.
		if (first < 0 || first > Data.Length) first = Data.Length;
		byte[] objects = new byte[Data.Length - first];
		byte[] headerBytes = new byte[first];
		Array.Copy(Data, first, objects, 0, objects.Length);
		Array.Copy(Data, headerBytes, first);
		Data = objects;
		string text = Encoding.ASCII.GetString(headerBytes).Trim();
		header = text;
		char[] separators = new char[3]{' ', '\n', '\r'};
		Tokens = text.Split(separators, StringSplitOptions.RemoveEmptyEntries);
	}

	public bool HasKey(string key) {
		for (int index = 0; index < Tokens.Length; index += 2) {
			if (Tokens[index] == key) return true;
		}
		return false;
	}

	public string this[string objid] {
		get {
			int index = 0;
			while (index < Tokens.Length && Tokens[index] != objid) index += 2;
			// This covers both an object number that is not found and a final number that has no
			// offset token after it.
			if (index + 1 >= Tokens.Length) return string.Empty;
			int start = ft.fxd(Tokens[index + 1]);
			if (start < 0 || start > Data.Length) return string.Empty;
			int length;
			// The object runs up to the next pair's offset. For example, with tokens "10 0 11 42",
			// object 10 gets start 0 and length 42; the last object runs to the end of the data.
			if (index + 3 < Tokens.Length) {
				length = ft.fxd(Tokens[index + 3]) - start;
			} else {
				length = Data.Length - start;
			}
			// A negative length or one that runs past the end, such as from unordered offsets,
			// falls back to the rest of the data.
			if (length < 0 || length > Data.Length - start) {
				length = Data.Length - start;
			}
			byte[] bytes = new byte[length];
			Array.Copy(Data, start, bytes, 0, length);
			List<byte> filtered = new List<byte>(bytes);
			// Scans backwards so that removals from filtered do not shift the indexes still to be
			// visited; the extra decrement skips the 254 byte just removed. Position 0 is never a
			// pair's second byte, so the loop stops at 1.
			for (int position = length - 1; position > 0; position--) {
				if (bytes[position] == 255 && bytes[position - 1] == 254) {
					filtered.RemoveAt(position);
					position--;
					filtered.RemoveAt(position);
				}
			}
			// Code page 28591 (ISO-8859-1) maps each byte to exactly one character, so the lengths
			// counted below match byte positions.
			string text = Encoding.GetEncoding(28591).GetString(filtered.ToArray());
			string[] lines = text.Split('\n', StringSplitOptions.None);
			int leading = 0;
			int trailing = 0;
			// leading sums the lengths of all lines before the first line with content other than
			// a '%' comment, adding one for each removed '\n'.
			for (int line = 0; line < lines.Length; line++) {
				string trimmed = lines[line].TrimStart();
				if (trimmed.Length > 0 && trimmed[0] != '%') {
					for (int previous = 0; previous < line; previous++) {
						leading += lines[previous].Length + 1;
					}
					break;
				}
			}
			for (int line = lines.Length - 1; line > -1; line--) {
				string trimmed = lines[line].TrimStart();
				if (trimmed.Length > 0 && trimmed[0] != '%') {
					for (int next = lines.Length - 1; next > line; next--) {
						trailing += lines[next].Length + 1;
					}
					break;
				}
			}
			// When no trailing lines are dropped, everything from leading to the end is kept.
			if (trailing == 0) {
				return text.Substring(leading);
			}
			return text.Substring(leading, text.Length - leading - trailing);
		}
	}
}
