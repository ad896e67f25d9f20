/*
 * Builds an EAN-13 barcode: the encoded text is the first 12 data digits plus a computed check
 * digit, and it is drawn as left guard, six left digits, center guard, six right digits and right
 * guard. BuildBarRectangles lays out the bars and records the pixel spans of the two digit groups
 * in the four group fields. DrawCaption and GetCaptionFont read those spans, so bar layout must
 * run before caption drawing or font sizing. With the caption below, the leading digit is drawn
 * left of the bars, each group's digits are centered under that group, and subclasses can add
 * trailing text.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using Bytescout.BarCode;
using Bytescout.BarCode.Internal;

/// <summary>
/// This is the most widely used encoding standard, comprising EAN (the European standard) and UPC (the US standard).
/// </summary>
internal class Ean13Symbology : BarcodeSymbology
{
	/// <summary>
	/// Pixel x-bounds of the left and right digit groups, measured from the barcode's left edge;
	/// zero until BuildBarRectangles runs.
	/// </summary>
	protected int LeftGroupStart;

	protected int LeftGroupEnd;

	protected int RightGroupStart;

	protected int RightGroupEnd;

	/// <summary>
	/// Module strings for the guards, where '1' is a dark module; the fields are protected and
	/// non-readonly, so subclasses can change them.
	/// </summary>
	protected string LeftGuardPattern = "101";

	protected string CenterGuardPattern = "01010";

	protected string RightGuardPattern = "101";

	public Ean13Symbology()
		: base(TrueSymbologyType.EAN13)
	{
	}

	public Ean13Symbology(BarcodeSymbology code)
		: base(code, TrueSymbologyType.EAN13)
	{
		LeftGuardPattern = "101";
		CenterGuardPattern = "01010";
		RightGuardPattern = "101";
	}

	protected override string GetDefaultData()
	{
		return "482197300314";
	}

	public override bool ValidateData(string value, bool extended)
	{
		// A 12-digit value gets its check digit computed later; a 13-digit value must already
		// carry the correct one, and extended mode accepts only the 13-digit form.
		if (value.Length != 12 && value.Length != 13) return false;

		if (value.Length == 12 && extended) return false;

		if (value.Length == 13 )
		{
			char checksum = ComputeCheckDigit(value.Substring(0, 12));
			if (value[12] != checksum)
			{
				return false;
			}
		}

		foreach (char ch in value)
		{
			if (Digits.IndexOf(ch) == -1)
			{
				return false;
			}
		}

		return true;
	}

	public override string GetAllowedCharsHint()
	{
		return "000012345678";
	}

	public override string GetEncodedText(bool fast)
	{
		// Only the first 12 characters are used, so a 13th digit in EncodedData is replaced by a
		// freshly computed check digit; EncodedData must hold at least 12 characters.
		string value12 = EncodedData.Substring(0, 12);
		return value12 + ComputeCheckDigit(value12);
	}

	protected override string GetCharPattern(char ch)
	{
		// No per-character patterns are used; the bars come from DrawLeftGroup and DrawRightGroup
		// instead.
		return null;
	}

	/// <exclude/>
	protected static string GetOddPattern(char digit)
	{
		// Each digit maps to a 7-module pattern; any other character yields a 4-module fallback,
		// which would make the symbol shorter than 95 modules.
		switch (digit)
		{
			case '0':
				return "0001101";
			case '1':
				return "0011001";
			case '2':
				return "0010011";
			case '3':
				return "0111101";
			case '4':
				return "0100011";
			case '5':
				return "0110001";
			case '6':
				return "0101111";
			case '7':
				return "0111011";
			case '8':
				return "0110111";
			case '9':
				return "0001011";
		}
		return "1010";
	}

	/// <summary>
	/// Inverts every module of the odd pattern and reverses their order; DrawLeftGroup uses this
	/// for the 'e' positions.
	/// </summary>
	protected static string GetReversedBits(char digit)
	{
		string s = GetOddPattern(digit);

		StringBuilder ret = new StringBuilder();
		for (int i = s.Length - 1; i >= 0; i--)
		{
			switch (s[i])
			{
				case '0':
					ret.Append("1");
					break;
				default:
					ret.Append("0");
					break;
			}
		}

		return ret.ToString();
	}

	/// <summary>
	/// Inverts every module of the odd pattern without reversing it; the right group always uses
	/// this set.
	/// </summary>
	protected static string GetBits(char digit)
	{
		string s = GetOddPattern(digit);

		StringBuilder ret = new StringBuilder();
		for (int i = 0; i < s.Length; i++)
		{
			switch (s[i])
			{
				case '0':
					ret.Append("1");
					break;
				default:
					ret.Append("0");
					break;
			}
		}

		return ret.ToString();
	}

	/// <summary>
	/// Returns the odd/even choice for the six left-group digits, selected by the leading digit,
	/// which is itself encoded only through this choice; unknown characters fall back to all odd.
	/// </summary>
	protected virtual string GetDigitName(char digit)
	{
		switch (digit)
		{
			case '0': return "oooooo";
			case '1': return "ooeoee";
			case '2': return "ooeeoe";
			case '3': return "ooeeeo";
			case '4': return "oeooee";
			case '5': return "oeeooe";
			case '6': return "oeeeoo";
			case '7': return "oeoeoe";
			case '8': return "oeoeeo";
			case '9': return "oeeoeo";
			default: return "oooooo";
		}
	}

	/// <summary>
	/// Digits at even indices weigh 1 and at odd indices weigh 3, and the check is the amount that
	/// brings the sum up to a multiple of 10. For 482197300314: 4+2+9+3+0+1 = 19, (8+1+7+0+3+4)×3 =
	/// 69, total 88, 88 mod 10 = 8, check = 10−8 = 2.
	/// </summary>
	protected virtual char ComputeCheckDigit(string value)
	{
		int i, sum, mod;

		for (i = 0, sum = 0; i < value.Length; i++)
		{
			// use odd/even
			if (i % 2 == 0)
			{
				sum += GetDigitValue(value[i]);
			}
			else // x3
			{
				sum += GetDigitValue(value[i]) * 3;
			}
		}

		mod = sum % 10;
		if (mod == 0)
		{
			return '0';
		}

		return Digits[10 - mod];
	}

	protected static int GetDigitValue(char digit)
	{
		// The digit's value is its index in Digits; anything else throws BarcodeException rather
		// than returning a value.
		int value = Digits.IndexOf(digit);
		if (value == -1)
		{
			throw new BarcodeException("Invalid EAN13 digit.");
		}

		return value;
	}

	protected override Size BuildBarRectangles(Graphics g, Font textFont)
	{
		Size ret = new Size();

		int offsetX = 0;
		int offsetY = 0;

		int barWidth = NarrowBarWidth;
		Size textSize = MeasureCaption(g, textFont);
		// The guard bars are taller than the data bars by half the caption height, so they extend
		// down into the caption area between the digit groups.
		int barsHeight = BarHeight + textSize.Height / 2;

		// Each step returns the advanced x offset, so the order fixes the layout: 3 + 42 + 5 + 42
		// + 3 = 95 modules, for example 190 pixels when NarrowBarWidth is 2.
		offsetX = DrawBars(LeftGuardPattern, offsetX, offsetY, barWidth, barsHeight);
		LeftGroupStart = offsetX;
		offsetX = DrawLeftGroup(offsetX, offsetY);
		LeftGroupEnd = offsetX;
		offsetX = DrawBars(CenterGuardPattern, offsetX, offsetY, barWidth, barsHeight);
		RightGroupStart = offsetX;
		offsetX = DrawRightGroup(offsetX, offsetY);
		RightGroupEnd = offsetX;
		offsetX = DrawBars(RightGuardPattern, offsetX, offsetY, barWidth, barsHeight);

		ret.Width = offsetX;
		ret.Height = BarHeight + textSize.Height / 2;

		return ret;
	}
	
	protected virtual int DrawLeftGroup(int offsetX, int offsetY)
	{
		string s = GetEncodedText(false);
		// s[0] is not drawn as bars; it only selects which pattern set each of s[1]..s[6] uses.
		string parity = GetDigitName(s[0]);
		for (int i = 0; i < 6; i++)
		{
			string code = null;
			if (parity[i] == 'o')
			{
				code = GetOddPattern(s[1 + i]);
			}
			else
			{
				code = GetReversedBits(s[1 + i]);
			}
			offsetX = DrawBars(code, offsetX, offsetY, NarrowBarWidth, BarHeight);
		}

		return offsetX;
	}
	
	protected virtual int DrawRightGroup(int offsetX, int offsetY)
	{
		string s = GetEncodedText(false);
		// Encodes s[7]..s[12], so the check digit is the last right-group digit.
		for (int i = 0; i < 6; i++)
		{
			string code = GetBits(s[7 + i]);
			offsetX = DrawBars(code, offsetX, offsetY, NarrowBarWidth, BarHeight);
		}
		return offsetX;
	}

	protected int DrawBars(string digitString, int offsetX, int offsetY, int barWidth, int barHeight)
	{
		// Every character advances the offset by one module width, but only '1' adds a rectangle;
		// light modules are left as gaps.
		for (int i = 0; i < digitString.Length; ++i)
		{
			bool black = (digitString[i] == '1');
			if (black)
			{
				barRectangles.Add(new Rectangle(offsetX, offsetY, barWidth, barHeight));
			}
			offsetX += barWidth;
		}
		return offsetX;
	}

	protected override int GetCaptionLeftOffset(Graphics g, Font textFont)
	{
		Size size;

		if (ShowCaption && CaptionLocation == CaptionPosition.Below)
		{
			// Reserves room left of the bars for the leading digit, which DrawCaptionBackground
			// draws outside the guards.
			size = g.MeasureString(DisplayText.Substring(0, 1), textFont).ToSize();

			return size.Width;
		}

		if (ShowCaption && CaptionLocation == CaptionPosition.Before)
		{
			return base.GetCaptionLeftOffset(g, textFont);
		}

		return 0;
	}

	protected override Size MeasureBottomCaption(Graphics g, Font textFont)
	{
		Size size;

		if (ShouldDrawCaption)
		{
			if (CaptionLocation == CaptionPosition.Below)
			{
				size = MeasureCaption(g, textFont);
				// Half of the padded caption height is returned because the other half is already
				// covered by the guard bars reaching down into the text.
				int add = BarcodeImageHelper.GetFontScale(textFont);

				size.Height += add;

				size.Height /= 2;

				return size;
			}
		}

		size = new Size();

		return size;
	}

	protected virtual string GetLeadingDigit()
	{
		if (DisplayText.Length >= 1)
		{
			return DisplayText.Substring(0, 1);
		}
		return string.Empty;
	}

	protected virtual string GetLeftGroupText()
	{
		if (DisplayText.Length >= 1)
		{
			// For 4821973003142, the left text is "821973" (indices 1 to 6) and the right text is
			// "003142" (index 7 to the end).
			return DisplayText.Substring(1, Math.Min(DisplayText.Length - 1, 6));
		}
		return string.Empty;
	}

	protected virtual string GetRightGroupText()
	{
		if (DisplayText.Length >= 7)
		{
			return DisplayText.Substring(7);
		}
		return string.Empty;
	}

	protected virtual string GetTrailingText()
	{
		// Empty here; DrawCaptionOverlay draws nothing unless a subclass returns text.
		return string.Empty;
	}

	protected override void DrawCaptionBackground(Graphics g, Brush b, Font f, Point barLocation)
	{
		CaptionPosition position = this.CaptionLocation;
		if (position == CaptionPosition.Below)
		{
			string text = GetLeadingDigit();
			if (text.Length != 0)
			{
				SizeF textSizeF = g.MeasureString(text, f);
				int textSpacing;
				// A CaptionGap of -1 means the gap below the bars comes from the font's scale.
				if (this.CaptionGap == -1)
				{
					textSpacing = BarcodeImageHelper.GetFontScale(f);
				}
				else
				{
					textSpacing = this.CaptionGap;
				}
				// Clamped so that a negative bar location never places the text above the top of
				// the image.
				int calcTop = Math.Max(barLocation.Y + this.BarHeight + textSpacing, 0);
				using (StringFormat s = new StringFormat())
				{
					s.Alignment = StringAlignment.Center;
					BarcodeImageHelper.SetCharacterTrimming(s);
					RectangleF txtPosition = new Rectangle(barLocation.X, calcTop, (int)(textSizeF.Width + 1), (int)(textSizeF.Height + 1));
					
					g.DrawString(text, f, b, txtPosition, s);
				}
			}
		}
	}

	protected override void DrawCaption(Graphics g, Brush b, Font f, Point barLocation)
	{
		if (this.CaptionLocation == CaptionPosition.Below)
		{
			int textSpacing;
			if (this.CaptionGap == -1)
			{
				textSpacing = BarcodeImageHelper.GetFontScale(f);
			}
			else
			{
				textSpacing = this.CaptionGap;
			}
			int shiftY = barLocation.Y + this.BarHeight + textSpacing;

			Size size = MeasureCaption(g, f);
			using (StringFormat sf = new StringFormat())
			{
				sf.Alignment = StringAlignment.Center;
				BarcodeImageHelper.SetCharacterTrimming(sf);
				string leftText = GetLeftGroupText();
				if (leftText.Length != 0)
				{
					// The group spans come from BuildBarRectangles, so the text is centered under
					// each digit group and shifted by where the bars were placed.
					RectangleF leftPosition = new Rectangle(LeftGroupStart, shiftY, LeftGroupEnd - LeftGroupStart, size.Height);
					leftPosition.X += barLocation.X;
					g.DrawString(leftText, f, b, leftPosition, sf);
				}

				string rightText = GetRightGroupText();
				if (rightText.Length != 0)
				{
					RectangleF rightPosition = new Rectangle(RightGroupStart, shiftY, RightGroupEnd - RightGroupStart, size.Height);
					rightPosition.X += barLocation.X;

					g.DrawString(rightText, f, b, rightPosition, sf);
				}
			}
			return;
		}

		base.DrawCaption(g, b, f, barLocation);
	}

	protected override void DrawCaptionOverlay(Graphics g, Brush b, Font f, Point barLocation)
	{
		CaptionPosition position = this.CaptionLocation;
		if (position == CaptionPosition.Below)
		{
			string text = GetTrailingText();
			if (text.Length == 0)
			{
				return;
			}
			SizeF textSizeF = g.MeasureString(text, f);
			// Unlike the other caption methods, this always uses the font-scale gap and ignores
			// CaptionGap.
			int textSpacing = BarcodeImageHelper.GetFontScale(f);
			int calcTop = Math.Max(barLocation.Y + this.BarHeight + textSpacing, 0);
			using (StringFormat s = new StringFormat())
			{
				s.Alignment = StringAlignment.Center;
				BarcodeImageHelper.SetCharacterTrimming(s);
				RectangleF txtPosition = new Rectangle(barLocation.X + captionSize.Width, calcTop, (int)(textSizeF.Width + 1), (int)(textSizeF.Height + 1));
				g.DrawString(text, f, b, txtPosition, s);
			}
		}
	}

	protected override Font GetCaptionFont(Graphics g, CaptionPosition cp)
	{
		switch (cp)
		{
			case CaptionPosition.Below:
				{
					// Despite its name, height is the width of the right group's span; maxSize is
					// the narrower of the two spans, or the left span when the right span is zero.
					float width = LeftGroupEnd - LeftGroupStart;
					float height = RightGroupEnd - RightGroupStart;

					float maxSize = height;
					if (width < height || height == 0)
					{
						maxSize = width;
					}

					Font middleCaptionFont = ResizeFont(GetLeftGroupText(), g, CaptionFont, maxSize);
					Font rightCaptionFont = ResizeFont(GetRightGroupText(), g, CaptionFont, maxSize);
					// Both group texts are fitted to the same width, and the smaller font is
					// returned so they match; the other font is disposed, and the caller owns the
					// returned font.
					if (rightCaptionFont.Size < middleCaptionFont.Size)
					{
						middleCaptionFont.Dispose();
						return rightCaptionFont;
					}
					else
					{
						rightCaptionFont.Dispose();
						return middleCaptionFont;
					}
				}
			default:
				return base.GetCaptionFont(g, cp);
		}
	}

	private static Font ResizeFont(string caption, Graphics g, Font font, float needSize)
	{
		if (caption == null)
		{
			return font.Clone() as Font;
		}

		FontStyle style = font.Style;
		string familyName = font.Name;

		float sizeInPoints = 0;

		sizeInPoints = font.SizeInPoints;

		Font newFont = null;

		SizeF msrStr = g.MeasureString(caption, font);
		// Shrinks in 0.5-point steps until the text fits or the size reaches 1 point, disposing
		// each font that is replaced. If no shrinking is needed, a clone is returned, so the
		// result is always a new font the caller must dispose.
		while (msrStr.Width > needSize && sizeInPoints > 1)
		{
			if (newFont != null)
			{
				newFont.Dispose();
			}
			sizeInPoints -= 0.5f;
			newFont = new Font(familyName, sizeInPoints, style);

			msrStr = g.MeasureString(caption, newFont);
		}

		if (newFont == null)
		{
			return font.Clone() as Font;
		}

		return newFont;
	}
	protected static string Digits = "0123456789";

}
