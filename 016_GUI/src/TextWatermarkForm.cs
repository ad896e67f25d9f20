/// <summary>
/// Edits a vertical-text watermark preset in a dialog with a text tab and a margins tab, and
/// mirrors every edit into a shared config object. The constructor builds and localizes the
/// controls, fills both combo boxes and loads the preset's values, and only then attaches the
/// change handlers. Each handler copies the control's value into the preset, then copies the
/// preset's value into the matching config property. The edit button and a double-click on the text
/// box open a separate editor, whose accepted text comes back through the text box's change
/// handler.
/// </summary>
internal class TextWatermarkForm : System.Windows.Forms.Form {
    /// <summary>
    /// Every handler changes this object in place; the readonly field is never replaced.
    /// </summary>
    private readonly Bytescout.Watermarking.Presets.TextFitsPageVertical preset;
    private readonly Bytescout.Watermarking.GUI.Config config;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TextBox textBoxText;
    private System.Windows.Forms.Label labelFont;
    private Bytescout.Watermarking.GUI.FontControl fontControl;
    private System.Windows.Forms.TabControl tabControl;
    private System.Windows.Forms.TabPage tabPageText;
    private System.Windows.Forms.TabPage tabPageMargins;
    private System.Windows.Forms.Panel panelBottom;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonEditText;
    private System.Windows.Forms.Button buttonExit;
    private System.Windows.Forms.ComboBox comboBoxRotation;
    private System.Windows.Forms.Label labelRotation;
    private System.Windows.Forms.GroupBox groupBoxMargins;
    private System.Windows.Forms.Label labelUnits;
    private System.Windows.Forms.ComboBox comboBoxUnits;
    private System.Windows.Forms.NumericUpDown numericRight;
    private System.Windows.Forms.NumericUpDown numericBottom;
    private System.Windows.Forms.NumericUpDown numericTop;
    private System.Windows.Forms.NumericUpDown numericLeft;
    private System.Windows.Forms.Label labelBottom;
    private System.Windows.Forms.Label labelRight;
    private System.Windows.Forms.Label labelLeft;
    private System.Windows.Forms.Label labelTop;
    public TextWatermarkForm(Bytescout.Watermarking.Presets.TextFitsPageVertical preset, Bytescout.Watermarking.GUI.Config config) {
        this.preset = preset;
        this.config = config;
        InitializeComponent();
        // Localization runs after InitializeComponent because it needs the controls to exist; the
        // two items per combo are added afterwards, and the SelectedIndex assignments below rely
        // on them.
        Startup.Translator.LocalizeForm(this);
        comboBoxRotation.Items.Add(Startup.Translator.GetString(StringTable.Get(38047), StringTable.Get(38047)));
        comboBoxRotation.Items.Add(Startup.Translator.GetString(StringTable.Get(38021), StringTable.Get(38021)));
        comboBoxUnits.Items.Add(Startup.Translator.GetString(StringTable.Get(38068), StringTable.Get(38068)));
        comboBoxUnits.Items.Add(Startup.Translator.GetString(StringTable.Get(38077), StringTable.Get(38077)));
        textBoxText.Text = preset.Text;
        fontControl.Font = preset.Font;
        // The enum is cast straight to an item index, so rotation and unit values must be 0 or 1;
        // any other value makes the SelectedIndex setter throw.
        comboBoxRotation.SelectedIndex = (int)preset.TextRotation;
        comboBoxUnits.SelectedIndex = (int)preset.Margins.Units;
        // A margin outside the -10000 to 10000 range set in InitializeComponent makes the Value
        // setter throw ArgumentOutOfRangeException.
        numericLeft.Value = (decimal)preset.Margins.Left;
        numericTop.Value = (decimal)preset.Margins.Top;
        numericRight.Value = (decimal)preset.Margins.Right;
        numericBottom.Value = (decimal)preset.Margins.Bottom;
        // Handlers are attached only after all values are loaded, so filling the controls does not
        // write back into the preset or the config.
        textBoxText.TextChanged += new System.EventHandler(TextBoxText_TextChanged);
        fontControl.FontChanged += new System.EventHandler(FontControl_FontChanged);
        comboBoxRotation.SelectedIndexChanged += new System.EventHandler(ComboBoxRotation_SelectedIndexChanged);
        comboBoxUnits.SelectedIndexChanged += new System.EventHandler(ComboBoxUnits_SelectedIndexChanged);
        numericLeft.ValueChanged += new System.EventHandler(NumericLeft_ValueChanged);
        numericTop.ValueChanged += new System.EventHandler(NumericTop_ValueChanged);
        numericRight.ValueChanged += new System.EventHandler(NumericRight_ValueChanged);
        numericBottom.ValueChanged += new System.EventHandler(NumericBottom_ValueChanged);
    }
    private void TextBoxText_TextChanged(object sender, System.EventArgs e) {
        preset.Text = textBoxText.Text;
        config.WatermarkText = preset.Text;
    }
    private void FontControl_FontChanged(object sender, System.EventArgs e) {
        preset.Font = fontControl.Font;
        config.Font = preset.Font;
    }
    private void ComboBoxRotation_SelectedIndexChanged(object sender, System.EventArgs e) {
        // Skips the write when the selection already matches the preset; with rotation 1 stored,
        // picking index 0 sets both the preset and the config to 0.
        if((int)preset.TextRotation != comboBoxRotation.SelectedIndex) {
            preset.TextRotation = (Bytescout.Watermarking.Presets.TextRotation)comboBoxRotation.SelectedIndex;
            config.VerticalTextRotation = preset.TextRotation;
        }
    }
    private void ComboBoxUnits_SelectedIndexChanged(object sender, System.EventArgs e) {
        if((int)preset.Margins.Units != comboBoxUnits.SelectedIndex) {
            preset.Margins.Units = (Bytescout.Watermarking.WatermarkMarginUnits)comboBoxUnits.SelectedIndex;
            config.MarginUnits = preset.Margins.Units;
        }
    }
    private void NumericLeft_ValueChanged(object sender, System.EventArgs e) {
        // The decimal-to-int cast truncates toward zero, so a value of 2.7 is stored as 2.
        preset.Margins.Left = (int)numericLeft.Value;
        config.LeftMargin = preset.Margins.Left;
    }
    private void NumericTop_ValueChanged(object sender, System.EventArgs e) {
        preset.Margins.Top = (int)numericTop.Value;
        config.TopMargin = preset.Margins.Top;
    }
    private void NumericRight_ValueChanged(object sender, System.EventArgs e) {
        preset.Margins.Right = (int)numericRight.Value;
        config.RightMargin = preset.Margins.Right;
    }
    private void NumericBottom_ValueChanged(object sender, System.EventArgs e) {
        preset.Margins.Bottom = (int)numericBottom.Value;
        config.BottomMargin = preset.Margins.Bottom;
    }
    private void ButtonEditText_Click(object sender, System.EventArgs e) {
        // The editor is disposed when the block ends; its text is copied back only on OK, and that
        // assignment raises TextChanged, which updates the preset and the config.
        using(Bytescout.Watermarking.GUI.TextEditor te = new Bytescout.Watermarking.GUI.TextEditor(preset)) {
            te.EditedText = textBoxText.Text;
            if(te.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                textBoxText.Text = te.EditedText;
            }
        }
    }
    /// <summary>
    /// Hands the preview to a shared handler and does nothing when none is set; it does not close this
    /// form itself.
    /// </summary>
    private void ButtonExit_Click(object sender, System.EventArgs e) {
        if(Startup.PreviewHandler != null) {
            Startup.PreviewHandler.Invoke(this, System.EventArgs.Empty);
        }
    }
    /// <summary>
    /// Reuses the edit-button path, so both ways of opening the editor behave the same.
    /// </summary>
    private void TextBoxText_DoubleClick(object sender, System.EventArgs e) {
        ButtonEditText_Click(this, System.EventArgs.Empty);
    }
    protected override void Dispose(bool disposing) {
        if(disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    /// <summary>
    /// Suspends layout while properties are set and gives each margin spinner a range of -10000 to
    /// 10000; OK is both the accept and the cancel button, so Enter and Escape both close the
    /// dialog with OK.
    /// </summary>
    private void InitializeComponent() {
        textBoxText = new System.Windows.Forms.TextBox();
        labelFont = new System.Windows.Forms.Label();
        tabControl = new System.Windows.Forms.TabControl();
        tabPageText = new System.Windows.Forms.TabPage();
        comboBoxRotation = new System.Windows.Forms.ComboBox();
        labelRotation = new System.Windows.Forms.Label();
        buttonEditText = new System.Windows.Forms.Button();
        tabPageMargins = new System.Windows.Forms.TabPage();
        groupBoxMargins = new System.Windows.Forms.GroupBox();
        labelUnits = new System.Windows.Forms.Label();
        comboBoxUnits = new System.Windows.Forms.ComboBox();
        numericRight = new System.Windows.Forms.NumericUpDown();
        numericBottom = new System.Windows.Forms.NumericUpDown();
        numericTop = new System.Windows.Forms.NumericUpDown();
        numericLeft = new System.Windows.Forms.NumericUpDown();
        labelBottom = new System.Windows.Forms.Label();
        labelRight = new System.Windows.Forms.Label();
        labelLeft = new System.Windows.Forms.Label();
        labelTop = new System.Windows.Forms.Label();
        panelBottom = new System.Windows.Forms.Panel();
        buttonExit = new System.Windows.Forms.Button();
        buttonOK = new System.Windows.Forms.Button();
        fontControl = new Bytescout.Watermarking.GUI.FontControl();
        tabControl.SuspendLayout();
        tabPageText.SuspendLayout();
        tabPageMargins.SuspendLayout();
        groupBoxMargins.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)numericRight).BeginInit();
        ((System.ComponentModel.ISupportInitialize)numericBottom).BeginInit();
        ((System.ComponentModel.ISupportInitialize)numericTop).BeginInit();
        ((System.ComponentModel.ISupportInitialize)numericLeft).BeginInit();
        panelBottom.SuspendLayout();
        this.SuspendLayout();
        // 
        // textBoxText
        // 
        textBoxText.AcceptsReturn = true;
        textBoxText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        textBoxText.Location = new System.Drawing.Point(102, 10);
        textBoxText.Margin = new System.Windows.Forms.Padding(3, 10, 6, 3);
        textBoxText.Multiline = true;
        textBoxText.Name = StringTable.Get(38052);
        textBoxText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        textBoxText.Size = new System.Drawing.Size(256, 52);
        textBoxText.TabIndex = 1;
        textBoxText.DoubleClick += new System.EventHandler(TextBoxText_DoubleClick);
        // 
        // labelFont
        // 
        labelFont.Location = new System.Drawing.Point(3, 72);
        labelFont.Name = StringTable.Get(38061);
        labelFont.Size = new System.Drawing.Size(93, 23);
        labelFont.TabIndex = 28;
        labelFont.Text = StringTable.Get(39536);
        labelFont.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // tabControl
        // 
        tabControl.Controls.Add(tabPageText);
        tabControl.Controls.Add(tabPageMargins);
        tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
        tabControl.Location = new System.Drawing.Point(6, 6);
        tabControl.Name = StringTable.Get(38229);
        tabControl.SelectedIndex = 0;
        tabControl.Size = new System.Drawing.Size(372, 204);
        tabControl.TabIndex = 0;
        // 
        // tabPageText
        // 
        tabPageText.BackColor = System.Drawing.SystemColors.Control;
        tabPageText.Controls.Add(comboBoxRotation);
        tabPageText.Controls.Add(labelRotation);
        tabPageText.Controls.Add(buttonEditText);
        tabPageText.Controls.Add(textBoxText);
        tabPageText.Controls.Add(fontControl);
        tabPageText.Controls.Add(labelFont);
        tabPageText.Location = new System.Drawing.Point(4, 22);
        tabPageText.Name = StringTable.Get(38233);
        tabPageText.Size = new System.Drawing.Size(364, 178);
        tabPageText.TabIndex = 0;
        tabPageText.Text = StringTable.Get(38009);
        // 
        // comboBoxRotation
        // 
        comboBoxRotation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        comboBoxRotation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        comboBoxRotation.FormattingEnabled = true;
        comboBoxRotation.Location = new System.Drawing.Point(102, 104);
        comboBoxRotation.Name = StringTable.Get(38208);
        comboBoxRotation.Size = new System.Drawing.Size(256, 21);
        comboBoxRotation.TabIndex = 6;
        // 
        // labelRotation
        // 
        labelRotation.Location = new System.Drawing.Point(3, 107);
        labelRotation.Name = StringTable.Get(38257);
        labelRotation.Size = new System.Drawing.Size(93, 13);
        labelRotation.TabIndex = 57;
        labelRotation.Text = StringTable.Get(38242);
        // 
        // buttonEditText
        // 
        buttonEditText.Location = new System.Drawing.Point(3, 10);
        buttonEditText.Name = StringTable.Get(38166);
        buttonEditText.Size = new System.Drawing.Size(93, 23);
        buttonEditText.TabIndex = 0;
        buttonEditText.Text = StringTable.Get(38009);
        buttonEditText.UseVisualStyleBackColor = true;
        buttonEditText.Click += new System.EventHandler(ButtonEditText_Click);
        // 
        // tabPageMargins
        // 
        tabPageMargins.BackColor = System.Drawing.SystemColors.Control;
        tabPageMargins.Controls.Add(groupBoxMargins);
        tabPageMargins.Location = new System.Drawing.Point(4, 22);
        tabPageMargins.Name = StringTable.Get(38174);
        tabPageMargins.Padding = new System.Windows.Forms.Padding(3);
        tabPageMargins.Size = new System.Drawing.Size(364, 178);
        tabPageMargins.TabIndex = 2;
        tabPageMargins.Text = StringTable.Get(38145);
        // 
        // groupBoxMargins
        // 
        groupBoxMargins.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        groupBoxMargins.Controls.Add(labelUnits);
        groupBoxMargins.Controls.Add(comboBoxUnits);
        groupBoxMargins.Controls.Add(numericRight);
        groupBoxMargins.Controls.Add(numericBottom);
        groupBoxMargins.Controls.Add(numericTop);
        groupBoxMargins.Controls.Add(numericLeft);
        groupBoxMargins.Controls.Add(labelBottom);
        groupBoxMargins.Controls.Add(labelRight);
        groupBoxMargins.Controls.Add(labelLeft);
        groupBoxMargins.Controls.Add(labelTop);
        groupBoxMargins.Location = new System.Drawing.Point(6, 6);
        groupBoxMargins.Name = StringTable.Get(38152);
        groupBoxMargins.Size = new System.Drawing.Size(352, 104);
        groupBoxMargins.TabIndex = 8;
        groupBoxMargins.TabStop = false;
        groupBoxMargins.Text = StringTable.Get(38205);
        // 
        // labelUnits
        // 
        labelUnits.Location = new System.Drawing.Point(6, 22);
        labelUnits.Name = StringTable.Get(38181);
        labelUnits.Size = new System.Drawing.Size(58, 13);
        labelUnits.TabIndex = 53;
        labelUnits.Text = StringTable.Get(38188);
        labelUnits.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // comboBoxUnits
        // 
        comboBoxUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        comboBoxUnits.FormattingEnabled = true;
        comboBoxUnits.Location = new System.Drawing.Point(70, 19);
        comboBoxUnits.Name = StringTable.Get(38358);
        comboBoxUnits.Size = new System.Drawing.Size(168, 21);
        comboBoxUnits.TabIndex = 0;
        // 
        // numericRight
        // 
        numericRight.Location = new System.Drawing.Point(70, 72);
        numericRight.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
        numericRight.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
        numericRight.Name = StringTable.Get(38343);
        numericRight.Size = new System.Drawing.Size(53, 20);
        numericRight.TabIndex = 3;
        // 
        // numericBottom
        // 
        numericBottom.Location = new System.Drawing.Point(185, 72);
        numericBottom.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
        numericBottom.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
        numericBottom.Name = StringTable.Get(38344);
        numericBottom.Size = new System.Drawing.Size(53, 20);
        numericBottom.TabIndex = 4;
        // 
        // numericTop
        // 
        numericTop.Location = new System.Drawing.Point(185, 46);
        numericTop.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
        numericTop.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
        numericTop.Name = StringTable.Get(38392);
        numericTop.Size = new System.Drawing.Size(53, 20);
        numericTop.TabIndex = 2;
        // 
        // numericLeft
        // 
        numericLeft.Location = new System.Drawing.Point(70, 46);
        numericLeft.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
        numericLeft.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
        numericLeft.Name = StringTable.Get(38379);
        numericLeft.Size = new System.Drawing.Size(53, 20);
        numericLeft.TabIndex = 1;
        // 
        // labelBottom
        // 
        labelBottom.Location = new System.Drawing.Point(129, 74);
        labelBottom.Name = StringTable.Get(38301);
        labelBottom.Size = new System.Drawing.Size(50, 13);
        labelBottom.TabIndex = 47;
        labelBottom.Text = StringTable.Get(38275);
        labelBottom.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // labelRight
        // 
        labelRight.Location = new System.Drawing.Point(6, 74);
        labelRight.Name = StringTable.Get(38284);
        labelRight.Size = new System.Drawing.Size(58, 13);
        labelRight.TabIndex = 46;
        labelRight.Text = StringTable.Get(38323);
        labelRight.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // labelLeft
        // 
        labelLeft.Location = new System.Drawing.Point(6, 48);
        labelLeft.Name = StringTable.Get(38333);
        labelLeft.Size = new System.Drawing.Size(58, 13);
        labelLeft.TabIndex = 44;
        labelLeft.Text = StringTable.Get(38309);
        labelLeft.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // labelTop
        // 
        labelTop.Location = new System.Drawing.Point(129, 48);
        labelTop.Name = StringTable.Get(38304);
        labelTop.Size = new System.Drawing.Size(50, 13);
        labelTop.TabIndex = 45;
        labelTop.Text = StringTable.Get(38313);
        labelTop.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // panelBottom
        // 
        panelBottom.Controls.Add(buttonExit);
        panelBottom.Controls.Add(buttonOK);
        panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
        panelBottom.Location = new System.Drawing.Point(6, 210);
        panelBottom.Name = StringTable.Get(38485);
        panelBottom.Size = new System.Drawing.Size(372, 35);
        panelBottom.TabIndex = 1;
        // 
        // buttonExit
        // 
        buttonExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        buttonExit.Font = new System.Drawing.Font(StringTable.Get(39161), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
        buttonExit.Image = Bytescout.Watermarking.GUI.Properties.Resources.dcf;
        buttonExit.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
        buttonExit.Location = new System.Drawing.Point(3, 9);
        buttonExit.Name = StringTable.Get(38490);
        buttonExit.Size = new System.Drawing.Size(190, 23);
        buttonExit.TabIndex = 0;
        buttonExit.Text = StringTable.Get(38479);
        buttonExit.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
        buttonExit.UseVisualStyleBackColor = true;
        buttonExit.Click += new System.EventHandler(ButtonExit_Click);
        // 
        // buttonOK
        // 
        buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
        buttonOK.Location = new System.Drawing.Point(297, 9);
        buttonOK.Name = StringTable.Get(38523);
        buttonOK.Size = new System.Drawing.Size(75, 23);
        buttonOK.TabIndex = 1;
        buttonOK.Text = StringTable.Get(39169);
        buttonOK.UseVisualStyleBackColor = true;
        // 
        // fontControl
        // 
        fontControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
        fontControl.BackColor = System.Drawing.Color.White;
        fontControl.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
        fontControl.Cursor = System.Windows.Forms.Cursors.Hand;
        fontControl.IgnoreFontSize = true;
        fontControl.Location = new System.Drawing.Point(102, 72);
        fontControl.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
        fontControl.Name = StringTable.Get(38501);
        fontControl.Size = new System.Drawing.Size(256, 23);
        fontControl.TabIndex = 2;
        // 
        // TextWatermarkForm
        // 
        AcceptButton = buttonOK;
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        CancelButton = buttonOK;
        ClientSize = new System.Drawing.Size(384, 251);
        Controls.Add(tabControl);
        Controls.Add(panelBottom);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = StringTable.Get(38510);
        Padding = new System.Windows.Forms.Padding(6);
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Text = StringTable.Get(38455);
        tabControl.ResumeLayout(false);
        tabPageText.ResumeLayout(false);
        tabPageText.PerformLayout();
        tabPageMargins.ResumeLayout(false);
        groupBoxMargins.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)numericRight).EndInit();
        ((System.ComponentModel.ISupportInitialize)numericBottom).EndInit();
        ((System.ComponentModel.ISupportInitialize)numericTop).EndInit();
        ((System.ComponentModel.ISupportInitialize)numericLeft).EndInit();
        panelBottom.ResumeLayout(false);
        this.ResumeLayout(false);
    }
}
