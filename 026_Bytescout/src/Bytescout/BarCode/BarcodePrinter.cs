/*
 * Queues barcode values and print settings, then prints the values as a grid of barcode images
 * through a System.Drawing PrintDocument. Callers set options through the properties or the
 * string-based Set methods, add values with AddBarcodeValue or AddBarcodeValues, optionally call
 * SetGrid, and then call Print with a configured Barcode. Print copies the stored settings into
 * the PrintDocument, and its PrintPage handler asks GetImage for one bitmap per page, holding
 * gridRows × gridColumns cells. GetImage writes each queued value into the passed Barcode's Value
 * in turn, so after printing that instance holds the last value drawn. Reset clears only the queue
 * and the grid; the other settings carry over to the next Print.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.InteropServices;

namespace Bytescout.BarCode
{
    /// <summary>
    /// Represents tool for printing barcodes
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class BarcodePrinter : IDisposable
    {
        /// <summary>
        /// Creates a paper size from its width and height.
        /// </summary> 
        private delegate T2 PaperSizeCreator<T0, T1, T2>(T0 p1, T1 p2);

        /// <summary>
        /// Barcode values in the order they were added; GetImage reads them by page and cell index,
        /// and duplicates are printed once per entry.
        /// </summary>
        private List<string> fileNames = new List<string>();
        /// <summary>
        /// Grid rows and columns per page; both start at 1 and SetGrid keeps them at 1 or more,
        /// which the page count and cell size divisions in Print and GetImage rely on.
        /// </summary>
        private int _gridRows = 1;
        private int _gridColumns = 1;
        private bool _fitBarcodesIntoGrid;
        /// <summary>
        /// All-zero margins by default, in hundredths of an inch; Print always copies this value
        /// into DefaultPageSettings.Margins.
        /// </summary>
        private System.Drawing.Printing.Margins _margins = new System.Drawing.Printing.Margins(0, 0, 0, 0);
        private bool _landscape;
        /// <summary>
        /// Copies stays at the printer default unless it is above 1 and within the printer's
        /// maximum (see Print).
        /// </summary>
        private short _copies = 1;
        private bool _collate;
        private Duplex _duplex = Duplex.Default;
        private bool _color;
        /// <summary>
        /// These three start as null, and Print leaves the printer's own default in place for any
        /// that is still null.
        /// </summary>
        private PaperSize _paperSize;
        private PaperSource _paperSource;
        private PrinterResolution _printerResolution;

        #region Printing settings

        /// <summary>
        /// Determines page margins (in hundredths of an inch)
        /// </summary>               
        /// <seealso cref="Margins"/>
        [ComVisible(false)]
        public System.Drawing.Printing.Margins Margins
        {
            // Shares its field with SetMargins; the value is read only when Print runs.
            get { return _margins; }
            set { _margins = value; }
        }

        /// <summary>
        /// Determines orientation (true is horizontal)
        /// </summary>           
        /// <see cref="Landscape"/>
        public bool Landscape
        {
            // Copied into DefaultPageSettings.Landscape on every Print, with no printer capability
            // check.
            get { return _landscape; }
            set { _landscape = value; }
        }

        /// <summary>
        /// Number of copies
        /// </summary>         
        /// <seealso cref="Copies"/>
        public short Copies
        {
            // Values of 1 or less, or above the printer's MaximumCopies, are not applied by Print.
            get { return _copies; }
            set { _copies = value; }
        }

        /// <summary>
        /// Determines whether documents are printed in collated order
        /// </summary>
        /// <seealso cref="Collate"/>
        public bool Collate
        {
            // Always copied into PrinterSettings.Collate by Print.
            get { return _collate; }
            set { _collate = value; }
        }

        /// <summary>
        /// Duplex mode (simplex, horizontal, vertical)
        /// </summary>        
        /// <seealso cref="Duplex"/>
        [ComVisible(false)]
        public Duplex Duplex
        {
            // Print applies this only when the printer reports CanDuplex.
            get { return _duplex; }
            set { _duplex = value; }
        }

        /// <summary>
        /// Determines whether to print image in color 
        /// </summary>
        /// <seealso cref="Color"/>
        public bool Color
        {
            // Print applies this only when the printer reports SupportsColor.
            get { return _color; }
            set { _color = value; }
        }

        /// <summary>
        /// Page size
        /// </summary>
        /// <seealso cref="PaperSize"/>
        [ComVisible(false)]
        public PaperSize PaperSize
        {
            // Set directly or through SetPaperSize; null keeps the printer's default paper.
            get { return _paperSize; }
            set { _paperSize = value; }
        }

        /// <summary>
        /// Paper source
        /// </summary>
        /// <seealso cref="PaperSource"/>
        [ComVisible(false)]  
        public PaperSource PaperSource
        {
            // Set directly or through SetPaperSource; null keeps the printer's default source.
            get { return _paperSource; }
            set { _paperSource = value; }
        }

        /// <summary>
        /// Resolution of printing
        /// </summary>
        /// <seealso cref="PrinterResolution"/>
        [ComVisible(false)]
        public PrinterResolution PrinterResolution
        {
            // Print reads the resolution kind from the page settings after applying this, and any
            // kind other than Custom, High, Medium, Low or Draft makes it throw.
            get { return _printerResolution; }
            set { _printerResolution = value; }
        }

        /// <summary>
        /// If set to true, barcodes are fitted into the grid cells instead of using their native size
        /// </summary>
        public bool FitBarcodesIntoGrid
        {
            // Read by GetImage for each cell, so it must be set before Print to affect that run.
            get { return _fitBarcodesIntoGrid; }
            set { _fitBarcodesIntoGrid = value; }
        }

        #endregion

        /// <summary>
        /// Resets settings and barcode values list
        /// </summary>
        public void Reset()
        {
            // Only the value queue and the grid are reset; margins, paper, duplex, copies and the
            // other settings keep their values.
            fileNames.Clear();
            _gridRows = 1;
            _gridColumns = 1;
        }

        /// <summary>
        /// Sets margins (hundredths of an inch)
        /// </summary>
        /// <param name="leftMargin">Left margin (hundredths of an inch)</param>
        /// <param name="topMargin"> Top margin (hundredths of an inch)</param>
        /// <param name="rightMargin">Right margin (hundredths of an inch)</param>
        /// <param name="bottomMargin">Bottom margin (hundredths of an inch)</param>
        /// <seealso cref="Margins"/>
        public void SetMargins(int leftMargin, int topMargin, int rightMargin,
                               int bottomMargin)
        {
            // The Margins constructor takes left, right, top, bottom, so the arguments are
            // reordered here to match it.
            Margins = new System.Drawing.Printing.Margins(leftMargin, rightMargin, topMargin, bottomMargin);
        }

        /// <summary>
        /// Sets paper format by its System.Drawing.Printing.PaperKind name, e.g. A4, Letter, Legal, Ledger
        /// </summary>
        /// <param name="paperFormat">Paper format name, e.g. A4, Letter, Legal, Ledger</param>
        /// <seealso cref="PaperSize"/>        
        public void SetPaperSize(string paperFormat)
        {
            // Enum.Parse is case-sensitive here and also accepts numeric strings; a null name
            // raises ArgumentNullException, which derives from ArgumentException and is therefore
            // wrapped too.
            PaperKind paperKind;
            try
            {
                paperKind = (PaperKind)Enum.Parse(typeof(PaperKind), paperFormat);
            }
            catch (ArgumentException ex)
            {
                // The original parse error is kept as the inner exception.
                throw new BarcodeException("Invalid paper size", ex);
            }

            #region Page size definitions
            // Both helpers take width then height despite the parameter names and return sizes in
            // hundredths of an inch, truncated to int; for example imperial(8.5, 11) gives 850 by
            // 1100. RawKind carries the enum value so the driver can see the standard kind.
            PaperSizeCreator<double, double, PaperSize> imperial = (left, right) => new PaperSize(paperKind.ToString(), (int)(left * 100), (int)(right * 100)) { RawKind = (int)paperKind };
            // Millimetres are converted to inches and then to hundredths; for example metric(210,
            // 297) gives 210 / 25.4 × 100 = 826.77, truncated to 826, and 297 gives 1169.
            PaperSizeCreator<double, double, PaperSize> metric = (left, right) => new PaperSize(paperKind.ToString(), (int)(left / 25.4 * 100), (int)(right / 25.4 * 100)) { RawKind = (int)paperKind };
            // Only the kinds listed below change PaperSize. Any other kind that parses, including
            // the JIS and IsoB4 cases grouped at the end, leaves the current PaperSize unchanged
            // without an error.
            switch (paperKind)
            {
                // Rotated kinds simply swap width and height; for example Letter is 8.5 × 11 and
                // LetterRotated is 11 × 8.5.
                case PaperKind.Letter:  PaperSize = imperial(8.5, 11); break;
                case PaperKind.Legal:  PaperSize = imperial(8.5, 14); break;
		        case PaperKind.A4:  PaperSize = metric(210, 297); break;
                case PaperKind.CSheet: PaperSize = imperial(17, 22); break;
                case PaperKind.DSheet: PaperSize = imperial(22, 34); break;
                case PaperKind.ESheet: PaperSize = imperial(34, 44); break;
                case PaperKind.LetterSmall: PaperSize = imperial(8.5, 11); break;
                case PaperKind.Tabloid: PaperSize = imperial(11, 17); break;
                case PaperKind.Ledger: PaperSize = imperial(17, 11); break;
                case PaperKind.Statement: PaperSize = imperial(5.5, 8.5); break;
                case PaperKind.Executive: PaperSize = imperial(7.25, 10.5); break;
                case PaperKind.A3: PaperSize = metric(297, 420); break;
		        case PaperKind.A4Small: PaperSize = metric(210, 297); break;
                case PaperKind.A5: PaperSize = metric(148, 210); break;
                case PaperKind.B4: PaperSize = metric(250, 354); break;
                case PaperKind.B5: PaperSize = metric(182, 257); break;
                case PaperKind.Folio: PaperSize = imperial(8.5, 13); break;
                case PaperKind.Quarto: PaperSize = metric(215, 275); break;
                case PaperKind.Standard10x14: PaperSize = imperial(10, 14); break;
                case PaperKind.Standard11x17: PaperSize = imperial(11, 17); break;
                case PaperKind.Note: PaperSize = imperial(8.5, 11); break;
                case PaperKind.Number9Envelope: PaperSize = imperial(3.875, 8.875); break;
                case PaperKind.Number10Envelope: PaperSize = imperial(4.125, 9.5); break;
                case PaperKind.Number11Envelope: PaperSize = imperial(4.5, 10.375); break;
                case PaperKind.Number12Envelope: PaperSize = imperial(4.75, 11); break;
                case PaperKind.Number14Envelope: PaperSize = imperial(5, 11.5); break;
                case PaperKind.DLEnvelope: PaperSize = metric(110, 220); break;
                case PaperKind.C5Envelope: PaperSize = metric(162, 229); break;
                case PaperKind.C3Envelope: PaperSize = metric(324, 458); break;
                case PaperKind.C4Envelope: PaperSize = metric(229, 324); break;
                case PaperKind.C6Envelope: PaperSize = metric(114, 162); break;
                case PaperKind.C65Envelope: PaperSize = metric(114, 229); break;
                case PaperKind.B4Envelope: PaperSize = metric(250, 353); break;
                case PaperKind.B5Envelope: PaperSize = metric(176, 250); break;
                case PaperKind.B6Envelope: PaperSize = metric(176, 125); break;
                case PaperKind.ItalyEnvelope: PaperSize = metric(110, 230); break;
                case PaperKind.MonarchEnvelope: PaperSize = imperial(3.875, 7.5); break;
                case PaperKind.PersonalEnvelope: PaperSize = imperial(3.625, 6.5); break;
                case PaperKind.USStandardFanfold: PaperSize = imperial(14.875, 11); break;
                case PaperKind.GermanStandardFanfold: PaperSize = imperial(8.5, 12); break;
                case PaperKind.GermanLegalFanfold: PaperSize = imperial(8.5, 13); break;
                case PaperKind.JapanesePostcard: PaperSize = metric(100, 148); break;
                case PaperKind.Standard9x11: PaperSize = imperial(9, 11); break;
                case PaperKind.Standard10x11: PaperSize = imperial(10, 11); break;
                case PaperKind.Standard15x11: PaperSize = imperial(15, 11); break;
                case PaperKind.InviteEnvelope: PaperSize = metric(220, 220); break;
                case PaperKind.LetterExtra: PaperSize = imperial(9.275, 12); break;
        	    case PaperKind.LegalExtra: PaperSize = imperial(9.275, 15); break;    
                case PaperKind.TabloidExtra: PaperSize = imperial(11.69, 18); break;
                case PaperKind.A4Extra: PaperSize = imperial(9.27, 12.69); break;    
                case PaperKind.LetterTransverse: PaperSize = imperial(8.275, 11); break;
                case PaperKind.A4Transverse: PaperSize = metric(210, 297); break;    
                case PaperKind.LetterExtraTransverse: PaperSize = imperial(9.275, 12); break;    
                case PaperKind.APlus: PaperSize = metric(227, 356); break;
                case PaperKind.BPlus: PaperSize = metric(305, 487); break;    
                case PaperKind.LetterPlus: PaperSize = imperial(8.5, 12.69); break;    
                case PaperKind.A4Plus: PaperSize = metric(210, 330); break;    
                case PaperKind.A5Transverse: PaperSize = metric(148, 210); break;
                case PaperKind.B5Transverse: PaperSize = metric(182, 257); break;
                case PaperKind.A3Extra: PaperSize = metric(322, 445); break;    
                case PaperKind.A5Extra: PaperSize = metric(174, 235); break;
                case PaperKind.B5Extra: PaperSize = metric(201, 276); break;
                case PaperKind.A2: PaperSize = metric(420, 594); break;
                case PaperKind.A3Transverse: PaperSize = metric(297, 420); break;               
                case PaperKind.A3ExtraTransverse: PaperSize = metric(322, 445); break;
                case PaperKind.JapaneseDoublePostcard: PaperSize = metric(200, 148); break;
                case PaperKind.A6: PaperSize = metric(105, 148); break;
                case PaperKind.JapaneseEnvelopeKakuNumber2: PaperSize = metric(240, 332); break;
                case PaperKind.JapaneseEnvelopeKakuNumber3: PaperSize = metric(216, 277); break;
                case PaperKind.JapaneseEnvelopeChouNumber3: PaperSize = metric(120, 235); break;
                case PaperKind.JapaneseEnvelopeChouNumber4: PaperSize = metric(90, 205); break;
                case PaperKind.LetterRotated: PaperSize = imperial(11, 8.5); break;
                case PaperKind.A3Rotated: PaperSize = metric(420, 297); break;
                case PaperKind.A4Rotated: PaperSize = metric(297, 210); break;
                case PaperKind.A5Rotated: PaperSize = metric(210, 148); break;
                case PaperKind.JapanesePostcardRotated: PaperSize = metric(148, 100); break;
                case PaperKind.JapaneseDoublePostcardRotated: PaperSize = metric(148, 200); break;
                case PaperKind.A6Rotated: PaperSize = metric(148, 105); break;
                case PaperKind.JapaneseEnvelopeKakuNumber2Rotated: PaperSize = metric(332, 240); break;
                case PaperKind.JapaneseEnvelopeKakuNumber3Rotated: PaperSize = metric(277, 216); break;
                case PaperKind.JapaneseEnvelopeChouNumber3Rotated: PaperSize = metric(235, 120); break;
                case PaperKind.JapaneseEnvelopeChouNumber4Rotated: PaperSize = metric(205, 90); break;
                case PaperKind.Standard12x11: PaperSize = imperial(12, 11); break;
                case PaperKind.JapaneseEnvelopeYouNumber4: PaperSize = metric(105, 235); break;
                case PaperKind.JapaneseEnvelopeYouNumber4Rotated: PaperSize = metric(235, 105); break;
                // These kinds fall through to a bare break, so selecting them keeps whatever
                // PaperSize was set before.
                case PaperKind.IsoB4:
                case PaperKind.B4JisRotated:
                case PaperKind.B5JisRotated:               
                case PaperKind.B6Jis:
                case PaperKind.B6JisRotated:
                    break;
            }
            #endregion
        }

        /// <summary>
        /// Determines Duplex mode from string
        /// </summary>
        /// <param name="duplexModeName">One of following: Default, Horizontal, Simplex, Vertical</param>
        /// <see cref="Duplex"/>
        public void SetDuplex(string duplexModeName)
        {
            // Accepts any Duplex member name with the same case-sensitive parsing as SetPaperSize;
            // bad input surfaces as BarcodeException.
            try
            {
                Duplex = (Duplex)Enum.Parse(typeof(Duplex), duplexModeName);
            }
            catch (ArgumentException ex)
            {
                throw new BarcodeException("Invalid duplex mode", ex);
            }
        }

        /// <summary>
        ///  Sets paper source
        /// </summary>
        /// <param name="paperSourceName">One of following: FormSource, Lower, Manual, Middle, Tractor, Upper</param>
        /// <see cref="PaperSource"/>
        public void SetPaperSource(string paperSourceName)
        {
            try
            {
                // The parsed kind supplies both the source name and its RawKind, so the driver can
                // match the tray by kind.
                PaperSourceKind paperSource = (PaperSourceKind)Enum.Parse(typeof(PaperSourceKind), paperSourceName);
                PaperSource = new PaperSource { SourceName = paperSource.ToString(), RawKind = (int)paperSource };
            }
            catch (ArgumentException ex)
            {
                throw new BarcodeException("Invalid paper source", ex);
            }
        }

        /// <summary>
        /// Sets printer resolution
        /// </summary>
        /// <param name="printerResolutionName">One of following: Draft, Low, Medium, High</param>
        /// <see cref="PrinterResolution"/>
        public void SetPrinterResolution(string printerResolutionName)
        {
            try
            {
                // Only Kind is set, leaving X and Y at their defaults so the printer picks the DPI
                // for that quality level.
                PrinterResolutionKind printerResolution = (PrinterResolutionKind)Enum.Parse(typeof(PrinterResolutionKind), printerResolutionName);
                PrinterResolution = new PrinterResolution { Kind = printerResolution };
            }
            catch (ArgumentException ex)
            {
                throw new BarcodeException("Invalid printer resolution", ex);
            }
        }

		/// <summary>
		/// Sets printer resolution
		/// </summary>
		/// <param name="horizontalResolution">Horizontal resolution</param>
		/// <param name="verticalResolution">Vertical resolution</param>
		public void SetPrinterResolution(int horizontalResolution, int verticalResolution)
        {            
        	// Custom kind with explicit DPI values; Print accepts Custom in its resolution check.
        	PrinterResolution = new PrinterResolution { Kind = PrinterResolutionKind.Custom, X = horizontalResolution, Y = verticalResolution };
        }

        /// <summary>
        /// Sets thr layout grid for multiple barcodes per page printing.
        /// </summary>
        /// <param name="rows">Grid rows</param>
        /// <param name="columns">Grid columns</param>
        public void SetGrid(int rows, int columns)
        {
            // Rejecting values below 1 keeps the cells-per-page product positive for the page
            // count and the cell size divisions.
            if (rows < 1 || columns < 1)
            {
                throw new ArgumentException("Rows and columns can't be less than 1");
            }
            _gridRows = rows;
            _gridColumns = columns;
        }

        /// <summary>
        /// Adds barcode value
        /// </summary>
        /// <param name="barcodeValue">Valid barcode value to be printed</param>
        public void AddBarcodeValue(string barcodeValue)
        {
            // No validation happens here; a value the Barcode rejects fails only during Print,
            // when GetImage assigns it.
            fileNames.Add(barcodeValue);
        }

        /// <summary>
        /// Adds series of barcode values to the printing queue
        /// </summary>
        /// <param name="values">The collection of values to add to the printing queue</param>         
        [ComVisible(false)]
        public void AddBarcodeValues(IEnumerable values)
        {
            foreach (var value in values)
            {
                // Each element is converted with Convert.ToString, so non-string items such as
                // numbers are queued as their string form.
                fileNames.Add(Convert.ToString(value));
            }
        }

        /// <summary>
        /// Prints barcode via specified printer using PrintDocument of .NET FrameWork
        /// </summary>
        /// <param name="barcodeInstance">#Barcode object</param>
        /// <param name="printerName">printer name</param>        
        /// <exception cref="ArgumentException">If printer not found in system</exception>
        /// <exception cref="ArgumentOutOfRangeException">If printer resolution kind is not supported</exception>
        public void Print(Barcode barcodeInstance, string printerName)
        {            
            // A fresh PrintDocument on every call, so settings from earlier Print calls do not
            // leak into this one.
            var printDocument = new PrintDocument();

            printDocument.PrinterSettings.PrinterName = printerName;
            
            // IsValid is false when no installed printer has the given name; the check runs before
            // any other setting is applied.
            bool valid = printDocument.PrinterSettings.IsValid;
            if (!valid) throw new ArgumentException("Printer not found", "printerName");
            
            printDocument.DocumentName = "Barcodes";

            // Copies is applied only when it is above 1 and within MaximumCopies; otherwise the
            // printer's own copy count stays.
            if (Copies > 1 && Copies <= printDocument.PrinterSettings.MaximumCopies)
            {
                printDocument.PrinterSettings.Copies = Copies;
            }
            printDocument.PrinterSettings.Collate = Collate;
            if (printDocument.PrinterSettings.CanDuplex)
            {
                printDocument.PrinterSettings.Duplex = Duplex;
            }

            printDocument.DefaultPageSettings.Landscape = Landscape;

            if (printDocument.PrinterSettings.SupportsColor)
            {
                printDocument.DefaultPageSettings.Color = Color;
            }
                           
            // Each null optional setting is skipped so the printer's default stays in effect.
            if (PaperSize != null)
            {
                printDocument.DefaultPageSettings.PaperSize = PaperSize;
            }
            
            if (PaperSource != null)
            {
                printDocument.DefaultPageSettings.PaperSource = PaperSource;
            }

            if (PrinterResolution != null)
            {
                printDocument.DefaultPageSettings.PrinterResolution = PrinterResolution;
            }
            
            printDocument.DefaultPageSettings.Margins = Margins;

            // Both accepted resolution groups take the same PrintableArea, in hundredths of an
            // inch; the switch only decides which kinds are allowed to print.
            RectangleF printArea;

            switch (printDocument.DefaultPageSettings.PrinterResolution.Kind)
            {
                case PrinterResolutionKind.Custom:
                    printArea = printDocument.DefaultPageSettings.PrintableArea;
                    break;
                    
                case PrinterResolutionKind.High:
                case PrinterResolutionKind.Medium:
                case PrinterResolutionKind.Low:
                case PrinterResolutionKind.Draft:
                    printArea = printDocument.DefaultPageSettings.PrintableArea;
                    break;
                    
                default:
                    // Reached for any resolution kind outside the listed ones, before printing
                    // starts.
                    throw new ArgumentOutOfRangeException();
            }
            
            // Page count is the number of values divided by the cells per page, rounded up; for
            // example 7 values on a 2 × 2 grid give ceil(7 / 4) = 2 pages.
            int maxBarcodes = (int)Math.Ceiling(fileNames.Count / (double)(_gridRows * _gridColumns));

            // The handler captures this counter and advances it on every PrintPage event, so it is
            // the page index GetImage uses.
            int page = 0;

            printDocument.PrintPage += (o, e) => {

                // The printable area is copied and then limited to the margin bounds, so the
                // barcodes stay inside both the hardware limits and the requested margins.
                RectangleF area = printArea;

                area.Intersect(e.MarginBounds);

                // Page units are hundredths of an inch, so dividing by 100 and multiplying by
                // device DPI gives the bitmap size in pixels; for example 800 units at 600 DPI
                // gives 4800 pixels.
                int width = (int)(area.Width / 100 * e.Graphics.DpiX);
                int height = (int)(area.Height / 100 * e.Graphics.DpiY);

                // The page bitmap is disposed after drawing, so each page's memory is released
                // before the next one is rendered.
                using (Image img = GetImage(barcodeInstance, page, _gridRows, _gridColumns, width, height))
                {
                    // The whole bitmap is mapped onto the page-unit area, scaling the device-pixel
                    // image back to its physical size.
                    e.Graphics.DrawImage(img, area, new RectangleF(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
                }

                page++;
                // With no queued values maxBarcodes is 0, so HasMorePages becomes false after the
                // first page event.
                e.HasMorePages = (page < maxBarcodes);
            };
            
            printDocument.Print();
        }

        /// <summary>
        /// Renders one page: splits width × height pixels into equal cells, draws the values for
        /// this page into them row by row, and returns a new bitmap that the caller must dispose.
        /// </summary>
        private Image GetImage(Barcode barcode, int page, int gridRows, int gridColumns, int width, int height)
        {
            // Integer division; leftover pixels at the right and bottom stay white. For example,
            // 4800 pixels across 3 columns give cells 1600 wide.
            int itemWidth = width / gridColumns;
            int itemHeight = height / gridRows;
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);

            using (Graphics graphics = Graphics.FromImage(bitmap)) 
            {
                // A white background makes empty cells and the margins around each barcode print
                // blank.
                graphics.Clear(System.Drawing.Color.White);

                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

                for (int row = 0; row < gridRows; row++)
                {
                    for (int column = 0; column < gridColumns; column++)
                    {
                        // Global value index for this cell; for example on a 2 × 3 grid, page 1,
                        // row 1, column 2 gives 6 + 3 + 2 = 11.
                        int index = page * gridRows * gridColumns + row * gridColumns + column;
                        if (index > fileNames.Count - 1)
                        {
                            // Leaves only the column loop, but every later index is larger too, so
                            // the rest of the last page stays white.
                            break;
                        }

                        // Assigning the value reconfigures the shared Barcode before it is drawn;
                        // an invalid value throws from here during printing.
                        barcode.Value = fileNames[index];                        
                        
                        Rectangle rectangle = new Rectangle(column * itemWidth, row * itemHeight, itemWidth, itemHeight);
                        if (FitBarcodesIntoGrid)
                        {
                            // Resizes the barcode to the cell when enabled; otherwise it keeps its
                            // own size and is only shrunk below if it is too large.
                            barcode.FitInto(rectangle.Width, rectangle.Height, UnitOfMeasure.Pixel);
                        }
                        
                        using (Image img = barcode.GetImage())
                        {
                            float itemScale = 1;
                            int barcodeWidth = img.Width;
                            int barcodeHeight = img.Height;
                            int left = 0;
                            int top = 0;
                            // An oversized image is scaled to the cell width first and, if still
                            // too tall, to the cell height, which keeps the aspect ratio. For
                            // example, a 2000 × 500 image in a 1600 × 1000 cell scales by 0.8 to
                            // 1600 × 400.
                            if (img.Width > rectangle.Width || img.Height > rectangle.Height)
                            {
                                barcodeWidth = rectangle.Width;
                                itemScale = rectangle.Width / (float)img.Width;
                                barcodeHeight = (int)(img.Height * itemScale);
                                if (barcodeHeight > rectangle.Height)
                                {
                                    barcodeHeight = rectangle.Height;
                                    itemScale = rectangle.Height / (float)img.Height;
                                    barcodeWidth = (int)(img.Width * itemScale);
                                }
                            }
                            // Smaller images are centred using integer halves; continuing the
                            // example, top = 500 − 200 = 300 and left stays 0.
                            if (barcodeWidth < rectangle.Width)
                            {
                                left = rectangle.Width / 2 - barcodeWidth/2;
                            }
                            if (barcodeHeight < rectangle.Height)
                            {
                                top = rectangle.Height / 2 - barcodeHeight / 2;
                            }
                            Rectangle itemRectangle = new Rectangle(rectangle.X + left, rectangle.Y + top, barcodeWidth, barcodeHeight);

                            // Draws the full source image into the computed rectangle, scaling it
                            // by the factor chosen above.
                            graphics.DrawImage(img, itemRectangle, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel);
                        }
                    }
                }
            }
            // Returned undisposed; Print owns it and releases it after drawing the page.
            return bitmap;
        }

        public void Dispose()
        {
            
        }
    }
}
