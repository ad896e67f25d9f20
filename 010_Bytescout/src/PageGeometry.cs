/*
 * Supplies page sizes in points for named paper formats and parses two-part dimension strings,
 * converting each part with ParseLength. GetRect picks a portrait size and swaps width and height
 * for landscape. TryParseDimensions splits the text and, depending on throwOnError, either throws
 * or returns false on bad input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Bytescout.PDF;

static partial class PaperSizes {
	private const float PointsPerPoint = 1f;
	private const float PointsPerCentimeter = 28.346457f;
	private const float PointsPerInch = 72f;
	private const float PointsPerMillimeter = 2.8346457f;
	private const float PointsPerPica = 12f;
	private const float PointsPerPixel = 0.75f;

	/// <summary>
	/// Maps each unit key to the number of points in one of that unit; 2.54 cm times 28.346457
	/// gives 72 points, one inch.
	/// </summary>
	private static readonly Dictionary<string, float> unitFactors = new Dictionary<string, float>
	{
		{ StringLookup.Get("", 59484), PointsPerPoint },
		{ StringLookup.Get("", 58610), PointsPerCentimeter },
		{ StringLookup.Get("", 62608), PointsPerInch },
		{ StringLookup.Get("", 59416), PointsPerMillimeter },
		{ StringLookup.Get("", 61866), PointsPerPica },
		{ StringLookup.Get("", 58379), PointsPerPixel },
	};

	/// <summary>
	/// Sizes are portrait, in points, with the origin left at 0,0; Letter 612 × 792 is 8.5 × 11
	/// inches at 72 points per inch. A format without a case leaves the size at 0 × 0. Landscape
	/// swaps the sides, so A4 becomes 841.89 × 595.28.
	/// </summary>
	public static RectangleF GetRect(PaperFormat paperSize, PaperOrientation orientation) {
		var rect = new RectangleF();

		switch (paperSize) {
		   
			case PaperFormat.A0:
				rect.Size = new SizeF(2383.94f, 3370.39f);
				break;
			case PaperFormat.A1:
				rect.Size = new SizeF(1683.78f, 2383.94f);
				break;
			case PaperFormat.A2:
				rect.Size = new SizeF(1190.55f, 1683.78f);
				break;
			case PaperFormat.A3:
				rect.Size = new SizeF(841.89f, 1190.55f);
				break;
			case PaperFormat.A4:
				rect.Size = new SizeF(595.28f, 841.89f);
				break;
			case PaperFormat.A5:
				rect.Size = new SizeF(419.53f, 595.28f);
				break;
			case PaperFormat.A6:
				rect.Size = new SizeF(297.64f, 419.53f);
				break;
			case PaperFormat.B4:
			case PaperFormat.JISB4:
				rect.Size = new SizeF(708.66f, 1000.63f);
				break;
			case PaperFormat.B5:
			case PaperFormat.JISB5:
				rect.Size = new SizeF(498.9f, 708.66f);
				break;
			case PaperFormat.Executive:
				rect.Size = new SizeF(323.15f, 459.21f);
				break;
			case PaperFormat.Folio:
				rect.Size = new SizeF(311.81f, 623.62f);
				break;
			case PaperFormat.Statement:
				rect.Size = new SizeF(522f, 756f);
				break;
			case PaperFormat.Ledger:
				rect.Size = new SizeF(612f, 936f);
				break;
			case PaperFormat.Legal:
				rect.Size = new SizeF(612f, 1008f);
				break;
			case PaperFormat.Letter:
				rect.Size = new SizeF(612f, 792f);
				break;
			case PaperFormat.Monarch:
				rect.Size = new SizeF(279f, 540f);
				break;
			case PaperFormat.Tabloid:
				rect.Size = new SizeF(396f, 612f);
				break;
		}
		if (orientation == PaperOrientation.Landscape)
			rect.Size = new SizeF(rect.Height, rect.Width);
		return rect;

	}
	/// <summary>
	/// The text is split on spaces, hyphens and commas with empty parts dropped, so "8.5, 11"
	/// yields "8.5" and "11", while "1 2 3" or null fails. With throwOnError the caller gets an
	/// ArgumentException, whether it comes from the count check, from ParseLength, or from another
	/// exception wrapped with the same message. Without it, width and height become 0 and false is
	/// returned.
	/// </summary>
	public static bool TryParseDimensions(string value, out float width,out float height,bool throwOnError=true) {
		try {
			string[] parts = null;
			if (value != null)
				parts = value.Split(new char[] { ' ', '-', ',' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts != null) {
				if (parts.Length == 2) {
					width = ParseLength(parts[0].Trim());
					height=ParseLength(parts[1].Trim());
					return true;
				}
			}
			if (throwOnError)
				throw new System.ArgumentException(StringLookup.Get("", 60028) + value + StringLookup.Get("", 58071));
		}
		catch (System.ArgumentException x) {
			if (throwOnError) throw x;
		}
		catch (Exception) {
			if (throwOnError) throw new System.ArgumentException(StringLookup.Get("", 60028) + value + StringLookup.Get("", 58071));
		}
		width=height=0;
		return false;
	}
}
