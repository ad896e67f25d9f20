using System;
using Bytescout.BarCodeReader;

namespace Bytescout.BarCodeReader
{
	/// <summary>
	/// Symbology utility methods.
	/// </summary>
	public static class SymbologyUtils
	{
		/// <summary>
		/// Check if specified symbology is 1D barcode symbology.
		/// </summary>
		/// <param name="symbologyType">Symbology type.</param>
		/// <returns><see langword="True"/> if specified symbology is 1D barcode symbology or <see langword="false"/> otherwise.</returns>
		public static bool Is1DSymbology(SymbologyType symbologyType)
		{
			// Membership is an explicit list, so a new linear symbology type returns false here
			// until it is added; every value not listed, including 2D and OMR kinds, yields false.
			return symbologyType == SymbologyType.EAN13 ||
				symbologyType == SymbologyType.GTIN8 ||
				symbologyType == SymbologyType.EAN8 ||
				symbologyType == SymbologyType.GTIN13 ||
				symbologyType == SymbologyType.UPCE ||
				symbologyType == SymbologyType.UPCA ||
				symbologyType == SymbologyType.GTIN12 ||
				symbologyType == SymbologyType.I2of5 ||
				symbologyType == SymbologyType.CircularI2of5 ||
				symbologyType == SymbologyType.ITF14 ||
				symbologyType == SymbologyType.GTIN14 ||
				symbologyType == SymbologyType.Code39 ||
				symbologyType == SymbologyType.Code39Ext ||
				symbologyType == SymbologyType.Code39Mod43 ||
				symbologyType == SymbologyType.Code39Mod43Ext ||
				symbologyType == SymbologyType.PZN ||
				symbologyType == SymbologyType.UPU ||
				symbologyType == SymbologyType.Code128 ||
				symbologyType == SymbologyType.EAN2 ||
				symbologyType == SymbologyType.EAN5 ||
				symbologyType == SymbologyType.GS1 ||
				symbologyType == SymbologyType.Codabar ||
				symbologyType == SymbologyType.TriopticCode39 ||
				symbologyType == SymbologyType.PatchCode ||
				symbologyType == SymbologyType.PostNet ||
				symbologyType == SymbologyType.Code93 ||
				symbologyType == SymbologyType.GS1DataBarOmnidirectional ||
				symbologyType == SymbologyType.GS1DataBarExpanded ||
				symbologyType == SymbologyType.GS1DataBarLimited ||
				symbologyType == SymbologyType.GS1DataBarStacked ||
				symbologyType == SymbologyType.MSI ||
				symbologyType == SymbologyType.GS1DataBarExpandedStacked ||
				symbologyType == SymbologyType.IntelligentMail ||
				symbologyType == SymbologyType.RoyalMail || 
				symbologyType == SymbologyType.Pharmacode ||
				symbologyType == SymbologyType.RoyalMailKIX ||
				symbologyType == SymbologyType.AustralianPostCode;
		}

#if READER_ENGINE
		/// <summary>
		/// Classifies a recognizer by its exact runtime type, not by inheritance, so a subclass of
		/// any listed type returns false.
		/// </summary>
		internal static bool Is1DElementType(Type symbologyProcessorType)
		{
			// Equality on Type objects matches only these exact classes; a null argument compares
			// unequal to each and returns false.
			return symbologyProcessorType == typeof(Barcode1DItem01) ||
				symbologyProcessorType == typeof(Barcode1DItem02) ||
				symbologyProcessorType == typeof(Barcode1DItem03) ||
				symbologyProcessorType == typeof(Barcode1DItem04) ||
				symbologyProcessorType == typeof(Barcode1DItem05) ||
				symbologyProcessorType == typeof(Barcode1DItem06) ||
				symbologyProcessorType == typeof(Barcode1DItem07) ||
				symbologyProcessorType == typeof(Barcode1DItem08) ||
				symbologyProcessorType == typeof(Barcode1DItem09) ||
				symbologyProcessorType == typeof(Barcode1DItem10) ||
				symbologyProcessorType == typeof(Barcode1DItem11) ||
				symbologyProcessorType == typeof(Barcode1DItem12) ||
				symbologyProcessorType == typeof(Barcode1DItem13) ||
				symbologyProcessorType == typeof(Barcode1DItem14) ||
				symbologyProcessorType == typeof(StitchPlanner) ||
				symbologyProcessorType == typeof(BlockPairScanner) ||
				symbologyProcessorType == typeof(Barcode1DItem17) ||
				symbologyProcessorType == typeof(PairCodeScanner) ||
				symbologyProcessorType == typeof(StatefulPairScanner) ||
				symbologyProcessorType == typeof(Barcode1DItem20) ||
				symbologyProcessorType == typeof(Barcode1DItem21) ||
				symbologyProcessorType == typeof(Barcode1DItem22) ||
				symbologyProcessorType == typeof(Barcode1DItem23) ||
				symbologyProcessorType == typeof(Barcode1DItem24) ||
				symbologyProcessorType == typeof(Barcode1DItem25) ||
				symbologyProcessorType == typeof(Barcode1DItem26) ||
				symbologyProcessorType == typeof(Barcode1DItem27) ||
				symbologyProcessorType == typeof(Barcode1DItem28);
		}
#endif

		/// <summary>
		/// Check if specified symbology is 2D barcode symbology.
		/// </summary>
		/// <param name="symbologyType">Symbology type.</param>
		/// <returns><see langword="True"/> if specified symbology is 2D barcode symbology or <see langword="false"/> otherwise.</returns>
		public static bool Is2DSymbology(SymbologyType symbologyType)
		{
			// Kept separate from the linear list; a value missing from both lists counts as
			// neither linear nor two-dimensional.
			return
				symbologyType == SymbologyType.PDF417 ||
				symbologyType == SymbologyType.DataMatrix ||
				symbologyType == SymbologyType.DotCode ||
				symbologyType == SymbologyType.MICR ||
				symbologyType == SymbologyType.CodablockF ||
				symbologyType == SymbologyType.QRCode ||
				symbologyType == SymbologyType.Aztec ||
				symbologyType == SymbologyType.MaxiCode ||
				symbologyType == SymbologyType.Code16K ||
				symbologyType == SymbologyType.MicroPDF;
		}

#if READER_ENGINE
		/// <summary>
		/// Exact type match only; derived recognizer classes are not counted as two-dimensional
		/// recognizers.
		/// </summary>
		internal static bool Is2DElementType(Type symbologyProcessorType)
		{
			// Adding a two-dimensional recognizer class requires listing it here, or checks on its
			// type will report false.
			return
				symbologyProcessorType == typeof(StrokeRecognizer) ||
				symbologyProcessorType == typeof(AztecReader) ||
				symbologyProcessorType == typeof(ContourTracer) ||
				symbologyProcessorType == typeof(AztecCodeRenderer) ||
				symbologyProcessorType == typeof(Barcode2DItem05) ||
				symbologyProcessorType == typeof(Barcode2DItem06) ||
				symbologyProcessorType == typeof(Barcode2DItem07) ||
				symbologyProcessorType == typeof(Barcode2DItem08) ||
				symbologyProcessorType == typeof(Barcode2DItem09);
		}
#endif

		/// <summary>
		/// Check if specified symbology is OMR symbology.
		/// </summary>
		/// <param name="symbologyType">Symbology type.</param>
		/// <returns><see langword="True"/> if specified symbology is OMR symbology or <see langword="false"/> otherwise.</returns>
		public static bool IsOMRSymbology(SymbologyType symbologyType)
		{
			// Optical-mark kinds are shapes and fields rather than encoded codes, so none of these
			// values appears in the linear or two-dimensional lists.
			return
				symbologyType == SymbologyType.Circle ||
				symbologyType == SymbologyType.Oval ||
				symbologyType == SymbologyType.Square ||
				symbologyType == SymbologyType.HorizontalLine ||
				symbologyType == SymbologyType.VerticalLine ||
				symbologyType == SymbologyType.Checkbox ||
				symbologyType == SymbologyType.UnderlinedField ||
				symbologyType == SymbologyType.Table;
		}

#if READER_ENGINE
		/// <summary>
		/// Exact type match, as in the other recognizer checks; a null type returns false.
		/// </summary>
		internal static bool IsOMRElementType(Type symbologyProcessorType)
		{
			return
				symbologyProcessorType == typeof(ProjectedShapeDetector) ||
				symbologyProcessorType == typeof(OmrItem02) ||
				symbologyProcessorType == typeof(OmrItem03) ||
				symbologyProcessorType == typeof(ParallelShapeDetector) ||
				symbologyProcessorType == typeof(PrimaryRegionDetector) ||
				symbologyProcessorType == typeof(SecondaryRegionDetector) ||
				symbologyProcessorType == typeof(OmrItem07);
		}
#endif
	}
}
