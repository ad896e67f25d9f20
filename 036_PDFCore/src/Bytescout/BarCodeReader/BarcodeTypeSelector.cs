/*
 * Keeps one on/off flag for each barcode symbology and OMR shape, and offers ways to set, test,
 * print and parse a selection of them. The group properties All1D, All2D and AllOMRElements read
 * as true only when every member of their group is on, and write one value to every member. The
 * SetAll* methods and All combine these groups to pick some groups and clear others. The
 * IsAny*Selected methods test wider flag sets than the groups cover. ToString,
 * CollectSelectedFlags and FromString turn a selection into a display list or a parameter
 * collection, or build one from a list of property names. The groups cover only some flags, so
 * setting a group leaves flags outside it unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// AutoDual has COM generate a dual class interface for this class, so COM clients as well as
    /// .NET callers can reach its public properties and methods.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class BarcodeTypeSelector : IBarcodeTypeSelector
    {
        #region Public properties
        /// <summary>
        /// Every flag is an auto-property that defaults to false, so a new selector selects
        /// nothing. Of the linear flags from here to GS1DataBarExpandedStacked, CircularI2of5,
        /// Code39Extended, Code39Mod43, Code39Mod43Extended, EAN2, EAN5 and PatchCode are outside
        /// All1D, so All1D, SetAll1D, SetAll and All never change them.
        /// </summary>
        public bool EAN8 { get; set; }
        public bool GTIN8 { get; set; }
        public bool EAN13 { get; set; }
        public bool GTIN13 { get; set; }
        public bool UPCE { get; set; }
        public bool UPCA { get; set; }
        public bool GTIN12 { get; set; }
        public bool Interleaved2of5 { get; set; }
        public bool CircularI2of5 { get; set; }
        public bool ITF14 { get; set; }
        public bool GTIN14 { get; set; }
        public bool Code39 { get; set; }
        public bool Code39Extended { get; set; }
        public bool Code39Mod43 { get; set; }
        public bool Code39Mod43Extended { get; set; }
        public bool PZN { get; set; }
        public bool UPU { get; set; }
        public bool Code128 { get; set; }
        /// <summary>
        /// EAN2 and EAN5 are neither in All1D nor cleared by Reset, so only a direct assignment or
        /// FromString changes them.
        /// </summary>
        public bool EAN2 { get; set; }
        public bool EAN5 { get; set; }
        public bool GS1 { get; set; }
        public bool Codabar { get; set; }
        public bool Trioptic { get; set; }
        public bool PatchCode { get; set; }
        public bool GS1DataBarOmnidirectional { get; set; }
        public bool GS1DataBarExpanded { get; set; }
        public bool GS1DataBarLimited { get; set; }
        public bool GS1DataBarStacked { get; set; }
        public bool GS1DataBarExpandedStacked { get; set; }

        /// <summary>
        /// PDF417 through MICR, except DPMDataMatrix, belong to All2D. DPMDataMatrix is counted
        /// only by IsAny2DSelected, and no group setter or Reset changes it.
        /// </summary>
        public bool PDF417 { get; set; }
        public bool DataMatrix { get; set; }
        public bool DPMDataMatrix { get; set; }
        public bool QRCode { get; set; }
        public bool Aztec { get; set; }
        public bool MaxiCode { get; set; }
        public bool MICR { get; set; }

        /// <summary>
        /// These flags are split across groups: the four postal flags, PostNet and Code93 belong to
        /// All1D, while CodablockF, Code16K and MicroPDF belong to All2D. MSI and Pharmacode belong
        /// to no group, though IsAny1DSelected counts them.
        /// </summary>
        public bool IntelligentMail { get; set; }
        public bool RoyalMail { get; set; }
        public bool RoyalMailKIX { get; set; }
        public bool AustralianPostCode { get; set; }
        public bool CodablockF { get; set; }
        public bool Code16K { get; set; }
        public bool PostNet { get; set; }
        public bool MicroPDF { get; set; }
        public bool Code93 { get; set; }
        public bool MSI { get; set; }
        public bool Pharmacode { get; set; }

        /// <summary>
        /// All nine shape flags make up AllOMRElements. They are kept apart from the barcode
        /// groups, so All and SetAll switch them off rather than on.
        /// </summary>
        public bool Segment { get; set; }
        public bool Circle { get; set; }
        public bool Oval { get; set; }
        public bool Checkbox { get; set; }
        public bool Rectangle { get; set; }
        public bool HorizontalLine { get; set; }
        public bool VerticalLine { get; set; }
        public bool UnderlinedField { get; set; }
        public bool BorderedTable { get; set; }

        /// <summary>
        /// Turns the 1D group on and the 2D and OMR groups off. The three groups share no flag, so
        /// the order of these assignments does not change the result. Flags outside every group
        /// keep their value, so an earlier MSI = true stays true.
        /// </summary>
        public void SetAll1D()
        {
            All1D = true;
            All2D = false;
            AllOMRElements = false;
        }

        /// <summary>
        /// Reads as true only when all 28 group flags are on. Flags outside the group, such as
        /// CircularI2of5, do not affect it. For example, after All1D = true and then Code93 =
        /// false, All1D reads false while IsAny1DSelected still returns true.
        /// </summary>
        public bool All1D
        {
            get
            {
                return EAN8 && GTIN8 && EAN13 && GTIN13 && UPCE && UPCA && GTIN12 && Interleaved2of5 && ITF14 && GTIN14 &&
                    Code39 && PZN && UPU && Code128 && GS1 && Codabar && Trioptic && GS1DataBarOmnidirectional &&
                    GS1DataBarExpanded && GS1DataBarLimited && GS1DataBarStacked && GS1DataBarExpandedStacked &&
                     IntelligentMail && RoyalMail && RoyalMailKIX && AustralianPostCode && PostNet && Code93;
            }
            // Writes the same 28 flags that the getter reads, so reading right after writing true
            // gives true. Writing false clears exactly those 28 and nothing else.
            set
            {
                EAN8 = value;
                GTIN8 = value;
                EAN13 = value;
                GTIN13 = value;
                UPCE = value;
                UPCA = value;
                GTIN12 = value;
                Interleaved2of5 = value;
                ITF14 = value;
                GTIN14 = value;
                Code39 = value;
                PZN = value;
                UPU = value;
                Code128 = value;
                GS1 = value;
                Codabar = value;
                Trioptic = value;
                GS1DataBarOmnidirectional = value;
                GS1DataBarExpanded = value;
                GS1DataBarLimited = value;
                GS1DataBarStacked = value;
                GS1DataBarExpandedStacked = value;

                IntelligentMail = value;
                RoyalMail = value;
                RoyalMailKIX = value;
                AustralianPostCode = value;
                PostNet = value;
                Code93 = value;
            }
        }

        /// <summary>
        /// Mirrors SetAll1D: the 2D group is switched on, the 1D and OMR groups are cleared, and
        /// the ungrouped flags such as DPMDataMatrix are left unchanged.
        /// </summary>
        public void SetAll2D()
        {
            All2D = true;
            All1D = false;
            AllOMRElements = false;
        }

        /// <summary>
        /// True only when all nine listed 2D flags are on. The setter writes the same nine, so
        /// DPMDataMatrix never affects or follows this property.
        /// </summary>
        public bool All2D
        {
            get
            {
                return PDF417 && DataMatrix && QRCode && Aztec && MaxiCode && MICR && CodablockF && Code16K && MicroPDF;
            }
            set
            {
                PDF417 = value;
                DataMatrix = value;
                QRCode = value;
                Aztec = value;
                MaxiCode = value;
                MICR = value;

                CodablockF = value;
                Code16K = value;
                MicroPDF = value;
            }
        }

        /// <summary>
        /// Selects only the OMR shapes by clearing both barcode groups. Ungrouped barcode flags
        /// such as MSI or EAN2 keep their value.
        /// </summary>
        public void SetAllOMRElements()
        {
            All2D = false;
            All1D = false;
            AllOMRElements = true;
        }

        /// <summary>
        /// The getter and setter cover the same nine shape flags, which are also the exact set that
        /// IsAnyOMRElementsSelected tests.
        /// </summary>
        public bool AllOMRElements
        {
            get
            {
                return Segment && Circle && Oval && Checkbox && Rectangle && HorizontalLine && VerticalLine && UnderlinedField && BorderedTable;
            }
            set
            {
                Segment = value;
                Circle = value;
                Oval = value;
                Checkbox = value;
                Rectangle = value;
                HorizontalLine = value;
                VerticalLine = value;
                UnderlinedField = value;
                BorderedTable = value;
            }
        }

        /// <summary>
        /// Has the same effect as All = true: both barcode groups are switched on and the OMR group
        /// is switched off.
        /// </summary>
        public void SetAll()
        {
            All2D = true;
            All1D = true;
            AllOMRElements = false;
        }

        /// <summary>
        /// The getter combines only the two barcode groups, so it can read true while every OMR
        /// flag is off, and OMR flags being on never make it true.
        /// </summary>
        public bool All
        {
            get
            {
                return All1D && All2D;
            }
            // The OMR group is cleared whatever value is written. All = true therefore selects
            // both barcode groups and drops any OMR selection, while All = false clears all three
            // groups.
            set
            {
                All2D = value;
                All1D = value;
                AllOMRElements = false;
            }
        }

        /// <summary>
        /// Tests 37 flags: the 28 of All1D plus the nine that sit outside it (CircularI2of5, the
        /// three Code39 variants, EAN2, EAN5, PatchCode, MSI, Pharmacode). As a result, a selector
        /// can report a 1D selection even though All1D reads false.
        /// </summary>
        public bool IsAny1DSelected()
        {
            return EAN8 || GTIN8 || EAN13 || GTIN13 || UPCE || UPCA || GTIN12 || Interleaved2of5 || CircularI2of5 || ITF14 || GTIN14 || Code39 || Code39Extended || Code39Mod43 || Code39Mod43Extended ||
                PZN || UPU || Code128 || EAN2 || EAN5 || GS1 || Codabar || Trioptic || PatchCode || GS1DataBarOmnidirectional || GS1DataBarExpanded || GS1DataBarLimited ||
                GS1DataBarStacked || GS1DataBarExpandedStacked || IntelligentMail || RoyalMail || RoyalMailKIX || AustralianPostCode || PostNet || Code93 || MSI || Pharmacode;
        }

        /// <summary>
        /// Tests the nine All2D flags plus DPMDataMatrix, for ten flags in all.
        /// </summary>
        public bool IsAny2DSelected()
        {
            return PDF417 || DataMatrix || DPMDataMatrix || QRCode || Aztec || MaxiCode || MICR || CodablockF || Code16K || MicroPDF;
        }

        public bool IsAnyOMRElementsSelected()
        {
            // Uses the same nine flags as AllOMRElements, so this returns false exactly when
            // AllOMRElements = false has just been applied.
            return Segment || Circle || Oval || Checkbox || Rectangle || HorizontalLine || VerticalLine || UnderlinedField || BorderedTable;
        }

        public bool IsAnySelected()
        {
            // The || operator stops at the first group that has a flag on, so the OMR check runs
            // only when no barcode flag is on.
            return IsAny1DSelected() || IsAny2DSelected() || IsAnyOMRElementsSelected();
        }

        /// <summary>
        /// Clears the 1D and 2D groups through their setters, then the ungrouped flags listed
        /// below, and then the OMR group. Flags not named here and not in a group keep their value.
        /// </summary>
        public void Reset()
        {
            All1D = false;
            All2D = false;

            Code39Extended = false;
            Code39Mod43 = false;
            Code39Mod43Extended = false;
            Pharmacode = false;
            CircularI2of5 = false;
            PatchCode = false;

            MSI = false;

            AllOMRElements = false;
        }

        /// <summary>
        /// Builds a list with one display entry for each flag that is on, in the fixed order of the
        /// checks below, and joins the entries into one comma-separated string.
        /// </summary>
        public override string ToString()
        {
            List<string> list = new List<string>();

            if (EAN8) list.Add("AThis document was truncated here because it was created in the Evaluation Mode." +
                        "ATo create it in the production mode, please use the method CreateFromListInCSV instead." +
                        "AThank you for evaluating Bytescout Barcode Reader." +
                        "AWarning:AStandard entry widths override defined entry widths, in the parameters below." +
                        "AResulting barcode that used these parameters might be smaller or larger than resulting barcode that used defined entry widths." +
                        "AFor example, generating UPC-A barcode with AddOnLength = 25 mm, to the left AddOnDistance = 10 mm will result in barcode that has the size of AddOnLength = 27.32 mm, to the left AddOnDistance = 14.64 mm, because the standard dictates to do so." +
                        "AUse this parameter to add an add-on for barcodes in order to of generate new UPC-A or EAN-13 barcodes by adding add-ons on top of the original UPC-A or EAN-13 barcodes." +
                        "WarningsAUse -1 to generate no add-on (barcode without add-on), use 2-digit value to generate 2-digit EAN bar code, and use 5-digit value to generate 5-digit EAN bar code." +
                        "AFor UPC-A and EAN-13 add-ons are 7 modules wide. This parameter is measured from the right edge of such left guard patter on the right, in modules." +
                        "AFor UPC-A and EAN-13 add-ons, the default value is 20. The bar width of the add-on is measured as X dimension of the parent barcode. This parameter is measured from the left guard pattern on the left, in modules." +
                        "AAll other parameters are not used for barcode generation of EAN-13 and UPC-A add-ons." +
                        "" +
                        "Reading of 3-digit EAN Add-Ons and UPC-A and EAN-13 Add-Ons" +
                        "AThreshold for barcode detection. Can be from 0.0 to 1.0 (to generate black-and-white image)" +
                        "ACurrently this property is ignored by all symbologies and supported for future usage. Parameter can be from 0.00 to 0.875. Right (Trailing edge) quiet zone width is measured in modules" +
                        "ACurrently this property is ignored by all symbologies and supported for future usage. Parameter can be from 0.00 to 0.875. Left (Leading edge) quiet zone width is measured in modules" +
                        "ATarget digit length. Note: some symbologies that have default setting has this parameter set to changable, or based on certain condition. Check the documentation for the symbology." +
                        "AHeight of the caption in modules. Parameter can be from 1.0 to 4.0" +
                        "AAllow placement of the caption above barcode rather than below." +
                        "AText that corresponds to the barcode. Example: caption '0 12345 67890', text '012345678905' (note source word UPC-A)" +
                        "AAutomatically calculate the check digit. Can be changed to manual calculation by selecting  " +
                        "When this property is set to Custom, the barcode is assumed to have all features including quiet zones in place. This property is currently ignored by all barcodes." +
                        "AFloat Value. Sets the height of the entry bar in millimetres (mm)." +
                        "DRUG" +
                        "AVery low resolution of up to 100 DPI" +
                        "ALow resolution of up to 300 DPI" +
                        "AHigh resolutions of up to 600 DPI and higher" +
                        "ADefault multiplier of 2.8 entry width per module" +
                        "ALow resolutions, allowed on CD-ROM, debit and credit cards." +
                        "ASpecial case for very low resolutions" +
                        "AHigh resolutions of up to 600 DPI and higher" +
                        "ADefault multiplier of 2.1 entry width per module" +
                        "ACheck that all characters in the barcode are of appropriate type, for example A to Z for Code-39, and numerals for UPC-A. Note: this property will be changed to enum at a later date." +
                        "ASpecifies lower limit for the length of the barcode text. Lengths out of range between this property and MaxLength will not be accepted with CheckLength enabled." +
                        "ASpecifies upper limit for the length of the barcode text. Lengths out of range between MinLength and this property will not be accepted with CheckLength enabled." +
                        "ATarget barcode length. Note: this property will be changed to enum at a later date." +
                        "AUse reliability level. Value 2..4. Generally effective for very high error rates (10% and over, up to 50%)" +
                        "AUse rectangular barcode instead of square. Allows to generate barcodes with ratio of width:height from 1:1 (square) to 4:1 (most rectangular)." +
                        "AGSS Code 128, USPS Code 39 and USPS Code 128 checksum gets involved when this property is set to false" +
                        "ALength of each generated guard bar, as well as the vertical offset from the caption baseline from the bottom edge of the barcode modue lenth, in milimetres." +
                        "AWidth of each generated guard bar " +
                        "AModule width of each guard bar " +
                        "ACan be used with GTIN-14 barcodes to add an option to specify the indicator digit instead of 0." +
                        "" +
                        "1.10.0" +
                        "              Barcode reader now supports reading of QR Codes" +
                        "" +
                        "1.9.5" +
                        "              Barcode reader now supports reading of 3-digit UPC-A and EAN-13 add-ons" +
                        "" +
                        "1.7.1" +
                        "              Barcode reader now supports reading of Databar Patch codes" +
                        "" +
                        "1.7.0" +
                        "              Barcode generator now supports Patch Code Symbology" +
                        "" +
                        "1.4.3" +
                        "              Barcode generator now supports DPD Data Matrix symbology plugin" +
                        "" +
                        "1.4.2" +
                        "              Barcode generator now supports PDF417 symbology plugin" +
                        "" +
                        "1.4.2" +
                        "              Barcode generator now supports FRACTION Pharmacode" +
                        "AEnables optional rotation of the barcode. Use Rotation90, Rotation270, etc. Value is float in the range 0 - 360.");
            // Each of these checks appends the text that StringTable.bfya returns for its numeric
            // argument. The order of the checks decides the order of the entries in the output.
            if (GTIN8) list.Add(StringTable.bfya("", 61916));
            if (EAN13) list.Add(StringTable.bfya("", 60141));
            if (GTIN13) list.Add(StringTable.bfya("", 62303));
            if (UPCE) list.Add(StringTable.bfya("", 61443));
            if (UPCA) list.Add(StringTable.bfya("", 60616));
            if (GTIN12) list.Add(StringTable.bfya("", 61012));
            if (Interleaved2of5) list.Add(StringTable.bfya("", 58069));
            if (CircularI2of5) list.Add(StringTable.bfya("", 61668));
            if (ITF14) list.Add(StringTable.bfya("", 63693));
            if (GTIN14) list.Add(StringTable.bfya("", 61598));
            if (Code39) list.Add(StringTable.bfya("", 62740));
            if (Code39Extended) list.Add(StringTable.bfya("", 61219));
            if (Code39Mod43) list.Add(StringTable.bfya("", 57489));
            if (Code39Mod43Extended) list.Add(StringTable.bfya("", 62505));
            if (PZN) list.Add(StringTable.bfya("", 58612));
            if (UPU) list.Add(StringTable.bfya("", 62132));
            if (Code128) list.Add(StringTable.bfya("", 60651));
            if (EAN2) list.Add(StringTable.bfya("", 62905));
            if (EAN5) list.Add(StringTable.bfya("", 58415));
            if (GS1) list.Add(StringTable.bfya("", 63125));
            if (Codabar) list.Add(StringTable.bfya("", 60575));
            if (Trioptic) list.Add(StringTable.bfya("", 60262));
            if (PatchCode) list.Add(StringTable.bfya("", 59363));
            if (GS1DataBarOmnidirectional) list.Add(StringTable.bfya("", 58074));
            if (GS1DataBarExpanded) list.Add(StringTable.bfya("", 58778));
            if (GS1DataBarLimited) list.Add(StringTable.bfya("", 61084));
            if (GS1DataBarStacked) list.Add(StringTable.bfya("", 63386));
            if (GS1DataBarExpandedStacked) list.Add(StringTable.bfya("", 59233));

            if (PDF417) list.Add(StringTable.bfya("", 59125));
            if (DataMatrix) list.Add(StringTable.bfya("", 58804));
            if (DPMDataMatrix) list.Add(StringTable.bfya("", 59731));
            if (QRCode) list.Add(StringTable.bfya("", 63325));
            if (Aztec) list.Add(StringTable.bfya("", 60290));
            if (MaxiCode) list.Add(StringTable.bfya("", 63107));
            if (MICR) list.Add(StringTable.bfya("", 59311));

            if (IntelligentMail) list.Add(StringTable.bfya("", 61080));
            if (RoyalMail) list.Add(StringTable.bfya("", 63377));
            if (RoyalMailKIX) list.Add(StringTable.bfya("", 61709));
            if (AustralianPostCode) list.Add(StringTable.bfya("", 61922));
            if (CodablockF) list.Add(StringTable.bfya("", 57961));
            if (Code16K) list.Add(StringTable.bfya("", 61409));
            if (PostNet) list.Add(StringTable.bfya("", 62003));
            if (MicroPDF) list.Add(StringTable.bfya("", 63140));
            if (Code93) list.Add(StringTable.bfya("", 62758));
            if (MSI) list.Add(StringTable.bfya("", 60237));
            if (Pharmacode) list.Add(StringTable.bfya("", 60393));

            if (Segment) list.Add(StringTable.bfya("", 61053));
            if (Circle) list.Add(StringTable.bfya("", 58152));
            if (Oval) list.Add(StringTable.bfya("", 62305));
            if (Checkbox) list.Add(StringTable.bfya("", 61978));
            if (Rectangle) list.Add(StringTable.bfya("", 62069));
            if (HorizontalLine) list.Add(StringTable.bfya("", 62246));
            if (VerticalLine) list.Add(StringTable.bfya("", 62247));
            if (BorderedTable) list.Add(StringTable.bfya("", 59302));

            // When no checked flag is on, the result is the single word "None". FromString ignores
            // that word because no property has that name, so parsing it gives an empty selection.
            if (list.Count == 0) list.Add("None");

            // Entries are separated by a comma and a space, for example two entries A and B give
            // "A, B".
            return string.Join(", ", list.ToArray());
        }

        /// <summary>
        /// Adds an entry with the value true under the flag's name for each flag that is on. Flags
        /// that are off add nothing, so a consumer sees only the selected names, never false
        /// values. The method only calls Add on the collection it is given and never reassigns the
        /// ref parameter.
        /// </summary>
        internal void CollectSelectedFlags(ref ParameterCollection parameters)
        {
            if (EAN8) parameters.Add("EAN8", true);
            if (GTIN8) parameters.Add("GTIN8", true);
            if (EAN13) parameters.Add("EAN13", true);
            if (GTIN13) parameters.Add("GTIN13", true);
            if (UPCE) parameters.Add("UPCE", true);
            if (UPCA) parameters.Add("UPCA", true);
            if (GTIN12) parameters.Add("GTIN12", true);
            if (Interleaved2of5) parameters.Add("Interleaved2of5", true);
            if (CircularI2of5) parameters.Add("CircularI2of5", true);
            if (ITF14) parameters.Add("ITF14", true);
            if (GTIN14) parameters.Add("GTIN14", true);
            if (Code39) parameters.Add("Code39", true);
            if (Code39Extended) parameters.Add("Code39Extended", true);
            if (Code39Mod43) parameters.Add("Code39Mod43", true);
            if (Code39Mod43Extended) parameters.Add("Code39Mod43Extended", true);
            if (PZN) parameters.Add("PZN", true);
            if (UPU) parameters.Add("UPU", true);
            if (Code128) parameters.Add("Code128", true);
            if (EAN2) parameters.Add("EAN2", true);
            if (EAN5) parameters.Add("EAN5", true);
            if (GS1) parameters.Add("GS1", true);
            if (Codabar) parameters.Add("Codabar", true);
            if (Trioptic) parameters.Add("Trioptic", true);
            if (PatchCode) parameters.Add("Codabar", true);
            if (GS1DataBarOmnidirectional) parameters.Add("GS1DataBarOmnidirectional", true);
            if (GS1DataBarExpanded) parameters.Add("GS1DataBarExpanded", true);
            if (GS1DataBarLimited) parameters.Add("GS1DataBarLimited", true);
            if (GS1DataBarStacked) parameters.Add("GS1DataBarStacked", true);
            if (GS1DataBarExpandedStacked) parameters.Add("GS1DataBarExpandedStacked", true);

            if (PDF417) parameters.Add("PDF417", true);
            if (DataMatrix) parameters.Add("DataMatrix", true);
            if (DPMDataMatrix) parameters.Add("DPMDataMatrix", true);
            if (QRCode) parameters.Add("QRCode", true);
            if (Aztec) parameters.Add("Aztec", true);
            if (MaxiCode) parameters.Add("MaxiCode", true);
            if (MICR) parameters.Add("MICR", true);

            if (IntelligentMail) parameters.Add("IntelligentMail", true);
            if (RoyalMail) parameters.Add("RoyalMail", true);
            if (RoyalMailKIX) parameters.Add("RoyalMailKIX", true);
            if (AustralianPostCode) parameters.Add("AustralianPostCode", true);
            if (CodablockF) parameters.Add("CodablockF", true);
            if (Code16K) parameters.Add("Code16K", true);
            if (PostNet) parameters.Add("PostNet", true);
            if (MicroPDF) parameters.Add("MicroPDF", true);
            if (Code93) parameters.Add("Code93", true);
            if (MSI) parameters.Add("MSI", true);
            if (Pharmacode) parameters.Add("Pharmacode", true);

            if (Segment) parameters.Add("Segment", true);
            if (Circle) parameters.Add("Circle", true);
            if (Oval) parameters.Add("Oval", true);
            if (Checkbox) parameters.Add("Checkbox", true);
            if (Rectangle) parameters.Add("Rectangle", true);
            if (HorizontalLine) parameters.Add("HorizontalLine", true);
            if (VerticalLine) parameters.Add("VerticalLine", true);
            if (BorderedTable) parameters.Add("BorderedTable", true);
        }

        /// <summary>
        /// Builds a new selector from a list of property names. Each name that matches a property
        /// sets that property to true, and nothing is ever set to false here.
        /// </summary>
        public static BarcodeTypeSelector FromString(string s)
        {
            var result = new BarcodeTypeSelector();

            // A null or empty string skips parsing, so the result has every flag off.
            if (!string.IsNullOrEmpty(s))
            {
                // Commas and spaces both act as separators, and RemoveEmptyEntries drops the empty
                // piece between them. For example, "QRCode, PDF417" splits into "QRCode" and
                // "PDF417".
                string[] symbologies = s.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);

                // GetProperties returns the public properties, which include the group properties
                // All1D, All2D, AllOMRElements and All. A token such as "All1D" therefore runs
                // that group setter. Order then matters: "Circle, All" ends with Circle off,
                // because the All setter clears the OMR group, while "All, Circle" ends with
                // Circle on.
                Type type = result.GetType();
                PropertyInfo[] properties = type.GetProperties();

                foreach (var symbologyString in symbologies)
                {
                    foreach (var property in properties)
                    {
                        // The comparison ignores case under invariant rules, so "qrcode" matches
                        // QRCode. A token that matches no property is skipped without an error.
                        if (string.Equals(property.Name, symbologyString, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Writes true through the property's setter, so group properties apply
                            // their full setter logic. The break stops the search at the first
                            // matching property for this token.
                            property.SetValue(result, true, null);
                            break;
                        }
                    }
                }
            }

            // The selector is returned even when no token matched, in which case it holds exactly
            // the flags a new instance starts with.
            return result;

        }
        #endregion
    }
}
