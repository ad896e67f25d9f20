/*
 * Connects the barcode settings panel to per-symbology settings held in MainProps and ExtraProps,
 * both keyed by the current symbology. Each control handler writes its value into the current
 * symbology's entry and calls UpdatePreview, which builds a Barcode through GetBarcode and shows
 * its image unless preview is suspended. RefreshSettingsView copies the stored settings back into
 * the controls, with the handlers detached so that filling controls neither writes back nor
 * redraws. Selecting a symbology refreshes the controls, swaps in a matching extra-options frame
 * and redraws once. The same Barcode setup also serves saving the preview, minimal-size queries
 * and the text shown in the code editor.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using System.IO;


namespace Bytescout.BarCode
{
	/// <summary>
	/// This form used for setting of barcode properties and generating the barcode
	/// </summary>
	public sealed partial class MainForm2 : Form
	{
		#region Config

		/// <summary>
		/// Copies the current symbology's stored settings into the controls and enables only the
		/// controls that apply to it. The change handlers are detached first and reattached at the
		/// end, because assigning Checked, Text, Value or SelectedIndex raises those events, and
		/// each handler would otherwise write half-filled controls back into MainProps and rebuild
		/// the preview. Removing a handler that is not attached does nothing, so this pairing also
		/// keeps each handler attached once.
		/// </summary>
		private void RefreshSettingsView()
		{
			this.symbologyList.SelectedIndexChanged -= new EventHandler(this.OnSymbologySelected);

			this.valueTextBox.Validated -= new EventHandler(this.OnValueValidated);

			this.showCaptionCheck.CheckedChanged -= new EventHandler(this.OnShowCaptionChanged);
			this.captionPositionCombo.SelectedIndexChanged -= new EventHandler(this.OnCaptionPositionChanged);

			this.additionalCaptionTextBox.Validated -= new EventHandler(this.OnAdditionalCaptionValidated);
			this.encodingCombo.Validated -= new EventHandler(this.OnEncodingValidated);
			this.additionalCaptionPositionCombo.SelectedIndexChanged -= new EventHandler(this.OnAdditionalCaptionPositionChanged);

			this.addChecksumCheck.CheckedChanged -= new EventHandler(this.OnAddChecksumChanged);
			this.checksumInCaptionCheck.CheckedChanged -= new EventHandler(this.OnAddChecksumToCaptionChanged);

            this.leftMarginTextBox.Validated -= new EventHandler(OnLeftMarginValidated);
            this.topMarginTextBox.Validated -= new EventHandler(OnTopMarginValidated);
            this.rightMarginTextBox.Validated -= new EventHandler(OnRightMarginValidated);
            this.bottomMarginTextBox.Validated -= new EventHandler(OnBottomMarginValidated);

			this.quietZonesCheck.CheckedChanged -= new EventHandler(OnDrawQuietZonesChanged);

			this.barHeightNumeric.ValueChanged -= new EventHandler(OnBarHeightChanged);
			this.narrowBarWidthNumeric.ValueChanged -= new EventHandler(OnNarrowBarWidthChanged);
			this.wideToNarrowNumeric.ValueChanged -= new EventHandler(OnWideToNarrowRatioChanged);

            this.backColorSwatch.ForeColorChanged -= new EventHandler(OnBackColorChanged);
            this.foreColorSwatch.ForeColorChanged -= new EventHandler(OnForeColorChanged);
            this.captionSample.FontChanged -= new EventHandler(OnCaptionFontChanged);
            this.additionalCaptionSample.FontChanged -= new EventHandler(this.OnAdditionalCaptionFontChanged);

            this.smoothingModeCombo.SelectedIndexChanged -= new EventHandler(this.OnSmoothingModeChanged);
            this.renderingHintCombo.SelectedIndexChanged -= new EventHandler(OnRenderingHintChanged);
            
            this.captionAlignmentCombo.SelectedIndexChanged -= new EventHandler(OnCaptionAlignmentChanged);
            this.additionalCaptionAlignmentCombo.SelectedIndexChanged -= new EventHandler(OnAdditionalCaptionAlignmentChanged);

			this.dpiComboBox.SelectedIndexChanged -= new EventHandler(OnResolutionChanged);
			this.dpiComboBox.Validated -= new EventHandler(OnResolutionValidated);

			this.marginsCheck.CheckedChanged -= new EventHandler(this.OnMarginsCheckedChanged);
			this.roundDotsCheck.CheckedChanged -= new EventHandler(this.OnRoundDotsChanged);

            // The controls below are filled from this entry, and the handlers later write into the
            // same entry for the same symbology.
            MainProperties mprops = MainProps[this.currentSymbology];

			// Stored values hold codes, while the text box shows them as macros. OnValueValidated
			// converts the text back with ReplaceMacrosToCodes when it is committed.
			this.valueTextBox.Text = ReplaceCodesToMacros(mprops.Value);
			// Return and Tab are typed into the value only for 2D symbologies, so multi-line
			// values can be entered there. For other symbologies these keys keep their usual
			// dialog meaning.
			this.valueTextBox.AcceptsReturn = Barcode.Is2DSymblogy(this.currentSymbology);
			this.valueTextBox.AcceptsTab = Barcode.Is2DSymblogy(this.currentSymbology);

			this.showCaptionCheck.Checked = mprops.ShowCaption;
			// The index is cast straight to and from CaptionPosition, so the combo items must be
			// in the same order as the enum values.
			this.captionPositionCombo.SelectedIndex = (int)mprops.CaptionPosition;

			this.additionalCaptionTextBox.Text = ReplaceCodesToMacros(mprops.AdditionalCaption);

			this.additionalCaptionPositionCombo.SelectedIndex = (int)mprops.AdditionalCaptionPosition;

			this.addChecksumCheck.Checked = mprops.AddChecksum;
			this.checksumInCaptionCheck.Checked = mprops.AddChecksumToCaption;

			this.leftMarginTextBox.Text = mprops.Margins.Left.ToString(CultureInfo.InvariantCulture);
			this.topMarginTextBox.Text = mprops.Margins.Top.ToString(CultureInfo.InvariantCulture);
			this.rightMarginTextBox.Text = mprops.Margins.Right.ToString(CultureInfo.InvariantCulture);
			this.bottomMarginTextBox.Text = mprops.Margins.Bottom.ToString(CultureInfo.InvariantCulture);

            this.quietZonesCheck.Checked = mprops.DrawQuietZones;

			this.barHeightNumeric.Value = mprops.BarHeight;
			this.narrowBarWidthNumeric.Value = mprops.NarrowBarWidth;
			this.wideToNarrowNumeric.Value = mprops.WideToNarrowRatio;

            this.backColorSwatch.ForeColor = mprops.BackColor;
            this.foreColorSwatch.ForeColor = mprops.ForeColor;

            this.captionSample.Font = mprops.CaptionFont;
            this.additionalCaptionSample.Font = mprops.AdditionalCaptionFont;

			// These two combos are set here by item but read back by index in
			// OnRenderingHintChanged and OnSmoothingModeChanged. Their items must therefore be the
			// enum values in ascending order from zero.
			this.renderingHintCombo.SelectedItem = mprops.RenderingHint;
			this.smoothingModeCombo.SelectedItem = mprops.SmoothingMode;

			this.captionAlignmentCombo.SelectedIndex = (int)mprops.CaptionAlignment;
			this.additionalCaptionAlignmentCombo.SelectedIndex = (int)mprops.AdditionalCaptionAlignment;

			// The margins box is checked only when all four margins are non-zero. For example,
			// margins 10, 10, 10, 0 leave it unchecked, and the step below then disables all four
			// margin boxes.
			this.marginsCheck.Checked = mprops.Margins.Left != 0 && mprops.Margins.Top != 0 && mprops.Margins.Right != 0 && mprops.Margins.Bottom != 0;

			this.roundDotsCheck.Checked = mprops.RoundDots;

			// The checksum option is offered only for Codabar, Code39, I2of5 and RoyalMail. The
			// caption-checksum box depends on the stored AddChecksum flag, not on this enabled
			// state.
			this.addChecksumCheck.Enabled =
				(this.currentSymbology == SymbologyType.Codabar || this.currentSymbology == SymbologyType.Code39 ||
				this.currentSymbology == SymbologyType.I2of5 || this.currentSymbology == SymbologyType.RoyalMail);
			this.checksumInCaptionCheck.Enabled = mprops.AddChecksum;

			this.wideToNarrowNumeric.Enabled =
				(this.currentSymbology == SymbologyType.Code39 || this.currentSymbology == SymbologyType.Codabar ||
				this.currentSymbology == SymbologyType.DeutschePostIdentcode || this.currentSymbology == SymbologyType.DeutschePostLeitcode ||
				this.currentSymbology == SymbologyType.I2of5 || this.currentSymbology == SymbologyType.ITF14 ||
				this.currentSymbology == SymbologyType.Numly || this.currentSymbology == SymbologyType.OpticalProduct ||
				this.currentSymbology == SymbologyType.Planet || this.currentSymbology == SymbologyType.Postnet ||
				this.currentSymbology == SymbologyType.PZN || this.currentSymbology == SymbologyType.USPSSackLabel ||
				this.currentSymbology == SymbologyType.USPSTrayLabel);

			// The four margin boxes follow the margins check box that was just computed from the
			// stored margins.
			bool props = this.marginsCheck.Checked;
			this.leftMarginTextBox.Enabled = this.topMarginTextBox.Enabled =
				this.rightMarginTextBox.Enabled = this.bottomMarginTextBox.Enabled = props;

			// The label text comes from a fresh Barcode, because only the symbology's restriction
			// description is needed here.
			this.valueRestrictionsLabel.Text = new Barcode().GetValueRestrictions(this.currentSymbology);

			// The encoding choice is available only for the listed 2D symbologies. The stored
			// encoding is still selected below for every symbology.
			this.encodingCombo.Enabled = 
				(this.currentSymbology == SymbologyType.Aztec || this.currentSymbology == SymbologyType.QRCode ||
				this.currentSymbology == SymbologyType.PDF417 || this.currentSymbology == SymbologyType.PDF417Truncated ||
				this.currentSymbology == SymbologyType.DataMatrix || this.currentSymbology == SymbologyType.MacroPDF417 ||
				this.currentSymbology == SymbologyType.MaxiCode || this.currentSymbology == SymbologyType.MicroPDF417);

			this.roundDotsCheck.Enabled =
				(this.currentSymbology == SymbologyType.Aztec || this.currentSymbology == SymbologyType.DataMatrix ||
				this.currentSymbology == SymbologyType.GS1_DataMatrix || this.currentSymbology == SymbologyType.QRCode ||
				this.currentSymbology == SymbologyType.GS1_QRCode);

			SymbologyOptions other = ExtraProps[this.currentSymbology];

			// The combo is matched by the encoding's WebName, which is the same string
			// OnEncodingValidated later passes to Encoding.GetEncoding.
			this.encodingCombo.SelectedItem = other.Encoding.WebName;

			// This must reattach exactly the handlers detached at the top. A handler added here
			// without a matching removal there would be attached twice after the next refresh and
			// run twice per change.
			this.symbologyList.SelectedIndexChanged += new EventHandler(this.OnSymbologySelected);

			this.valueTextBox.Validated += new EventHandler(this.OnValueValidated);

			this.showCaptionCheck.CheckedChanged += new EventHandler(this.OnShowCaptionChanged);
			this.captionPositionCombo.SelectedIndexChanged += new EventHandler(this.OnCaptionPositionChanged);

			this.additionalCaptionTextBox.Validated += new EventHandler(this.OnAdditionalCaptionValidated);
			this.encodingCombo.Validated += new EventHandler(this.OnEncodingValidated);
			this.additionalCaptionPositionCombo.SelectedIndexChanged += new EventHandler(this.OnAdditionalCaptionPositionChanged);

			this.addChecksumCheck.CheckedChanged += new EventHandler(this.OnAddChecksumChanged);
			this.checksumInCaptionCheck.CheckedChanged += new EventHandler(this.OnAddChecksumToCaptionChanged);

            this.leftMarginTextBox.Validated += new EventHandler(OnLeftMarginValidated);
            this.topMarginTextBox.Validated += new EventHandler(OnTopMarginValidated);
            this.rightMarginTextBox.Validated += new EventHandler(OnRightMarginValidated);
            this.bottomMarginTextBox.Validated += new EventHandler(OnBottomMarginValidated);

			this.quietZonesCheck.CheckedChanged += new EventHandler(OnDrawQuietZonesChanged);

			this.barHeightNumeric.ValueChanged += new EventHandler(OnBarHeightChanged);
			this.narrowBarWidthNumeric.ValueChanged += new EventHandler(OnNarrowBarWidthChanged);
			this.wideToNarrowNumeric.ValueChanged += new EventHandler(OnWideToNarrowRatioChanged);

            this.backColorSwatch.ForeColorChanged += new EventHandler(OnBackColorChanged);
            this.foreColorSwatch.ForeColorChanged += new EventHandler(OnForeColorChanged);
            this.captionSample.FontChanged += new EventHandler(OnCaptionFontChanged);
            this.additionalCaptionSample.FontChanged += new EventHandler(this.OnAdditionalCaptionFontChanged);

            this.smoothingModeCombo.SelectedIndexChanged += new EventHandler(this.OnSmoothingModeChanged);
            this.renderingHintCombo.SelectedIndexChanged += new EventHandler(OnRenderingHintChanged);
            
            this.captionAlignmentCombo.SelectedIndexChanged += new EventHandler(OnCaptionAlignmentChanged);
            this.additionalCaptionAlignmentCombo.SelectedIndexChanged += new EventHandler(OnAdditionalCaptionAlignmentChanged);

			this.dpiComboBox.SelectedIndexChanged += new EventHandler(OnResolutionChanged);
			this.dpiComboBox.Validated += new EventHandler(OnResolutionValidated);

			this.marginsCheck.CheckedChanged += new EventHandler(this.OnMarginsCheckedChanged);
			this.roundDotsCheck.CheckedChanged += new EventHandler(this.OnRoundDotsChanged);
		}

		/// <summary>
		/// Commits the value text once the box has been validated on leaving it. Macros in the text
		/// are turned into codes before storing, and then the preview is redrawn.
		/// </summary>
		private void OnValueValidated(object sender, EventArgs e)
		{
			MainProps[this.currentSymbology].Value = ReplaceMacrosToCodes(this.valueTextBox.Text);
			this.UpdatePreview();
		}

        /// <summary>
        /// Ctrl+Enter commits the value without leaving the box. Plain Enter is not handled here,
        /// so for 2D symbologies it still inserts a line break.
        /// </summary>
        private void OnValueKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && e.Control)
            {
                // Marking the key as handled and suppressed stops Ctrl+Enter from also typing a
                // line break into the box.
                e.Handled = true;
                e.SuppressKeyPress = true;

                MainProps[this.currentSymbology].Value = ReplaceMacrosToCodes(this.valueTextBox.Text);
                this.UpdatePreview();
            }
        }

		private void OnShowCaptionChanged(object sender, EventArgs e)
		{
			MainProps[this.currentSymbology].ShowCaption = this.showCaptionCheck.Checked;
			this.UpdatePreview();
		}

		private void OnCaptionPositionChanged(object sender, EventArgs e)
		{
			MainProps[this.currentSymbology].CaptionPosition = (CaptionPosition)this.captionPositionCombo.SelectedIndex;
			this.UpdatePreview();
		}

		private void OnAdditionalCaptionValidated(object sender, EventArgs e)
		{
			MainProps[this.currentSymbology].AdditionalCaption = ReplaceMacrosToCodes(this.additionalCaptionTextBox.Text);
			this.UpdatePreview();
		}

		/// <summary>
		/// Plain Enter with no modifier commits the additional caption, and the key press is
		/// suppressed so nothing is typed into the box.
		/// </summary>
		private void OnAdditionalCaptionKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				e.Handled = true;
				e.SuppressKeyPress = true;

				MainProps[this.currentSymbology].AdditionalCaption = ReplaceMacrosToCodes(this.additionalCaptionTextBox.Text);
				this.UpdatePreview();
			}
		}

		private void OnEncodingValidated(object sender, EventArgs e)
        {
            // The selected item is an encoding name of the kind written by RefreshSettingsView.
            // GetEncoding turns it back into an Encoding, which is stored in the symbology's extra
            // options.
            ExtraProps[this.currentSymbology].Encoding = System.Text.Encoding.GetEncoding(this.encodingCombo.SelectedItem.ToString());
			
			this.UpdatePreview();
		}

		private void OnAdditionalCaptionPositionChanged(object sender, EventArgs e)
		{
			MainProps[this.currentSymbology].AdditionalCaptionPosition = (CaptionPosition)this.additionalCaptionPositionCombo.SelectedIndex;
			this.UpdatePreview();
		}

		/// <summary>
		/// Stores the checksum flag and enables the caption-checksum box only while a checksum is
		/// added. Unchecking disables that box but leaves its stored AddChecksumToCaption value
		/// unchanged.
		/// </summary>
		private void OnAddChecksumChanged(object sender, EventArgs e)
		{
			MainProperties p = MainProps[this.currentSymbology];

            bool addChecksum = this.addChecksumCheck.Checked;
			p.AddChecksum = addChecksum;
            this.checksumInCaptionCheck.Enabled = this.addChecksumCheck.Checked;

			this.UpdatePreview();
		}

		/// <summary>
		/// Showing the checksum in the caption needs a checksum, so checking this box also checks
		/// addChecksumCheck. That assignment raises OnAddChecksumChanged, which stores AddChecksum
		/// and redraws, and this method then redraws once more.
		/// </summary>
		private void OnAddChecksumToCaptionChanged(object sender, EventArgs e)
		{
			MainProperties p = MainProps[this.currentSymbology];

            bool addChecksumToCaption = this.checksumInCaptionCheck.Checked;
			p.AddChecksumToCaption = addChecksumToCaption;
			if (this.checksumInCaptionCheck.Checked)
				this.addChecksumCheck.Checked = true;

			this.UpdatePreview();
		}

		/// <summary>
		/// Text that does not parse as an integer, such as "5.5" or an empty box, is ignored. The
		/// stored margin and the preview stay as they were, while the box keeps the typed text. The
		/// other three margin handlers follow the same rule.
		/// </summary>
		private void OnLeftMarginValidated(object sender, EventArgs e)
		{
			int i;
            bool parsed = int.TryParse(this.leftMarginTextBox.Text, out i);
			if (parsed)
			{
				MainProps[this.currentSymbology].Margins.Left = i;
				this.UpdatePreview();
			}
		}

		private void OnTopMarginValidated(object sender, EventArgs e)
		{
			int i;
            bool parsed = int.TryParse(this.topMarginTextBox.Text, out i);
			if (parsed)
			{
				MainProps[this.currentSymbology].Margins.Top = i;
				this.UpdatePreview();
			}
		}

		private void OnRightMarginValidated(object sender, EventArgs e)
		{
			int i;
            bool parsed = int.TryParse(this.rightMarginTextBox.Text, out i);
			if (parsed)
			{
				MainProps[this.currentSymbology].Margins.Right = i;
				this.UpdatePreview();
			}
		}

		private void OnBottomMarginValidated(object sender, EventArgs e)
		{
			int i;
            bool parsed = int.TryParse(this.bottomMarginTextBox.Text, out i);
			if (parsed)
			{
				MainProps[this.currentSymbology].Margins.Bottom = i;
				this.UpdatePreview();
			}
		}

		private void OnDrawQuietZonesChanged(object sender, EventArgs e)
		{
			MainProps[this.currentSymbology].DrawQuietZones = this.quietZonesCheck.Checked;
			this.UpdatePreview();
		}

		private void OnBarHeightChanged(object sender, EventArgs e)
		{
			// Casting the decimal truncates, so 2.9 would be stored as 2. The narrow bar width and
			// ratio handlers below do the same.
			MainProps[this.currentSymbology].BarHeight = (int)this.barHeightNumeric.Value;
			this.UpdatePreview();
		}

		private void OnNarrowBarWidthChanged(object sender, EventArgs e)
		{
			MainProps[this.currentSymbology].NarrowBarWidth = (int)this.narrowBarWidthNumeric.Value;
			this.UpdatePreview();
		}

		private void OnWideToNarrowRatioChanged(object sender, EventArgs e)
		{
			MainProps[this.currentSymbology].WideToNarrowRatio = (int)this.wideToNarrowNumeric.Value;
			this.UpdatePreview();
		}

		/// <summary>
		/// Both colour swatches carry their colour in ForeColor, so the background colour is also
		/// read from the swatch's ForeColor.
		/// </summary>
		private void OnBackColorChanged(object sender, EventArgs e)
		{
			MainProps[this.currentSymbology].BackColor = this.backColorSwatch.ForeColor;
			this.UpdatePreview();
		}

		private void OnForeColorChanged(object sender, EventArgs e)
		{
			MainProps[this.currentSymbology].ForeColor = this.foreColorSwatch.ForeColor;
			this.UpdatePreview();
		}

		/// <summary>
		/// The font is taken from the sample label, whose FontChanged event drives this handler.
		/// </summary>
		private void OnCaptionFontChanged(object sender, EventArgs e)
		{
			MainProps[this.currentSymbology].CaptionFont = this.captionSample.Font;
			this.UpdatePreview();
		}

		private void OnAdditionalCaptionFontChanged(object sender, EventArgs e)
		{
			MainProps[this.currentSymbology].AdditionalCaptionFont = this.additionalCaptionSample.Font;
			this.UpdatePreview();
		}

		private void OnSmoothingModeChanged(object sender, EventArgs e)
		{
			// The index is cast to SmoothingMode, so index 0 becomes SmoothingMode.Default and the
			// combo order must follow the enum.
			MainProps[this.currentSymbology].SmoothingMode = (SmoothingMode)this.smoothingModeCombo.SelectedIndex;
			this.UpdatePreview();
		}

		private void OnRenderingHintChanged(object sender, EventArgs e)
		{
			// Index 0 becomes TextRenderingHint.SystemDefault, so the combo order must follow that
			// enum.
			MainProps[this.currentSymbology].RenderingHint = (TextRenderingHint)this.renderingHintCombo.SelectedIndex;
			this.UpdatePreview();
		}

		private void OnCaptionAlignmentChanged(object sender, EventArgs e)
		{
			// The index is cast to CaptionAlignment, so the combo order must match that enum, as
			// for the additional caption below.
			MainProps[this.currentSymbology].CaptionAlignment = (CaptionAlignment)this.captionAlignmentCombo.SelectedIndex;
			this.UpdatePreview();
		}

		private void OnAdditionalCaptionAlignmentChanged(object sender, EventArgs e)
		{
			MainProps[this.currentSymbology].AdditionalCaptionAlignment = (CaptionAlignment)this.additionalCaptionAlignmentCombo.SelectedIndex;
			this.UpdatePreview();
		}
		#endregion

		#region Export

		/// <summary>
		/// Create the barcode from data
		/// </summary>
		/// <returns></returns>
		public Barcode GetBarcode()
		{
			// Every call builds a new Barcode from the current symbology's stored entries. Callers
			// such as BuildPreviewImage and CalculateMinimalSize then set angle, resolution or
			// size on the returned object.
			MainProperties mprops = MainProps[this.currentSymbology];

			Barcode barcode = new Barcode
								  {
									  RegistrationName = StringDecoder.Decode("", 60829),
									  RegistrationKey = StringDecoder.Decode("", 59615),

									  Symbology = this.currentSymbology,

									  DrawCaption = mprops.ShowCaption,
									  DrawCaptionFor2DBarcodes = mprops.ShowCaption,

									  CaptionPosition = mprops.CaptionPosition,
									  CaptionAlignment = mprops.CaptionAlignment,
									  CaptionFont = mprops.CaptionFont,

									  AdditionalCaption = ReplaceMacrosToCodes(mprops.AdditionalCaption),
									  AdditionalCaptionPosition = mprops.AdditionalCaptionPosition,
									  AdditionalCaptionAlignment = mprops.AdditionalCaptionAlignment,
									  AdditionalCaptionFont = mprops.AdditionalCaptionFont,

									  DrawQuietZones = mprops.DrawQuietZones,

									  BackColor = mprops.BackColor,
                                    
                                    ForeColor = mprops.ForeColor,


									  Margins = mprops.Margins,

									  BarHeight = mprops.BarHeight,
									  NarrowBarWidth = mprops.NarrowBarWidth,
									  WideToNarrowRatio = mprops.WideToNarrowRatio,

									  AddChecksum = mprops.AddChecksum,
									  AddChecksumToCaption = mprops.AddChecksumToCaption,
									  Options = ExtraProps[currentSymbology],
                                    
                                    Value = ReplaceMacrosToCodes(mprops.Value),
                                    SupplementValue = mprops.SupplementValue
								  };
			if (mprops.CaptionFont != null)
				barcode.CaptionFont = mprops.CaptionFont;
			if (mprops.AdditionalCaptionFont != null)
				barcode.AdditionalCaptionFont = mprops.AdditionalCaptionFont;
			barcode.RenderingHint = mprops.RenderingHint;
			barcode.SmoothingMode = mprops.SmoothingMode;
			barcode.RoundDots = mprops.RoundDots;

			return barcode;
		}

		/// <summary>
		/// Builds the image for the preview panel. When custom size is checked and both width and
		/// height parse as floats, the barcode is fitted into that size in the chosen unit at the
		/// chosen DPI; otherwise it keeps the size its settings give it. A failure inside GetImage
		/// yields null, while a failure before that point propagates to UpdatePreview.
		/// </summary>
		private Image BuildPreviewImage()
		{
			Barcode barcode = this.GetBarcode();
			barcode.Angle = (RotationAngle)this.rotationCombo.SelectedIndex;

			float width, height;
			if (this.customSizeCheckBox.Checked &&
				float.TryParse(this.widthTextBox.Text, out width) && float.TryParse(this.heightTextBox.Text, out height))
			{
				// SelectedItem is cast directly to UnitOfMeasure, so the unit combo's items must
				// be UnitOfMeasure values.
				UnitOfMeasure unit = (UnitOfMeasure)this.unitCombo.SelectedItem;

				// Both resolutions take the DPI text. int.Parse throws on text that is not an
				// integer, and that exception is not caught in this method.
				barcode.ResolutionX = barcode.ResolutionY = int.Parse(this.dpiComboBox.Text);
				barcode.PreserveMinReadableSize = this.preserveMinSizeCheck.Checked;
				barcode.FitInto(width, height, unit);
			}

			// Only rendering is guarded here. Any exception it throws becomes a null image, which
			// clears the preview without showing a message.
			try
			{
				return barcode.GetImage();
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Create the image from the data
		/// </summary>
		public Image GetImage(Barcode barcode)
		{
			// Applies the same rotation and custom-size steps as BuildPreviewImage to a barcode
			// supplied by the caller, changing that object. It returns the rendered image, or null
			// if rendering throws.
			barcode.Angle = (RotationAngle)this.rotationCombo.SelectedIndex;

			float width, height;
			if (this.customSizeCheckBox.Checked &&
				float.TryParse(this.widthTextBox.Text, out width) && float.TryParse(this.heightTextBox.Text, out height))
			{
				UnitOfMeasure unit = (UnitOfMeasure)this.unitCombo.SelectedItem;

				barcode.ResolutionX = barcode.ResolutionY = int.Parse(this.dpiComboBox.Text);
				barcode.PreserveMinReadableSize = this.preserveMinSizeCheck.Checked;
				barcode.FitInto(width, height, unit);
			}

            try
			{
				return barcode.GetImage();
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Measures the current settings at the given resolution in the requested unit. It uses a
		/// fresh barcode from GetBarcode, so the preview's rotation and fitting do not affect the
		/// result.
		/// </summary>
		private SizeF CalculateMinimalSize(int resolution, UnitOfMeasure unit)
		{
			Barcode barcode = GetBarcode();
			barcode.ResolutionX = barcode.ResolutionY = resolution;
			return barcode.GetMinimalSize(unit);
		}

		/// <summary>
		/// Returns this form's horizontal DPI truncated to an int. The using block disposes the
		/// Graphics object after it is read.
		/// </summary>
		private int GetScreenDpi()
		{
			using (Graphics tgc = this.CreateGraphics())
				return (int)tgc.DpiX;
		}
		#endregion


		/// <summary>
		/// Update barcode preview
		/// </summary>
		public void UpdatePreview()
		{
			// Skipped while preview is suspended, as during OnSymbologySelected, which redraws
			// once after resuming.
			if (this.IsPreviewSuspended())
			{
				return;
			}

			// The image stays null when building throws. After the message, the panel is cleared
			// rather than left showing an image from earlier settings.
			Image image = null;
			try
			{
				image = this.BuildPreviewImage();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}

			this.previewPanel.Image = image;
		}
					
		#region Symbology Settings
		/// <summary>
		/// Switches the editor to the symbology picked in the list. It reloads the controls,
		/// replaces the extra-options frame with one for the new symbology, and then redraws once.
		/// </summary>
		private void OnSymbologySelected(object sender, EventArgs e)
		{
			// Suspending keeps control changes made during the refresh from rebuilding the
			// preview. The finally block resumes preview even if the refresh throws.
			this.SuspendPreview();
			try
			{
				this.currentSymbology = ((SymbologyItem)this.symbologyList.SelectedItem).Symbology;
				this.RefreshSettingsView();
			}
			finally
			{
				this.ResumePreview();
			}

			// Picks the options frame for the symbology. The EAN13, ISBN and UPCA frames also
			// receive the main settings, ITF14 and GTIN14 share one frame type, and any other
			// symbology gets an empty frame.
			BaseExtraPropsFrame p = null;

			switch (this.currentSymbology)
			{
				case SymbologyType.Aztec:
					p = new ExtraPropsAztec(ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.Bookland:
					p = new ExtraPropsBookland(ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.Codabar:
					p = new ExtraPropsCodabar(ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.Code128:
					p = new ExtraPropsCode128(ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.Code39:
					p = new ExtraPropsCode39(ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.Code93:
					p = new ExtraPropsCode93(ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.DataMatrix:
					p = new ExtraPropsDataMatrix(ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.GS1_DataMatrix:
					p = new ExtraPropsGS1DataMatrix(ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.EAN13:
					p = new ExtraPropsEAN13(MainProps[this.currentSymbology], ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.ISBN:
					p = new ExtraPropsISBN(MainProps[this.currentSymbology], ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.MacroPDF417:
					p = new ExtraPropsMacroPDF417(ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.MicroPDF417:
					p = new ExtraPropsMicroPDF417(ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.Numly:
					p = new ExtraPropsNumly(ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.PDF417:
					p = new ExtraPropsPDF417(ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.PDF417Truncated:
					p = new ExtraPropsPDF417Truncated(ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.PZN:
					p = new ExtraPropsPZN(ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.QRCode:
					p = new ExtraPropsQRCode(ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.GS1_QRCode:
					p = new ExtraPropsGS1QRCode(ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.UPCA:
					p = new ExtraPropsUPCA(MainProps[this.currentSymbology], ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.GS1_DataBar_Expanded_Stacked:
					p = new ExtraPropsGS1StackedExpanded(ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.MaxiCode:
					p = new ExtraPropsMaxiCode(ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.MSI:
					p = new ExtraPropsMSI(ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.Telepen:
					p = new ExtraPropsTelepen(ExtraProps[this.currentSymbology]);
					break;
				case SymbologyType.ITF14:
				case SymbologyType.GTIN14:
					p = new ExtraPropsITF14(ExtraProps[this.currentSymbology]);
					break;
				default:
					p = new ExtraPropsEmpty();
					break;
			}

			// The new frame is added before the old one is removed, so when a previous frame
			// exists it is still at index 0.
			p.Dock = DockStyle.Fill;
			p.Changed += new EventHandler(this.OnExtraPropsChanged);
			this.extraPropsPanel.Controls.Add(p);

			// Removes the previous frame, detaches this form's handler and disposes it, leaving
			// only the new frame. The cast assumes the panel holds only options frames.
			if (this.extraPropsPanel.Controls.Count > 1)
			{
				BaseExtraPropsFrame c = (BaseExtraPropsFrame)this.extraPropsPanel.Controls[0];
				this.extraPropsPanel.Controls.RemoveAt(0);
				c.Changed -= new EventHandler(this.OnExtraPropsChanged);
				c.Dispose();
			}

			// One redraw after both the refresh and the frame swap, now that preview is resumed.
			this.UpdatePreview();
		}

		/// <summary>
		/// Redraws whenever the options frame reports a change. The frame was given this
		/// symbology's ExtraProps entry when it was built.
		/// </summary>
		private void OnExtraPropsChanged(object sender, EventArgs e)
		{
			this.UpdatePreview();
		}
		#endregion


		#region Save As..
		private void OnSaveImageClicked(object sender, EventArgs e)
		{
			using (SaveFileDialog fd = new SaveFileDialog())
			{
				fd.Filter = StringDecoder.Decode("", 60248);
				fd.InitialDirectory = Config.LastSaveFolder;
				fd.FileName = StringDecoder.Decode("", 58426);
				
				// Only the OK result goes on to save; a cancelled dialog leaves everything
				// unchanged.
				if (fd.ShowDialog() == DialogResult.OK)
				{
					try
					{
                        // The extension check is case-insensitive through ToLowerInvariant.
                        // Throwing here sends the message to the catch block below, so nothing is
                        // written.
                        if (Path.GetExtension(fd.FileName).ToLowerInvariant() == ".dsvg")
                        {
                            throw new BarcodeException("Cannot Save As... a .dsvg Data File. Please select SVG Image in Save As Type");
                        }
                        
                        else
                        {
                            // Saves the image currently in the preview panel, in the format that
                            // BarCodeFormatter picks from the file name.
                            this.previewPanel.Image.Save(fd.FileName, BarCodeFormatter.GetImageFormatFromPath(fd.FileName));
                        }

						// The remembered folder is updated only after a successful save, because
						// any exception skips straight to the catch block.
						Config.LastSaveFolder = Path.GetDirectoryName(fd.FileName);
					}
					catch (Exception ex)
					{
						// Every save failure, including the .dsvg refusal, is shown as a message
						// box.
						MessageBox.Show(ex.Message);
						return;
					}
				}
			}
		}
		#endregion

		#region General Settings
		/// <summary>
		/// Restores the current symbology's defaults. The value box is first set to the symbology's
		/// title and committed through OnValueValidated, and then both settings entries are
		/// rebuilt.
		/// </summary>
		private void ResetSymbologySettings(object sender, System.EventArgs e)
		{
			this.valueTextBox.Text = BarCodeFormatter.GetSymbologyTitle(this.currentSymbology);
			this.OnValueValidated(this, EventArgs.Empty);

			// New settings objects are filled by LoadSymbologySettings and replace the stored
			// entries. OnSymbologySelected then reloads the controls and builds a new options
			// frame bound to the new objects.
			MainProperties mprops = new MainProperties();
			SymbologyOptions other = new SymbologyOptions();
			this.LoadSymbologySettings(currentSymbology, ref mprops, ref other);
			MainProps[this.currentSymbology] = mprops;
			ExtraProps[this.currentSymbology] = other;

			this.OnSymbologySelected(this, EventArgs.Empty);
		}

		#endregion

        /// <summary>
        /// The code text is rebuilt only when the tab at index 1 is selected.
        /// </summary>
        private void OnTabSelected(object sender, EventArgs e)
        {
            if (this.mainTabs.SelectedIndex == 1)
            {
                this.OnSyntaxChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Index 0 selects C# and index 1 selects VBScript. Any other index leaves the language as
        /// it was, but the text is still rebuilt from BuildSettingsReport on every call.
        /// </summary>
        private void OnSyntaxChanged(object sender, EventArgs e)
        {
            switch (this.syntaxCombo.SelectedIndex)
            {
                case 0:
                    this.codeEditor.Language = Syntax.CSharp;
                    break;
                case 1:
                    this.codeEditor.Language = Syntax.VBScript;
                    break;
            }

            this.codeEditor.Text = this.BuildSettingsReport();
        }
	}
}
