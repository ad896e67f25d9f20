/*
 * Edits a TiledTextVertical watermark's text, font, color, antialiasing, alignment, transparency,
 * rotation and fill rate, and writes each change to the watermark and to the shared config at
 * once. The constructor builds and localizes the controls, fills the two combo lists, and copies
 * the watermark's current values into the controls. Only after that does it subscribe the change
 * handlers, so loading the values does not write them back. Each handler copies the control's
 * value into the watermark and then copies the watermark's value into the config. Text can also be
 * edited in a separate TextEditor dialog, whose result returns through the text box's TextChanged
 * path.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Bytescout.Watermarking;
using Bytescout.Watermarking.GUI;
using Bytescout.Watermarking.GUI.Properties;
using Bytescout.Watermarking.Presets;

/// <summary>
/// Modal editor form for one watermark. There is no commit step: every control change updates the
/// watermark object and the config while the dialog is still open.
/// </summary>
internal class TextWatermarkDialog : Form
{
    #region Overrides of Form

    /// <summary>
    /// The watermark and config are stored before anything else so the handlers can use them. The
    /// watermark's Transparency and FillRate must lie in 0..100, its Alignment must map to 0..2,
    /// and its Font must be usable by the font control. Assigning a value outside a control's range
    /// below throws ArgumentOutOfRangeException.
    /// </summary>
    public TextWatermarkDialog (TiledTextVertical watermark, Bytescout.Watermarking.GUI.Config config)
    {
        this.watermark = watermark;
        this.config = config;

        // Creates and lays out every child control. Localization and item filling below need these
        // controls to exist, so this call must run first.
        InitializeComponent ( );

        // Runs after InitializeComponent because it works on the controls already created on this
        // form.
        Startup.Translator.LocalizeForm (this);

        // The order in which items are added sets the index mapping that
        // AlignmentSelectedIndexChanged relies on: item i corresponds to TextAlignment value i.
        // Adding, removing or reordering items here shifts that mapping.
        alignmentComboBox.Items.Add (Startup.Translator.GetString (StringTable.cyb (38309), StringTable.cyb (38309)));
        alignmentComboBox.Items.Add (Startup.Translator.GetString (StringTable.cyb (47481), StringTable.cyb (47481)));
        alignmentComboBox.Items.Add (Startup.Translator.GetString (StringTable.cyb (38323), StringTable.cyb (38323)));

        // Index 0 is Clockwise and index 1 is the other direction, matching the test below and in
        // RotationSelectedIndexChanged.
        rotationComboBox.Items.Add (Startup.Translator.GetString (StringTable.cyb (38047), StringTable.cyb (38047)));
        rotationComboBox.Items.Add (Startup.Translator.GetString (StringTable.cyb (38021), StringTable.cyb (38021)));

        // Controls are filled while no change handler is attached yet, so none of these
        // assignments reaches the watermark or the config.
        textBox.Text = watermark.Text;
        fontControl.Font = watermark.Font;
        colorControl.ForeColor = watermark.TextColor;
        antialiasingCheckBox.Checked = watermark.AntialiasedText;
        // The enum value is used directly as the list index, so only values 0, 1 and 2 select an
        // item. Any other value throws.
        alignmentComboBox.SelectedIndex = (int) watermark.Alignment;
        // Both transparency controls start at the same value. That makes the equality checks in
        // their handlers treat them as already in step.
        transparencyNumericUpDown.Value = watermark.Transparency;
        transparencyTrackBar.Value = watermark.Transparency;
        // Any rotation other than Clockwise is shown as the second item.
        rotationComboBox.SelectedIndex = watermark.TextRotation == TextRotation.Clockwise ? 0 : 1;

        // Fetched once and kept in a field so FillRateValueChanged can rebuild the label with the
        // same caption.
        fillRateText = Startup.Translator.GetString (StringTable.cyb (39980), StringTable.cyb (48088));
        // Label text is the caption followed by the current rate, built from the same format
        // string that FillRateValueChanged uses. A rate of 35 shows the caption with 35 inserted.
        fillRateLabel.Text = string.Format (StringTable.cyb (34068), fillRateText, watermark.FillRate);
        fillRateTrackBar.Value = watermark.FillRate;

        // Subscribed last, after all initial values are in place. Moving these lines above the
        // assignments would push every loaded value straight back into the watermark and config.
        textBox.TextChanged += TextBoxTextChanged;
        fontControl.FontChanged += FontControlFontChanged;
        colorControl.ForeColorChanged += ColorControlForeColorChanged;
        antialiasingCheckBox.CheckedChanged += AntialiasingCheckedChanged;
        alignmentComboBox.SelectedIndexChanged += AlignmentSelectedIndexChanged;
        transparencyNumericUpDown.ValueChanged += TransparencyNumericValueChanged;
        transparencyTrackBar.ValueChanged += TransparencyTrackBarValueChanged;
        rotationComboBox.SelectedIndexChanged += RotationSelectedIndexChanged;
        fillRateTrackBar.ValueChanged += FillRateValueChanged;
    }

    /// <summary>
    /// Disposes the designer container when one exists; the null check covers a form whose
    /// container was never created. Child controls are released by base.Dispose through the form's
    /// control tree.
    /// </summary>
    protected override void Dispose (bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose ( );
        }

        base.Dispose (disposing);
    }

    #endregion


    #region Implementation

    /// <summary>
    /// Single path for text changes. Typing, and the text returned from TextEditor, both arrive
    /// here and update the watermark and the config.
    /// </summary>
    private void TextBoxTextChanged (object sender, EventArgs e)
    {
        watermark.Text = textBox.Text;
        config.WatermarkText = watermark.Text;
    }

    /// <summary>
    /// The font shown by the font control becomes the watermark font, and the config receives the
    /// same instance read back from the watermark.
    /// </summary>
    private void FontControlFontChanged (object sender, EventArgs e)
    {
        watermark.Font = fontControl.Font;
        config.Font = watermark.Font;
    }

    /// <summary>
    /// Reads the color control's ForeColor, which is what the constructor loaded the watermark
    /// color into.
    /// </summary>
    private void ColorControlForeColorChanged (object sender, EventArgs e)
    {
        watermark.TextColor = colorControl.ForeColor;
        config.TextColor = watermark.TextColor;
    }

    /// <summary>
    /// Mirrors the checkbox into the watermark's antialiasing flag and the config.
    /// </summary>
    private void AntialiasingCheckedChanged (object sender, EventArgs e)
    {
        watermark.AntialiasedText = antialiasingCheckBox.Checked;
        config.Antialiasing = watermark.AntialiasedText;
    }

    /// <summary>
    /// Casts the list index straight to the enum, which only works while the item order in the
    /// constructor matches the enum values. With a DropDownList, only listed indices can be chosen.
    /// </summary>
    private void AlignmentSelectedIndexChanged (object sender, EventArgs e)
    {
        watermark.Alignment = (Bytescout.Watermarking.TextAlignment) alignmentComboBox.SelectedIndex;
        config.TextAlignment = watermark.Alignment;
    }

    /// <summary>
    /// The numeric box and the trackbar are each other's mirror. The equality test stops the echo:
    /// typing 40 over a stored 25 sets the watermark to 40 and moves the trackbar to 40, and the
    /// trackbar handler then sees 40 == 40 and does nothing. The config is therefore written once
    /// per user change.
    /// </summary>
    private void TransparencyNumericValueChanged (object sender, EventArgs e)
    {
        int current = watermark.Transparency;
        // The decimal value is cast to int; with the default zero decimal places the box holds
        // whole numbers only.
        int selected = (int) transparencyNumericUpDown.Value;

        if (current != selected)
        {
            watermark.Transparency = (int) transparencyNumericUpDown.Value;
            // Setting the trackbar raises its ValueChanged, which is harmless because the
            // watermark already holds the new value.
            transparencyTrackBar.Value = watermark.Transparency;

            // Transparency is stored in the config under TextFitsPageTransparency.
            config.TextFitsPageTransparency = watermark.Transparency;
        }
    }

    /// <summary>
    /// Counterpart of TransparencyNumericValueChanged with the roles swapped. Dragging the trackbar
    /// from 25 to 60 sets the watermark, then the numeric box, whose handler finds 60 == 60 and
    /// stops.
    /// </summary>
    private void TransparencyTrackBarValueChanged (object sender, EventArgs e)
    {
        int current = watermark.Transparency;
        int selected = transparencyTrackBar.Value;

        if (current != selected)
        {
            watermark.Transparency = transparencyTrackBar.Value;
            // The int converts to decimal implicitly. Both controls share the 0..100 range, so the
            // value always fits.
            transparencyNumericUpDown.Value = watermark.Transparency;

            config.TextFitsPageTransparency = watermark.Transparency;
        }
    }

    /// <summary>
    /// Only index 0 maps to Clockwise; every other index, including an empty selection, maps to
    /// CounterClockwise.
    /// </summary>
    private void RotationSelectedIndexChanged (object sender, EventArgs e)
    {
        watermark.TextRotation = rotationComboBox.SelectedIndex == 0 ? TextRotation.Clockwise : TextRotation.CounterClockwise;
        config.VerticalTextRotation = watermark.TextRotation;
    }

    /// <summary>
    /// The equality guard skips the write when the trackbar already shows the stored rate. When the
    /// rate changes, the label is rebuilt so the shown number follows the slider. Moving from 20 to
    /// 30 updates the watermark, the label and the config in that order.
    /// </summary>
    private void FillRateValueChanged (object sender, EventArgs e)
    {
        int current = watermark.FillRate;
        int selected = fillRateTrackBar.Value;

        if (current != selected)
        {
            watermark.FillRate = fillRateTrackBar.Value;
            fillRateLabel.Text = string.Format (StringTable.cyb (34068), fillRateText, watermark.FillRate);

            config.FillRate = watermark.FillRate;
        }
    }

    /// <summary>
    /// Opens TextEditor as a modal child seeded with the text box's current content rather than the
    /// watermark's. The using block disposes the editor after it closes.
    /// </summary>
    private void EditTextButtonClick (object sender, EventArgs e)
    {
        using (var editor = new TextEditor (watermark))
        {
            editor.EditedText = textBox.Text;

            // Only an OK result copies text back. Any other result leaves the text box, and
            // therefore the watermark and config, unchanged.
            if (editor.ShowDialog ( ) == DialogResult.OK)
            {
                // Writing to the text box raises TextChanged when the text differs, so the edited
                // text reaches the watermark and the config through TextBoxTextChanged.
                textBox.Text = editor.EditedText;
            }
        }
    }

    /// <summary>
    /// Raises the application-wide preview if a handler is registered; with none, the click
    /// does nothing. The dialog itself is not closed here.
    /// </summary>
    private void ExitButtonClick (object sender, EventArgs e)
    {
        if (Startup.PreviewHandler != null)
        {
            Startup.PreviewHandler.Invoke (this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Double-clicking the text box opens the same editor as the edit button.
    /// </summary>
    private void TextBoxDoubleClick (object sender, EventArgs e)
    {
        EditTextButtonClick (this, EventArgs.Empty);
    }

    /// <summary>
    /// Designer layout. Each SuspendLayout and BeginInit below is paired with a ResumeLayout or
    /// EndInit at the end, so property values can be set in any order without layout or range
    /// checks in between.
    /// </summary>
    private void InitializeComponent ( )
    {
        this.textBox = new System.Windows.Forms.TextBox ( );
        this.antialiasingCheckBox = new System.Windows.Forms.CheckBox ( );
        this.fontLabel = new System.Windows.Forms.Label ( );
        this.colorLabel = new System.Windows.Forms.Label ( );
        this.tabControl = new System.Windows.Forms.TabControl ( );
        this.textTabPage = new System.Windows.Forms.TabPage ( );
        this.transparencyGroupBox = new System.Windows.Forms.GroupBox ( );
        this.transparencyMaxLabel = new System.Windows.Forms.Label ( );
        this.transparencyMinLabel = new System.Windows.Forms.Label ( );
        this.transparencyTrackBar = new System.Windows.Forms.TrackBar ( );
        this.transparencyNumericUpDown = new System.Windows.Forms.NumericUpDown ( );
        this.rotationComboBox = new System.Windows.Forms.ComboBox ( );
        this.rotationLabel = new System.Windows.Forms.Label ( );
        this.editTextButton = new System.Windows.Forms.Button ( );
        this.alignmentLabel = new System.Windows.Forms.Label ( );
        this.alignmentComboBox = new System.Windows.Forms.ComboBox ( );
        this.fillTabPage = new System.Windows.Forms.TabPage ( );
        this.fillRateMaxLabel = new System.Windows.Forms.Label ( );
        this.fillRateTrackBar = new System.Windows.Forms.TrackBar ( );
        this.fillRateMinLabel = new System.Windows.Forms.Label ( );
        this.fillRateLabel = new System.Windows.Forms.Label ( );
        this.bottomPanel = new System.Windows.Forms.Panel ( );
        this.exitButton = new System.Windows.Forms.Button ( );
        this.okButton = new System.Windows.Forms.Button ( );
        this.maxLabel = new System.Windows.Forms.Label ( );
        this.minLabel = new System.Windows.Forms.Label ( );
        this.colorControl = new Bytescout.Watermarking.GUI.ColorControl ( );
        this.fontControl = new Bytescout.Watermarking.GUI.FontControl ( );
        this.tabControl.SuspendLayout ( );
        this.textTabPage.SuspendLayout ( );
        this.transparencyGroupBox.SuspendLayout ( );
        ((System.ComponentModel.ISupportInitialize) (this.transparencyTrackBar)).BeginInit ( );
        ((System.ComponentModel.ISupportInitialize) (this.transparencyNumericUpDown)).BeginInit ( );
        this.fillTabPage.SuspendLayout ( );
        ((System.ComponentModel.ISupportInitialize) (this.fillRateTrackBar)).BeginInit ( );
        this.bottomPanel.SuspendLayout ( );
        this.SuspendLayout ( );
        // 
        // textBox
        // 
        this.textBox.AcceptsReturn = true;
        // Anchored left and right, so the text box widens and narrows with the form.
        this.textBox.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        this.textBox.Location = new System.Drawing.Point (100, 10);
        this.textBox.Margin = new System.Windows.Forms.Padding (3, 10, 6, 3);
        this.textBox.Multiline = true;
        this.textBox.Name = StringTable.cyb (38052);
        this.textBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        this.textBox.Size = new System.Drawing.Size (258, 52);
        this.textBox.TabIndex = 0;
        // Wired here in the designer, not in the constructor, so double-click works from the
        // moment the form is built.
        this.textBox.DoubleClick += new System.EventHandler (this.TextBoxDoubleClick);
        // 
        // antialiasingCheckBox
        // 
        this.antialiasingCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        // Places the check box to the right of its caption, with the whole control anchored to the
        // right edge.
        this.antialiasingCheckBox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.antialiasingCheckBox.Location = new System.Drawing.Point (174, 101);
        this.antialiasingCheckBox.Name = StringTable.cyb (34300);
        this.antialiasingCheckBox.Size = new System.Drawing.Size (184, 17);
        this.antialiasingCheckBox.TabIndex = 3;
        this.antialiasingCheckBox.Text = StringTable.cyb (34286);
        this.antialiasingCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.antialiasingCheckBox.UseVisualStyleBackColor = true;
        // 
        // fontLabel
        // 
        this.fontLabel.Location = new System.Drawing.Point (3, 68);
        this.fontLabel.Name = StringTable.cyb (38061);
        this.fontLabel.Size = new System.Drawing.Size (91, 23);
        this.fontLabel.TabIndex = 28;
        this.fontLabel.Text = StringTable.cyb (39536);
        this.fontLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // colorLabel
        // 
        this.colorLabel.Location = new System.Drawing.Point (3, 97);
        this.colorLabel.Name = StringTable.cyb (34194);
        this.colorLabel.Size = new System.Drawing.Size (91, 23);
        this.colorLabel.TabIndex = 33;
        this.colorLabel.Text = StringTable.cyb (37840);
        this.colorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // tabControl
        // 
        this.tabControl.Controls.Add (this.textTabPage);
        this.tabControl.Controls.Add (this.fillTabPage);
        // Fills whatever space the bottom-docked panel leaves, because of the order the two are
        // added to the form at the end of this method.
        this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tabControl.Location = new System.Drawing.Point (6, 6);
        this.tabControl.Name = StringTable.cyb (38229);
        this.tabControl.SelectedIndex = 0;
        this.tabControl.Size = new System.Drawing.Size (372, 284);
        this.tabControl.TabIndex = 28;
        // 
        // textTabPage
        // 
        this.textTabPage.BackColor = System.Drawing.SystemColors.Control;
        this.textTabPage.Controls.Add (this.transparencyGroupBox);
        this.textTabPage.Controls.Add (this.rotationComboBox);
        this.textTabPage.Controls.Add (this.rotationLabel);
        this.textTabPage.Controls.Add (this.editTextButton);
        this.textTabPage.Controls.Add (this.alignmentLabel);
        this.textTabPage.Controls.Add (this.alignmentComboBox);
        this.textTabPage.Controls.Add (this.colorLabel);
        this.textTabPage.Controls.Add (this.colorControl);
        this.textTabPage.Controls.Add (this.textBox);
        this.textTabPage.Controls.Add (this.fontControl);
        this.textTabPage.Controls.Add (this.antialiasingCheckBox);
        this.textTabPage.Controls.Add (this.fontLabel);
        this.textTabPage.Location = new System.Drawing.Point (4, 22);
        this.textTabPage.Name = StringTable.cyb (38233);
        this.textTabPage.Size = new System.Drawing.Size (364, 258);
        this.textTabPage.TabIndex = 0;
        this.textTabPage.Text = StringTable.cyb (38009);
        // 
        // transparencyGroupBox
        // 
        this.transparencyGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        this.transparencyGroupBox.Controls.Add (this.transparencyMaxLabel);
        this.transparencyGroupBox.Controls.Add (this.transparencyMinLabel);
        this.transparencyGroupBox.Controls.Add (this.transparencyTrackBar);
        this.transparencyGroupBox.Controls.Add (this.transparencyNumericUpDown);
        this.transparencyGroupBox.Location = new System.Drawing.Point (3, 185);
        this.transparencyGroupBox.Name = StringTable.cyb (33840);
        this.transparencyGroupBox.Size = new System.Drawing.Size (358, 70);
        this.transparencyGroupBox.TabIndex = 50;
        this.transparencyGroupBox.TabStop = false;
        this.transparencyGroupBox.Text = StringTable.cyb (39587);
        // 
        // transparencyMaxLabel
        // 
        this.transparencyMaxLabel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.transparencyMaxLabel.Location = new System.Drawing.Point (250, 46);
        this.transparencyMaxLabel.Name = StringTable.cyb (33824);
        this.transparencyMaxLabel.Size = new System.Drawing.Size (93, 13);
        this.transparencyMaxLabel.TabIndex = 45;
        this.transparencyMaxLabel.Text = StringTable.cyb (33832);
        this.transparencyMaxLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // transparencyMinLabel
        // 
        this.transparencyMinLabel.Location = new System.Drawing.Point (67, 46);
        this.transparencyMinLabel.Name = StringTable.cyb (34003);
        this.transparencyMinLabel.Size = new System.Drawing.Size (116, 13);
        this.transparencyMinLabel.TabIndex = 44;
        this.transparencyMinLabel.Text = StringTable.cyb (34011);
        // 
        // transparencyTrackBar
        // 
        this.transparencyTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        // Turning AutoSize off lets the trackbar keep the 24-pixel height set below instead of its
        // default height.
        this.transparencyTrackBar.AutoSize = false;
        this.transparencyTrackBar.Location = new System.Drawing.Point (61, 19);
        // Upper bound 100 with the default minimum of 0. This matches the numeric box's default
        // range, so either control can always take the other's value.
        this.transparencyTrackBar.Maximum = 100;
        this.transparencyTrackBar.Name = StringTable.cyb (33990);
        this.transparencyTrackBar.Size = new System.Drawing.Size (287, 24);
        this.transparencyTrackBar.TabIndex = 43;
        this.transparencyTrackBar.TickFrequency = 5;
        // No tick marks are drawn, so the slider shows only the thumb.
        this.transparencyTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
        // 
        // transparencyNumericUpDown
        // 
        this.transparencyNumericUpDown.Location = new System.Drawing.Point (10, 21);
        this.transparencyNumericUpDown.Name = StringTable.cyb (34037);
        this.transparencyNumericUpDown.Size = new System.Drawing.Size (47, 20);
        this.transparencyNumericUpDown.TabIndex = 35;
        // 
        // rotationComboBox
        // 
        this.rotationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.rotationComboBox.FormattingEnabled = true;
        this.rotationComboBox.Location = new System.Drawing.Point (100, 153);
        this.rotationComboBox.Name = StringTable.cyb (48078);
        this.rotationComboBox.Size = new System.Drawing.Size (156, 21);
        this.rotationComboBox.TabIndex = 5;
        // 
        // rotationLabel
        // 
        this.rotationLabel.Location = new System.Drawing.Point (3, 156);
        this.rotationLabel.Name = StringTable.cyb (48114);
        this.rotationLabel.Size = new System.Drawing.Size (91, 13);
        this.rotationLabel.TabIndex = 48;
        this.rotationLabel.Text = StringTable.cyb (48103);
        // 
        // editTextButton
        // 
        this.editTextButton.Location = new System.Drawing.Point (3, 10);
        this.editTextButton.Name = StringTable.cyb (38166);
        this.editTextButton.Size = new System.Drawing.Size (91, 23);
        this.editTextButton.TabIndex = 39;
        this.editTextButton.Text = StringTable.cyb (38009);
        this.editTextButton.UseVisualStyleBackColor = true;
        // Opens the text editor; the text box's double-click handler reuses this same method.
        this.editTextButton.Click += new System.EventHandler (this.EditTextButtonClick);
        // 
        // alignmentLabel
        // 
        this.alignmentLabel.Location = new System.Drawing.Point (3, 124);
        this.alignmentLabel.Name = StringTable.cyb (47370);
        this.alignmentLabel.Size = new System.Drawing.Size (91, 23);
        this.alignmentLabel.TabIndex = 37;
        this.alignmentLabel.Text = StringTable.cyb (47421);
        this.alignmentLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // alignmentComboBox
        // 
        this.alignmentComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.alignmentComboBox.FormattingEnabled = true;
        this.alignmentComboBox.Location = new System.Drawing.Point (100, 126);
        this.alignmentComboBox.Name = StringTable.cyb (47395);
        this.alignmentComboBox.Size = new System.Drawing.Size (156, 21);
        this.alignmentComboBox.TabIndex = 4;
        // 
        // fillTabPage
        // 
        this.fillTabPage.BackColor = System.Drawing.SystemColors.Control;
        this.fillTabPage.Controls.Add (this.fillRateMaxLabel);
        this.fillTabPage.Controls.Add (this.fillRateTrackBar);
        this.fillTabPage.Controls.Add (this.fillRateMinLabel);
        this.fillTabPage.Controls.Add (this.fillRateLabel);
        this.fillTabPage.Location = new System.Drawing.Point (4, 22);
        this.fillTabPage.Name = StringTable.cyb (48198);
        this.fillTabPage.Padding = new System.Windows.Forms.Padding (3);
        this.fillTabPage.Size = new System.Drawing.Size (364, 258);
        this.fillTabPage.TabIndex = 2;
        this.fillTabPage.Text = StringTable.cyb (48021);
        // 
        // fillRateMaxLabel
        // 
        this.fillRateMaxLabel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.fillRateMaxLabel.Location = new System.Drawing.Point (193, 55);
        this.fillRateMaxLabel.Name = StringTable.cyb (48030);
        this.fillRateMaxLabel.Size = new System.Drawing.Size (165, 13);
        this.fillRateMaxLabel.TabIndex = 55;
        this.fillRateMaxLabel.Text = StringTable.cyb (48007);
        this.fillRateMaxLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // fillRateTrackBar
        // 
        this.fillRateTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        this.fillRateTrackBar.AutoSize = false;
        // Page keys and clicks on the track move the fill rate by 10 instead of the default 5.
        this.fillRateTrackBar.LargeChange = 10;
        this.fillRateTrackBar.Location = new System.Drawing.Point (3, 28);
        // Range 0..100 with the default minimum; the constructor's FillRate must fall inside it.
        this.fillRateTrackBar.Maximum = 100;
        this.fillRateTrackBar.Name = StringTable.cyb (48003);
        this.fillRateTrackBar.Size = new System.Drawing.Size (355, 24);
        this.fillRateTrackBar.TabIndex = 52;
        this.fillRateTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
        // 
        // fillRateMinLabel
        // 
        this.fillRateMinLabel.Location = new System.Drawing.Point (3, 55);
        this.fillRateMinLabel.Name = StringTable.cyb (48054);
        this.fillRateMinLabel.Size = new System.Drawing.Size (159, 13);
        this.fillRateMinLabel.TabIndex = 54;
        this.fillRateMinLabel.Text = StringTable.cyb (48063);
        // 
        // fillRateLabel
        // 
        this.fillRateLabel.Location = new System.Drawing.Point (3, 9);
        this.fillRateLabel.Name = StringTable.cyb (48059);
        this.fillRateLabel.Size = new System.Drawing.Size (218, 13);
        this.fillRateLabel.TabIndex = 53;
        // Placeholder text that the constructor replaces with the formatted caption and value.
        this.fillRateLabel.Text = StringTable.cyb (48088);
        // 
        // bottomPanel
        // 
        this.bottomPanel.Controls.Add (this.exitButton);
        this.bottomPanel.Controls.Add (this.okButton);
        // Docked to the bottom so the buttons stay below the tab control whatever the form's
        // height.
        this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.bottomPanel.Location = new System.Drawing.Point (6, 290);
        this.bottomPanel.Name = StringTable.cyb (38485);
        this.bottomPanel.Size = new System.Drawing.Size (372, 35);
        this.bottomPanel.TabIndex = 29;
        // 
        // exitButton
        // 
        this.exitButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        this.exitButton.Font = new System.Drawing.Font (StringTable.cyb (39161), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte) (204)));
        this.exitButton.Image = Resources.dcf;
        this.exitButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.exitButton.Location = new System.Drawing.Point (3, 9);
        this.exitButton.Name = StringTable.cyb (38490);
        this.exitButton.Size = new System.Drawing.Size (190, 23);
        this.exitButton.TabIndex = 4;
        this.exitButton.Text = StringTable.cyb (38479);
        this.exitButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
        this.exitButton.UseVisualStyleBackColor = true;
        // The button has no DialogResult, so clicking it raises the preview handler without
        // closing the form.
        this.exitButton.Click += new System.EventHandler (this.ExitButtonClick);
        // 
        // okButton
        // 
        this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        // On a modally shown form, clicking this button sets the result to OK and closes the form.
        this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.okButton.Location = new System.Drawing.Point (297, 9);
        this.okButton.Name = StringTable.cyb (38523);
        this.okButton.Size = new System.Drawing.Size (75, 23);
        this.okButton.TabIndex = 0;
        this.okButton.Text = StringTable.cyb (39169);
        this.okButton.UseVisualStyleBackColor = true;
        // 
        // maxLabel
        // 
        this.maxLabel.AutoSize = true;
        this.maxLabel.Location = new System.Drawing.Point (255, 45);
        this.maxLabel.Name = StringTable.cyb (37011);
        this.maxLabel.Size = new System.Drawing.Size (27, 13);
        this.maxLabel.TabIndex = 47;
        this.maxLabel.Text = StringTable.cyb (48007);
        // 
        // minLabel
        // 
        this.minLabel.AutoSize = true;
        this.minLabel.Location = new System.Drawing.Point (6, 45);
        this.minLabel.Name = StringTable.cyb (48203);
        this.minLabel.Size = new System.Drawing.Size (24, 13);
        this.minLabel.TabIndex = 46;
        this.minLabel.Text = StringTable.cyb (48063);
        // 
        // colorControl
        // 
        this.colorControl.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
        this.colorControl.ForeColor = System.Drawing.Color.White;
        this.colorControl.Location = new System.Drawing.Point (100, 97);
        this.colorControl.Name = StringTable.cyb (34201);
        this.colorControl.Size = new System.Drawing.Size (23, 23);
        this.colorControl.TabIndex = 2;
        this.colorControl.Text = StringTable.cyb (37688);
        // 
        // fontControl
        // 
        this.fontControl.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        this.fontControl.BackColor = System.Drawing.Color.White;
        this.fontControl.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
        this.fontControl.Cursor = System.Windows.Forms.Cursors.Hand;
        this.fontControl.Location = new System.Drawing.Point (100, 68);
        this.fontControl.Margin = new System.Windows.Forms.Padding (3, 3, 6, 3);
        this.fontControl.Name = StringTable.cyb (38501);
        this.fontControl.Size = new System.Drawing.Size (258, 23);
        this.fontControl.TabIndex = 1;
        // 
        // TextWatermarkDialog
        // 
        this.AcceptButton = this.okButton;
        // The layout was designed at a 6x13 font cell. With Font scaling, sizes are rescaled when
        // the runtime font differs.
        this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        // Escape also presses okButton, so the dialog closes with OK either way. All edits have
        // already been applied live by the handlers.
        this.CancelButton = this.okButton;
        this.ClientSize = new System.Drawing.Size (384, 331);
        // Controls added later dock first: bottomPanel takes the bottom strip, then tabControl
        // fills the rest. Swapping these two lines changes how the space is split.
        this.Controls.Add (this.tabControl);
        this.Controls.Add (this.bottomPanel);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringTable.cyb (48177);
        this.Padding = new System.Windows.Forms.Padding (6);
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        // Centers the dialog over the form that shows it.
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = StringTable.cyb (48341);
        // Resumes the layouts suspended at the top without forcing a pass, except for textTabPage,
        // which gets an explicit PerformLayout.
        this.tabControl.ResumeLayout (false);
        this.textTabPage.ResumeLayout (false);
        this.textTabPage.PerformLayout ( );
        this.transparencyGroupBox.ResumeLayout (false);
        ((System.ComponentModel.ISupportInitialize) (this.transparencyTrackBar)).EndInit ( );
        ((System.ComponentModel.ISupportInitialize) (this.transparencyNumericUpDown)).EndInit ( );
        this.fillTabPage.ResumeLayout (false);
        ((System.ComponentModel.ISupportInitialize) (this.fillRateTrackBar)).EndInit ( );
        this.bottomPanel.ResumeLayout (false);
        this.ResumeLayout (false);
    }

    #endregion


    #region Fields

    /// <summary>
    /// The watermark edited in this dialog.
    /// </summary>
    private readonly TiledTextVertical watermark;

    /// <summary>
    /// The configuration for properties initialized in this GUI.
    /// </summary>
    private readonly Bytescout.Watermarking.GUI.Config config;

    /// <summary>
    /// The localized caption shown in front of the fill rate value.
    /// </summary>
    private readonly string fillRateText;

    /// <summary>
    /// The container.
    /// </summary>
    private IContainer components;

    private TextBox textBox;
    private CheckBox antialiasingCheckBox;
    private Label fontLabel;
    private FontControl fontControl;
    private Label colorLabel;
    private ColorControl colorControl;
    private TabControl tabControl;
    private TabPage textTabPage;
    private TabPage fillTabPage;
    private Panel bottomPanel;
    private Button okButton;
    private Label alignmentLabel;
    private ComboBox alignmentComboBox;
    private Button editTextButton;
    private Button exitButton;
    private Label maxLabel;
    private Label minLabel;
    private ComboBox rotationComboBox;
    private Label rotationLabel;
    private GroupBox transparencyGroupBox;
    private Label transparencyMaxLabel;
    private Label transparencyMinLabel;
    /// <summary>
    /// Kept equal to transparencyNumericUpDown by the two transparency handlers.
    /// </summary>
    private TrackBar transparencyTrackBar;
    private NumericUpDown transparencyNumericUpDown;
    private Label fillRateMaxLabel;
    /// <summary>
    /// Its position is mirrored into fillRateLabel by FillRateValueChanged.
    /// </summary>
    private TrackBar fillRateTrackBar;
    private Label fillRateMinLabel;
    private Label fillRateLabel;

    #endregion
}
