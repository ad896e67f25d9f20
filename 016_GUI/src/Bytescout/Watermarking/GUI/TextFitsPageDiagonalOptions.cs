/*
 * Keeps a diagonal, page-fitting text watermark and a Config object in step with a WinForms
 * options panel. Each time the control gets a parent, the watermark is reloaded from the config
 * and the input controls are refilled from the watermark. Each edit handler then writes the new
 * value to the watermark first and copies it back into the config. When the control loses its
 * parent and the config is a subsection, the config is saved. The advanced dialog and the larger
 * text editor work on the same watermark, and the controls are refilled after the advanced dialog
 * closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Watermarking;
using Bytescout.Watermarking.Presets;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Provides UI to configure diagonal watermark which fits the page.
	/// </summary>
	public class TextFitsPageDiagonalOptions : UserControl
	{
		#region Fields
		
		/// <summary>
		/// Shared with the advanced dialog and the text editor, so their edits land on this same
		/// object.
		/// </summary>
		private readonly TextFitsPageDiagonal watermark;
		private readonly Config cfg;

		/// <summary>
		/// Localized prefix for the opacity label, set in RegisterEventHandlers before the opacity
		/// handler is attached.
		/// </summary>
		private string opacitySampleText;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="TextFitsPageDiagonalOptions"/> class.
		/// </summary>
		public TextFitsPageDiagonalOptions(TextFitsPageDiagonal watermark, Config cfg)
		{
			this.watermark = watermark;
			this.cfg = cfg;

			InitializeComponent();

			Startup.Translator.LocalizeForm(this);

			// The order of these items matters, because SelectedIndex is cast straight to
			// DiagonalOrientation and back.
			this.cmbOrientation.Items.Add(Startup.Translator.GetString("UI.View", "Diagonal"));
			this.cmbOrientation.Items.Add(Startup.Translator.GetString("UI.View", "Anti-diagonal"));

			LoadConfiguration();
		}
		#endregion

		/// <summary>
		/// Raises the <see cref="E:ParentChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data. </param>
		protected override void OnParentChanged(EventArgs e)
		{
			// Attaching to a parent reloads the watermark from the config and refreshes the
			// controls. Detaching saves the config only when it is a subsection.
			if (this.Parent != null)
			{
				LoadConfiguration();
				RegisterEventHandlers();
			}
			else if (cfg.Subsection)
			{
				cfg.Save();
			}

			base.OnParentChanged(e);
		}

		private void LoadConfiguration()
		{
			// Config values overwrite whatever the watermark held before, so the config is the
			// source of truth on each load.
			watermark.Text = cfg.WatermarkText;
			watermark.Font = cfg.Font;
			watermark.TextColor = cfg.TextColor;
			watermark.Transparency = cfg.TextFitsPageTransparency;
			// The margins are rebuilt from the four config margins plus their shared unit.
			watermark.Margins = new WatermarkMargins(
				cfg.LeftMargin, cfg.TopMargin, cfg.RightMargin, cfg.BottomMargin, cfg.MarginUnits);

			watermark.AntialiasedText = cfg.Antialiasing;
			watermark.Orientation = cfg.TextFitsPageDiagonalOrientation;
		}

		private void RegisterEventHandlers()
		{
			// unsubscribe to avoid a stack overflow in case we're
			// notified about a change by the watermark object
			this.txtWatermarkText.TextChanged -= this.txtWatermarkText_TextChanged;
			this.fontControl.FontChanged -= this.fontControl_FontChanged;
			this.foreColorControl.ForeColorChanged -= this.foreColorControl_ForeColorChanged;
			this.trkOpacity.ValueChanged -= this.trkOpacity_ValueChanged;
			this.cmbOrientation.SelectedIndexChanged -= this.cmbOrientation_SelectedIndexChanged;

			// Controls are filled while their handlers are detached, so these assignments do not
			// echo back into the watermark and config.
			this.txtWatermarkText.Text = watermark.Text;
			this.fontControl.Font = watermark.Font;
			this.foreColorControl.ForeColor = watermark.TextColor;
			opacitySampleText = Startup.Translator.GetString("Sample", "Sample");
			// For example, a transparency of 40 shows the localized prefix followed by "40 %".
			this.lblOpacityValue.Text = string.Format("{0} {1} %", opacitySampleText, watermark.Transparency);
			// Transparency must lie within the track bar range of 0 to 100.
			this.trkOpacity.Value = watermark.Transparency;
			this.cmbOrientation.SelectedIndex = (int) watermark.Orientation;

			this.txtWatermarkText.TextChanged += this.txtWatermarkText_TextChanged;
			this.fontControl.FontChanged += this.fontControl_FontChanged;
			this.foreColorControl.ForeColorChanged += this.foreColorControl_ForeColorChanged;
			this.trkOpacity.ValueChanged += this.trkOpacity_ValueChanged;
			this.cmbOrientation.SelectedIndexChanged += this.cmbOrientation_SelectedIndexChanged;
		}

		private void txtWatermarkText_TextChanged(object sender, EventArgs e)
		{
			watermark.Text = this.txtWatermarkText.Text;
			cfg.WatermarkText = watermark.Text;
		}

		private void fontControl_FontChanged(object sender, EventArgs e)
		{
			watermark.Font = this.fontControl.Font;
			cfg.Font = watermark.Font;
		}

		private void foreColorControl_ForeColorChanged(object sender, EventArgs e)
		{
			watermark.TextColor = this.foreColorControl.ForeColor;
			cfg.TextColor = watermark.TextColor;
		}

		private void trkOpacity_ValueChanged(object sender, EventArgs e)
		{
			// Writes happen only on a real change, so re-setting the same value does not touch the
			// label or the config.
			if (watermark.Transparency != this.trkOpacity.Value)
			{
				watermark.Transparency = this.trkOpacity.Value;
				this.lblOpacityValue.Text = string.Format("{0} {1} %", opacitySampleText, watermark.Transparency);
				cfg.TextFitsPageTransparency = watermark.Transparency;
			}
		}

		private void cmbOrientation_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The index is compared as a DiagonalOrientation, so selecting the current orientation
			// again changes nothing.
			if (watermark.Orientation != (DiagonalOrientation) this.cmbOrientation.SelectedIndex)
			{
				watermark.Orientation = (DiagonalOrientation) this.cmbOrientation.SelectedIndex;
				cfg.TextFitsPageDiagonalOrientation = watermark.Orientation;
			}
		}

		private void btnAdvanced_Click(object sender, EventArgs e)
		{
			using (DiagonalWatermarkDialog dlg = new DiagonalWatermarkDialog(watermark, cfg))
			{
				dlg.ShowDialog();
				// The dialog may have changed the watermark, so the controls are refilled from it.
				RegisterEventHandlers();
			}
		}

		private void btnBigEditor_Click(object sender, EventArgs e)
		{
			using (TextEditor dlg = new TextEditor(watermark))
			{
				dlg.EditedText = this.txtWatermarkText.Text;
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					// Setting Text raises TextChanged, which pushes the edited text into the
					// watermark and the config.
					this.txtWatermarkText.Text = dlg.EditedText;
				}
			}
		}

		private void MenuItem_Click(object sender, EventArgs e)
		{
			// Picks the text to insert by Tag: a null Tag gives the item caption, a Macro gives
			// its quoted name, and a string pair gives its Value. Any other Tag inserts nothing.
			string insert = null;
			ToolStripMenuItem item = sender as ToolStripMenuItem;
			if (item != null)
			{
				if (item.Tag == null)
				{
					insert = item.Text;
				}
				else if (item.Tag is Macro)
				{
					insert = ((Macro) item.Tag).QuotedName;
				}
				else if (item.Tag is KeyValuePair<string, string>)
				{
					insert = ((KeyValuePair<string, string>) item.Tag).Value;
				}
			}

			// Assigning SelectedText replaces the current selection with the inserted text.
			if (!string.IsNullOrEmpty(insert))
			{
				// do insert
				this.txtWatermarkText.SelectedText = insert;

				// backup caret position
				int pos = this.txtWatermarkText.SelectionStart;
				// The selection is read after the insert and reapplied after Focus, so the caret
				// stays where the insert left it.
				int selectionSize = this.txtWatermarkText.SelectionLength;

				// restore caret position
				this.txtWatermarkText.Focus();
				this.txtWatermarkText.SelectionStart = pos;
				this.txtWatermarkText.SelectionLength = selectionSize;
			}
		}

		private void txtWatermarkText_DoubleClick(object sender, EventArgs e)
		{
			// A double-click opens the same editor as the button.
			btnBigEditor_Click(this, EventArgs.Empty);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtWatermarkText = new System.Windows.Forms.TextBox();
			this.lblWatermarkText = new System.Windows.Forms.Label();
			this.lblFont = new System.Windows.Forms.Label();
			this.btnAdvanced = new System.Windows.Forms.Button();
			this.gbWatermarkPreset = new System.Windows.Forms.GroupBox();
			this.cmbOrientation = new System.Windows.Forms.ComboBox();
			this.lblOrientation = new System.Windows.Forms.Label();
			this.btnBigEditor = new System.Windows.Forms.Button();
			this.fontControl = new Bytescout.Watermarking.GUI.FontControl();
			this.foreColorControl = new Bytescout.Watermarking.GUI.ColorControl();
			this.lblPercent = new System.Windows.Forms.Label();
			this.lblOption = new System.Windows.Forms.Label();
			this.lblOpacityValue = new System.Windows.Forms.Label();
			this.trkOpacity = new System.Windows.Forms.TrackBar();
			this.gbWatermarkPreset.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trkOpacity)).BeginInit();
			this.SuspendLayout();
			// 
			// txtWatermarkText
			// 
			this.txtWatermarkText.AcceptsReturn = true;
			this.txtWatermarkText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtWatermarkText.Location = new System.Drawing.Point(85, 16);
			this.txtWatermarkText.Margin = new System.Windows.Forms.Padding(3, 10, 6, 3);
			this.txtWatermarkText.Multiline = true;
			this.txtWatermarkText.Name = "txtWatermarkText";
			this.txtWatermarkText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtWatermarkText.Size = new System.Drawing.Size(209, 36);
			this.txtWatermarkText.TabIndex = 0;
			this.txtWatermarkText.DoubleClick += new System.EventHandler(this.txtWatermarkText_DoubleClick);
			// 
			// lblWatermarkText
			// 
			this.lblWatermarkText.Location = new System.Drawing.Point(6, 58);
			this.lblWatermarkText.Name = "lblWatermarkText";
			this.lblWatermarkText.Size = new System.Drawing.Size(73, 23);
			this.lblWatermarkText.TabIndex = 28;
			this.lblWatermarkText.Text = "Text font";
			this.lblWatermarkText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblFont
			// 
			this.lblFont.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblFont.Location = new System.Drawing.Point(216, 58);
			this.lblFont.Name = "lblFont";
			this.lblFont.Size = new System.Drawing.Size(49, 23);
			this.lblFont.TabIndex = 33;
			this.lblFont.Text = "Color:";
			this.lblFont.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// btnAdvanced
			// 
			this.btnAdvanced.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAdvanced.Location = new System.Drawing.Point(161, 245);
			this.btnAdvanced.Name = "btnAdvanced";
			this.btnAdvanced.Size = new System.Drawing.Size(146, 23);
			this.btnAdvanced.TabIndex = 1;
			this.btnAdvanced.Text = "Advanced";
			this.btnAdvanced.UseVisualStyleBackColor = true;
			this.btnAdvanced.Click += new System.EventHandler(this.btnAdvanced_Click);
			// 
			// gbWatermarkPreset
			// 
			this.gbWatermarkPreset.Controls.Add(this.lblPercent);
			this.gbWatermarkPreset.Controls.Add(this.lblOption);
			this.gbWatermarkPreset.Controls.Add(this.lblOpacityValue);
			this.gbWatermarkPreset.Controls.Add(this.trkOpacity);
			this.gbWatermarkPreset.Controls.Add(this.cmbOrientation);
			this.gbWatermarkPreset.Controls.Add(this.lblOrientation);
			this.gbWatermarkPreset.Controls.Add(this.btnBigEditor);
			this.gbWatermarkPreset.Controls.Add(this.txtWatermarkText);
			this.gbWatermarkPreset.Controls.Add(this.lblWatermarkText);
			this.gbWatermarkPreset.Controls.Add(this.fontControl);
			this.gbWatermarkPreset.Controls.Add(this.foreColorControl);
			this.gbWatermarkPreset.Controls.Add(this.lblFont);
			this.gbWatermarkPreset.Location = new System.Drawing.Point(3, 3);
			this.gbWatermarkPreset.Name = "gbWatermarkPreset";
			this.gbWatermarkPreset.Size = new System.Drawing.Size(304, 178);
			this.gbWatermarkPreset.TabIndex = 0;
			this.gbWatermarkPreset.TabStop = false;
			this.gbWatermarkPreset.Text = "Text";
			// 
			// cmbOrientation
			// 
			this.cmbOrientation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.cmbOrientation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbOrientation.FormattingEnabled = true;
			this.cmbOrientation.Location = new System.Drawing.Point(85, 145);
			this.cmbOrientation.Name = "cmbOrientation";
			this.cmbOrientation.Size = new System.Drawing.Size(209, 21);
			this.cmbOrientation.TabIndex = 5;
			// 
			// lblOrientation
			// 
			this.lblOrientation.Location = new System.Drawing.Point(2, 148);
			this.lblOrientation.Name = "lblOrientation";
			this.lblOrientation.Size = new System.Drawing.Size(77, 13);
			this.lblOrientation.TabIndex = 53;
			this.lblOrientation.Text = "Orientation:";
			// 
			// btnBigEditor
			// 
			this.btnBigEditor.Location = new System.Drawing.Point(6, 19);
			this.btnBigEditor.Name = "btnBigEditor";
			this.btnBigEditor.Size = new System.Drawing.Size(73, 23);
			this.btnBigEditor.TabIndex = 1;
			this.btnBigEditor.Text = "Text";
			this.btnBigEditor.UseVisualStyleBackColor = true;
			this.btnBigEditor.Click += new System.EventHandler(this.btnBigEditor_Click);
			// 
			// fontControl
			// 
			this.fontControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.fontControl.BackColor = System.Drawing.Color.White;
			this.fontControl.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
			this.fontControl.Cursor = System.Windows.Forms.Cursors.Hand;
			this.fontControl.IgnoreFontSize = true;
			this.fontControl.Location = new System.Drawing.Point(85, 58);
			this.fontControl.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
			this.fontControl.Name = "fontControl";
			this.fontControl.Size = new System.Drawing.Size(122, 23);
			this.fontControl.TabIndex = 2;
			// 
			// foreColorControl
			// 
			this.foreColorControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.foreColorControl.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
			this.foreColorControl.ForeColor = System.Drawing.Color.White;
			this.foreColorControl.Location = new System.Drawing.Point(271, 58);
			this.foreColorControl.Name = "foreColorControl";
			this.foreColorControl.Size = new System.Drawing.Size(23, 23);
			this.foreColorControl.TabIndex = 3;
			this.foreColorControl.Text = " ";
			// 
			// lblPercent
			// 
			this.lblPercent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblPercent.Location = new System.Drawing.Point(243, 116);
			this.lblPercent.Name = "lblPercent";
			this.lblPercent.Size = new System.Drawing.Size(52, 13);
			this.lblPercent.TabIndex = 57;
			this.lblPercent.Text = "Max. 100%";
			// 
			// lblOption
			// 
			this.lblOption.Location = new System.Drawing.Point(6, 116);
			this.lblOption.Name = "lblOption";
			this.lblOption.Size = new System.Drawing.Size(64, 13);
			this.lblOption.TabIndex = 56;
			this.lblOption.Text = "Option:";
			this.lblOption.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblOpacityValue
			// 
			this.lblOpacityValue.Location = new System.Drawing.Point(6, 93);
			this.lblOpacityValue.Name = "lblOpacityValue";
			this.lblOpacityValue.Size = new System.Drawing.Size(201, 13);
			this.lblOpacityValue.TabIndex = 55;
			this.lblOpacityValue.Text = "Sample";
			// 
			// trkOpacity
			// 
			this.trkOpacity.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.trkOpacity.AutoSize = false;
			this.trkOpacity.Location = new System.Drawing.Point(76, 112);
			this.trkOpacity.Maximum = 100;
			this.trkOpacity.Name = "trkOpacity";
			this.trkOpacity.Size = new System.Drawing.Size(161, 24);
			this.trkOpacity.TabIndex = 54;
			this.trkOpacity.TickFrequency = 5;
			this.trkOpacity.TickStyle = System.Windows.Forms.TickStyle.None;
			// 
			// TextFitsPageDiagonalOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gbWatermarkPreset);
			this.Controls.Add(this.btnAdvanced);
			this.Name = "TextFitsPageDiagonalOptions";
			this.Size = new System.Drawing.Size(310, 271);
			this.gbWatermarkPreset.ResumeLayout(false);
			this.gbWatermarkPreset.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trkOpacity)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

        private IContainer components;
        private TextBox txtWatermarkText;
        private Label lblWatermarkText;
        private FontControl fontControl;
        private Label lblFont;
        private ColorControl foreColorControl;
        private Button btnAdvanced;
        private GroupBox gbWatermarkPreset;
        private Button btnBigEditor;
        private ComboBox cmbOrientation;
        private Label lblOrientation;
        private Label lblPercent;
        private Label lblOption;
        private Label lblOpacityValue;
        private TrackBar trkOpacity;
	}
}
