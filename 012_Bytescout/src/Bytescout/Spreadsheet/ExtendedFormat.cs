/*
 * ExtendedFormat keeps one cell format as a 24-byte record buffer (4 header bytes, then 20 data
 * bytes) plus seven border and pattern colors held as separate Color fields. Its constructors
 * build a default format, load one from a parsed record, or clone an existing format and then
 * change one group of settings. The internal properties read and write bit fields at fixed offsets
 * in that buffer through BitConverter, while the color properties only touch the Color fields.
 * Equality and hashing look at buffer bytes from offset 4 onward and at all seven colors, so two
 * formats with the same settings match whatever their header holds.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet.Constants;
using System.Drawing;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// Extended cell format (XF record).
    /// </summary>
    public class ExtendedFormat : IDisposable
    {
        #region Fields

        /// <summary>
        /// Set once by Dispose(bool) so that a second call, or the finalizer after an explicit
        /// Dispose, does no more work.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Raw record bytes. Offsets 0–3 are the header and 4–23 the data; almost every property is
        /// a view onto bits of this array, so changing a property changes these bytes directly.
        /// </summary>
        internal byte[] ba;
        /// <summary>
        /// Colors are not stored in ba. They live in these fields, are copied by the copy
        /// constructors and CopyFrom, and are compared field by field in operator ==.
        /// </summary>
        private Color leftBorderColor;
        private Color rightBorderColor;
        private Color topBorderColor;
        private Color bottomBorderColor;
        private Color diagonalBorderColor;
        private Color patternForeColor;
        private Color patternBackColor;
        internal int xfIndex;

        #endregion

        #region Methods.Internal

        /// <summary>
        /// Ctor
        /// </summary>
        internal ExtendedFormat(ModifierFlags version)
        {
            // Length of the data part; the buffer adds 4 header bytes, so every instance built
            // here holds 24 bytes.
            int size = 20;

            ba = new byte[size + 4];

            // Header: a fixed two-byte code at offset 0, then the data length (20) at offset 2.
            // Both are written in the machine's byte order, as BitConverter does everywhere in
            // this class.
            BitConverter.GetBytes((ushort)0x00E0).CopyTo(ba, 0);
            BitConverter.GetBytes((ushort)size).CopyTo(ba, 2);

            // set font and format indexes to 0
            BitConverter.GetBytes((ushort)0).CopyTo(ba, 4);
            // Format index at offset 6 starts at 0, like the font index at offset 4.
            BitConverter.GetBytes((ushort)0).CopyTo(ba, 6);
            // The word at offset 8 holds the flag bits read by IsLocked (bit 0), IsHidden (bit 1),
            // IsStyle (bit 2) and IsCellFormat (bit 3), so its starting value depends on the
            // version.
            if (version == ModifierFlags.Biff4)
            {
                // Traced through the getters, 0xFFF5 has bits 0 and 2 set and bits 1 and 3 clear:
                // IsLocked and IsStyle read true, IsHidden and IsCellFormat read false.
                BitConverter.GetBytes((ushort)0xFFF5).CopyTo(ba, 8);
            }
            else
            {
                // With 0x0001 only bit 0 is set, so IsLocked reads true and the other three flags
                // read false.
                BitConverter.GetBytes((ushort)(0x0001)).CopyTo(ba, 8);
            }
            // set horizontal alignment to general
            HorizontalAlignment = AlignmentHorizontal.General;
            // Each setter masks in only its own bits, so these defaults can be set one after
            // another without disturbing each other or the word at offset 8.
            VerticalAlignment = AlignmentVertical.Bottom;

            // All four border styles sit in the low 16 bits of the word at offset 14, one nibble
            // each.
            LeftBorderStyle = LineStyle.None;
            RightBorderStyle = LineStyle.None;
            TopBorderStyle = LineStyle.None;
            BottomBorderStyle = LineStyle.None;
            // Color.Empty marks a border color that was never set; it still takes part in equality
            // and hashing.
            leftBorderColor = Color.Empty;
            rightBorderColor = Color.Empty;
            topBorderColor = Color.Empty;
            bottomBorderColor = Color.Empty;
            diagonalBorderColor = Color.Empty;
            PatternStyle = PatternStyle.None;
            // The default pattern colors come from fixed palette slots 65 and 64, not from a
            // workbook color table.
            patternBackColor = XLSPallette.ColorFromIndex(65, true);
            patternForeColor = XLSPallette.ColorFromIndex(64, true);
        }

        /// <summary>
        /// Ctor
        /// </summary>
        internal ExtendedFormat(ExtendedFormatRecord record, Color[] colorTable)
        {
            // Same 24-byte layout as the default constructor, so properties and == work the same
            // on loaded formats.
            int size = 20;

            ba = new byte[size + 4];

            // For BIFF8 input the record's own bytes are copied in from offset 0. Other versions
            // get a fresh header and each field is set through its property, which packs it into
            // ba.
            if (record.IsBiff8)
            {
                record.GetData().CopyTo(ba, 0);
            }
            else
            {
                // Because ba starts zeroed here, any bits no property below sets stay 0.
                BitConverter.GetBytes((ushort)0x00E0).CopyTo(ba, 0);
                BitConverter.GetBytes((ushort)size).CopyTo(ba, 2);
                FontIndex = record.ParentStyle;
                FormatIndex = record.StyleFlags;
                IsLocked = record.IsLocked;
                IsHidden = record.IsHidden;
                IsStyle = record.IsStyleFormat;
                IsCellFormat = record.IsFormulaHidden;
                HorizontalAlignment = record.HorizontalAlignment;
                VerticalAlignment = record.VerticalAlignment;
                WrapText = record.IsWrapText;
                IndentLevel = record.Rotation;
                TextRotation = record.IndentLevel;
                ShrinkToFit = record.IsShrinkText;
                MergeCells = record.IsAlignmentSet;
                ReadingOrder = record.ReadingOrder;
                LeftBorderStyle = record.LeftBorderStyle;
                RightBorderStyle = record.RightBorderStyle;
                TopBorderStyle = record.TopBorderStyle;
                BottomBorderStyle = record.BottomBorderStyle;
                DiagonalDown = record.IsDiagonalDown;
                DiagonalUp = record.IsDiagonalUp;
                DiagonalBorderStyle = record.DiagonalBorderStyle;
                PatternStyle = record.FillPattern;
            }

            // set border color 
            leftBorderColor = XLSPallette.ColorFromPalette(record.LeftBorderColor, colorTable);
            // Colors for every version are looked up through the record's palette indexes against
            // the supplied color table, after ba is filled.
            rightBorderColor = XLSPallette.ColorFromPalette(record.RightBorderColor, colorTable);
            topBorderColor = XLSPallette.ColorFromPalette(record.TopBorderColor, colorTable);
            bottomBorderColor = XLSPallette.ColorFromPalette(record.BottomBorderColor, colorTable);
            diagonalBorderColor = XLSPallette.ColorFromPalette(record.DiagonalBorderColor, colorTable);
            patternForeColor = XLSPallette.ColorFromPalette(record.ForegroundColor, colorTable);
            patternBackColor = XLSPallette.ColorFromPalette(record.BackgroundColor, colorTable);
        }

        /// <summary>
        /// Copy ctor
        /// </summary>
        internal ExtendedFormat(ExtendedFormat copy)
        {
            // The clone gets its own 24-byte array, so later changes to either instance do not
            // affect the other.
            int size = 20;

            ba = new byte[size + 4];

            // Copies all bytes, header included. The source buffer must not be longer than 24
            // bytes.
            copy.ba.CopyTo(ba, 0);

            // Color is a value type, so these assignments copy the colors themselves.
            this.leftBorderColor = copy.leftBorderColor;
            this.rightBorderColor = copy.rightBorderColor;
            this.topBorderColor = copy.topBorderColor;
            this.bottomBorderColor = copy.bottomBorderColor;
            this.diagonalBorderColor = copy.diagonalBorderColor;
            this.patternForeColor = copy.patternForeColor;
            this.patternBackColor = copy.patternBackColor;
        }

        /// <summary>
        /// Copy ctor
        /// </summary>
        internal ExtendedFormat(ExtendedFormat copy, ushort fontIndex, ushort fmtNumber)
            : this(copy)
        {
            // Each of the derived constructors below first clones copy through this(copy), then
            // overwrites only the fields passed in, leaving the source format unchanged.
            this.FontIndex = fontIndex;
            this.FormatIndex = fmtNumber;
        }
        /// <summary>
        /// frm copy
        /// </summary>
        internal ExtendedFormat(ExtendedFormat copy, bool isCellFormat)
            : this(copy)
        {
            // Only bit 3 of the flag word at offset 8 changes; the other flags keep the source's
            // values.
            this.IsCellFormat = isCellFormat;
        }

        /// <summary>
        /// frm copy
        /// </summary>
        internal ExtendedFormat(ExtendedFormat copy, bool locked, bool hidden)
            : this(copy)
        {
            // Sets bits 0 and 1 of the flag word at offset 8, one setter at a time.
            this.IsLocked = locked;
            this.IsHidden = hidden;
        }

        /// <summary>
        /// frm copy
        /// </summary>
        internal ExtendedFormat(ExtendedFormat copy, AlignmentHorizontal alignment)
            : this(copy)
        {
            this.HorizontalAlignment = alignment;
        }

        /// <summary>
        /// frm copy
        /// </summary>
        internal ExtendedFormat(ExtendedFormat copy, AlignmentVertical alignment)
            : this(copy)
        {
            this.VerticalAlignment = alignment;
        }

        /// <summary>
        /// frm copy
        /// </summary>
        internal ExtendedFormat(ExtendedFormat copy, bool wrapText, bool shrinkToFit, bool mergeCells)
            : this(copy)
        {
            // Wrap is bit 3 of byte 10; shrink and merge are bits 4 and 5 of byte 12.
            this.WrapText = wrapText;
            this.ShrinkToFit = shrinkToFit;
            this.MergeCells = mergeCells;
        }

        /// <summary>
        /// frm copy
        /// </summary>
        internal ExtendedFormat(ExtendedFormat copy, byte indentLevel, byte rotation)
            : this(copy)
        {
            // IndentLevel replaces the whole of byte 11, and TextRotation only the low nibble of
            // byte 12.
            this.IndentLevel = indentLevel;
            this.TextRotation = rotation;
        }

        /// <summary>
        /// frm copy
        /// </summary>
        internal ExtendedFormat(ExtendedFormat copy, LineStyle leftLine, LineStyle rightLine, LineStyle topLine, LineStyle btmLine)
            : this(copy)
        {
            // Each setter rewrites the 4-byte word at offset 14 but changes only its own nibble.
            this.LeftBorderStyle = leftLine;
            this.RightBorderStyle = rightLine;
            this.TopBorderStyle = topLine;
            this.BottomBorderStyle = btmLine;
        }

        /// <summary>
        /// frm copy
        /// </summary>
        internal ExtendedFormat(ExtendedFormat copy, Color leftLine, Color rightLine, Color topLine, Color btmLine)
            : this(copy)
        {
            // These setters only store the Color fields; ba is not touched.
            LeftBorderColor = leftLine;
            RightBorderColor = rightLine;
            TopBorderColor = topLine;
            BottomBorderColor = btmLine;
        }

        /// <summary>
        /// frm copy
        /// </summary>
        internal ExtendedFormat(ExtendedFormat copy, bool down, bool up, LineStyle line, Color color)
            : this(copy)
        {
            // The two flags are the top bits of the word at offset 16, and the style is bits 21–24
            // of the word at offset 18; the color goes to its field.
            DiagonalDown = down;
            DiagonalUp = up;
            DiagonalBorderStyle = line;
            DiagonalBorderColor = color;
        }

        /// <summary>
        /// frm copy
        /// </summary>
        internal ExtendedFormat(ExtendedFormat copy, PatternStyle patternStyle)
            : this(copy)
        {
            // Goes through ExtendedFormatRecord.ToFillPatternCode before being stored in the top
            // six bits at offset 18.
            PatternStyle = patternStyle;
        }

        /// <summary>
        /// frm copy
        /// </summary>
        internal ExtendedFormat(ExtendedFormat copy, Color backgroud, Color forground)
            : this(copy)
        {
            // The background color comes first in the argument list, the reverse of the
            // pattern-style property order.
            PatternBackColor = backgroud;
            PatternForeColor = forground;
        }

        /// <summary>
        /// frm copy
        /// </summary>
        internal ExtendedFormat(ExtendedFormat copy, ReadingOrder order)
            :
            this(copy)
        {
            // Changes only bits 6–7 of byte 12.
            ReadingOrder = order;
        }

        /// <summary>
        /// Copies the data and colors of another XF.
        /// </summary>
        internal void CopyFrom(ExtendedFormat copy)
        {
            // Overwrites this instance in place, unlike the copy constructors, which make a new
            // one. Anything holding a reference to this object sees the new values.
            byte[] cBA = copy.ba;
            byte[] thisBA = this.ba;
            // Copies as many bytes as the source holds, header included, so the target array must
            // be at least that long (24 for both when built by these constructors).
            for (int i = 0; i < cBA.Length; ++i)
            {
                thisBA[i] = cBA[i];
            }
            // Colors are copied too, so afterwards == between the two instances returns true.
            this.leftBorderColor = copy.leftBorderColor;
            this.rightBorderColor = copy.rightBorderColor;
            this.topBorderColor = copy.topBorderColor;
            this.bottomBorderColor = copy.bottomBorderColor;
            this.diagonalBorderColor = copy.diagonalBorderColor;
            this.patternForeColor = copy.patternForeColor;
            this.patternBackColor = copy.patternBackColor;
        }


        /// <summary>
        ///     Gets or sets index to font record. 
        /// </summary>
        internal ushort FontIndex
        {
            // Font index is the 16-bit value at offsets 4–5.
            get { return BitConverter.ToUInt16(ba, 4); }
            set { BitConverter.GetBytes(value).CopyTo(ba, 4); }
        }

        /// <summary>
        ///     Gets or sets index to format record. 
        /// </summary>
        internal ushort FormatIndex
        {
            // Format index is the 16-bit value at offsets 6–7.
            get { return BitConverter.ToUInt16(ba, 6); }
            set { BitConverter.GetBytes(value).CopyTo(ba, 6); }
        }

        /// <summary>
        ///     Specify if the style is locked. 
        /// </summary>
        internal bool IsLocked
        {
            get
            {
                // Bit 0 of the flag word at offset 8.
                ushort af = BitConverter.ToUInt16(ba, 8);
                return (af & 1) == 1;
            }
            set
            {
                ushort af = BitConverter.ToUInt16(ba, 8);
                // Widening to int lets ~ produce a full mask. For example, clearing bit 0 of
                // 0x0005 gives 0x0004, and casting back to ushort keeps the other 15 bits.
                int ah = af;
                if (value)
                {
                    ah |= 1;
                }
                else
                {
                    ah &= ~(1);
                }
                // Writes both bytes 8 and 9 back, but only the chosen bit differs from what was
                // read.
                BitConverter.GetBytes((ushort)ah).CopyTo(ba, 8);
            }
        }

        /// <summary>
        ///     Specify if the style is hidden. 
        /// </summary>
        internal bool IsHidden
        {
            get
            {
                ushort af = BitConverter.ToUInt16(ba, 8);
                // Bit 1 of the flag word at offset 8.
                return (af & 2) == 2;
            }
            set
            {
                ushort af = BitConverter.ToUInt16(ba, 8);
                int ah = af;
                if (value)
                {
                    ah |= 2;
                }
                else
                {
                    ah &= ~(2);
                }
                BitConverter.GetBytes((ushort)ah).CopyTo(ba, 8);
            }
        }

        /// <summary>
        ///     Specify if the format is a style format. 
        /// </summary>
        internal bool IsStyle
        {
            get
            {
                ushort af = BitConverter.ToUInt16(ba, 8);
                // Bit 2 of the flag word at offset 8.
                return (af & 4) == 4;
            }
            set
            {
                ushort af = BitConverter.ToUInt16(ba, 8);
                int ah = af;
                if (value)
                {
                    ah |= 4;
                }
                else
                {
                    ah &= ~(4);
                }
                BitConverter.GetBytes((ushort)ah).CopyTo(ba, 8);
            }
        }

        /// <summary>
        ///     Specify the cell format flag. 
        /// </summary>
        internal bool IsCellFormat
        {
            get
            {
                ushort af = BitConverter.ToUInt16(ba, 8);
                // Bit 3 of the flag word at offset 8.
                return (af & 8) == 8;
            }
            set
            {
                ushort af = BitConverter.ToUInt16(ba, 8);
                int ah = af;
                if (value)
                {
                    ah |= 8;
                }
                else
                {
                    ah &= ~(8);
                }
                BitConverter.GetBytes((ushort)ah).CopyTo(ba, 8);
            }
        }

        /// <summary>
        ///     Provides horizontal cell alignment. 
        /// </summary>
        internal AlignmentHorizontal HorizontalAlignment
        {
            get
            {
                // Horizontal alignment is the low three bits of byte 10, so only values 0–7 can be
                // read back.
                return (AlignmentHorizontal)(byte)(ba[10] & 7);
            }
            set
            {
                // 248 clears bits 0–2 and keeps the wrap bit and bits 4–7. For example, ba[10] =
                // 0x29 with value 3 gives 0x28 | 3 = 0x2B.
                int af = ba[10] & 248;
                // The value is ORed in without masking, so only values 0–7 leave the neighbouring
                // bits unchanged.
                ba[10] = (byte)(af | (int)value);
            }
        }

        /// <summary>
        ///     Provides vertical cell alignment. 
        /// </summary>
        internal AlignmentVertical VerticalAlignment
        {
            get
            {
                // The getter masks bits 4–6 (112) without shifting, so the enum values are read
                // back already positioned in those bits.
                return (AlignmentVertical)(byte)(ba[10] & 112);
            }
            set
            {
                // 143 keeps bits 0–3 (horizontal alignment and wrap) and bit 7, clearing only the
                // vertical field before the value is ORed in unshifted.
                int af = ba[10] & 143;
                ba[10] = (byte)(af | (int)value);
            }
        }

        /// <summary>
        ///     Specifies if the contents of the cell were wrapped to multiple lines. 
        /// </summary>
        internal bool WrapText
        {
            get
            {
                // Wrap flag is bit 3 of byte 10, between the horizontal and vertical alignment
                // fields.
                return (ba[10] & 8) == 8;
            }
            set
            {
                if (value)
                {
                    ba[10] = (byte)(ba[10] | 8);
                }
                else
                {
                    // 247 is every bit but bit 3, so clearing wrap leaves both alignments intact.
                    ba[10] = (byte)(ba[10] & 247);
                }
            }
        }

        /// <summary>
        ///     Specifies the indention amount of the cell contents. 
        /// </summary>
        internal byte IndentLevel
        {
            get
            {
                // The whole of byte 11; no bits are shared with other properties.
                return ba[11];
            }
            set
            {
                ba[11] = value;
            }
        }

        /// <summary>
        ///     Low four bits of the alignment options.
        /// </summary>
        internal byte TextRotation
        {
            get
            {
                // Only the low nibble of byte 12; the upper four bits belong to ShrinkToFit,
                // MergeCells and ReadingOrder.
                return (byte)(ba[12] & 15);
            }
            set
            {
                // 240 keeps the upper nibble. The value is ORed unmasked, so only 0–15 leave those
                // flags untouched; 16, for example, would also switch ShrinkToFit on.
                ba[12] = (byte)((ba[12] & 240) | value);
            }
        }

        /// <summary>
        ///     Specifies if the contents shall shrink to fit. 
        /// </summary>
        internal bool ShrinkToFit
        {
            get
            {
                // Bit 4 of byte 12.
                return (ba[12] & 16) == 16;
            }
            set
            {
                if (value)
                {
                    ba[12] = (byte)(ba[12] | 16);
                }
                else
                {
                    // 239 clears only bit 4.
                    ba[12] = (byte)(ba[12] & 239);
                }
            }
        }

        /// <summary>
        ///     Specifies if the cells are merged. 
        /// </summary>
        internal bool MergeCells
        {
            get
            {
                // Bit 5 of byte 12; 223 below clears only that bit.
                return (ba[12] & 32) == 32;
            }
            set
            {
                if (value)
                {
                    ba[12] = (byte)(ba[12] | 32);
                }
                else
                {
                    ba[12] = (byte)(ba[12] & 223);
                }
            }
        }

        /// <summary>
        ///     Specifies reading order of cell contents. 
        /// </summary>
        internal ReadingOrder ReadingOrder
        {
            get
            {
                // Bits 6–7 of byte 12, read without shifting, so the enum values sit in those
                // bits.
                return (ReadingOrder)(byte)(ba[12] & 192);
            }
            set
            {
                // 63 keeps bits 0–5 (rotation, shrink, merge) and replaces the top two bits with
                // the value.
                ba[12] = (byte)((ba[12] & 63) | (int)value);
            }
        }

        /// <summary>
        ///     Specifies the weight of left line of the cell border. 
        /// </summary>
        internal LineStyle LeftBorderStyle
        {
            get
            {
                // Reads bytes 14–17 as one word; the left style is its lowest nibble (bits 0–3).
                return (LineStyle)(byte)(BitConverter.ToUInt32(ba, 14) & 15);
            }
            set
            {
                // Read-modify-write of the whole word: bytes 16–17, which also hold the diagonal
                // flags, are written back with the same values they had.
                uint af = BitConverter.ToUInt32(ba, 14);
                uint ah;
                // 4294967280 is 0xFFFFFFF0, clearing bits 0–3 only. The value is ORed unmasked, so
                // a style above 15 would run into the right border's nibble.
                ah = ((af & 4294967280) | (byte)value);
                BitConverter.GetBytes(ah).CopyTo(ba, 14);
            }
        }

        /// <summary>
        ///     Specifies the weight of right line of the cell border. 
        /// </summary>
        internal LineStyle RightBorderStyle
        {
            get
            {
                // Right style is bits 4–7 of the word at 14: mask 240 (0xF0), then shift down 4.
                return (LineStyle)(byte)((BitConverter.ToUInt32(ba, 14) & 240) >> 4);
            }
            set
            {
                uint af = BitConverter.ToUInt32(ba, 14);
                uint ah;
                // 4294967055 is 0xFFFFFF0F, so only bits 4–7 are cleared before the style is
                // shifted into place.
                ah = ((af & 4294967055) | ((uint)(byte)(value) << 4));
                BitConverter.GetBytes(ah).CopyTo(ba, 14);
            }
        }

        /// <summary>
        ///     Specifies the weight of top line of the cell border. 
        /// </summary>
        internal LineStyle TopBorderStyle
        {
            get
            {
                // Top style is bits 8–11: mask 3840 (0xF00), shift 8; the setter clears them with
                // 0xFFFFF0FF.
                return (LineStyle)(byte)((BitConverter.ToUInt32(ba, 14) & 3840) >> 8);
            }
            set
            {
                uint af = BitConverter.ToUInt32(ba, 14);
                uint ah;
                ah = ((af & 4294963455) | ((uint)(byte)(value) << 8));
                BitConverter.GetBytes(ah).CopyTo(ba, 14);
            }
        }

        /// <summary>
        ///     Specifies the weight of bottom line of the cell border. 
        /// </summary>
        internal LineStyle BottomBorderStyle
        {
            get
            {
                // Bottom style is bits 12–15: mask 61440 (0xF000), shift 12; the setter clears
                // them with 0xFFFF0FFF.
                return (LineStyle)(byte)((BitConverter.ToUInt32(ba, 14) & 61440) >> 12);
            }
            set
            {
                uint af = BitConverter.ToUInt32(ba, 14);
                uint ah;
                ah = ((af & 4294905855) | ((uint)(byte)(value) << 12));
                BitConverter.GetBytes(ah).CopyTo(ba, 14);
            }
        }

        /// <summary>
        ///     Specifies if to display the diagonal down line. 
        /// </summary>
        internal bool DiagonalDown
        {
            get
            {
                // The word at offset 16 overlaps the upper half of the border word at 14; bit 14
                // here is the diagonal-down flag.
                return (BitConverter.ToUInt16(ba, 16) & 16384) == 16384;
            }
            set
            {
                ushort af = BitConverter.ToUInt16(ba, 16);
                int ah = af;
                if (value)
                {
                    // Setting bit 14 leaves bit 15 (DiagonalUp) and the rest of the word as they
                    // were.
                    ah |= 16384;
                }
                else
                {
                    ah &= ~(16384);
                }
                BitConverter.GetBytes((ushort)ah).CopyTo(ba, 16);
            }
        }

        /// <summary>
        ///     Specifies if to display the diagonal up line. 
        /// </summary>
        internal bool DiagonalUp
        {
            get
            {
                // Bit 15 of the word at offset 16, the highest bit, is the diagonal-up flag.
                return (BitConverter.ToUInt16(ba, 16) & 32768) == 32768;
            }
            set
            {
                ushort af = BitConverter.ToUInt16(ba, 16);
                int ah = af;
                if (value)
                {
                    ah |= 32768;
                }
                else
                {
                    ah &= ~(32768);
                }
                BitConverter.GetBytes((ushort)ah).CopyTo(ba, 16);
            }
        }

        /// <summary>
        ///     Specifies the left border line color. 
        /// </summary>
        internal Color LeftBorderColor
        {
            // A plain field; ba does not store this color.
            get { return leftBorderColor; }
            set { this.leftBorderColor = value; }
        }

        /// <summary>
        ///     Specifies the right border line color. 
        /// </summary>
        internal Color RightBorderColor
        {
            get { return rightBorderColor; }
            set { this.rightBorderColor = value; }
        }

        /// <summary>
        ///     Specifies the top border line color. 
        /// </summary>
        internal Color TopBorderColor
        {
            get { return topBorderColor; }
            set { this.topBorderColor = value; }
        }

        /// <summary>
        ///     Specifies the bottom border line color. 
        /// </summary>
        internal Color BottomBorderColor
        {
            get { return bottomBorderColor; }
            set { this.bottomBorderColor = value; }
        }

        /// <summary>
        ///     Specifies the diagonal border line color. 
        /// </summary>
        internal Color DiagonalBorderColor
        {
            get { return diagonalBorderColor; }
            set { this.diagonalBorderColor = value; }
        }

        /// <summary>
        ///     Specifies the style of diagonal line. 
        /// </summary>
        internal LineStyle DiagonalBorderStyle
        {
            get
            {
                // Diagonal style is bits 21–24 of the word at bytes 18–21: 31457280 is 0x1E00000,
                // shifted down 21.
                return (LineStyle)(byte)((BitConverter.ToUInt32(ba, 18) & 31457280) >> 21);
            }
            set
            {
                uint af = BitConverter.ToUInt32(ba, 18);
                uint ah;
                // 4263510015 is 0xFE1FFFFF, which clears bits 21–24 and keeps the pattern bits
                // above and everything below.
                ah = ((af & 4263510015) | ((uint)(byte)(value) << 21));
                BitConverter.GetBytes(ah).CopyTo(ba, 18);
            }
        }

        /// <summary>
        ///     Specifies cell shading pattern. 
        /// </summary>
        internal PatternStyle PatternStyle
        {
            get
            {
                // The pattern code is the top six bits (26–31) of the word at 18: 4227858432 is
                // 0xFC000000, giving codes 0–63 that FromFillPatternCode turns back into a
                // PatternStyle.
                return ExtendedFormatRecord.FromFillPatternCode((BitConverter.ToUInt32(ba, 18) & 4227858432) >> 26);
            }
            set
            {
                // The enum is first turned into the record's fill code; stored and enum values
                // need not be the same.
                byte af = ExtendedFormatRecord.ToFillPatternCode(value);
                uint ah = BitConverter.ToUInt32(ba, 18);
                // 67108863 is 0x3FFFFFF, which keeps bits 0–25. Shifting a byte left by 26 keeps
                // only its low six bits in a 32-bit value.
                ah = ((ah & 67108863) | (((uint)af) << 26));
                BitConverter.GetBytes(ah).CopyTo(ba, 18);
            }
        }

        /// <summary>
        ///     Specifies the foreground pattern color. 
        /// </summary>
        internal Color PatternForeColor
        {
            get
            {
                return patternForeColor;
            }
            set
            {
                patternForeColor = value;
            }
        }

        /// <summary>
        ///     Specifies the background pattern color. 
        /// </summary>
        internal Color PatternBackColor
        {
            get
            {
                return patternBackColor;
            }
            set
            {
                patternBackColor = value;
            }
        }
        #endregion

        #region Operators

        /// <summary>
        /// Gets hash code.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            // Seeds the hash with bytes 4–7, the font and format indexes together.
            int hash = BitConverter.ToInt32(ba, 4);
            // Mixes in the four low flag bits at offset 8 and bytes 10–12. Overflow wraps in the
            // default unchecked context, so large sums do not throw.
            hash = hash * 37 + (ba[8] & 15) + ((ba[10]) << 4) + ((ba[11]) << 12) + ((ba[12]) << 20);
            // Adds the border-style bytes 14–15.
            hash = hash * 37 + ba[14] + ((ba[15]) << 8);
            // Every input to the hash is also compared by ==, so formats that are equal always
            // hash alike, as Dictionary and Hashtable require.
            hash = hash * 37 + leftBorderColor.GetHashCode();
            hash = hash * 37 + rightBorderColor.GetHashCode();
            hash = hash * 37 + topBorderColor.GetHashCode();
            hash = hash * 37 + bottomBorderColor.GetHashCode();
            // Packs the diagonal flags into bits 0–1, the diagonal style from bit 2 and the
            // pattern style from bit 10, reading them back through the properties.
            hash = hash * 37 + (
                (DiagonalDown ? 1 : 0) |
                (DiagonalUp ? 2 : 0) |
                ((byte)DiagonalBorderStyle << 2) |
                ((short)PatternStyle << 10));
            hash = hash * 37 + diagonalBorderColor.GetHashCode();
            hash = hash * 37 + patternBackColor.GetHashCode();
            hash = hash * 37 + patternForeColor.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Compares for equality two format instances.
        /// </summary>
        /// <param name="left">Left <see cref="ExtendedFormat"/> instance</param>
        /// <param name="right">Right <see cref="ExtendedFormat"/> instance</param>
        /// <returns>True, if format instances were equal, false - otherwise.</returns>
        public static bool operator ==(ExtendedFormat left, ExtendedFormat right)
        {
            // The same instance, or two nulls, counts as equal before any field is read.
            if (object.ReferenceEquals(left, right))
            {
                return true;
            }
            // Exactly one side being null counts as unequal, so the byte loop never reads from a
            // null reference.
            if (object.ReferenceEquals(left, null))
            {
                return false;
            }
            if (object.ReferenceEquals(right, null))
            {
                return false;
            }
            // Starts at offset 4, skipping the header, so two formats whose headers differ still
            // compare equal if their data matches.
            for (int i = 4; i < left.ba.Length; i++)
            {
                byte leftValue = left.ba[i];
                byte rightValue = right.ba[i];
                if (leftValue != rightValue)
                {
                    return false;
                }
            }

            // Colors are compared by Color's own equality, which treats a named color and the same
            // ARGB value as different.
            if (left.leftBorderColor != right.leftBorderColor)
            {
                return false;
            }
            if (left.rightBorderColor != right.rightBorderColor)
            {
                return false;
            }
            if (left.topBorderColor != right.topBorderColor)
            {
                return false;
            }
            if (left.bottomBorderColor != right.bottomBorderColor)
            {
                return false;
            }
            if (left.diagonalBorderColor != right.diagonalBorderColor)
            {
                return false;
            }
            if (left.patternForeColor != right.patternForeColor)
            {
                return false;
            }

            if (left.patternBackColor != right.patternBackColor)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets value of operator !=.
        /// </summary>
        /// <param name="left">Left-hand operand</param>
        /// <param name="right">Right-hand operand</param>
        /// <returns>Boolean value.</returns>
        public static bool operator !=(ExtendedFormat left, ExtendedFormat right)
        {
            // Defined through == so the two operators can never disagree.
            return (!(left == right));
        }


        /// <summary>
        ///     Overridden method. Returns true if the formats are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Null is checked first; the second check through == below would also catch it.
            if (obj == null)
            {
                return false;
            }

            // An object of any other type is not equal, even if it has the same fields.
            ExtendedFormat format = obj as ExtendedFormat;
            if (format == null)
            {
                return false;
            }

            // Value equality through operator ==, not reference equality.
            return this == format;
        }

        /// <param name="xf">
        /// </param>
        public bool Equals(ExtendedFormat xf)
        {
            // A null argument goes to operator ==, which returns false without throwing.
            return this == xf;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposes an instance of the <see cref="ExtendedFormat">Format</see> class.
        /// </summary>
        ~ExtendedFormat()
        {
            // From the finalizer only false is passed, so the managed buffer is left to the
            // garbage collector.
            Dispose(false);
        }

        /// <summary>
        /// Disposes resources used by this instance of <see cref="ExtendedFormat">Format</see>.
        /// </summary>
        public void Dispose()
        {
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            Dispose(true);
            // After an explicit Dispose the finalizer is not needed and is removed from the queue.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Implements IDisposable pattern. 
        /// </summary>
        protected virtual void Dispose(bool disposeManagedResources)
        {
            // Avoid multiple Dispose calls such as explicit call to Dispose 
            // folowed by call to finalizer.				
            if (!disposed)
            {
                // Only an explicit Dispose clears the buffer. After that ba is null, so members
                // that read it must not be called again.
                if (disposeManagedResources)
                {
                    // Dispose managed resources.
                    if (ba != null)
                    {
                        ba = null;
                    }
                }
            }
            // Set on every call, so any later call skips the work above.
            disposed = true;
        }

        #endregion
    }
}
