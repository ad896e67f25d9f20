/*
 * Renders a barcode image straight into an HTTP response, configured entirely by request
 * parameters. Render creates a new Barcode and hands it to parseParams, which copies each
 * recognised parameter onto the barcode or onto this renderer's own fields (size, alignment,
 * output format, auto-fit). Render then checks the size limit, sets the content type and picks one
 * of two drawing paths: stretch the barcode to the requested size, or draw it at minimal size on a
 * canvas of that size. The static converters turn parameter text into typed values through
 * TypeDescriptor, so text a converter rejects ends the request with an exception.
 */
using System;
using Bytescout.BarCode;
using System.Drawing.Imaging;
using System.Drawing;
using System.Web;
using System.Collections.Specialized;
using System.Drawing.Drawing2D;
using System.Web.SessionState;
using System.ComponentModel;
using System.Drawing.Text;

namespace Bytescout.BarCode.Internal
{
	/// <summary>
	/// Holds per-request settings in instance fields: parseParams writes them and Render reads
	/// them, so parseParams must run before any of them are used.
	/// </summary>
	internal class BarcodeWebRender
	{
		/// <summary>
		/// GIF unless the "format" parameter overrides it; also decides the response content type
		/// through toContentType.
		/// </summary>
		ImageFormat	    m_outputFormat  = ImageFormat.Gif;
        /// <summary>
        /// Zero (the int default) when no "width" parameter was sent; any value of zero or less
        /// means "use the barcode's minimal width".
        /// </summary>
        int m_width;
        int m_height;
        /// <summary>
        /// Upper bound in pixels for the parsed width and height, checked before anything is drawn;
        /// only the upper side is checked.
        /// </summary>
        const int MaxImageSize = 4096;
        /// <summary>
        /// Alignments are used only on the non-fitting path, to place the minimal-size barcode
        /// inside a larger canvas.
        /// </summary>
        BarcodeHorizontalAlignment m_hAlign = BarcodeHorizontalAlignment.Center;
        BarcodeVerticalAlignment m_vAlign = BarcodeVerticalAlignment.Middle;
        /// <summary>
        /// When true and both width and height are positive, the barcode is scaled to the requested
        /// size instead of being placed on a canvas.
        /// </summary>
        bool m_AutoFitToControlSize = true;
       
        public  void Render(HttpRequest request, HttpResponse response)
        {
            Barcode barcode     = new Barcode();

            // Parameters must be applied first, because the size check and both drawing paths
            // depend on fields that parseParams sets.
            parseParams(barcode, request.Params);
            // Throws 400 before the content type is set and before any bytes reach the output
            // stream. For example, width=5000 is rejected, while width=4096 passes.
            if (m_width > MaxImageSize || m_height > MaxImageSize)
                throw new HttpException(400, "width and height may not exceed " + MaxImageSize + " pixels.");
            // Runs after every parameter is applied and before the minimal-size queries below, so
            // those queries see the configured barcode.
            barcode.RevertToNormalSize();
            response.ContentType = toContentType(m_outputFormat);

            // Fitting needs both dimensions; width=300 alone, or autoFit=false, falls through to
            // the canvas path.
            if (m_AutoFitToControlSize && m_width > 0 && m_height > 0)
            {
                Size  newSize = new Size(m_width, m_height);
                // The casts truncate any fractional pixel size returned for the minimum.
                int minWidth = (int)barcode.GetMinimalWidth(UnitOfMeasure.Pixel);
                int minHeight = (int)barcode.GetMinimalHeight(UnitOfMeasure.Pixel);

                // if the barcode is required preserve the size so it stay readable
                if (barcode.PreserveMinReadableSize && m_width < minWidth)
                    newSize.Width = minWidth;

                // Worked example: height=40 requested, minimal height 60 and
                // PreserveMinReadableSize on gives newSize.Height 60; with it off the barcode is
                // squeezed to 40.
                if (barcode.PreserveMinReadableSize && m_height < minHeight)
                    newSize.Height = minHeight;

                // The image is written with FitInto's resulting size, which can be larger than
                // requested when a minimum was preserved above.
                barcode.FitInto(newSize);

                barcode.SaveImage(response.OutputStream, m_outputFormat);
            }
            else
            {
                // The barcode is always drawn at this minimal size on this path; the requested
                // width and height only size the canvas around it.
                Size size = barcode.GetMinimalSize();
                
                // Local copies keep the fields unchanged while zero or negative values are
                // replaced below.
                int width = m_width;
                int height = m_height;

                // image size
                if (width <= 0)
                    width = size.Width;

                // Example: width=400 and no height with a 200x80 minimal size gives a 400x80
                // canvas.
                if (height <= 0)
                    height = size.Height;

                // Given values only to satisfy definite assignment; CalculateDrawPosition sets
                // both through its out parameters.
                int x = 0;
                int y = 0;

                // Works out where the minimal-size barcode's top-left corner goes in the width x
                // height canvas, from the horizontal and vertical alignment.
                Utils.CalculateDrawPosition(size, width, height, out x, out y, m_hAlign, m_vAlign);

                // The canvas is exactly width x height, and the barcode is drawn at offset (x, y)
                // inside it.
                barcode.SaveImage(response.OutputStream, m_outputFormat, new Size(width, height), x, y);
            }

            // Ends the HTTP response once the image is written, so nothing else is appended to the
            // image bytes.
            response.End();
        }

        /// <summary>
        /// Makes two passes so that symbology is set before any other property, whatever order the
        /// parameters arrive in. Keys are compared with case-sensitive equality, and unknown keys
        /// are ignored. For a key sent twice, NameValueCollection.Get returns the values joined by
        /// commas, so width=100&amp;width=200 yields "100,200", which toInt rejects.
        /// </summary>
        void  parseParams(Barcode barcode, NameValueCollection parameters)
        {
            // Basic params
            for (int i = 0; i < parameters.Count; i++)
            {
                // request.Params merges query string, form, cookies and server variables, so a
                // "symbology" entry from any of these sources is applied.
                if (parameters.GetKey(i) == "symbology")
                {
                    string value = parameters.Get(i);
                    // An unparseable symbology name throws here, before any other parameter is
                    // applied.
                    barcode.Symbology = toSymbologyType(value);
                }
            }
            // all other params
            for (int i = 0; i < parameters.Count; i++)
            {
                // GetKey returns null for entries without a name; null never equals any of the
                // literals below, so such entries are skipped.
                string key = parameters.GetKey(i);
                string value = parameters.Get(i);

                if (key == "checksum")
                {
                    // A value such as "yes" is not accepted by the bool converter and aborts the
                    // request with an exception.
                    barcode.AddChecksum = toBool(value);
                }
                else if (key == "checksumToCaption")
                {
                    barcode.AddChecksumToCaption = toBool(value);
                }
                else if (key == "extraCaption")
                {
                    barcode.AdditionalCaption = value;
                }
                else if (key == "extraCaptionFont")
                {
                    barcode.AdditionalCaptionFont = toFont(value);
                }
                else if (key == "extraCaptionPos")
                {
                    barcode.AdditionalCaptionPosition = toCaptionPos(value);
                }
                else if (key == "angle")
                {
                    barcode.Angle = toAngle(value);
                }
                else if (key == "back")
                {
                    barcode.BackColor = toColor(value);
                }
                else if (key == "barHeight")
                {
                    barcode.BarHeight = toInt(value);
                }
                else if (key == "captionFont")
                {
                    barcode.CaptionFont = toFont(value);
                }
                else if (key == "captionPos")
                {
                    barcode.CaptionPosition = toCaptionPos(value);
                }
                else if (key == "caption")
                {
                    barcode.Caption = value;
                }
                else if (key == "drawCaption")
                {
                    barcode.DrawCaption = toBool(value);
                }
                else if (key == "drawCaption2D")
                {
                    barcode.DrawCaptionFor2DBarcodes = toBool(value);
                }
                else if (key == "quietZones")
                {
                    barcode.DrawQuietZones = toBool(value);
                }
                else if (key == "fore")
                {
                    barcode.ForeColor = toColor(value);
                }
                else if (key == "margins")
                {
                    // The text is interpreted by the Margins string constructor, not by a
                    // TypeDescriptor converter.
                    barcode.Margins = new Margins(value);
                }
                else if (key == "narrowBarWidth")
                {
                    barcode.NarrowBarWidth = toInt(value);
                }
                else if (key == "preserveMinReadableSize")
                {
                    barcode.PreserveMinReadableSize = toBool(value);
                }
                else if (key == "autoFit")
                {
                    // Stored on the renderer rather than the barcode, because only Render decides
                    // between fitting and canvas drawing.
                    m_AutoFitToControlSize = toBool(value);
                }
                else if (key == "showStartStop")
                {
                    barcode.Options.ShowStartStop = toBool(value);
                }
                else if (key == "textHint")
                {
                    barcode.RenderingHint = toTextRenderingHint(value);
                }
                else if (key == "smoothing")
                {
                    barcode.SmoothingMode = toSmoothingMode(value);
                }
                else if (key == "value")
                {
                    // The data to encode is assigned verbatim; it is validated, if at all, by the
                    // Barcode type.
                    barcode.Value = value;
                }
                else if (key == "suppValue")
                {
                    barcode.SupplementValue = value;
                }
                else if (key == "w2nRatio")
                {
                    barcode.WideToNarrowRatio = toInt(value);
                }
                else if (key == "halign")
                {
                    // Alignments only affect the canvas path in Render; they are ignored when
                    // auto-fit applies.
                    m_hAlign = toHAlign(value);
                }
                else if (key == "valign")
                {
                    m_vAlign = toVAlign(value);
                }
                else if (key == "format")
                {
                    // Also changes the Content-Type that Render sends, through toContentType.
                    m_outputFormat = toImageFormat(value);
                }
                else if (key == "width")
                {
                    // Negative values pass the MaxImageSize check and are treated like zero on the
                    // canvas path.
                    m_width = toInt(value);
                }
                else if (key == "height")
                {
                    m_height = toInt(value);
                }
                else if (key == "key")
                {
                    // Registration key and name are passed through unchanged from the request.
                    barcode.RegistrationKey = value;
                }
                else if (key == "name")
                {
                    barcode.RegistrationName = value;
                }
                else if (key == "codabarCheckAlgo")
                {
                    barcode.Options.CodabarChecksumAlgorithm = toCodabarChecksumAlgorithm(value);
                }
                else if (key == "codabarStop")
                {
                    barcode.Options.CodabarStopSymbol = toCodabarSpecialSymbol(value);
                }
                else if (key == "codabarStart")
                {
                    barcode.Options.CodabarStartSymbol = toCodabarSpecialSymbol(value);
                }
                else if (key == "code128alphabet")
                {
                    barcode.Options.Code128Alphabet = toCode128Alphabet(value);
                }
                else if (key == "drawGap")
                {
                    barcode.Options.DrawIntercharacterGap = toBool(value);
                }
                else if (key == "pdf417minColumnCount")
                {
                    // The PDF417 integers are assigned unchecked; any range rules are enforced, if
                    // at all, inside Options.
                    barcode.Options.PDF417MinimumColumnCount = toInt(value);
                }
                else if (key == "pdf417columnCount")
                {
                    barcode.Options.PDF417ColumnCount = toInt(value);
                }
                else if (key == "pdf417rowCount")
                {
                    barcode.Options.PDF417RowCount = toInt(value);
                }
                else if (key == "pdf417compaction")
                {
                    barcode.Options.PDF417CompactionMode = toPDF417ComactionMode(value);
                }
                else if (key == "pdf417errorLevel")
                {
                    barcode.Options.PDF417ErrorCorrectionLevel = toPDF417ErrorCorrectionLevel(value);
                }
                else if (key == "pdf417CreateMacro")
                {
                    barcode.Options.PDF417CreateMacro = toBool(value);
                }
                else if (key == "pdf417FileID")
                {
                    barcode.Options.PDF417FileID = toInt(value);
                }
                else if (key == "pdf417SegmentIndex")
                {
                    barcode.Options.PDF417SegmentIndex = toInt(value);
                }
                else if (key == "pdf417LastSegment")
                {
                    barcode.Options.PDF417LastSegment = toBool(value);
                }
                else if (key == "pdf417UseManualSize")
                {
                    barcode.Options.PDF417UseManualSize = toBool(value);
                }
                else if (key == "dmcompaction")
                {
                    barcode.Options.DataMatrixCompactionMode = toDataMatrixCompactionMode(value);
                }
                else if (key == "azteccompaction")
                {
                    barcode.Options.AztecCompactionMode = toAztecCompactionMode(value);
                }
                else if (key == "dmsize")
                {
                    barcode.Options.DataMatrixSize = toDataMatrixSize(value);
                }
                else if (key == "qrversion")
                {
                    // Values are passed to Options without range checking here.
                    barcode.Options.QRVersion = toInt(value);
                }
                else if (key == "qrhint")
                {
                    barcode.Options.QREncodeHint = toQREncodeHint(value);
                }
                else if (key == "qrerrorLevel")
                {
                    barcode.Options.QRErrorCorrectionLevel = toQRErrorCorrectionLevel(value);
                }
                else if (key == "isbnAutoCaption")
                {
                    barcode.Options.ISBNAutoCaption = toBool(value);
                }
                else if (key == "isbnCaptionTemplate")
                {
                    barcode.Options.ISBNCaptionTemplate = value;
                }
                else if (key == "aztecSize")
                {
                    barcode.Options.AztecSymbolSize = toInt(value);
                }
                else if (key == "aztecerrorLevel")
                {
                    barcode.Options.AztecErrorCorrectionLevel = toAztecErrorCorrectionLevel(value);
                }
                else if (key == "supplementSpace")
                {
                    barcode.Options.SupplementSpace = toInt(value);
                }
            }
        }

        #region type converters 
        /// <summary>
        /// Each converter below has the same pattern: fetch the TypeDescriptor converter for the
        /// target type and cast its result. Text the converter cannot parse throws, and Render does
        /// not catch it. Every converter except toColor uses ConvertFromString, which parses with
        /// the current culture.
        /// </summary>
        static bool toBool(string value)
        {
            return (bool)TypeDescriptor.GetConverter(typeof(bool)).ConvertFromString(value);
        }
        /// <summary>
        /// The Font converter expects its own text form, a family name followed by size and style
        /// parts separated by the culture's list separator.
        /// </summary>
        static Font toFont(string value)
        {
            return (Font)TypeDescriptor.GetConverter(typeof(Font)).ConvertFromString(value);
        }
        /// <summary>
        /// Enum converters accept member names; a name the enum lacks throws instead of falling
        /// back to a default.
        /// </summary>
        static CaptionPosition toCaptionPos(string value)
        {
            return (CaptionPosition)TypeDescriptor.GetConverter(typeof(CaptionPosition)).ConvertFromString(value);
        }
        static RotationAngle toAngle(string value)
        {
            return (RotationAngle)TypeDescriptor.GetConverter(typeof(RotationAngle)).ConvertFromString(value);
        }
        /// <summary>
        /// Normalises web-style input before parsing with the invariant culture. Example: "255;0;0"
        /// becomes "255,0,0", and "255, 0, 0" becomes "255,0,0". Named colours such as "Red" and
        /// hex such as "#FF0000" pass through unchanged.
        /// </summary>
        static Color toColor(string value)
        {
            // A semicolon at index 0 is not replaced, because the test is greater than zero.
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Color));
            
            // coordinate separator correction
            if(value.IndexOf(';') > 0)
                value = value.Replace(';', ',');
            
            // web RGB value correction
            if (value.IndexOf(' ') > -1)
            {
                // Removing every space also joins spaced colour names, such as "Dark Red" into
                // "DarkRed"; Trim then only strips other leading or trailing whitespace.
                value = value.Replace(" ", "").Trim();
            }
            
            // The invariant culture makes the comma the separator for RGB components whatever the
            // server culture is.
            return (System.Drawing.Color)converter.ConvertFromInvariantString(value);
        }
        /// <summary>
        /// Text outside the Int32 range, or non-numeric text, makes the converter throw.
        /// </summary>
        static int toInt(string value)
        {
            return (int)TypeDescriptor.GetConverter(typeof(int)).ConvertFromString(value);
        }
        static CodabarChecksumAlgorithm toCodabarChecksumAlgorithm(string value)
        {
            return (CodabarChecksumAlgorithm)TypeDescriptor.GetConverter(typeof(CodabarChecksumAlgorithm)).ConvertFromString(value);
        }
        static CodabarSpecialSymbol toCodabarSpecialSymbol(string value)
        {
            return (CodabarSpecialSymbol)TypeDescriptor.GetConverter(typeof(CodabarSpecialSymbol)).ConvertFromString(value);
        }
        static Code128Alphabet toCode128Alphabet(string value)
        {
            return (Code128Alphabet)TypeDescriptor.GetConverter(typeof(Code128Alphabet)).ConvertFromString(value);
        }
        static TextRenderingHint toTextRenderingHint(string value)
        {
            return (TextRenderingHint)TypeDescriptor.GetConverter(typeof(TextRenderingHint)).ConvertFromString(value);
        }
        static SmoothingMode toSmoothingMode(string value)
        {
            return (SmoothingMode)TypeDescriptor.GetConverter(typeof(SmoothingMode)).ConvertFromString(value);
        }
        static SymbologyType toSymbologyType(string value)
        {
            return (SymbologyType)TypeDescriptor.GetConverter(typeof(SymbologyType)).ConvertFromString(value);
        }
        static BarcodeHorizontalAlignment toHAlign(string value)
        {
            return (BarcodeHorizontalAlignment)TypeDescriptor.GetConverter(typeof(BarcodeHorizontalAlignment)).ConvertFromString(value);
        }
        static BarcodeVerticalAlignment toVAlign(string value)
        {
            return (BarcodeVerticalAlignment)TypeDescriptor.GetConverter(typeof(BarcodeVerticalAlignment)).ConvertFromString(value);
        }
        /// <summary>
        /// Uses the ImageFormat converter, which parses format names such as "Png" or "Jpeg".
        /// </summary>
        static ImageFormat toImageFormat(string value)
        {
            return (ImageFormat)TypeDescriptor.GetConverter(typeof(ImageFormat)).ConvertFromString(value);
        }
        static PDF417CompactionMode toPDF417ComactionMode(string value)
        {
            return (PDF417CompactionMode)TypeDescriptor.GetConverter(typeof(PDF417CompactionMode)).ConvertFromString(value);
        }
        static PDF417ErrorCorrectionLevel toPDF417ErrorCorrectionLevel(string value)
        {
            return (PDF417ErrorCorrectionLevel)TypeDescriptor.GetConverter(typeof(PDF417ErrorCorrectionLevel)).ConvertFromString(value);
        }
        static DataMatrixSize toDataMatrixSize(string value)
        {
            return (DataMatrixSize)TypeDescriptor.GetConverter(typeof(DataMatrixSize)).ConvertFromString(value);
        }
        static DataMatrixCompactionMode toDataMatrixCompactionMode(string value)
        {
            return (DataMatrixCompactionMode)TypeDescriptor.GetConverter(typeof(DataMatrixCompactionMode)).ConvertFromString(value);
        }
        static AztecCompactionMode toAztecCompactionMode(string value)
        {
            return (AztecCompactionMode)TypeDescriptor.GetConverter(typeof(AztecCompactionMode)).ConvertFromString(value);
        }
        static QREncodeHint toQREncodeHint(string value)
        {
            return (QREncodeHint)TypeDescriptor.GetConverter(typeof(QREncodeHint)).ConvertFromString(value);
        }
        static QRErrorCorrectionLevel toQRErrorCorrectionLevel(string value)
        {
            return (QRErrorCorrectionLevel)TypeDescriptor.GetConverter(typeof(QRErrorCorrectionLevel)).ConvertFromString(value);
        }
        static AztecErrorCorrectionLevel toAztecErrorCorrectionLevel(string value)
        {
            return (AztecErrorCorrectionLevel)TypeDescriptor.GetConverter(typeof(AztecErrorCorrectionLevel)).ConvertFromString(value);
        }
        #endregion

        /// <summary>
        /// Maps the chosen ImageFormat to a MIME type: GIF and JPEG get their own types, and every
        /// other format is sent as image/png.
        /// </summary>
        static string toContentType(ImageFormat format)
        {
            string contentType = "image/png";

            if (format == ImageFormat.Gif)
                contentType = "image/gif";
            else if (format == ImageFormat.Jpeg)
                contentType = "image/jpeg";

            return contentType;
        }
	}
}
