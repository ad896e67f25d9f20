/*
 * Turns the parameters of an HTTP request into a rendered barcode image written straight to the
 * response. WriteBarcode first hands the request's Params collection to DrawParameters, which sets
 * options on the barcode itself and fills this object's image size, format, alignment and
 * size-preservation fields. WriteBarcode then reads those fields to reject oversized requests and
 * to choose between two ways of sizing the image. Each request value reaches its typed setting
 * through a small converter method built on a TypeDescriptor converter, so an unparsable value
 * throws and the image is never written.
 */
using System;
using System.Drawing;
using System.Web;
using System.Collections.Specialized;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using Bytescout.BarCode;

/// <summary>
/// Writes a barcode described by the request parameters to the response as an image.
/// </summary>
class BarcodeResponseWriter
{
	/// <summary>
	/// Zero means the request gave no size; WriteBarcode then falls back to the barcode's minimal
	/// size, or skips the fit branch when either one is zero.
	/// </summary>
	int _ImageWidth = 0;
	int _ImageHeight = 0;
	/// <summary>
	/// Upper bound in pixels checked against the requested width and height only; negative values
	/// pass this check.
	/// </summary>
	const int MaxImageSize = 4096;

	ImageFormat _imageFormat = ImageFormat.Gif;
	BarcodeHorizontalAlignment _HorizontalAlignment =
		BarcodeHorizontalAlignment.Center;
    BarcodeVerticalAlignment _VerticalAlignment =
        BarcodeVerticalAlignment.Middle;
	bool _PreserveMinReadableSize = true;

	/// <summary>
	/// Parameters must be applied before the size check and before any sizing call, because both
	/// read the fields DrawParameters fills.
	/// </summary>
	public void WriteBarcode(HttpRequest r, HttpResponse o)
	{
		Barcode barcode = new Barcode();
		DrawParameters(barcode, r.Params);
		if (_ImageWidth > MaxImageSize || _ImageHeight > MaxImageSize)
			throw new HttpException(400, "ImageWidth and ImageHeight may not exceed " + MaxImageSize + " pixels.");
		barcode.RevertToNormalSize();
		// ImageFormat.Gif gives "Gif", so the default content type is image/gif; the type follows
		// whatever format the ImageFormat parameter chose.
		o.ContentType = "image/" + _imageFormat.ToString().ToLowerInvariant();
		// The fit branch runs only when the local flag is still true (it is set from the ShowText
		// parameter) and both dimensions are positive; otherwise the barcode is drawn at its
		// minimal size inside a canvas.
		if (_PreserveMinReadableSize && _ImageWidth > 0 && _ImageHeight > 0)
		{
			Size size = new Size(_ImageWidth, _ImageHeight);
			int minWidth = (int)barcode.GetMinimalWidth(UnitOfMeasure.Pixel);
			int minHeight = (int)barcode.GetMinimalHeight(UnitOfMeasure.Pixel);
			// When the barcode's own PreserveMinReadableSize is set, each requested dimension is
			// raised to the minimum, e.g. 100x50 requested with a 150x40 minimum becomes 150x50.
			if (barcode.PreserveMinReadableSize)
			{
				if (_ImageWidth < minWidth) size.Width = minWidth;
				if (_ImageHeight < minHeight) size.Height = minHeight;
			}
			barcode.FitInto(size);
			barcode.SaveImage(o.OutputStream, _imageFormat);
		}
		else
		{
			// A non-positive dimension takes the barcode's minimal size, e.g. ImageWidth 300 and
			// no ImageHeight gives a canvas 300 wide and minimal height tall.
			Size minimalSize = barcode.GetMinimalSize();
			int saveWidth = _ImageWidth;
			int saveHeight = _ImageHeight;
			if (saveWidth <= 0) saveWidth = minimalSize.Width;
			if (saveHeight <= 0) saveHeight = minimalSize.Height;

			int leftMargin = 0;
			int topMargin = 0;
            // Fills both margins through out parameters from the minimal size, the canvas size and
            // the chosen alignments, and SaveImage uses them to place the barcode inside the
            // canvas.
            BarcodeImageHelper.ComputeAlignmentOffset(minimalSize, saveWidth, saveHeight,
                out leftMargin, out topMargin, _HorizontalAlignment, _VerticalAlignment);

			barcode.SaveImage(o.OutputStream, _imageFormat,
				new Size(saveWidth, saveHeight), leftMargin, topMargin);
		}
		// Ends the response once the image bytes are written, so nothing more is appended to the
		// stream.
		o.End();
	}

	/// <summary>
	/// Keys are matched case-sensitively against the switch labels and unknown keys are ignored; a
	/// key holding several values arrives as one comma-joined string from NameValueCollection.Get.
	/// </summary>
	private void DrawParameters(Barcode barcode, NameValueCollection listItems)
	{
		int i;
		// Symbology gets its own first pass so it is set before every other option, whatever order
		// the parameters arrive in.
		for (i = 0; i < listItems.Count; i++)
			if (listItems.GetKey(i) == "Symbology")
				barcode.Symbology = ConvertToSymbology(listItems.Get(i));
		for (i = 0; i < listItems.Count; i++)
		{
            string strValue = listItems.Get(i);
			switch (listItems.GetKey(i))
			{
				case "AddChecksum":
					barcode.AddChecksum = ConvertToBoolean(strValue);
					break;
				case "AddChecksumToCaption":
					barcode.AddChecksumToCaption = ConvertToBoolean(strValue);
					break;
				case "AdditionalCaption":
					barcode.AdditionalCaption = strValue;
					break;
				case "AdditionalCaptionFont":
					barcode.AdditionalCaptionFont = ConvertToFont(strValue);
					break;
				case "AdditionalCaptionPosition":
					barcode.AdditionalCaptionPosition = ConvertToCaptionPosition(strValue);
					break;
				case "Angle":
					barcode.Angle = ConvertToAngle(strValue);
					break;
				case "BackColor":
					barcode.BackColor = ConvertToColor(strValue);
					break;
				case "BarHeight":
					barcode.BarHeight = ConvertToInt32(strValue);
					break;
				case "CaptionFont":
					barcode.CaptionFont = ConvertToFont(strValue);
					break;
				case "CaptionPosition":
					barcode.CaptionPosition = ConvertToCaptionPosition(strValue);
					break;
				case "Caption":
					barcode.Caption = strValue;
					break;
				case "DrawCaption":
					barcode.DrawCaption = ConvertToBoolean(strValue);
					break;
				case "DrawCaptionFor2DBarcodes":
					barcode.DrawCaptionFor2DBarcodes = ConvertToBoolean(strValue);
					break;
				case "DrawQuietZones":
					barcode.DrawQuietZones = ConvertToBoolean(strValue);
					break;
				case "ForeColor":
					barcode.ForeColor = ConvertToColor(strValue);
					break;
				case "Margins":
					barcode.Margins = new Margins(strValue);
					break;
				case "NarrowBarWidth":
					barcode.NarrowBarWidth = ConvertToInt32(strValue);
					break;
				case "PreserveMinReadableSize":
					barcode.PreserveMinReadableSize = ConvertToBoolean(strValue);
					break;
				// This key sets the local flag that chooses the fit branch in WriteBarcode, not a
				// barcode property.
				case "ShowText":
					_PreserveMinReadableSize = ConvertToBoolean(strValue);
					break;
				case "ShowStartStop":
					barcode.Options.ShowStartStop = ConvertToBoolean(strValue);
					break;
				case "RenderingHint":
					barcode.RenderingHint = ConvertToTextRenderingHint(strValue);
					break;
				case "SmoothingMode":
					barcode.SmoothingMode = ConvertToSmoothingMode(strValue);
					break;
				case "Value":
					barcode.Value = strValue;
					break;
				case "SupplementValue":
					barcode.SupplementValue = strValue;
					break;
				case "WideToNarrowRatio":
					barcode.WideToNarrowRatio = ConvertToInt32(strValue);
					break;
				// Alignment, format and image size are stored on this object rather than the
				// barcode, because WriteBarcode applies them when saving.
				case "HorizontalAlignment":
					_HorizontalAlignment = ConvertToBarcodeHorizontalAlignment(strValue);
					break;
				case "VerticalAlignment":
					_VerticalAlignment = ConvertToBarcodeVerticalAlignment(strValue);
					break;
				case "ImageFormat":
					_imageFormat = ConvertToImageFormat(strValue);
					break;
				case "ImageWidth":
					_ImageWidth = ConvertToInt32(strValue);
					break;
				case "ImageHeight":
					_ImageHeight = ConvertToInt32(strValue);
					break;
				case "RegistrationKey":
					barcode.RegistrationKey = strValue;
					break;
				case "RegistrationName":
					barcode.RegistrationName = strValue;
					break;
				case "CodabarChecksumAlgorithm":
					barcode.Options.CodabarChecksumAlgorithm = ConvertToCodabarChecksumAlgorithm(strValue);
					break;
				case "CodabarStopSymbol":
					barcode.Options.CodabarStopSymbol = ConvertToCodabarSpecialSymbol(strValue); ;
					break;
				case "CodabarStartSymbol":
					barcode.Options.CodabarStartSymbol = ConvertToCodabarSpecialSymbol(strValue);
					break;
				case "Code128Alphabet":
					barcode.Options.Code128Alphabet = ConvertToCode128Alphabet(strValue);
					break;
				case "DrawIntercharacterGap":
					barcode.Options.DrawIntercharacterGap = ConvertToBoolean(strValue);
					break;
				case "PDF417MinimumColumnCount":
					barcode.Options.PDF417MinimumColumnCount = ConvertToInt32(strValue);
					break;
				case "PDF417ColumnCount":
					barcode.Options.PDF417ColumnCount = ConvertToInt32(strValue);
					break;
				case "PDF417RowCount":
					barcode.Options.PDF417RowCount = ConvertToInt32(strValue);
					break;
				case "PDF417CompactionMode":
					barcode.Options.PDF417CompactionMode = ConvertToPDF417CompactionMode(strValue);
					break;
				case "PDF417ErrorCorrectionLevel":
					barcode.Options.PDF417ErrorCorrectionLevel =
						ConvertToPDF417ErrorCorrectionLevel(strValue);
					break;
				case "PDF417CreateMacro":
					barcode.Options.PDF417CreateMacro = ConvertToBoolean(strValue);
					break;
				case "PDF417FileID":
					barcode.Options.PDF417FileID = ConvertToInt32(strValue);
					break;
				case "PDF417SegmentIndex":
					barcode.Options.PDF417SegmentIndex = ConvertToInt32(strValue);
					break;
				case "PDF417LastSegment":
					barcode.Options.PDF417LastSegment = ConvertToBoolean(strValue);
					break;
				case "PDF417UseManualSize":
					barcode.Options.PDF417UseManualSize = ConvertToBoolean(strValue);
					break;
				case "DataMatrixCompactionMode":
					barcode.Options.DataMatrixCompactionMode =
						ConvertToDataMatrixCompactionMode(strValue);
					break;
				case "AztecCompactionMode":
				    barcode.Options.AztecCompactionMode =
						ConvertToAztecCompactionMode(strValue);
					break;
				case "DataMatrixSize":
					barcode.Options.DataMatrixSize = ConvertToDataMatrixSize(strValue);
					break;
				case "QRVersion":
					barcode.Options.QRVersion = ConvertToInt32(strValue);
					break;
				case "QREncodeHint":
					barcode.Options.QREncodeHint = ConvertToQREncodeHint(strValue);
					break;
				case "QRErrorCorrectionLevel":
					barcode.Options.QRErrorCorrectionLevel = 
						ConvertToQRErrorCorrectionLevel(strValue);
					break;
				case "ISBNAutoCaption":
					barcode.Options.ISBNAutoCaption = ConvertToBoolean(strValue);
					break;
				case "ISBNCaptionTemplate":
					barcode.Options.ISBNCaptionTemplate = strValue;
					break;
				case "AztecSymbolSize":
					barcode.Options.AztecSymbolSize = ConvertToInt32(strValue);
					break;
				case "AztecErrorCorrectionLevel":
					barcode.Options.AztecErrorCorrectionLevel = ConvertToAztecErrorCorrectionLevel(strValue);
					break;
                case "SupplementSpace":
                    barcode.Options.SupplementSpace = ConvertToInt32(strValue);
                    break;
			}
		}
	}

	/// <summary>
	/// BooleanConverter accepts "true" or "false" in any letter case and throws on anything else.
	/// </summary>
	private static bool ConvertToBoolean(String str)
	{
		return (bool)TypeDescriptor.GetConverter(typeof(bool)).ConvertFromString(str);
	}

	private static Font ConvertToFont(String str)
	{
		return (Font)TypeDescriptor.GetConverter(typeof(Font)).ConvertFromString(str);
	}

	private static CaptionPosition ConvertToCaptionPosition(String str)
	{
		return (CaptionPosition)TypeDescriptor.GetConverter(typeof(CaptionPosition)).
			ConvertFromString(str);
	}

	private static RotationAngle ConvertToAngle(String str)
	{
		return (RotationAngle)TypeDescriptor.GetConverter(typeof(RotationAngle)).ConvertFromString(str);
	}

	/// <summary>
	/// Accepts semicolons as separators by turning them into commas when the first one is not the
	/// leading character, e.g. "255;0;0" becomes "255,0,0", which the invariant color converter
	/// reads as red, green and blue.
	/// </summary>
	private static Color ConvertToColor(String str)
	{
		TypeConverter converter = TypeDescriptor.GetConverter(typeof(Color));
		if (str.IndexOf(';') > 0) str = str.Replace(';', ',');
		// Only doubled spaces are removed, so "255,  0,  0" becomes "255,0,0" while single spaces
		// stay for the converter to handle; Trim then strips the ends.
		if (str.IndexOf(' ') > -1) str = str.Replace("  ", "").Trim();
		// The invariant form is used so that the comma separator does not depend on the server's
		// culture.
		return (Color)converter.ConvertFromInvariantString(str);
	}

	/// <summary>
	/// Int32Converter throws on empty or non-numeric text, so a bad numeric parameter stops the
	/// whole request.
	/// </summary>
	private static int ConvertToInt32(String str)
	{
		return (int)TypeDescriptor.GetConverter(typeof(int)).ConvertFromString(str);
	}

	private static CodabarChecksumAlgorithm ConvertToCodabarChecksumAlgorithm(String str)
	{
		return (CodabarChecksumAlgorithm)TypeDescriptor.GetConverter(typeof(CodabarChecksumAlgorithm)).
			ConvertFromString(str);
	}

	private static CodabarSpecialSymbol ConvertToCodabarSpecialSymbol(String str)
	{
		return (CodabarSpecialSymbol)TypeDescriptor.GetConverter(typeof(CodabarSpecialSymbol)).
			ConvertFromString(str);
	}

	private static Code128Alphabet ConvertToCode128Alphabet(String str)
	{
		return (Code128Alphabet) TypeDescriptor.GetConverter(typeof(Code128Alphabet)).ConvertFromString(str);
	}

	private static TextRenderingHint ConvertToTextRenderingHint(String str)
	{
		return (TextRenderingHint) TypeDescriptor.GetConverter(typeof(TextRenderingHint)).ConvertFromString(str);
	}

	private static SmoothingMode ConvertToSmoothingMode(String str)
	{
		return (SmoothingMode) TypeDescriptor.GetConverter(typeof(SmoothingMode)).ConvertFromString(str);
	}

	/// <summary>
	/// The enum converters used here and below parse member names, so each parameter must name a
	/// member of its enum exactly as the converter expects.
	/// </summary>
	private static SymbologyType ConvertToSymbology(String str)
	{
		return (SymbologyType) TypeDescriptor.GetConverter(typeof(SymbologyType)).ConvertFromString(str);
	}

	private static BarcodeHorizontalAlignment ConvertToBarcodeHorizontalAlignment(String str)
	{
		return (BarcodeHorizontalAlignment) TypeDescriptor.GetConverter(typeof(BarcodeHorizontalAlignment)).ConvertFromString(str);
	}

	private static BarcodeVerticalAlignment ConvertToBarcodeVerticalAlignment(String str)
	{
        return (BarcodeVerticalAlignment) TypeDescriptor.GetConverter(typeof(BarcodeVerticalAlignment)).ConvertFromString(str);
	}

	/// <summary>
	/// ImageFormatConverter maps a format name such as "Png" to the matching ImageFormat instance
	/// used both for saving and for the content type.
	/// </summary>
	private static ImageFormat ConvertToImageFormat(String str)
	{
		return (ImageFormat) TypeDescriptor.GetConverter(typeof(ImageFormat)).ConvertFromString(str);
	}

	private static PDF417CompactionMode ConvertToPDF417CompactionMode(String str)
	{
		return (PDF417CompactionMode) TypeDescriptor.GetConverter(typeof(PDF417CompactionMode)).ConvertFromString(str);
	}

	private static PDF417ErrorCorrectionLevel ConvertToPDF417ErrorCorrectionLevel(String str)
	{
		return (PDF417ErrorCorrectionLevel) TypeDescriptor.GetConverter(typeof(PDF417ErrorCorrectionLevel)).ConvertFromString(str);
	}

	private static DataMatrixSize ConvertToDataMatrixSize(String str)
	{
		return (DataMatrixSize) TypeDescriptor.GetConverter(typeof(DataMatrixSize)).ConvertFromString(str);
	}

	private static DataMatrixCompactionMode ConvertToDataMatrixCompactionMode(String str)
	{
		return (DataMatrixCompactionMode) TypeDescriptor.GetConverter(typeof(DataMatrixCompactionMode)).ConvertFromString(str);
	}
	
	private static AztecCompactionMode ConvertToAztecCompactionMode(String str)
	{
		return (AztecCompactionMode) TypeDescriptor.GetConverter(typeof(AztecCompactionMode)).ConvertFromString(str);
	}

	private static QREncodeHint ConvertToQREncodeHint(String str)
	{
		return (QREncodeHint) TypeDescriptor.GetConverter(typeof(QREncodeHint)).ConvertFromString(str);
	}

	private static QRErrorCorrectionLevel ConvertToQRErrorCorrectionLevel(String str)
	{
		return (QRErrorCorrectionLevel) TypeDescriptor.GetConverter(typeof(QRErrorCorrectionLevel)).ConvertFromString(str);
	}

	private static AztecErrorCorrectionLevel ConvertToAztecErrorCorrectionLevel(String str)
	{
		return (AztecErrorCorrectionLevel) TypeDescriptor.GetConverter(typeof(AztecErrorCorrectionLevel)).ConvertFromString(str);
	}

}
