/*
 * A Windows Forms window where the user picks a barcode symbology, types a value and an optional
 * supplement, and sees the result drawn in a BarcodeControl. Text edits, symbology changes and two
 * of the checkboxes all call buttonGenerate. It copies the current inputs to the control and picks
 * a bar height for the chosen type. If any of that throws, it shows a red message instead.
 * SaveImage reads the last save folder from the current user's registry before showing the dialog,
 * and writes the folder back after a successful PNG save. Copy puts the rendered image on the
 * clipboard.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.IO;
using Microsoft.Win32;
using System.Drawing.Text;
using Bytescout.BarCode;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Main form.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// These constants build the registry path SOFTWARE\ByteScout\BarCode Generator under the
		/// current user, plus the name of the value that holds the last save folder.
		/// RestoreLastSaveFolder and StoreLastSaveFolder both use them, so changing one moves where
		/// both read and write.
		/// </summary>
		private const string registryRootKey	= "ByteScout";
		private const string productSubKey		= "BarCode Generator";
		private const string lastFolderValue	= "LastFolder";

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStrip toolStripMain;
		private System.Windows.Forms.ToolStripButton toolStripButtonNew;
		private System.Windows.Forms.ToolStripButton toolStripButtonDelete;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemFile;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemNew;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItemSeparator1;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemExit;
		private System.Windows.Forms.MenuStrip menuStripMain;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemView;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemWeb;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItemSeparator2;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAbout;
		private System.Windows.Forms.ComboBox comboBoxSymbology;
		private System.Windows.Forms.Label labelTexttoencode;
		private System.Windows.Forms.Label labelBarcodeType;
		private System.Windows.Forms.TextBox textBoxText;
		private System.Windows.Forms.Button buttonDelete;
		private System.Windows.Forms.Button buttonSaveImage;
		private System.Windows.Forms.Panel panelBarcode;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.TextBox textBoxDescription;
		private System.Windows.Forms.Label labelBarcodeInformation;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCopy;
		private System.Windows.Forms.Label labelSupplement;
		private System.Windows.Forms.TextBox textBoxSupplement;
		private System.Windows.Forms.CheckBox checkBoxDrawCaption;
		private System.Windows.Forms.CheckBox checkBoxCutUnusedSpace;
		private System.Windows.Forms.CheckBox checkBuxAutofitToControlSize;
		private Bytescout.BarCode.BarcodeControl barcodeControl;
		/// <summary>
		/// buttonGenerate uses barHeight for linear symbologies and supplementBarHeight for the
		/// listed 2D and stacked ones. MaxiCode gets half of supplementBarHeight, which is 6 / 2 =
		/// 3 by integer division.
		/// </summary>
		private int barHeight = 50;
		private int supplementBarHeight = 6;

		/// <summary>
		/// Ctor.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();

			// Runs after InitializeComponent because that method sets Text to "Barcode Generator",
			// which would overwrite the appended version.
			Text += " " + this.ProductVersion;

			// Must run before buttonGenerate, which reads SelectedIndex. Setting SelectedIndex to
			// 0 also raises SelectedIndexChanged, so the barcode is already rendered once before
			// the explicit call below renders it again.
			SelectComboBoxItems();
			buttonGenerate();
		}

		private void SelectComboBoxItems()
		{
			// Add enum values to type list.
			comboBoxSymbology.Items.AddRange(GetObjectsFromEnum());

			// Select the first type.
			comboBoxSymbology.SelectedIndex = 0;
		}

		private void toolStripMenuItemWeb_Click(object sender, System.EventArgs e)
		{
			buttonWeb();
		}

		private void buttonWeb_Click(object sender, System.EventArgs e)
		{
			buttonWeb();
		}

		/// <summary>
		/// Returns objects array from the specified enumeration
		/// </summary>
		/// <returns>Object array</returns>
		public object[] GetObjectsFromEnum()
		{
			// Names are added in Enum.GetValues order, so combo index i maps back to enum position
			// i; buttonGenerate depends on this mapping.
			object[] array = new Object[Enum.GetValues(typeof(SymbologyType)).Length];

			int array_index = 0;
			foreach (SymbologyType o in Enum.GetValues(typeof(SymbologyType)))
			{
				string name = o.ToString();
				array[array_index] = name;
				array_index++;
			}

			return array;
		}

		private void buttonWeb()
		{
			System.Diagnostics.Process.Start("http://www.barcode-tools.example/products.aspx#d3=downloads");
		}

		private void toolStripMenuItemExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void toolStripMenuItemAbout_Click(object sender, System.EventArgs e) 
		{ 
			AboutDialog aboutForm = new AboutDialog();
			aboutForm.ShowDialog();
		} 

		private void buttonDelete_Click(object sender, System.EventArgs e)
		{
			buttonGenerate();
		}

		/// <summary>
		/// Generate barcode image.
		/// </summary>
		private void buttonGenerate()
		{
			// Detect the barcode symbology type.
			SymbologyType symbology = (SymbologyType)System.Enum.GetValues(typeof(SymbologyType)).GetValue(comboBoxSymbology.SelectedIndex);

			// Overwrites the description on every pass. The supplement restrictions are appended
			// only in the UPCA, UPCE and EAN13 branch below.
			textBoxDescription.Text = barcodeControl.GetValueRestrictions(symbology);
			
			// Generate barcode image.
			try
			{
				// Only these three types enable the supplement field. The supplement text is still
				// passed to the control for every other type, even while the field is disabled.
				switch (symbology) 
				{
					case SymbologyType.UPCA:
					case SymbologyType.UPCE:
					case SymbologyType.EAN13:
						textBoxSupplement.Enabled = true; 
						labelSupplement.Enabled = true; 

						textBoxDescription.Text += " " + barcodeControl.GetSupplementaryValueRestrictions();
						break;
					default:
						textBoxSupplement.Enabled = false; 
						labelSupplement.Enabled = false;
						break;
				}

				// Cleared on every pass, so an earlier error message goes away once the input is
				// accepted.
				labelBarcodeInformation.Text = "";

				barcodeControl.Symbology = symbology;

				barcodeControl.SupplementValue = textBoxSupplement.Text;

				// If the control throws here, the catch shows the message. Symbology and
				// SupplementValue have already been applied, while the caption and BarHeight
				// settings below are not reached.
				barcodeControl.Value = textBoxText.Text;

				barcodeControl.DrawCaptionFor2DBarcodes = checkBoxDrawCaption.Checked;

				barcodeControl.AutoFitToControlSize = checkBuxAutofitToControlSize.Checked;
				
				barcodeControl.Caption = "";
    	
				// For example, choosing MaxiCode sets BarHeight to 3, DataMatrix sets it to 6, and
				// anything not listed gets 50.
				switch (symbology) 
				{
					case SymbologyType.PDF417:
					case SymbologyType.DataMatrix:
					case SymbologyType.Aztec:
					case SymbologyType.MicroPDF417:
					case SymbologyType.CodablockF:
						barcodeControl.BarHeight = this.supplementBarHeight;
						break;

					case SymbologyType.MaxiCode: 
						barcodeControl.BarHeight = this.supplementBarHeight / 2;
						break;

					default:
						barcodeControl.BarHeight = this.barHeight;
						break;
				}
			}
			catch (Exception)
			{
				labelBarcodeInformation.Text = "Invalid value. Please review the barcode image and the barcode type you selected";
			}
		}

		private void textBoxText_TextChanged(object sender, System.EventArgs e)
		{
			buttonGenerate();
		}

		/// <summary>
		/// Also called by MainForm_KeyDown for Ctrl+Insert with null EventArgs; this handler never
		/// reads them.
		/// </summary>
		private void toolStripMenuItemCopy_Click(object sender, System.EventArgs e) 
		{ 
			// Get barcode image.
			Image image = barcodeControl.GetImage();

			// Copy into clipboard.
			Clipboard.SetImage(image);

			// Dispose image.
			image.Dispose();
		} 

		private void MainForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Adds Ctrl+Insert as a second copy shortcut alongside the Ctrl+C set on the Copy menu
			// item.
			if (e.Control)
				if (e.KeyValue == (int)Keys.Insert)
					toolStripMenuItemCopy_Click(sender, null);
		}

		private void textBoxSupplement_TextChanged(object sender, System.EventArgs e)
		{
			// Generate barcode image.
			buttonGenerate();
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The designer values given to barcodeControl, such as QRCode and "12345678", do not last.
		/// The constructor's buttonGenerate replaces them with the first enum value and the text
		/// box contents.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			Margins margins = new Margins();
			SymbologyOptions options = new SymbologyOptions();
			this.toolStripMain = new System.Windows.Forms.ToolStrip();
			this.toolStripButtonNew = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonDelete = new System.Windows.Forms.ToolStripButton();
			this.toolStripMenuItemFile = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemNew = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemExit = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStripMain = new System.Windows.Forms.MenuStrip();
			this.toolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemView = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemWeb = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemAbout = new System.Windows.Forms.ToolStripMenuItem();
			this.comboBoxSymbology = new System.Windows.Forms.ComboBox();
			this.labelTexttoencode = new System.Windows.Forms.Label();
			this.labelBarcodeType = new System.Windows.Forms.Label();
			this.textBoxText = new System.Windows.Forms.TextBox();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.buttonSaveImage = new System.Windows.Forms.Button();
			this.panelBarcode = new System.Windows.Forms.Panel();
			this.barcodeControl = new Bytescout.BarCode.BarcodeControl();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.textBoxDescription = new System.Windows.Forms.TextBox();
			this.labelBarcodeInformation = new System.Windows.Forms.Label();
			this.labelSupplement = new System.Windows.Forms.Label();
			this.textBoxSupplement = new System.Windows.Forms.TextBox();
			this.checkBoxDrawCaption = new System.Windows.Forms.CheckBox();
			this.checkBoxCutUnusedSpace = new System.Windows.Forms.CheckBox();
			this.checkBuxAutofitToControlSize = new System.Windows.Forms.CheckBox();
			this.toolStripMain.SuspendLayout();
			this.menuStripMain.SuspendLayout();
			this.panelBarcode.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripMain
			// 
			this.toolStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripButtonNew,
			this.toolStripButtonDelete});
			this.toolStripMain.Location = new System.Drawing.Point(0, 24);
			this.toolStripMain.Name = "toolStripMain";
			this.toolStripMain.Size = new System.Drawing.Size(644, 25);
			this.toolStripMain.TabIndex = 1;
			this.toolStripMain.Text = "toolStripMain";
			// 
			// toolStripButtonNew
			// 
			this.toolStripButtonNew.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonNew.Image")));
			this.toolStripButtonNew.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonNew.Name = "toolStripButtonNew";
			this.toolStripButtonNew.Size = new System.Drawing.Size(81, 22);
			this.toolStripButtonNew.Text = "Save image";
			this.toolStripButtonNew.Click += new System.EventHandler(this.toolStripButtonNew_Click);
			// 
			// toolStripButtonDelete
			// 
			this.toolStripButtonDelete.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
			this.toolStripButtonDelete.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonDelete.Image")));
			this.toolStripButtonDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonDelete.Name = "toolStripButtonDelete";
			this.toolStripButtonDelete.Size = new System.Drawing.Size(310, 22);
			this.toolStripButtonDelete.Text = "Visit the product website";
			this.toolStripButtonDelete.ToolTipText = "Visit the product website";
			this.toolStripButtonDelete.Click += new System.EventHandler(this.buttonWeb_Click);
			// 
			// toolStripMenuItemFile
			// 
			this.toolStripMenuItemFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItemNew,
			this.toolStripMenuItemSeparator1,
			this.toolStripMenuItemExit});
			this.toolStripMenuItemFile.Name = "toolStripMenuItemFile";
			this.toolStripMenuItemFile.Size = new System.Drawing.Size(35, 20);
			this.toolStripMenuItemFile.Text = "&File";
			// 
			// toolStripMenuItemNew
			// 
			this.toolStripMenuItemNew.Name = "toolStripMenuItemNew";
			this.toolStripMenuItemNew.Size = new System.Drawing.Size(151, 22);
			this.toolStripMenuItemNew.Text = "&Save image...";
			this.toolStripMenuItemNew.Click += new System.EventHandler(this.toolStripMenuItemNew_Click);
			// 
			// toolStripMenuItemSeparator1
			// 
			this.toolStripMenuItemSeparator1.Name = "toolStripMenuItemSeparator1";
			this.toolStripMenuItemSeparator1.Size = new System.Drawing.Size(148, 6);
			// 
			// toolStripMenuItemExit
			// 
			this.toolStripMenuItemExit.Name = "toolStripMenuItemExit";
			this.toolStripMenuItemExit.Size = new System.Drawing.Size(151, 22);
			this.toolStripMenuItemExit.Text = "E&xit";
			this.toolStripMenuItemExit.Click += new System.EventHandler(this.toolStripMenuItemExit_Click);
			// 
			// menuStripMain
			// 
			this.menuStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItemFile,
			this.toolStripMenuItem,
			this.toolStripMenuItemView});
			this.menuStripMain.Location = new System.Drawing.Point(0, 0);
			this.menuStripMain.Name = "menuStripMain";
			this.menuStripMain.Size = new System.Drawing.Size(644, 24);
			this.menuStripMain.TabIndex = 0;
			this.menuStripMain.Text = "menuStripMain";
			// 
			// toolStripMenuItem
			// 
			this.toolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItemCopy});
			this.toolStripMenuItem.Name = "toolStripMenuItem";
			this.toolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.toolStripMenuItem.Text = "&Edit";
			// 
			// toolStripMenuItemCopy
			// 
			this.toolStripMenuItemCopy.Name = "toolStripMenuItemCopy";
			this.toolStripMenuItemCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
			this.toolStripMenuItemCopy.Size = new System.Drawing.Size(149, 22);
			this.toolStripMenuItemCopy.Text = "&Copy";
			this.toolStripMenuItemCopy.Click += new System.EventHandler(this.toolStripMenuItemCopy_Click);
			// 
			// toolStripMenuItemView
			// 
			this.toolStripMenuItemView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItemWeb,
			this.toolStripMenuItemSeparator2,
			this.toolStripMenuItemAbout});
			this.toolStripMenuItemView.Name = "toolStripMenuItemView";
			this.toolStripMenuItemView.Size = new System.Drawing.Size(40, 20);
			this.toolStripMenuItemView.Text = "&Help";
			// 
			// toolStripMenuItemWeb
			// 
			this.toolStripMenuItemWeb.Name = "toolStripMenuItemWeb";
			this.toolStripMenuItemWeb.Size = new System.Drawing.Size(208, 22);
			this.toolStripMenuItemWeb.Text = "Visit &website";
			this.toolStripMenuItemWeb.Click += new System.EventHandler(this.toolStripMenuItemWeb_Click);
			// 
			// toolStripMenuItemSeparator2
			// 
			this.toolStripMenuItemSeparator2.Name = "toolStripMenuItemSeparator2";
			this.toolStripMenuItemSeparator2.Size = new System.Drawing.Size(205, 6);
			// 
			// toolStripMenuItemAbout
			// 
			this.toolStripMenuItemAbout.Name = "toolStripMenuItemAbout";
			this.toolStripMenuItemAbout.Size = new System.Drawing.Size(208, 22);
			this.toolStripMenuItemAbout.Text = "&About...";
			this.toolStripMenuItemAbout.Click += new System.EventHandler(this.toolStripMenuItemAbout_Click);
			// 
			// comboBoxSymbology
			// 
			this.comboBoxSymbology.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSymbology.FormattingEnabled = true;
			this.comboBoxSymbology.Location = new System.Drawing.Point(12, 78);
			this.comboBoxSymbology.Name = "comboBoxSymbology";
			this.comboBoxSymbology.Size = new System.Drawing.Size(194, 21);
			this.comboBoxSymbology.TabIndex = 3;
			this.comboBoxSymbology.SelectedIndexChanged += new System.EventHandler(this.comboBoxSymbology_SelectedIndexChanged);
			// 
			// labelTexttoencode
			// 
			this.labelTexttoencode.AutoSize = true;
			this.labelTexttoencode.Location = new System.Drawing.Point(12, 62);
			this.labelTexttoencode.Name = "labelTexttoencode";
			this.labelTexttoencode.Size = new System.Drawing.Size(61, 13);
			this.labelTexttoencode.TabIndex = 4;
			this.labelTexttoencode.Text = "Barcode type:";
			// 
			// labelBarcodeType
			// 
			this.labelBarcodeType.AutoSize = true;
			this.labelBarcodeType.Location = new System.Drawing.Point(12, 105);
			this.labelBarcodeType.Name = "labelBarcodeType";
			this.labelBarcodeType.Size = new System.Drawing.Size(88, 13);
			this.labelBarcodeType.TabIndex = 5;
			this.labelBarcodeType.Text = "Text to encode:";
			// 
			// textBoxText
			// 
			this.textBoxText.Location = new System.Drawing.Point(12, 122);
			this.textBoxText.Multiline = true;
			this.textBoxText.Name = "textBoxText";
			this.textBoxText.Size = new System.Drawing.Size(403, 40);
			this.textBoxText.TabIndex = 6;
			this.textBoxText.TextChanged += new System.EventHandler(this.textBoxText_TextChanged);
			// 
			// buttonDelete
			// 
			this.buttonDelete.Location = new System.Drawing.Point(557, 119);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(75, 23);
			this.buttonDelete.TabIndex = 8;
			this.buttonDelete.Text = "Generate";
			this.buttonDelete.UseVisualStyleBackColor = true;
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// buttonSaveImage
			// 
			this.buttonSaveImage.Location = new System.Drawing.Point(557, 145);
			this.buttonSaveImage.Name = "buttonSaveImage";
			this.buttonSaveImage.Size = new System.Drawing.Size(75, 23);
			this.buttonSaveImage.TabIndex = 9;
			this.buttonSaveImage.Text = "Save image";
			this.buttonSaveImage.UseVisualStyleBackColor = true;
			this.buttonSaveImage.Click += new System.EventHandler(this.buttonSaveImage_Click);
			// 
			// panelBarcode
			// 
			this.panelBarcode.AutoSize = true;
			this.panelBarcode.Controls.Add(this.barcodeControl);
			this.panelBarcode.Location = new System.Drawing.Point(12, 181);
			this.panelBarcode.Name = "panelBarcode";
			this.panelBarcode.Size = new System.Drawing.Size(620, 282);
			this.panelBarcode.TabIndex = 9;
			// 
			// barcodeControl
			// 
			this.barcodeControl.AddChecksum = false;
			this.barcodeControl.AddChecksumToCaption = false;
			this.barcodeControl.AdditionalCaption = "";
			this.barcodeControl.AdditionalCaptionFont = new Font("Arial", 12, FontStyle.Regular, GraphicsUnit.Pixel);
			this.barcodeControl.AdditionalCaptionPosition = CaptionPosition.Above;
			this.barcodeControl.Angle = RotationAngle.RotateNoneFlipNone;
			this.barcodeControl.AutoFitToControlSize = true;
			this.barcodeControl.AutoSize = true;
			this.barcodeControl.BarHeight = 50;
			this.barcodeControl.Caption = "";
			this.barcodeControl.CaptionFont = new Font("Arial", 12, FontStyle.Regular, GraphicsUnit.Pixel);
			this.barcodeControl.CaptionPosition = CaptionPosition.Bottom;
			this.barcodeControl.CutUnusedSpace = false;
			this.barcodeControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.barcodeControl.DrawCaption = true;
			this.barcodeControl.DrawCaptionFor2DBarcodes = false;
			this.barcodeControl.DrawQuietZones = true;
			this.barcodeControl.HorizontalAlignment = BarcodeHorizontalAlignment.Center;
			this.barcodeControl.Location = new System.Drawing.Point(0, 0);
			margins.Bottom = 0;
			margins.Left = 0;
			margins.Right = 0;
			margins.Top = 0;
			this.barcodeControl.Margins = margins;
			this.barcodeControl.Name = "barcodeControl";
			this.barcodeControl.NarrowBarWidth = 3;
			options.AztecErrorCorrectionLevel = AztecErrorCorrectionLevel.Low;
			options.AztecSymbolSize = 0;
			options.CodabarChecksumAlgorithm = CodabarChecksumAlgorithm.LAST;
			options.CodabarStartSymbol = CodabarSpecialSymbol.None;
			options.CodabarStopSymbol = CodabarSpecialSymbol.None;
			options.Code128Alphabet = Code128Alphabet.Auto;
			options.DataMatrixCompactionMode = DataMatrixCompactionMode.Auto;
			options.DataMatrixSize = DataMatrixSize.AutoSquare;
			options.DrawIntercharacterGap = true;
			options.ISBNAutoCaption = true;
			options.PDF417ColumnCount = 0;
			options.PDF417CompactionMode = PDF417CompactionMode.Auto;
			options.PDF417CreateMacro = false;
			options.PDF417ErrorCorrectionLevel = PDF417ErrorCorrectionLevel.Auto;
			options.PDF417FileID = 0;
			options.PDF417LastSegment = true;
			options.PDF417MinimumColumnCount = 0;
			options.PDF417RowCount = 0;
			options.PDF417SegmentIndex = 0;
			options.PDF417UseManualSize = false;
			options.QREncodeHint = QREncodeHint.BestEncoding;
			options.QRErrorCorrectionLevel = QRErrorCorrectionLevel.Low;
			options.QRVersion = 0;
			options.ShowStartStop = false;
			options.SupplementSpace = 5;
			this.barcodeControl.Options = options;
			this.barcodeControl.PreserveMinReadableSize = true;
			this.barcodeControl.RegistrationKey = "";
			this.barcodeControl.RegistrationName = "";
			this.barcodeControl.RenderingHint = TextRenderingHint.SystemDefault;
			this.barcodeControl.ResolutionX = 96;
			this.barcodeControl.ResolutionY = 96;
			this.barcodeControl.Size = new System.Drawing.Size(620, 282);
			this.barcodeControl.SmoothingMode = SmoothingMode.Default;
			this.barcodeControl.SupplementValue = "";
			this.barcodeControl.Symbology = SymbologyType.QRCode;
			this.barcodeControl.TabIndex = 0;
			this.barcodeControl.Value = "12345678";
			this.barcodeControl.VerticalAlignment = BarcodeVerticalAlignment.Middle;
			this.barcodeControl.WideToNarrowRatio = 3;
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.Filter = "PNG Image (*.png)|*.png|All files (*.*)|*.*";
			// 
			// textBoxDescription
			// 
			this.textBoxDescription.Location = new System.Drawing.Point(225, 52);
			this.textBoxDescription.Multiline = true;
			this.textBoxDescription.Name = "textBoxDescription";
			this.textBoxDescription.ReadOnly = true;
			this.textBoxDescription.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
			this.textBoxDescription.Size = new System.Drawing.Size(407, 47);
			this.textBoxDescription.TabIndex = 11;
			// 
			// labelBarcodeInformation
			// 
			this.labelBarcodeInformation.ForeColor = System.Drawing.Color.Red;
			this.labelBarcodeInformation.Location = new System.Drawing.Point(9, 165);
			this.labelBarcodeInformation.Name = "labelBarcodeInformation";
			this.labelBarcodeInformation.Size = new System.Drawing.Size(509, 13);
			this.labelBarcodeInformation.TabIndex = 10;
			// 
			// labelSupplement
			// 
			this.labelSupplement.AutoSize = true;
			this.labelSupplement.Location = new System.Drawing.Point(421, 105);
			this.labelSupplement.Name = "labelSupplement";
			this.labelSupplement.Size = new System.Drawing.Size(103, 13);
			this.labelSupplement.TabIndex = 0;
			this.labelSupplement.Text = "Supplement value:";
			// 
			// textBoxSupplement
			// 
			this.textBoxSupplement.Location = new System.Drawing.Point(421, 122);
			this.textBoxSupplement.Name = "textBoxSupplement";
			this.textBoxSupplement.Size = new System.Drawing.Size(100, 20);
			this.textBoxSupplement.TabIndex = 7;
			this.textBoxSupplement.TextChanged += new System.EventHandler(this.textBoxSupplement_TextChanged);
			// 
			// checkBoxDrawCaption
			// 
			this.checkBoxDrawCaption.AutoSize = true;
			this.checkBoxDrawCaption.Location = new System.Drawing.Point(12, 481);
			this.checkBoxDrawCaption.Name = "checkBoxDrawCaption";
			this.checkBoxDrawCaption.Size = new System.Drawing.Size(168, 17);
			this.checkBoxDrawCaption.TabIndex = 12;
			this.checkBoxDrawCaption.Text = "Draw caption for 2D barcodes";
			this.checkBoxDrawCaption.UseVisualStyleBackColor = true;
			this.checkBoxDrawCaption.CheckedChanged += new System.EventHandler(this.checkBoxDrawCaption_CheckedChanged);
			// 
			// checkBoxCutUnusedSpace
			// 
			this.checkBoxCutUnusedSpace.AutoSize = true;
			this.checkBoxCutUnusedSpace.Checked = true;
			this.checkBoxCutUnusedSpace.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxCutUnusedSpace.Location = new System.Drawing.Point(12, 504);
			this.checkBoxCutUnusedSpace.Name = "checkBoxCutUnusedSpace";
			this.checkBoxCutUnusedSpace.Size = new System.Drawing.Size(112, 17);
			this.checkBoxCutUnusedSpace.TabIndex = 13;
			this.checkBoxCutUnusedSpace.Text = "Cut unused space";
			this.checkBoxCutUnusedSpace.UseVisualStyleBackColor = true;
			// 
			// checkBuxAutofitToControlSize
			// 
			this.checkBuxAutofitToControlSize.AutoSize = true;
			this.checkBuxAutofitToControlSize.Location = new System.Drawing.Point(186, 481);
			this.checkBuxAutofitToControlSize.Name = "checkBuxAutofitToControlSize";
			this.checkBuxAutofitToControlSize.Size = new System.Drawing.Size(191, 17);
			this.checkBuxAutofitToControlSize.TabIndex = 14;
			this.checkBuxAutofitToControlSize.Text = "Autofit barcode to control size";
			this.checkBuxAutofitToControlSize.UseVisualStyleBackColor = true;
			this.checkBuxAutofitToControlSize.CheckedChanged += new System.EventHandler(this.checkBuxAutofitToControlSize_CheckedChanged);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(644, 530);
			this.Controls.Add(this.checkBuxAutofitToControlSize);
			this.Controls.Add(this.checkBoxCutUnusedSpace);
			this.Controls.Add(this.checkBoxDrawCaption);
			this.Controls.Add(this.textBoxSupplement);
			this.Controls.Add(this.labelSupplement);
			this.Controls.Add(this.labelBarcodeInformation);
			this.Controls.Add(this.textBoxDescription);
			this.Controls.Add(this.panelBarcode);
			this.Controls.Add(this.buttonSaveImage);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.textBoxText);
			this.Controls.Add(this.labelBarcodeType);
			this.Controls.Add(this.labelTexttoencode);
			this.Controls.Add(this.comboBoxSymbology);
			this.Controls.Add(this.toolStripMain);
			this.Controls.Add(this.menuStripMain);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStripMain;
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Barcode Generator";
			this.toolStripMain.ResumeLayout(false);
			this.toolStripMain.PerformLayout();
			this.menuStripMain.ResumeLayout(false);
			this.menuStripMain.PerformLayout();
			this.panelBarcode.ResumeLayout(false);
			this.panelBarcode.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void buttonSaveImage_Click(object sender, EventArgs e)
		{
			SaveImage();
		}

		private void toolStripButtonNew_Click(object sender, EventArgs e)
		{
			SaveImage();
		}

		private void toolStripMenuItemNew_Click(object sender, EventArgs e)
		{
			SaveImage();
		}

		private void RestoreLastSaveFolder()
		{
			// OpenSubKey returns null when the key is absent, as on first run, so InitialDirectory
			// keeps its current value.
			RegistryKey rootKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\" + registryRootKey + @"\" + productSubKey);

			if (rootKey != null)
			{
				object lastFolder = rootKey.GetValue(lastFolderValue);

				if (lastFolder != null)
				{
					saveFileDialog.InitialDirectory = lastFolder.ToString();
				}
			}
		}

		private void StoreLastSaveFolder(string filePath)
		{
			FileInfo imageFile = new FileInfo(filePath);

			// SOFTWARE is opened writable so that the company and product keys can be created when
			// missing. Only the directory part of the saved path is stored, so a file saved as
			// D:\out\code.png records D:\out.
			RegistryKey softKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE", true);

			RegistryKey companyKey = softKey.OpenSubKey(registryRootKey, true);

			if (companyKey == null)
				companyKey = softKey.CreateSubKey(registryRootKey);

			if (companyKey != null)
			{
				RegistryKey productKey = companyKey.OpenSubKey(productSubKey, true);

				if (productKey == null)
					productKey = companyKey.CreateSubKey(productSubKey);

				if (productKey != null)
				{
					productKey.SetValue(lastFolderValue, imageFile.DirectoryName);

					productKey.Close();
				}

				companyKey.Close();
			}

			softKey.Close();
		}

		private void comboBoxSymbology_SelectedIndexChanged(object sender, EventArgs e)
		{
			buttonGenerate();
		}

		private void checkBoxDrawCaption_CheckedChanged(object sender, EventArgs e)
		{
			// Generate barcode image.
			buttonGenerate();
		}

		private void buttonAddSample_Click(object sender, EventArgs e)
		{

		}

		private void checkBuxAutofitToControlSize_CheckedChanged(object sender, EventArgs e)
		{
			// Generate barcode image.
			buttonGenerate();
		}

		/// <summary>
		/// Saves require barcode to named file 
		/// </summary>
		private void SaveImage()
		{
			// Called before every dialog, so a folder stored by an earlier save becomes the
			// starting directory.
			RestoreLastSaveFolder();

			DialogResult saveResult = saveFileDialog.ShowDialog();
		
			if (saveResult != DialogResult.OK)
				return;

			try
			{
				// The comparison ignores case, so "Code.PNG" passes. Any other extension throws a
				// BarcodeException, which the catch shows in a message box, and the folder is not
				// stored.
				if (Path.GetExtension(saveFileDialog.FileName).ToLowerInvariant() != ".png")
					throw new BarcodeException("Only PNG format is supported currently.");

				// The checkbox forces CutUnusedSpace only for this save and then restores the
				// previous value, so the on-screen control keeps its own setting.
				if (checkBoxCutUnusedSpace.Checked)
				{
					bool oldCutUnused = barcodeControl.CutUnusedSpace;
					barcodeControl.CutUnusedSpace = true;
					barcodeControl.SaveImage(saveFileDialog.FileName);
					barcodeControl.CutUnusedSpace = oldCutUnused;
				}
				else
					barcodeControl.SaveImage(saveFileDialog.FileName);

				// Reached only after SaveImage returns without throwing, so failed saves never
				// change the remembered folder.
				StoreLastSaveFolder(saveFileDialog.FileName);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
	}
}
