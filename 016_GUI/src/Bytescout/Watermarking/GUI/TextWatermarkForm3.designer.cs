using System.Windows.Forms;
using Bytescout.Watermarking.GUI.Properties;

namespace Bytescout.Watermarking.GUI
{
    partial class TextWatermarkForm3
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                if ( components != null )
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextWatermarkForm3));
            this.txtText = new System.Windows.Forms.TextBox();
            this.chkAntialiasedText = new System.Windows.Forms.CheckBox();
            this.lblText = new System.Windows.Forms.Label();
            this.lblPosition = new System.Windows.Forms.Label();
            this.tabCoordinates = new System.Windows.Forms.TabControl();
            this.tabGeneral = new System.Windows.Forms.TabPage();
            this.grpTransparency = new System.Windows.Forms.GroupBox();
            this.lblLight = new System.Windows.Forms.Label();
            this.lblSheer = new System.Windows.Forms.Label();
            this.barTransparent = new System.Windows.Forms.TrackBar();
            this.txtTransparent = new System.Windows.Forms.NumericUpDown();
            this.btnCustomizeMacros = new System.Windows.Forms.Button();
            this.cmbBaseline = new System.Windows.Forms.ComboBox();
            this.lblBaseline = new System.Windows.Forms.Label();
            this.lblTextAlignment = new System.Windows.Forms.Label();
            this.cmbTextAlignment = new System.Windows.Forms.ComboBox();
            this.tabPosition = new System.Windows.Forms.TabPage();
            this.grpPositioning = new System.Windows.Forms.GroupBox();
            this.txtCoordinateY = new System.Windows.Forms.TextBox();
            this.lblCordinateY = new System.Windows.Forms.Label();
            this.txtCoordinateX = new System.Windows.Forms.TextBox();
            this.lblCoordinateX = new System.Windows.Forms.Label();
            this.lblUnitsAbsolutePosition = new System.Windows.Forms.Label();
            this.cmbUnitsAbsolutePosition = new System.Windows.Forms.ComboBox();
            this.chkCoordinates = new System.Windows.Forms.CheckBox();
            this.grpAlignment = new System.Windows.Forms.GroupBox();
            this.cmbPosition = new System.Windows.Forms.ComboBox();
            this.pnlBorderMargins = new System.Windows.Forms.GroupBox();
            this.lblUnitsMargin = new System.Windows.Forms.Label();
            this.cmbUnits = new System.Windows.Forms.ComboBox();
            this.txtMarginRight = new System.Windows.Forms.NumericUpDown();
            this.txtMarginBottom = new System.Windows.Forms.NumericUpDown();
            this.txtMarginTop = new System.Windows.Forms.NumericUpDown();
            this.txtMarginLeft = new System.Windows.Forms.NumericUpDown();
            this.lblMarginRight = new System.Windows.Forms.Label();
            this.lblMarginBottom = new System.Windows.Forms.Label();
            this.lblMarginLeft = new System.Windows.Forms.Label();
            this.lblMarginTop = new System.Windows.Forms.Label();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.clrText = new Bytescout.Watermarking.GUI.ColorControl();
            this.fntFont = new Bytescout.Watermarking.GUI.FontControl();
            this.plcDraggablePosition = new Bytescout.Watermarking.GUI.MarginsEditor();
            this.plcTextPosition = new Bytescout.Watermarking.GUI.PlacementControl();
            this.tabCoordinates.SuspendLayout();
            this.tabGeneral.SuspendLayout();
            this.grpTransparency.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barTransparent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTransparent)).BeginInit();
            this.tabPosition.SuspendLayout();
            this.grpPositioning.SuspendLayout();
            this.grpAlignment.SuspendLayout();
            this.pnlBorderMargins.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtMarginRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMarginBottom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMarginTop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMarginLeft)).BeginInit();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtText
            // 
            this.txtText.AcceptsReturn = true;
            this.txtText.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.txtText.Location = new System.Drawing.Point(100, 10);
            this.txtText.Margin = new System.Windows.Forms.Padding(3, 10, 6, 3);
            this.txtText.Multiline = true;
            this.txtText.Name = "txtText";
            this.txtText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtText.Size = new System.Drawing.Size(258, 52);
            this.txtText.TabIndex = 0;
            this.txtText.DoubleClick += new System.EventHandler( this.txtText_DoubleClick );
            // 
            // chkAntialiasedText
            // 
            this.chkAntialiasedText.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.chkAntialiasedText.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkAntialiasedText.Location = new System.Drawing.Point(191, 101);
            this.chkAntialiasedText.Name = "chkAntialiasedText";
            this.chkAntialiasedText.Size = new System.Drawing.Size(167, 17);
            this.chkAntialiasedText.TabIndex = 3;
            this.chkAntialiasedText.Text = "Antialiased";
            this.chkAntialiasedText.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkAntialiasedText.UseVisualStyleBackColor = true;
            // 
            // lblText
            // 
            this.lblText.Location = new System.Drawing.Point(3, 68);
            this.lblText.Name = "lblText";
            this.lblText.Size = new System.Drawing.Size(91, 23);
            this.lblText.TabIndex = 28;
            this.lblText.Text = "Text:";
            this.lblText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblPosition
            // 
            this.lblPosition.Location = new System.Drawing.Point(3, 97);
            this.lblPosition.Name = "lblPosition";
            this.lblPosition.Size = new System.Drawing.Size(91, 23);
            this.lblPosition.TabIndex = 33;
            this.lblPosition.Text = "Text color:";
            this.lblPosition.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tabCoordinates
            // 
            this.tabCoordinates.Controls.Add(this.tabGeneral);
            this.tabCoordinates.Controls.Add(this.tabPosition);
            this.tabCoordinates.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabCoordinates.Location = new System.Drawing.Point(6, 6);
            this.tabCoordinates.Name = "tabCoordinates";
            this.tabCoordinates.SelectedIndex = 0;
            this.tabCoordinates.Size = new System.Drawing.Size(372, 340);
            this.tabCoordinates.TabIndex = 0;
            // 
            // tabGeneral
            // 
            this.tabGeneral.BackColor = System.Drawing.SystemColors.Control;
            this.tabGeneral.Controls.Add(this.grpTransparency);
            this.tabGeneral.Controls.Add(this.btnCustomizeMacros);
            this.tabGeneral.Controls.Add(this.cmbBaseline);
            this.tabGeneral.Controls.Add(this.lblBaseline);
            this.tabGeneral.Controls.Add(this.lblTextAlignment);
            this.tabGeneral.Controls.Add(this.cmbTextAlignment);
            this.tabGeneral.Controls.Add(this.lblPosition);
            this.tabGeneral.Controls.Add(this.clrText);
            this.tabGeneral.Controls.Add(this.txtText);
            this.tabGeneral.Controls.Add(this.fntFont);
            this.tabGeneral.Controls.Add(this.chkAntialiasedText);
            this.tabGeneral.Controls.Add(this.lblText);
            this.tabGeneral.Location = new System.Drawing.Point(4, 22);
            this.tabGeneral.Name = "tabGeneral";
            this.tabGeneral.Size = new System.Drawing.Size(364, 314);
            this.tabGeneral.TabIndex = 0;
            this.tabGeneral.Text = "General";
            // 
            // grpTransparency
            // 
            this.grpTransparency.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.grpTransparency.Controls.Add(this.lblLight);
            this.grpTransparency.Controls.Add(this.lblSheer);
            this.grpTransparency.Controls.Add(this.barTransparent);
            this.grpTransparency.Controls.Add(this.txtTransparent);
            this.grpTransparency.Location = new System.Drawing.Point(3, 183);
            this.grpTransparency.Name = "grpTransparency";
            this.grpTransparency.Size = new System.Drawing.Size(356, 70);
            this.grpTransparency.TabIndex = 51;
            this.grpTransparency.TabStop = false;
            this.grpTransparency.Text = "Transparency";
            // 
            // lblLight
            // 
            this.lblLight.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.lblLight.Location = new System.Drawing.Point(248, 46);
            this.lblLight.Name = "lblLight";
            this.lblLight.Size = new System.Drawing.Size(93, 13);
            this.lblLight.TabIndex = 45;
            this.lblLight.Text = "0 - light";
            this.lblLight.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblSheer
            // 
            this.lblSheer.Location = new System.Drawing.Point(67, 46);
            this.lblSheer.Name = "lblSheer";
            this.lblSheer.Size = new System.Drawing.Size(116, 13);
            this.lblSheer.TabIndex = 44;
            this.lblSheer.Text = "100 - sheer";
            // 
            // barTransparent
            // 
            this.barTransparent.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.barTransparent.AutoSize = false;
            this.barTransparent.Location = new System.Drawing.Point(61, 19);
            this.barTransparent.Maximum = 100;
            this.barTransparent.Name = "barTransparent";
            this.barTransparent.Size = new System.Drawing.Size(285, 24);
            this.barTransparent.TabIndex = 43;
            this.barTransparent.TickFrequency = 5;
            this.barTransparent.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // txtTransparent
            // 
            this.txtTransparent.Location = new System.Drawing.Point(10, 21);
            this.txtTransparent.Name = "txtTransparent";
            this.txtTransparent.Size = new System.Drawing.Size(47, 20);
            this.txtTransparent.TabIndex = 35;
            // 
            // btnCustomizeMacros
            // 
            this.btnCustomizeMacros.Location = new System.Drawing.Point(3, 10);
            this.btnCustomizeMacros.Name = "btnCustomizeMacros";
            this.btnCustomizeMacros.Size = new System.Drawing.Size(91, 23);
            this.btnCustomizeMacros.TabIndex = 50;
            this.btnCustomizeMacros.Text = "General";
            this.btnCustomizeMacros.UseVisualStyleBackColor = true;
            this.btnCustomizeMacros.Click += new System.EventHandler( this.LaunchTextEditor );
            // 
            // cmbBaseline
            // 
            this.cmbBaseline.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBaseline.FormattingEnabled = true;
            this.cmbBaseline.Location = new System.Drawing.Point(100, 153);
            this.cmbBaseline.Name = "cmbBaseline";
            this.cmbBaseline.Size = new System.Drawing.Size(258, 21);
            this.cmbBaseline.TabIndex = 5;
            // 
            // lblBaseline
            // 
            this.lblBaseline.Location = new System.Drawing.Point(3, 156);
            this.lblBaseline.Name = "lblBaseline";
            this.lblBaseline.Size = new System.Drawing.Size(91, 13);
            this.lblBaseline.TabIndex = 49;
            this.lblBaseline.Text = "Baseline:";
            // 
            // lblTextAlignment
            // 
            this.lblTextAlignment.Location = new System.Drawing.Point(3, 124);
            this.lblTextAlignment.Name = "lblTextAlignment";
            this.lblTextAlignment.Size = new System.Drawing.Size(91, 23);
            this.lblTextAlignment.TabIndex = 37;
            this.lblTextAlignment.Text = "Text alignment";
            this.lblTextAlignment.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmbTextAlignment
            // 
            this.cmbTextAlignment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTextAlignment.FormattingEnabled = true;
            this.cmbTextAlignment.Location = new System.Drawing.Point(100, 126);
            this.cmbTextAlignment.Name = "cmbTextAlignment";
            this.cmbTextAlignment.Size = new System.Drawing.Size(134, 21);
            this.cmbTextAlignment.TabIndex = 4;
            // 
            // tabPosition
            // 
            this.tabPosition.BackColor = System.Drawing.SystemColors.Control;
            this.tabPosition.Controls.Add(this.grpPositioning);
            this.tabPosition.Controls.Add(this.grpAlignment);
            this.tabPosition.Controls.Add(this.pnlBorderMargins);
            this.tabPosition.Location = new System.Drawing.Point(4, 22);
            this.tabPosition.Name = "tabPosition";
            this.tabPosition.Padding = new System.Windows.Forms.Padding(3);
            this.tabPosition.Size = new System.Drawing.Size(364, 314);
            this.tabPosition.TabIndex = 2;
            this.tabPosition.Text = "Position";
            // 
            // grpPositioning
            // 
            this.grpPositioning.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                        | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.grpPositioning.Controls.Add(this.plcDraggablePosition);
            this.grpPositioning.Controls.Add(this.txtCoordinateY);
            this.grpPositioning.Controls.Add(this.lblCordinateY);
            this.grpPositioning.Controls.Add(this.txtCoordinateX);
            this.grpPositioning.Controls.Add(this.lblCoordinateX);
            this.grpPositioning.Controls.Add(this.lblUnitsAbsolutePosition);
            this.grpPositioning.Controls.Add(this.cmbUnitsAbsolutePosition);
            this.grpPositioning.Controls.Add(this.chkCoordinates);
            this.grpPositioning.Location = new System.Drawing.Point(6, 195);
            this.grpPositioning.Name = "grpPositioning";
            this.grpPositioning.Size = new System.Drawing.Size(352, 113);
            this.grpPositioning.TabIndex = 8;
            this.grpPositioning.TabStop = false;
            // 
            // txtCoordinateY
            // 
            this.txtCoordinateY.Location = new System.Drawing.Point(70, 49);
            this.txtCoordinateY.Name = "txtCoordinateY";
            this.txtCoordinateY.Size = new System.Drawing.Size(42, 20);
            this.txtCoordinateY.TabIndex = 2;
            // 
            // lblCordinateY
            // 
            this.lblCordinateY.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblCordinateY.Location = new System.Drawing.Point(6, 52);
            this.lblCordinateY.Name = "lblCordinateY";
            this.lblCordinateY.Size = new System.Drawing.Size(58, 13);
            this.lblCordinateY.TabIndex = 15;
            this.lblCordinateY.Text = "Y:";
            // 
            // txtCoordinateX
            // 
            this.txtCoordinateX.Location = new System.Drawing.Point(70, 23);
            this.txtCoordinateX.Name = "txtCoordinateX";
            this.txtCoordinateX.Size = new System.Drawing.Size(42, 20);
            this.txtCoordinateX.TabIndex = 1;
            // 
            // lblCoordinateX
            // 
            this.lblCoordinateX.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblCoordinateX.Location = new System.Drawing.Point(6, 26);
            this.lblCoordinateX.Name = "lblCoordinateX";
            this.lblCoordinateX.Size = new System.Drawing.Size(58, 13);
            this.lblCoordinateX.TabIndex = 13;
            this.lblCoordinateX.Text = "X:";
            // 
            // lblUnitsAbsolutePosition
            // 
            this.lblUnitsAbsolutePosition.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblUnitsAbsolutePosition.Location = new System.Drawing.Point(6, 77);
            this.lblUnitsAbsolutePosition.Name = "lblUnitsAbsolutePosition";
            this.lblUnitsAbsolutePosition.Size = new System.Drawing.Size(58, 13);
            this.lblUnitsAbsolutePosition.TabIndex = 12;
            this.lblUnitsAbsolutePosition.Text = "Units:";
            // 
            // cmbUnitsAbsolutePosition
            // 
            this.cmbUnitsAbsolutePosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbUnitsAbsolutePosition.FormattingEnabled = true;
            this.cmbUnitsAbsolutePosition.Location = new System.Drawing.Point(70, 74);
            this.cmbUnitsAbsolutePosition.Name = "cmbUnitsAbsolutePosition";
            this.cmbUnitsAbsolutePosition.Size = new System.Drawing.Size(90, 21);
            this.cmbUnitsAbsolutePosition.TabIndex = 3;
            // 
            // chkCoordinates
            // 
            this.chkCoordinates.AutoSize = true;
            this.chkCoordinates.BackColor = System.Drawing.SystemColors.Control;
            this.chkCoordinates.Location = new System.Drawing.Point(6, 0);
            this.chkCoordinates.Name = "chkCoordinates";
            this.chkCoordinates.Size = new System.Drawing.Size(114, 17);
            this.chkCoordinates.TabIndex = 0;
            this.chkCoordinates.Text = "Absolute Position";
            this.chkCoordinates.UseVisualStyleBackColor = false;
            // 
            // grpAlignment
            // 
            this.grpAlignment.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.grpAlignment.Controls.Add(this.cmbPosition);
            this.grpAlignment.Controls.Add(this.plcTextPosition);
            this.grpAlignment.Location = new System.Drawing.Point(6, 6);
            this.grpAlignment.Name = "grpAlignment";
            this.grpAlignment.Size = new System.Drawing.Size(352, 73);
            this.grpAlignment.TabIndex = 6;
            this.grpAlignment.TabStop = false;
            this.grpAlignment.Text = "Alignment";
            // 
            // cmbPosition
            // 
            this.cmbPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPosition.FormattingEnabled = true;
            this.cmbPosition.Location = new System.Drawing.Point(70, 32);
            this.cmbPosition.Name = "cmbPosition";
            this.cmbPosition.Size = new System.Drawing.Size(168, 21);
            this.cmbPosition.TabIndex = 8;
            // 
            // pnlBorderMargins
            // 
            this.pnlBorderMargins.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.pnlBorderMargins.Controls.Add(this.lblUnitsMargin);
            this.pnlBorderMargins.Controls.Add(this.cmbUnits);
            this.pnlBorderMargins.Controls.Add(this.txtMarginRight);
            this.pnlBorderMargins.Controls.Add(this.txtMarginBottom);
            this.pnlBorderMargins.Controls.Add(this.txtMarginTop);
            this.pnlBorderMargins.Controls.Add(this.txtMarginLeft);
            this.pnlBorderMargins.Controls.Add(this.lblMarginRight);
            this.pnlBorderMargins.Controls.Add(this.lblMarginBottom);
            this.pnlBorderMargins.Controls.Add(this.lblMarginLeft);
            this.pnlBorderMargins.Controls.Add(this.lblMarginTop);
            this.pnlBorderMargins.Location = new System.Drawing.Point(6, 85);
            this.pnlBorderMargins.Name = "pnlBorderMargins";
            this.pnlBorderMargins.Size = new System.Drawing.Size(352, 104);
            this.pnlBorderMargins.TabIndex = 7;
            this.pnlBorderMargins.TabStop = false;
            this.pnlBorderMargins.Text = "Margins";
            // 
            // lblUnitsMargin
            // 
            this.lblUnitsMargin.Location = new System.Drawing.Point(6, 22);
            this.lblUnitsMargin.Name = "lblUnitsMargin";
            this.lblUnitsMargin.Size = new System.Drawing.Size(58, 13);
            this.lblUnitsMargin.TabIndex = 53;
            this.lblUnitsMargin.Text = "Units:";
            this.lblUnitsMargin.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cmbUnits
            // 
            this.cmbUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbUnits.FormattingEnabled = true;
            this.cmbUnits.Location = new System.Drawing.Point(70, 19);
            this.cmbUnits.Name = "cmbUnits";
            this.cmbUnits.Size = new System.Drawing.Size(168, 21);
            this.cmbUnits.TabIndex = 0;
            // 
            // txtMarginRight
            // 
            this.txtMarginRight.Location = new System.Drawing.Point(185, 72);
            this.txtMarginRight.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.txtMarginRight.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
            this.txtMarginRight.Name = "txtMarginRight";
            this.txtMarginRight.Size = new System.Drawing.Size(53, 20);
            this.txtMarginRight.TabIndex = 3;
            // 
            // txtMarginBottom
            // 
            this.txtMarginBottom.Location = new System.Drawing.Point(70, 72);
            this.txtMarginBottom.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.txtMarginBottom.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
            this.txtMarginBottom.Name = "txtMarginBottom";
            this.txtMarginBottom.Size = new System.Drawing.Size(53, 20);
            this.txtMarginBottom.TabIndex = 4;
            // 
            // txtMarginTop
            // 
            this.txtMarginTop.Location = new System.Drawing.Point(185, 46);
            this.txtMarginTop.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.txtMarginTop.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
            this.txtMarginTop.Name = "txtMarginTop";
            this.txtMarginTop.Size = new System.Drawing.Size(53, 20);
            this.txtMarginTop.TabIndex = 2;
            // 
            // txtMarginLeft
            // 
            this.txtMarginLeft.Location = new System.Drawing.Point(70, 46);
            this.txtMarginLeft.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.txtMarginLeft.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
            this.txtMarginLeft.Name = "txtMarginLeft";
            this.txtMarginLeft.Size = new System.Drawing.Size(53, 20);
            this.txtMarginLeft.TabIndex = 1;
            // 
            // lblMarginRight
            // 
            this.lblMarginRight.Location = new System.Drawing.Point(129, 74);
            this.lblMarginRight.Name = "lblMarginRight";
            this.lblMarginRight.Size = new System.Drawing.Size(50, 13);
            this.lblMarginRight.TabIndex = 47;
            this.lblMarginRight.Text = "Right:";
            this.lblMarginRight.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblMarginBottom
            // 
            this.lblMarginBottom.Location = new System.Drawing.Point(6, 74);
            this.lblMarginBottom.Name = "lblMarginBottom";
            this.lblMarginBottom.Size = new System.Drawing.Size(58, 13);
            this.lblMarginBottom.TabIndex = 46;
            this.lblMarginBottom.Text = "Bottom:";
            this.lblMarginBottom.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblMarginLeft
            // 
            this.lblMarginLeft.Location = new System.Drawing.Point(6, 48);
            this.lblMarginLeft.Name = "lblMarginLeft";
            this.lblMarginLeft.Size = new System.Drawing.Size(58, 13);
            this.lblMarginLeft.TabIndex = 44;
            this.lblMarginLeft.Text = "Left:";
            this.lblMarginLeft.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblMarginTop
            // 
            this.lblMarginTop.Location = new System.Drawing.Point(129, 48);
            this.lblMarginTop.Name = "lblMarginTop";
            this.lblMarginTop.Size = new System.Drawing.Size(50, 13);
            this.lblMarginTop.TabIndex = 45;
            this.lblMarginTop.Text = "Top:";
            this.lblMarginTop.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnHelp);
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(6, 346);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(372, 35);
            this.pnlButtons.TabIndex = 1;
            // 
            // btnHelp
            // 
            this.btnHelp.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) ) );
            this.btnHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 204 ) ));
            this.btnHelp.Image = Resources.dcf;
            this.btnHelp.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnHelp.Location = new System.Drawing.Point(3, 9);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(190, 23);
            this.btnHelp.TabIndex = 0;
            this.btnHelp.Text = "Help empower macrosses";
            this.btnHelp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler( this.OnHelpClicked );
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(297, 9);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // clrText
            // 
            this.clrText.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
            this.clrText.ForeColor = System.Drawing.Color.White;
            this.clrText.Location = new System.Drawing.Point(100, 97);
            this.clrText.Name = "clrText";
            this.clrText.Size = new System.Drawing.Size(23, 23);
            this.clrText.TabIndex = 2;
            this.clrText.Text = "-";
            // 
            // fntFont
            // 
            this.fntFont.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.fntFont.BackColor = System.Drawing.Color.White;
            this.fntFont.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
            this.fntFont.Location = new System.Drawing.Point(100, 68);
            this.fntFont.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
            this.fntFont.Name = "fntFont";
            this.fntFont.Size = new System.Drawing.Size(258, 23);
            this.fntFont.TabIndex = 1;
            // 
            // plcDraggablePosition
            // 
            this.plcDraggablePosition.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.plcDraggablePosition.Location = new System.Drawing.Point(172, 19);
            this.plcDraggablePosition.MaximumSize = new System.Drawing.Size(101, 76);
            this.plcDraggablePosition.MinimumSize = new System.Drawing.Size(101, 76);
            this.plcDraggablePosition.Name = "plcDraggablePosition";
            this.plcDraggablePosition.Size = new System.Drawing.Size(101, 76);
            this.plcDraggablePosition.TabIndex = 16;
            this.plcDraggablePosition.Units = Bytescout.Watermarking.AbsoluteCoordinateUnits.Pixels;
            this.plcDraggablePosition.WatermarkPosition = ( (System.Drawing.PointF)( resources.GetObject("plcDraggablePosition.WatermarkPosition") ) );
            // 
            // plcTextPosition
            // 
            this.plcTextPosition.Location = new System.Drawing.Point(9, 19);
            this.plcTextPosition.Name = "plcTextPosition";
            this.plcTextPosition.Size = new System.Drawing.Size(45, 45);
            this.plcTextPosition.TabIndex = 7;
            // 
            // TextWatermarkForm3
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(384, 387);
            this.Controls.Add(this.tabCoordinates);
            this.Controls.Add(this.pnlButtons);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TextEditorForm";
            this.Padding = new System.Windows.Forms.Padding(6);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.tabCoordinates.ResumeLayout(false);
            this.tabGeneral.ResumeLayout(false);
            this.tabGeneral.PerformLayout();
            this.grpTransparency.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barTransparent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTransparent)).EndInit();
            this.tabPosition.ResumeLayout(false);
            this.grpPositioning.ResumeLayout(false);
            this.grpPositioning.PerformLayout();
            this.grpAlignment.ResumeLayout(false);
            this.pnlBorderMargins.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtMarginRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMarginBottom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMarginTop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMarginLeft)).EndInit();
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private TextBox txtText;
        private CheckBox chkAntialiasedText;
        private Label lblText;
        private Label lblPosition;
        private TabControl tabCoordinates;
        private TabPage tabGeneral;
        private GroupBox grpTransparency;
        private Label lblLight;
        private Label lblSheer;
        private TrackBar barTransparent;
        private NumericUpDown txtTransparent;
        private Button btnCustomizeMacros;
        private ComboBox cmbBaseline;
        private Label lblBaseline;
        private Label lblTextAlignment;
        private ComboBox cmbTextAlignment;
        private TabPage tabPosition;
        private GroupBox grpPositioning;
        private MarginsEditor plcDraggablePosition;
        private TextBox txtCoordinateY;
        private Label lblCordinateY;
        private TextBox txtCoordinateX;
        private Label lblCoordinateX;
        private Label lblUnitsAbsolutePosition;
        private ComboBox cmbUnitsAbsolutePosition;
        private CheckBox chkCoordinates;
        private GroupBox grpAlignment;
        private ComboBox cmbPosition;
        private GroupBox pnlBorderMargins;
        private Label lblUnitsMargin;
        private ComboBox cmbUnits;
        private NumericUpDown txtMarginRight;
        private NumericUpDown txtMarginBottom;
        private NumericUpDown txtMarginTop;
        private NumericUpDown txtMarginLeft;
        private Label lblMarginRight;
        private Label lblMarginBottom;
        private Label lblMarginLeft;
        private Label lblMarginTop;
        private Panel pnlButtons;
        private Button btnHelp;
        private Button btnOK;
        private Bytescout.Watermarking.GUI.PlacementControl plcTextPosition;
        private ColorControl clrText;
        private FontControl fntFont;
    }
}
