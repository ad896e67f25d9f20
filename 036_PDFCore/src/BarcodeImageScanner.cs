/*
 * Finds barcodes and form marks in a region of a bitmap by running decoder instances over one or
 * more binarized, optionally rotated copies of the image on the thread pool. Scan crops the region
 * into a 24bpp copy and runs the configured image filters, recording crop offsets and scale
 * factors as it goes. It then builds the rotated images from the Orientation flags and pairs each
 * selected decoder type with each image that type may use, making one work item per pair.
 * DecodeWorkItem decodes each item on a pool thread, stores its results and decrements a shared
 * counter, and the item that brings the counter to zero sets the event Scan waits on. Scan then
 * maps each result's bounds back through the rotation and the recorded filter steps, raises
 * BarcodeFound for it, and stops when a handler cancels or MaxResults is reached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography.X509Certificates;
using Bytescout.BarCodeReader;
using System.Drawing;
using System.Text;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Drawing.Imaging;
using System.Linq;

internal class BarcodeImageScanner : DecoderBase
{
    /// <summary>
    /// Set from the Cancel flag of the most recent BarcodeFound event; OnBarcodeFound clears it
    /// before each raise, and Scan checks it before handling each further result.
    /// </summary>
    private bool mbStopped;

    /// <summary>
    /// Family switches combined with Symbologies in DecodersToUse: a type is added only when its
    /// symbology is selected and its family switch allows it.
    /// </summary>
    private bool mbDecode1DBarcodes = true;
    private bool mbDecodePDF417 = true;
    private bool mbDecodeDataMatrix = true;
    private bool mbDecodeQR = true;
    private bool mbDecodeAztec = true;
    /// <summary>
    /// Exposed as Enable2D; DataMatrix, DPM DataMatrix, PDF417, QR and Aztec are enabled by this or
    /// by their own switch, while MaxiCode, MICR, CodablockF, Code16K and MicroPDF depend on it
    /// alone.
    /// </summary>
    private bool mbDecodeFormFields = true;
    private bool mbDecodeExtended = true;
    /// <summary>
    /// Exposed as EnableShapes; gates every shape and line type in DecodersToUse.
    /// </summary>
    private bool mbDecodeBorderedTable = true;

    private BarcodeTypeSelector mBarcodeTypes;
    private OrientationType mOrientationTypes;
    private bool mbVerifyChecksums;
    private bool mbEnableDiagnostics;
    private bool mbAllowAddOns;
    /// <summary>
    /// CreateDecoder applies this to linear decoders, and DecodeWorkItem uses it to filter
    /// recognizer results.
    /// </summary>
    private int mMinimumTextLength;

    /// <summary>
    /// Absolute deadline in DateTime ticks; zero turns off the check in CheckAborted.
    /// </summary>
    private long _timeout;
    /// <summary>
    /// Written by CheckAborted and by pool threads when a decoder signals a timeout or abort; Scan
    /// returns null when it is set at one of its checkpoints.
    /// </summary>
    public bool Aborted;
    private Encoding _defaultEncoding;
    private ColorConversionMode _colorConversionMode;
    /// <summary>
    /// Passed as the width argument when ImageForOrientation builds the binary image; Scan
    /// overwrites it with 70 when DPM DataMatrix is selected, and that value remains for later
    /// calls.
    /// </summary>
    private int _scanResolution;
    private int _scanStep;
    private DecoderSpecificOptions _decoderSpecificOptions;
    private bool _useAlternateDecoders;
    private List<FilterStep> _imagePreprocessingFilters;
    /// <summary>
    /// Count of queued work items not yet finished; changed only through Interlocked because
    /// several pool threads decrement it concurrently.
    /// </summary>
    private int _currentWorkItemsCount;

    internal bool Enable1D
    {
        get
        {
            return mbDecode1DBarcodes;
        }
        set
        {
            mbDecode1DBarcodes = value;
        }
    }

    internal bool EnablePdf417
    {
        get
        {
            return mbDecodePDF417;
        }
        set
        {
            mbDecodePDF417 = value;
        }
    }

    internal bool EnableDataMatrix
    {
        get
        {
            return mbDecodeDataMatrix;
        }
        set
        {
            mbDecodeDataMatrix = value;
        }
    }

    internal bool EnableQrCode
    {
        get
        {
            return mbDecodeQR;
        }
        set
        {
            mbDecodeQR = value;
        }
    }

    internal bool EnableAztec
    {
        get
        {
            return mbDecodeAztec;
        }
        set
        {
            mbDecodeAztec = value;
        }
    }

    /// <summary>
    /// Backs the general 2D switch; see DecodersToUse for which types it enables on its own.
    /// </summary>
    internal bool Enable2D
    {
        get
        {
            return mbDecodeFormFields;
        }
        set
        {
            mbDecodeFormFields = value;
        }
    }

    internal bool EnableExtended
    {
        get
        {
            return mbDecodeExtended;
        }
        set
        {
            mbDecodeExtended = value;
        }
    }

    internal bool EnableShapes
    {
        get
        {
            return mbDecodeBorderedTable;
        }
        set
        {
            mbDecodeBorderedTable = value;
        }
    }

    public BarcodeTypeSelector Symbologies
    {
        get
        {
            return mBarcodeTypes;
        }
        set
        {
            mBarcodeTypes = value;
        }
    }

    public OrientationType Orientation
    {
        get
        {
            return mOrientationTypes;
        }
        set
        {
            mOrientationTypes = value;
        }
    }

    public bool VerifyChecksums
    {
        get
        {
            return mbVerifyChecksums;
        }
        set
        {
            mbVerifyChecksums = value;
        }
    }

    public bool EnableDiagnostics
    {
        get
        {
            return mbEnableDiagnostics;
        }
        set
        {
            mbEnableDiagnostics = value;
        }
    }

    public bool AllowAddOns
    {
        get
        {
            return mbAllowAddOns;
        }
        set
        {
            mbAllowAddOns = value;
        }
    }

    public int MinimumTextLength
    {
        get
        {
            return mMinimumTextLength;
        }
        set
        {
            mMinimumTextLength = value;
        }
    }


    /// <summary>
    /// Reset at the start of every Scan, then filled with the preparation time, the total time and
    /// one entry per work item.
    /// </summary>
    public LastDecodingTime Timing { get; private set; }


    /// <summary>
    /// Zero or less means no limit on the results Scan reports; the same value is also handed to
    /// every decoder.
    /// </summary>
    public int MaxResults { get; set; }


    public event BarcodeImageScanner.BarcodeFoundHandler BarcodeFound;

    /// <summary>
    /// Copies the event delegate to a local before testing it, so a handler removed on another
    /// thread between the check and the call cannot cause a null invocation. A handler that sets
    /// Cancel turns mbStopped on, which makes ReportBarcode return true and Scan return early.
    /// </summary>
    protected virtual void OnBarcodeFound(BarcodeFoundEventArgs a)
    {
        mbStopped = false;
        BarcodeFoundHandler barcodeFoundEvent = BarcodeFound;
        if (barcodeFoundEvent != null)
        {
            barcodeFoundEvent(this, a);
        }
        if (a.Cancel)
        {
            mbStopped = true;
        }
    }

    /// <summary>
    /// Gives every Scan setting a default: no result limit, default orientation, scan step 1,
    /// resolution 24, code page 28591 for recognizer text, ImageBlocks colour mode, checksum
    /// verification on and an empty filter list. Symbologies starts as a new selector, and Scan
    /// throws unless at least one selected type passes DecodersToUse.
    /// </summary>
    public BarcodeImageScanner()
    {
        Timing = new Bytescout.BarCodeReader.LastDecodingTime();
        this.MaxResults = 0;
        this.Symbologies = new BarcodeTypeSelector();
        Orientation = Bytescout.BarCodeReader.OrientationType.Default;
        ScanStep = 1;
        ScanResolution = 24;
        TextEncoding = Encoding.GetEncoding(28591);
        ColorMode = Bytescout.BarCodeReader.ColorConversionMode.ImageBlocks;
        VerifyChecksums = true;
        EnableDiagnostics = false;
        DecoderOptions = new Bytescout.BarCodeReader.DecoderSpecificOptions();
        ImageFilters = new List<FilterStep>();
    }

    /// <summary>
    /// Deadline in DateTime ticks after which the decoding will stop. If zero then infinite.
    /// </summary>
    public long DeadlineTicks
    {
        get
        {
            return _timeout;
        }
        set
        {
            // Clearing Aborted here lets a new deadline take effect even after an earlier Scan ran
            // out of time.
            Aborted = false;
            _timeout = value;
        }
    }

    public Encoding TextEncoding
    {
        get
        {
            return _defaultEncoding;
        }
        set
        {
            _defaultEncoding = value;
        }
    }

    public Bytescout.BarCodeReader.ColorConversionMode ColorMode
    {
        get
        {
            return _colorConversionMode;
        }
        set
        {
            _colorConversionMode = value;
        }
    }

    public int ScanResolution
    {
        get
        {
            return _scanResolution;
        }
        set
        {
            _scanResolution = value;
        }
    }

    public int ScanStep
    {
        get
        {
            return _scanStep;
        }
        set
        {
            _scanStep = value;
        }
    }

    public DecoderSpecificOptions DecoderOptions
    {
        get
        {
            return _decoderSpecificOptions;
        }
        set
        {
            _decoderSpecificOptions = value;
        }
    }

    /// <summary>
    /// When set, DecodersToUse picks the second decoder type for the Code128, Code39 variants,
    /// Trioptic, ITF14, GTIN14 and Interleaved 2 of 5 entries; other symbologies are unaffected.
    /// </summary>
    public bool UseAlternateDecoders
    {
        get
        {
            return _useAlternateDecoders;
        }
        set
        {
            _useAlternateDecoders = value;
        }
    }

    /// <summary>
    /// ApplyImageFilters runs these in list order; callers change the list itself, because the
    /// setter is private.
    /// </summary>
    internal List<FilterStep> ImageFilters
    {
        get
        {
            return _imagePreprocessingFilters;
        }
        private set
        {
            _imagePreprocessingFilters = value;
        }
    }

    /// <summary>
    /// Builds the ordered list of decoder types for one scan; this order becomes the order of work
    /// items and therefore the order in which results are reported. Paired symbologies such as
    /// Code128 and GS1, or EAN13 and GTIN13, share one entry, so selecting both adds the type only
    /// once. An empty result makes Scan throw.
    /// </summary>
    private List<Type> DecodersToUse()
    {
        var types = new List<Type>();
        if (this.Symbologies.Codabar) { if (mbDecode1DBarcodes) types.Add(typeof(Barcode1DItem13)); }
        if (this.Symbologies.Code128 || this.Symbologies.GS1) { if (mbDecode1DBarcodes) types.Add(!_useAlternateDecoders ? typeof(Barcode1DItem12) : typeof(Code128Decoder2)); }
        if (this.Symbologies.Code39) { if (mbDecode1DBarcodes) types.Add(!_useAlternateDecoders ? typeof(Barcode1DItem06) : typeof(Code39Decoder2)); }
        if (this.Symbologies.Code39Extended) { if (mbDecode1DBarcodes) types.Add(!_useAlternateDecoders ? typeof(Barcode1DItem07) : typeof(Code39ExtendedDecoder2)); }
        if (this.Symbologies.Code39Mod43) { if (mbDecode1DBarcodes) types.Add(!_useAlternateDecoders ? typeof(Barcode1DItem08) : typeof(Code39Mod43Decoder2)); }
        if (this.Symbologies.Code39Mod43Extended) { if (mbDecode1DBarcodes) types.Add(!_useAlternateDecoders ? typeof(Barcode1DItem09) : typeof(Code39Mod43ExtendedDecoder2)); }
        if (this.Symbologies.PZN) { if (mbDecode1DBarcodes) types.Add(typeof(Barcode1DItem10)); }
        if (this.Symbologies.UPU) { if (mbDecode1DBarcodes) types.Add(typeof(Barcode1DItem11)); }
        if (this.Symbologies.Trioptic) { if (mbDecode1DBarcodes) types.Add(!_useAlternateDecoders ? typeof(Barcode1DItem14) : typeof(CodeTrioptic2Of5Decoder2)); }
        if (this.Symbologies.PatchCode) { if (mbDecode1DBarcodes) types.Add(typeof(StitchPlanner)); }
        if (this.Symbologies.ITF14) { if (mbDecode1DBarcodes) types.Add(!_useAlternateDecoders ? typeof(Barcode1DItem04) : typeof(CodeITF14Decoder2)); }
        if (this.Symbologies.GTIN14) { if (mbDecode1DBarcodes) types.Add(!_useAlternateDecoders ? typeof(Barcode1DItem05) : typeof(CodeGTIN14Decoder2)); }
        if (this.Symbologies.Interleaved2of5) { if (mbDecode1DBarcodes) types.Add(!_useAlternateDecoders ? typeof(Barcode1DItem02) : typeof(CodeInterleaved2of5Decoder2)); }
        if (this.Symbologies.CircularI2of5) { if (mbDecode1DBarcodes) types.Add(typeof(Barcode1DItem03)); }
        if (this.Symbologies.EAN13 || this.Symbologies.GTIN13) { if (mbDecode1DBarcodes) types.Add(typeof(Code0UPCEAN13Decoder)); }
        if (this.Symbologies.EAN8 || this.Symbologies.GTIN8) { if (mbDecode1DBarcodes) types.Add(typeof(Code0UPCEAN8Decoder)); }
        if (this.Symbologies.UPCA || this.Symbologies.GTIN12) { if (mbDecode1DBarcodes) types.Add(typeof(Code0UPCADecoder)); }
        if (this.Symbologies.UPCE) { if (mbDecode1DBarcodes) types.Add(typeof(Code0UPCEDecoder)); }
        if (this.Symbologies.EAN5) { if (mbDecode1DBarcodes) types.Add(typeof(Code0EAN5Decoder)); }
        if (this.Symbologies.EAN2) { if (mbDecode1DBarcodes) types.Add(typeof(Code0EAN2Decoder)); }
        if (this.Symbologies.GS1DataBarOmnidirectional) { if (mbDecode1DBarcodes) types.Add(typeof(BlockPairScanner)); }
        if (this.Symbologies.GS1DataBarLimited) { if (mbDecode1DBarcodes) types.Add(typeof(PairCodeScanner)); }
        if (this.Symbologies.GS1DataBarExpanded) { if (mbDecode1DBarcodes) types.Add(typeof(Barcode1DItem17)); }
        if (this.Symbologies.GS1DataBarStacked) { if (mbDecode1DBarcodes) types.Add(typeof(StatefulPairScanner)); }
        if (this.Symbologies.GS1DataBarExpandedStacked) { if (mbDecode1DBarcodes) types.Add(typeof(Barcode1DItem20)); }
        if (this.Symbologies.IntelligentMail) { if (mbDecode1DBarcodes) types.Add(typeof(Barcode1DItem21)); }
        if (this.Symbologies.RoyalMail) { if (mbDecode1DBarcodes) types.Add(typeof(Barcode1DItem22)); }
        if (this.Symbologies.RoyalMailKIX) { if (mbDecode1DBarcodes) types.Add(typeof(Barcode1DItem23)); }
        if (this.Symbologies.AustralianPostCode) { if (mbDecode1DBarcodes) types.Add(typeof(Barcode1DItem24)); }
        if (this.Symbologies.PostNet) { if (mbDecode1DBarcodes) types.Add(typeof(Barcode1DItem25)); }
        if (this.Symbologies.Code93) { if (mbDecode1DBarcodes) types.Add(typeof(Barcode1DItem26)); }
        if (this.Symbologies.MSI) { if (mbDecode1DBarcodes) types.Add(typeof(Barcode1DItem27)); }
        if (this.Symbologies.Pharmacode) { if (mbDecode1DBarcodes) types.Add(typeof(Barcode1DItem28)); }
        // Matrix types accept either their own switch or the general 2D switch, so turning off
        // EnableDataMatrix alone keeps DataMatrix while Enable2D is on.
        if (this.Symbologies.DataMatrix) { if (mbDecodeDataMatrix || mbDecodeFormFields) types.Add(typeof(AztecReader)); }
        if (this.Symbologies.DPMDataMatrix) { if (mbDecodeDataMatrix || mbDecodeFormFields) types.Add(typeof(TripleTracer)); }
        if (this.Symbologies.PDF417) { if (mbDecodePDF417 || mbDecodeFormFields) types.Add(typeof(StrokeRecognizer)); }
        if (this.Symbologies.QRCode) { if (mbDecodeQR || mbDecodeFormFields) types.Add(typeof(ContourTracer)); }
        if (this.Symbologies.Aztec) { if (mbDecodeAztec || mbDecodeFormFields) types.Add(typeof(AztecCodeRenderer)); }
        if (this.Symbologies.MaxiCode) { if (mbDecodeFormFields) types.Add(typeof(Barcode2DItem05)); }
        if (this.Symbologies.MICR) { if (mbDecodeFormFields) types.Add(typeof(Barcode2DItem06)); }
        if (this.Symbologies.CodablockF) { if (mbDecodeFormFields) types.Add(typeof(Barcode2DItem07)); }


        if (this.Symbologies.Code16K) { if (mbDecodeFormFields) types.Add(typeof(Barcode2DItem08)); }
        if (this.Symbologies.MicroPDF) { if (mbDecodeFormFields) types.Add(typeof(Barcode2DItem09)); }

        if (this.Symbologies.Segment) { if (mbDecodeBorderedTable) types.Add(typeof(ProjectedShapeDetector)); }
        if (this.Symbologies.Circle) { if (mbDecodeBorderedTable) types.Add(typeof(OmrItem02)); }
        if (this.Symbologies.Oval) { if (mbDecodeBorderedTable) types.Add(typeof(OmrItem03)); }
        // Checkbox and Rectangle each add two types, so each produces two work items for every
        // image it uses.
        if (this.Symbologies.Checkbox)
        {
            if (mbDecodeBorderedTable)
            {
                types.Add(typeof(CBTagDecoder));
                types.Add(typeof(ParallelShapeDetector));
            }
        }

        if (this.Symbologies.Rectangle)
        {
            if (mbDecodeBorderedTable)
            {
                types.Add(typeof(MarkTagDecoder));
                types.Add(typeof(ScaledShapeDetector));
            }
        }

        if (this.Symbologies.HorizontalLine) { if (mbDecodeBorderedTable) types.Add(typeof(PrimaryRegionDetector)); }
        if (this.Symbologies.VerticalLine) { if (mbDecodeBorderedTable) types.Add(typeof(SecondaryRegionDetector)); }
        if (this.Symbologies.UnderlinedField) { if (mbDecodeBorderedTable) types.Add(typeof(OverlapMergeDetector)); }
        if (this.Symbologies.BorderedTable)
        {
            if (mbDecodeBorderedTable) types.Add(typeof(OmrItem07));
        }

        return types;
    }

    /// <summary>
    /// Creates a fresh decoder for each work item, so no decoder instance is shared between pool
    /// threads. The type needs a public parameterless constructor and must derive from
    /// LinearDecoderBase or RecognizerBase; any other type fails at the RecognizerBase cast below.
    /// </summary>
    private Decoder CreateDecoder(Type t)
    {
        Decoder dec = (Decoder)Activator.CreateInstance(t);

        if (t == typeof(Code0UPCEAN13Decoder))
        {
            Code0UPCEAN13Decoder dec_desc = (Code0UPCEAN13Decoder)dec;
            ((UpcEanDecoderBase)dec_desc).EnableSameLengthIsolation = true;
            // EAN13 decoding also enables its EAN5 and EAN2 add-on flags when AllowAddOns is on or
            // when that add-on symbology is selected by itself.
            dec_desc._ean5_enabled = this.AllowAddOns || this.Symbologies.EAN5;
            dec_desc._ean2_enabled = this.AllowAddOns || this.Symbologies.EAN2;
        }

        if (t == typeof(Code0UPCEAN8Decoder))
        {
            Code0UPCEAN8Decoder dec_desc = (Code0UPCEAN8Decoder)dec;
            dec_desc.EnableSameLengthIsolation = true;
        }

        if (t == typeof(Code0EAN5Decoder))
        {
            Code0EAN5Decoder dec_desc = (Code0EAN5Decoder)dec;
            dec_desc.EnableSameLengthIsolation = true;
        }

        if (t == typeof(Code0EAN2Decoder))
        {
            Code0EAN2Decoder dec_desc = (Code0EAN2Decoder)dec;
            dec_desc.EnableSameLengthIsolation = true;
        }

        if (t == typeof(Code0UPCADecoder))
        {
            Code0UPCADecoder dec_desc = (Code0UPCADecoder)dec;
            ((UpcEanDecoderBase)dec_desc).EnableSameLengthIsolation = true;
        }

        if (t == typeof(Code0UPCEDecoder))
        {
            Code0UPCEDecoder dec_desc = (Code0UPCEDecoder)dec;
            ((UpcEanDecoderBase)dec_desc).EnableSameLengthIsolation = true;
        }

        // Linear decoders get their settings here and return early, so they never receive
        // TextEncoding.
        if (t.IsSubclassOf(typeof(LinearDecoderBase)))
        {
            LinearDecoderBase dec_base = (LinearDecoderBase)dec;
            dec_base.VerifyChecksums = VerifyChecksums;
            dec_base.MinimumTextLength = MinimumTextLength;
            dec_base.MaxResults = MaxResults;
            dec_base.DeadlineTicks = DeadlineTicks;
            dec_base.ScanStep = ScanStep;
            return dec;
        }

        // Every non-linear decoder gets the shared recognizer settings, then at most one of the
        // type-specific blocks below; the first matching 'as' test returns, so a type matching two
        // of them is configured only by the first.
        RecognizerBase dec_recognizer = (RecognizerBase)dec;
        dec_recognizer.DefaultEncoding = TextEncoding;
        dec_recognizer.MaxResults = MaxResults;
        dec_recognizer.DeadlineTicks = DeadlineTicks;
        dec_recognizer.ScanStep = ScanStep;

        ChecksumRecognizer dec_checksum = dec as ChecksumRecognizer;
        if (dec_checksum != null)
        {
            dec_checksum.VerifyChecksums = VerifyChecksums;
            return dec;
        }

        AztecReader dec_matrix = dec as AztecReader;
        if (dec_matrix != null)
        {
            // The four DataMatrix tuning values from DecoderOptions are copied one to one onto
            // these properties.
            dec_matrix.DefaultDensity = _decoderSpecificOptions.DataMatrix_MaxHoleSizeInsideLines;
            dec_matrix.DefaultMargin = _decoderSpecificOptions.DataMatrix_MaxAllowedHoleBetweenLinesInLPattern;
            dec_matrix.MinLayers = _decoderSpecificOptions.DataMatrix_LPatternDispersion;
            dec_matrix.MaxSize = _decoderSpecificOptions.DataMatrix_DepthOfAnalysis;

            // TripleTracer reaches this branch as an AztecReader subtype and has MinLayers forced
            // to 1, whatever the option says.
            if (dec is TripleTracer)
            {
                dec_matrix.MinLayers = 1;
            }
            return dec;
        }

        ContourTracer dec_desc2 = dec as ContourTracer;
        if (dec_desc2 != null)
        {
            dec_desc2.GroupByIndex = true;
            return dec;
        }

        TolerantRecognizer dec_desc3 = dec as TolerantRecognizer;
        if (dec_desc3 != null)
        {
            dec_desc3.AllowFalseBarcodes = true;
        }

        return dec;
    }

    /// <summary>
    /// Returns pairs of angle and image; Scan uses the angle key to skip decoder types and to
    /// decide whether result bounds need mapping back. The binary image is built once, and each
    /// rotation is a new BinaryImage made from it, so the caller must dispose every entry. The
    /// unrotated image is included when bit 0 of Orientation is set or any 2D type is selected, and
    /// rotated copies are made only when a 1D type or MicroPDF is selected. Example: Orientation
    /// with bit 0 and the VerticalFromTopToBottom flag, with only Code39 selected, yields keys 0
    /// and 90.
    /// </summary>
    private List<KeyValuePair<float, BinaryImage>> ImageForOrientation(Bitmap bmp, TracerMode pType, int width)
    {
        List<KeyValuePair<float, BinaryImage>> bitmapsList = new List<KeyValuePair<float, BinaryImage>>();

        BinaryImage img = new BinaryImage(bmp, 1, pType, width);

        int nOrientation = (int)Orientation & 1;

        if (nOrientation == 1 || Symbologies.IsAny2DSelected())
        {
            bitmapsList.Add(new KeyValuePair<float, BinaryImage>(0, img));
        }

        if (Symbologies.IsAny1DSelected() || Symbologies.MicroPDF)
        {
            if ((Orientation & OrientationType.HorizontalFromRightToLeft) == OrientationType.HorizontalFromRightToLeft)
            {
                bitmapsList.Add(new KeyValuePair<float, BinaryImage>(180, new BinaryImage(img, 180.0f)));
            }

            if ((Orientation & OrientationType.VerticalFromBottomToTop) == OrientationType.VerticalFromBottomToTop)
            {
                bitmapsList.Add(new KeyValuePair<float, BinaryImage>(-90, new BinaryImage(img, -90.0f)));
            }

            if ((Orientation & OrientationType.VerticalFromTopToBottom) == OrientationType.VerticalFromTopToBottom)
            {
                bitmapsList.Add(new KeyValuePair<float, BinaryImage>(90, new BinaryImage(img, 90.0f)));
            }

            // Diagonal flags come in sets of four for each step a: +a, 180+a, -a and -(180+a),
            // with a equal to 11.25, 22.5 and 45 degrees.
            if ((Orientation & OrientationType.DiagonalFromTopLeftToBottomRight11) == OrientationType.DiagonalFromTopLeftToBottomRight11)
            {
                bitmapsList.Add(new KeyValuePair<float, BinaryImage>(11.25f, new BinaryImage(img, 11.25f)));
            }
            if ((Orientation & OrientationType.DiagonalFromBottomRightToTopLeft11) == OrientationType.DiagonalFromBottomRightToTopLeft11)
            {
                bitmapsList.Add(new KeyValuePair<float, BinaryImage>(191.25f, new BinaryImage(img, 191.25f)));
            }
            if ((Orientation & OrientationType.DiagonalFromBottomLeftToTopRight11) == OrientationType.DiagonalFromBottomLeftToTopRight11)
            {
                bitmapsList.Add(new KeyValuePair<float, BinaryImage>(-11.25f, new BinaryImage(img, -11.25f)));
            }
            if ((Orientation & OrientationType.DiagonalFromTopRightToBottomLeft11) == OrientationType.DiagonalFromTopRightToBottomLeft11)
            {
                bitmapsList.Add(new KeyValuePair<float, BinaryImage>(-191.25f, new BinaryImage(img, -191.25f)));
            }

            if ((Orientation & OrientationType.DiagonalFromTopLeftToBottomRight22) == OrientationType.DiagonalFromTopLeftToBottomRight22)
            {
                bitmapsList.Add(new KeyValuePair<float, BinaryImage>(22.5f, new BinaryImage(img, 22.5f)));
            }
            if ((Orientation & OrientationType.DiagonalFromBottomRightToTopLeft22) == OrientationType.DiagonalFromBottomRightToTopLeft22)
            {
                bitmapsList.Add(new KeyValuePair<float, BinaryImage>(202.5f, new BinaryImage(img, 202.5f)));
            }
            if ((Orientation & OrientationType.DiagonalFromBottomLeftToTopRight22) == OrientationType.DiagonalFromBottomLeftToTopRight22)
            {
                bitmapsList.Add(new KeyValuePair<float, BinaryImage>(-22.5f, new BinaryImage(img, -22.5f)));
            }
            if ((Orientation & OrientationType.DiagonalFromTopRightToBottomLeft22) == OrientationType.DiagonalFromTopRightToBottomLeft22)
            {
                bitmapsList.Add(new KeyValuePair<float, BinaryImage>(-202.5f, new BinaryImage(img, -202.5f)));
            }


            if ((Orientation & OrientationType.DiagonalFromTopLeftToBottomRight45) == OrientationType.DiagonalFromTopLeftToBottomRight45)
            {
                bitmapsList.Add(new KeyValuePair<float, BinaryImage>(45, new BinaryImage(img, 45.0f)));
            }
            if ((Orientation & OrientationType.DiagonalFromBottomRightToTopLeft45) == OrientationType.DiagonalFromBottomRightToTopLeft45)
            {
                bitmapsList.Add(new KeyValuePair<float, BinaryImage>(225, new BinaryImage(img, 225.0f)));
            }
            if ((Orientation & OrientationType.DiagonalFromBottomLeftToTopRight45) == OrientationType.DiagonalFromBottomLeftToTopRight45)
            {
                bitmapsList.Add(new KeyValuePair<float, BinaryImage>(-45, new BinaryImage(img, -45.0f)));
            }
            if ((Orientation & OrientationType.DiagonalFromTopRightToBottomLeft45) == OrientationType.DiagonalFromTopRightToBottomLeft45)
            {
                bitmapsList.Add(new KeyValuePair<float, BinaryImage>(-225, new BinaryImage(img, -225.0f)));
            }
        }

        return bitmapsList;
    }

    /// <summary>
    /// Returns null without raising events when the deadline has passed, the rectangle is empty or
    /// Orientation is 0. It throws BarcodeException when no decoder type is selected. Otherwise it
    /// returns the reported barcodes, which can be fewer than those found when MaxResults or a
    /// cancelling handler stops it. The caller keeps ownership of the bitmap; once decoding starts,
    /// the finally block disposes the working copy and the binary images.
    /// </summary>
    public Bytescout.BarCodeReader.FoundBarcode[] Scan(Bitmap bitmap, System.Drawing.Rectangle rect)
    {
        CheckAborted();
        if (Aborted)
        {
            return null;
        }

        if (rect.IsEmpty)
        {
            return null;
        }

        if (this.Orientation == 0)
        {
            return null;
        }

        // Timing and the work counter live on the instance and are reset here, so each Scan starts
        // from zero.
        Timing.Reset();

        this._currentWorkItemsCount = 0;

        Stopwatch stopwatchPreparations = Stopwatch.StartNew();

        List<Type> decodersToUse = this.DecodersToUse();
        if (decodersToUse.Count == 0)
        {
            throw new BarcodeException("No barcode type selected. Please set some value " +
                "to the BarcodeTypes property before calling Decode method.");
        }

        List<FoundBarcode> barcodes = new List<FoundBarcode>();

        // Yields a new 24bpp bitmap the size of rect and leaves the caller's bitmap untouched.
        Bitmap bmp = CropAndCopyBitmap(bitmap, rect);

        // May replace bmp with a filtered bitmap; the returned list holds crop offsets and scale
        // factors in the order they were applied, and the result loop undoes them in reverse.
        List<object> previousTransformationsList = ApplyImageFilters(ref bmp);

        CheckAborted();
        if (Aborted)
        {
            return null;
        }

        // Maps the colour mode to the binarization mode for BinaryImage; ImageBlocks and any
        // unlisted value use FL_BW.
        TracerMode imagesPostprocessing;
        switch (this._colorConversionMode)
        {
            case Bytescout.BarCodeReader.ColorConversionMode.Image:
                imagesPostprocessing = TracerMode.FL_NONE;
                break;
            case Bytescout.BarCodeReader.ColorConversionMode.Enhancing:
                imagesPostprocessing = TracerMode.FL_SATURATED;
                break;
            case Bytescout.BarCodeReader.ColorConversionMode.NoiseFilter:
                imagesPostprocessing = TracerMode.FL_NOISE;
                break;
            case Bytescout.BarCodeReader.ColorConversionMode.Smoothed:
                imagesPostprocessing = TracerMode.FL_SMOOTHED;
                break;
            case Bytescout.BarCodeReader.ColorConversionMode.GridFiltering:
                imagesPostprocessing = TracerMode.FL_GRIDFILTERING;
                break;
            case Bytescout.BarCodeReader.ColorConversionMode.Threshold:
                imagesPostprocessing = TracerMode.FL_THRESHOLD;
                break;
            case Bytescout.BarCodeReader.ColorConversionMode.Legacy:
                imagesPostprocessing = TracerMode.FL_LEGACY;
                break;
            case Bytescout.BarCodeReader.ColorConversionMode.ImageBlocks:
            default:
                imagesPostprocessing = TracerMode.FL_BW;
                break;
        }

        // DPM DataMatrix overrides both the colour mode choice and the scan resolution for every
        // decoder in this scan, not only its own.
        if (Symbologies.DPMDataMatrix)
        {
            imagesPostprocessing = TracerMode.FL_SMOOTHED;
            ScanResolution = 70;
        }

        List<KeyValuePair<float, BinaryImage>> bitmaps = ImageForOrientation(bmp,
            imagesPostprocessing,
            ScanResolution);

        try
        {
            CheckAborted();

            int nTotalWorkItems = 0;

            ManualResetEvent doneEvent = new ManualResetEvent(false);

            List<DecodeTask> workItems = new List<DecodeTask>();

            int workItemId = 0;

            foreach (Type t in decodersToUse)
            {
                for (int i = 0; i < bitmaps.Count; i++)
                {
                    float currentBitmapRotationAngle;
                    BinaryImage currentBitmap;
                    currentBitmapRotationAngle = bitmaps[i].Key;
                    currentBitmap = bitmaps[i].Value;

                    // 2D and OMR types run only on the first image, except Barcode2DItem09, the
                    // MicroPDF type, which runs on every rotation as the 1D types do.
                    if ((SymbologyUtils.Is2DElementType(t) || SymbologyUtils.IsOMRElementType(t)) && t != typeof(Barcode2DItem09) && i > 0)
                    {
                        continue;
                    }

                    // The unrotated image may be present only for 2D use, so 1D types skip it
                    // unless the left-to-right flag is set. Example: Orientation with only
                    // VerticalFromTopToBottom, and QR plus Code39 selected, gives images 0 and 90;
                    // QR runs on 0 only and Code39 on 90 only.
                    if (SymbologyUtils.Is1DElementType(t) && currentBitmapRotationAngle == 0.0f && (this.Orientation & OrientationType.HorizontalFromLeftToRight) == 0)
                    {
                        continue;
                    }

                    {
                        // Each item gets its own decoder instance, but items for the same angle
                        // share one BinaryImage.
                        var workItem = new DecodeTask()
                        {
                            Id = workItemId++,
                            activeEvent = doneEvent,
                            decoder = CreateDecoder(t),
                            postProcessingImage = currentBitmap,
                            currentBitmapRotationAngle = currentBitmapRotationAngle,
                        };

                        workItems.Add(workItem);

                        nTotalWorkItems++;
                    }
                }
            }

            Timing.ElapsedPreparations = stopwatchPreparations.Elapsed;

            // The counter is raised just before each item is queued; DecodeWorkItem lowers it, and
            // the item that brings it to zero sets doneEvent.
            foreach (var workItem in workItems)
            {
                Interlocked.Increment(ref this._currentWorkItemsCount);
                ThreadPool.QueueUserWorkItem(this.DecodeWorkItem, workItem);
            }

            // Waits without a timeout; the deadline is left to the decoders, which received
            // DeadlineTicks in CreateDecoder.
            doneEvent.WaitOne();

            Timing.ElapsedTotal = stopwatchPreparations.Elapsed;

            // Results are collected in work-item order rather than completion order, so output
            // follows the DecodersToUse order and then the image list.
            foreach (var workItem in workItems)
            {
                Timing.Timings.Add(new LastDecodingTime.TimingData((SymbologyType)workItem.decoder.GetBarcodeFormat(),
                        workItem.currentBitmapRotationAngle,
                        workItem.TotalDecodingTime));

                if (workItem.foundBarcodes != null && workItem.foundBarcodes.Count > 0)
                {
                    // Decoders report the base EAN/UPC types, and the GTIN name is used only when
                    // the GTIN variant is selected and the base type is not. Example: with GTIN13
                    // on and EAN13 off, an EAN13 result becomes GTIN13; with both on it stays
                    // EAN13.
                    if (Symbologies.GTIN8 || Symbologies.GTIN12 || Symbologies.GTIN13)
                    {
                        foreach (var barcodeInRes in workItem.foundBarcodes)
                        {
                            if (barcodeInRes.Type == SymbologyType.EAN8 && Symbologies.GTIN8 && !Symbologies.EAN8)
                            {
                                barcodeInRes.Type = SymbologyType.GTIN8;
                            }

                            if (barcodeInRes.Type == SymbologyType.UPCA && Symbologies.GTIN12 && !Symbologies.UPCA)
                            {
                                barcodeInRes.Type = SymbologyType.GTIN12;
                            }

                            if (barcodeInRes.Type == SymbologyType.EAN13 && Symbologies.GTIN13 && !Symbologies.EAN13)
                            {
                                barcodeInRes.Type = SymbologyType.GTIN13;
                            }
                        }
                    }


                    foreach (var barcodeInRes in workItem.foundBarcodes)
                    {
                        if (mbStopped)
                        {
                            break;
                        }

                        // Example: with MaxResults 3, the loop stops once three barcodes have been
                        // added.
                        if (MaxResults > 0 && barcodes.Count > MaxResults - 1)
                        {
                            break;
                        }

                        // Single-character Code128 results are dropped unless DecoderOptions
                        // allows them.
                        if (barcodeInRes.Type == SymbologyType.Code128 &&
                            barcodeInRes.Value.Length == 1 &&
                            !_decoderSpecificOptions.Code128_AllowOneSymbolBarcodes)
                        {
                            continue;
                        }

                        // Results from a rotated image have bounds in that image's coordinates;
                        // the corners are mapped back to the unrotated image, and their rounded
                        // axis-aligned bounding box becomes the new bounds.
                        if (Math.Abs(workItem.currentBitmapRotationAngle) > float.Epsilon)
                        {
                            Point[] points = workItem.postProcessingImage.GetOriginalPointsReverseResized(barcodeInRes.Bounds);

                            // One type per point: a start followed by four line segments, paired
                            // one to one with the points returned above.
                            byte[] types = new byte[] {
                                (byte)PathPointType.Start,
                                (byte)PathPointType.Line,
                                (byte)PathPointType.Line,
                                (byte)PathPointType.Line,
                                (byte)PathPointType.Line
                            };

                            GraphicsPath path = new GraphicsPath(points, types);

                            barcodeInRes.Bounds = System.Drawing.Rectangle.Round(path.GetBounds());
                        }

                        // Adjust scanning location so that it points to the original bitmap
                        if (previousTransformationsList.Count > 0)
                        {
                            // Transformations are undone last first, so each step sees coordinates
                            // in the space it produced. Example: a crop at offset (10, 20)
                            // followed by a scale of 0.5, with a result X of 100, becomes 200
                            // after the scale is undone and then 210 after the offset is added.
                            for (int nFilt = previousTransformationsList.Count - 1; nFilt >= 0; nFilt--)
                            {
                                if (previousTransformationsList[nFilt] is Point)
                                {
                                    Point f = (Point)previousTransformationsList[nFilt];

                                    barcodeInRes.Bounds = new System.Drawing.Rectangle(barcodeInRes.Bounds.X + f.X, barcodeInRes.Bounds.Y + f.Y, barcodeInRes.Bounds.Width, barcodeInRes.Bounds.Height);
                                }
                                else if (previousTransformationsList[nFilt] is double)
                                {
                                    double scale = (double)previousTransformationsList[nFilt];

                                    // Dividing by the recorded factor restores pre-scale
                                    // coordinates; the int cast truncates, so bounds can lose up
                                    // to a pixel.
                                    barcodeInRes.Bounds = new System.Drawing.Rectangle((int)(barcodeInRes.Bounds.X / scale), (int)(barcodeInRes.Bounds.Y / scale), (int)(barcodeInRes.Bounds.Width / scale), (int)(barcodeInRes.Bounds.Height / scale));
                                }
                            }
                        }

                        // The handler receives a new FoundBarcode built from the result; if it
                        // cancels, Scan returns at once, and the cancelled barcode is not in the
                        // returned array.
                        if (ReportBarcode(new FoundBarcode(barcodeInRes)))
                        {
                            return barcodes.ToArray();
                        }
                        else
                        {
                            barcodes.Add(barcodeInRes);
                        }
                    }
                }
            }
        }
        finally
        {
            // Clean up work item images
            foreach (var item in bitmaps)
            {
                item.Value.Dispose();
            }

            bitmaps.Clear();

            // bmp is the working copy, possibly replaced by a filter, and never the caller's
            // bitmap.
            bmp.Dispose();
        }

        return barcodes.ToArray();
    }

    /// <summary>
    /// Runs on a pool thread for one DecodeTask; linear decoders get the image and the rotation
    /// angle, recognizers only the image. A timeout or abort exception sets Aborted and leaves the
    /// item with an empty result list. Other linear-decoder exceptions are printed and swallowed.
    /// Other recognizer exceptions are rethrown as BarcodeException, and foundBarcodes then stays
    /// null, which Scan checks for.
    /// </summary>
    private void DecodeWorkItem(object a)
    {
        var workItem = (DecodeTask)a;

        List<FoundBarcode> barcodeResults = new List<FoundBarcode>();

        Stopwatch stopwatch = Stopwatch.StartNew();
        try
        {
            if (workItem.decoder is LinearDecoderBase)
            {
                LinearDecoderBase dec_base = (LinearDecoderBase)workItem.decoder;

                try
                {
                    var decoderResult = dec_base.Decode(workItem.postProcessingImage, workItem.currentBitmapRotationAngle);

                    barcodeResults.AddRange(ToFoundBarcodes(decoderResult));
                }
                catch (DecodingTimeoutException)
                {
                    Aborted = true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Exception at {0}: {1}", dec_base.GetType(), ex.Message);
                }
            }
            else
            {
                RecognizerBase dec_desc = (RecognizerBase)workItem.decoder;

                try
                {
                    FoundBarcode[] found = ToFoundBarcodes(dec_desc.Decode(workItem.postProcessingImage));
                    foreach (FoundBarcode v in found)
                    {
                        // Recognizers do not get MinimumTextLength in CreateDecoder, so the length
                        // filter is applied here; with the default of 0, every result passes.
                        if (v.Value.Length >= MinimumTextLength)
                        {
                            barcodeResults.Add(v);
                        }
                    }
                }
                catch (AbortException)
                {
                    Aborted = true;
                }
                catch (Exception ex)
                {
                    throw new BarcodeException(ex.Message, ex);
                }
            }

            workItem.foundBarcodes = barcodeResults;
            workItem.TotalDecodingTime = stopwatch.Elapsed;
        }
        finally
        {
            // The finally runs on every path, a rethrow included, so the counter is decremented
            // even when the decoder fails.
            if (Interlocked.Decrement(ref _currentWorkItemsCount) == 0)
            {
                workItem.activeEvent.Set();
            }
        }
    }

    /// <summary>
    /// Recomputes Aborted from the clock rather than only setting it, so a call can also clear a
    /// flag set by a worker; with DeadlineTicks 0 the result is always false.
    /// </summary>
    private void CheckAborted()
    {
        Aborted = DeadlineTicks > 0 && DeadlineTicks < DateTime.Now.Ticks;
    }

    /// <summary>
    /// Takes the clone path only when rect starts at the origin, covers the whole bitmap and the
    /// format is already 24bpp RGB. Otherwise it draws rect onto a new 24bpp bitmap cleared to
    /// white, keeping the source DPI when both values are positive, so any part of rect outside the
    /// source stays white. Either way the result is a new bitmap the caller must dispose.
    /// </summary>
    private Bitmap CropAndCopyBitmap(Bitmap bitmap, System.Drawing.Rectangle rect)
    {
        if (rect.Left != 0 || rect.Top != 0 || rect.Width != bitmap.Width || rect.Height != bitmap.Height || bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb)
        {
            Bitmap bmp = new Bitmap(rect.Width, rect.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            // Ensure proper DPI
            if (bitmap.HorizontalResolution > 0 && bitmap.VerticalResolution > 0)
            {
                bmp.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
            }

            Graphics g = Graphics.FromImage(bmp);
            try
            {
                g.Clear(Color.White);

                g.DrawImage(bitmap, new System.Drawing.Rectangle(0, 0, rect.Width, rect.Height), rect, GraphicsUnit.Pixel);
            }
            finally
            {
                if (g != null)
                {
                    ((IDisposable)g).Dispose();
                }
            }
            return bmp;
        }
        else
        {
            return (Bitmap)bitmap.Clone();
        }
    }

    /// <summary>
    /// Converts to 24bpp first, disposing the old bitmap and replacing the caller's reference, then
    /// applies the filters in list order, each free to replace the bitmap through ref. Only crop
    /// and scale steps add to the returned list: crops add whatever CropFilter.Crop returns, and
    /// scales add the factor as a double. Scan treats Point entries as offsets and double entries
    /// as factors. On abort it returns the list built so far.
    /// </summary>
    internal List<object> ApplyImageFilters(ref Bitmap bitmap)
    {
        System.Drawing.Imaging.PixelFormat format = bitmap.PixelFormat;

        if (format != System.Drawing.Imaging.PixelFormat.Format24bppRgb)
        {
            Bitmap bmpTmp = bitmap.Clone(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            bitmap.Dispose();

            bitmap = bmpTmp;
        }

        List<object> lstPreviousTransformations = new List<object>();

        for (int i = 0; i < _imagePreprocessingFilters.Count; i++)
        {
            CheckAborted();

            if (Aborted)
            {
                return lstPreviousTransformations;
            }

            FilterStep lpOpt = _imagePreprocessingFilters[i];
            switch (lpOpt.Type)
            {
                case ImageProcessingFilterType.Median:
                    {
                        MedianFilter.Apply(ref bitmap, ((MedianFilterOptions)lpOpt.Options).BlockSize);
                        break;
                    }

                case ImageProcessingFilterType.Blur:
                    {
                        BlurFilter.Apply(ref bitmap, ((BlurFilterOptions)lpOpt.Options).BlockSize);
                        break;
                    }

                case ImageProcessingFilterType.Contrast:
                    {
                        ContrastFilter.Apply(ref bitmap, ((ContrastFilterOptions)lpOpt.Options).Contrast);
                        break;
                    }

                case ImageProcessingFilterType.CropDark:
                    {
                        lstPreviousTransformations.Add(CropFilter.Crop(ref bitmap, CropFilter.TypeOfBorderCropping.TOBC_DARK));
                        break;
                    }

                case ImageProcessingFilterType.CropLight:
                    {
                        lstPreviousTransformations.Add(CropFilter.Crop(ref bitmap, CropFilter.TypeOfBorderCropping.TOBC_BRIGHT));
                        break;
                    }

                case ImageProcessingFilterType.Scale:
                    {
                        double f;
                        Bytescout.BarCodeReader.ScaleFilterOptions ScaleOptions = (Bytescout.BarCodeReader.ScaleFilterOptions)lpOpt.Options;
                        // A positive AutoSizeLimit fits the longer side to the limit, always
                        // shrinking and enlarging only when EnlargeSmallImages is set. Example:
                        // 3000x2000 with a limit of 1500 gives 0.5, and 500x400 with a limit of
                        // 1000 and enlarging on gives 2. An image already within the limit, with
                        // enlarging off, skips the step.
                        if (ScaleOptions.AutoSizeLimit > 0)
                        {
                            if (bitmap.Width > ScaleOptions.AutoSizeLimit || bitmap.Height > ScaleOptions.AutoSizeLimit)
                            {
                                if (bitmap.Width > bitmap.Height)
                                {
                                    f = (float)ScaleOptions.AutoSizeLimit / (float)bitmap.Width;
                                }
                                else
                                {
                                    f = (float)ScaleOptions.AutoSizeLimit / (float)bitmap.Height;
                                }
                            }
                            else if (ScaleOptions.EnlargeSmallImages)
                            {
                                if (bitmap.Width > bitmap.Height)
                                {
                                    f = (float)ScaleOptions.AutoSizeLimit / (float)bitmap.Width;
                                }
                                else
                                {
                                    f = (float)ScaleOptions.AutoSizeLimit / (float)bitmap.Height;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            // Without a limit, the fixed ScaleFactor is used as it is.
                            f = ScaleOptions.ScaleFactor;
                        }

                        // A factor of 1 is neither applied nor recorded; the factor is recorded
                        // before scaling so that Scan can later divide bounds by it.
                        if (Math.Abs(f - 1d) > double.Epsilon)
                        {
                            lstPreviousTransformations.Add(f);
                            ScaleFilter.Apply(ref bitmap, f, ((Bytescout.BarCodeReader.ScaleFilterOptions)lpOpt.Options).InterpolationMode);
                        }
                        break;
                    }

                case ImageProcessingFilterType.Gamma:
                    {
                        GammaFilter.Apply(ref bitmap, ((GammaFilterOptions)lpOpt.Options).Gamma);
                        break;
                    }

                case ImageProcessingFilterType.Negate:
                    {
                        NegateFilter.Apply(ref bitmap);
                        break;
                    }
            }
        }

        return lstPreviousTransformations;
    }

    /// <summary>
    /// Casts its argument to FoundBarcode, so any other object throws InvalidCastException; returns
    /// true when a handler cancelled, which Scan takes as the signal to stop.
    /// </summary>
    public bool ReportBarcode(object a)
    {
        // NOTE: just delegate the "barcode found" event to the subscribers
        OnBarcodeFound(new BarcodeFoundEventArgs((FoundBarcode)a, 0));
        return mbStopped;
    }

    // Converts decoder's barcode collection to Reader's barcode collection
    internal static FoundBarcode[] ToFoundBarcodes(ContourResult[] barcodes)
    {
        // The output has the same length and order as the input, with one FoundBarcode built from
        // each decoder result.
        FoundBarcode[] arrBarcodes = new FoundBarcode[barcodes.Length];

        for (int i = 0; i < barcodes.Length; i++)
        {
            arrBarcodes[i] = new FoundBarcode(barcodes[i]);
        }

        return arrBarcodes;
    }

    /// <summary>
    /// Holds one decoder and image pair: Scan fills the inputs before queueing, DecodeWorkItem
    /// writes foundBarcodes and TotalDecodingTime, and Scan reads them after the wait.
    /// </summary>
    private class DecodeTask
    {
        public int Id = -1;

        public ManualResetEvent activeEvent;

        public Decoder decoder;

        public BinaryImage postProcessingImage;

        /// <summary>
        /// Null until the decoder finishes without a rethrown exception.
        /// </summary>
        public List<FoundBarcode> foundBarcodes;

        public TimeSpan TotalDecodingTime;

        /// <summary>
        /// NaN until Scan sets it from the image list key.
        /// </summary>
        public float currentBitmapRotationAngle = float.NaN;
    }

    public delegate void BarcodeFoundHandler(object sender, BarcodeFoundEventArgs e);
}
