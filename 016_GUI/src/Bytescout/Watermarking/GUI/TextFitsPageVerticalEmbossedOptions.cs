/*
 * Hosts an options panel that edits a vertical embossed text watermark and mirrors every edit into
 * a shared Config. UpdatePreset copies Config values into the watermark, and UpdateView then
 * copies the watermark into the controls. The change handlers send edits back the other way:
 * control to watermark to Config. When the panel is removed from its parent and Config is a
 * subsection, the settings are saved.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Watermarking.GUI;
using Bytescout.Watermarking.Presets;

namespace Bytescout.Watermarking.GUI
{
	public class TextFitsPageVerticalEmbossedOptions : UserControl
	{
		private readonly TextFitsPageVertical _watermark;
		private readonly Config _cfg;

		public TextFitsPageVerticalEmbossedOptions(TextFitsPageVertical watermark, Config cfg)
		{
			_watermark = watermark;
			_cfg = cfg;
			InitializeComponent();
			Startup.Localizer2.LocalizeForm(this);

			// Each rotation index is cast straight to TextRotation, so these items must stay in
			// the enum's numeric order: index 0 for 90, index 1 for 270.
			cmbTextRotation.Items.Add(Startup.Localizer2.GetString("Rotate 90", "Rotate 90"));
			cmbTextRotation.Items.Add(Startup.Localizer2.GetString("Rotate 270", "Rotate 270"));

			UpdatePreset();
		}

		/// <summary>
		/// Gaining a parent reloads the watermark from Config, which other panels may have changed,
		/// before the controls are refreshed.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			if (Parent != null)
			{
				UpdatePreset();
				UpdateView();
			}
			else if (_cfg.Subsection)
			{
				_cfg.Save();
			}

			base.OnParentChanged(e);
		}

		private void UpdatePreset()
		{
			_watermark.Text = _cfg.WatermarkText;
			_watermark.Font = _cfg.Font;
			_watermark.Margins = new WatermarkMargins(_cfg.LeftMargin, _cfg.TopMargin, _cfg.RightMargin, _cfg.BottomMargin, _cfg.MarginUnits);
			_watermark.AntialiasedText = _cfg.Antialiasing;
			_watermark.TextRotation = _cfg.VerticalTextRotation;

			// Embossing is forced on whatever Config holds, because this panel exists only for the
			// embossed variant.
			_watermark.EmbossedText = true;
		}

		/// <summary>
		/// Handlers are detached so that filling the controls does not write values back to the
		/// watermark and Config. They are attached only here, so edits reach the watermark only
		/// after the panel has first been parented.
		/// </summary>
		private void UpdateView()
		{
			txbWatermarkText.TextChanged -= txbWatermarkText_TextChanged;
			ctlFont.FontChanged -= ctlFont_FontChanged;
			cmbTextRotation.SelectedIndexChanged -= cmbTextRotation_SelectedIndexChanged;

			txbWatermarkText.Text = _watermark.Text;
			ctlFont.Font = _watermark.Font;
			
			cmbTextRotation.SelectedIndex = (int)_watermark.TextRotation;

			txbWatermarkText.TextChanged += txbWatermarkText_TextChanged;
			ctlFont.FontChanged += ctlFont_FontChanged;
			cmbTextRotation.SelectedIndexChanged += cmbTextRotation_SelectedIndexChanged;
		}

		private void txbWatermarkText_TextChanged(object sender, EventArgs e)
		{
			_watermark.Text = txbWatermarkText.Text;
			_cfg.WatermarkText = _watermark.Text;
		}

		private void ctlFont_FontChanged(object sender, EventArgs e)
		{
			_watermark.Font = ctlFont.Font;
			_cfg.Font = _watermark.Font;
		}

		private void cmbTextRotation_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Skipping an unchanged index avoids rewriting Config.
			if (_watermark.TextRotation != (TextRotation)cmbTextRotation.SelectedIndex)
			{
				_watermark.TextRotation = (TextRotation)cmbTextRotation.SelectedIndex;
				_cfg.VerticalTextRotation = _watermark.TextRotation;
			}
		}

		private void btnWatermarkOptions_Click(object sender, EventArgs e)
		{
			using (var dlg = new TextWatermarkForm(_watermark, _cfg))
			{
				dlg.ShowDialog();
				// The dialog may change the watermark directly, so the controls are refreshed from
				// it.
				UpdateView();
			}
		}

		private void btnTextEditor_Click(object sender, EventArgs e)
		{
			using (var dlg = new TextEditor(_watermark))
			{
				dlg.EditedText = txbWatermarkText.Text;
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					// Assigning Text raises TextChanged, which carries the edit into the watermark
					// and Config.
					txbWatermarkText.Text = dlg.EditedText;
				}
			}
		}

		private void mitMacros_Click(object sender, EventArgs e)
		{
			string varText = null;

			// A Macro tag inserts its quoted name, a string pair inserts its value, and an
			// untagged item inserts its own caption.
			if (sender is ToolStripMenuItem)
			{
				if (((ToolStripMenuItem) sender).Tag != null)
				{
					if (((ToolStripMenuItem) sender).Tag is Macro)
					{
						varText = ((Macro) ((ToolStripMenuItem) sender).Tag).QuotedName;
					}
					else if (((ToolStripMenuItem) sender).Tag is System.Collections.Generic.KeyValuePair<string, string>)
					{
						varText = ((System.Collections.Generic.KeyValuePair<string, string>) ((ToolStripMenuItem) sender).Tag).Value;
					}
				}
				else
				{
					varText = ((ToolStripMenuItem) sender).Text;
				}
			}
			if (!string.IsNullOrEmpty(varText))
			{
				txbWatermarkText.SelectedText = varText;
				// The caret left after the inserted text is restored after Focus, so focusing does
				// not move it.
				int selStart = txbWatermarkText.SelectionStart, selLength = txbWatermarkText.SelectionLength;
				txbWatermarkText.Focus();
				txbWatermarkText.SelectionStart = selStart;
				txbWatermarkText.SelectionLength = selLength;
			}
		}
		private void txbWatermarkText_DoubleClick(object sender, EventArgs e)
		{
			btnTextEditor_Click(this, EventArgs.Empty);
		}



		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
    {
			this.txbWatermarkText = new System.Windows.Forms.TextBox();
			this.lbFont = new System.Windows.Forms.Label();
			this.btnCustomize = new System.Windows.Forms.Button();
			this.gbWatermarkText = new System.Windows.Forms.GroupBox();
			this.btnTextEditor = new System.Windows.Forms.Button();
			this.ctlFont = new Bytescout.Watermarking.GUI.FontControl();
			this.lbRotation = new System.Windows.Forms.Label();
			this.cmbTextRotation = new System.Windows.Forms.ComboBox();
			this.gbWatermarkText.SuspendLayout();
			this.SuspendLayout();
			// 
			// txbWatermarkText
			// 
			this.txbWatermarkText.AcceptsReturn = true;
			this.txbWatermarkText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txbWatermarkText.Location = new System.Drawing.Point(85, 16);
			this.txbWatermarkText.Margin = new System.Windows.Forms.Padding(3, 10, 6, 3);
			this.txbWatermarkText.Multiline = true;
			this.txbWatermarkText.Name = "txbWatermarkText";
			this.txbWatermarkText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txbWatermarkText.Size = new System.Drawing.Size(210, 36);
			this.txbWatermarkText.TabIndex = 0;
			this.txbWatermarkText.DoubleClick += new System.EventHandler(this.txbWatermarkText_DoubleClick);
			// 
			// lbFont
			// 
			this.lbFont.Location = new System.Drawing.Point(6, 58);
			this.lbFont.Name = "lbFont";
			this.lbFont.Size = new System.Drawing.Size(73, 23);
			this.lbFont.TabIndex = 28;
			this.lbFont.Text = "Font:";
			this.lbFont.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnCustomize
			// 
			this.btnCustomize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCustomize.Location = new System.Drawing.Point(161, 245);
			this.btnCustomize.Name = "btnCustomize";
			this.btnCustomize.Size = new System.Drawing.Size(146, 23);
			this.btnCustomize.TabIndex = 1;
			this.btnCustomize.Text = "Customize...";
			this.btnCustomize.UseVisualStyleBackColor = true;
			this.btnCustomize.Click += new System.EventHandler(this.btnWatermarkOptions_Click);
			// 
			// gbWatermarkText
			// 
			this.gbWatermarkText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gbWatermarkText.Controls.Add(this.cmbTextRotation);
			this.gbWatermarkText.Controls.Add(this.lbRotation);
			this.gbWatermarkText.Controls.Add(this.btnTextEditor);
			this.gbWatermarkText.Controls.Add(this.txbWatermarkText);
			this.gbWatermarkText.Controls.Add(this.lbFont);
			this.gbWatermarkText.Controls.Add(this.ctlFont);
			this.gbWatermarkText.Location = new System.Drawing.Point(3, 3);
			this.gbWatermarkText.Name = "gbWatermarkText";
			this.gbWatermarkText.Size = new System.Drawing.Size(304, 122);
			this.gbWatermarkText.TabIndex = 0;
			this.gbWatermarkText.TabStop = false;
			this.gbWatermarkText.Text = "Text";
			// 
			// btnTextEditor
			// 
			this.btnTextEditor.Location = new System.Drawing.Point(6, 19);
			this.btnTextEditor.Name = "btnTextEditor";
			this.btnTextEditor.Size = new System.Drawing.Size(73, 23);
			this.btnTextEditor.TabIndex = 1;
			this.btnTextEditor.Text = "Text";
			this.btnTextEditor.UseVisualStyleBackColor = true;
			this.btnTextEditor.Click += new System.EventHandler(this.btnTextEditor_Click);
			// 
			// ctlFont
			// 
			this.ctlFont.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ctlFont.BackColor = System.Drawing.Color.White;
			this.ctlFont.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
			this.ctlFont.Cursor = System.Windows.Forms.Cursors.Hand;
			this.ctlFont.IgnoreFontSize = true;
			this.ctlFont.Location = new System.Drawing.Point(85, 58);
			this.ctlFont.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
			this.ctlFont.Name = "ctlFont";
			this.ctlFont.Size = new System.Drawing.Size(210, 23);
			this.ctlFont.TabIndex = 2;
			// 
			// lbRotation
			// 
			this.lbRotation.Location = new System.Drawing.Point(6, 93);
			this.lbRotation.Name = "lbRotation";
			this.lbRotation.Size = new System.Drawing.Size(80, 13);
			this.lbRotation.TabIndex = 53;
			this.lbRotation.Text = "Rotation:";
			// 
			// cmbTextRotation
			// 
			this.cmbTextRotation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cmbTextRotation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTextRotation.FormattingEnabled = true;
			this.cmbTextRotation.Location = new System.Drawing.Point(85, 90);
			this.cmbTextRotation.Name = "cmbTextRotation";
			this.cmbTextRotation.Size = new System.Drawing.Size(209, 21);
			this.cmbTextRotation.TabIndex = 5;
			// 
			// TextFitsPageVerticalEmbossedOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gbWatermarkText);
			this.Controls.Add(this.btnCustomize);
			this.Name = "TextFitsPageVerticalEmbossedOptions";
			this.Size = new System.Drawing.Size(310, 271);
			this.gbWatermarkText.ResumeLayout(false);
			this.gbWatermarkText.PerformLayout();
			this.ResumeLayout(false);

    }

		private System.ComponentModel.IContainer components = null;

		private TextBox txbWatermarkText;
		private Label lbFont;
		private FontControl ctlFont;
		private Button btnCustomize;
		private GroupBox gbWatermarkText;
		private Button btnTextEditor;
		private ComboBox cmbTextRotation;
		private Label lbRotation;
	}
}
