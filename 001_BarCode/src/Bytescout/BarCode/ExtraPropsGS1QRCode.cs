/*
 * Provides a WinForms options panel that edits three QR settings on a shared SymbologyOptions
 * object: encode hint, error correction level and version. The constructor builds the controls,
 * copies the current option values into them, and only then attaches the change handlers, so
 * loading the initial values neither writes back nor raises a change notification. Each handler
 * converts its control's value to the option's type, stores it on the options object and calls
 * FireChangedEvent from the base frame. Dispose detaches the same three handlers before disposing
 * the component container and the base control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Bytescout.BarCode {
	/// <summary>
    /// Summary description for ExtraPropsGS1QRCode.
	/// </summary>
    public class ExtraPropsGS1QRCode : BaseExtraPropsFrame {
		/// <summary>
		/// Options instance supplied by the caller; all three handlers write straight into it, and
		/// the constructor reads its starting values.
		/// </summary>
		private readonly SymbologyOptions _extraOptions;
		/// <summary>
		/// Container that owns the tooltip created in Gui, so disposing it in Dispose also releases
		/// the tooltip.
		/// </summary>
		private System.ComponentModel.IContainer components;
        private ComboBox comboBoxEncodeHint;
        private Label labelEncodeHint;
        private Label labelErrorCorrectionLevel;
        private ComboBox comboBoxErrorCorrectionLevel;
        private NumericUpDown numericUpDownQRVersion;
        private Label labelVersion;
        private ToolTip toolTip;

        public ExtraPropsGS1QRCode(SymbologyOptions extraOptions) {
			_extraOptions = extraOptions;
	
			// Gui creates every control, so it has to run before the lines below touch them, or
			// they would hit null references.
			Gui();

            // The combo index is used as the enum's integer value, so the enum order must match
            // the Items order (0 is NumericDigitsOnly, 1 is Mixed); a value outside 0..1 makes
            // SelectedIndex throw ArgumentOutOfRangeException.
            comboBoxEncodeHint.SelectedIndex = (int)_extraOptions.QREncodeHint;
            // Same index-to-enum mapping over four items, Low through High as 0 to 3.
            comboBoxErrorCorrectionLevel.SelectedIndex = (int)_extraOptions.QRErrorCorrectionLevel;
            // NumericUpDown throws ArgumentOutOfRangeException if the stored version lies outside
            // its Minimum of 0 and Maximum of 40.
            numericUpDownQRVersion.Value = _extraOptions.QRVersion;

            // Subscribing only after the values are loaded keeps the three assignments above from
            // firing handlers and a spurious change event.
            comboBoxEncodeHint.SelectedIndexChanged += comboBoxEncodeHint_SelectedIndexChanged;
            comboBoxErrorCorrectionLevel.SelectedIndexChanged += comboBoxErrorCorrectionLevel_SelectedIndexChanged;
            numericUpDownQRVersion.ValueChanged += numericUpDownQRVersion_ValueChanged;
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
                // Detaches the handlers that the constructor attached, in the same three pairs.
                comboBoxEncodeHint.SelectedIndexChanged -= comboBoxEncodeHint_SelectedIndexChanged;
                comboBoxErrorCorrectionLevel.SelectedIndexChanged -= comboBoxErrorCorrectionLevel_SelectedIndexChanged;
                numericUpDownQRVersion.ValueChanged -= numericUpDownQRVersion_ValueChanged;

                if (components != null)
                    components.Dispose();
			}
			
			// The base class is disposed whether or not managed resources were released above.
			base.Dispose(disposing);
		}
	

        private void comboBoxEncodeHint_SelectedIndexChanged(object sender, EventArgs e) {
            // For example, picking "Mixed" gives index 1, stored as the QREncodeHint value 1,
            // before listeners are notified.
            _extraOptions.QREncodeHint = (QREncodeHint)comboBoxEncodeHint.SelectedIndex;
            FireChangedEvent();
        }

        private void comboBoxErrorCorrectionLevel_SelectedIndexChanged(object sender, EventArgs e) {
            // Picking "Quartile" gives index 2, stored as the QRErrorCorrectionLevel value 2.
            _extraOptions.QRErrorCorrectionLevel = (QRErrorCorrectionLevel)comboBoxErrorCorrectionLevel.SelectedIndex;
            FireChangedEvent();
        }

        private void numericUpDownQRVersion_ValueChanged(object sender, EventArgs e) {
            // Value is a decimal; with no decimal places set it holds whole numbers 0..40, so the
            // cast to int loses nothing.
            _extraOptions.QRVersion = (int)numericUpDownQRVersion.Value;
            FireChangedEvent();
        }

        #region Designer Code

		/// <summary>
		/// Designer-style layout code that creates and positions the controls; called once from the
		/// constructor before any values are loaded.
		/// </summary>
		private void Gui() {
			this.components = new System.ComponentModel.Container();
            this.comboBoxEncodeHint = new System.Windows.Forms.ComboBox();
            this.labelEncodeHint = new System.Windows.Forms.Label();
            this.labelErrorCorrectionLevel = new System.Windows.Forms.Label();
            this.comboBoxErrorCorrectionLevel = new System.Windows.Forms.ComboBox();
            this.numericUpDownQRVersion = new System.Windows.Forms.NumericUpDown();
            this.labelVersion = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownQRVersion)).BeginInit();
            // Layout is suspended while properties are set, and BeginInit on the numeric control
            // defers its range checks until EndInit.
            this.SuspendLayout();
            // 
            // comboBoxEncodeHint
            // 
            this.comboBoxEncodeHint.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxEncodeHint.FormattingEnabled = true;
            // The order of these items defines the index-to-QREncodeHint mapping used by the
            // constructor and handler.
            this.comboBoxEncodeHint.Items.AddRange(new object[] {
            "NumericDigitsOnly (max 7089 digits)",
            "Mixed (max 2956)"});
            this.comboBoxEncodeHint.Location = new System.Drawing.Point(170, 5);
            this.comboBoxEncodeHint.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.comboBoxEncodeHint.Name = "comboBoxEncodeHint";
            this.comboBoxEncodeHint.Size = new System.Drawing.Size(145, 28);
            this.comboBoxEncodeHint.TabIndex = 2;
            this.toolTip.SetToolTip(this.comboBoxEncodeHint, "Encode Mode of the QR Code Symbol");
            // 
            // labelEncodeHint
            // 
            this.labelEncodeHint.AutoSize = true;
            this.labelEncodeHint.Location = new System.Drawing.Point(4, 9);
            this.labelEncodeHint.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelEncodeHint.Name = "labelEncodeHint";
            this.labelEncodeHint.Size = new System.Drawing.Size(94, 20);
            this.labelEncodeHint.TabIndex = 3;
            this.labelEncodeHint.Text = "Encode Hint:";
            // 
            // labelErrorCorrectionLevel
            // 
            this.labelErrorCorrectionLevel.AutoSize = true;
            this.labelErrorCorrectionLevel.Location = new System.Drawing.Point(4, 51);
            this.labelErrorCorrectionLevel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelErrorCorrectionLevel.Name = "labelErrorCorrectionLevel";
            this.labelErrorCorrectionLevel.Size = new System.Drawing.Size(153, 20);
            this.labelErrorCorrectionLevel.TabIndex = 9;
            this.labelErrorCorrectionLevel.Text = "Error Correction Level:";
            // 
            // comboBoxErrorCorrectionLevel
            // 
            this.comboBoxErrorCorrectionLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxErrorCorrectionLevel.FormattingEnabled = true;
            // The order of these items defines the index-to-QRErrorCorrectionLevel mapping.
            this.comboBoxErrorCorrectionLevel.Items.AddRange(new object[] {
            "Low (7% can be corrected)",
            "Medium (15% can be corrected)",
            "Quartile (25% can be corrected)",
            "High (30% can be corrected)"});
            this.comboBoxErrorCorrectionLevel.Location = new System.Drawing.Point(170, 46);
            this.comboBoxErrorCorrectionLevel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.comboBoxErrorCorrectionLevel.Name = "comboBoxErrorCorrectionLevel";
            this.comboBoxErrorCorrectionLevel.Size = new System.Drawing.Size(145, 28);
            this.comboBoxErrorCorrectionLevel.TabIndex = 8;
            this.toolTip.SetToolTip(this.comboBoxErrorCorrectionLevel, "Error Correction Level of the QR Code Symbol");
            // 
            // numericUpDownQRVersion
            // 
            this.numericUpDownQRVersion.Location = new System.Drawing.Point(170, 88);
            this.numericUpDownQRVersion.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            // The int array holds the decimal's low, middle and high bits plus flags, so this is
            // simply 40; Minimum stays at its default of 0.
            this.numericUpDownQRVersion.Maximum = new decimal(new int[] {
            40,
            0,
            0,
            0});
            this.numericUpDownQRVersion.Name = "numericUpDownQRVersion";
            this.numericUpDownQRVersion.Size = new System.Drawing.Size(63, 26);
            this.numericUpDownQRVersion.TabIndex = 10;
            // The tooltip marks 0 as the automatic version, the lowest value the control allows.
            this.toolTip.SetToolTip(this.numericUpDownQRVersion, "Version of the QR Code (0 = automatic)");
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new System.Drawing.Point(4, 91);
            this.labelVersion.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(63, 20);
            this.labelVersion.TabIndex = 11;
            this.labelVersion.Text = "Version:";
            // 
            // extraPropsQRCode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.numericUpDownQRVersion);
            this.Controls.Add(this.labelErrorCorrectionLevel);
            this.Controls.Add(this.comboBoxErrorCorrectionLevel);
            this.Controls.Add(this.labelEncodeHint);
            this.Controls.Add(this.comboBoxEncodeHint);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "extraPropsQRCode";
            this.Size = new System.Drawing.Size(404, 182);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownQRVersion)).EndInit();
            // Resumes layout without forcing it, then PerformLayout applies the pending layout
            // once for all added controls.
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
