/*
 * Holds a cell-format record as one byte array: a four-byte header (type, then body length 20)
 * followed by the body. Each field is a property that masks its own bits in place. Getters switch
 * between two bit layouts on the biff8 flag, while every setter writes the positions of the layout
 * used when biff8 is true. Records are built with default formatting, wrapped around bytes read
 * with a version number, or copied from an ExtendedFormat whose colors are then mapped to palette
 * indices. A static pair converts PatternStyle to and from the six-bit fill codes.
 */
using System;
using System.Text;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;


internal class ExtendedFormatRecord
{
	/// <summary>
	/// This is the whole record including the header, so body fields start at index 4 and every
	/// property indexes this array directly.
	/// </summary>
	internal byte[] Data;

	/// <summary>
	/// Selects which layout getters decode; only the byte-wrapping constructor can clear it.
	/// </summary>
	private bool biff8 = true;

	internal ExtendedFormatRecord(ModifierFlags flags)
	{
		int bodyLength = 20;
		Data = new byte[bodyLength + 4];
		BitConverter.GetBytes((ushort)RecordType.Xf).CopyTo(Data, 0);
		BitConverter.GetBytes((ushort)bodyLength).CopyTo(Data, 2);
		BitConverter.GetBytes((ushort)0).CopyTo(Data, 4);
		BitConverter.GetBytes((ushort)0).CopyTo(Data, 6);
		// The two branches write different protection/type words at offset 8; Style gets 65525,
		// every other flag gets 1 (only the locked bit set).
		if (flags == ModifierFlags.Style)
		{
			BitConverter.GetBytes((ushort)65525).CopyTo(Data, 8);
		}
		else
		{
			BitConverter.GetBytes((ushort)1).CopyTo(Data, 8);
		}
		// Each setter reads, masks and rewrites only its own bit range, so their order does not
		// matter, and starting from zeros they leave exactly these values.
		HorizontalAlignment = AlignmentHorizontal.General;
		VerticalAlignment = AlignmentVertical.Bottom;
		LeftBorderStyle = LineStyle.None;
		RightBorderStyle = LineStyle.None;
		TopBorderStyle = LineStyle.None;
		BottomBorderStyle = LineStyle.None;
		FillPattern = PatternStyle.None;
		BackgroundColor = 65;
		ForegroundColor = 64;
	}

	/// <summary>
	/// Wraps the caller's array without copying, so later setter calls change it too. The array
	/// must carry the header at 0–3 like the others. Only version 1536 keeps the default layout;
	/// any other value makes getters read the alternate positions.
	/// </summary>
	internal ExtendedFormatRecord(byte[] data, ushort version)
	{
		if (version == 1536)
		{
			biff8 = true;
		}
		else
		{
			biff8 = false;
		}
		Data = data;
	}

	internal ExtendedFormatRecord(ExtendedFormat format, ushort parentStyle, PaletteContext palette)
	{
		int bodyLength = 20;
		Data = new byte[bodyLength + 4];
		format.ba.CopyTo(Data, 0);
		// A border color index is looked up only for a border that has a style; a border with
		// style 0 gets index 0.
		if (format.LeftBorderStyle != 0)
		{
			LeftBorderColor = XLSPallette.FindNearestIndex(format.LeftBorderColor, palette);
		}
		else
		{
			LeftBorderColor = 0;
		}
		if (format.RightBorderStyle != 0)
		{
			RightBorderColor = XLSPallette.FindNearestIndex(format.RightBorderColor, palette);
		}
		else
		{
			RightBorderColor = 0;
		}
		if (format.TopBorderStyle != 0)
		{
			TopBorderColor = XLSPallette.FindNearestIndex(format.TopBorderColor, palette);
		}
		else
		{
			TopBorderColor = 0;
		}
		if (format.BottomBorderStyle != 0)
		{
			BottomBorderColor = XLSPallette.FindNearestIndex(format.BottomBorderColor, palette);
		}
		else
		{
			BottomBorderColor = 0;
		}
		if (format.DiagonalBorderStyle != 0)
		{
			DiagonalBorderColor = XLSPallette.FindNearestIndex(format.DiagonalBorderColor, palette);
		}
		else
		{
			DiagonalBorderColor = 0;
		}
		// ForegroundColor here reads the index already present in the copied bytes. That index is
		// kept when it is nonzero and its palette entry equals the format's color exactly;
		// otherwise the nearest index replaces it. For example, a copied index 10 whose palette
		// color matches stays 10, even if another entry also matches.
		if (ForegroundColor == 0 || format.PatternForeColor != XLSPallette.ColorFromPalette(ForegroundColor, palette.Colors))
		{
			ForegroundColor = XLSPallette.FindNearestIndex(format.PatternForeColor, palette);
		}
		if (BackgroundColor == 0 || format.PatternBackColor != XLSPallette.ColorFromPalette(BackgroundColor, palette.Colors))
		{
			BackgroundColor = XLSPallette.FindNearestIndex(format.PatternBackColor, palette);
		}
		// Written last, so the caller's value replaces whatever the copied bytes held at offset 4.
		ParentStyle = parentStyle;
	}

	internal bool IsBiff8
	{
		get
		{
			return biff8;
		}
	}

	internal ushort ParentStyle
	{
		get
		{
			return BitConverter.ToUInt16(Data, 4);
		}
		set
		{
			BitConverter.GetBytes(value).CopyTo(Data, 4);
		}
	}

	internal ushort StyleFlags
	{
		get
		{
			return BitConverter.ToUInt16(Data, 6);
		}
		set
		{
			BitConverter.GetBytes(value).CopyTo(Data, 6);
		}
	}

	/// <summary>
	/// Bits 0–3 of the word at offset 8 hold the locked, hidden, style and formula-hidden flags.
	/// Each setter clears its bit with the complement mask (for example, 65534 clears only bit 0)
	/// and keeps the other bits as read.
	/// </summary>
	internal bool IsLocked
	{
		get
		{
			return (BitConverter.ToUInt16(Data, 8) & 1) == 1;
		}
		set
		{
			ushort bits = BitConverter.ToUInt16(Data, 8);
			if (value)
			{
				bits |= 1;
			}
			else
			{
				bits &= 65534;
			}
			BitConverter.GetBytes(bits).CopyTo(Data, 8);
		}
	}

	internal bool IsHidden
	{
		get
		{
			return (BitConverter.ToUInt16(Data, 8) & 2) == 2;
		}
		set
		{
			ushort bits = BitConverter.ToUInt16(Data, 8);
			if (value)
			{
				bits |= 2;
			}
			else
			{
				bits &= 65533;
			}
			BitConverter.GetBytes(bits).CopyTo(Data, 8);
		}
	}

	internal bool IsStyleFormat
	{
		get
		{
			return (BitConverter.ToUInt16(Data, 8) & 4) == 4;
		}
		set
		{
			ushort bits = BitConverter.ToUInt16(Data, 8);
			if (value)
			{
				bits |= 4;
			}
			else
			{
				bits &= 65531;
			}
			BitConverter.GetBytes(bits).CopyTo(Data, 8);
		}
	}

	internal bool IsFormulaHidden
	{
		get
		{
			return (BitConverter.ToUInt16(Data, 8) & 8) == 8;
		}
		set
		{
			ushort bits = BitConverter.ToUInt16(Data, 8);
			if (value)
			{
				bits |= 8;
			}
			else
			{
				bits &= 65527;
			}
			BitConverter.GetBytes(bits).CopyTo(Data, 8);
		}
	}

	/// <summary>
	/// Uses bits 0–2 of byte 10. The setter keeps bits 3–7 with mask 248 and ORs the value in, so
	/// the value must be 0–7.
	/// </summary>
	internal AlignmentHorizontal HorizontalAlignment
	{
		get
		{
			return (AlignmentHorizontal)(byte)(Data[10] & 7);
		}
		set
		{
			int bits = Data[10] & 248;
			Data[10] = (byte)(bits | (int)value);
		}
	}

	/// <summary>
	/// Mask 112 covers bits 4–6, and neither accessor shifts. Values therefore round-trip only if
	/// they already lie within those bits; mask 143 keeps the rest of the byte.
	/// </summary>
	internal AlignmentVertical VerticalAlignment
	{
		get
		{
			return (AlignmentVertical)(byte)(Data[10] & 112);
		}
		set
		{
			int bits = Data[10] & 143;
			Data[10] = (byte)(bits | (int)value);
		}
	}

	internal bool IsWrapText
	{
		get
		{
			return (Data[10] & 8) == 8;
		}
		set
		{
			if (value)
			{
				Data[10] = (byte)(Data[10] | 8);
			}
			else
			{
				Data[10] = (byte)(Data[10] & 247);
			}
		}
	}

	internal byte Rotation
	{
		get
		{
			if (biff8)
			{
				return Data[11];
			}
			// The alternate layout decodes only the low two bits of byte 11: 0→0, 1→255, 2→90,
			// 3→180, so the default branch cannot be reached. The setter stores the byte raw in
			// either layout.
			int bits = Data[11] & 3;
			switch (bits)
			{
			case 0:
				return 0;
			case 1:
				return 255;
			case 2:
				return 90;
			case 3:
				return 180;
			default:
				return 0;
			}
		}
		set
		{
			Data[11] = value;
		}
	}

	/// <summary>
	/// Uses the low nibble of byte 12. The setter ORs the value in unmasked, so it must fit in 0–15
	/// to leave the shrink, alignment and reading-order bits alone. The alternate layout reads 0.
	/// </summary>
	internal byte IndentLevel
	{
		get
		{
			if (biff8)
			{
				return (byte)(Data[12] & 15);
			}
			return 0;
		}
		set
		{
			Data[12] = (byte)((Data[12] & 240) | value);
		}
	}

	/// <summary>
	/// Uses bit 4 of byte 12, and bit 5 is IsAlignmentSet. Both read false in the alternate layout
	/// whatever the byte holds.
	/// </summary>
	internal bool IsShrinkText
	{
		get
		{
			return biff8 && (Data[12] & 16) == 16;
		}
		set
		{
			if (value)
			{
				Data[12] = (byte)(Data[12] | 16);
			}
			else
			{
				Data[12] = (byte)(Data[12] & 239);
			}
		}
	}

	internal bool IsAlignmentSet
	{
		get
		{
			return biff8 && (Data[12] & 32) == 32;
		}
		set
		{
			if (value)
			{
				Data[12] = (byte)(Data[12] | 32);
			}
			else
			{
				Data[12] = (byte)(Data[12] & 223);
			}
		}
	}

	/// <summary>
	/// Bits 6–7 of byte 12 are returned unshifted (mask 192), and the setter keeps bits 0–5 with
	/// mask 63. The alternate layout always reports Context.
	/// </summary>
	internal ReadingOrder ReadingOrder
	{
		get
		{
			if (biff8)
			{
				return (ReadingOrder)(byte)(Data[12] & 192);
			}
			return ReadingOrder.Context;
		}
		set
		{
			Data[12] = (byte)((uint)(Data[12] & 63) | (uint)((int)value));
		}
	}

	/// <summary>
	/// In the default layout the 32-bit word at offset 14 packs four-bit left, right, top and
	/// bottom styles at bits 0, 4, 8 and 12. It also holds the left color at bits 16–22, the right
	/// color at 23–29 and the diagonal flags at 30–31. The alternate layout reads styles from the
	/// words at 16 and 12 instead; for example, the left style comes from bits 3–5 of the word at
	/// 16.
	/// </summary>
	internal LineStyle LeftBorderStyle
	{
		get
		{
			if (biff8)
			{
				return (LineStyle)(byte)(BitConverter.ToUInt32(Data, 14) & 15);
			}
			return (LineStyle)(byte)((BitConverter.ToUInt32(Data, 16) & 56) >> 3);
		}
		set
		{
			uint bits = BitConverter.ToUInt32(Data, 14);
			bits = ((bits & 4294967280u) | (byte)value);
			BitConverter.GetBytes(bits).CopyTo(Data, 14);
		}
	}

	internal LineStyle RightBorderStyle
	{
		get
		{
			if (biff8)
			{
				return (LineStyle)(byte)((BitConverter.ToUInt32(Data, 14) & 240) >> 4);
			}
			return (LineStyle)(byte)((BitConverter.ToUInt32(Data, 16) & 448) >> 6);
		}
		set
		{
			uint bits = BitConverter.ToUInt32(Data, 14);
			bits = ((bits & 4294967055u) | (uint)((byte)value << 4));
			BitConverter.GetBytes(bits).CopyTo(Data, 14);
		}
	}

	internal LineStyle TopBorderStyle
	{
		get
		{
			if (biff8)
			{
				return (LineStyle)(byte)((BitConverter.ToUInt32(Data, 14) & 3840) >> 8);
			}
			return (LineStyle)(byte)(BitConverter.ToUInt32(Data, 16) & 7);
		}
		set
		{
			uint bits = BitConverter.ToUInt32(Data, 14);
			bits = ((bits & 4294963455u) | (uint)((byte)value << 8));
			BitConverter.GetBytes(bits).CopyTo(Data, 14);
		}
	}

	internal LineStyle BottomBorderStyle
	{
		get
		{
			if (biff8)
			{
				return (LineStyle)(byte)((BitConverter.ToUInt32(Data, 14) & 61440) >> 12);
			}
			// In the alternate layout this comes from bits 22–24 of the word at offset 12 (mask
			// 29360128).
			return (LineStyle)(byte)((BitConverter.ToUInt32(Data, 12) & 29360128) >> 22);
		}
		set
		{
			uint bits = BitConverter.ToUInt32(Data, 14);
			bits = ((bits & 4294905855u) | (uint)((byte)value << 12));
			BitConverter.GetBytes(bits).CopyTo(Data, 14);
		}
	}

	/// <summary>
	/// Bits 14 and 15 of the word at 16 are bits 30 and 31 of the word at 14. These flags therefore
	/// share that word with RightBorderColor's bits 23–29 without overlap.
	/// </summary>
	internal bool IsDiagonalDown
	{
		get
		{
			return biff8 && (BitConverter.ToUInt16(Data, 16) & 16384) == 16384;
		}
		set
		{
			ushort bits = BitConverter.ToUInt16(Data, 16);
			if (value)
			{
				bits |= 16384;
			}
			else
			{
				bits &= 49151;
			}
			BitConverter.GetBytes(bits).CopyTo(Data, 16);
		}
	}

	internal bool IsDiagonalUp
	{
		get
		{
			return biff8 && (BitConverter.ToUInt16(Data, 16) & 32768) == 32768;
		}
		set
		{
			ushort bits = BitConverter.ToUInt16(Data, 16);
			if (value)
			{
				bits |= 32768;
			}
			else
			{
				bits &= 32767;
			}
			BitConverter.GetBytes(bits).CopyTo(Data, 16);
		}
	}

	/// <summary>
	/// Color setters shift the byte into a seven-bit field without masking it, so indexes must be
	/// 0–127 to stay out of the next field.
	/// </summary>
	internal byte LeftBorderColor
	{
		get
		{
			if (biff8)
			{
				return (byte)((BitConverter.ToUInt32(Data, 14) & 8323072) >> 16);
			}
			return (byte)((BitConverter.ToUInt32(Data, 16) & 8323072) >> 16);
		}
		set
		{
			uint bits = BitConverter.ToUInt32(Data, 14);
			bits = ((bits & 4286644223u) | (uint)value << 16);
			BitConverter.GetBytes(bits).CopyTo(Data, 14);
		}
	}

	internal byte RightBorderColor
	{
		get
		{
			if (biff8)
			{
				return (byte)((BitConverter.ToUInt32(Data, 14) & 1065353216) >> 23);
			}
			return (byte)((BitConverter.ToUInt32(Data, 16) & 1065353216) >> 23);
		}
		set
		{
			uint bits = BitConverter.ToUInt32(Data, 14);
			bits = ((bits & 3229614079u) | (uint)value << 23);
			BitConverter.GetBytes(bits).CopyTo(Data, 14);
		}
	}

	/// <summary>
	/// In the default layout the word at offset 18 holds the top color at bits 0–6, bottom color at
	/// 7–13, diagonal color at 14–20, diagonal style at 21–24 and fill code at 26–31. No setter
	/// touches bit 25.
	/// </summary>
	internal byte TopBorderColor
	{
		get
		{
			if (biff8)
			{
				return (byte)(BitConverter.ToUInt32(Data, 18) & 127);
			}
			// In the alternate layout this comes from bits 9–15 of the word at 16.
			return (byte)((BitConverter.ToUInt32(Data, 16) & 65024) >> 9);
		}
		set
		{
			uint bits = BitConverter.ToUInt32(Data, 18);
			bits = ((bits & 4294967168u) | value);
			BitConverter.GetBytes(bits).CopyTo(Data, 18);
		}
	}

	internal byte BottomBorderColor
	{
		get
		{
			if (biff8)
			{
				return (byte)((BitConverter.ToUInt32(Data, 18) & 16256) >> 7);
			}
			// In the alternate layout this comes from bits 25–31 of the word at 12.
			return (byte)((BitConverter.ToUInt32(Data, 12) & 4261412864u) >> 25);
		}
		set
		{
			uint bits = BitConverter.ToUInt32(Data, 18);
			bits = ((bits & 4294951039u) | (uint)value << 7);
			BitConverter.GetBytes(bits).CopyTo(Data, 18);
		}
	}

	internal byte DiagonalBorderColor
	{
		get
		{
			if (biff8)
			{
				return (byte)((BitConverter.ToUInt32(Data, 18) & 2080768) >> 14);
			}
			// The alternate layout has no diagonal color or style, so these getters report 64 and
			// None.
			return 64;
		}
		set
		{
			uint bits = BitConverter.ToUInt32(Data, 18);
			bits = ((bits & 4292886527u) | (uint)value << 14);
			BitConverter.GetBytes(bits).CopyTo(Data, 18);
		}
	}

	internal LineStyle DiagonalBorderStyle
	{
		get
		{
			if (biff8)
			{
				return (LineStyle)(byte)((BitConverter.ToUInt32(Data, 18) & 31457280) >> 21);
			}
			return LineStyle.None;
		}
		set
		{
			uint bits = BitConverter.ToUInt32(Data, 18);
			bits = ((bits & 4263510015u) | (uint)((byte)value << 21));
			BitConverter.GetBytes(bits).CopyTo(Data, 18);
		}
	}

	/// <summary>
	/// Maps each listed style to one of the codes 0–18; any other value gives 0, the same code as
	/// None.
	/// </summary>
	internal static byte ToFillPatternCode(PatternStyle style)
	{
		switch (style)
		{
		case PatternStyle.None:
			return 0;
		case PatternStyle.Solid:
			return 1;
		case PatternStyle.Gray50:
			return 2;
		case PatternStyle.Gray75:
			return 3;
		case PatternStyle.Gray25:
			return 4;
		case PatternStyle.Horizontal:
			return 5;
		case PatternStyle.Vertical:
			return 6;
		case PatternStyle.Down:
			return 7;
		case PatternStyle.Up:
			return 8;
		case PatternStyle.Checker:
			return 9;
		case PatternStyle.CrissCross:
			return 10;
		case PatternStyle.LightHorizontal:
			return 11;
		case PatternStyle.LightVertical:
			return 12;
		case PatternStyle.LightDown:
			return 13;
		case PatternStyle.LightUp:
			return 14;
		case PatternStyle.Grid:
			return 15;
		case PatternStyle.SemiGray75:
			return 16;
		case PatternStyle.Gray16:
			return 17;
		case PatternStyle.Gray8:
			return 18;
		}
		return 0;
	}

	/// <summary>
	/// Reverses ToFillPatternCode for 0–18. Any other code, such as 19–63 from the six-bit field,
	/// reads as None.
	/// </summary>
	internal static PatternStyle FromFillPatternCode(uint code)
	{
		switch (code)
		{
		case 0u:
			return PatternStyle.None;
		case 1u:
			return PatternStyle.Solid;
		case 2u:
			return PatternStyle.Gray50;
		case 3u:
			return PatternStyle.Gray75;
		case 4u:
			return PatternStyle.Gray25;
		case 5u:
			return PatternStyle.Horizontal;
		case 6u:
			return PatternStyle.Vertical;
		case 7u:
			return PatternStyle.Down;
		case 8u:
			return PatternStyle.Up;
		case 9u:
			return PatternStyle.Checker;
		case 10u:
			return PatternStyle.CrissCross;
		case 11u:
			return PatternStyle.LightHorizontal;
		case 12u:
			return PatternStyle.LightVertical;
		case 13u:
			return PatternStyle.LightDown;
		case 14u:
			return PatternStyle.LightUp;
		case 15u:
			return PatternStyle.Grid;
		case 16u:
			return PatternStyle.SemiGray75;
		case 17u:
			return PatternStyle.Gray16;
		case 18u:
			return PatternStyle.Gray8;
		}
		return PatternStyle.None;
	}

	internal PatternStyle FillPattern
	{
		get
		{
			if (biff8)
			{
				// Default layout: bits 26–31 of the word at 18. Alternate layout: bits 16–21 of
				// the word at 12. The setter writes the converted code at bit 26 and keeps bits
				// 0–25 with mask 67108863.
				return FromFillPatternCode((BitConverter.ToUInt32(Data, 18) & 4227858432u) >> 26);
			}
			return FromFillPatternCode((BitConverter.ToUInt32(Data, 12) & 4128768) >> 16);
		}
		set
		{
			byte code = ToFillPatternCode(value);
			uint bits = BitConverter.ToUInt32(Data, 18);
			bits = ((bits & 67108863u) | (uint)code << 26);
			BitConverter.GetBytes(bits).CopyTo(Data, 18);
		}
	}

	/// <summary>
	/// The word at offset 22 holds the foreground at bits 0–6 and the background at bits 7–13. The
	/// alternate layout uses the same bit positions in the word at 12. For example, the default
	/// constructor's 64 and 65 give the word 65·128 + 64 = 8384.
	/// </summary>
	internal byte ForegroundColor
	{
		get
		{
			if (biff8)
			{
				return (byte)(BitConverter.ToUInt16(Data, 22) & 127);
			}
			return (byte)(BitConverter.ToUInt32(Data, 12) & 127);
		}
		set
		{
			ushort bits = BitConverter.ToUInt16(Data, 22);
			bits = (ushort)((bits & 65408) | value);
			BitConverter.GetBytes(bits).CopyTo(Data, 22);
		}
	}

	internal byte BackgroundColor
	{
		get
		{
			if (biff8)
			{
				return (byte)((BitConverter.ToUInt16(Data, 22) & 16256) >> 7);
			}
			return (byte)((BitConverter.ToUInt32(Data, 12) & 16256) >> 7);
		}
		set
		{
			ushort bits = BitConverter.ToUInt16(Data, 22);
			bits = (ushort)((bits & 49279) | (ushort)(value << 7));
			BitConverter.GetBytes(bits).CopyTo(Data, 22);
		}
	}

	/// <summary>
	/// Appends the decimal value of every byte from index 6 on, without separators, so the header
	/// and ParentStyle are excluded. For example, bytes 1, 0, 32 give "1032".
	/// </summary>
	internal string ByteText
	{
		get
		{
			StringBuilder builder = new StringBuilder();
			for (int i = 6; i < Data.Length; i++)
			{
				builder.Append(Data[i]);
			}
			return builder.ToString();
		}
	}

	/// <summary>
	/// Returns the live array, not a copy, so changes to it show through every property.
	/// </summary>
	internal byte[] GetData()
	{
		return Data;
	}
}
