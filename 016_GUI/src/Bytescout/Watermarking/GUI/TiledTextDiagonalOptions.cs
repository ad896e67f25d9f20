/*
 * Edits a tiled diagonal text watermark in a Windows Forms panel and copies every edit into a
 * shared Config. The constructor builds the child controls and loads the watermark from config.
 * Each time the panel gets a parent it reloads from config and fills the controls, and when it is
 * removed it saves the config if Subsection is set. Each change handler writes a control value to
 * the watermark first and then from the watermark to config. The value-change handlers are
 * attached only in UpdateControls, so they stay inactive until the panel first gets a parent.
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
    public class TiledTextDiagonalOptions : UserControl
    {
        /// <summary>
        /// The watermark being edited, shared with TiledTextDialog and TextEditor so their changes
        /// show up here.
        /// </summary>
        private readonly TiledTextDiagonal watermark;

        /// <summary>
        /// Supplies starting values in LoadFromConfig and receives every edit from the handlers.
        /// </summary>
        private readonly Config config;

        /// <summary>
        /// Localized caption cached by UpdateControls and reused by the transparency handler, which
        /// cannot run before UpdateControls has set it.
        /// </summary>
        private string transparencyCaption;

        private string fillRateCaption;

        private IContainer components;

        private TextBox textBox;

        private Label fontLabel;

        private FontControl fontControl;

        private Label colorLabel;

        private ColorControl colorControl;

        private Button tiledTextOptionsButton;

        private GroupBox textGroupBox;

        private GroupBox fillRateGroupBox;

        private Button editTextButton;

        private Label fillRateMaxLabel;

        private TrackBar fillRateTrackBar;

        private Label fillRateMinLabel;

        private Label fillRateLabel;

        private ComboBox rotationComboBox;

        private Label rotationLabel;

        private Label transparencyMaxLabel;

        private Label transparencyMinLabel;

        private Label transparencyLabel;

        private TrackBar transparencyTrackBar;

        /// <summary>
        /// Localization runs after InitializeComponent so the controls exist. The two rotation
        /// items are added afterwards, and their order must stay as it is because index 0 means
        /// Horizontally in UpdateControls and in the rotation handler.
        /// </summary>
        public TiledTextDiagonalOptions(TiledTextDiagonal watermark, Config cfg)
        {
            this.watermark = watermark;
            this.config = cfg;
            this.InitializeComponent();
            Startup.Localizer2.LocalizeForm(this);
            this.rotationComboBox.Items.Add(Startup.Localizer2.GetString(StringTable.cyb(38047), StringTable.cyb(38047)));
            this.rotationComboBox.Items.Add(Startup.Localizer2.GetString(StringTable.cyb(38021), StringTable.cyb(38021)));
            // Only the watermark is set here; the controls are filled later, when OnParentChanged
            // calls UpdateControls.
            this.LoadFromConfig();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            // Reloading on every attach picks up config changes made while the panel was detached.
            if (base.Parent != null)
            {
                this.LoadFromConfig();
                this.UpdateControls();
            }
            else if (this.config.Subsection)
            {
                // Removal from a parent is the point where edits are saved, and only when
                // config.Subsection is set.
                this.config.Save();
            }
            base.OnParentChanged(e);
        }

        /// <summary>
        /// Copies eight settings into the watermark, including alignment and antialiasing, which
        /// have no control on this panel.
        /// </summary>
        private void LoadFromConfig()
        {
            this.watermark.Text = this.config.WatermarkText;
            this.watermark.Font = this.config.Font;
            this.watermark.TextColor = this.config.TextColor;
            // Loads from TextFitsPageTransparency, the field the transparency handler writes back to.
            this.watermark.Transparency = this.config.TextFitsPageTransparency;
            this.watermark.Alignment = this.config.TextAlignment;
            this.watermark.AntialiasedText = this.config.Antialiasing;
            this.watermark.TextRotation = this.config.VerticalTextRotation;
            this.watermark.FillRate = this.config.FillRate;
        }

        /// <summary>
        /// Handlers are removed while values are pushed into the controls and added back at the
        /// end, so filling the controls does not write back to the watermark or config.
        /// </summary>
        private void UpdateControls()
        {
            this.textBox.TextChanged -= new EventHandler(this.TextBox_TextChanged);
            this.fontControl.FontChanged -= new EventHandler(this.FontControl_FontChanged);
            this.colorControl.ForeColorChanged -= new EventHandler(this.ColorControl_ForeColorChanged);
            this.transparencyTrackBar.ValueChanged -= new EventHandler(this.TransparencyTrackBar_ValueChanged);
            this.rotationComboBox.SelectedIndexChanged -= new EventHandler(this.RotationComboBox_SelectedIndexChanged);
            this.fillRateTrackBar.ValueChanged -= new EventHandler(this.FillRateTrackBar_ValueChanged);
            this.textBox.Text = this.watermark.Text;
            this.fontControl.Font = this.watermark.Font;
            this.colorControl.ForeColor = this.watermark.TextColor;
            this.transparencyCaption = Startup.Localizer2.GetString(StringTable.cyb(39587), StringTable.cyb(39587));
            this.transparencyLabel.Text = string.Format(StringTable.cyb(34068), this.transparencyCaption, this.watermark.Transparency);
            // The trackbar range is 0 to 100, so a stored transparency outside that range makes
            // this assignment throw.
            this.transparencyTrackBar.Value = this.watermark.Transparency;
            // Any rotation other than Horizontally selects the second item.
            this.rotationComboBox.SelectedIndex = ((this.watermark.TextRotation == TextRotation.Horizontally) ? 0 : 1);
            this.fillRateCaption = Startup.Localizer2.GetString(StringTable.cyb(39980), StringTable.cyb(48088));
            this.fillRateLabel.Text = string.Format(StringTable.cyb(34068), this.fillRateCaption, this.watermark.FillRate);
            // Like transparency, the fill rate must lie within the trackbar's 0 to 100 range.
            this.fillRateTrackBar.Value = this.watermark.FillRate;
            this.textBox.TextChanged += new EventHandler(this.TextBox_TextChanged);
            this.fontControl.FontChanged += new EventHandler(this.FontControl_FontChanged);
            this.colorControl.ForeColorChanged += new EventHandler(this.ColorControl_ForeColorChanged);
            this.transparencyTrackBar.ValueChanged += new EventHandler(this.TransparencyTrackBar_ValueChanged);
            this.rotationComboBox.SelectedIndexChanged += new EventHandler(this.RotationComboBox_SelectedIndexChanged);
            this.fillRateTrackBar.ValueChanged += new EventHandler(this.FillRateTrackBar_ValueChanged);
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            this.watermark.Text = this.textBox.Text;
            this.config.WatermarkText = this.watermark.Text;
        }

        private void FontControl_FontChanged(object sender, EventArgs e)
        {
            this.watermark.Font = this.fontControl.Font;
            this.config.Font = this.watermark.Font;
        }

        private void ColorControl_ForeColorChanged(object sender, EventArgs e)
        {
            this.watermark.TextColor = this.colorControl.ForeColor;
            this.config.TextColor = this.watermark.TextColor;
        }

        private void TransparencyTrackBar_ValueChanged(object sender, EventArgs e)
        {
            // When the value is unchanged, the guard skips the label and config updates.
            if (this.watermark.Transparency != this.transparencyTrackBar.Value)
            {
                this.watermark.Transparency = this.transparencyTrackBar.Value;
                this.transparencyLabel.Text = string.Format(StringTable.cyb(34068), this.transparencyCaption, this.watermark.Transparency);
                this.config.TextFitsPageTransparency = this.watermark.Transparency;
            }
        }

        private void RotationComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 maps to Horizontally and any other index, including -1, maps to Vertically.
            this.watermark.TextRotation = ((this.rotationComboBox.SelectedIndex == 0) ? TextRotation.Horizontally : TextRotation.Vertically);
            this.config.VerticalTextRotation = this.watermark.TextRotation;
        }

        private void FillRateTrackBar_ValueChanged(object sender, EventArgs e)
        {
            if (this.watermark.FillRate != this.fillRateTrackBar.Value)
            {
                this.watermark.FillRate = this.fillRateTrackBar.Value;
                this.fillRateLabel.Text = string.Format(StringTable.cyb(34068), this.fillRateCaption, this.watermark.FillRate);
                this.config.FillRate = this.watermark.FillRate;
            }
        }

        private void TiledTextOptionsButton_Click(object sender, EventArgs e)
        {
            // The dialog edits the same watermark and config, so the controls are refreshed after
            // it closes whatever the result.
            using (TiledTextDialog dialog = new TiledTextDialog(this.watermark, this.config))
            {
                dialog.ShowDialog();
                this.UpdateControls();
            }
        }

        private void EditTextButton_Click(object sender, EventArgs e)
        {
            // Edited text is applied only on OK. Setting textBox.Text fires TextBox_TextChanged,
            // which then updates the watermark and config.
            using (TextEditor textEditor = new TextEditor(this.watermark))
            {
                textEditor.EditedText = this.textBox.Text;
                if (textEditor.ShowDialog() == DialogResult.OK)
                {
                    this.textBox.Text = textEditor.EditedText;
                }
            }
        }

        /// <summary>
        /// Picks the text to insert from the menu item's Tag: its own Text when Tag is null, the
        /// macro's QuotedName for a Macro, or the pair's Value. Any other Tag or sender leaves text
        /// null, and nothing is inserted.
        /// </summary>
        private void InsertMenuItem_Click(object sender, EventArgs e)
        {
            string text = null;
            ToolStripMenuItem menuItem;
            if ((menuItem = (sender as ToolStripMenuItem)) != null)
            {
                if (menuItem.Tag == null)
                {
                    text = menuItem.Text;
                }
                else if (menuItem.Tag is Macro)
                {
                    text = ((Macro)menuItem.Tag).QuotedName;
                }
                else if (menuItem.Tag is KeyValuePair<string, string>)
                {
                    text = ((KeyValuePair<string, string>)menuItem.Tag).Value;
                }
            }
            if (!string.IsNullOrEmpty(text))
            {
                // Replacing the selection leaves the caret after the inserted text. The selection
                // is saved before Focus and restored after it, so gaining focus does not move the
                // caret.
                this.textBox.SelectedText = text;
                int selectionStart = this.textBox.SelectionStart;
                int selectionLength = this.textBox.SelectionLength;
                this.textBox.Focus();
                this.textBox.SelectionStart = selectionStart;
                this.textBox.SelectionLength = selectionLength;
            }
        }

        private void TextBox_DoubleClick(object sender, EventArgs e)
        {
            // A double-click in the text box opens the same editor as the edit button.
            this.EditTextButton_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// Disposes the components container only when it exists, then lets the base class dispose
        /// the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout with both trackbars ranging from 0 to 100. Only DoubleClick and the
        /// two button Click handlers are wired here; the value-change handlers are attached in
        /// UpdateControls.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBox = new TextBox();
            this.fontLabel = new Label();
            this.colorLabel = new Label();
            this.tiledTextOptionsButton = new Button();
            this.textGroupBox = new GroupBox();
            this.transparencyMaxLabel = new Label();
            this.transparencyMinLabel = new Label();
            this.transparencyLabel = new Label();
            this.transparencyTrackBar = new TrackBar();
            this.rotationComboBox = new ComboBox();
            this.rotationLabel = new Label();
            this.editTextButton = new Button();
            this.fillRateGroupBox = new GroupBox();
            this.fillRateMaxLabel = new Label();
            this.fillRateTrackBar = new TrackBar();
            this.fillRateMinLabel = new Label();
            this.fillRateLabel = new Label();
            this.fontControl = new FontControl();
            this.colorControl = new ColorControl();
            this.textGroupBox.SuspendLayout();
            ((ISupportInitialize)this.transparencyTrackBar).BeginInit();
            this.fillRateGroupBox.SuspendLayout();
            ((ISupportInitialize)this.fillRateTrackBar).BeginInit();
            base.SuspendLayout();
            this.textBox.AcceptsReturn = true;
            this.textBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.textBox.Location = new Point(85, 16);
            this.textBox.Margin = new Padding(3, 10, 6, 3);
            this.textBox.Multiline = true;
            this.textBox.Name = StringTable.cyb(38052);
            this.textBox.ScrollBars = ScrollBars.Vertical;
            this.textBox.Size = new Size(209, 36);
            this.textBox.TabIndex = 0;
            this.textBox.DoubleClick += new EventHandler(this.TextBox_DoubleClick);
            this.fontLabel.Location = new Point(6, 58);
            this.fontLabel.Name = StringTable.cyb(38061);
            this.fontLabel.Size = new Size(73, 23);
            this.fontLabel.TabIndex = 28;
            this.fontLabel.Text = StringTable.cyb(39536);
            this.fontLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.colorLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.colorLabel.Location = new Point(216, 58);
            this.colorLabel.Name = StringTable.cyb(34194);
            this.colorLabel.Size = new Size(49, 23);
            this.colorLabel.TabIndex = 33;
            this.colorLabel.Text = StringTable.cyb(37840);
            this.colorLabel.TextAlign = ContentAlignment.MiddleRight;
            this.tiledTextOptionsButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.tiledTextOptionsButton.Location = new Point(161, 268);
            this.tiledTextOptionsButton.Name = StringTable.cyb(38594);
            this.tiledTextOptionsButton.Size = new Size(146, 23);
            this.tiledTextOptionsButton.TabIndex = 2;
            this.tiledTextOptionsButton.Text = StringTable.cyb(38646);
            this.tiledTextOptionsButton.UseVisualStyleBackColor = true;
            this.tiledTextOptionsButton.Click += new EventHandler(this.TiledTextOptionsButton_Click);
            this.textGroupBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.textGroupBox.Controls.Add(this.transparencyMaxLabel);
            this.textGroupBox.Controls.Add(this.transparencyMinLabel);
            this.textGroupBox.Controls.Add(this.transparencyLabel);
            this.textGroupBox.Controls.Add(this.transparencyTrackBar);
            this.textGroupBox.Controls.Add(this.rotationComboBox);
            this.textGroupBox.Controls.Add(this.rotationLabel);
            this.textGroupBox.Controls.Add(this.editTextButton);
            this.textGroupBox.Controls.Add(this.textBox);
            this.textGroupBox.Controls.Add(this.fontLabel);
            this.textGroupBox.Controls.Add(this.fontControl);
            this.textGroupBox.Controls.Add(this.colorControl);
            this.textGroupBox.Controls.Add(this.colorLabel);
            this.textGroupBox.Location = new Point(3, 3);
            this.textGroupBox.Name = StringTable.cyb(38650);
            this.textGroupBox.Size = new Size(304, 175);
            this.textGroupBox.TabIndex = 0;
            this.textGroupBox.TabStop = false;
            this.textGroupBox.Text = StringTable.cyb(38009);
            this.transparencyMaxLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.transparencyMaxLabel.Location = new Point(243, 115);
            this.transparencyMaxLabel.Name = StringTable.cyb(33824);
            this.transparencyMaxLabel.Size = new Size(52, 13);
            this.transparencyMaxLabel.TabIndex = 52;
            this.transparencyMaxLabel.Text = StringTable.cyb(33832);
            this.transparencyMinLabel.Location = new Point(6, 115);
            this.transparencyMinLabel.Name = StringTable.cyb(34003);
            this.transparencyMinLabel.Size = new Size(64, 13);
            this.transparencyMinLabel.TabIndex = 51;
            this.transparencyMinLabel.Text = StringTable.cyb(34011);
            this.transparencyMinLabel.TextAlign = ContentAlignment.TopRight;
            this.transparencyLabel.Location = new Point(6, 93);
            this.transparencyLabel.Name = StringTable.cyb(34073);
            this.transparencyLabel.Size = new Size(201, 13);
            this.transparencyLabel.TabIndex = 50;
            this.transparencyLabel.Text = StringTable.cyb(39587);
            this.transparencyTrackBar.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.transparencyTrackBar.AutoSize = false;
            this.transparencyTrackBar.Location = new Point(76, 112);
            this.transparencyTrackBar.Maximum = 100;
            this.transparencyTrackBar.Name = StringTable.cyb(33990);
            this.transparencyTrackBar.Size = new Size(161, 24);
            this.transparencyTrackBar.TabIndex = 49;
            this.transparencyTrackBar.TickFrequency = 5;
            this.transparencyTrackBar.TickStyle = TickStyle.None;
            this.rotationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.rotationComboBox.FormattingEnabled = true;
            this.rotationComboBox.Location = new Point(85, 144);
            this.rotationComboBox.Name = StringTable.cyb(48078);
            this.rotationComboBox.Size = new Size(144, 21);
            this.rotationComboBox.TabIndex = 47;
            this.rotationLabel.Location = new Point(6, 147);
            this.rotationLabel.Name = StringTable.cyb(48114);
            this.rotationLabel.Size = new Size(73, 13);
            this.rotationLabel.TabIndex = 48;
            this.rotationLabel.Text = StringTable.cyb(48103);
            this.editTextButton.Location = new Point(6, 19);
            this.editTextButton.Name = StringTable.cyb(38166);
            this.editTextButton.Size = new Size(73, 23);
            this.editTextButton.TabIndex = 3;
            this.editTextButton.Text = StringTable.cyb(38009);
            this.editTextButton.UseVisualStyleBackColor = true;
            this.editTextButton.Click += new EventHandler(this.EditTextButton_Click);
            this.fillRateGroupBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.fillRateGroupBox.Controls.Add(this.fillRateMaxLabel);
            this.fillRateGroupBox.Controls.Add(this.fillRateTrackBar);
            this.fillRateGroupBox.Controls.Add(this.fillRateMinLabel);
            this.fillRateGroupBox.Controls.Add(this.fillRateLabel);
            this.fillRateGroupBox.Location = new Point(3, 184);
            this.fillRateGroupBox.Name = StringTable.cyb(48111);
            this.fillRateGroupBox.Size = new Size(304, 75);
            this.fillRateGroupBox.TabIndex = 1;
            this.fillRateGroupBox.TabStop = false;
            this.fillRateGroupBox.Text = StringTable.cyb(48021);
            this.fillRateMaxLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.fillRateMaxLabel.Location = new Point(243, 44);
            this.fillRateMaxLabel.Name = StringTable.cyb(48030);
            this.fillRateMaxLabel.Size = new Size(55, 13);
            this.fillRateMaxLabel.TabIndex = 47;
            this.fillRateMaxLabel.Text = StringTable.cyb(48007);
            this.fillRateTrackBar.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.fillRateTrackBar.AutoSize = false;
            this.fillRateTrackBar.LargeChange = 10;
            this.fillRateTrackBar.Location = new Point(76, 41);
            this.fillRateTrackBar.Maximum = 100;
            this.fillRateTrackBar.Name = StringTable.cyb(48003);
            this.fillRateTrackBar.Size = new Size(161, 24);
            this.fillRateTrackBar.TabIndex = 44;
            this.fillRateTrackBar.TickStyle = TickStyle.None;
            this.fillRateMinLabel.Location = new Point(6, 44);
            this.fillRateMinLabel.Name = StringTable.cyb(48054);
            this.fillRateMinLabel.Size = new Size(64, 13);
            this.fillRateMinLabel.TabIndex = 46;
            this.fillRateMinLabel.Text = StringTable.cyb(48063);
            this.fillRateMinLabel.TextAlign = ContentAlignment.TopRight;
            this.fillRateLabel.Location = new Point(6, 22);
            this.fillRateLabel.Name = StringTable.cyb(48059);
            this.fillRateLabel.Size = new Size(235, 13);
            this.fillRateLabel.TabIndex = 45;
            this.fillRateLabel.Text = StringTable.cyb(48088);
            this.fontControl.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.fontControl.BackColor = Color.White;
            this.fontControl.BorderStyle = CustomBorderStyle.Flat;
            this.fontControl.Cursor = Cursors.Hand;
            this.fontControl.Location = new Point(85, 58);
            this.fontControl.Margin = new Padding(3, 3, 6, 3);
            this.fontControl.Name = StringTable.cyb(38501);
            this.fontControl.Size = new Size(122, 23);
            this.fontControl.TabIndex = 1;
            this.colorControl.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.colorControl.BorderStyle = CustomBorderStyle.Flat;
            this.colorControl.ForeColor = Color.White;
            this.colorControl.Location = new Point(271, 58);
            this.colorControl.Name = StringTable.cyb(34201);
            this.colorControl.Size = new Size(23, 23);
            this.colorControl.TabIndex = 2;
            this.colorControl.Text = StringTable.cyb(37688);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.fillRateGroupBox);
            base.Controls.Add(this.textGroupBox);
            base.Controls.Add(this.tiledTextOptionsButton);
            base.Name = StringTable.cyb(48047);
            base.Size = new Size(310, 294);
            this.textGroupBox.ResumeLayout(false);
            this.textGroupBox.PerformLayout();
            ((ISupportInitialize)this.transparencyTrackBar).EndInit();
            this.fillRateGroupBox.ResumeLayout(false);
            ((ISupportInitialize)this.fillRateTrackBar).EndInit();
            base.ResumeLayout(false);
        }
    }
}
