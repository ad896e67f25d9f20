/*
 * Provides a WinForms panel that edits a simple text watermark: its text, font, colour,
 * transparency and either a preset placement or an absolute position. Values flow from the Config
 * into the watermark object through ReadSettings, then from the watermark into the widgets through
 * UpdateControls. Each change handler writes the widget value into the watermark first and then
 * into the Config. Settings are reloaded every time the control gets a parent, and the Config is
 * saved when it loses one in subsection mode. The dialogs opened here edit the same watermark and
 * Config, and the widgets are refreshed once a dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Bytescout.Watermarking.Presets;
using Bytescout.Watermarking;

namespace Bytescout.Watermarking.GUI
{
    public class SimpleTextOptions : UserControl
    {
        /// <summary>
        /// The preset object that the widgets edit directly; it is passed in by the caller and
        /// shared with the dialogs opened from this control.
        /// </summary>
        readonly Bytescout.Watermarking.Presets.SimpleText watermark;
        /// <summary>
        /// Settings store that mirrors every edit, so a later ReadSettings reproduces the same
        /// watermark.
        /// </summary>
        readonly Config cfg;

        /// <summary>
        /// Translated "Transparency:" prefix, cached by UpdateControls so that the trackbar handler
        /// can rebuild the label without another lookup.
        /// </summary>
        private string transparencyLabelText;

        private IContainer components;
        private TextBox textBoxText;
        private Label labelFont;
        private FontControl fontControl;
        private Label labelColor;
        private ColorControl colorControl;
        private Button buttonMoreOptions;
        private GroupBox groupBoxText;
        private GroupBox groupBoxPlacement;
        private Label labelTransparencyMax;
        private Label labelTransparencyMin;
        private Label labelTransparency;
        private TrackBar trackBarTransparency;
        private ComboBox placementControlsComboBox;
        private PlacementControl placementControl;
        private Button buttonEditText;
        private CheckBox checkboxUseAbsolutePositioning;
        private Button buttonEditAbsolutePosition;

        /// <summary>
        /// Widgets stay unpopulated after construction, because UpdateControls only runs from
        /// OnParentChanged or after a dialog closes.
        /// </summary>
        public SimpleTextOptions(Presets.SimpleText watermark, Config cfg)
        {
            this.watermark = watermark;
            this.cfg = cfg;
            InitializeComponent();
            Startup.Translator.LocalizeForm(this);

            // Create placements list
            placementControlsComboBox.Items.Add(Startup.Translator.GetString("placementTopLeft", "Top left"));
            // The combo index is cast to and from WatermarkPlacement, so these nine items must
            // stay in this order. For example, "Center" is added fifth and is therefore index 4.
            placementControlsComboBox.Items.Add(Startup.Translator.GetString("placementTopCenter", "Top center"));
            placementControlsComboBox.Items.Add(Startup.Translator.GetString("placementTopRight", "Top right"));
            placementControlsComboBox.Items.Add(Startup.Translator.GetString("placementMiddleLeft", "Middle left"));
            placementControlsComboBox.Items.Add(Startup.Translator.GetString("placementMiddleCenter", "Center"));
            placementControlsComboBox.Items.Add(Startup.Translator.GetString("placementMiddleRight", "Middle right"));
            placementControlsComboBox.Items.Add(Startup.Translator.GetString("placementBottomLeft", "Bottom left"));
            placementControlsComboBox.Items.Add(Startup.Translator.GetString("placementBottomCenter", "Bottom center"));
            placementControlsComboBox.Items.Add(Startup.Translator.GetString("placementBottomRight", "Bottom right"));

            ReadSettings();
        }

        /// <summary>
        /// A new parent reloads from Config, which discards any watermark changes that were not
        /// mirrored there. A null parent saves the Config only when it is a subsection.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            if (this.Parent != null)
            {
                ReadSettings();
                UpdateControls();
            }
            else if (cfg.Subsection)
            {
                cfg.Save();
            }

            base.OnParentChanged(e);
        }

        /// <summary>
        /// Copies every Config value onto the watermark without touching the widgets. The margins
        /// are rebuilt from four Config distances plus their unit.
        /// </summary>
        private void ReadSettings()
        {
            watermark.Text = cfg.WatermarkText;
            watermark.Font = cfg.Font;
            watermark.TextColor = cfg.TextColor;
            watermark.Transparency = cfg.Transparency;
            watermark.Placement = cfg.Placement;
            // A new WatermarkMargins object is created from the four margin distances and the
            // margin unit.
            watermark.Margins = new WatermarkMargins(cfg.LeftMargin, cfg.TopMargin, cfg.RightMargin, cfg.BottomMargin, cfg.MarginUnits);
            watermark.Alignment = cfg.TextAlignment;
            watermark.AntialiasedText = cfg.Antialiasing;
            watermark.UseAbsolutePositioning = cfg.UseAbsolutePositioning;
            watermark.AbsoluteCoordinateUnits = cfg.AbsoluteCoordinateUnits;
            watermark.AbsoluteX = cfg.AbsoluteX;
            watermark.AbsoluteY = cfg.AbsoluteY;
        }

        /// <summary>
        /// Handlers are detached so the assignments below do not echo back into the watermark and
        /// Config. Removing a handler that was never attached is a no-op, so the first call works,
        /// and each call leaves exactly one subscription.
        /// </summary>
        private void UpdateControls()
        {
            textBoxText.TextChanged -= this.textBoxText_TextChanged;
            fontControl.FontChanged -= this.fontControl_FontChanged;
            colorControl.ForeColorChanged -= this.colorControl_ForeColorChanged;
            trackBarTransparency.ValueChanged -= this.trackBar1_ValueChanged;
            placementControl.PlacementChanged -= this.placementControl_PlacementChanged;
            placementControlsComboBox.SelectedIndexChanged -= this.placementControlsComboBox_SelectedIndexChanged;
            checkboxUseAbsolutePositioning.CheckedChanged -= this.checkboxUseAbsolutePositioning_CheckedChanged;

            textBoxText.Text = watermark.Text;
            fontControl.Font = watermark.Font;
            colorControl.ForeColor = watermark.TextColor;
            // The trackbar runs from 0 to 100, so a transparency of 30 shows "Transparency: 30". A
            // value outside that range makes the Value assignment throw
            // ArgumentOutOfRangeException.
            transparencyLabelText = Startup.Translator.GetString("Transparency:", "Transparency:");
            labelTransparency.Text = String.Format("{0} {1}", transparencyLabelText, watermark.Transparency);
            trackBarTransparency.Value = watermark.Transparency;
            placementControl.Placement = watermark.Placement;
            placementControlsComboBox.SelectedIndex = (int)watermark.Placement;
            checkboxUseAbsolutePositioning.Checked = watermark.UseAbsolutePositioning;
            // Absolute mode disables both preset placement widgets and enables only the position
            // button. The checkbox handler repeats this rule.
            placementControl.Enabled = !watermark.UseAbsolutePositioning;
            placementControlsComboBox.Enabled = !watermark.UseAbsolutePositioning;
            buttonEditAbsolutePosition.Enabled = watermark.UseAbsolutePositioning;

            textBoxText.TextChanged += this.textBoxText_TextChanged;
            fontControl.FontChanged += this.fontControl_FontChanged;
            colorControl.ForeColorChanged += this.colorControl_ForeColorChanged;
            trackBarTransparency.ValueChanged += this.trackBar1_ValueChanged;
            placementControl.PlacementChanged += this.placementControl_PlacementChanged; 
            placementControlsComboBox.SelectedIndexChanged += this.placementControlsComboBox_SelectedIndexChanged;
            checkboxUseAbsolutePositioning.CheckedChanged += this.checkboxUseAbsolutePositioning_CheckedChanged;
        }

        private void textBoxText_TextChanged(object sender, EventArgs e)
        {
            watermark.Text = textBoxText.Text;
            cfg.WatermarkText = watermark.Text;
        }

        private void fontControl_FontChanged(object sender, EventArgs e)
        {
            watermark.Font = fontControl.Font;
            cfg.Font = watermark.Font;            
        }

        private void colorControl_ForeColorChanged(object sender, EventArgs e)
        {
            watermark.TextColor = colorControl.ForeColor;
            cfg.TextColor = watermark.TextColor;
        }

        /// <summary>
        /// The guard skips work when the value already matches, which avoids rewriting the label
        /// and the Config.
        /// </summary>
        private void trackBar1_ValueChanged(object sender, System.EventArgs e)
        {
            if (watermark.Transparency != trackBarTransparency.Value)
            {
                watermark.Transparency = trackBarTransparency.Value;
                labelTransparency.Text = String.Format("{0} {1}", transparencyLabelText, watermark.Transparency);

                cfg.Transparency = watermark.Transparency;
            }
        }

        /// <summary>
        /// The grid and the combo update each other. The watermark is updated first, so the echo
        /// event from the other widget finds no difference and stops.
        /// </summary>
        private void placementControl_PlacementChanged(object sender, EventArgs e)
        {
            if (watermark.Placement != placementControl.Placement)
            {
                watermark.Placement = placementControl.Placement;
                placementControlsComboBox.SelectedIndex = (int)watermark.Placement;
                cfg.Placement = watermark.Placement;
            }
        }

        /// <summary>
        /// The combo index is converted back to a placement by casting, which is the reverse of the
        /// mapping used in UpdateControls.
        /// </summary>
        private void placementControlsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (watermark.Placement != (WatermarkPlacement)placementControlsComboBox.SelectedIndex)
            {
                watermark.Placement = (WatermarkPlacement)placementControlsComboBox.SelectedIndex;
                placementControl.Placement = watermark.Placement;
                cfg.Placement = watermark.Placement;
            }
        }

        private void checkboxUseAbsolutePositioning_CheckedChanged(object sender, EventArgs e)
        {
            watermark.UseAbsolutePositioning = checkboxUseAbsolutePositioning.Checked;
            cfg.UseAbsolutePositioning = watermark.UseAbsolutePositioning;

            placementControl.Enabled = !watermark.UseAbsolutePositioning;
            placementControlsComboBox.Enabled = !watermark.UseAbsolutePositioning;
            buttonEditAbsolutePosition.Enabled = watermark.UseAbsolutePositioning;
        }

        /// <summary>
        /// Wired to "More options...". The dialog may change the watermark and Config, so the
        /// widgets are refreshed from the watermark afterwards.
        /// </summary>
        private void position_Click(object sender, EventArgs e)
        {
            using (WatermarkTextForm3 dlg = new WatermarkTextForm3(watermark, cfg))
            {
                dlg.ShowDialog();
                UpdateControls();
            }
        }

        /// <summary>
        /// Assigning the result to the text box raises TextChanged, which stores the text in the
        /// watermark and Config. Cancelling leaves everything unchanged.
        /// </summary>
        private void buttonEditText_Click(object sender, System.EventArgs e)
        {            
            using (TextEditor editor = new TextEditor(watermark))
            {                
                editor.EditedText = textBoxText.Text;   

                if (editor.ShowDialog() == DialogResult.OK)
                {
                    textBoxText.Text = editor.EditedText;
                }
            }
        }

        /// <summary>
        /// The inserted text is chosen by the menu item's Tag: a Macro gives its QuotedName, a
        /// string pair gives its Value, and no Tag gives the item caption. Any other sender or Tag
        /// type inserts nothing.
        /// </summary>
        private void macroItem_Click(object sender, EventArgs e)
        {
            string newContent = null;
            if (sender is ToolStripMenuItem)
            {
                if (((ToolStripMenuItem)sender).Tag != null)
                {
                    if (((ToolStripMenuItem)sender).Tag is Macro)
                    {
                        newContent = ((Macro)((ToolStripMenuItem)sender).Tag).QuotedName;
                    }
                    else if (((ToolStripMenuItem)sender).Tag is KeyValuePair<string, string>)
                    {
                        newContent = ((KeyValuePair<string, string>)((ToolStripMenuItem)sender).Tag).Value;
                    }
                }
                else
                {
                    newContent = ((ToolStripMenuItem)sender).Text;
                }
            }

            if (!string.IsNullOrEmpty(newContent))
            {
                // Replacing the selection leaves the caret after the inserted text. The selection
                // is saved before Focus and restored after it, so the caret keeps that position.
                textBoxText.SelectedText = newContent;
                int selectionStart = textBoxText.SelectionStart;
                int selectionLength = textBoxText.SelectionLength;
                textBoxText.Focus();
                textBoxText.SelectionStart = selectionStart;
                textBoxText.SelectionLength = selectionLength;
            }
        }

        /// <summary>
        /// A double-click opens the same editor as the Text button.
        /// </summary>
        private void textBoxText_DoubleClick(object sender, EventArgs e)
        {
        	buttonEditText_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// Same dialog as "More options...", but it opens on the position tab.
        /// </summary>
        private void buttonEditAbsolutePosition_Click(object sender, EventArgs e)
        {
            using (WatermarkTextForm3 dlg = new WatermarkTextForm3(watermark, cfg))
            {
                dlg.ShowPositionTab();
                dlg.ShowDialog();
                UpdateControls();
            }        	
        }

        /// <summary>
        /// Releases the designer container when one exists, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only the click and double-click events are connected here. The change events are
        /// connected by UpdateControls.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxText = new TextBox();
            this.labelFont = new Label();
            this.labelColor = new Label();
            this.buttonMoreOptions = new Button();
            this.groupBoxText = new GroupBox();
            this.buttonEditText = new Button();
            this.labelTransparencyMax = new Label();
            this.labelTransparencyMin = new Label();
            this.labelTransparency = new Label();
            this.trackBarTransparency = new TrackBar();
            this.fontControl = new FontControl();
            this.colorControl = new ColorControl();
            this.groupBoxPlacement = new GroupBox();
            this.checkboxUseAbsolutePositioning = new CheckBox();
            this.buttonEditAbsolutePosition = new Button();
            this.placementControl = new PlacementControl();
            this.placementControlsComboBox = new ComboBox();
            this.groupBoxText.SuspendLayout();
            ((ISupportInitialize)this.trackBarTransparency).BeginInit();
            this.groupBoxPlacement.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxText
            // 
            this.textBoxText.AcceptsReturn = true;
            this.textBoxText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxText.Location = new Point(85, 16);
            this.textBoxText.Margin = new Padding(3, 10, 6, 3);
            this.textBoxText.Multiline = true;
            this.textBoxText.Name = "textBoxText";
            this.textBoxText.ScrollBars = ScrollBars.Vertical;
            this.textBoxText.Size = new Size(210, 36);
            this.textBoxText.TabIndex = 0;
            this.textBoxText.DoubleClick += new EventHandler(this.textBoxText_DoubleClick);
            // 
            // labelFont
            // 
            this.labelFont.Location = new Point(6, 58);
            this.labelFont.Name = "labelFont";
            this.labelFont.Size = new Size(73, 23);
            this.labelFont.TabIndex = 28;
            this.labelFont.Text = "Font:";
            this.labelFont.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelColor
            // 
            this.labelColor.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.labelColor.Location = new Point(216, 58);
            this.labelColor.Name = "labelColor";
            this.labelColor.Size = new Size(50, 23);
            this.labelColor.TabIndex = 33;
            this.labelColor.Text = "Color:";
            this.labelColor.TextAlign = ContentAlignment.MiddleRight;
            // 
            // buttonMoreOptions
            // 
            this.buttonMoreOptions.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonMoreOptions.Location = new Point(161, 242);
            this.buttonMoreOptions.Name = "buttonMoreOptions";
            this.buttonMoreOptions.Size = new Size(146, 23);
            this.buttonMoreOptions.TabIndex = 2;
            this.buttonMoreOptions.Text = "More options...";
            this.buttonMoreOptions.UseVisualStyleBackColor = true;
            this.buttonMoreOptions.Click += new EventHandler(this.position_Click);
            // 
            // groupBoxText
            // 
            this.groupBoxText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBoxText.Controls.Add(this.buttonEditText);
            this.groupBoxText.Controls.Add(this.labelTransparencyMax);
            this.groupBoxText.Controls.Add(this.labelTransparencyMin);
            this.groupBoxText.Controls.Add(this.labelTransparency);
            this.groupBoxText.Controls.Add(this.trackBarTransparency);
            this.groupBoxText.Controls.Add(this.textBoxText);
            this.groupBoxText.Controls.Add(this.labelFont);
            this.groupBoxText.Controls.Add(this.fontControl);
            this.groupBoxText.Controls.Add(this.colorControl);
            this.groupBoxText.Controls.Add(this.labelColor);
            this.groupBoxText.Location = new Point(3, 3);
            this.groupBoxText.Name = "groupBoxText";
            this.groupBoxText.Size = new Size(304, 144);
            this.groupBoxText.TabIndex = 0;
            this.groupBoxText.TabStop = false;
            this.groupBoxText.Text = "Text";
            // 
            // buttonEditText
            // 
            this.buttonEditText.Location = new Point(6, 19);
            this.buttonEditText.Name = "buttonEditText";
            this.buttonEditText.Size = new Size(73, 23);
            this.buttonEditText.TabIndex = 3;
            this.buttonEditText.Text = "Text";
            this.buttonEditText.UseVisualStyleBackColor = true;
            this.buttonEditText.Click += new EventHandler(this.buttonEditText_Click);
            // 
            // labelTransparencyMax
            // 
            this.labelTransparencyMax.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.labelTransparencyMax.Location = new Point(243, 115);
            this.labelTransparencyMax.Name = "labelTransparencyMax";
            this.labelTransparencyMax.Size = new Size(52, 13);
            this.labelTransparencyMax.TabIndex = 43;
            this.labelTransparencyMax.Text = "Invisible";
            // 
            // labelTransparencyMin
            // 
            this.labelTransparencyMin.Location = new Point(6, 115);
            this.labelTransparencyMin.Name = "labelTransparencyMin";
            this.labelTransparencyMin.Size = new Size(64, 13);
            this.labelTransparencyMin.TabIndex = 42;
            this.labelTransparencyMin.Text = "Opaque";
            this.labelTransparencyMin.TextAlign = ContentAlignment.TopRight;
            // 
            // labelTransparency
            // 
            this.labelTransparency.Location = new Point(6, 93);
            this.labelTransparency.Name = "labelTransparency";
            this.labelTransparency.Size = new Size(201, 13);
            this.labelTransparency.TabIndex = 41;
            this.labelTransparency.Text = "Transparency:";
            // 
            // trackBarTransparency
            // 
            this.trackBarTransparency.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.trackBarTransparency.AutoSize = false;
            this.trackBarTransparency.Location = new Point(76, 112);
            this.trackBarTransparency.Maximum = 100;
            this.trackBarTransparency.Name = "trackBarTransparency";
            this.trackBarTransparency.Size = new Size(161, 24);
            this.trackBarTransparency.TabIndex = 3;
            this.trackBarTransparency.TickFrequency = 5;
            this.trackBarTransparency.TickStyle = TickStyle.None;
            // 
            // fontControl
            // 
            this.fontControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.fontControl.BackColor = Color.White;
            this.fontControl.BorderStyle = CustomBorderStyle.Flat;
            this.fontControl.Cursor = Cursors.Hand;
            this.fontControl.Location = new Point(85, 58);
            this.fontControl.Margin = new Padding(3, 3, 6, 3);
            this.fontControl.Name = "fontControl";
            this.fontControl.Size = new Size(122, 23);
            this.fontControl.TabIndex = 1;
            // 
            // colorControl
            // 
            this.colorControl.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.colorControl.BorderStyle = CustomBorderStyle.Flat;
            this.colorControl.ForeColor = Color.White;
            this.colorControl.Location = new Point(272, 58);
            this.colorControl.Name = "colorControl";
            this.colorControl.Size = new Size(23, 23);
            this.colorControl.TabIndex = 2;
            this.colorControl.Text = "colorControl";
            // 
            // groupBoxPlacement
            // 
            this.groupBoxPlacement.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBoxPlacement.Controls.Add(this.checkboxUseAbsolutePositioning);
            this.groupBoxPlacement.Controls.Add(this.buttonEditAbsolutePosition);
            this.groupBoxPlacement.Controls.Add(this.placementControl);
            this.groupBoxPlacement.Controls.Add(this.placementControlsComboBox);
            this.groupBoxPlacement.Location = new Point(3, 153);
            this.groupBoxPlacement.Name = "groupBoxPlacement";
            this.groupBoxPlacement.Size = new Size(304, 77);
            this.groupBoxPlacement.TabIndex = 1;
            this.groupBoxPlacement.TabStop = false;
            this.groupBoxPlacement.Text = "Placement";
            // 
            // checkboxUseAbsolutePositioning
            // 
            this.checkboxUseAbsolutePositioning.Location = new Point(60, 47);
            this.checkboxUseAbsolutePositioning.Name = "checkboxUseAbsolutePositioning";
            this.checkboxUseAbsolutePositioning.Size = new Size(92, 17);
            this.checkboxUseAbsolutePositioning.TabIndex = 2;
            this.checkboxUseAbsolutePositioning.Text = "Absolute";
            this.checkboxUseAbsolutePositioning.UseVisualStyleBackColor = true;
            // 
            // buttonEditAbsolutePosition
            // 
            this.buttonEditAbsolutePosition.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.buttonEditAbsolutePosition.Location = new Point(158, 43);
            this.buttonEditAbsolutePosition.Name = "buttonEditAbsolutePosition";
            this.buttonEditAbsolutePosition.Size = new Size(140, 23);
            this.buttonEditAbsolutePosition.TabIndex = 3;
            this.buttonEditAbsolutePosition.Text = "Edit position...";
            this.buttonEditAbsolutePosition.UseVisualStyleBackColor = true;
            this.buttonEditAbsolutePosition.Click += new EventHandler(this.buttonEditAbsolutePosition_Click);
            // 
            // placementControl
            // 
            this.placementControl.Location = new Point(9, 19);
            this.placementControl.Name = "placementControl";
            this.placementControl.Size = new Size(45, 45);
            this.placementControl.TabIndex = 0;
            // 
            // placementControlsComboBox
            // 
            this.placementControlsComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.placementControlsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.placementControlsComboBox.FormattingEnabled = true;
            this.placementControlsComboBox.Location = new Point(60, 19);
            this.placementControlsComboBox.Name = "placementControlsComboBox";
            this.placementControlsComboBox.Size = new Size(238, 21);
            this.placementControlsComboBox.TabIndex = 1;
            // 
            // SimpleTextOptions
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxPlacement);
            this.Controls.Add(this.groupBoxText);
            this.Controls.Add(this.buttonMoreOptions);
            this.Name = "SimpleTextOptions";
            this.Size = new Size(310, 268);
            this.groupBoxText.ResumeLayout(false);
            this.groupBoxText.PerformLayout();
            ((ISupportInitialize)this.trackBarTransparency).EndInit();
            this.groupBoxPlacement.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
