using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Text;
using System.Windows.Forms;
using System.Threading;

using Bytescout.BarCodeReader.ImageUtils;

using BarcodeReader.Core.Common;
using BarcodeReader.Core.Code128;
using BarcodeReader.Core.Code39;
using BarcodeReader.Core.EAN;
using BarcodeReader.Core.Datamatrix;
using BarcodeReader.Core.QR;
using BarcodeReader.Core.PDF417;
using BarcodeReader.Core.I2of5LinearReader;
using BarcodeReader.Core.MaxiCode;
using BarcodeReader.Core.RoyalMail;
using BarcodeReader.Core.IntelligentMail;
using BarcodeReader.Core.LegacyDecoders;
using BarcodeReader.Core.TriOptic;
using BarcodeReader.Core.RoyalMailKIX;
using BarcodeReader.Core.AustraliaPostCode;
using BarcodeReader.Core.PostNet;
using BarcodeReader.Core.Code16K;
using BarcodeReader.Core.GS1DataBar;
using BarcodeReader.Core.Code93;
using BarcodeReader.Core.Pharmacode;
using BarcodeReader.Core.MSI;
using BarcodeReader.Core.MicroPDF;
using BarcodeReader.Core.Aztec;
using BarcodeReader.Core.MICR;
using BarcodeReader.Core.FormOMR;
using BarcodeReader.Core.FormLines;
using BarcodeReader.Core.FormTables;
using BarcodeReader.Core;
using BarcodeReader.Core.PatchCode;
using BarcodeReader.Core.CodaBlockF;


namespace Bytescout.BarCodeReader.Internal
{
    /// <summary>
    /// This class describes barcode reader.
    /// </summary>
    internal class ReaderImpl : IBarcodeConsumer
    {
        /// <summary>
        /// Gets or sets barcode types selector.
        /// </summary>
        /// <value>Value to control barcode types search.</value>
        public BarcodeTypeSelector BarcodeTypesToFind { get; set; }

        /// <summary>
        /// Gets or sets orientation type.
        /// </summary>
        /// <value>Value for orientation type.</value>
        public OrientationType Orientation { get; set; }

        /// <summary>
        /// Gets or sets support of whole 1D barcode family.
        /// </summary>
        /// <value>Value to enable or disable support of 1D barcodes..</value>
        internal bool SupportAll1D { get; set; } = true;

        /// <summary>
        /// Gets or sets support for PDF417.
        /// </summary>
        /// <value>Value to enable or disable support for PDF417..</value>
        internal bool SupportPDF417 { get; set; } = true;

        /// <summary>
        /// Gets or sets support for Datamatrix.
        /// </summary>
        /// <value>Value to enable or disable support for Datamatrix.</value>
        internal bool SupportDatamatrix { get; set; } = true;

        /// <summary>
        /// Gets or sets support for QR.
        /// </summary>
        /// <value>Value to enable or disable support for QR.</value>
        internal bool SupportQRCode { get; set; } = true;

        /// <summary>
        /// Gets or sets support for Aztec.
        /// </summary>
        /// <value>Value to enable or disable support for Aztec.</value>
        internal bool SupportAztec { get; set; } = true;

        /// <summary>
        /// Gets or sets support for whole 2D barcode family.
        /// </summary>
        /// <value>Value to enable or disable support of 2D barcodes..</value>
        internal bool SupportAll2D { get; set; } = true;

        /// <summary>
        /// Gets or sets support for Utilities.
        /// </summary>
        /// <value>Value to enable or disable support for Utilities.</value>
        internal bool SupportUtilities { get; set; } = true;

        /// <summary>
        /// Gets or sets support for OMR (Optical Mark Recognition, e.g. Segment, Circle, Oval, Checkbox).
        /// </summary>
        /// <value>Value to enable or disable support for OMR.</value>
        internal bool SupportOMR { get; set; } = true;

        /// <summary>
        /// Event handler delegate for barcode found event.
        /// </summary>
        public delegate void BarcodeFoundEventHandler(object sender, BarcodeFoundEventArgs e);
        /// <summary>
        /// Event handler handles barcode found event.
        /// </summary>
        public event BarcodeFoundEventHandler BarcodeFound;
        /// <summary>
        /// Event fire method for barcode found events.
        /// </summary>
        /// <param name="e">Arguments for event which are passed to an event handler.</param>
        protected virtual void FireBarcodeFound(BarcodeFoundEventArgs e)
        {
            // The flag is cleared before each event, so it reflects only the handler's answer for
            // the current barcode. A cancel set by an earlier barcode is dropped if the next event
            // leaves Cancel false.
            _cancelRequsted = false;
            if (this.BarcodeFound != null)
            {
                this.BarcodeFound(this, e);
            }

            // Cancel is read after all subscribers have run, so the last handler to set e.Cancel
            // decides. With no subscribers the value the caller put in e is used.
            if (e.Cancel)
            {
                this._cancelRequsted = true;
            }
        }

        /// <summary>
        /// Gets or sets require quiet zones.
        /// </summary>
        /// <value>Value to control requirement of quiet zones.</value>
        public bool RequireQuietZones { get; set; }

        /// <summary>
        /// Gets or sets recognition behavior considering especially needs of medium trust level environments.
        /// </summary>
        /// <value>Value to control saving creation of tempfiles.</value>
        public bool MediumTrustLevelCompatible { get; set; }

        /// <summary>
        /// Gets or sets allow orphaned supplemental barcodes.
        /// </summary>
        /// <value>Value to control treatment of supplementals.</value>
        public bool AllowOrphanedSupplementals { get; set; }

        /// <summary>
        /// Gets or sets minimal barcode data length.
        /// </summary>
        /// <value>Minimal length of barcodes data in number of characters. This parameter could be used to eliminate irrelevant barcodes.</value>
        public int MinimalDataLength { get; set; }

        /// <summary>
        /// Gets or sets the timeout.
        /// </summary>
        /// <value>The timeout.</value>
        public long GlobalTimeoutInTicks { get { return _mGlobalTimeoutInTicks; } 
            // Assigning any timeout, even the same value, clears the exceeded flag, so set the
            // timeout before each run to start it with a clean state.
            set { GlobalTimeoutTimeExceeded = false; _mGlobalTimeoutInTicks = value; }  }
        private long _mGlobalTimeoutInTicks;

        /// <summary>
        /// A public field rather than a property, so decoding code can set it directly once the
        /// timeout is hit. It is only reset by the timeout setter.
        /// </summary>
        public bool GlobalTimeoutTimeExceeded;

        /// <summary>
        /// Gets or sets text encoding, e.g. UTF8, ASCII and etc.
        /// </summary>
        /// <value>Text encoding.</value>
        public Encoding TextEncoding { get; set; }

        /// <summary>
        /// Gets or sets a conversion mode.
        /// </summary>
        /// <value>The conversion mode.</value>
        public ColorConversionMode ColorConversionMode { get; set; }

        /// <summary>
        /// Gets or sets a threshold level.
        /// </summary>
        /// <value>The threshold level.</value>
        public int ThresholdLevel { get; set; }

        /// <summary>
        /// Gets the last decoding time.
        /// </summary>
        /// <value>The last decoding time.</value>
        public LastDecodingTime LastDecodingTime { get; private set; }

        /// <summary>
        /// Gets or sets scan step.
        /// </summary>
        /// <value>Scan step controls quality of A/D scanning processes.</value>
        public int ScanStep { get; set; }

        /// <summary>
        /// Gets or sets maximum number of barcodes per page.
        /// </summary>
        /// <value>Limitation of maximum barcodes to be decoded.</value>
        public int MaxNumberOfBarcodesPerPage { get; set; }

        public DecoderSpecificOptions DecoderSpecificOptions { get; set; }

        public bool FastMode { get; set; }

        internal List<KeyValuePair<ImageProcessingFilterType, IImageProcessingFilterOptions>> ImagePreprocessingFilters { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReaderImpl"/> class.
        /// </summary>
        public ReaderImpl()
        {
            this.LastDecodingTime = new LastDecodingTime();
            // Zero is the starting limit for the number of barcodes per page; it is passed
            // unchanged to both the 1D and 2D decoders.
            MaxNumberOfBarcodesPerPage = 0;
            this.BarcodeTypesToFind = new BarcodeTypeSelector();
            Orientation = OrientationType.Default;
            // A scan step of 1 is the starting value and is copied to every decoder when it is
            // created.
            ScanStep = 1;
            this.ThresholdLevel = 24;
            // Code page 28591 maps each byte 0-255 to the character with the same code, so raw
            // 8-bit data survives the conversion to a string unchanged.
            this.TextEncoding = Encoding.GetEncoding(28591); // ISO-8859-1 as base 256
            this.ColorConversionMode = ColorConversionMode.ImageBlocks;
            this.RequireQuietZones = true;
            this.MediumTrustLevelCompatible = false;
            this.DecoderSpecificOptions = new DecoderSpecificOptions();

            ImagePreprocessingFilters = new List<KeyValuePair<ImageProcessingFilterType, IImageProcessingFilterOptions>>();
        }


        /// <summary>
        /// Collect instances of barcode recognition instances to form a queue.
        /// </summary>
        /// <returns>Array of the Type instances of the collected image recognizers.</returns>
        private List<Type> CollectDecoders()
        {
            // The order of this list is the order in which the decoder types are instantiated. Any
            // type may be added at most once, because each check below adds a different type.
            List<Type> decoders = new List<Type>();

            #region 1D 
            if (BarcodeTypesToFind.Codabar && SupportAll1D)
            {
                decoders.Add(typeof(CodabarReader));
            }

            // GS1 has no reader of its own here; asking for GS1 alone still adds the Code 128
            // reader.
            if (BarcodeTypesToFind.Code128 || BarcodeTypesToFind.GS1)
            {
                if (SupportAll1D)
                {
                    // FastMode swaps in the linear variant of a reader where one exists. Decoders
                    // with no linear variant are added the same way in both modes.
                    decoders.Add(!FastMode ? typeof(Code128Reader) : typeof(Code128LinearReader));
                }
            }

            if (BarcodeTypesToFind.Code39 && SupportAll1D)
            {
                decoders.Add(!FastMode ? typeof(Code39Reader) : typeof(Code39LinearReader));
            }

            if (BarcodeTypesToFind.Code39Extended && SupportAll1D)
            {
                decoders.Add(!FastMode ? typeof(Code39ExtendedReader) : typeof(Code39ExtendedLinearReader));
            }

            if (BarcodeTypesToFind.Code39Mod43 && SupportAll1D)
            {
                decoders.Add(!FastMode ? typeof(Code39Mod43Reader) : typeof(Code39Mod43LinearReader));
            }

            if (BarcodeTypesToFind.Code39Mod43Extended && SupportAll1D)
            {
                decoders.Add(!FastMode ? typeof(Code39Mod43ExtendedReader) : typeof(Code39Mod43ExtLinearReader));
            }

            if (BarcodeTypesToFind.PZN && SupportAll1D)
            {
                decoders.Add(typeof(PZNReader));
            }

            if (BarcodeTypesToFind.UPU && SupportAll1D)
            {
                decoders.Add(typeof(UPUReader));
            }

            if (BarcodeTypesToFind.Trioptic && SupportAll1D)
            {
                decoders.Add(!FastMode ? typeof(TriopticCode39Reader) : typeof(TriOpticLinearReader));
            }

            if (BarcodeTypesToFind.PatchCode && SupportAll1D)
            {
                decoders.Add(typeof(PatchCodeReader));
            }

            if (BarcodeTypesToFind.ITF14 && SupportAll1D)
            {
                decoders.Add(!FastMode ? typeof(ITF14Reader) :  typeof(ITF14LinearReader));
            }

            if (BarcodeTypesToFind.GTIN14 && SupportAll1D)
            {
                decoders.Add(!FastMode ? typeof(GTIN14Reader) : typeof(GTIN14LinearReader));
            }

            if (BarcodeTypesToFind.Interleaved2of5 && SupportAll1D)
            {
                decoders.Add(!FastMode ? typeof(I2of5Reader) : typeof(I2of5LinearReader));
            }

            if (BarcodeTypesToFind.CircularI2of5 && SupportAll1D)
            {
                decoders.Add(typeof(CircularI2of5Reader));
            }

            // Special case, GTIN13 is sharing readers with EAN13 (no separate reader GTIN13 !)
            if (BarcodeTypesToFind.EAN13 || BarcodeTypesToFind.GTIN13)
            {
                if (SupportAll1D)
                {
                    // Only one EAN13 reader is added whether EAN13, GTIN13 or both are requested,
                    // so neither flag causes a duplicate decoder.
                    decoders.Add(typeof(EAN13LinearReader));
                }
            }

            if (BarcodeTypesToFind.EAN8 || BarcodeTypesToFind.GTIN8)
            {
                if (SupportAll1D)
                {
                    // GTIN8 shares the EAN8 reader in the same way GTIN13 shares EAN13, so one
                    // reader serves both flags.
                    decoders.Add(typeof(EAN8LinearReader));
                }
            }

            // Special case, GTIN12 is sharing readers with UPCA (no separate reader GTIN12 !)
            if (BarcodeTypesToFind.UPCA || BarcodeTypesToFind.GTIN12)
            {
                if (SupportAll1D)
                {
                    decoders.Add(typeof(UPCALinearReader));
                }
            }

            if (BarcodeTypesToFind.UPCE && SupportAll1D)
            {
                decoders.Add(typeof(UPCELinearReader));
            }

            // 2 and 5 digits extensions. Only allow them together with EAN13/UPCE etc...
            if (BarcodeTypesToFind.EAN5 && SupportAll1D)
            {
                // EAN5 and EAN2 as standalone types get their own readers here. Separately, these
                // flags also switch on supplemental search inside the EAN13 reader in
                // GetDecoderInstance.
                decoders.Add(typeof(EAN5LinearReader));
            }

            if (BarcodeTypesToFind.EAN2 && SupportAll1D)
            {
                decoders.Add(typeof(EAN2LinearReader));
            }

            if (BarcodeTypesToFind.GS1DataBarOmnidirectional && SupportAll1D)
            {
                decoders.Add(typeof(GS1DataBarOmnidirectional));
            }

            if (BarcodeTypesToFind.GS1DataBarLimited && SupportAll1D)
            {
                decoders.Add(typeof(GS1DataBarLimited));
            }

            if (BarcodeTypesToFind.GS1DataBarExpanded && SupportAll1D)
            {
                decoders.Add(typeof(GS1DataBarExpanded));
            }

            if (BarcodeTypesToFind.GS1DataBarStacked && SupportAll1D)
            {
                decoders.Add(typeof(GS1DataBarStacked));
            }

            if (BarcodeTypesToFind.GS1DataBarExpandedStacked && SupportAll1D)
            {
                decoders.Add(typeof(GS1DataBarExpandedStacked));
            }

            if (BarcodeTypesToFind.IntelligentMail && SupportAll1D)
            {
                decoders.Add(typeof(IMReader));
            }

            if (BarcodeTypesToFind.RoyalMail && SupportAll1D)
            {
                decoders.Add(typeof(RMReader));
            }

            if (BarcodeTypesToFind.RoyalMailKIX && SupportAll1D)
            {
                decoders.Add(typeof(KIXReader));
            }

            if (BarcodeTypesToFind.AustralianPostCode && SupportAll1D)
            {
                decoders.Add(typeof(PostCodeReader));
            }

            if (BarcodeTypesToFind.PostNet && SupportAll1D)
            {
                decoders.Add(typeof(PostNetReader));
            }

            if (BarcodeTypesToFind.Code93 && SupportAll1D)
            {
                decoders.Add(typeof(Code93Reader));
            }

            if (BarcodeTypesToFind.MSI && SupportAll1D)
            {
                decoders.Add(typeof(MSIReader));
            }

            if (BarcodeTypesToFind.Pharmacode && SupportAll1D)
            {
                decoders.Add(typeof(PharmaReader));
            } 
            #endregion

            #region 2D
            // DataMatrix, DPM DataMatrix, PDF417, QR and Aztec are enabled by either their own
            // support flag or SupportAll2D. The remaining 2D types below need SupportAll2D itself.
            if (BarcodeTypesToFind.DataMatrix)
            {
                if (SupportDatamatrix || SupportAll2D)
                {
                    decoders.Add(typeof(DMReader));
                }
            }

            if (BarcodeTypesToFind.DPMDataMatrix)
            {
                if (SupportDatamatrix || SupportAll2D)
                {
                    decoders.Add(typeof(DM_DPM_Reader));
                }
            }


            if (BarcodeTypesToFind.PDF417)
            {
                if (SupportPDF417 || SupportAll2D)
                {
                    decoders.Add(typeof(PDF417Reader));
                }
            }

            if (BarcodeTypesToFind.QRCode)
            {
                if (SupportQRCode || SupportAll2D)
                {
                    decoders.Add(typeof(QRReader));
                }
            }

            if (BarcodeTypesToFind.Aztec)
            {
                if (SupportAztec || SupportAll2D)
                {
                    decoders.Add(typeof(AztecReader));
                }
            }

            if (BarcodeTypesToFind.MaxiCode && SupportAll2D)
            {
                decoders.Add(typeof(MaxiCodeReader));
            }

            if (BarcodeTypesToFind.MICR && SupportAll2D)
            {
                decoders.Add(typeof(MICRReader));
            }

            if (BarcodeTypesToFind.CodablockF && SupportAll2D)
            {
                decoders.Add(typeof(CodaBlockFReader));
            }

            if (BarcodeTypesToFind.Code16K && SupportAll2D)
            {
                decoders.Add(typeof(Code16KReader));
            }

            if (BarcodeTypesToFind.MicroPDF && SupportAll2D)
            {
                decoders.Add(typeof(MicroPDFReader));
            }
            #endregion

            #region Form OMR
            // Form marks depend only on SupportOMR, so turning off the 1D and 2D flags does not
            // disable them.
            if (BarcodeTypesToFind.Segment && SupportOMR)
            {
                decoders.Add(typeof(RawSlicer));
            }

            if (BarcodeTypesToFind.Circle && SupportOMR)
            {
                decoders.Add(typeof(FormOMRCircle));
            }

            if (BarcodeTypesToFind.Oval && SupportOMR)
            {
                decoders.Add(typeof(FormOMROval));
            }

            if (BarcodeTypesToFind.Checkbox && SupportOMR)
            {
                decoders.Add(typeof(FormOMRSquareLPattern));
            }
            if (BarcodeTypesToFind.HorizontalLine && SupportOMR)
            {
                decoders.Add(typeof(HorizontalLinesDecoder));
            }
            if (BarcodeTypesToFind.VerticalLine && SupportOMR)
            {
                decoders.Add(typeof(VerticalLinesDecoder));
            }

            if (BarcodeTypesToFind.UnderlinedField && SupportOMR)
            {
                decoders.Add(typeof(FieldsToFillDetector));
            }
            if (BarcodeTypesToFind.BorderedTable && SupportOMR)
            {
                decoders.Add(typeof(LineTablesDetector));
            }

            #endregion

            // The list can be empty when nothing requested is supported. Callers must handle that
            // case.
            return decoders;
        }


        /// <summary>
        /// Gets a barcode recognition instance on request described by decoderType.
        /// </summary>
        /// <param name="decoderType">The type of a barcode decoder.</param>
        /// <returns>The instance of a decoder.</returns>
        private IBarcodeDecoder GetDecoderInstance(Type decoderType)
        {
            // Instances are created with the parameterless constructor, so every type returned by
            // CollectDecoders must have one and must implement IBarcodeDecoder. Configuration is
            // applied afterwards on the fresh instance.
            IBarcodeDecoder instance = (IBarcodeDecoder)Activator.CreateInstance(decoderType);
            if (decoderType == typeof(EAN13LinearReader))
            {
                EAN13LinearReader decoder = (EAN13LinearReader)instance;
                // Reverse reading is turned on for every EAN/UPC family reader, so these readers
                // also attempt the reversed direction.
                decoder.ReverseEnabled = true;
                // Supplementals are searched when EAN5 or EAN2 was requested, or when orphaned
                // supplementals are allowed.
                decoder.FindSupplementalEAN5 = AllowOrphanedSupplementals || BarcodeTypesToFind.EAN5;
                decoder.FindSupplementalEAN2 = AllowOrphanedSupplementals || BarcodeTypesToFind.EAN2;
            }
            if (decoderType == typeof(EAN8LinearReader))
            {
                EAN8LinearReader decoder = (EAN8LinearReader)instance;
                decoder.ReverseEnabled = true;
            }

            if (decoderType == typeof(EAN5LinearReader))
            {
                EAN5LinearReader decoder = (EAN5LinearReader)instance;
                decoder.ReverseEnabled = true;
            }

            if (decoderType == typeof(EAN2LinearReader))
            {
                EAN2LinearReader decoder = (EAN2LinearReader)instance;
                decoder.ReverseEnabled = true;
            }

            if (decoderType == typeof(UPCALinearReader))
            {
                UPCALinearReader decoder = (UPCALinearReader)instance;
                decoder.ReverseEnabled = true;
            }

            if (decoderType == typeof(UPCELinearReader))
            {
                UPCELinearReader decoder = (UPCELinearReader)instance;
                decoder.ReverseEnabled = true;
            }

            // IsSubclassOf is false for SymbologyReader itself, so it only matches derived types.
            // Every type in CollectDecoders is a derived reader.
            if (decoderType.IsSubclassOf(typeof(SymbologyReader)))
            {
                SymbologyReader decoder = (SymbologyReader)instance;
                decoder.RequireQuietZones = this.RequireQuietZones;
                decoder.MinimalDataLength = MinimalDataLength;
                decoder.MaxNumberOfBarcodesPerPage = MaxNumberOfBarcodesPerPage;
                // All decoders share the same timeout value, copied at creation. Changing
                // GlobalTimeoutInTicks later does not reach instances that already exist.
                decoder.TimeoutTimeInTicks = GlobalTimeoutInTicks;
                decoder.ScanStep = this.ScanStep;
            }
            else
            {
                // Every decoder that is not a SymbologyReader is cast straight to
                // SymbologyReader2D, so a new decoder type must derive from one of the two or this
                // cast throws InvalidCastException.
                SymbologyReader2D decoder = (SymbologyReader2D)instance;
                decoder.Encoding = this.TextEncoding;
                // On 2D decoders the per-page maximum is passed as the expected count, and the
                // text encoding is applied only to them.
                decoder.ExpectedNumberOfBarcodes = MaxNumberOfBarcodesPerPage;
                decoder.TimeoutTimeInTicks = GlobalTimeoutInTicks;
                decoder.ScanStep = this.ScanStep;

                // These branches are exclusive, so only the first matching type gets its specific
                // settings. A type deriving from both Reader2DNoise and DMReader would miss the
                // DataMatrix options.
                if (instance is Reader2DNoise)
                {
                    (instance as Reader2DNoise).RequireQuietZones = this.RequireQuietZones;
                }
                else if (instance is DMReader)
                {
                    (instance as DMReader).MaxHoleSizeInsideLines = this.DecoderSpecificOptions.DataMatrix_MaxHoleSizeInsideLines;
                    (instance as DMReader).MaxAllowedHoleBetweenLinesInLPattern = this.DecoderSpecificOptions.DataMatrix_MaxAllowedHoleBetweenLinesInLPattern;
                    (instance as DMReader).LPatternDispersion = this.DecoderSpecificOptions.DataMatrix_LPatternDispersion;

                    // DM_DPM_Reader is matched by the DMReader branch, so it first gets the user's
                    // L-pattern dispersion and then has it overwritten with 1. The user option
                    // therefore has no effect on DPM DataMatrix.
                    if (instance is DM_DPM_Reader)
                    {
                        (instance as DMReader).LPatternDispersion = 1;
                    }
                }
                else if (instance is QRReader)
                {
                    (instance as QRReader).MergePartialBarcodes = true;
                }
            }

            return instance;
        }


        #region Thread statistics
        /// <summary>
        /// This class is used to pass data to Threads.
        /// </summary>
        private class ThreadData
        {
            /// <summary>
            /// Synchronization helper.
            /// </summary>
            public ManualResetEvent DoneEvent;
            /// <summary>
            /// The barcode decoder.
            /// </summary>
            public IBarcodeDecoder Decoder;
            /// <summary>
            /// B/W image for decoder.
            /// </summary>
            public BlackAndWhiteImage BWImage;
            /// <summary>
            /// Contains a list of barcodes.
            /// </summary>
            public List<FoundBarcode> SubResult;
            /// <summary>
            /// Amount of time spent on this thread.
            /// </summary>
            public TimeSpent TimeSpentPlaceholder;
        }
        #endregion
    }
}
