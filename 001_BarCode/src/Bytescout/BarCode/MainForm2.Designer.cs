using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Bytescout.Watermarking.GUI;

namespace Bytescout.BarCode
{
	/// <summary>
	/// The designer half of the main form: its controls, their layout, loading and saving of the settings.
	/// </summary>
	public sealed partial class MainForm2 : Form
	{
		private const string FormTitle = "BarCode Generator";

		private SymbologyType currentSymbology;
		private int updateCount;

		public MainForm2()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Tells whether the licence entered is not accepted by the barcode library.
		/// </summary>
		public static bool IsTrial()
		{
			using (Barcode barcode = new Barcode())
			{
				barcode.RegistrationName = Config.LicenseName;
				barcode.RegistrationKey = Config.LicenseKey;
				return barcode.LicenseInfo.LicenseType != "Registered";
			}
		}

		private void ApplyLicense()
		{
			this.Text = IsTrial() ? FormTitle + " (unregistered)" : FormTitle;
			this.UpdatePreview();
		}

		/// <summary>
		/// Tells whether the preview is suppressed while the settings view is updated.
		/// </summary>
		private bool IsPreviewSuspended()
		{
			return this.updateCount > 0;
		}

		private void SuspendPreview()
		{
			this.updateCount++;
		}

		private void ResumePreview()
		{
			this.updateCount--;
		}

		private void OnResolutionChanged(object sender, EventArgs e)
		{
			this.UpdatePreview();
		}

		private void OnResolutionValidated(object sender, EventArgs e)
		{
			this.UpdatePreview();
		}

		/// <summary>
		/// Fills the settings of a symbology from its stored configuration; what is not stored comes from the library's defaults.
		/// </summary>
		private void LoadSymbologySettings(SymbologyType symbology, ref MainProperties mprops, ref SymbologyOptions other)
		{
			SymbologyConfig config = SymConfigs[symbology];
			using (Barcode defaults = new Barcode(symbology))
			{
				mprops.Value = config.Value;
				mprops.SupplementValue = config.SupplementValue;
				mprops.ShowCaption = config.ShowCaption;
				mprops.CaptionPosition = config.CaptionPosition;
				mprops.CaptionAlignment = config.CaptionAlignment;
				mprops.CaptionFont = config.CaptionFont ?? defaults.CaptionFont;
				mprops.AdditionalCaption = config.AdditionalCaption;
				mprops.AdditionalCaptionPosition = config.AdditionalCaptionPosition;
				mprops.AdditionalCaptionAlignment = config.AdditionalCaptionAlignment;
				mprops.AdditionalCaptionFont = config.AdditionalCaptionFont ?? defaults.AdditionalCaptionFont;
				mprops.AddChecksum = config.AddChecksum;
				mprops.AddChecksumToCaption = config.AddChecksumToCaption;
				mprops.Margins = new Margins(config.LeftMargin, config.TopMargin, config.RightMargin, config.BottomMargin);
				mprops.DrawQuietZones = config.DrawQuietZones;
				mprops.BarHeight = config.BarHeight != 0 ? config.BarHeight : defaults.BarHeight;
				mprops.NarrowBarWidth = config.NarrowBarWidth != 0 ? config.NarrowBarWidth : defaults.NarrowBarWidth;
				mprops.WideToNarrowRatio = config.WideToNarrowRatio != 0 ? config.WideToNarrowRatio : defaults.WideToNarrowRatio;
				mprops.BackColor = config.BackColor;
				mprops.ForeColor = config.ForeColor;
				mprops.RenderingHint = config.RenderingHint;
				mprops.SmoothingMode = config.SmoothingMode;
				mprops.RoundDots = config.RoundDots;
			}

			other.AztecErrorCorrectionLevel = config.AztecErrorCorrectionLevel;
			other.AztecSymbolSize = config.AztecSymbolSize;
			other.CodabarChecksumAlgorithm = config.CodabarChecksumAlgorithm;
			other.CodabarStartSymbol = config.CodabarStartSymbol;
			other.CodabarStopSymbol = config.CodabarStopSymbol;
			other.Code128Alphabet = config.Code128Alphabet;
			other.DataMatrixCompactionMode = config.DataMatrixCompactionMode;
			other.DataMatrixSize = config.DataMatrixSize;
			other.DrawIntercharacterGap = config.DrawIntercharacterGap;
			other.ISBNAutoCaption = config.ISBNAutoCaption;
			other.ISBNCaptionTemplate = config.ISBNCaptionTemplate;
			other.PDF417ColumnCount = config.PDF417ColumnCount;
			other.PDF417CompactionMode = config.PDF417CompactionMode;
			other.PDF417CreateMacro = config.PDF417CreateMacro;
			other.PDF417ErrorCorrectionLevel = config.PDF417ErrorCorrectionLevel;
			other.PDF417FileID = config.PDF417FileID;
			other.PDF417LastSegment = config.PDF417LastSegment;
			other.PDF417MinimumColumnCount = config.PDF417MinimumColumnCount;
			other.PDF417RowCount = config.PDF417RowCount;
			other.PDF417SegmentIndex = config.PDF417SegmentIndex;
			other.PDF417UseManualSize = config.PDF417UseManualSize;
			other.QREncodeHint = config.QREncodeHint;
			other.QRErrorCorrectionLevel = config.QRErrorCorrectionLevel;
			other.QRVersion = config.QRVersion;
			other.ShowStartStop = config.ShowStartStop;
			other.SupplementSpace = config.SupplementSpace;
			other.GS1ExpandedStackedSegmentsNumber = config.GS1ExpandedStackedSegmentsNumber;
			other.MaxiCodeEnableCustomWidth = config.MaxiCodeEnableCustomWidth;
			other.MaxiCodeMode = (byte)config.MaxiCodeMode;
			other.MSIChecksumAlgorithm = config.MSIChecksumAlgorithm;
			other.TelepenAlphabet = config.TelepenAlphabet;
			other.OnlyHorizontalBearerBar = config.ITF14OnlyHorizontalBearerBar;
			other.PZNType = config.PZNType;
		}

		/// <summary>
		/// Stores the settings of a symbology into its configuration.
		/// </summary>
		private static void StoreSymbologySettings(SymbologyConfig config, MainProperties mprops, SymbologyOptions other)
		{
			config.Value = mprops.Value;
			config.SupplementValue = mprops.SupplementValue;
			config.ShowCaption = mprops.ShowCaption;
			config.CaptionPosition = mprops.CaptionPosition;
			config.CaptionAlignment = mprops.CaptionAlignment;
			config.CaptionFont = mprops.CaptionFont;
			config.AdditionalCaption = mprops.AdditionalCaption;
			config.AdditionalCaptionPosition = mprops.AdditionalCaptionPosition;
			config.AdditionalCaptionAlignment = mprops.AdditionalCaptionAlignment;
			config.AdditionalCaptionFont = mprops.AdditionalCaptionFont;
			config.AddChecksum = mprops.AddChecksum;
			config.AddChecksumToCaption = mprops.AddChecksumToCaption;
			config.LeftMargin = mprops.Margins.Left;
			config.TopMargin = mprops.Margins.Top;
			config.RightMargin = mprops.Margins.Right;
			config.BottomMargin = mprops.Margins.Bottom;
			config.DrawQuietZones = mprops.DrawQuietZones;
			config.BarHeight = mprops.BarHeight;
			config.NarrowBarWidth = mprops.NarrowBarWidth;
			config.WideToNarrowRatio = mprops.WideToNarrowRatio;
			config.BackColor = mprops.BackColor;
			config.ForeColor = mprops.ForeColor;
			config.RenderingHint = mprops.RenderingHint;
			config.SmoothingMode = mprops.SmoothingMode;
			config.RoundDots = mprops.RoundDots;

			config.AztecErrorCorrectionLevel = other.AztecErrorCorrectionLevel;
			config.AztecSymbolSize = other.AztecSymbolSize;
			config.CodabarChecksumAlgorithm = other.CodabarChecksumAlgorithm;
			config.CodabarStartSymbol = other.CodabarStartSymbol;
			config.CodabarStopSymbol = other.CodabarStopSymbol;
			config.Code128Alphabet = other.Code128Alphabet;
			config.DataMatrixCompactionMode = other.DataMatrixCompactionMode;
			config.DataMatrixSize = other.DataMatrixSize;
			config.DrawIntercharacterGap = other.DrawIntercharacterGap;
			config.ISBNAutoCaption = other.ISBNAutoCaption;
			config.ISBNCaptionTemplate = other.ISBNCaptionTemplate;
			config.PDF417ColumnCount = other.PDF417ColumnCount;
			config.PDF417CompactionMode = other.PDF417CompactionMode;
			config.PDF417CreateMacro = other.PDF417CreateMacro;
			config.PDF417ErrorCorrectionLevel = other.PDF417ErrorCorrectionLevel;
			config.PDF417FileID = other.PDF417FileID;
			config.PDF417LastSegment = other.PDF417LastSegment;
			config.PDF417MinimumColumnCount = other.PDF417MinimumColumnCount;
			config.PDF417RowCount = other.PDF417RowCount;
			config.PDF417SegmentIndex = other.PDF417SegmentIndex;
			config.PDF417UseManualSize = other.PDF417UseManualSize;
			config.QREncodeHint = other.QREncodeHint;
			config.QRErrorCorrectionLevel = other.QRErrorCorrectionLevel;
			config.QRVersion = other.QRVersion;
			config.ShowStartStop = other.ShowStartStop;
			config.SupplementSpace = other.SupplementSpace;
			config.GS1ExpandedStackedSegmentsNumber = other.GS1ExpandedStackedSegmentsNumber;
			config.MaxiCodeEnableCustomWidth = other.MaxiCodeEnableCustomWidth;
			config.MaxiCodeMode = other.MaxiCodeMode;
			config.MSIChecksumAlgorithm = other.MSIChecksumAlgorithm;
			config.TelepenAlphabet = other.TelepenAlphabet;
			config.ITF14OnlyHorizontalBearerBar = other.OnlyHorizontalBearerBar;
			config.PZNType = other.PZNType;
		}

		private void OnFormLoad(object sender, EventArgs e)
		{
			Config.Load();
			if (Config.WindowPlacement != Rectangle.Empty)
			{
				this.StartPosition = FormStartPosition.Manual;
				this.Bounds = Config.WindowPlacement;
			}
			if (Config.IsMaximized)
				this.WindowState = FormWindowState.Maximized;

			this.SuspendPreview();
			try
			{
				foreach (SymbologyType symbology in Enum.GetValues(typeof(SymbologyType)).Cast<SymbologyType>().Distinct())
				{
					SymbologyConfig config = new SymbologyConfig(symbology.ToString());
					config.Load();
					SymConfigs[symbology] = config;

					MainProperties mprops = new MainProperties();
					SymbologyOptions other = new SymbologyOptions();
					this.LoadSymbologySettings(symbology, ref mprops, ref other);
					MainProps[symbology] = mprops;
					ExtraProps[symbology] = other;

					this.symbologyList.Items.Add(new SymbologyItem(symbology));
				}

				SymbologyConfig last = SymConfigs[Config.LastSymbology];
				this.rotationCombo.SelectedIndex = (int)last.Angle;
				this.dpiComboBox.Text = last.Resolution.ToString(CultureInfo.InvariantCulture);
				this.preserveMinSizeCheck.Checked = last.PreserveMinReadableSize;
			}
			finally
			{
				this.ResumePreview();
			}

			this.symbologyList.SelectedItem = new SymbologyItem(Config.LastSymbology);
			this.ApplyLicense();
		}

		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			Config.LastSymbology = this.currentSymbology;
			Config.IsMaximized = this.WindowState == FormWindowState.Maximized;
			if (this.WindowState == FormWindowState.Normal)
				Config.WindowPlacement = this.Bounds;
			Config.Save();

			foreach (SymbologyType symbology in MainProps.Keys)
			{
				SymbologyConfig config = SymConfigs[symbology];
				StoreSymbologySettings(config, MainProps[symbology], ExtraProps[symbology]);
				if (symbology == this.currentSymbology)
				{
					config.Angle = (RotationAngle)this.rotationCombo.SelectedIndex;
					int resolution;
					if (int.TryParse(this.dpiComboBox.Text, out resolution))
						config.Resolution = resolution;
					config.PreserveMinReadableSize = this.preserveMinSizeCheck.Checked;
				}
				config.Save();
			}
		}

		#region Designer

		private MenuStrip mainMenu;
		private ListBox symbologyList;
		private TabControl mainTabs;
		private TabPage barcodeTab;
		private TabPage codeTab;
		private Panel settingsPanel;
		private PictureBox previewPanel;

		private TextBox valueTextBox;
		private Label valueRestrictionsLabel;

		private CheckBox showCaptionCheck;
		private ComboBox captionPositionCombo;
		private ComboBox captionAlignmentCombo;
		private FontBorderLabel captionSample;
		private TextBox additionalCaptionTextBox;
		private ComboBox additionalCaptionPositionCombo;
		private ComboBox additionalCaptionAlignmentCombo;
		private FontBorderLabel additionalCaptionSample;

		private CheckBox addChecksumCheck;
		private CheckBox checksumInCaptionCheck;
		private CheckBox quietZonesCheck;
		private CheckBox marginsCheck;
		private TextBox leftMarginTextBox;
		private TextBox topMarginTextBox;
		private TextBox rightMarginTextBox;
		private TextBox bottomMarginTextBox;
		private NumericUpDown barHeightNumeric;
		private NumericUpDown narrowBarWidthNumeric;
		private NumericUpDown wideToNarrowNumeric;
		private CheckBox roundDotsCheck;
		private ColorControl backColorSwatch;
		private ColorControl foreColorSwatch;
		private ComboBox smoothingModeCombo;
		private ComboBox renderingHintCombo;
		private ComboBox rotationCombo;
		private ComboBox encodingCombo;

		private CheckBox customSizeCheckBox;
		private TextBox widthTextBox;
		private TextBox heightTextBox;
		private ComboBox unitCombo;
		private ComboBox dpiComboBox;
		private CheckBox preserveMinSizeCheck;

		private Panel extraPropsPanel;

		private ComboBox syntaxCombo;
		private SyntaxHighlighter codeEditor;

		private static ToolStripMenuItem CreateMenuItem(string text, EventHandler onClick, Keys shortcut = Keys.None)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(text, null, onClick);
			item.ShortcutKeys = shortcut;
			return item;
		}

		private static Label AddLabel(Control parent, string text, int left, int top)
		{
			Label label = new Label();
			label.AutoSize = true;
			label.Text = text;
			label.Location = new Point(left, top + 3);
			parent.Controls.Add(label);
			return label;
		}

		private static T Place<T>(Control parent, T control, int left, int top, int width) where T : Control
		{
			control.Location = new Point(left, top);
			control.Width = width;
			parent.Controls.Add(control);
			return control;
		}

		private static ComboBox CreateCombo(params object[] items)
		{
			ComboBox comboBox = new ComboBox();
			comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBox.Items.AddRange(items);
			return comboBox;
		}

		private static CheckBox CreateCheck(string text)
		{
			CheckBox checkBox = new CheckBox();
			checkBox.Text = text;
			return checkBox;
		}

		private static NumericUpDown CreateNumeric(int maximum)
		{
			NumericUpDown numeric = new NumericUpDown();
			numeric.Maximum = maximum;
			return numeric;
		}

		private static GroupBox CreateGroup(Control parent, string text, int top, int height)
		{
			GroupBox group = new GroupBox();
			group.Text = text;
			group.Location = new Point(5, top);
			group.Size = new Size(420, height);
			parent.Controls.Add(group);
			return group;
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();

			// main menu
			this.mainMenu = new MenuStrip();
			ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File");
			fileMenu.DropDownItems.AddRange(new ToolStripItem[] {
				CreateMenuItem("&Save image...", this.OnSaveImageClicked, Keys.Control | Keys.S),
				CreateMenuItem("Copy &image", this.CopyPreviewImage),
				CreateMenuItem("Copy &code", this.CopyTextToClipboard),
				new ToolStripSeparator(),
				CreateMenuItem("&Batch generation...", this.ShowBatchGeneration),
				CreateMenuItem("Batch generation from &text lines...", this.ShowAdvancedBatchGeneration),
				new ToolStripSeparator(),
				CreateMenuItem("E&xit", this.OnExitClicked)});
			ToolStripMenuItem symbologyMenu = new ToolStripMenuItem("&Symbology");
			symbologyMenu.DropDownItems.Add(CreateMenuItem("&Reset symbology settings", this.ResetSymbologySettings));
			ToolStripMenuItem helpMenu = new ToolStripMenuItem("&Help");
			helpMenu.DropDownItems.AddRange(new ToolStripItem[] {
				CreateMenuItem("Enter &license...", this.EditLicense),
				new ToolStripSeparator(),
				CreateMenuItem("Barcodes on &Wikipedia", this.OpenWithShell),
				CreateMenuItem("&Download the SDK", this.OpenFirstLink),
				CreateMenuItem("Order &services", this.OpenSecondLink),
				CreateMenuItem("Compare &prices", this.OpenThirdLink),
				new ToolStripSeparator(),
				CreateMenuItem("&About...", this.ShowAboutDialog)});
			this.mainMenu.Items.AddRange(new ToolStripItem[] { fileMenu, symbologyMenu, helpMenu });

			// symbology list
			this.symbologyList = new ListBox();
			this.symbologyList.Dock = DockStyle.Left;
			this.symbologyList.IntegralHeight = false;
			this.symbologyList.Width = 220;
			this.symbologyList.SelectedIndexChanged += new EventHandler(this.OnSymbologySelected);

			// settings
			this.settingsPanel = new Panel();
			this.settingsPanel.AutoScroll = true;
			this.settingsPanel.Dock = DockStyle.Left;
			this.settingsPanel.Width = 450;

			AddLabel(this.settingsPanel, "Value (Ctrl+Enter to apply):", 5, 5);
			this.valueTextBox = Place(this.settingsPanel, new TextBox(), 5, 27, 420);
			this.valueTextBox.Multiline = true;
			this.valueTextBox.ScrollBars = ScrollBars.Vertical;
			this.valueTextBox.Height = 50;
			this.valueTextBox.KeyDown += new KeyEventHandler(this.OnValueKeyDown);
			this.valueRestrictionsLabel = Place(this.settingsPanel, new Label(), 5, 80, 420);
			this.valueRestrictionsLabel.Height = 32;
			this.valueRestrictionsLabel.ForeColor = SystemColors.GrayText;

			GroupBox captionGroup = CreateGroup(this.settingsPanel, "Captions", 115, 165);
			this.showCaptionCheck = Place(captionGroup, CreateCheck("Show caption"), 8, 20, 120);
			this.captionPositionCombo = Place(captionGroup, CreateCombo("Above", "Below", "Before", "After"), 130, 18, 130);
			this.captionAlignmentCombo = Place(captionGroup, CreateCombo("Auto", "Left", "Center", "Right"), 270, 18, 130);
			this.captionSample = Place(captionGroup, new FontBorderLabel(), 8, 46, 392);
			this.captionSample.Height = 24;
			this.captionSample.CustomBorder = CustomBorderStyle.Sunken;
			AddLabel(captionGroup, "Additional caption:", 8, 78);
			this.additionalCaptionTextBox = Place(captionGroup, new TextBox(), 130, 78, 270);
			this.additionalCaptionTextBox.KeyDown += new KeyEventHandler(this.OnAdditionalCaptionKeyDown);
			this.additionalCaptionPositionCombo = Place(captionGroup, CreateCombo("Above", "Below", "Before", "After"), 130, 104, 130);
			this.additionalCaptionAlignmentCombo = Place(captionGroup, CreateCombo("Auto", "Left", "Center", "Right"), 270, 104, 130);
			this.additionalCaptionSample = Place(captionGroup, new FontBorderLabel(), 8, 132, 392);
			this.additionalCaptionSample.Height = 24;
			this.additionalCaptionSample.CustomBorder = CustomBorderStyle.Sunken;

			GroupBox appearanceGroup = CreateGroup(this.settingsPanel, "Appearance", 285, 215);
			this.addChecksumCheck = Place(appearanceGroup, CreateCheck("Add checksum"), 8, 18, 120);
			this.checksumInCaptionCheck = Place(appearanceGroup, CreateCheck("Checksum in caption"), 130, 18, 150);
			this.quietZonesCheck = Place(appearanceGroup, CreateCheck("Quiet zones"), 290, 18, 120);
			this.marginsCheck = Place(appearanceGroup, CreateCheck("Margins:"), 8, 44, 90);
			this.leftMarginTextBox = Place(appearanceGroup, new TextBox(), 130, 44, 60);
			this.topMarginTextBox = Place(appearanceGroup, new TextBox(), 197, 44, 60);
			this.rightMarginTextBox = Place(appearanceGroup, new TextBox(), 264, 44, 60);
			this.bottomMarginTextBox = Place(appearanceGroup, new TextBox(), 331, 44, 60);
			AddLabel(appearanceGroup, "Bar height:", 8, 72);
			this.barHeightNumeric = Place(appearanceGroup, CreateNumeric(10000), 130, 72, 70);
			AddLabel(appearanceGroup, "Narrow bar:", 210, 72);
			this.narrowBarWidthNumeric = Place(appearanceGroup, CreateNumeric(100), 290, 72, 70);
			AddLabel(appearanceGroup, "Wide to narrow:", 8, 100);
			this.wideToNarrowNumeric = Place(appearanceGroup, CreateNumeric(10), 130, 100, 70);
			this.roundDotsCheck = Place(appearanceGroup, CreateCheck("Round dots"), 210, 100, 120);
			AddLabel(appearanceGroup, "Back color:", 8, 128);
			this.backColorSwatch = Place(appearanceGroup, new ColorControl(), 130, 128, 70);
			this.backColorSwatch.Height = 20;
			this.backColorSwatch.BorderStyle = CustomBorderStyle.Sunken;
			this.backColorSwatch.BackgroundImage = Properties.Resources.Image06;
			AddLabel(appearanceGroup, "Fore color:", 210, 128);
			this.foreColorSwatch = Place(appearanceGroup, new ColorControl(), 290, 128, 70);
			this.foreColorSwatch.Height = 20;
			this.foreColorSwatch.BorderStyle = CustomBorderStyle.Sunken;
			this.foreColorSwatch.BackgroundImage = Properties.Resources.Image06;
			AddLabel(appearanceGroup, "Smoothing:", 8, 156);
			this.smoothingModeCombo = Place(appearanceGroup, CreateCombo(SmoothingMode.Default, SmoothingMode.HighSpeed,
				SmoothingMode.HighQuality, SmoothingMode.None, SmoothingMode.AntiAlias), 80, 156, 120);
			AddLabel(appearanceGroup, "Text:", 210, 156);
			this.renderingHintCombo = Place(appearanceGroup, CreateCombo(TextRenderingHint.SystemDefault, TextRenderingHint.SingleBitPerPixelGridFit,
				TextRenderingHint.SingleBitPerPixel, TextRenderingHint.AntiAliasGridFit, TextRenderingHint.AntiAlias,
				TextRenderingHint.ClearTypeGridFit), 260, 156, 150);
			AddLabel(appearanceGroup, "Rotation:", 8, 184);
			this.rotationCombo = Place(appearanceGroup, CreateCombo("0°", "90°", "180°", "270°"), 80, 184, 120);
			this.rotationCombo.SelectedIndex = 0;
			this.rotationCombo.SelectedIndexChanged += new EventHandler(this.OnLayoutChanged);
			AddLabel(appearanceGroup, "Encoding:", 210, 184);
			this.encodingCombo = Place(appearanceGroup, CreateCombo(
				Encoding.GetEncodings().Select(info => (object)info.Name).Distinct().OrderBy(name => name).ToArray()), 275, 184, 135);

			GroupBox sizeGroup = CreateGroup(this.settingsPanel, "Size", 505, 80);
			this.customSizeCheckBox = Place(sizeGroup, CreateCheck("Fit into:"), 8, 20, 80);
			this.customSizeCheckBox.CheckedChanged += new EventHandler(this.OnCustomSizeChanged);
			this.widthTextBox = Place(sizeGroup, new TextBox(), 90, 20, 60);
			this.widthTextBox.TextChanged += new EventHandler(this.ValidateWidthText);
			AddLabel(sizeGroup, "x", 153, 20);
			this.heightTextBox = Place(sizeGroup, new TextBox(), 168, 20, 60);
			this.heightTextBox.TextChanged += new EventHandler(this.ValidateHeightText);
			this.unitCombo = Place(sizeGroup, CreateCombo(Enum.GetValues(typeof(UnitOfMeasure)).Cast<object>().Distinct().ToArray()), 235, 20, 95);
			this.unitCombo.SelectedIndex = 0;
			this.unitCombo.SelectedIndexChanged += new EventHandler(this.OnSizeSettingsChanged);
			AddLabel(sizeGroup, "DPI:", 335, 20);
			this.dpiComboBox = Place(sizeGroup, new ComboBox(), 365, 20, 50);
			this.dpiComboBox.Items.AddRange(new object[] { "72", "96", "150", "200", "300", "600" });
			this.dpiComboBox.Text = "96";
			this.preserveMinSizeCheck = Place(sizeGroup, CreateCheck("Keep the minimal readable size"), 8, 48, 300);
			this.preserveMinSizeCheck.CheckedChanged += new EventHandler(this.OnPreviewOptionChanged);
			this.widthTextBox.Enabled = this.heightTextBox.Enabled = this.unitCombo.Enabled =
				this.dpiComboBox.Enabled = this.preserveMinSizeCheck.Enabled = false;

			GroupBox optionsGroup = CreateGroup(this.settingsPanel, "Symbology options", 590, 270);
			this.extraPropsPanel = new Panel();
			this.extraPropsPanel.Dock = DockStyle.Fill;
			optionsGroup.Controls.Add(this.extraPropsPanel);

			// preview, at its real size (scrolls when larger than the window)
			this.previewPanel = new PictureBox();
			this.previewPanel.Location = new Point(10, 10);
			this.previewPanel.SizeMode = PictureBoxSizeMode.AutoSize;
			Panel previewHost = new Panel();
			previewHost.AutoScroll = true;
			previewHost.BackColor = SystemColors.Window;
			previewHost.BorderStyle = BorderStyle.Fixed3D;
			previewHost.Dock = DockStyle.Fill;
			previewHost.Controls.Add(this.previewPanel);

			this.barcodeTab = new TabPage("Barcode");
			this.barcodeTab.Controls.Add(previewHost);
			this.barcodeTab.Controls.Add(this.settingsPanel);

			// code
			this.syntaxCombo = CreateCombo("C#", "VBScript");
			this.syntaxCombo.Dock = DockStyle.Top;
			this.syntaxCombo.SelectedIndex = 0;
			this.syntaxCombo.SelectedIndexChanged += new EventHandler(this.OnSyntaxChanged);
			this.codeEditor = new SyntaxHighlighter();
			this.codeEditor.Dock = DockStyle.Fill;
			this.codeEditor.Font = new Font(FontFamily.GenericMonospace, 9f);
			this.codeEditor.ReadOnly = true;
			this.codeEditor.WordWrap = false;
			this.codeEditor.KeyDown += new KeyEventHandler(this.HandleCopyShortcut);

			this.codeTab = new TabPage("Code");
			this.codeTab.Controls.Add(this.codeEditor);
			this.codeTab.Controls.Add(this.syntaxCombo);

			this.mainTabs = new TabControl();
			this.mainTabs.Dock = DockStyle.Fill;
			this.mainTabs.TabPages.Add(this.barcodeTab);
			this.mainTabs.TabPages.Add(this.codeTab);
			this.mainTabs.SelectedIndexChanged += new EventHandler(this.OnTabSelected);

			// form
			this.ClientSize = new Size(1100, 840);
			this.Controls.Add(this.mainTabs);
			this.Controls.Add(this.symbologyList);
			this.Controls.Add(this.mainMenu);
			this.MainMenuStrip = this.mainMenu;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = FormTitle;
			this.Load += new EventHandler(this.OnFormLoad);
			this.FormClosing += new FormClosingEventHandler(this.OnFormClosing);

			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
