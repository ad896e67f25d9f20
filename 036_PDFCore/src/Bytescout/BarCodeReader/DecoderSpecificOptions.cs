using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;

namespace Bytescout.BarCodeReader
{
    /// <summary>
    /// Decoder-specific options
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class DecoderSpecificOptions
    {
        #region Fields

        // DataMatrix-specific options

        /// <summary>
        /// Affects speed and quality
        /// Change the variable to set the value
        /// </summary>
        private double dataMatrix_MaxHoleSizeInsideLines = 11;

        /// <summary>
        /// Affects speed and quality
        /// Change the variable to set the value
        /// </summary>
        private double dataMatrix_MaxAllowedHoleBetweenLinesInLPattern = 0.15;

        /// <summary>
        /// Affects speed and quality
        /// Change the variable to set the value
        /// </summary>
        private int dataMatrix_LPatternDispersion;

        /// <summary>
        /// Affects speed and quality
        /// Change the variable to set the value
        /// </summary>
        private int dataMatrix_DepthOfAnalysis = Int32.MaxValue;
        #endregion

        #region Properties

        /// <summary>
        /// Parameter controlling the size of the hole that is permissible when scanning the L-pattern of DataMatrix
        /// The hole size defined as a percentage of the module size (bar size)
        /// </summary>
        /// <remarks>
        /// The default value is 11 (1100% of the bar's size), which means it is allowed to meet the hole that is 11 times the size of the module
        /// To speed up decoding, remove all possible blemishes and contaminants in the path of the DataMatrix barcode before giving image for decoding 
        /// </remarks>
        public double DataMatrix_MaxHoleSizeInsideLines
        {
            get { return dataMatrix_MaxHoleSizeInsideLines; }
            set { dataMatrix_MaxHoleSizeInsideLines = value; }
        }

        /// <summary>
        /// Parameter controlling the size of the hole when the sub-pixel L-style method is applied
        /// The hole size defined as a percentage of the module size (bar size).
        /// The larger changes (illumination and so on) in the image can be, the higher the value of this property should be set
        /// </summary>
        /// <remarks>
        /// The default value is 0.15 (that is, 15%), which means that it is allowed to meet the hole that is to 15% of the bar's size 
        /// </remarks>
        public double DataMatrix_MaxAllowedHoleBetweenLinesInLPattern
        {
            get { return dataMatrix_MaxAllowedHoleBetweenLinesInLPattern; }
            set { dataMatrix_MaxAllowedHoleBetweenLinesInLPattern = value; }
        }

        /// <summary>
        /// Parameter controlling how much "away" from the L-shaped search line, the search can deviate
        /// It can be important with non-confident symbols or barcodes having jagged, non-straight borders
        /// </summary>
        /// <remarks>
        /// The default value is 0
        /// </remarks>
        public int DataMatrix_LPatternDispersion
        {
            get { return dataMatrix_LPatternDispersion; }
            set { dataMatrix_LPatternDispersion = value; }
        }

        /// <summary>
        /// Parameter controlling the maximum number of attempts to read symbol along different paths
        /// </summary>
        /// <remarks>
        /// The default value of this property is Int32.MaxValue, which is the maximum possible int32 value
        /// Depth can be set to a smaller value to, solve the effect of hanging if any    
        /// </remarks>
        public int DataMatrix_DepthOfAnalysis
        {
            get { return dataMatrix_DepthOfAnalysis; }
            set { dataMatrix_DepthOfAnalysis = value; }
        }

        // Code128-specific options

        /// <summary>
        /// When set to TRUE, the reader allows Code128 barcodes that contain only Start_C Start, StopB(A) symbols, actually allows Code128 barcodes containing 0 data characters. Otherwise, such barcodes will be ignored, and will not be decoded by the program (the default behaviour)
        /// </summary>
        /// <remarks>
        /// By default Bytescout Barcode Reader does not accept Code128 barcodes consisting of Start, and Stop characters without any data symbols
        /// However, if the user sets Code128_AllowOneSymbolBarcodes to "True", the program will consider Start, Stop barcodes like "empty" Code128 barcodes, that is, barcodes containing no data symbols
        /// Partial support is available for Code128 barcodes having 0 data symbols, Code 128C and GS1-128 barcodes are not supported
        /// </remarks>
        public bool Code128_AllowOneSymbolBarcodes { get; set; }
        #endregion

        internal void BuildParameters(ref ParameterCollection profile)
        {
            #region DataMatrixOptions

            // DataMatrix_MaxHoleInsideLines
            if (DataMatrix_MaxHoleSizeInsideLines != 11)
                profile.Add("BarcodeReader_" + FieldsNames.DataMatrix_MaxHoleSizeInsideLines,
                    (FlagValue)DataMatrix_MaxHoleSizeInsideLines);

            // DataMatrix_MaxAllowedHoleBetweenLinesInLPattern
            if (DataMatrix_MaxAllowedHoleBetweenLinesInLPattern != 0.15)
                profile.Add("BarcodeReader_" + FieldsNames.DataMatrix_MaxAllowedHoleBetweenLinesInLPattern,
                    (FlagValue)DataMatrix_MaxAllowedHoleBetweenLinesInLPattern);

            // DataMatrix_LPatternDispersion
            if (DataMatrix_LPatternDispersion != 0)
                profile.Add("BarcodeReader_" + FieldsNames.DataMatrix_LPatternDispersion, (FlagValue)DataMatrix_LPatternDispersion);

            // DataMatrix_DepthOfAnalysis
            if (DataMatrix_DepthOfAnalysis != Int32.MaxValue)
                profile.Add("BarcodeReader_" + FieldsNames.DataMatrix_DepthOfAnalysis, (FlagValue)DataMatrix_DepthOfAnalysis);
            #endregion

            #region Code128Options

            // Code128_AllowOneSymbolBarcodes
            if (Code128_AllowOneSymbolBarcodes != false)
                profile.Add("BarcodeReader_" + FieldsNames.Code128_AllowOneSymbolBarcodes, (FlagValue)Code128_AllowOneSymbolBarcodes);
            #endregion
        }
    }
}
