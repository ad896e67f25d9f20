/*
 * Turns the form's current bar code settings into C# source text that reproduces them in code.
 * BuildSettingsReport reads the settings stored in MainProps and ExtraProps under the key
 * currentSymbology, plus a few form controls read directly, and writes one generated statement per
 * property into a StringBuilder. The syntaxCombo index picks the template: 0 emits a method that
 * configures a BarCode object and saves it to a file inside try/catch, and 1 emits a method that
 * hosts a BarCodeControl on a temporary form and saves a BMP from its Load event. Both templates
 * write the shared properties first, then the symbology-specific ones, then the value and the
 * optional structured-append lines, so the emitted statements always come out in that order.
 */
using System;
using System.Text;
using System.Drawing;

namespace Bytescout.BarCode
{
	public sealed partial class MainForm2 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Returns the generated source text, or an empty string when syntaxCombo has any index
		/// other than 0 or 1, including -1 when nothing is selected. Each call rebuilds the text
		/// from scratch out of the current form state.
		/// </summary>
		private string BuildSettingsReport()
		{
			// Each AppendLine adds Environment.NewLine after its argument, so every call below
			// yields exactly one line of emitted code, and an argument-less call yields a blank
			// line.
			StringBuilder sb = new StringBuilder();

			int selectedIndex = syntaxCombo.SelectedIndex;
			// Only the combo index chooses the template; the selected symbology affects which
			// lines appear inside it, not which template is used.
			switch (selectedIndex)
			{
				case 0:
					{
						// Both stores are indexed with the same currentSymbology key, so prop
						// holds the settings shared by all symbologies and extra holds the
						// symbology-only options for that same selection.
						MainProperties prop = MainProps[currentSymbology];
						SymbologyOptions extra = ExtraProps[currentSymbology];

						// The verbatim literals keep their tab characters as typed, so the
						// generated method's indentation comes from them: one tab directly in the
						// method, two inside the emitted try block.
						sb.AppendLine(@"public bool SaveBarCodeToFile(SymbologyType barCodeType, string fileName)");

						sb.AppendLine();
						sb.AppendLine(@"{");
						sb.AppendLine();
						sb.AppendLine(@"	try");
						sb.AppendLine(@"	{");

						sb.AppendLine(@"		BarCode barCode = new BarCode();");
						sb.AppendLine();

						// DescribeFlags supplies the text placed after "SymbologyType.", and this
						// method appends the ";" itself, giving a line of the form
						// "barCode.Symbology = SymbologyType.<text>;".
						sb.AppendLine(@"		barCode.Symbology = SymbologyType." + BarCodeFormatter.DescribeFlags(currentSymbology) + @";");
						sb.AppendLine();

						// BoolToDisplayText supplies the literal written for each bool setting in
						// this template.
						sb.AppendLine(@"		barCode.ShowCaption = " + BarCodeFormatter.BoolToDisplayText(prop.ShowCaption) + @";");
						// For symbologies where IsSpecialSymbology returns true, one extra
						// ShowSupplementaryCaption line is emitted, and it takes its value from
						// the same prop.ShowCaption flag as the line above.
						if (BarCodeFormatter.IsSpecialSymbology(currentSymbology))
						{
							sb.AppendLine(@"		barCode.ShowSupplementaryCaption = " + BarCodeFormatter.BoolToDisplayText(prop.ShowCaption) + @";");
						}
						sb.AppendLine(@"		barCode.CaptionPosition = CaptionPosition." + BarCodeFormatter.DescribeFlags(prop.CaptionPosition) + @";");
						sb.AppendLine(@"		barCode.CaptionAlignment = CaptionAlignment." + BarCodeFormatter.DescribeFlags(prop.CaptionAlignment) + @";");
						sb.AppendLine(@"		barCode.CaptionFont = " + BarCodeFormatter.FormatFontWithFlags(prop.CaptionFont) + @";");

						// The whole additional-caption block depends on the caption text being
						// non-null and non-empty; when it is skipped, the position, alignment and
						// font lines are skipped too, so the emitted code leaves those properties
						// at the BarCode defaults.
						if (!String.IsNullOrEmpty(prop.AdditionalCaption))
						{
							// The doubled quotes inside the verbatim literal come out as single
							// quotes, so the line reads "barCode.AdditionalCaption = @" followed
							// by a quote, the caption after ReplaceCodesToMacros, then a quote and
							// ";".
							sb.AppendLine(@"		barCode.AdditionalCaption = @""" + ReplaceCodesToMacros(prop.AdditionalCaption) + @""";");
							sb.AppendLine(@"		barCode.AdditionalCaptionPosition = CaptionPosition." + BarCodeFormatter.DescribeFlags(prop.AdditionalCaptionPosition) + @";");
							sb.AppendLine(@"		barCode.AdditionalCaptionAlignment = CaptionAlignment." + BarCodeFormatter.DescribeFlags(prop.AdditionalCaptionAlignment) + @";");
							sb.AppendLine(@"		barCode.AdditionalCaptionFont = " + BarCodeFormatter.FormatFontWithFlags(prop.AdditionalCaptionFont) + @";");
						}

						// The enum type is written fully qualified, so the emitted line compiles
						// without a using directive for System.Drawing.Drawing2D; the
						// RenderingHint line below does the same for System.Drawing.Text.
						sb.AppendLine(@"		barCode.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode." + BarCodeFormatter.DescribeFlags(prop.SmoothingMode) + @";");
						sb.AppendLine(@"		barCode.BackColor = " + BarCodeFormatter.ColorToString(prop.BackColor) + @";");
						sb.AppendLine(@"		barCode.ForeColor = " + BarCodeFormatter.ColorToString(prop.ForeColor) + @";");
						// Rotation comes from rotationCombo, not from prop: its SelectedIndex is
						// cast straight to RotationAngle, so index n becomes the member whose
						// numeric value is n, and the combo's item order must match the enum's
						// values.
						sb.AppendLine(@"		barCode.RotationAngle = RotationAngle." + BarCodeFormatter.DescribeFlags((RotationAngle)this.rotationCombo.SelectedIndex) + @";");
						sb.AppendLine(@"		barCode.Margins = " + BarCodeFormatter.MarginsToString(prop.Margins) + @";");
						// Numeric settings are concatenated through their default ToString with no
						// extra formatting, so the emitted literal is exactly that text.
						sb.AppendLine(@"		barCode.BarHeight = " + prop.BarHeight + @";");
						sb.AppendLine(@"		barCode.NarrowBarWidth = " + prop.NarrowBarWidth + @";");
						sb.AppendLine(@"		barCode.WideToNarrowRatio = " + prop.WideToNarrowRatio + @";");
						sb.AppendLine(@"		barCode.AddChecksum = " + BarCodeFormatter.BoolToDisplayText(prop.AddChecksum) + @";");
						sb.AppendLine(@"		barCode.AddChecksumToCaption = " + BarCodeFormatter.BoolToDisplayText(prop.AddChecksumToCaption) + @";");
						sb.AppendLine(@"		barCode.RenderingHint = System.Drawing.Text.TextRenderingHint." + BarCodeFormatter.DescribeFlags(prop.RenderingHint) + @";");
						sb.AppendLine(@"		barCode.DrawQuietZones = " + BarCodeFormatter.BoolToDisplayText(prop.DrawQuietZones) + @";");
						sb.AppendLine(@"		barCode.RoundDots = " + BarCodeFormatter.BoolToDisplayText(prop.RoundDots) + @";");

						// Each case writes only the ExtraProps fields that apply to that
						// symbology. Symbologies without a case here emit no extra lines, and
						// cases listed together, such as DataMatrix and GS1_DataMatrix, share one
						// set of lines.
						switch (currentSymbology)
						{
							case SymbologyType.Aztec:
								sb.AppendLine(@"		barCode.AztecErrorCorrectionLevel = AztecErrorCorrectionLevel." + BarCodeFormatter.DescribeFlags(extra.AztecErrorCorrectionLevel) + @";");
								sb.AppendLine(@"		barCode.AztecSymbolSize = " + extra.AztecSymbolSize + @";");
								// TextEncodingCodePage appears only in the Aztec, DataMatrix,
								// PDF417-family, QR Code and MaxiCode cases, and in each of them
								// it is the last line written.
								sb.AppendLine(@"		barCode.TextEncodingCodePage = " + extra.TextEncodingCodePage + @";");
								break;
							case SymbologyType.Code11:
								sb.AppendLine(@"		barCode.DrawIntercharacterGap = " + BarCodeFormatter.BoolToDisplayText(extra.DrawIntercharacterGap) + @";");
								break;
							case SymbologyType.Codabar:
								sb.AppendLine(@"		barCode.DrawIntercharacterGap = " + BarCodeFormatter.BoolToDisplayText(extra.DrawIntercharacterGap) + @";");
								sb.AppendLine(@"		barCode.ShowStartStop = " + BarCodeFormatter.BoolToDisplayText(extra.ShowStartStop) + @";");
								// Start and stop symbols are both described as
								// CodabarSpecialSymbol members, each taken from its own ExtraProps
								// field.
								sb.AppendLine(@"		barCode.CodabarStartSymbol = CodabarSpecialSymbol." + BarCodeFormatter.DescribeFlags(extra.CodabarStartSymbol) + @";");
								sb.AppendLine(@"		barCode.CodabarStopSymbol = CodabarSpecialSymbol." + BarCodeFormatter.DescribeFlags(extra.CodabarStopSymbol) + @";");
								sb.AppendLine(@"		barCode.CodabarChecksumAlgorithm = CodabarChecksumAlgorithm." + BarCodeFormatter.DescribeFlags(extra.CodabarChecksumAlgorithm) + @";");
								break;
							case SymbologyType.Code128:
								sb.AppendLine(@"		barCode.Code128Alphabet = Code128Alphabet." + BarCodeFormatter.DescribeFlags(extra.Code128Alphabet) + @";");
								break;
							case SymbologyType.Code39:
								sb.AppendLine(@"		barCode.DrawIntercharacterGap = " + BarCodeFormatter.BoolToDisplayText(extra.DrawIntercharacterGap) + @";");
								sb.AppendLine(@"		barCode.ShowStartStop = " + BarCodeFormatter.BoolToDisplayText(extra.ShowStartStop) + @";");
								break;
							case SymbologyType.Code93:
								sb.AppendLine(@"		barCode.ShowStartStop = " + BarCodeFormatter.BoolToDisplayText(extra.ShowStartStop) + @";");
								break;
							case SymbologyType.DataMatrix:
							case SymbologyType.GS1_DataMatrix:
								sb.AppendLine(@"		barCode.DataMatrixSize = DataMatrixSize." + BarCodeFormatter.DescribeFlags(extra.DataMatrixSize) + @";");
								sb.AppendLine(@"		barCode.DataMatrixCompactionMode = DataMatrixCompactionMode." + BarCodeFormatter.DescribeFlags(extra.DataMatrixCompactionMode) + @";");
								sb.AppendLine(@"		barCode.TextEncodingCodePage = " + extra.TextEncodingCodePage + @";");
								break;
							case SymbologyType.EAN13:
								// SupplementSpace is written for EAN13, ISBN and UPCA only; other
								// symbologies do not emit it even if a SupplementValue line
								// follows later.
								sb.AppendLine(@"		barCode.SupplementSpace = " + extra.SupplementSpace + @";");
								break;
							case SymbologyType.ISBN:
								sb.AppendLine(@"		barCode.SupplementSpace = " + extra.SupplementSpace + @";");
								sb.AppendLine(@"		barCode.ISBNAutoCaption = " + BarCodeFormatter.BoolToDisplayText(extra.ISBNAutoCaption) + @";");
								// The ISBN caption template is placed between @" and " exactly as
								// stored, without going through ReplaceCodesToMacros the way Value
								// and AdditionalCaption do.
								sb.AppendLine(@"		barCode.ISBNCaptionTemplate = @""" + extra.ISBNCaptionTemplate + @""";");
								break;
							case SymbologyType.MacroPDF417:
								// MacroPDF417 writes the same lines as the plain PDF417 group
								// below, plus the macro flag, file ID, segment index and
								// last-segment flag.
								sb.AppendLine(@"		barCode.PDF417CreateMacro = " + BarCodeFormatter.BoolToDisplayText(extra.PDF417CreateMacro) + @";");
								sb.AppendLine(@"		barCode.PDF417ErrorCorrectionLevel = PDF417ErrorCorrectionLevel." + BarCodeFormatter.DescribeFlags(extra.PDF417ErrorCorrectionLevel) + @";");
								sb.AppendLine(@"		barCode.PDF417CompactionMode = PDF417CompactionMode." + BarCodeFormatter.DescribeFlags(extra.PDF417CompactionMode) + @";");
								sb.AppendLine(@"		barCode.PDF417FileID = " + extra.PDF417FileID + @";");
								sb.AppendLine(@"		barCode.PDF417SegmentIndex = " + extra.PDF417SegmentIndex + @";");
								sb.AppendLine(@"		barCode.PDF417LastSegment = " + BarCodeFormatter.BoolToDisplayText(extra.PDF417LastSegment) + @";");
								sb.AppendLine(@"		barCode.PDF417UseManualSize = " + BarCodeFormatter.BoolToDisplayText(extra.PDF417UseManualSize) + @";");

								// Column and row counts are written only when manual sizing is on;
								// otherwise the emitted code carries the manual-size flag but sets
								// no counts.
								if (extra.PDF417UseManualSize)
								{
									sb.AppendLine(@"		barCode.PDF417ColumnCount = " + extra.PDF417ColumnCount + @";");
									sb.AppendLine(@"		barCode.PDF417RowCount = " + extra.PDF417RowCount + @";");
								}

								sb.AppendLine(@"		barCode.TextEncodingCodePage = " + extra.TextEncodingCodePage + @";");
								break;
							case SymbologyType.PDF417:
							// PDF417, its truncated form and MicroPDF417 share these lines, so a
							// change here affects all three.
							case SymbologyType.PDF417Truncated:
							case SymbologyType.MicroPDF417:
								sb.AppendLine(@"		barCode.PDF417ErrorCorrectionLevel = PDF417ErrorCorrectionLevel." + BarCodeFormatter.DescribeFlags(extra.PDF417ErrorCorrectionLevel) + @";");
								sb.AppendLine(@"		barCode.PDF417CompactionMode = PDF417CompactionMode." + BarCodeFormatter.DescribeFlags(extra.PDF417CompactionMode) + @";");
								sb.AppendLine(@"		barCode.PDF417UseManualSize = " + BarCodeFormatter.BoolToDisplayText(extra.PDF417UseManualSize) + @";");

								if (extra.PDF417UseManualSize)
								{
									sb.AppendLine(@"		barCode.PDF417ColumnCount = " + extra.PDF417ColumnCount + @";");
									sb.AppendLine(@"		barCode.PDF417RowCount = " + extra.PDF417RowCount + @";");
								}
								sb.AppendLine(@"		barCode.TextEncodingCodePage = " + extra.TextEncodingCodePage + @";");
								break;
							case SymbologyType.Numly:
								sb.AppendLine(@"		barCode.DrawIntercharacterGap = " + BarCodeFormatter.BoolToDisplayText(extra.DrawIntercharacterGap) + @";");
								break;
							case SymbologyType.PZN:
								sb.AppendLine(@"		barCode.DrawIntercharacterGap = " + BarCodeFormatter.BoolToDisplayText(extra.DrawIntercharacterGap) + @";");
								sb.AppendLine(@"		barCode.PZNType = PZNType." + BarCodeFormatter.DescribeFlags(extra.PZNType) + @";");
								break;
							case SymbologyType.QRCode:
							case SymbologyType.GS1_QRCode:
								sb.AppendLine(@"		barCode.QREncodeHint = QREncodeHint." + BarCodeFormatter.DescribeFlags(extra.QREncodeHint) + @";");
								sb.AppendLine(@"		barCode.QRErrorCorrectionLevel = QRErrorCorrectionLevel." + BarCodeFormatter.DescribeFlags(extra.QRErrorCorrectionLevel) + @";");
								sb.AppendLine(@"		barCode.QRVersion = " + extra.QRVersion + @";");
								sb.AppendLine(@"		barCode.TextEncodingCodePage = " + extra.TextEncodingCodePage + @";");
								break;
							case SymbologyType.UPCA:
								sb.AppendLine(@"		barCode.SupplementSpace = " + extra.SupplementSpace + @";");
								break;
							case SymbologyType.GS1_DataBar_Expanded_Stacked:
								sb.AppendLine(@"		barCode.GS1ExpandedStackedSegmentsNumber = " + extra.GS1ExpandedStackedSegmentsNumber + @";");
								break;
							case SymbologyType.MaxiCode:
								sb.AppendLine(@"		barCode.MaxiCodeEnableCustomWidth = " + BarCodeFormatter.BoolToDisplayText(extra.MaxiCodeEnableCustomWidth) + @";");
								// MaxiCodeMode is appended through its own ToString with no type
								// prefix, unlike the enum-valued lines that go through
								// DescribeFlags.
								sb.AppendLine(@"		barCode.MaxiCodeMode = " + extra.MaxiCodeMode + @";");
								sb.AppendLine(@"		barCode.TextEncodingCodePage = " + extra.TextEncodingCodePage + @";");
								break;
							case SymbologyType.MSI:
								sb.AppendLine(@"		barCode.MSIChecksumAlgorithm = MSIChecksumAlgorithm." + BarCodeFormatter.DescribeFlags(extra.MSIChecksumAlgorithm) + @";");
								break;
							case SymbologyType.Telepen:
								sb.AppendLine(@"		barCode.TelepenAlphabet = TelepenAlphabet." + BarCodeFormatter.DescribeFlags(extra.TelepenAlphabet) + @";");
								break;
							case SymbologyType.ITF14:
							// ITF14 and GTIN14 share the bearer-bar setting.
							case SymbologyType.GTIN14:
								sb.AppendLine(@"		barCode.OnlyHorizontalBearerBar = " + BarCodeFormatter.BoolToDisplayText(extra.OnlyHorizontalBearerBar) + @";");
								break;
						}

						// Value is always emitted after every property line, even when it is
						// empty, and it goes through ReplaceCodesToMacros before being wrapped in
						// @" and ".
						sb.AppendLine(@"		barCode.Value = @""" + ReplaceCodesToMacros(prop.Value) + @""";");

						// SupplementValue is emitted only when it is non-empty, and it is inserted
						// as stored, without ReplaceCodesToMacros.
						if (!String.IsNullOrEmpty(prop.SupplementValue))
						{
							sb.AppendLine(@"		barCode.SupplementValue = @""" + prop.SupplementValue + @""";");
						}

						// The structured-append lines depend on customSizeCheckBox and take their
						// values straight from form controls: the number from dpiComboBox's text,
						// the last flag from preserveMinSizeCheck, and the info arguments from
						// widthTextBox, heightTextBox and unitCombo.
						if (this.customSizeCheckBox.Checked)
						{
							// The combo text is inserted unchanged as the right-hand side, so
							// whatever text it holds becomes the emitted expression.
							sb.AppendLine(@"		barCode.StructuredAppendNumber = " + this.dpiComboBox.Text + @";");
							sb.AppendLine(@"		barCode.StructuredAppendLast = " + BarCodeFormatter.BoolToDisplayText(this.preserveMinSizeCheck.Checked) + @";");
							// Placeholder {2} is used twice, so the unitCombo item's text names
							// the member for both enums. With width text A, height text B and item
							// X, the line reads SetStructuredAppendInfo(@"A", @"B",
							// MacroCharacters.X, MacroCharactersAppendMode.X); a null SelectedItem
							// formats as empty text.
							sb.AppendLine(String.Format(@"		barCode.SetStructuredAppendInfo(@""{0}"", @""{1}"", MacroCharacters.{2}, MacroCharactersAppendMode.{2});", this.widthTextBox.Text, this.heightTextBox.Text, this.unitCombo.SelectedItem));
						}

						// The closing part of the template saves to fileName and returns true,
						// while the emitted catch turns any exception into false, so callers of
						// the generated method see only a bool.
						sb.AppendLine();
						sb.AppendLine(@"		barCode.SaveImage(fileName);");
						sb.AppendLine(@"		return true;");

						sb.AppendLine(@"	}");
						sb.AppendLine(@"	catch");
						sb.AppendLine(@"	{");
						sb.AppendLine(@"		return false;");
						sb.AppendLine(@"	}");
						sb.AppendLine();
						sb.AppendLine(@"}");

						// The trailing blank line separates this method from anything appended
						// after the report.
						sb.AppendLine();
					}
					break;
				// This template renders through a BarCodeControl on a temporary Form instead of a
				// BarCode object. It follows case 0's property order but uses the Alt helper
				// variants and single-tab indentation, because there is no try block.
				case 1:
					{
						MainProperties prop = MainProps[currentSymbology];
						SymbologyOptions extra = ExtraProps[currentSymbology];

						sb.AppendLine(@"private bool ExportToBmpDialog(SymbologyType barCodeType, string fileName)");

						sb.AppendLine();
						sb.AppendLine(@"{");
						sb.AppendLine();

						// The form is created before the control so the control can be added to it
						// once all of its properties are set.
						sb.AppendLine(@"	System.Windows.Forms.Form form = new System.Windows.Forms.Form();");
						sb.AppendLine(@"	BarCodeControl barCode = new BarCodeControl();");
						sb.AppendLine();

						// In this branch the Alt helpers (DescribeFlagsAlt, BoolToAltDisplayText,
						// FormatFontWithFlagsAlt, MarginsToAltString) supply the right-hand sides,
						// and nothing is appended after their results, whereas the string-literal
						// lines such as AdditionalCaption still add ";" here.
						sb.AppendLine(@"	barCode.Symbology = SymbologyType." + BarCodeFormatter.DescribeFlagsAlt(currentSymbology));
						sb.AppendLine();

						sb.AppendLine(@"	barCode.ShowCaption = " + BarCodeFormatter.BoolToAltDisplayText(prop.ShowCaption));
						if (BarCodeFormatter.IsSpecialSymbology(currentSymbology))
						{
							sb.AppendLine(@"	barCode.ShowSupplementaryCaption = " + BarCodeFormatter.BoolToAltDisplayText(prop.ShowCaption));
						}

						sb.AppendLine(@"	barCode.CaptionPosition = CaptionPosition." + BarCodeFormatter.DescribeFlagsAlt(prop.CaptionPosition));
						sb.AppendLine(@"	barCode.CaptionAlignment = CaptionAlignment." + BarCodeFormatter.DescribeFlagsAlt(prop.CaptionAlignment));
						sb.AppendLine(@"	barCode.CaptionFont = " + BarCodeFormatter.FormatFontWithFlagsAlt(prop.CaptionFont));

						if (!String.IsNullOrEmpty(prop.AdditionalCaption))
						{
							sb.AppendLine(@"	barCode.AdditionalCaption = @""" + ReplaceCodesToMacros(prop.AdditionalCaption) + @""";");
							sb.AppendLine(@"	barCode.AdditionalCaptionPosition = CaptionPosition." + BarCodeFormatter.DescribeFlagsAlt(prop.AdditionalCaptionPosition));
							sb.AppendLine(@"	barCode.AdditionalCaptionAlignment = CaptionAlignment." + BarCodeFormatter.DescribeFlagsAlt(prop.AdditionalCaptionAlignment));
							sb.AppendLine(@"	barCode.AdditionalCaptionFont = " + BarCodeFormatter.FormatFontWithFlagsAlt(prop.AdditionalCaptionFont));
						}

						sb.AppendLine(@"	barCode.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode." + BarCodeFormatter.DescribeFlagsAlt(prop.SmoothingMode));
						// The colours reuse the same ColorToString helper as case 0, here with
						// nothing appended after it.
						sb.AppendLine(@"	barCode.BackColor = " + BarCodeFormatter.ColorToString(prop.BackColor));
						sb.AppendLine(@"	barCode.ForeColor = " + BarCodeFormatter.ColorToString(prop.ForeColor));
						// As in case 0, the combo index is cast straight to RotationAngle, so the
						// item order must line up with the enum values.
						sb.AppendLine(@"	barCode.RotationAngle = RotationAngle." + BarCodeFormatter.DescribeFlagsAlt((RotationAngle)this.rotationCombo.SelectedIndex));
						sb.AppendLine(@"	barCode.Margins = " + BarCodeFormatter.MarginsToAltString(prop.Margins));
						// Numeric values in this branch are written through default ToString with
						// nothing after them.
						sb.AppendLine(@"	barCode.BarHeight = " + prop.BarHeight);
						sb.AppendLine(@"	barCode.NarrowBarWidth = " + prop.NarrowBarWidth);
						sb.AppendLine(@"	barCode.WideToNarrowRatio = " + prop.WideToNarrowRatio);
						sb.AppendLine(@"	barCode.AddChecksum = " + BarCodeFormatter.BoolToAltDisplayText(prop.AddChecksum));
						sb.AppendLine(@"	barCode.AddChecksumToCaption = " + BarCodeFormatter.BoolToAltDisplayText(prop.AddChecksumToCaption));
						sb.AppendLine(@"	barCode.RenderingHint = System.Drawing.Text.TextRenderingHint." + BarCodeFormatter.DescribeFlagsAlt(prop.RenderingHint));
						sb.AppendLine(@"	barCode.DrawQuietZones = " + BarCodeFormatter.BoolToAltDisplayText(prop.DrawQuietZones));
						sb.AppendLine(@"	barCode.RoundDots = " + BarCodeFormatter.BoolToAltDisplayText(prop.RoundDots));

						// The cases are the same as in case 0, so a symbology added in one switch
						// needs the matching case in the other for both templates to agree.
						switch (currentSymbology)
						{
							case SymbologyType.Aztec:
								sb.AppendLine(@"	barCode.AztecErrorCorrectionLevel = AztecErrorCorrectionLevel." + BarCodeFormatter.DescribeFlagsAlt(extra.AztecErrorCorrectionLevel));
								sb.AppendLine(@"	barCode.AztecSymbolSize = " + extra.AztecSymbolSize);
								// Putting Environment.NewLine inside the AppendLine argument
								// leaves an empty line after the code-page statement; every
								// TextEncodingCodePage line in this branch does this, while case 0
								// does not.
								sb.AppendLine(@"	barCode.TextEncodingCodePage = " + extra.TextEncodingCodePage + @";" + Environment.NewLine);
								break;
							case SymbologyType.Code11:
								sb.AppendLine(@"	barCode.DrawIntercharacterGap = " + BarCodeFormatter.BoolToAltDisplayText(extra.DrawIntercharacterGap));
								break;
							case SymbologyType.Codabar:
								sb.AppendLine(@"	barCode.DrawIntercharacterGap = " + BarCodeFormatter.BoolToAltDisplayText(extra.DrawIntercharacterGap));
								sb.AppendLine(@"	barCode.ShowStartStop = " + BarCodeFormatter.BoolToAltDisplayText(extra.ShowStartStop));
								sb.AppendLine(@"	barCode.CodabarStartSymbol = CodabarSpecialSymbol." + BarCodeFormatter.DescribeFlagsAlt(extra.CodabarStartSymbol));
								sb.AppendLine(@"	barCode.CodabarStopSymbol = CodabarSpecialSymbol." + BarCodeFormatter.DescribeFlagsAlt(extra.CodabarStopSymbol));
								sb.AppendLine(@"	barCode.CodabarChecksumAlgorithm = CodabarChecksumAlgorithm." + BarCodeFormatter.DescribeFlagsAlt(extra.CodabarChecksumAlgorithm));
								break;
							case SymbologyType.Code128:
								sb.AppendLine(@"	barCode.Code128Alphabet = Code128Alphabet." + BarCodeFormatter.DescribeFlagsAlt(extra.Code128Alphabet));
								break;
							case SymbologyType.Code39:
								sb.AppendLine(@"	barCode.DrawIntercharacterGap = " + BarCodeFormatter.BoolToAltDisplayText(extra.DrawIntercharacterGap));
								sb.AppendLine(@"	barCode.ShowStartStop = " + BarCodeFormatter.BoolToAltDisplayText(extra.ShowStartStop));
								break;
							case SymbologyType.Code93:
								sb.AppendLine(@"	barCode.ShowStartStop = " + BarCodeFormatter.BoolToAltDisplayText(extra.ShowStartStop));
								break;
							case SymbologyType.DataMatrix:
							case SymbologyType.GS1_DataMatrix:
								sb.AppendLine(@"	barCode.DataMatrixSize = DataMatrixSize." + BarCodeFormatter.DescribeFlagsAlt(extra.DataMatrixSize));
								sb.AppendLine(@"	barCode.DataMatrixCompactionMode = DataMatrixCompactionMode." + BarCodeFormatter.DescribeFlagsAlt(extra.DataMatrixCompactionMode));
								sb.AppendLine(@"	barCode.TextEncodingCodePage = " + extra.TextEncodingCodePage + @";" + Environment.NewLine);
								break;
							case SymbologyType.EAN13:
								sb.AppendLine(@"	barCode.SupplementSpace = " + extra.SupplementSpace);
								break;
							case SymbologyType.ISBN:
								sb.AppendLine(@"	barCode.SupplementSpace = " + extra.SupplementSpace);
								sb.AppendLine(@"	barCode.ISBNAutoCaption = " + BarCodeFormatter.BoolToAltDisplayText(extra.ISBNAutoCaption));
								sb.AppendLine(@"	barCode.ISBNCaptionTemplate = @""" + extra.ISBNCaptionTemplate + @""";");
								break;
							case SymbologyType.MacroPDF417:
								sb.AppendLine(@"	barCode.PDF417CreateMacro = " + BarCodeFormatter.BoolToAltDisplayText(extra.PDF417CreateMacro));
								sb.AppendLine(@"	barCode.PDF417ErrorCorrectionLevel = PDF417ErrorCorrectionLevel." + BarCodeFormatter.DescribeFlagsAlt(extra.PDF417ErrorCorrectionLevel));
								sb.AppendLine(@"	barCode.PDF417CompactionMode = PDF417CompactionMode." + BarCodeFormatter.DescribeFlagsAlt(extra.PDF417CompactionMode));
								sb.AppendLine(@"	barCode.PDF417FileID = " + extra.PDF417FileID);
								sb.AppendLine(@"	barCode.PDF417SegmentIndex = " + extra.PDF417SegmentIndex);
								sb.AppendLine(@"	barCode.PDF417LastSegment = " + BarCodeFormatter.BoolToAltDisplayText(extra.PDF417LastSegment));
								sb.AppendLine(@"	barCode.PDF417UseManualSize = " + BarCodeFormatter.BoolToAltDisplayText(extra.PDF417UseManualSize));

								// As in case 0, the row and column counts appear only when manual
								// sizing is enabled.
								if (extra.PDF417UseManualSize)
								{
									sb.AppendLine(@"	barCode.PDF417ColumnCount = " + extra.PDF417ColumnCount);
									sb.AppendLine(@"	barCode.PDF417RowCount = " + extra.PDF417RowCount);
								}

								sb.AppendLine(@"	barCode.TextEncodingCodePage = " + extra.TextEncodingCodePage + @";" + Environment.NewLine);
								break;
							case SymbologyType.PDF417:
							case SymbologyType.PDF417Truncated:
							case SymbologyType.MicroPDF417:
								sb.AppendLine(@"	barCode.PDF417ErrorCorrectionLevel = PDF417ErrorCorrectionLevel." + BarCodeFormatter.DescribeFlagsAlt(extra.PDF417ErrorCorrectionLevel));
								sb.AppendLine(@"	barCode.PDF417CompactionMode = PDF417CompactionMode." + BarCodeFormatter.DescribeFlagsAlt(extra.PDF417CompactionMode));
								sb.AppendLine(@"	barCode.PDF417UseManualSize = " + BarCodeFormatter.BoolToAltDisplayText(extra.PDF417UseManualSize));

								if (extra.PDF417UseManualSize)
								{
									sb.AppendLine(@"	barCode.PDF417ColumnCount = " + extra.PDF417ColumnCount);
									sb.AppendLine(@"	barCode.PDF417RowCount = " + extra.PDF417RowCount);
								}
								sb.AppendLine(@"	barCode.TextEncodingCodePage = " + extra.TextEncodingCodePage + @";" + Environment.NewLine);
								break;
							case SymbologyType.Numly:
								sb.AppendLine(@"	barCode.DrawIntercharacterGap = " + BarCodeFormatter.BoolToAltDisplayText(extra.DrawIntercharacterGap));
								break;
							case SymbologyType.PZN:
								sb.AppendLine(@"	barCode.DrawIntercharacterGap = " + BarCodeFormatter.BoolToAltDisplayText(extra.DrawIntercharacterGap));
								sb.AppendLine(@"	barCode.PZNType = PZNType." + BarCodeFormatter.DescribeFlagsAlt(extra.PZNType));
								break;
							case SymbologyType.QRCode:
							case SymbologyType.GS1_QRCode:
								sb.AppendLine(@"	barCode.QREncodeHint = QREncodeHint." + BarCodeFormatter.DescribeFlagsAlt(extra.QREncodeHint));
								sb.AppendLine(@"	barCode.QRErrorCorrectionLevel = QRErrorCorrectionLevel." + BarCodeFormatter.DescribeFlagsAlt(extra.QRErrorCorrectionLevel));
								sb.AppendLine(@"	barCode.QRVersion = " + extra.QRVersion);
								sb.AppendLine(@"	barCode.TextEncodingCodePage = " + extra.TextEncodingCodePage + @";" + Environment.NewLine);
								break;
							case SymbologyType.UPCA:
								sb.AppendLine(@"	barCode.SupplementSpace = " + extra.SupplementSpace);
								break;
							case SymbologyType.GS1_DataBar_Expanded_Stacked:
								sb.AppendLine(@"	barCode.GS1ExpandedStackedSegmentsNumber = " + extra.GS1ExpandedStackedSegmentsNumber);
								break;
							case SymbologyType.MaxiCode:
								sb.AppendLine(@"	barCode.MaxiCodeEnableCustomWidth = " + BarCodeFormatter.BoolToAltDisplayText(extra.MaxiCodeEnableCustomWidth));
								sb.AppendLine(@"	barCode.MaxiCodeMode = " + extra.MaxiCodeMode);
								sb.AppendLine(@"	barCode.TextEncodingCodePage = " + extra.TextEncodingCodePage + @";" + Environment.NewLine);
								break;
							case SymbologyType.MSI:
								sb.AppendLine(@"	barCode.MSIChecksumAlgorithm = MSIChecksumAlgorithm." + BarCodeFormatter.DescribeFlagsAlt(extra.MSIChecksumAlgorithm));
								break;
							case SymbologyType.Telepen:
								sb.AppendLine(@"	barCode.TelepenAlphabet = TelepenAlphabet." + BarCodeFormatter.DescribeFlagsAlt(extra.TelepenAlphabet));
								break;
							case SymbologyType.ITF14:
							case SymbologyType.GTIN14:
								sb.AppendLine(@"	barCode.OnlyHorizontalBearerBar = " + BarCodeFormatter.BoolToAltDisplayText(extra.OnlyHorizontalBearerBar));
								break;
						}

						// Value is again always emitted last among the settings and passes through
						// ReplaceCodesToMacros.
						sb.AppendLine(@"	barCode.Value = @""" + ReplaceCodesToMacros(prop.Value) + @""";");

						if (!String.IsNullOrEmpty(prop.SupplementValue))
						{
							sb.AppendLine(@"	barCode.SupplementValue = @""" + prop.SupplementValue + @""";");
						}

						// The structured-append lines in this branch keep two tabs of indentation
						// even though the rest of the emitted method uses one.
						if (this.customSizeCheckBox.Checked)
						{
							sb.AppendLine(@"		barCode.StructuredAppendNumber = " + this.dpiComboBox.Text);
							sb.AppendLine(@"		barCode.StructuredAppendLast = " + BarCodeFormatter.BoolToAltDisplayText(this.preserveMinSizeCheck.Checked));
							sb.AppendLine(String.Format(@"		barCode.SetStructuredAppendInfo(@""{0}"", @""{1}"", MacroCharacters.{2}, MacroCharactersAppendMode.{2});", this.widthTextBox.Text, this.heightTextBox.Text, this.unitCombo.SelectedItem));
						}

						// After the settings comes the hosting sequence: add the control, size and
						// style the form, attach a Load handler, then show the form modally.
						sb.AppendLine();
						sb.AppendLine(@"	form.Controls.Add(barCode);");
						// The emitted width is the bar code width. The height is the bar code
						// height plus the part of the control outside the bar code area; for
						// example, BarCodeHeight 100, Size.Height 150 and BarCodeAreaHeight 120
						// give 100 + 150 - 120 = 130.
						sb.AppendLine(@"	form.Size = new System.Drawing.Size(barCode.BarCodeWidth, barCode.BarCodeHeight + barCode.Size.Height - barCode.BarCodeAreaHeight);");
						sb.AppendLine(@"	form.Text = ""Bar Code Image"";");
						sb.AppendLine(@"	form.BackColor = System.Drawing.Color.White;");
						sb.AppendLine(@"	form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;");
						sb.AppendLine(@"	form.ControlBox = false;");
						// The handler is attached before ShowDialog, so it runs when the dialog
						// first loads. It takes the rendered image, saves it as BMP to fileName
						// and closes the form, which lets ShowDialog return so the method reaches
						// its return statement.
						sb.AppendLine(@"	form.Load += delegate(object send, System.EventArgs eve)");
						sb.AppendLine(@"	{");
						sb.AppendLine(@"		Image img = barCode.GetBarCodeImage();");
						sb.AppendLine(@"		img.Save(fileName, System.Drawing.Imaging.ImageFormat.Bmp);");
						sb.AppendLine(@"		form.Close();");
						sb.AppendLine(@"	};");
						// The emitted method has no try/catch, so its only return statement gives
						// true, and an exception raised while saving propagates to the caller.
						sb.AppendLine(@"	form.ShowDialog();");
						sb.AppendLine(@"	return true;");
						sb.AppendLine();
						sb.AppendLine(@"}");
						sb.AppendLine();
					}
					break;
				// Any other index, including -1, yields an empty string without touching MainProps
				// or ExtraProps.
				default:
					return "";
			}
			// Both templates fall through to here, so the result is the whole accumulated text,
			// ending with a trailing blank line.
			return sb.ToString();
		}
	}
}
