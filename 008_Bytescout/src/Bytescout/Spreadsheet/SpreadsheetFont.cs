using System;
using System.Collections.Generic;
using System.Text;
using Bytescout.Spreadsheet.Constants;
using System.ComponentModel;
using Bytescout.Spreadsheet.COM;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Bytescout.Spreadsheet
{
	/// <summary>
	/// Named spreadsheet font.
	/// </summary>
	[
		ClassInterface(ClassInterfaceType.AutoDual),
		TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))
	]
	public class SpreadsheetFont : ISpreadsheetFont, IDisposable
	{
		bool disposed;

		private	Color			color	= SystemColors.WindowText;

		private	string			name;

		private float height;

		private byte family;

		private byte weight;

		/// <summary>
		/// Boldface font.
		/// </summary>
		private bool bold;

		/// <summary>
		/// Italic font.
		/// </summary>
		private bool italic;

		/// <summary>
		/// Strikeout font.
		/// </summary>
		private bool struckOut;

		/// <summary>
		/// Shadowed font.
		/// </summary>
		private bool shadow;

		/// <summary>
		/// Outline font.
		/// </summary>
		private bool outline;

		/// <summary>
		/// Condensed font.
		/// </summary>
		private bool condensed;

		/// <summary>
		/// Extended font.
		/// </summary>
		private bool extended;

		private UInt16 colorIndex = 64;

		internal int fontIndex;

		internal SpreadsheetFont()
		{
			name = String.Empty;
			height = 10;
		}

		internal SpreadsheetFont(byte[] buffer, bool legacy)
		{
			height = (float) (BitConverter.ToUInt16(buffer, 4) / 20d);
			UInt16 options = BitConverter.ToUInt16(buffer, 6);
			italic = (options & 2) == 2;
			struckOut = (options & 8) == 8;
			outline = (options & 16) == 16;
			shadow = (options & 32) == 32;
			condensed = (options & 64) == 64;
			extended = (options & 128) == 128;
			colorIndex = BitConverter.ToUInt16(buffer, 8);
			color = XLSPallette.GetColor(colorIndex, legacy);
			bold = BitConverter.ToUInt16(buffer, 10) > 550;
			Escapement = (FontEscapementType) (BitConverter.ToUInt16(buffer, 12) & 3);
			switch (buffer[14])
			{
				case 1:
					Underline = FontUnderlineStyle.Single;
					break;
				case 2:
					Underline = FontUnderlineStyle.Double;
					break;
				case 33:
					Underline = FontUnderlineStyle.SingleAccounting;
					break;
				case 34:
					Underline = FontUnderlineStyle.DoubleAccounting;
					break;
				default:
					Underline = FontUnderlineStyle.None;
					break;
			}
			weight = buffer[15];
			family = buffer[16];
			if (legacy)
			{
				name = Record.GetLegacyStringBr(buffer, 18);
			}
			else
			{
				name = Record.GetStringBr(buffer, 18);
			}
		}

		/// <summary>
		/// Constructs font.
		/// </summary>
		/// <remarks>
		/// Other characteristics are set to reasonable defaults.
		/// </remarks>
		/// <param name="FontName">Font name.</param>
		/// <param name="Size">Height, in points.</param>
		public SpreadsheetFont(string FontName, float Size)
		{
			name = FontName;
			height = Size;
		}

		/// <summary>
		/// Constructs font with several properties.
		/// </summary>
		/// <remarks>
		/// Some other characteristics are deduced based on the argument values.
		/// </remarks>
		/// <param name="FontName">The name of the font.</param>
		/// <param name="Size">The size of the font.</param>
		/// <param name="Style">Font style.</param>
		/// <param name="color">Font color.</param>
		/// <param name="Escapement">Font escapement type.</param>
		/// <param name="Underline">Underline style.</param>
		/// <param name="CharSet">GDI character set.</param>
		public SpreadsheetFont(string FontName, float Size, FontStyle Style,
			Color color, FontEscapementType Escapement, FontUnderlineStyle Underline,
			byte CharSet)
		{
			this.name = FontName;
			this.height = Size;
			SetOldStyle(Style);
			SetNewStyle();
			this.color = color;
			this.Escapement = Escapement;
			this.Underline = Underline;
			this.family = CharSet;
		}

		internal SpreadsheetFont(string aName, float aHeight, FontStyle aStyle,
			Color aColor, byte aFamily, byte aWeight, bool aExtended, bool aCondensed,
			bool aOutline, bool aShadow, FontEscapementType aEscapement, FontUnderlineStyle aUnderline)
		{
			name = aName;
			height = aHeight;
			SetOldStyle(aStyle);
			SetNewStyle();
			color = aColor;
			family = aFamily;
			weight = aWeight;
			extended = aExtended;
			condensed = aCondensed;
			outline = aOutline;
			shadow = aShadow;
			Escapement = aEscapement;
			Underline = aUnderline;
		}

		internal SpreadsheetFont(System.Drawing.Font gdiFont)
		{
			name = gdiFont.Name;
			height = gdiFont.Size;
			SetOldStyle(gdiFont.Style);
			family = gdiFont.GdiCharSet;
		}


		internal SpreadsheetFont(SpreadsheetFont otherFont)
		{
			name = otherFont.name;
			color = otherFont.color;
			height = otherFont.height;
			family = otherFont.family;
			weight = otherFont.weight;
			bold = otherFont.bold;
			italic = otherFont.italic;
			extended = otherFont.extended;
			condensed = otherFont.condensed;
			outline = otherFont.outline;
			shadow = otherFont.shadow;
			struckOut = otherFont.struckOut;
			Underline = otherFont.Underline;
			Escapement = otherFont.Escapement;
		}

		internal SpreadsheetFont(SpreadsheetFont otherFont, string name) : this(otherFont)
		{
			this.name = name;
			SetNewStyle();
		}

		internal SpreadsheetFont(SpreadsheetFont otherFont, float height) : this(otherFont)
		{
			this.height = height;
		}

		internal SpreadsheetFont(SpreadsheetFont otherFont, Color color) : this(otherFont)
		{
			this.color = color;
		}

		internal SpreadsheetFont(SpreadsheetFont otherFont, FontStyle style) : this(otherFont)
		{
			SetOldStyle(style);
			SetNewStyle();
		}

		internal SpreadsheetFont(SpreadsheetFont otherFont, FontEscapementType escapement) : this(otherFont)
		{
			this.Escapement = escapement;
		}

		internal SpreadsheetFont(SpreadsheetFont otherFont, FontUnderlineStyle underline) : this(otherFont)
		{
			this.Underline = underline;
		}

		internal SpreadsheetFont(Font gdiFont, SpreadsheetFont oldFont) : this(oldFont)
		{
			this.name = gdiFont.Name;
			this.height = gdiFont.Size;
			SetOldStyle(gdiFont.Style);
			family = gdiFont.GdiCharSet;
			SetNewStyle();
		}

		/// <summary>
		/// Returns a hash code for this font.
		/// </summary>
		/// <returns>
		/// A hash code for this object. 
		/// </returns>
		public override int GetHashCode()
		{
			int result = name.GetHashCode() ^ color.GetHashCode() ^ height.GetHashCode();
			result = result * 37 + ((family << 8) + weight);
			int flags = (bold ? 1 : 0) | (italic ? 2 : 0) | (extended ? 4 : 0) |
				(condensed ? 8 : 0) | (outline ? 16 : 0) | (shadow ? 32 : 0) |
				(struckOut ? 64 : 0);
			result = result * 37 + ((((ushort) Escapement) << 14) + (((byte) Underline) << 8) + flags);
			return result;
		}

		/// <summary>
		/// Indicates whether the values of two specified <see cref="SpreadsheetFont"></see>
		/// objects are equal.
		/// </summary>
		/// <param name="left">A <see cref="SpreadsheetFont"></see> to test.</param>
		/// <param name="right">A <see cref="SpreadsheetFont"></see> to test.</param>
		/// <returns>
		/// true if left and right have the same value; otherwise, false.
		/// </returns>
		public static bool operator == (SpreadsheetFont left, SpreadsheetFont right)
		{
            if (object.ReferenceEquals(left, right))
				return true;

			if (object.ReferenceEquals(left, null))
				return false;

			if (object.ReferenceEquals(right, null))
				return false;

			if (left.name != right.name)
				return false;

			if (left.color.ToArgb() != right.color.ToArgb())
				return false;

			if (left.height != right.height)
				return false;

			if (left.family != right.family)
				return false;

			if (left.weight != right.weight)
				return false;

			if (left.bold != right.bold)
				return false;

			if (left.italic != right.italic)
				return false;

			if (left.extended != right.extended)
				return false;

			if (left.condensed != right.condensed)
				return false;

			if (left.outline != right.outline)
				return false;

			if (left.shadow != right.shadow)
				return false;

			if (left.struckOut != right.struckOut)
				return false;

			if (left.Underline != right.Underline)
				return false;

			if (left.Escapement != right.Escapement)
				return false;

			return true;
		}

		/// <summary>
		/// Indicates whether the values of two specified <see cref="SpreadsheetFont"></see>
		/// objects are different.
		/// </summary>
		/// <param name="left">A <see cref="SpreadsheetFont"></see> to test.</param>
		/// <param name="right">A <see cref="SpreadsheetFont"></see> to test.</param>
		/// <returns>
		/// true if left and right have different values; otherwise, false.
		/// </returns>
		public static bool operator != (SpreadsheetFont left, SpreadsheetFont right)
		{
			return ! (left == right);
		}

		/// <summary>
		/// Returns whether this font and the specified object are equal.
		/// </summary>
		/// <param name="obj">The object to test against.</param>
		/// <returns>
		/// true if this font equals the specified object; otherwise, false.
		/// </returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			SpreadsheetFont otherFont = obj as SpreadsheetFont;
			if ((object) otherFont == null)
				return false;

			return this == otherFont;
		}


		/// <overloads>
		/// Returns whether the specified font has the same property as this font. 
		/// </overloads>
		/// <summary>
		/// Returns whether the specified font has the same property as this font. 
		/// </summary>
		/// <param name="font">The font to test.</param>
		/// <returns>
		/// true if font has the same property as this font; otherwise, false.
		/// </returns>
		public bool Equals(SpreadsheetFont font)
		{
			return this == font;
		}

		/// <summary>
		/// Gets GDI font associated with this font.
		/// </summary>
		[Browsable(false)]
		public Font Font
		{
			get
			{
				return new Font(name, height, this.Style, GraphicsUnit.Point, family, false);
			}
		}

		internal byte[] GetBytes(SupBook supBook)
		{
			byte[] result = new byte[20 + name.Length * 2];
            System.BitConverter.GetBytes((UInt16)49).CopyTo(result, 0);
			System.BitConverter.GetBytes((UInt16)(16 + name.Length * 2)).CopyTo(result, 2);
			System.BitConverter.GetBytes((UInt16)(height * 20)).CopyTo(result, 4);
			UInt16 options = 0;
			if (bold)
				options |= 1;
			if (italic)
				options |= 2;
			if (Underline != FontUnderlineStyle.None)
				options |= 4;
			if (struckOut)
				options |= 8;
			if (outline)
				options |= 16;
			if (shadow)
				options |= 32;
			if (condensed)
				options |= 64;
			if (extended)
				options |= 128;
			System.BitConverter.GetBytes(options).CopyTo(result, 6);
			System.BitConverter.GetBytes((UInt16)XLSPallette.Index(color, supBook)).CopyTo(result, 8);
			UInt16 boldWeight = (UInt16) (bold ? 700 : 400);
			System.BitConverter.GetBytes(boldWeight).CopyTo(result, 10);
			System.BitConverter.GetBytes((UInt16) Escapement).CopyTo(result, 12);
			switch (Underline)
			{
				default:
					result[14] = 0;
					break;
				case FontUnderlineStyle.Single:
					result[14] = 1;
					break;
				case FontUnderlineStyle.Double:
					result[14] = 2;
					break;
				case FontUnderlineStyle.SingleAccounting:
					result[14] = 33;
					break;
				case FontUnderlineStyle.DoubleAccounting:
					result[14] = 34;
					break;
			}
			result[15] = weight;
			result[16] = family;
			byte[] fontName = Record.GetStringBytesBr(name);
			fontName.CopyTo(result, 18);
			return result;
		}

		/// <summary>
		/// Height, in points.
		/// </summary>
		public float Height { get { return height; } }

		/// <summary>
		/// Italic font.
		/// </summary>
		public bool Italic { get { return italic; } }

		/// <summary>
		/// Strikeout font.
		/// </summary>
		public bool StruckOut { get { return struckOut; } }

		/// <summary>
		/// Font's color.
		/// </summary>
		public Color FontColor
		{
			get
			{
				return color;
			}
		}

		internal void SetFontColor(Color c)
		{
			color = c;
		}

		internal UInt16 FontColorIndex { get {
				return colorIndex;
			}
		}

		internal UInt16 IndexOfUsedColor(Color[] palette)
		{
			return XLSPallette.Index(color, palette);
		}

		/// <summary>
		/// Boldface font.
		/// </summary>
		public bool Bold { get { return bold; } }

		/// <summary>
		/// Superscript/subscript option.
		/// </summary>
		public FontEscapementType Escapement{ get; private set; }

		/// <summary>
		/// Type of underlining.
		/// </summary>
		public FontUnderlineStyle Underline { get; private set; }


		internal byte WeightRaw { get { return weight; } }

		/// <summary>
		/// GDI character set.
		/// </summary>
		[Description("GDI character set.")]
		public byte CharacterSet { get { return family; } }

		/// <summary>
		/// The name of this font.
		/// </summary>
		public string FontName { get { return name; } }

		/// <summary>
		/// Gets style information.
		/// </summary>
		[ComVisible(false)]
		public FontStyle Style
		{
			get
			{
				FontStyle result = FontStyle.Regular;
				if (bold)
				{
					result |= FontStyle.Bold;
				}
				if (italic)
				{
					result |= FontStyle.Italic;
				}
				if (struckOut)
				{
					result |= FontStyle.Strikeout;
				}
				return result;
			}
		}

		private void SetOldStyle(FontStyle newStyle)
		{
			bold = (newStyle & FontStyle.Bold) == FontStyle.Bold;
			italic = (newStyle & FontStyle.Italic) == FontStyle.Italic;
			struckOut = (newStyle & FontStyle.Strikeout) == FontStyle.Strikeout;
		}

		private void SetNewStyle()
		{
			if (name == "Arial Narrow")
			{
				italic = true;
			}
			if (name == "Small Fonts")
			{
				bold = true;
			}
		}

		/// <summary>
		/// Finalizes this instance.
		/// </summary>
		~SpreadsheetFont()
		{
			Dispose(false);
		}

		/// <summary>
		/// Releases all resources used by this <see cref="T:SpreadsheetFont"></see>.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposeManagedResources)
		{
			// Check to see if Dispose has already been called.
			if (!this.disposed)
			{
				if (disposeManagedResources)
				{
					// Dispose managed resources.
					if (Font != null)
					{
						Font.Dispose();
					}
				}

				// Note disposing has been done.
				disposed = true;

			}
		}
	}
}
