/*
 * Adapts a single Bytescout Barcode to the IBarcode interface by forwarding every member except
 * Enabled straight to a private instance created in the constructor. The wrapper adds no
 * validation, conversion or caching of its own, so argument checks, defaults and exceptions all
 * come from the inner barcode. Its only local state is the Enabled flag. That flag starts false,
 * is never passed to the barcode and is read by no member here. BarcodeImageRenderer drives the
 * wrapper in a fixed order: RevertToNormalSize, then the minimal-size queries and
 * PreserveMinReadableSize, then FitInto(Size) or no fitting, and finally Draw(Graphics, Point).
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using Bytescout.BarCode;

internal class BarcodeWrapper : IBarcode
{
    /// <summary>
    /// The one inner barcode that all forwarding members use. It is assigned only in Initialize and
    /// never replaced, so settings made through any member persist across later renders.
    /// </summary>
    private Barcode barcode;
    /// <summary>
    /// Kept on the wrapper alone; the inner barcode never sees it.
    /// </summary>
    private bool enabled;

    public BarcodeWrapper()
    {
        // Must run before any other member is used, since every forwarding member dereferences
        // barcode.
        Initialize();
    }

    public bool Enabled
    {
        get { return enabled; }
        set { enabled = value; }
    }

    public bool RoundDots
    {
        get { return barcode.RoundDots; }
        set { barcode.RoundDots = value; }
    }

    public int RoundDotsScale
    {
        get { return barcode.RoundDotsScale; }
        set { barcode.RoundDotsScale = value; }
    }

    /// <summary>
    /// Version and LicenseInfo have getters only, so callers can read them but not change them
    /// through this interface.
    /// </summary>
    public string Version
    {
        get { return barcode.Version; }
    }

    public LicenseInfo LicenseInfo
    {
        get { return barcode.LicenseInfo; }
    }

    public string Profiles
    {
        get { return barcode.Profiles; }
        set { barcode.Profiles = value; }
    }

    /// <summary>
    /// Loads profile data from a file name. LoadProfilesFromString and LoadAndApplyProfiles take a
    /// string held in memory instead, and each passes it through unchanged.
    /// </summary>
    public void LoadProfiles(string fileName)
    {
        barcode.LoadProfiles(fileName);
    }

    public void LoadProfilesFromString(string jsonString)
    {
        barcode.LoadProfilesFromString(jsonString);
    }

    public void LoadAndApplyProfiles(string jsonString)
    {
        barcode.LoadAndApplyProfiles(jsonString);
    }

    /// <summary>
    /// This overload hands the barcode an output file name and returns nothing. The one-argument
    /// overload below returns a string from the barcode instead.
    /// </summary>
    public void CreateProfile(string profileName, string outputFileName)
    {
        barcode.CreateProfile(profileName, outputFileName);
    }

    public string CreateProfile(string profileName)
    {
        return barcode.CreateProfile(profileName);
    }

    public bool AddChecksum
    {
        get { return barcode.AddChecksum; }
        set { barcode.AddChecksum = value; }
    }

    public bool AddChecksumToCaption
    {
        get { return barcode.AddChecksumToCaption; }
        set { barcode.AddChecksumToCaption = value; }
    }

    /// <summary>
    /// The four AdditionalCaption members are separate from the Caption members further down, and
    /// each setter assigns to the inner barcode directly.
    /// </summary>
    public string AdditionalCaption
    {
        get { return barcode.AdditionalCaption; }
        set { barcode.AdditionalCaption = value; }
    }

    public Font AdditionalCaptionFont
    {
        get { return barcode.AdditionalCaptionFont; }
        set { barcode.AdditionalCaptionFont = value; }
    }

    public CaptionPosition AdditionalCaptionPosition
    {
        get { return barcode.AdditionalCaptionPosition; }
        set { barcode.AdditionalCaptionPosition = value; }
    }

    public CaptionAlignment AdditionalCaptionAlignment
    {
        get { return barcode.AdditionalCaptionAlignment; }
        set { barcode.AdditionalCaptionAlignment = value; }
    }

    public RotationAngle Angle
    {
        get { return barcode.Angle; }
        set { barcode.Angle = value; }
    }

    public bool ProduceMonochromeImages
    {
        get { return barcode.ProduceMonochromeImages; }
        set { barcode.ProduceMonochromeImages = value; }
    }

    public Color BackColor
    {
        get { return barcode.BackColor; }
        set { barcode.BackColor = value; }
    }

    /// <summary>
    /// A unitless int. GetBarHeight and SetBarHeight further down take a UnitOfMeasure and a float
    /// instead.
    /// </summary>
    public int BarHeight
    {
        get { return barcode.BarHeight; }
        set { barcode.BarHeight = value; }
    }

    public string Caption
    {
        get { return barcode.Caption; }
        set { barcode.Caption = value; }
    }

    public Font CaptionFont
    {
        get { return barcode.CaptionFont; }
        set { barcode.CaptionFont = value; }
    }

    public CaptionPosition CaptionPosition
    {
        get { return barcode.CaptionPosition; }
        set { barcode.CaptionPosition = value; }
    }

    public CaptionAlignment CaptionAlignment
    {
        get { return barcode.CaptionAlignment; }
        set { barcode.CaptionAlignment = value; }
    }

    /// <summary>
    /// The position is given as floats in the chosen unit. The Point overload below takes integer
    /// coordinates with no unit, and it is the one BarcodeImageRenderer calls.
    /// </summary>
    public void Draw(Graphics graphics, float left, float top, UnitOfMeasure unit)
    {
        barcode.Draw(graphics, left, top, unit);
    }

    public void Draw(Graphics graphics, Point position)
    {
        barcode.Draw(graphics, position);
    }

    public bool DrawCaption
    {
        get { return barcode.DrawCaption; }
        set { barcode.DrawCaption = value; }
    }

    public bool DrawCaptionFor2DBarcodes
    {
        get { return barcode.DrawCaptionFor2DBarcodes; }
        set { barcode.DrawCaptionFor2DBarcodes = value; }
    }

    /// <summary>
    /// Takes a raw device-context handle instead of a Graphics. Nothing in the wrapper creates or
    /// releases that handle.
    /// </summary>
    public void DrawHDC(IntPtr hdc, float left, float top, UnitOfMeasure unit)
    {
        barcode.DrawHDC(hdc, left, top, unit);
    }

    public void DrawHDC(IntPtr hdc, int left, int top)
    {
        barcode.DrawHDC(hdc, left, top);
    }

    public Size GetPDFDimensions(string inputFile)
    {
        return barcode.GetPDFDimensions(inputFile);
    }

    public Size GetPDFDimensions(Stream inputStream)
    {
        return barcode.GetPDFDimensions(inputStream);
    }

    /// <summary>
    /// In the stream overloads of the PDF and image members, nothing in the wrapper opens,
    /// positions or disposes inputStream or outputStream.
    /// </summary>
    public void DrawToPDF(Stream inputStream, int pageIndex, int x, int y, Stream outputStream)
    {
        barcode.DrawToPDF(inputStream, pageIndex, x, y, outputStream);
    }

    /// <summary>
    /// The five-argument form passes page size and barcode position. The one-argument form below
    /// passes only the file name.
    /// </summary>
    public void DrawToNewPDF(string fileName, int pageWidth, int pageHeight, int barcodeX, int barcodeY)
    {
        barcode.DrawToNewPDF(fileName, pageWidth, pageHeight, barcodeX, barcodeY);
    }

    public void DrawToPDF(string inputFile, int pageIndex, int x, int y, string outputFile)
    {
        barcode.DrawToPDF(inputFile, pageIndex, x, y, outputFile);
    }

    public void DrawToNewPDF(string fileName)
    {
        barcode.DrawToNewPDF(fileName);
    }

    /// <summary>
    /// images and points travel as two separate arrays and are forwarded unchecked, so any pairing
    /// or length rule belongs to the inner barcode.
    /// </summary>
    public void DrawImagesToPDF(string inputFile, int pageIndex, Image[] images, Point[] points, string outputFile)
    {
        barcode.DrawImagesToPDF(inputFile, pageIndex, images, points, outputFile);
    }

    public void DrawImagesToPDF(string inputFile, int pageIndex, Image[] images, Point[] points, string outputFile, string documentLayerName)
    {
        barcode.DrawImagesToPDF(inputFile, pageIndex, images, points, outputFile, documentLayerName);
    }

    public void DrawImagesToPDF(Stream inputStream, int pageIndex, Image[] images, Point[] points, Stream outputStream)
    {
        barcode.DrawImagesToPDF(inputStream, pageIndex, images, points, outputStream);
    }

    public void DrawImagesToPDF(Stream inputStream, int pageIndex, Image[] images, Point[] points, Stream outputStream, string documentLayerName)
    {
        barcode.DrawImagesToPDF(inputStream, pageIndex, images, points, outputStream, documentLayerName);
    }

    /// <summary>
    /// Instead of fixed arrays, pageCallback is handed to the barcode, which decides when to invoke
    /// it.
    /// </summary>
    public void DrawImagesToPDF(string inputFile, string outputFile, DrawImagesToPDFCallback pageCallback)
    {
        barcode.DrawImagesToPDF(inputFile, outputFile, pageCallback);
    }

    public void DrawImagesToPDF(Stream inputStream, Stream outputStream, DrawImagesToPDFCallback pageCallback)
    {
        barcode.DrawImagesToPDF(inputStream, outputStream, pageCallback);
    }

    public void DrawToImage(string inputFile, int pageIndex, int x, int y, string outputFile)
    {
        barcode.DrawToImage(inputFile, pageIndex, x, y, outputFile);
    }

    public void DrawToImage(Stream inputStream, int pageIndex, int x, int y, Stream outputStream)
    {
        barcode.DrawToImage(inputStream, pageIndex, x, y, outputStream);
    }

    public int GetPdfPageCount(string fileName)
    {
        return barcode.GetPdfPageCount(fileName);
    }

    public int GetPdfPageCount(Stream stream)
    {
        return barcode.GetPdfPageCount(stream);
    }

    /// <summary>
    /// There are four FitInto overloads. The float pair and SizeF take an explicit UnitOfMeasure,
    /// while the int pair and Size take none. BarcodeImageRenderer uses FitInto(Size) right after
    /// RevertToNormalSize.
    /// </summary>
    public void FitInto(float width, float height, UnitOfMeasure unit)
    {
        barcode.FitInto(width, height, unit);
    }

    public void FitInto(SizeF size, UnitOfMeasure unit)
    {
        barcode.FitInto(size, unit);
    }

    public void FitInto(int width, int height)
    {
        barcode.FitInto(width, height);
    }

    public void FitInto(Size size)
    {
        barcode.FitInto(size);
    }

    public Color ForeColor
    {
        get { return barcode.ForeColor; }
        set { barcode.ForeColor = value; }
    }

    public float GetBarHeight(UnitOfMeasure unit)
    {
        return barcode.GetBarHeight(unit);
    }

    /// <summary>
    /// The returned Image is IDisposable, and the wrapper keeps no reference to it.
    /// </summary>
    public Image GetImage()
    {
        return barcode.GetImage();
    }

    public void SaveImage(Stream stream, ImageFormat format, Size areaSize, int imageLeft, int imageTop)
    {
        barcode.SaveImage(stream, format, areaSize, imageLeft, imageTop);
    }

    /// <summary>
    /// There is one byte-array getter per named format, plus this one with no format named. Nothing
    /// is cached, so each call goes back to the barcode.
    /// </summary>
    public byte[] GetImageBytes()
    {
        return barcode.GetImageBytes();
    }

    public byte[] GetImageBytesEMF()
    {
        return barcode.GetImageBytesEMF();
    }

    public byte[] GetImageBytesGIF()
    {
        return barcode.GetImageBytesGIF();
    }

    public byte[] GetImageBytesJPG()
    {
        return barcode.GetImageBytesJPG();
    }

    public byte[] GetImageBytesPNG()
    {
        return barcode.GetImageBytesPNG();
    }

    public byte[] GetImageBytesTIFF()
    {
        return barcode.GetImageBytesTIFF();
    }

    public byte[] GetImageBytesWMF()
    {
        return barcode.GetImageBytesWMF();
    }

    /// <summary>
    /// Each margin getter takes a unit. GetMargins returns all four at once through out parameters,
    /// while SetMargins and the Margins property write them.
    /// </summary>
    public float GetMarginBottom(UnitOfMeasure unit)
    {
        return barcode.GetMarginBottom(unit);
    }

    public float GetMarginLeft(UnitOfMeasure unit)
    {
        return barcode.GetMarginLeft(unit);
    }

    public float GetMarginRight(UnitOfMeasure unit)
    {
        return barcode.GetMarginRight(unit);
    }

    public float GetMarginTop(UnitOfMeasure unit)
    {
        return barcode.GetMarginTop(unit);
    }

    public void GetMargins(out float left, out float top, out float right, out float bottom, UnitOfMeasure unit)
    {
        barcode.GetMargins(out left, out top, out right, out bottom, unit);
    }

    /// <summary>
    /// Returns a float in the requested unit. BarcodeImageRenderer casts the Pixel result to int,
    /// which truncates, for example 150.7 to 150.
    /// </summary>
    public float GetMinimalHeight(UnitOfMeasure unit)
    {
        return barcode.GetMinimalHeight(unit);
    }

    /// <summary>
    /// The unitless Size overload is the one the non-stretch branch of BarcodeImageRenderer uses to
    /// place the barcode.
    /// </summary>
    public Size GetMinimalSize()
    {
        return barcode.GetMinimalSize();
    }

    public SizeF GetMinimalSize(UnitOfMeasure unit)
    {
        return barcode.GetMinimalSize(unit);
    }

    public float GetMinimalWidth(UnitOfMeasure unit)
    {
        return barcode.GetMinimalWidth(unit);
    }

    public float GetNarrowBarWidth(UnitOfMeasure unit)
    {
        return barcode.GetNarrowBarWidth(unit);
    }

    /// <summary>
    /// Takes the symbology to ask about as an argument, so it need not match the current Symbology.
    /// GetSupplementaryValueRestrictions takes no argument.
    /// </summary>
    public string GetValueRestrictions(SymbologyType symbology)
    {
        return barcode.GetValueRestrictions(symbology);
    }

    public Margins Margins
    {
        get { return barcode.Margins; }
        set { barcode.Margins = value; }
    }

    public bool DrawQuietZones
    {
        get { return barcode.DrawQuietZones; }
        set { barcode.DrawQuietZones = value; }
    }

    /// <summary>
    /// An int here. SetNarrowBarWidth and GetNarrowBarWidth work with a float and a UnitOfMeasure.
    /// </summary>
    public int NarrowBarWidth
    {
        get { return barcode.NarrowBarWidth; }
        set { barcode.NarrowBarWidth = value; }
    }

    public SymbologyOptions Options
    {
        get { return barcode.Options; }
        set { barcode.Options = value; }
    }

    /// <summary>
    /// BarcodeImageRenderer reads this in stretch mode to decide whether a target smaller than the
    /// minimal width or height is raised to that minimum.
    /// </summary>
    public bool PreserveMinReadableSize
    {
        get { return barcode.PreserveMinReadableSize; }
        set { barcode.PreserveMinReadableSize = value; }
    }

    public string RegistrationKey
    {
        get { return barcode.RegistrationKey; }
        set { barcode.RegistrationKey = value; }
    }

    public string RegistrationName
    {
        get { return barcode.RegistrationName; }
        set { barcode.RegistrationName = value; }
    }

    /// <summary>
    /// Takes a bool, while the SmoothingMode property further down takes the full SmoothingMode
    /// enum; both are forwarded as given.
    /// </summary>
    public void SetSmoothingMode(bool antiAlias)
    {
        barcode.SetSmoothingMode(antiAlias);
    }

    public TextRenderingHint RenderingHint
    {
        get { return barcode.RenderingHint; }
        set { barcode.RenderingHint = value; }
    }

    public float ResolutionX
    {
        get { return barcode.ResolutionX; }
        set { barcode.ResolutionX = value; }
    }

    public float ResolutionY
    {
        get { return barcode.ResolutionY; }
        set { barcode.ResolutionY = value; }
    }

    /// <summary>
    /// BarcodeImageRenderer calls this at the start of every render, before any measuring or
    /// fitting.
    /// </summary>
    public void RevertToNormalSize()
    {
        barcode.RevertToNormalSize();
    }

    /// <summary>
    /// There are six SaveImage overloads in all. They write to a stream or a file name, with or
    /// without an ImageFormat, and two of them also take an area size and offsets.
    /// </summary>
    public void SaveImage(Stream stream, ImageFormat format)
    {
        barcode.SaveImage(stream, format);
    }

    public void SaveImage(string fileName, ImageFormat format, Size areaSize, int imageLeft, int imageTop)
    {
        barcode.SaveImage(fileName, format, areaSize, imageLeft, imageTop);
    }

    public void SaveImage(Stream stream)
    {
        barcode.SaveImage(stream);
    }

    public void SaveImage(string fileName)
    {
        barcode.SaveImage(fileName);
    }

    public void SaveImage(string fileName, ImageFormat imageFormat)
    {
        barcode.SaveImage(fileName, imageFormat);
    }

    /// <summary>
    /// Sets the font from a family name and an integer size rather than a Font object. The
    /// seven-argument form adds four style flags and a GDI character-set byte.
    /// </summary>
    public void SetAdditionalCaptionFont(string familyName, int size, bool bold, bool italic, bool underline, bool strikeout, byte gdiCharSet)
    {
        barcode.SetAdditionalCaptionFont(familyName, size, bold, italic, underline, strikeout, gdiCharSet);
    }

    public void SetAdditionalCaptionFont(string familyName, int size)
    {
        barcode.SetAdditionalCaptionFont(familyName, size);
    }

    public void SetBarHeight(float height, UnitOfMeasure unit)
    {
        barcode.SetBarHeight(height, unit);
    }

    public void SetCaptionFont(string familyName, int size, bool bold, bool italic, bool underline, bool strikeout, byte gdiCharSet)
    {
        barcode.SetCaptionFont(familyName, size, bold, italic, underline, strikeout, gdiCharSet);
    }

    public void SetCaptionFont(string familyName, int size)
    {
        barcode.SetCaptionFont(familyName, size);
    }

    public void SetMargins(float left, float top, float right, float bottom, UnitOfMeasure unit)
    {
        barcode.SetMargins(left, top, right, bottom, unit);
    }

    public void SetNarrowBarWidth(float width, UnitOfMeasure unit)
    {
        barcode.SetNarrowBarWidth(width, unit);
    }

    public SmoothingMode SmoothingMode
    {
        get { return barcode.SmoothingMode; }
        set { barcode.SmoothingMode = value; }
    }

    public string SupplementValue
    {
        get { return barcode.SupplementValue; }
        set { barcode.SupplementValue = value; }
    }

    public SymbologyType Symbology
    {
        get { return barcode.Symbology; }
        set { barcode.Symbology = value; }
    }

    public string Value
    {
        get { return barcode.Value; }
        set { barcode.Value = value; }
    }

    /// <summary>
    /// Checks the string passed in, which need not be the current Value. Nothing is assigned.
    /// </summary>
    public bool ValueIsValid(string value)
    {
        return barcode.ValueIsValid(value);
    }

    /// <summary>
    /// Adds checksumIsMandatory, which is passed to the barcode unchanged.
    /// </summary>
    public bool ValueIsValid(string value, bool checksumIsMandatory)
    {
        return barcode.ValueIsValid(value, checksumIsMandatory);
    }

    public bool ValueIsValidGS1(string value)
    {
        return barcode.ValueIsValidGS1(value);
    }

    public int WideToNarrowRatio
    {
        get { return barcode.WideToNarrowRatio; }
        set { barcode.WideToNarrowRatio = value; }
    }

    /// <summary>
    /// Takes three byte components instead of a Color and forwards them unchanged; SetBackColorRGB
    /// below does the same.
    /// </summary>
    public void SetForeColorRGB(byte R, byte G, byte B)
    {
        barcode.SetForeColorRGB(R, G, B);
    }

    public void SetBackColorRGB(byte R, byte G, byte B)
    {
        barcode.SetBackColorRGB(R, G, B);
    }

    public void SetCustomCaptionGap(float gap, UnitOfMeasure unit)
    {
        barcode.SetCustomCaptionGap(gap, unit);
    }

    /// <summary>
    /// Returns the barcode's result for the given string without assigning it to Value.
    /// </summary>
    public string ProcessMacros(string value)
    {
        return barcode.ProcessMacros(value);
    }

    /// <summary>
    /// Takes the decoration image either by file name or as an Image object, each with an integer
    /// scale.
    /// </summary>
    public void AddDecorationImage(string imageFileName, int scale)
    {
        barcode.AddDecorationImage(imageFileName, scale);
    }

    public void AddDecorationImage(Image image, int scale)
    {
        barcode.AddDecorationImage(image, scale);
    }

    public string GetSupplementaryValueRestrictions()
    {
        return barcode.GetSupplementaryValueRestrictions();
    }

    public bool CutUnusedSpace
    {
        get { return barcode.CutUnusedSpace; }
        set { barcode.CutUnusedSpace = value; }
    }

    /// <summary>
    /// Called only from the constructor. It creates the one Barcode every other member depends on
    /// and sets Enabled to false.
    /// </summary>
    private void Initialize()
    {
        barcode = new Barcode();
        enabled = false;
    }
}
