/*
 * Decodes corrected Aztec data bits into text, byte and ECI segments. DecodeSegments reads codes
 * of the current table's width and looks each up in CharacterTable. The result either appends a
 * character, switches tables or hands an escape to DecodeSpecial, which reads binary runs, fixed
 * strings, a group separator or an ECI number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

internal class AztecTextDecoder
{
	public const int TableStride = 32;

	/// <summary>
	/// Indexed by code plus 32 times the table number; positive values are characters, negative
	/// ones switch tables and zero escapes to DecodeSpecial. The last block holds only 16 entries,
	/// read with 4-bit codes.
	/// </summary>
	public static readonly int[] CharacterTable = {
		-9, 32, 65, 66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77, 78, 79, 80,
		81, 82, 83, 84, 85, 86, 87, 88, 89, 90, -2, -3, -5, 0,
		-9, 32, 97, 98, 99, 100, 101, 102, 103, 104, 105, 106, 107, 108, 109, 110, 111, 112,
		113, 114, 115, 116, 117, 118, 119, 120, 121, 122, -6, -3, -5, 0,
		-9, 32, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 27,
		28, 29, 30, 31, 64, 92, 94, 95, 96, 124, 126, 127, -2, -1, -4, 0,
		0, 13, 0, 0, 0, 0, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42,
		43, 44, 45, 46, 47, 58, 59, 60, 61, 62, 63, 91, 93, 123, 125, -1,
		-9, 32, 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 44, 46, -1, -6
	};

	private enum ModeSwitch
	{
		ShiftDigit = -1,
		ShiftUpper = -2,
		ShiftLower = -3,
		ShiftMixed = -4,
		ShiftPunct = -5,
		LatchBinary = -6,
		LatchUpper = -9,
		LatchDigit = -10,
		Escape = 0
	}

	public static Annotation2[] DecodeSegments(BitArray bits, Encoding encoding) {

		var resultList = new ArrayList();
		var result = new StringBuilder();
		// Table to return to after a one-character switch, or -1 when none is pending.
		var switchShiftCount = -1;
		var table = 0;
		var bitWidth = 5;

		for (int position = 0; position <= bits.Length - bitWidth; ) {
			var character = AztecTables.ReadBits(bits, ref position, bitWidth);

			var c = CharacterTable[character + TableStride * table];
			if (c == 0) {
				if (result.Length > 0) {
					resultList.Add(new ByteSegment(result.ToString()));
					result = new StringBuilder();
				}
				Annotation2[] text = DecodeSpecial(character, table, bits, ref position, encoding);
				if (text.Length != 0) {
					resultList.AddRange(text);
				}
				if (switchShiftCount >= 0) {
					table = switchShiftCount;
					switchShiftCount = -1;
				}
			} else if (c < 0) {
				// Values below -5 are temporary: -9 saves the current table and selects table 3
				// (-9+5=-4, then -1+4=3) until the next character or escape, while -2 selects
				// table 1 for good.
				if (c < -5) {
					switchShiftCount = table;
					c += 5;
				}
				table = -1 - c;
			} else {
				result.Append((char)c);
				if (switchShiftCount >= 0) {
					table = switchShiftCount;
					switchShiftCount = -1;
				}
			}
			// Codes are 4 bits wide while table 4 is selected and 5 bits otherwise.
			bitWidth = (ModeSwitch)(-1 - table) == ModeSwitch.LatchDigit || (ModeSwitch)(-1 - table) == ModeSwitch.ShiftPunct ? 4 : 5;
		}

		if (result.Length > 0) {
			resultList.Add(new ByteSegment(result.ToString()));
		}

		var resultArray = new Annotation2[resultList.Count];
		resultList.CopyTo(resultArray);

		return resultArray;
	}

	private static Annotation2[] DecodeSpecial(int SetIndex, int table, BitArray bits, ref int position, Encoding encoding) {
		// Code 31 in tables 0 to 2 starts a binary run: a 5-bit length, or when that is 0 an
		// 11-bit length plus 31, then that many 8-bit bytes.
		if (table < 3 && SetIndex == 31) {
			var binaryLength = AztecTables.ReadBits(bits, ref position, 5);
			if (binaryLength == 0) {
				binaryLength = AztecTables.ReadBits(bits, ref position, 11) + 31;
			}
			var bytes = new byte[binaryLength];
			for (var i = 0; i < binaryLength; i++) {
				var dataByte = (byte)AztecTables.ReadBits(bits, ref position, 8);
				bytes[i] = dataByte;
			}
			return new Annotation2[] { new TextChunk(bytes, encoding) };
		}

		if (table != 3) {
			throw new Exception(StringTable.Get("疣宝", 58742));
		}
		switch (SetIndex) {
			case 0:
				break;
			case 2:
				return new Annotation2[] { new ByteSegment(StringTable.Get("Î", 60232)) };
			case 3:
				return new Annotation2[] { new ByteSegment(StringTable.Get("Å", 57391)) };
			case 4:
				return new Annotation2[] { new ByteSegment(StringTable.Get("Ä", 57576)) };
			case 5:
				return new Annotation2[] { new ByteSegment(StringTable.Get("ß", 62526)) };
			default:
				throw new Exception(StringTable.Get("疣宝", 58742));
		}

		// Code 0 in table 3 reads a 3-bit count: 0 yields byte 0x1d, otherwise that many 4-bit
		// digits are mapped through table 4 and combined in base 10 into an ECI value.
		var shiftCharLength = AztecTables.ReadBits(bits, ref position, 3);
		if (shiftCharLength == 0) {
			return new Annotation2[] { new ByteSegment(new byte[] { 0x1d }) };
		}

		var eciValue = 0;
		for (var i = 0; i < shiftCharLength; i++) {
			var digit = AztecTables.ReadBits(bits, ref position, 4);

			var value = CharacterTable[128 + digit] - '0';

			eciValue = eciValue * 10 + value;
		}
		return new Annotation2[] { new EciSegment(eciValue) };
	}
}
