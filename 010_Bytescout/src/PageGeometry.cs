using System;
using System.Collections.Generic;
using System.Drawing;

static partial class PageGeometry {
	private const float PointsPerPoint = 1f;
	private const float PointsPerCentimeter = 28.346457f;
	private const float PointsPerInch = 72f;
	private const float PointsPerMillimeter = 2.8346457f;
	private const float PointsPerPica = 12f;
	private const float PointsPerPixel = 0.75f;

	private static readonly Dictionary<string, float> unitFactors = new Dictionary<string, float>
	{
		{ StringDecryptor.DecryptString("", 59484), PointsPerPoint },
		{ StringDecryptor.DecryptString("", 58610), PointsPerCentimeter },
		{ StringDecryptor.DecryptString("", 62608), PointsPerInch },
		{ StringDecryptor.DecryptString("", 59416), PointsPerMillimeter },
		{ StringDecryptor.DecryptString("", 61866), PointsPerPica },
		{ StringDecryptor.DecryptString("", 58379), PointsPerPixel },
	};

	public static RectangleF GetPaperBounds(ErrorCode paperSize, PageMargins orientation) {
		var rect = new RectangleF();

		switch (paperSize) {
		   
			case ErrorCode.A0:
				rect.Size = new SizeF(2383.94f, 3370.39f);
				break;
			case ErrorCode.A1:
				rect.Size = new SizeF(1683.78f, 2383.94f);
				break;
			case ErrorCode.A2:
				rect.Size = new SizeF(1190.55f, 1683.78f);
				break;
			case ErrorCode.A3:
				rect.Size = new SizeF(841.89f, 1190.55f);
				break;
			case ErrorCode.A4:
				rect.Size = new SizeF(595.28f, 841.89f);
				break;
			case ErrorCode.A5:
				rect.Size = new SizeF(419.53f, 595.28f);
				break;
			case ErrorCode.A6:
				rect.Size = new SizeF(297.64f, 419.53f);
				break;
			case ErrorCode.B4:
			case ErrorCode.JISB4:
				rect.Size = new SizeF(708.66f, 1000.63f);
				break;
			case ErrorCode.B5:
			case ErrorCode.JISB5:
				rect.Size = new SizeF(498.9f, 708.66f);
				break;
			case ErrorCode.Executive:
				rect.Size = new SizeF(323.15f, 459.21f);
				break;
			case ErrorCode.Folio:
				rect.Size = new SizeF(311.81f, 623.62f);
				break;
			case ErrorCode.Statement:
				rect.Size = new SizeF(522f, 756f);
				break;
			case ErrorCode.Ledger:
				rect.Size = new SizeF(612f, 936f);
				break;
			case ErrorCode.Legal:
				rect.Size = new SizeF(612f, 1008f);
				break;
			case ErrorCode.Letter:
				rect.Size = new SizeF(612f, 792f);
				break;
			case ErrorCode.Monarch:
				rect.Size = new SizeF(279f, 540f);
				break;
			case ErrorCode.Tabloid:
				rect.Size = new SizeF(396f, 612f);
				break;
		}
		if (orientation == PageMargins.Landscape)
			rect.Size = new SizeF(rect.Height, rect.Width);
		return rect;

	}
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
				throw new System.ArgumentException(StringDecryptor.DecryptString("", 60028) + value + StringDecryptor.DecryptString("", 58071));
		}
		catch (System.ArgumentException x) {
			if (throwOnError) throw x;
		}
		catch (Exception) {
			if (throwOnError) throw new System.ArgumentException(StringDecryptor.DecryptString("", 60028) + value + StringDecryptor.DecryptString("", 58071));
		}
		width=height=0;
		return false;
	}
}
