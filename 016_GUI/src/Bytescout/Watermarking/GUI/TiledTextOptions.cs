/*
 * Edits a tiled text watermark through a WinForms control, keeping a shared TiledText object and a
 * Config in step. The constructor copies the config values into the watermark, and each time the
 * control is attached to a parent it does so again and then pushes the watermark values into the
 * controls. Every edit handler writes the control value to the watermark first and then copies it
 * to the config, so both hold the same settings. Removing the control from its parent saves the
 * config when its Subsection flag is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Watermarking.Presets;

namespace Bytescout.Watermarking.GUI
{
	public class TiledTextOptions : UserControl
	{
		#region Private members

		/// <summary>
		/// Both objects come from the caller and are changed in place by the handlers below, so the
		/// control keeps no separate copy of the settings.
		/// </summary>
		private readonly TiledText m_watermark;
		private readonly Config m_config;
		/// <summary>
		/// Both captions stay null until RefreshControls loads them, and the trackbar handlers
		/// reuse them each time they rebuild their labels.
		/// </summary>
		private string m_transparencyPostfix = null;
		private string m_rateLabelCaption = null;

		#endregion


		#region Constructor

		/// <summary>
		/// Creates new object of <see cref="TiledTextOptions"/>.
		/// </summary>
		public TiledTextOptions(TiledText watermark, Config cfg)
		{
			m_watermark = watermark;
			m_config = cfg;
			// Localization needs the controls that InitializeComponent creates, so it must come
			// after it; RefreshWM then aligns the watermark with the config.
			InitializeComponent();
			Startup.Localizer2.LocalizeForm(this);
			RefreshWM();
		}

		#endregion


		#region Event handlers

		/// <summary>
		/// A non-null parent reloads everything from the config, so config changes made while the
		/// control was detached show up again. A null parent is where the settings are persisted,
		/// but only for a Subsection config.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			Control parent = Parent;
			if (parent != null)
			{
				RefreshWM();
				RefreshControls();
			}
			else if (m_config.Subsection)
			{
				m_config.Save();
			}
			base.OnParentChanged(e);
		}

		/// <summary>
		/// Copies seven config values onto the watermark; transparency comes from the config's
		/// TextFitsPageTransparency value.
		/// </summary>
		private void RefreshWM()
		{
			m_watermark.Transparency = m_config.TextFitsPageTransparency;
			m_watermark.Text = m_config.WatermarkText;
			m_watermark.Font = m_config.Font;
			m_watermark.TextColor = m_config.TextColor;
			m_watermark.Alignment = m_config.TextAlignment;
			m_watermark.AntialiasedText = m_config.Antialiasing;
			m_watermark.FillRate = m_config.FillRate;
		}

		/// <summary>
		/// Sets state of controls to current state of watermark.
		/// </summary>
		private void RefreshControls()
		{
			// Handlers are detached while the controls are filled, otherwise each assignment would
			// fire its handler and write the value straight back. The handlers are wired only
			// here, and removing them before adding them keeps repeated calls from subscribing
			// twice.
			m_textBox.TextChanged -= m_textBox_TextChanged;
			m_fontControl.FontChanged -= m_fontControl_FontChanged;
			m_colorControl.ForeColorChanged -= m_colorControl_ForeColorChanged;
			m_transparencyTrackBar.ValueChanged -= m_transparencyTrackBar_ValueChanged;
			m_rateTrackBar.ValueChanged -= m_rateTrackBar_ValueChanged;

			m_textBox.Text = m_watermark.Text;
			m_fontControl.Font = m_watermark.Font;
			m_colorControl.ForeColor = m_watermark.TextColor;
			m_transparencyPostfix = Startup.Localizer2.GetString("Transparency 100%", "Transparency 100%");
			// The label shows the localized caption, a space, then the value and a percent sign,
			// so transparency 40 gives the caption followed by " 40%".
			m_transparencyLabel.Text = string.Format("{0} {1}{2}", m_transparencyPostfix, m_watermark.Transparency, "%");
			m_transparencyTrackBar.Value = m_watermark.Transparency;
			m_rateLabelCaption = Startup.Localizer2.GetString("WatermarkFillRate", "Fill rate 100%");
			m_watermarkRateLabel.Text = string.Format("{0} {1}{2}", m_rateLabelCaption, m_watermark.FillRate, "%");
			m_rateTrackBar.Value = m_watermark.FillRate;

			m_textBox.TextChanged += m_textBox_TextChanged;
			m_fontControl.FontChanged += m_fontControl_FontChanged;
			m_colorControl.ForeColorChanged += m_colorControl_ForeColorChanged;
			m_transparencyTrackBar.ValueChanged += m_transparencyTrackBar_ValueChanged;
			m_rateTrackBar.ValueChanged += m_rateTrackBar_ValueChanged;
		}

		/// <summary>
		/// Runs on every keystroke once wired, so the watermark and config always carry the current
		/// text.
		/// </summary>
		private void m_textBox_TextChanged(object sender, EventArgs e)
		{
			m_watermark.Text = m_textBox.Text;
			m_config.WatermarkText = m_watermark.Text;
		}

		private void m_fontControl_FontChanged(object sender, EventArgs e)
		{
			m_watermark.Font = m_fontControl.Font;
			m_config.Font = m_watermark.Font;
		}

		private void m_colorControl_ForeColorChanged(object sender, EventArgs e)
		{
			m_watermark.TextColor = m_colorControl.ForeColor;
			m_config.TextColor = m_watermark.TextColor;
		}

		/// <summary>
		/// Example: moving the bar from 70 to 40 sets watermark transparency to 40, rewrites the
		/// label with "40%" and stores 40 in the config; an unchanged value does nothing.
		/// </summary>
		private void m_transparencyTrackBar_ValueChanged(object sender, EventArgs e)
		{
			int oldTransparency = m_watermark.Transparency;
			if (oldTransparency != m_transparencyTrackBar.Value)
			{
				m_watermark.Transparency = m_transparencyTrackBar.Value;
				m_transparencyLabel.Text = string.Format("{0} {1}{2}", m_transparencyPostfix, m_watermark.Transparency, "%");
				m_config.TextFitsPageTransparency = m_watermark.Transparency;
			}
		}

		/// <summary>
		/// Same flow as the transparency handler, applied to the fill rate and its label.
		/// </summary>
		private void m_rateTrackBar_ValueChanged(object sender, EventArgs e)
		{
			int oldRate = m_watermark.FillRate;
			if (oldRate != m_rateTrackBar.Value)
			{
				m_watermark.FillRate = m_rateTrackBar.Value;
				m_watermarkRateLabel.Text = string.Format("{0} {1}{2}", m_rateLabelCaption, m_watermark.FillRate, "%");
				m_config.FillRate = m_watermark.FillRate;
			}
		}

		private void m_fontButton_Click(object sender, EventArgs e)
		{
			// The dialog receives the shared watermark and config, and the controls are reloaded
			// afterwards whatever result it returns.
			using (TextWatermarkDialog2 options = new TextWatermarkDialog2(m_watermark, m_config))
			{
				options.ShowDialog();
				RefreshControls();
			}
		}

		private void m_editButton_Click(object sender, EventArgs e)
		{
			using (TextEditor editor = new TextEditor(m_watermark))
			{
				editor.EditedText = m_textBox.Text;
				// Only an OK result copies the text back; assigning the text box raises
				// TextChanged, which updates the watermark and config.
				if (editor.ShowDialog() == DialogResult.OK)
				{
					m_textBox.Text = editor.EditedText;
				}
			}
		}

		/// <summary>
		/// Inserts the clicked menu item's value at the caret, replacing any selection: a Macro tag
		/// gives its quoted name, a string pair tag gives its Value, and an item without a tag
		/// gives its own text. Any other tag or sender leaves id null and nothing is inserted.
		/// </summary>
		private void m_contextItem_Click(object sender, EventArgs e)
		{
			string id = null;
			if (sender is ToolStripMenuItem)
			{
				if (((ToolStripMenuItem)sender).Tag != null)
				{
					if (((ToolStripMenuItem)sender).Tag is Macro)
						id = ((Macro)((ToolStripMenuItem)sender).Tag).QuotedName;
					else if (((ToolStripMenuItem)sender).Tag is System.Collections.Generic.KeyValuePair<string, string>)
						id = ((System.Collections.Generic.KeyValuePair<string, string>)((ToolStripMenuItem)sender).Tag).Value;
				}
				else
					id = ((ToolStripMenuItem)sender).Text;
			}
			if (!string.IsNullOrEmpty(id))
			{
				m_textBox.SelectedText = id;
				int selStart = m_textBox.SelectionStart;
				int selLength = m_textBox.SelectionLength;
				// The selection after the insert is saved and restored around Focus so the caret
				// stays just after the inserted text.
				m_textBox.Focus();
				m_textBox.SelectionStart = selStart;
				m_textBox.SelectionLength = selLength;
			}
		}

		/// <summary>
		/// Wired to the text box double-click, it opens the same text editor as the edit button.
		/// </summary>
		private void TiledTextOptions_DoubleClick(object sender, EventArgs e)
		{
			m_editButton_Click(this, EventArgs.Empty);
		}

		#endregion

		#region OnDispose

		/// <summary>
		/// Disposes the designer container when it exists, then lets the base class release the
		/// child controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Designer

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox m_textBox;
		private System.Windows.Forms.Label m_textBoxLabel;
		private FontControl m_fontControl;
		private System.Windows.Forms.Label m_fontLabel;
		private ColorControl m_colorControl;
		private System.Windows.Forms.Button m_fontButton;
		private System.Windows.Forms.GroupBox m_textBoxGroup;
		private System.Windows.Forms.GroupBox m_subsectionGroup;
		private System.Windows.Forms.Button m_editButton;
		private System.Windows.Forms.Label m_refIdTipLabel;
		private System.Windows.Forms.Label m_antialiasingHintLabel;
		private System.Windows.Forms.Label m_transparencyLabel;
		private System.Windows.Forms.TrackBar m_transparencyTrackBar;
		private System.Windows.Forms.Label m_olayLabel;
		private System.Windows.Forms.TrackBar m_rateTrackBar;
		private System.Windows.Forms.Label m_watermarkTextLabel;
		private System.Windows.Forms.Label m_watermarkRateLabel;
		#endregion

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_textBox = new System.Windows.Forms.TextBox();
			this.m_textBoxLabel = new System.Windows.Forms.Label();
			this.m_fontLabel = new System.Windows.Forms.Label();
			this.m_fontButton = new System.Windows.Forms.Button();
			this.m_textBoxGroup = new System.Windows.Forms.GroupBox();
			this.m_editButton = new System.Windows.Forms.Button();
			this.m_fontControl = new FontControl();
			this.m_colorControl = new ColorControl();
			this.m_subsectionGroup = new System.Windows.Forms.GroupBox();
			this.m_antialiasingHintLabel = new System.Windows.Forms.Label();
			this.m_refIdTipLabel = new System.Windows.Forms.Label();
			this.m_transparencyLabel = new System.Windows.Forms.Label();
			this.m_transparencyTrackBar = new System.Windows.Forms.TrackBar();
			this.m_olayLabel = new System.Windows.Forms.Label();
			this.m_rateTrackBar = new System.Windows.Forms.TrackBar();
			this.m_watermarkTextLabel = new System.Windows.Forms.Label();
			this.m_watermarkRateLabel = new System.Windows.Forms.Label();
			this.m_textBoxGroup.SuspendLayout();
			this.m_subsectionGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_transparencyTrackBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_rateTrackBar)).BeginInit();
			this.SuspendLayout();
			// 
			// m_textBox
			// 
			this.m_textBox.AcceptsReturn = true;
			this.m_textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.m_textBox.Location = new System.Drawing.Point(85, 16);
			this.m_textBox.Margin = new System.Windows.Forms.Padding(3, 10, 6, 3);
			this.m_textBox.Multiline = true;
			this.m_textBox.Name = "m_textBox";
			this.m_textBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.m_textBox.Size = new System.Drawing.Size(209, 36);
			this.m_textBox.TabIndex = 0;
			this.m_textBox.DoubleClick += new System.EventHandler(this.TiledTextOptions_DoubleClick);
			// 
			// m_textBoxLabel
			// 
			this.m_textBoxLabel.Location = new System.Drawing.Point(6, 58);
			this.m_textBoxLabel.Name = "m_textBoxLabel";
			this.m_textBoxLabel.Size = new System.Drawing.Size(73, 23);
			this.m_textBoxLabel.TabIndex = 28;
			this.m_textBoxLabel.Text = "&Color:";
			this.m_textBoxLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_fontLabel
			// 
			this.m_fontLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_fontLabel.Location = new System.Drawing.Point(216, 58);
			this.m_fontLabel.Name = "m_fontLabel";
			this.m_fontLabel.Size = new System.Drawing.Size(49, 23);
			this.m_fontLabel.TabIndex = 33;
			this.m_fontLabel.Text = "Fo&nt:";
			this.m_fontLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_fontButton
			// 
			this.m_fontButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_fontButton.Location = new System.Drawing.Point(161, 245);
			this.m_fontButton.Name = "m_fontButton";
			this.m_fontButton.Size = new System.Drawing.Size(146, 23);
			this.m_fontButton.TabIndex = 2;
			this.m_fontButton.Text = "Text &options...";
			this.m_fontButton.UseVisualStyleBackColor = true;
			this.m_fontButton.Click += new System.EventHandler(this.m_fontButton_Click);
			// 
			// m_textBoxGroup
			// 
			this.m_textBoxGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.m_textBoxGroup.Controls.Add(this.m_antialiasingHintLabel);
			this.m_textBoxGroup.Controls.Add(this.m_refIdTipLabel);
			this.m_textBoxGroup.Controls.Add(this.m_transparencyLabel);
			this.m_textBoxGroup.Controls.Add(this.m_transparencyTrackBar);
			this.m_textBoxGroup.Controls.Add(this.m_editButton);
			this.m_textBoxGroup.Controls.Add(this.m_textBox);
			this.m_textBoxGroup.Controls.Add(this.m_textBoxLabel);
			this.m_textBoxGroup.Controls.Add(this.m_fontControl);
			this.m_textBoxGroup.Controls.Add(this.m_colorControl);
			this.m_textBoxGroup.Controls.Add(this.m_fontLabel);
			this.m_textBoxGroup.Location = new System.Drawing.Point(3, 3);
			this.m_textBoxGroup.Name = "m_textBoxGroup";
			this.m_textBoxGroup.Size = new System.Drawing.Size(304, 144);
			this.m_textBoxGroup.TabIndex = 0;
			this.m_textBoxGroup.TabStop = false;
			this.m_textBoxGroup.Text = "Text";
			// 
			// m_editButton
			// 
			this.m_editButton.Location = new System.Drawing.Point(6, 19);
			this.m_editButton.Name = "m_editButton";
			this.m_editButton.Size = new System.Drawing.Size(73, 23);
			this.m_editButton.TabIndex = 3;
			this.m_editButton.Text = "Text";
			this.m_editButton.UseVisualStyleBackColor = true;
			this.m_editButton.Click += new System.EventHandler(this.m_editButton_Click);
			// 
			// m_fontControl
			// 
			this.m_fontControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.m_fontControl.BackColor = System.Drawing.Color.White;
			this.m_fontControl.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
			this.m_fontControl.Cursor = System.Windows.Forms.Cursors.Hand;
			this.m_fontControl.Location = new System.Drawing.Point(85, 58);
			this.m_fontControl.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
			this.m_fontControl.Name = "m_fontControl";
			this.m_fontControl.Size = new System.Drawing.Size(122, 23);
			this.m_fontControl.TabIndex = 1;
			// 
			// m_colorControl
			// 
			this.m_colorControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_colorControl.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
			this.m_colorControl.ForeColor = System.Drawing.Color.White;
			this.m_colorControl.Location = new System.Drawing.Point(271, 58);
			this.m_colorControl.Name = "m_colorControl";
			this.m_colorControl.Size = new System.Drawing.Size(23, 23);
			this.m_colorControl.TabIndex = 2;
			this.m_colorControl.Text = "Text";
			// 
			// m_subsectionGroup
			// 
			this.m_subsectionGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.m_subsectionGroup.Controls.Add(this.m_olayLabel);
			this.m_subsectionGroup.Controls.Add(this.m_rateTrackBar);
			this.m_subsectionGroup.Controls.Add(this.m_watermarkTextLabel);
			this.m_subsectionGroup.Controls.Add(this.m_watermarkRateLabel);
			this.m_subsectionGroup.Location = new System.Drawing.Point(3, 153);
			this.m_subsectionGroup.Name = "m_subsectionGroup";
			this.m_subsectionGroup.Size = new System.Drawing.Size(304, 73);
			this.m_subsectionGroup.TabIndex = 1;
			this.m_subsectionGroup.TabStop = false;
			this.m_subsectionGroup.Text = "Fill rate";
			// 
			// m_antialiasingHintLabel
			// 
			this.m_antialiasingHintLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_antialiasingHintLabel.Location = new System.Drawing.Point(243, 115);
			this.m_antialiasingHintLabel.Name = "m_antialiasingHintLabel";
			this.m_antialiasingHintLabel.Size = new System.Drawing.Size(52, 13);
			this.m_antialiasingHintLabel.TabIndex = 56;
			this.m_antialiasingHintLabel.Text = ">> quality";
			// 
			// m_refIdTipLabel
			// 
			this.m_refIdTipLabel.Location = new System.Drawing.Point(6, 115);
			this.m_refIdTipLabel.Name = "m_refIdTipLabel";
			this.m_refIdTipLabel.Size = new System.Drawing.Size(64, 13);
			this.m_refIdTipLabel.TabIndex = 55;
			this.m_refIdTipLabel.Text = "Antialias:";
			this.m_refIdTipLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// m_transparencyLabel
			// 
			this.m_transparencyLabel.Location = new System.Drawing.Point(6, 93);
			this.m_transparencyLabel.Name = "m_transparencyLabel";
			this.m_transparencyLabel.Size = new System.Drawing.Size(201, 13);
			this.m_transparencyLabel.TabIndex = 54;
			this.m_transparencyLabel.Text = "Transparency 100%";
			// 
			// m_transparencyTrackBar
			// 
			this.m_transparencyTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.m_transparencyTrackBar.AutoSize = false;
			this.m_transparencyTrackBar.Location = new System.Drawing.Point(76, 112);
			this.m_transparencyTrackBar.Maximum = 100;
			this.m_transparencyTrackBar.Name = "m_transparencyTrackBar";
			this.m_transparencyTrackBar.Size = new System.Drawing.Size(161, 24);
			this.m_transparencyTrackBar.TabIndex = 53;
			this.m_transparencyTrackBar.TickFrequency = 5;
			this.m_transparencyTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
			// 
			// m_olayLabel
			// 
			this.m_olayLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_olayLabel.Location = new System.Drawing.Point(243, 42);
			this.m_olayLabel.Name = "m_olayLabel";
			this.m_olayLabel.Size = new System.Drawing.Size(55, 13);
			this.m_olayLabel.TabIndex = 51;
			this.m_olayLabel.Text = "Density";
			// 
			// m_rateTrackBar
			// 
			this.m_rateTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.m_rateTrackBar.AutoSize = false;
			this.m_rateTrackBar.LargeChange = 10;
			this.m_rateTrackBar.Location = new System.Drawing.Point(76, 39);
			this.m_rateTrackBar.Maximum = 100;
			this.m_rateTrackBar.Name = "m_rateTrackBar";
			this.m_rateTrackBar.Size = new System.Drawing.Size(161, 24);
			this.m_rateTrackBar.TabIndex = 48;
			this.m_rateTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
			// 
			// m_watermarkTextLabel
			// 
			this.m_watermarkTextLabel.Location = new System.Drawing.Point(6, 42);
			this.m_watermarkTextLabel.Name = "m_watermarkTextLabel";
			this.m_watermarkTextLabel.Size = new System.Drawing.Size(64, 13);
			this.m_watermarkTextLabel.TabIndex = 50;
			this.m_watermarkTextLabel.Text = "Percents";
			this.m_watermarkTextLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// m_watermarkRateLabel
			// 
			this.m_watermarkRateLabel.Location = new System.Drawing.Point(6, 20);
			this.m_watermarkRateLabel.Name = "m_watermarkRateLabel";
			this.m_watermarkRateLabel.Size = new System.Drawing.Size(235, 13);
			this.m_watermarkRateLabel.TabIndex = 49;
			this.m_watermarkRateLabel.Text = "Fill rate 100%";
			// 
			// TiledTextOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_subsectionGroup);
			this.Controls.Add(this.m_textBoxGroup);
			this.Controls.Add(this.m_fontButton);
			this.Name = "TiledTextOptions";
			this.Size = new System.Drawing.Size(310, 271);
			this.m_textBoxGroup.ResumeLayout(false);
			this.m_textBoxGroup.PerformLayout();
			this.m_subsectionGroup.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_transparencyTrackBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_rateTrackBar)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
