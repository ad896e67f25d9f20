/*
 * Wraps one Barcode instance created in the constructor and forwards every other member to it
 * unchanged, so WPF-side code can work against IBarcode. Besides that instance, the only state
 * kept here is the AutoFitToControlSize flag. BarcodePainter drives the wrapper in a set order on
 * each paint: RevertToNormalSize first, then either FitInto followed by Draw at the origin, or
 * GetMinimalSize followed by Draw at an aligned point. Setters raise no event, so code that
 * changes a property must trigger the repaint itself.
 */
using System;
using System.Drawing;
using System.IO;
using Bytescout.BarCode;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace Bytescout.BarCode.WPF.Internal
{
    /// <exclude/>
	internal class BarcodeCore:IBarcode
	{
		#region members: _barcode
	    /// <summary>
	    /// Assigned only in InitInternal, which the constructor calls, so every member can
	    /// dereference it without a null check.
	    /// </summary>
	    private Barcode _barcode;
	    /// <summary>
	    /// Held only in this wrapper and never copied to _barcode. It is false after construction,
	    /// and nothing in this class reads it except its own getter.
	    /// </summary>
	    private bool _autoFitToControlSize;
		#endregion

        /// <summary>
        /// All setup is delegated to InitInternal, which must run before any other member because
        /// every member goes through _barcode.
        /// </summary>
        public BarcodeCore()
		{
			InitInternal();
		}
        #region public

        /// <summary>
        /// Plain flag: setting it does not resize, refit or redraw the barcode by itself.
        /// </summary>
        public bool AutoFitToControlSize
        {
            get
            {
                return _autoFitToControlSize;
            }
            set
            {
                _autoFitToControlSize = value;
            }
        }

        /// <summary>
        /// Read-only; returns whatever the wrapped Barcode reports.
        /// </summary>
        public string Version
        {
            get
            {
                return _barcode.Version;
            }
        }
        /// <summary>
        /// This wrapper passes AddChecksum and AddChecksumToCaption through separately and does not
        /// check how the two combine.
        /// </summary>
        public bool AddChecksum
        {
            get
            {
                return _barcode.AddChecksum;
            }
            set
            {
                _barcode.AddChecksum = value;
            }
        }

        public bool AddChecksumToCaption
        {
            get
            {
                return _barcode.AddChecksumToCaption;
            }
            set
            {
                _barcode.AddChecksumToCaption = value;
            }
        }

        public string AdditionalCaption
        {
            get
            {
                return _barcode.AdditionalCaption;
            }
            set
            {
                _barcode.AdditionalCaption = value;
            }
        }

        /// <summary>
        /// The Font object is handed through as given. This wrapper neither copies nor disposes it,
        /// so ownership stays with the caller and the wrapped Barcode.
        /// </summary>
        public Font AdditionalCaptionFont
        {
            get
            {
                return _barcode.AdditionalCaptionFont;
            }
            set
            {
                _barcode.AdditionalCaptionFont = value;
            }
        }
        public CaptionPosition AdditionalCaptionPosition
        {
            get
            {
                return _barcode.AdditionalCaptionPosition;
            }
            set
            {
                _barcode.AdditionalCaptionPosition = value;
            }
        }

        /// <summary>
        /// Rotation is applied by the wrapped Barcode; BarcodePainter does not swap width and
        /// height for rotated angles.
        /// </summary>
        public RotationAngle Angle
        {
            get
            {
                return _barcode.Angle;
            }
            set
            {
                _barcode.Angle = value;
            }
        }

        public bool ProduceMonochromeImages
        {
            get
            {
                return _barcode.ProduceMonochromeImages;
            }
            set
            {
                _barcode.ProduceMonochromeImages = value;
            }
        }
        /// <summary>
        /// SetBackColorRGB further down is the byte-component alternative to this Color-based
        /// setter.
        /// </summary>
        public Color BackColor
        {
            get
            {
                return _barcode.BackColor;
            }
            set
            {
                _barcode.BackColor = value;
            }
        }
        /// <summary>
        /// Integer form of the bar height; SetBarHeight and GetBarHeight below take a float with an
        /// explicit UnitOfMeasure.
        /// </summary>
        public int BarHeight
        {
            get
            {
                return _barcode.BarHeight;
            }
            set
            {
                _barcode.BarHeight = value;
            }
        }

        public string Caption
        {
            get
            {
                return _barcode.Caption;
            }
            set
            {
                _barcode.Caption = value;
            }
        }
        public Font CaptionFont
        {
            get
            {
                return _barcode.CaptionFont;
            }
            set
            {
                _barcode.CaptionFont = value;
            }
        }
        public CaptionPosition CaptionPosition
        {
            get
            {
                return _barcode.CaptionPosition;
            }
            set
            {
                _barcode.CaptionPosition = value;
            }
        }

        /// <summary>
        /// Draws at a float position in the given unit. The Point overload below takes integer
        /// coordinates with no unit.
        /// </summary>
        public void Draw( Graphics graphics, float left, float top, UnitOfMeasure unit )
        {
            _barcode.Draw( graphics, left, top, unit );
        }

        /// <summary>
        /// BarcodePainter uses this overload, drawing at (0,0) after FitInto or at the aligned
        /// point computed from the minimal size.
        /// </summary>
        public void Draw( Graphics graphics, Point position )
        {
            _barcode.Draw( graphics, position );
        }
        public bool DrawCaption
        {
            get
            {
                return _barcode.DrawCaption;
            }
            set
            {
                _barcode.DrawCaption = value;
            }
        }
        public bool DrawCaptionFor2DBarcodes
        {
            get
            {
                return _barcode.DrawCaptionFor2DBarcodes;
            }
            set
            {
                _barcode.DrawCaptionFor2DBarcodes = value;
            }
        }
        /// <summary>
        /// The three DrawHDC overloads take a raw device-context handle as long or int. Only this
        /// float form takes a UnitOfMeasure; the integer-coordinate forms take none.
        /// </summary>
        public void DrawHDC( long hdc, float left, float top, UnitOfMeasure unit )
        {
            _barcode.DrawHDC( hdc, left, top, unit );
        }
        public void DrawHDC( int hdc, int left, int top )
        {
            _barcode.DrawHDC( hdc, left, top );
        }
        public void DrawHDC( long hdc, int left, int top )
        {
            _barcode.DrawHDC( hdc, left, top );
        }
        /// <summary>
        /// File-path and stream overloads return the same kind of page Size from the wrapped
        /// Barcode.
        /// </summary>
        public Size GetPDFDimensions( string inputFile )
        {
            return _barcode.GetPDFDimensions( inputFile );
        }
        public Size GetPDFDimensions( Stream inputStream )
        {
            return _barcode.GetPDFDimensions( inputStream );
        }
        /// <summary>
        /// Stream and file-name variants take the same page index and x, y position, and each
        /// forwards its arguments in the same order.
        /// </summary>
        public void DrawToPDF( Stream inputStream, int pageIndex, int x, int y, Stream outputStream )
        {
            _barcode.DrawToPDF( inputStream, pageIndex, x, y, outputStream );
        }
        public void DrawToNewPDF( string fileName, int pageWidth, int pageHeight, int barcodeX, int barcodeY )
        {
            _barcode.DrawToNewPDF( fileName, pageWidth, pageHeight, barcodeX, barcodeY );
        }
        public void DrawToPDF( string inputFile, int pageIndex, int x, int y, string outputFile )
        {
            _barcode.DrawToPDF( inputFile, pageIndex, x, y, outputFile );
        }
        public void DrawToNewPDF( string fileName )
        {
            _barcode.DrawToNewPDF( fileName );
        }
        /// <summary>
        /// images and points are parallel arrays passed through unchanged. The other overloads add
        /// an optional layer name or take streams instead of file names.
        /// </summary>
        public void DrawImagesToPDF( string inputFile, int pageIndex, Image[] images, Point[] points, string outputFile )
        {
            _barcode.DrawImagesToPDF( inputFile, pageIndex, images, points, outputFile );
        }
        public void DrawImagesToPDF( string inputFile, int pageIndex, Image[] images, Point[] points, string outputFile, string documentLayerName )
        {
            _barcode.DrawImagesToPDF( inputFile, pageIndex, images, points, outputFile, documentLayerName );
        }
        public void DrawImagesToPDF( Stream inputStream, int pageIndex, Image[] images, Point[] points, Stream outputStream )
        {
            _barcode.DrawImagesToPDF( inputStream, pageIndex, images, points, outputStream );
        }
        public void DrawImagesToPDF( Stream inputStream, int pageIndex, Image[] images, Point[] points, Stream outputStream, string documentLayerName )
        {
            _barcode.DrawImagesToPDF( inputStream, pageIndex, images, points, outputStream, documentLayerName );
        }
        /// <summary>
        /// Callback variants take no page index or positions; the per-page placement is left to the
        /// DrawImagesToPDFCallback.
        /// </summary>
        public void DrawImagesToPDF( string inputFile, string outputFile, DrawImagesToPDFCallback pageCallback )
        {
            _barcode.DrawImagesToPDF( inputFile, outputFile, pageCallback );
        }
        public void DrawImagesToPDF( Stream inputStream, Stream outputStream, DrawImagesToPDFCallback pageCallback )
        {
            _barcode.DrawImagesToPDF( inputStream, outputStream, pageCallback );
        }
        
        /// <summary>
        /// Same parameter layout as DrawToPDF, but the output goes to an image file or stream.
        /// </summary>
        public void DrawToImage( string inputFile, int pageIndex, int x, int y, string outputFile )
        {
            _barcode.DrawToImage( inputFile, pageIndex, x, y, outputFile );
        }
        public void DrawToImage( Stream inputStream, int pageIndex, int x, int y, Stream outputStream )
        {
            _barcode.DrawToImage( inputStream, pageIndex, x, y, outputStream );
        }

        /// <summary>
        /// There are four FitInto overloads: float width and height or SizeF with a unit, or int
        /// width and height or Size. BarcodePainter calls the Size form with pixel dimensions.
        /// </summary>
        public void FitInto( float width, float height, UnitOfMeasure unit )
        {
            _barcode.FitInto( width, height, unit );
        }
        public void FitInto( SizeF size, UnitOfMeasure unit )
        {
            _barcode.FitInto( size, unit );
        }
        public void FitInto( int width, int height )
        {
            _barcode.FitInto( width, height );
        }
        public void FitInto( Size size )
        {
            _barcode.FitInto( size );
        }
        public Color ForeColor
        {
            get
            {
                return _barcode.ForeColor;
            }
            set
            {
                _barcode.ForeColor = value;
            }
        }
        /// <summary>
        /// Each unit-taking getter below converts to the requested UnitOfMeasure inside the wrapped
        /// Barcode; this wrapper does no conversion of its own.
        /// </summary>
        public float GetBarHeight( UnitOfMeasure unit )
        {
            return _barcode.GetBarHeight( unit );
        }
        /// <summary>
        /// Returns the wrapped Barcode's Image as is. BarcodePainter does not use this and draws
        /// into its own Bitmap instead.
        /// </summary>
        public Image GetImage()
        {
            return _barcode.GetImage();
        }
        /// <summary>
        /// Each GetImageBytes* method forwards to the matching format-specific call. The unsuffixed
        /// form leaves the choice of format to the wrapped Barcode.
        /// </summary>
        public byte[] GetImageBytes()
        {
            return _barcode.GetImageBytes();
        }
        public byte[] GetImageBytesEMF()
        {
            return _barcode.GetImageBytesEMF();
        }
        public byte[] GetImageBytesGIF()
        {
            return _barcode.GetImageBytesGIF();
        }
        public byte[] GetImageBytesJPG()
        {
            return _barcode.GetImageBytesJPG();
        }
        public byte[] GetImageBytesPNG()
        {
            return _barcode.GetImageBytesPNG();
        }
        public byte[] GetImageBytesTIFF()
        {
            return _barcode.GetImageBytesTIFF();
        }
        public byte[] GetImageBytesWMF()
        {
            return _barcode.GetImageBytesWMF();
        }
        /// <summary>
        /// The four single-side margin getters and GetMargins below read the same margins as the
        /// Margins property, converted to the given unit.
        /// </summary>
        public float GetMarginBottom( UnitOfMeasure unit )
        {
            return _barcode.GetMarginBottom( unit );
        }
        public float GetMarginLeft( UnitOfMeasure unit )
        {
            return _barcode.GetMarginLeft( unit );
        }
        public float GetMarginRight( UnitOfMeasure unit )
        {
            return _barcode.GetMarginRight( unit );
        }
        public float GetMarginTop( UnitOfMeasure unit )
        {
            return _barcode.GetMarginTop( unit );
        }
        public void GetMargins( out float left, out float top, out float right, out float bottom, UnitOfMeasure unit )
        {
            _barcode.GetMargins( out left, out top, out right, out bottom, unit );
        }
        /// <summary>
        /// BarcodePainter reads GetMinimalWidth and GetMinimalHeight in UnitOfMeasure.Pixel and
        /// casts each to int, so 120.7 becomes 120 before it is compared with the requested size.
        /// </summary>
        public float GetMinimalHeight( UnitOfMeasure unit )
        {
            return _barcode.GetMinimalHeight( unit );
        }
        /// <summary>
        /// This parameterless form returns an integer Size. BarcodePainter uses it in non-fit mode
        /// to place the barcode by the container's alignments.
        /// </summary>
        public Size GetMinimalSize()
        {
            return _barcode.GetMinimalSize();
        }
        public SizeF GetMinimalSize( UnitOfMeasure unit )
        {
            return _barcode.GetMinimalSize( unit );
        }
        public float GetMinimalWidth( UnitOfMeasure unit )
        {
            return _barcode.GetMinimalWidth( unit );
        }
        public float GetNarrowBarWidth( UnitOfMeasure unit )
        {
            return _barcode.GetNarrowBarWidth( unit );
        }
        /// <summary>
        /// Takes the symbology as an argument, so it can describe restrictions for a type other
        /// than the one currently set.
        /// </summary>
        public string GetValueRestrictions( SymbologyType symbology )
        {
            return _barcode.GetValueRestrictions( symbology );
        }
        public Margins Margins
        {
            get
            {
                return _barcode.Margins;
            }
            set
            {
                _barcode.Margins = value;
            }
        }
        public bool DrawQuietZones
        {
            get
            {
                return _barcode.DrawQuietZones;
            }
            set
            {
                _barcode.DrawQuietZones = value;
            }
        }
        public int NarrowBarWidth
        {
            get
            {
                return _barcode.NarrowBarWidth;
            }
            set
            {
                _barcode.NarrowBarWidth = value;
            }
        }
        public SymbologyOptions Options
        {
            get
            {
                return _barcode.Options;
            }
            set
            {
                _barcode.Options = value;
            }
        }
        /// <summary>
        /// BarcodePainter reads this in fit mode: when it is true, a requested width or height
        /// below the minimal one is raised to the minimal value before FitInto.
        /// </summary>
        public bool PreserveMinReadableSize
        {
            get
            {
                return _barcode.PreserveMinReadableSize;
            }
            set
            {
                _barcode.PreserveMinReadableSize = value;
            }
        }
        /// <summary>
        /// Registration values are forwarded as given and not stored in this wrapper.
        /// </summary>
        public string RegistrationKey
        {
            get
            {
                return _barcode.RegistrationKey;
            }
            set
            {
                _barcode.RegistrationKey = value;
            }
        }
        public string RegistrationName
        {
            get
            {
                return _barcode.RegistrationName;
            }
            set
            {
                _barcode.RegistrationName = value;
            }
        }
        /// <summary>
        /// Boolean shortcut; the SmoothingMode property below sets the mode directly.
        /// </summary>
        public void SetSmoothingMode( bool antiAlias )
        {
            _barcode.SetSmoothingMode( antiAlias );
        }
        public TextRenderingHint RenderingHint
        {
            get
            {
                return _barcode.RenderingHint;
            }
            set
            {
                _barcode.RenderingHint = value;
            }
        }
        /// <summary>
        /// ResolutionX and ResolutionY are forwarded separately, so they can differ.
        /// </summary>
        public float ResolutionX
        {
            get
            {
                return _barcode.ResolutionX;
            }
            set
            {
                _barcode.ResolutionX = value;
            }
        }
        public float ResolutionY
        {
            get
            {
                return _barcode.ResolutionY;
            }
            set
            {
                _barcode.ResolutionY = value;
            }
        }

        /// <summary>
        /// BarcodePainter calls this at the start of every paint, before FitInto or GetMinimalSize,
        /// so each paint starts its sizing from the state this restores rather than from the
        /// previous paint's FitInto.
        /// </summary>
        public void RevertToNormalSize()
        {
            _barcode.RevertToNormalSize();
        }

        /// <summary>
        /// Four overloads: stream or file name, each with or without an explicit ImageFormat.
        /// </summary>
        public void SaveImage( Stream stream, ImageFormat format )
        {
            _barcode.SaveImage( stream, format );
        }
        public void SaveImage( Stream stream )
        {
            _barcode.SaveImage( stream );
        }
        public void SaveImage( string fileName )
        {
            _barcode.SaveImage( fileName );
        }
        public void SaveImage( string fileName, ImageFormat imageFormat )
        {
            _barcode.SaveImage( fileName, imageFormat );
        }

        /// <summary>
        /// gdiCharSet is a raw byte passed through unchecked. The two-argument overload sets only
        /// the family and size.
        /// </summary>
        public void SetAdditionalCaptionFont( string familyName, int size, bool bold, bool italic, bool underline, bool strikeout, byte gdiCharSet )
        {
            _barcode.SetAdditionalCaptionFont( familyName, size, bold, italic, underline, strikeout, gdiCharSet );
        }
        public void SetAdditionalCaptionFont( string familyName, int size )
        {
            _barcode.SetAdditionalCaptionFont( familyName, size );
        }
        /// <summary>
        /// Float counterpart of the BarHeight property, expressed in the given unit.
        /// </summary>
        public void SetBarHeight( float height, UnitOfMeasure unit )
        {
            _barcode.SetBarHeight( height, unit );
        }

        public void SetCaptionFont( string familyName, int size, bool bold, bool italic, bool underline, bool strikeout, byte gdiCharSet )
        {
            _barcode.SetCaptionFont( familyName, size, bold, italic, underline, strikeout, gdiCharSet );
                
        }
        public void SetCaptionFont( string familyName, int size )
        {
            _barcode.SetCaptionFont(familyName, size);
        }

        /// <summary>
        /// Sets all four margins in one call in the given unit; the Margins property sets them as
        /// one object instead.
        /// </summary>
        public void SetMargins( float left, float top, float right, float bottom, UnitOfMeasure unit )
        {
            _barcode.SetMargins( left, top, right, bottom, unit );
        }
        /// <summary>
        /// Float counterpart of the integer NarrowBarWidth property.
        /// </summary>
        public void SetNarrowBarWidth( float width,UnitOfMeasure unit )
        {
            _barcode.SetNarrowBarWidth( width, unit );
        }
        public SmoothingMode SmoothingMode
        {
            get
            {
                return _barcode.SmoothingMode;
            }
            set
            {
                _barcode.SmoothingMode = value;
            }
        }
        /// <summary>
        /// Forwarded unchanged; GetSupplementaryValueRestrictions below describes what the wrapped
        /// Barcode accepts here.
        /// </summary>
        public string SupplementValue
        {
            get
            {
                return _barcode.SupplementValue;
            }
            set
            {
                _barcode.SupplementValue = value;
            }
        }
        public SymbologyType Symbology
        {
            get
            {
                return _barcode.Symbology;
            }
            set
            {
                _barcode.Symbology = value;
            }
        }
        public string Value
        {
            get
            {
                return _barcode.Value;
            }
            set
            {
                _barcode.Value = value;
            }
        }
        /// <summary>
        /// Validates the string passed in, not the current Value. The second overload adds whether
        /// a checksum must be present, and ValueIsValidGS1 checks a GS1 string.
        /// </summary>
        public bool ValueIsValid( string value )
        {
            return _barcode.ValueIsValid( value );
        }
        public bool ValueIsValid( string value, bool checksumIsMandatory )
        {
            return _barcode.ValueIsValid( value, checksumIsMandatory );
        }
        public bool ValueIsValidGS1( string value )
        {
            return _barcode.ValueIsValidGS1( value );
        }
        /// <summary>
        /// Forwarded as an int; this wrapper does not limit its range.
        /// </summary>
        public int WideToNarrowRatio
        {
            get
            {
                return _barcode.WideToNarrowRatio;
            }
            set
            {
                _barcode.WideToNarrowRatio = value;
            }
        }

        /// <summary>
        /// Byte-component alternative to the ForeColor property.
        /// </summary>
        public void SetForeColorRGB( byte R, byte G, byte B )
        {
            _barcode.SetForeColorRGB( R, G, B );
        }

        public void SetBackColorRGB( byte R, byte G, byte B )
        {
            _barcode.SetBackColorRGB( R, G, B );
        }

        /// <summary>
        /// Passes the gap and its unit straight through.
        /// </summary>
        public void SetCustomCaptionGap( float gap, UnitOfMeasure unit )
        {
            _barcode.SetCustomCaptionGap( gap, unit );
        }

        /// <summary>
        /// Returns the processed string and does not assign it to Value.
        /// </summary>
        public string ProcessMacros( string value )
        {
            return _barcode.ProcessMacros( value );
        }

        /// <summary>
        /// Accepts either a file name or an Image, with the same integer scale argument.
        /// </summary>
        public void AddDecorationImage( string imageFileName, int scale )
        {
            _barcode.AddDecorationImage( imageFileName, scale );
        }

        public void AddDecorationImage( Image image, int scale )
        {
            _barcode.AddDecorationImage( image, scale );
        }

        public string GetSupplementaryValueRestrictions()
        {
            return _barcode.GetSupplementaryValueRestrictions();
        }

        /// <summary>
        /// Forwarded unchanged.
        /// </summary>
        public bool CutUnusedSpace
        {
            get
            {
                return _barcode.CutUnusedSpace;
            }
            set
            {
                _barcode.CutUnusedSpace = value;
            }
        }

        #endregion

         #region private
        /// <summary>
        /// The only place _barcode is assigned; it also resets the auto-fit flag to false.
        /// </summary>
        private void InitInternal()
        {
            _barcode = new Barcode();
            _autoFitToControlSize = false;
        }
         #endregion
	}
}
