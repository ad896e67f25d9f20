/// <summary>
/// Shows a fixed-size about dialog whose labels are filled from the executing assembly's
/// attributes. InitializeComponent builds the layout with placeholder texts, and OnLoad then
/// overwrites them through the assembly properties. Each property reads one attribute by reflection
/// on every call. When the attribute is missing, it falls back to an empty string, or to the
/// assembly file name for the title. The only button returns DialogResult.Cancel and is bound to
/// both Enter and Esc.
/// </summary>
internal class AboutForm : System.Windows.Forms.Form {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
    private System.Windows.Forms.PictureBox logoPictureBox;
    private System.Windows.Forms.Label labelProductName;
    private System.Windows.Forms.Label labelVersion;
    private System.Windows.Forms.Label labelCopyright;
    private System.Windows.Forms.Label labelCompanyName;
    private System.Windows.Forms.TextBox textBoxDescription;
    private System.Windows.Forms.Button okButton;

    public AboutForm() {
        InitializeComponent();
    }

    /// <summary>
    /// Overwrites the designer placeholders just before the form appears. base.OnLoad runs last, so
    /// Load handlers already see the final texts. Title and version go through format strings from
    /// the string table, and the product name gets a string-table suffix appended.
    /// </summary>
    protected override void OnLoad(System.EventArgs e) {
        Text = string.Format(StringTable.agf(20466), AssemblyTitle);
        labelProductName.Text = Product + StringTable.agf(20472);
        labelVersion.Text = string.Format(StringTable.agf(20445), Version);
        labelCopyright.Text = Copyright;
        labelCompanyName.Text = Company;
        textBoxDescription.Text = Description;
        base.OnLoad(e);
    }

    public string AssemblyTitle {
        get {
            // Only the first AssemblyTitleAttribute is used; an absent attribute or an empty Title
            // drops to the file-name fallback below.
            object[] cas = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyTitleAttribute), false);
            if (cas.Length > 0) {
                System.Reflection.AssemblyTitleAttribute cat = (System.Reflection.AssemblyTitleAttribute)cas[0];
                if (cat.Title != "") {
                    return cat.Title;
                }
            }
            // CodeBase is the assembly location as a URI string, and only its file name without
            // extension is kept, so an assembly loaded from BarCodeReader.exe gives BarCodeReader.
            return System.IO.Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
        }
    }

    public string Version {
        get {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }

    public string Description {
        get {
            object[] cad = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyDescriptionAttribute), false);
            if (cad.Length == 0) {
                return "";
            }
            return ((System.Reflection.AssemblyDescriptionAttribute)cad[0]).Description;
        }
    }

    public string Product {
        get {
            object[] cae = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
            if (cae.Length == 0) {
                return "";
            }
            return ((System.Reflection.AssemblyProductAttribute)cae[0]).Product;
        }
    }

    public string Copyright {
        get {
            object[] caf = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);
            if (caf.Length == 0) {
                return "";
            }
            return ((System.Reflection.AssemblyCopyrightAttribute)caf[0]).Copyright;
        }
    }

    public string Company {
        get {
            object[] cag = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute), false);
            if (cag.Length == 0) {
                return "";
            }
            return ((System.Reflection.AssemblyCompanyAttribute)cag[0]).Company;
        }
    }

    protected override void Dispose(bool disposing) {
        if (disposing) {
            if (components != null) {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

#region Windows Form Designer generated code

    /// <summary>
    /// Lays out a two-column table: a 64-pixel logo column spans the rows, four 27-pixel rows hold
    /// the labels and the description box takes the rest. okButton is both AcceptButton and
    /// CancelButton.
    /// </summary>
    private void InitializeComponent() {
        tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
        logoPictureBox = new System.Windows.Forms.PictureBox();
        labelProductName = new System.Windows.Forms.Label();
        labelVersion = new System.Windows.Forms.Label();
        labelCopyright = new System.Windows.Forms.Label();
        labelCompanyName = new System.Windows.Forms.Label();
        textBoxDescription = new System.Windows.Forms.TextBox();
        okButton = new System.Windows.Forms.Button();
        tableLayoutPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)logoPictureBox).BeginInit();
        this.SuspendLayout();
        // 
        // tableLayoutPanel
        // 
        tableLayoutPanel.ColumnCount = 2;
        tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 64f));
        tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        tableLayoutPanel.Controls.Add(logoPictureBox, 0, 0);
        tableLayoutPanel.Controls.Add(labelProductName, 1, 0);
        tableLayoutPanel.Controls.Add(labelVersion, 1, 1);
        tableLayoutPanel.Controls.Add(labelCopyright, 1, 2);
        tableLayoutPanel.Controls.Add(labelCompanyName, 1, 3);
        tableLayoutPanel.Controls.Add(textBoxDescription, 1, 4);
        tableLayoutPanel.Location = new System.Drawing.Point(9, 9);
        tableLayoutPanel.Name = StringTable.agf(20417);
        tableLayoutPanel.RowCount = 5;
        tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27f));
        tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27f));
        tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27f));
        tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27f));
        tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
        tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
        tableLayoutPanel.Size = new System.Drawing.Size(417, 231);
        tableLayoutPanel.TabIndex = 0;
        //
        // logoPictureBox
        // 
        logoPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        logoPictureBox.Image = global::BarCodeReader.Properties.Resources.BitmapResource25;
        logoPictureBox.Location = new System.Drawing.Point(3, 3);
        logoPictureBox.Name = StringTable.agf(20272);
        logoPictureBox.Padding = new System.Windows.Forms.Padding(3);
        tableLayoutPanel.SetRowSpan(logoPictureBox, 5);
        logoPictureBox.Size = new System.Drawing.Size(56, 56);
        logoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
        logoPictureBox.TabIndex = 12;
        logoPictureBox.TabStop = false;
        // 
        // labelProductName
        // 
        labelProductName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        labelProductName.Location = new System.Drawing.Point(70, 0);
        labelProductName.Margin = new System.Windows.Forms.Padding(6, 0, 3, 0);
        labelProductName.MaximumSize = new System.Drawing.Size(0, 17);
        labelProductName.Name = StringTable.agf(20257);
        labelProductName.Size = new System.Drawing.Size(344, 17);
        labelProductName.TabIndex = 19;
        labelProductName.Text = StringTable.agf(20240);
        labelProductName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // labelVersion
        // 
        labelVersion.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        labelVersion.Location = new System.Drawing.Point(70, 27);
        labelVersion.Margin = new System.Windows.Forms.Padding(6, 0, 3, 0);
        labelVersion.MaximumSize = new System.Drawing.Size(0, 17);
        labelVersion.Name = StringTable.agf(20227);
        labelVersion.Size = new System.Drawing.Size(344, 17);
        labelVersion.TabIndex = 0;
        labelVersion.Text = StringTable.agf(20342);
        labelVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // labelCopyright
        // 
        labelCopyright.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        labelCopyright.Location = new System.Drawing.Point(70, 54);
        labelCopyright.Margin = new System.Windows.Forms.Padding(6, 0, 3, 0);
        labelCopyright.MaximumSize = new System.Drawing.Size(0, 17);
        labelCopyright.Name = StringTable.agf(20350);
        labelCopyright.Size = new System.Drawing.Size(344, 17);
        labelCopyright.TabIndex = 21;
        labelCopyright.Text = StringTable.agf(20335);
        labelCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // labelCompanyName
        // 
        labelCompanyName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        labelCompanyName.Location = new System.Drawing.Point(70, 81);
        labelCompanyName.Margin = new System.Windows.Forms.Padding(6, 0, 3, 0);
        labelCompanyName.MaximumSize = new System.Drawing.Size(0, 17);
        labelCompanyName.Name = StringTable.agf(20309);
        labelCompanyName.Size = new System.Drawing.Size(344, 17);
        labelCompanyName.TabIndex = 22;
        labelCompanyName.Text = StringTable.agf(20292);
        labelCompanyName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // textBoxDescription
        // 
        textBoxDescription.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        textBoxDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
        textBoxDescription.Location = new System.Drawing.Point(73, 111);
        textBoxDescription.Margin = new System.Windows.Forms.Padding(9, 3, 3, 3);
        textBoxDescription.Multiline = true;
        textBoxDescription.Name = StringTable.agf(20151);
        textBoxDescription.ReadOnly = true;
        textBoxDescription.Size = new System.Drawing.Size(341, 117);
        textBoxDescription.TabIndex = 23;
        textBoxDescription.TabStop = false;
        textBoxDescription.Text = StringTable.agf(20132);
        // 
        // okButton
        // 
        okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        okButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        okButton.Location = new System.Drawing.Point(348, 246);
        okButton.Name = StringTable.agf(20136);
        okButton.Size = new System.Drawing.Size(75, 25);
        okButton.TabIndex = 24;
        okButton.Text = StringTable.agf(20127);
        // 
        // AboutForm
        // 
        this.AcceptButton = okButton;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = okButton;
        this.ClientSize = new System.Drawing.Size(435, 283);
        this.Controls.Add(tableLayoutPanel);
        this.Controls.Add(okButton);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringTable.agf(20123);
        this.Padding = new System.Windows.Forms.Padding(9);
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = StringTable.agf(20098);
        tableLayoutPanel.ResumeLayout(false);
        tableLayoutPanel.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)logoPictureBox).EndInit();
        this.ResumeLayout(false);
    }

#endregion
}
