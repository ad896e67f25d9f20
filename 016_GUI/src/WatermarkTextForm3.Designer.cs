using System.Windows.Forms;
using Bytescout.Watermarking.GUI;
using Bytescout.Watermarking.GUI.Properties;

partial class WatermarkTextForm3
{
    private System.ComponentModel.IContainer components = null;
    private TextBox txtWatermarkText;
    private CheckBox chkSmoothing;
    private FontControl emulatedControl1;
    private Label label5;
    private ColorControl cmbTextColor;
    private TabControl tabControl1;
    private TabPage tabPage1;
    private TabPage tabPage2;
    private Panel panel1;
    private Label label6;
    private ComboBox txtAlignment;
    private GroupBox grpTransparency;
    private NumericUpDown numTransparency;
    private Label label9;
    private Label label12;
    private TrackBar trkTransparency;
    private Button btnCancel;
    private Button btnEditText;
    private Button mnuHelp;
    private GroupBox grpWatermarkLocationStyle;
    private MarginsEditor marginsEditor1;
    private TextBox txtY;
    private Label txtYLabel;
    private TextBox txtX;
    private Label txtXLabel;
    private Label labelLocationMargins;
    private ComboBox cmbMarginsUnits;
    private CheckBox cmbUseAbsolutePosition;
    private GroupBox groupBox2;
    private ComboBox cmbWatermarkLocation;
    private PlacementControl placementControl1;
    private GroupBox groupBox1;
    private Label label10;
    private ComboBox cmbAbsoluteCoordinateUnits;
    private NumericUpDown numWBottom;
    private NumericUpDown numWRight;
    private NumericUpDown numWTop;
    private NumericUpDown numWLeft;
    private Label label1;
    private Label label8;
    private Label label7;
    private Label label4;
    private Label label2;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WatermarkTextForm3));
        this.txtWatermarkText = new System.Windows.Forms.TextBox();
        this.chkSmoothing = new System.Windows.Forms.CheckBox();
        this.label1 = new System.Windows.Forms.Label();
        this.label5 = new System.Windows.Forms.Label();
        this.tabControl1 = new System.Windows.Forms.TabControl();
        this.tabPage1 = new System.Windows.Forms.TabPage();
        this.btnEditText = new System.Windows.Forms.Button();
        this.grpTransparency = new System.Windows.Forms.GroupBox();
        this.label9 = new System.Windows.Forms.Label();
        this.label12 = new System.Windows.Forms.Label();
        this.trkTransparency = new System.Windows.Forms.TrackBar();
        this.numTransparency = new System.Windows.Forms.NumericUpDown();
        this.label6 = new System.Windows.Forms.Label();
        this.txtAlignment = new System.Windows.Forms.ComboBox();
        this.cmbTextColor = new Bytescout.Watermarking.GUI.ColorControl();
        this.emulatedControl1 = new Bytescout.Watermarking.GUI.FontControl();
        this.tabPage2 = new System.Windows.Forms.TabPage();
        this.grpWatermarkLocationStyle = new System.Windows.Forms.GroupBox();
        this.marginsEditor1 = new Bytescout.Watermarking.GUI.MarginsEditor();
        this.txtY = new System.Windows.Forms.TextBox();
        this.txtYLabel = new System.Windows.Forms.Label();
        this.txtX = new System.Windows.Forms.TextBox();
        this.txtXLabel = new System.Windows.Forms.Label();
        this.labelLocationMargins = new System.Windows.Forms.Label();
        this.cmbAbsoluteCoordinateUnits = new System.Windows.Forms.ComboBox();
        this.cmbUseAbsolutePosition = new System.Windows.Forms.CheckBox();
        this.groupBox2 = new System.Windows.Forms.GroupBox();
        this.cmbWatermarkLocation = new System.Windows.Forms.ComboBox();
        this.placementControl1 = new Bytescout.Watermarking.GUI.PlacementControl();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.label10 = new System.Windows.Forms.Label();
        this.cmbMarginsUnits = new System.Windows.Forms.ComboBox();
        this.numWRight = new System.Windows.Forms.NumericUpDown();
        this.numWBottom = new System.Windows.Forms.NumericUpDown();
        this.numWTop = new System.Windows.Forms.NumericUpDown();
        this.numWLeft = new System.Windows.Forms.NumericUpDown();
        this.label8 = new System.Windows.Forms.Label();
        this.label7 = new System.Windows.Forms.Label();
        this.label4 = new System.Windows.Forms.Label();
        this.label2 = new System.Windows.Forms.Label();
        this.panel1 = new System.Windows.Forms.Panel();
        this.mnuHelp = new System.Windows.Forms.Button();
        this.btnCancel = new System.Windows.Forms.Button();
        this.tabControl1.SuspendLayout();
        this.tabPage1.SuspendLayout();
        this.grpTransparency.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.trkTransparency)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numTransparency)).BeginInit();
        this.tabPage2.SuspendLayout();
        this.grpWatermarkLocationStyle.SuspendLayout();
        this.groupBox2.SuspendLayout();
        this.groupBox1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.numWRight)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numWBottom)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numWTop)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numWLeft)).BeginInit();
        this.panel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // txtWatermarkText
        // 
        this.txtWatermarkText.AcceptsReturn = true;
        this.txtWatermarkText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.txtWatermarkText.Location = new System.Drawing.Point(100, 10);
        this.txtWatermarkText.Margin = new System.Windows.Forms.Padding(3, 10, 6, 3);
        this.txtWatermarkText.Multiline = true;
        this.txtWatermarkText.Name = "txtWatermarkText";
        this.txtWatermarkText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        this.txtWatermarkText.Size = new System.Drawing.Size(258, 52);
        this.txtWatermarkText.TabIndex = 0;
        this.txtWatermarkText.DoubleClick += new System.EventHandler(this.InternalHelpRequest);
        // 
        // chkSmoothing
        // 
        this.chkSmoothing.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.chkSmoothing.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.chkSmoothing.Location = new System.Drawing.Point(165, 101);
        this.chkSmoothing.Name = "chkSmoothing";
        this.chkSmoothing.Size = new System.Drawing.Size(193, 17);
        this.chkSmoothing.TabIndex = 7;
        this.chkSmoothing.Text = "Smoothing (Antialiasing)";
        this.chkSmoothing.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.chkSmoothing.UseVisualStyleBackColor = true;
        // 
        // label1
        // 
        this.label1.Location = new System.Drawing.Point(3, 68);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(91, 23);
        this.label1.TabIndex = 28;
        this.label1.Text = "Font";
        this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // label5
        // 
        this.label5.Location = new System.Drawing.Point(3, 97);
        this.label5.Name = "label5";
        this.label5.Size = new System.Drawing.Size(91, 23);
        this.label5.TabIndex = 33;
        this.label5.Text = "Text color";
        this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // tabControl1
        // 
        this.tabControl1.Controls.Add(this.tabPage1);
        this.tabControl1.Controls.Add(this.tabPage2);
        this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tabControl1.Location = new System.Drawing.Point(6, 6);
        this.tabControl1.Name = "tabControl1";
        this.tabControl1.SelectedIndex = 0;
        this.tabControl1.Size = new System.Drawing.Size(372, 340);
        this.tabControl1.TabIndex = 0;
        // 
        // tabPage1
        // 
        this.tabPage1.Controls.Add(this.btnEditText);
        this.tabPage1.Controls.Add(this.grpTransparency);
        this.tabPage1.Controls.Add(this.label6);
        this.tabPage1.Controls.Add(this.txtAlignment);
        this.tabPage1.Controls.Add(this.label5);
        this.tabPage1.Controls.Add(this.cmbTextColor);
        this.tabPage1.Controls.Add(this.txtWatermarkText);
        this.tabPage1.Controls.Add(this.emulatedControl1);
        this.tabPage1.Controls.Add(this.chkSmoothing);
        this.tabPage1.Controls.Add(this.label1);
        this.tabPage1.Location = new System.Drawing.Point(4, 22);
        this.tabPage1.Name = "tabPage1";
        this.tabPage1.Size = new System.Drawing.Size(364, 314);
        this.tabPage1.TabIndex = 0;
        this.tabPage1.Text = "Text";
        // 
        // btnEditText
        // 
        this.btnEditText.Location = new System.Drawing.Point(3, 10);
        this.btnEditText.Name = "btnEditText";
        this.btnEditText.Size = new System.Drawing.Size(91, 23);
        this.btnEditText.TabIndex = 39;
        this.btnEditText.Text = "Edit text";
        this.btnEditText.UseVisualStyleBackColor = true;
        this.btnEditText.Click += new System.EventHandler(this.btnEditText_Click);
        // 
        // grpTransparency
        // 
        this.grpTransparency.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.grpTransparency.Controls.Add(this.label9);
        this.grpTransparency.Controls.Add(this.label12);
        this.grpTransparency.Controls.Add(this.trkTransparency);
        this.grpTransparency.Controls.Add(this.numTransparency);
        this.grpTransparency.Location = new System.Drawing.Point(3, 155);
        this.grpTransparency.Name = "grpTransparency";
        this.grpTransparency.Size = new System.Drawing.Size(356, 70);
        this.grpTransparency.TabIndex = 38;
        this.grpTransparency.TabStop = false;
        this.grpTransparency.Text = "Opacity";
        // 
        // label9
        // 
        this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.label9.Location = new System.Drawing.Point(248, 46);
        this.label9.Name = "label9";
        this.label9.Size = new System.Drawing.Size(93, 13);
        this.label9.TabIndex = 45;
        this.label9.Text = "Opaque";
        this.label9.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // label12
        // 
        this.label12.Location = new System.Drawing.Point(67, 46);
        this.label12.Name = "label12";
        this.label12.Size = new System.Drawing.Size(116, 13);
        this.label12.TabIndex = 44;
        this.label12.Text = "Transparent";
        // 
        // trkTransparency
        // 
        this.trkTransparency.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.trkTransparency.AutoSize = false;
        this.trkTransparency.Location = new System.Drawing.Point(61, 19);
        this.trkTransparency.Maximum = 100;
        this.trkTransparency.Name = "trkTransparency";
        this.trkTransparency.Size = new System.Drawing.Size(285, 24);
        this.trkTransparency.TabIndex = 43;
        this.trkTransparency.TickFrequency = 5;
        this.trkTransparency.TickStyle = System.Windows.Forms.TickStyle.None;
        // 
        // numTransparency
        // 
        this.numTransparency.Location = new System.Drawing.Point(10, 21);
        this.numTransparency.Name = "numTransparency";
        this.numTransparency.Size = new System.Drawing.Size(47, 20);
        this.numTransparency.TabIndex = 35;
        // 
        // label6
        // 
        this.label6.Location = new System.Drawing.Point(3, 124);
        this.label6.Name = "label6";
        this.label6.Size = new System.Drawing.Size(91, 23);
        this.label6.TabIndex = 37;
        this.label6.Text = "Alignment";
        this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // txtAlignment
        // 
        this.txtAlignment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.txtAlignment.FormattingEnabled = true;
        this.txtAlignment.Location = new System.Drawing.Point(100, 126);
        this.txtAlignment.Name = "txtAlignment";
        this.txtAlignment.Size = new System.Drawing.Size(156, 21);
        this.txtAlignment.TabIndex = 36;            
        // 
        // cmbTextColor
        // 
        this.cmbTextColor.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
        this.cmbTextColor.ForeColor = System.Drawing.Color.White;
        this.cmbTextColor.Location = new System.Drawing.Point(100, 97);
        this.cmbTextColor.Name = "cmbTextColor";
        this.cmbTextColor.Size = new System.Drawing.Size(23, 23);
        this.cmbTextColor.TabIndex = 32;
        this.cmbTextColor.Text = "colorControl1";
        // 
        // emulatedControl1
        // 
        this.emulatedControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.emulatedControl1.BackColor = System.Drawing.Color.White;
        this.emulatedControl1.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
        this.emulatedControl1.Location = new System.Drawing.Point(100, 68);
        this.emulatedControl1.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
        this.emulatedControl1.Name = "emulatedControl1";
        this.emulatedControl1.Size = new System.Drawing.Size(258, 23);
        this.emulatedControl1.TabIndex = 29;
        // 
        // tabPage2
        // 
        this.tabPage2.Controls.Add(this.grpWatermarkLocationStyle);
        this.tabPage2.Controls.Add(this.groupBox2);
        this.tabPage2.Controls.Add(this.groupBox1);
        this.tabPage2.Location = new System.Drawing.Point(4, 22);
        this.tabPage2.Name = "tabPage2";
        this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
        this.tabPage2.Size = new System.Drawing.Size(364, 314);
        this.tabPage2.TabIndex = 2;
        this.tabPage2.Text = "Position";
        // 
        // grpWatermarkLocationStyle
        // 
        this.grpWatermarkLocationStyle.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.grpWatermarkLocationStyle.Controls.Add(this.marginsEditor1);
        this.grpWatermarkLocationStyle.Controls.Add(this.txtY);
        this.grpWatermarkLocationStyle.Controls.Add(this.txtYLabel);
        this.grpWatermarkLocationStyle.Controls.Add(this.txtX);
        this.grpWatermarkLocationStyle.Controls.Add(this.txtXLabel);
        this.grpWatermarkLocationStyle.Controls.Add(this.labelLocationMargins);
        this.grpWatermarkLocationStyle.Controls.Add(this.cmbAbsoluteCoordinateUnits);
        this.grpWatermarkLocationStyle.Controls.Add(this.cmbUseAbsolutePosition);
        this.grpWatermarkLocationStyle.Location = new System.Drawing.Point(6, 195);
        this.grpWatermarkLocationStyle.Name = "grpWatermarkLocationStyle";
        this.grpWatermarkLocationStyle.Size = new System.Drawing.Size(352, 113);
        this.grpWatermarkLocationStyle.TabIndex = 5;
        this.grpWatermarkLocationStyle.TabStop = false;
        // 
        // marginsEditor1
        // 
        this.marginsEditor1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.marginsEditor1.Location = new System.Drawing.Point(172, 19);
        this.marginsEditor1.MaximumSize = new System.Drawing.Size(101, 76);
        this.marginsEditor1.MinimumSize = new System.Drawing.Size(101, 76);
        this.marginsEditor1.Name = "marginsEditor1";
        this.marginsEditor1.Size = new System.Drawing.Size(101, 76);
        this.marginsEditor1.TabIndex = 16;
        this.marginsEditor1.Units = Bytescout.Watermarking.AbsoluteCoordinateUnits.Pixels;
        this.marginsEditor1.WatermarkPosition = ((System.Drawing.PointF)(resources.GetObject("marginsEditor1.WatermarkPosition")));
        // 
        // txtY
        // 
        this.txtY.Location = new System.Drawing.Point(70, 49);
        this.txtY.Name = "txtY";
        this.txtY.Size = new System.Drawing.Size(42, 20);
        this.txtY.TabIndex = 2;
        // 
        // txtYLabel
        // 
        this.txtYLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.txtYLabel.Location = new System.Drawing.Point(6, 52);
        this.txtYLabel.Name = "txtYLabel";
        this.txtYLabel.Size = new System.Drawing.Size(58, 13);
        this.txtYLabel.TabIndex = 15;
        this.txtYLabel.Text = "Y position:";            
        // 
        // txtX
        // 
        this.txtX.Location = new System.Drawing.Point(70, 23);
        this.txtX.Name = "txtX";
        this.txtX.Size = new System.Drawing.Size(42, 20);
        this.txtX.TabIndex = 1;
        // 
        // txtXLabel
        // 
        this.txtXLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.txtXLabel.Location = new System.Drawing.Point(6, 26);
        this.txtXLabel.Name = "txtXLabel";
        this.txtXLabel.Size = new System.Drawing.Size(58, 13);
        this.txtXLabel.TabIndex = 13;
        this.txtXLabel.Text = "X position:";
        // 
        // labelLocationMargins
        // 
        this.labelLocationMargins.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.labelLocationMargins.Location = new System.Drawing.Point(6, 77);
        this.labelLocationMargins.Name = "labelLocationMargins";
        this.labelLocationMargins.Size = new System.Drawing.Size(58, 13);
        this.labelLocationMargins.TabIndex = 12;
        this.labelLocationMargins.Text = "Units:";            
        // 
        // cmbAbsoluteCoordinateUnits
        // 
        this.cmbAbsoluteCoordinateUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cmbAbsoluteCoordinateUnits.FormattingEnabled = true;
        this.cmbAbsoluteCoordinateUnits.Location = new System.Drawing.Point(70, 74);
        this.cmbAbsoluteCoordinateUnits.Name = "cmbAbsoluteCoordinateUnits";
        this.cmbAbsoluteCoordinateUnits.Size = new System.Drawing.Size(90, 21);
        this.cmbAbsoluteCoordinateUnits.TabIndex = 3;
        // 
        // cmbUseAbsolutePosition
        // 
        this.cmbUseAbsolutePosition.AutoSize = true;
        this.cmbUseAbsolutePosition.BackColor = System.Drawing.SystemColors.Control;
        this.cmbUseAbsolutePosition.Location = new System.Drawing.Point(6, 0);
        this.cmbUseAbsolutePosition.Name = "cmbUseAbsolutePosition";
        this.cmbUseAbsolutePosition.Size = new System.Drawing.Size(114, 17);
        this.cmbUseAbsolutePosition.TabIndex = 0;
        this.cmbUseAbsolutePosition.Text = "Set absolute position";
        this.cmbUseAbsolutePosition.UseVisualStyleBackColor = false;
        // 
        // groupBox2
        // 
        this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.groupBox2.Controls.Add(this.cmbWatermarkLocation);
        this.groupBox2.Controls.Add(this.placementControl1);
        this.groupBox2.Location = new System.Drawing.Point(6, 6);
        this.groupBox2.Name = "groupBox2";
        this.groupBox2.Size = new System.Drawing.Size(352, 73);
        this.groupBox2.TabIndex = 3;
        this.groupBox2.TabStop = false;
        this.groupBox2.Text = "Preset position";
        // 
        // cmbWatermarkLocation
        // 
        this.cmbWatermarkLocation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cmbWatermarkLocation.FormattingEnabled = true;
        this.cmbWatermarkLocation.Location = new System.Drawing.Point(70, 32);
        this.cmbWatermarkLocation.Name = "cmbWatermarkLocation";
        this.cmbWatermarkLocation.Size = new System.Drawing.Size(168, 21);
        this.cmbWatermarkLocation.TabIndex = 8;
        // 
        // placementControl1
        // 
        this.placementControl1.Location = new System.Drawing.Point(9, 19);
        this.placementControl1.Name = "placementControl1";
        this.placementControl1.Size = new System.Drawing.Size(45, 45);
        this.placementControl1.TabIndex = 7;
        // 
        // groupBox1
        // 
        this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.groupBox1.Controls.Add(this.label10);
        this.groupBox1.Controls.Add(this.cmbMarginsUnits);
        this.groupBox1.Controls.Add(this.numWRight);
        this.groupBox1.Controls.Add(this.numWBottom);
        this.groupBox1.Controls.Add(this.numWTop);
        this.groupBox1.Controls.Add(this.numWLeft);
        this.groupBox1.Controls.Add(this.label8);
        this.groupBox1.Controls.Add(this.label7);
        this.groupBox1.Controls.Add(this.label4);
        this.groupBox1.Controls.Add(this.label2);
        this.groupBox1.Location = new System.Drawing.Point(6, 85);
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.Size = new System.Drawing.Size(352, 104);
        this.groupBox1.TabIndex = 4;
        this.groupBox1.TabStop = false;
        this.groupBox1.Text = "Margins";
        // 
        // label10
        // 
        this.label10.Location = new System.Drawing.Point(6, 22);
        this.label10.Name = "label10";
        this.label10.Size = new System.Drawing.Size(58, 13);
        this.label10.TabIndex = 53;
        this.label10.Text = "Units:";
        this.label10.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // cmbMarginsUnits
        // 
        this.cmbMarginsUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cmbMarginsUnits.FormattingEnabled = true;
        this.cmbMarginsUnits.Location = new System.Drawing.Point(70, 19);
        this.cmbMarginsUnits.Name = "cmbMarginsUnits";
        this.cmbMarginsUnits.Size = new System.Drawing.Size(168, 21);
        this.cmbMarginsUnits.TabIndex = 0;
        // 
        // numWRight
        // 
        this.numWRight.Location = new System.Drawing.Point(70, 72);
        this.numWRight.Maximum = new decimal(new int[] {
        10000,
        0,
        0,
        0});
        this.numWRight.Minimum = new decimal(new int[] {
        10000,
        0,
        0,
        -2147483648});
        this.numWRight.Name = "numWRight";
        this.numWRight.Size = new System.Drawing.Size(53, 20);
        this.numWRight.TabIndex = 3;
        // 
        // numWBottom
        // 
        this.numWBottom.Location = new System.Drawing.Point(185, 72);
        this.numWBottom.Maximum = new decimal(new int[] {
        10000,
        0,
        0,
        0});
        this.numWBottom.Minimum = new decimal(new int[] {
        10000,
        0,
        0,
        -2147483648});
        this.numWBottom.Name = "numWBottom";
        this.numWBottom.Size = new System.Drawing.Size(53, 20);
        this.numWBottom.TabIndex = 4;
        // 
        // numWTop
        // 
        this.numWTop.Location = new System.Drawing.Point(185, 46);
        this.numWTop.Maximum = new decimal(new int[] {
        10000,
        0,
        0,
        0});
        this.numWTop.Minimum = new decimal(new int[] {
        10000,
        0,
        0,
        -2147483648});
        this.numWTop.Name = "numWTop";
        this.numWTop.Size = new System.Drawing.Size(53, 20);
        this.numWTop.TabIndex = 2;
        // 
        // numWLeft
        // 
        this.numWLeft.Location = new System.Drawing.Point(70, 46);
        this.numWLeft.Maximum = new decimal(new int[] {
        10000,
        0,
        0,
        0});
        this.numWLeft.Minimum = new decimal(new int[] {
        10000,
        0,
        0,
        -2147483648});
        this.numWLeft.Name = "numWLeft";
        this.numWLeft.Size = new System.Drawing.Size(53, 20);
        this.numWLeft.TabIndex = 1;
        // 
        // label8
        // 
        this.label8.Location = new System.Drawing.Point(129, 74);
        this.label8.Name = "label8";
        this.label8.Size = new System.Drawing.Size(50, 13);
        this.label8.TabIndex = 47;
        this.label8.Text = "Bottom:";
        this.label8.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // label7
        // 
        this.label7.Location = new System.Drawing.Point(6, 74);
        this.label7.Name = "label7";
        this.label7.Size = new System.Drawing.Size(58, 13);
        this.label7.TabIndex = 46;
        this.label7.Text = "Right:";
        this.label7.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // label4
        // 
        this.label4.Location = new System.Drawing.Point(6, 48);
        this.label4.Name = "label4";
        this.label4.Size = new System.Drawing.Size(58, 13);
        this.label4.TabIndex = 44;
        this.label4.Text = "Left:";
        this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // label2
        // 
        this.label2.Location = new System.Drawing.Point(129, 48);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(50, 13);
        this.label2.TabIndex = 45;
        this.label2.Text = "Top:";
        this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
        // 
        // panel1
        // 
        this.panel1.Controls.Add(this.mnuHelp);
        this.panel1.Controls.Add(this.btnCancel);
        this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.panel1.Location = new System.Drawing.Point(6, 346);
        this.panel1.Name = "panel1";
        this.panel1.Size = new System.Drawing.Size(372, 35);
        this.panel1.TabIndex = 1;
        // 
        // mnuHelp
        // 
        this.mnuHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        this.mnuHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
        this.mnuHelp.Image = Resources.dcf;
        this.mnuHelp.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.mnuHelp.Location = new System.Drawing.Point(3, 9);
        this.mnuHelp.Name = "mnuHelp";
        this.mnuHelp.Size = new System.Drawing.Size(190, 23);
        this.mnuHelp.TabIndex = 0;
        this.mnuHelp.Text = "Need help with watermarking?";
        this.mnuHelp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
        this.mnuHelp.UseVisualStyleBackColor = true;
        this.mnuHelp.Click += new System.EventHandler(this.mnuHelp_Click);
        // 
        // btnCancel
        // 
        this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.btnCancel.Location = new System.Drawing.Point(297, 9);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size(75, 23);
        this.btnCancel.TabIndex = 1;
        this.btnCancel.Text = "Done";
        this.btnCancel.UseVisualStyleBackColor = true;
        // 
        // WatermarkTextForm3
        // 
        this.AcceptButton = this.btnCancel;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.btnCancel;
        this.ClientSize = new System.Drawing.Size(384, 387);
        this.Controls.Add(this.tabControl1);
        this.Controls.Add(this.panel1);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "SimpleTextForm";
        this.Padding = new System.Windows.Forms.Padding(6);
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Simple Text Watermark";
        this.tabControl1.ResumeLayout(false);
        this.tabPage1.ResumeLayout(false);
        this.tabPage1.PerformLayout();
        this.grpTransparency.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.trkTransparency)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numTransparency)).EndInit();
        this.tabPage2.ResumeLayout(false);
        this.grpWatermarkLocationStyle.ResumeLayout(false);
        this.grpWatermarkLocationStyle.PerformLayout();
        this.groupBox2.ResumeLayout(false);
        this.groupBox1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.numWRight)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numWBottom)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numWTop)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numWLeft)).EndInit();
        this.panel1.ResumeLayout(false);
        this.ResumeLayout(false);

    }
}
