/*
 * Edits a FileName watermark and mirrors each edit into a shared Config. The constructor builds
 * and localizes the controls, fills the two lists, and copies Config values into the watermark.
 * Each time the panel gets a parent, it reloads those values and pushes them into the controls.
 * Change handlers write every control edit into both the watermark and the Config. When the panel
 * loses its parent and Subsection is set, it saves the Config. The two buttons open
 * WatermarkSettingsForm on the same objects and then refresh the controls from the watermark.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Bytescout.Watermarking;
using Bytescout.Watermarking.Presets;


namespace Bytescout.Watermarking.GUI
{
	public class FileNameOptions : UserControl
	{
		/// <summary>
		/// The watermark is edited in place, and no copy is made, so the caller and the settings
		/// dialog see every change as soon as it is made.
		/// </summary>
		private readonly FileName watermark;
		private readonly Config cfg;
		/// <summary>
		/// Holds the localized prefix for the transparency label. It is set in LoadWatermark before
		/// the handlers are attached, so OnTransparencyChanged always has it when it runs.
		/// </summary>
		private string transparencyControlText;
		private Label formatControlText;
		private FontControl fontControl;
		private ColorControl textColorControl;
		private ColorControl backgroundColorControl;
		private Label backgroundColorControlText;
		private PlacementControl placementControl;
		private TrackBar transparencyControl;
		private System.ComponentModel.IContainer components = null;
		private Button previewButton;
		private GroupBox appearanceGroupBox;
		private GroupBox backgroundGroupBox;
		private Label transparencyControlText2;
		private GroupBox positionGroupBox;
		private Label label1;
		private Label label2;
		private Label label4;
		private ComboBox placementComboBox;
		private ComboBox formatControl;
		private Label label3;
		private CheckBox checkPosition;
		private Button buttonPosition;

		public FileNameOptions(FileName watermark, Config cfg)
		{
			this.watermark = watermark; 
			this.cfg = cfg;
			InitializeComponent();

			Startup.Localizer2.LocalizeForm(this);

			// populate lists
			formatControl.Items.Add(Startup.Localizer2.GetString("UICOMPONENT_LABEL_NOTHING","Nothing"));
			formatControl.Items.Add(Startup.Localizer2.GetString("UICOMPONENT_LABEL_ORIGINALFILENAME","Original File Name"));
			formatControl.Items.Add(Startup.Localizer2.GetString("UICOMPONENT_LABEL_FILENAMEATCURRENTDATE","File Name at Current Date"));
			formatControl.Items.Add(Startup.Localizer2.GetString("Custom...","Custom..."));

			// The list order must follow the numeric values of WatermarkPlacement, because the
			// selected index is cast straight to and from the enum. The same holds for the format
			// list and FileNameFormat.
			placementComboBox.Items.Add(Startup.Localizer2.GetString("UICOMPONENT_LABEL_TOPLEFT","Top Left"));
			placementComboBox.Items.Add(Startup.Localizer2.GetString("UICOMPONENT_LABEL_TOPCENTER","Top Center"));
			placementComboBox.Items.Add(Startup.Localizer2.GetString("UICOMPONENT_LABEL_TOPRIGHT","Top Right"));
			placementComboBox.Items.Add(Startup.Localizer2.GetString("UICOMPONENT_LABEL_LEFTCENTER","Left Center"));
			placementComboBox.Items.Add(Startup.Localizer2.GetString("UICOMPONENT_LABEL_CENTER","Center"));
			placementComboBox.Items.Add(Startup.Localizer2.GetString("UICOMPONENT_LABEL_RIGHTCENTER","Right Center"));
			placementComboBox.Items.Add(Startup.Localizer2.GetString("UICOMPONENT_LABEL_BOTTOMLEFT","Bottom Left"));
			placementComboBox.Items.Add(Startup.Localizer2.GetString("UICOMPONENT_LABEL_BOTTOMCENTER","Bottom Center"));
			placementComboBox.Items.Add(Startup.Localizer2.GetString("UICOMPONENT_LABEL_BOTTOMRIGHT","Bottom Right"));

			// Only the watermark is filled here; the controls get their values later, when
			// OnParentChanged calls LoadWatermark.
			LoadPreferences();
		}

		/// <summary>
		/// Attaching the panel reloads both the watermark and the controls from Config, so each
		/// display starts from the stored settings. Detaching saves only when cfg.Subsection is
		/// true.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			if (Parent != null)
			{
				LoadPreferences();
				LoadWatermark();
			}
			else if (cfg.Subsection)
			{
				cfg.Save();
			}

			base.OnParentChanged (e);
		}

		/// <summary>
		/// Overwrites every listed watermark property with its Config value, so any watermark
		/// change not yet stored in Config is lost. Margins and padding are rebuilt as new objects
		/// on each call.
		/// </summary>
		private void LoadPreferences()
		{
			watermark.Format = cfg.FileNameFormat;
			watermark.Font = cfg.Font;
			watermark.TextColor = cfg.TextColor;
			watermark.BackgroundColor = cfg.BackgroundColor;
			watermark.BackgroundTransparency = cfg.BackgroundTransparency;
			watermark.Placement = cfg.Placement;
			watermark.Margins = new WatermarkMargins(cfg.LeftMargin, cfg.TopMargin, cfg.RightMargin, cfg.BottomMargin, cfg.MarginUnits);
			watermark.AntialiasedText = cfg.Antialiasing;
			watermark.Radius = cfg.Roundness;
			watermark.Padding = new WatermarkPadding(cfg.LeftPadding, cfg.TopPadding, cfg.RightPadding, cfg.BottomPadding);
			watermark.UseAbsolutePositioning = cfg.UseAbsolutePositioning;
			watermark.AbsoluteCoordinateUnits = cfg.AbsoluteCoordinateUnits;
			watermark.AbsoluteX = cfg.AbsoluteX;
			watermark.AbsoluteY = cfg.AbsoluteY;
		}

		private void LoadWatermark()
		{
			// Handlers are detached first so that the assignments below do not write back into the
			// watermark and Config. Without this, setting placementComboBox.SelectedIndex would
			// run OnPlacementComboChanged. Removing before adding also keeps repeated calls from
			// stacking duplicate handlers, since a new delegate compares equal to the old one by
			// target and method.
			formatControl.SelectedIndexChanged -= new EventHandler(OnFormatChanged);
			fontControl.FontChanged -= new EventHandler(OnFontChanged);
			textColorControl.ForeColorChanged -= new EventHandler(OnTextColorChanged);
			backgroundColorControl.ForeColorChanged -= new EventHandler(OnBackgroundColorChanged);
			transparencyControl.ValueChanged -= new EventHandler(OnTransparencyChanged);
			placementControl.PlacementChanged -= new EventHandler(OnPlacementChanged);
			placementComboBox.SelectedIndexChanged -= new EventHandler(OnPlacementComboChanged);
			checkPosition.CheckedChanged -= new EventHandler(OnPositionChange);

			// This throws if the enum value falls outside the four list items.
			formatControl.SelectedIndex = (int)watermark.Format;
			fontControl.Font = watermark.Font;
			textColorControl.ForeColor = watermark.TextColor;
			backgroundColorControl.ForeColor = watermark.BackgroundColor;
			transparencyControlText = Startup.Localizer2.GetString("Transparency", "Transparency");
			transparencyControlText2.Text = String.Format("{0}: {1}%", transparencyControlText, watermark.BackgroundTransparency);
			// The TrackBar accepts only 0 to 100 (Maximum is 100 and Minimum is left at 0), so a
			// stored transparency outside that range throws here.
			transparencyControl.Value = watermark.BackgroundTransparency;
			placementControl.Placement = watermark.Placement;

			placementComboBox.SelectedIndex = (int) watermark.Placement;

			// Absolute positioning and the preset placement exclude each other. Only one group of
			// controls is enabled at a time.
			checkPosition.Checked = watermark.UseAbsolutePositioning;
			placementControl.Enabled = !watermark.UseAbsolutePositioning;
			placementComboBox.Enabled = !watermark.UseAbsolutePositioning;
			buttonPosition.Enabled = watermark.UseAbsolutePositioning;
			 
			formatControl.SelectedIndexChanged += new EventHandler(OnFormatChanged);
			fontControl.FontChanged += new EventHandler(OnFontChanged);
			textColorControl.ForeColorChanged += new EventHandler(OnTextColorChanged);
			backgroundColorControl.ForeColorChanged += new EventHandler(OnBackgroundColorChanged);
			transparencyControl.ValueChanged += new EventHandler(OnTransparencyChanged);
			placementControl.PlacementChanged += new EventHandler(OnPlacementChanged);
			placementComboBox.SelectedIndexChanged += new EventHandler(OnPlacementComboChanged);

			checkPosition.CheckedChanged += new EventHandler(OnPositionChange);
		}

		private void OnFormatChanged(Object sender, EventArgs eArgs)
		{
			watermark.Format = (FileNameFormat) formatControl.SelectedIndex;
			cfg.FileNameFormat = watermark.Format;
		}

		private void OnFontChanged(Object sender, EventArgs eArgs)
		{
			watermark.Font = fontControl.Font;
			cfg.Font = watermark.Font;
		}

		private void OnTextColorChanged(Object sender, EventArgs eArgs)
		{
			watermark.TextColor = textColorControl.ForeColor;
			cfg.TextColor = watermark.TextColor;
		}

		private void OnBackgroundColorChanged(Object sender, EventArgs eArgs)
		{
			watermark.BackgroundColor = backgroundColorControl.ForeColor;
			cfg.BackgroundColor = watermark.BackgroundColor;
		}

		private	void OnTransparencyChanged(Object sender, EventArgs eArgs)
		{
			// The guard skips the update when the value has not changed, so neither the label nor
			// Config is touched needlessly.
			int oldTransparency = watermark.BackgroundTransparency;
			if (oldTransparency != transparencyControl.Value)
			{
				watermark.BackgroundTransparency = transparencyControl.Value;
				transparencyControlText2.Text = String.Format("{0}: {1}%", transparencyControlText, watermark.BackgroundTransparency);
				cfg.BackgroundTransparency = watermark.BackgroundTransparency;
			}
		}

		/// <summary>
		/// This handler and OnPlacementComboChanged keep each other in step without looping. For
		/// example, picking a cell sets watermark.Placement first, so when the combo's
		/// SelectedIndexChanged then fires, its index already equals the placement and that handler
		/// does nothing.
		/// </summary>
		private void OnPlacementChanged(Object sender, EventArgs eArgs)
		{
			WatermarkPlacement oldPlacement = watermark.Placement;
			if (oldPlacement != placementControl.Placement)
			{
				watermark.Placement = placementControl.Placement;

				placementComboBox.SelectedIndex = (int) watermark.Placement; 

				cfg.Placement = watermark.Placement;
			}
		}

		private void OnPlacementComboChanged(Object sender, EventArgs eArgs)
		{
			WatermarkPlacement oldPlacement = watermark.Placement;
			// The same guard stops a round trip back into OnPlacementChanged once placementControl
			// is set below.
			if ((int) oldPlacement != placementComboBox.SelectedIndex)
			{
				watermark.Placement = (WatermarkPlacement) placementComboBox.SelectedIndex; 
				placementControl.Placement = watermark.Placement;

				cfg.Placement = watermark.Placement;
			}
		}

		/// <summary>
		/// Position Change
		/// </summary>
		private void OnPositionChange(Object sender, EventArgs eArgs)
		{
			// The Config is updated together with the watermark, so the choice survives the next
			// LoadPreferences.
			watermark.UseAbsolutePositioning = checkPosition.Checked;
			cfg.UseAbsolutePositioning = watermark.UseAbsolutePositioning;

			placementControl.Enabled = !watermark.UseAbsolutePositioning;
			placementComboBox.Enabled = !watermark.UseAbsolutePositioning;

			buttonPosition.Enabled = watermark.UseAbsolutePositioning;
		}

		private void OnPreviewButtonClick(Object sender, EventArgs eArgs)
		{
			// The dialog edits the same watermark and Config. LoadWatermark runs after it closes,
			// so the controls show whatever the dialog changed.
			using(WatermarkSettingsForm preview = new WatermarkSettingsForm(watermark,cfg))
			{
				preview.ShowDialog();
				LoadWatermark();
			}
		}

		private void OpenPositionDialog(Object sender, EventArgs eArgs)
		{
			using(WatermarkSettingsForm preview = new WatermarkSettingsForm(watermark,cfg))
			{
				// Selects the position tab before the modal dialog opens, so the user lands on the
				// absolute coordinates.
				preview.ShowPositionTab();
				preview.ShowDialog();

				LoadWatermark();
			}
		}
		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		# region Windows Form Initialization
		/// <summary>
		/// Only the two button clicks are wired here. The value controls get their handlers in
		/// LoadWatermark, after their starting values are set. The trackbar's 0 to 100 range
		/// matches the 0% and 100% labels beside it.
		/// </summary>
		private void InitializeComponent()
		{
			this.label2 = new Label();
			this.formatControlText = new Label();
			this.transparencyControl = new TrackBar();
			this.backgroundColorControlText = new Label();
			this.previewButton = new Button();
			this.appearanceGroupBox = new GroupBox();
			this.formatControl = new ComboBox();
			this.label3 = new Label();
			this.fontControl = new FontControl();
			this.textColorControl = new ColorControl();
			this.backgroundGroupBox = new GroupBox();
			this.label4 = new Label();
			this.label1 = new Label();
			this.transparencyControlText2 = new Label();
			this.backgroundColorControl = new ColorControl();
			this.positionGroupBox = new GroupBox();
			this.checkPosition = new CheckBox();
			this.buttonPosition = new Button();
			this.placementComboBox = new ComboBox();
			this.placementControl = new PlacementControl();
			((System.ComponentModel.ISupportInitialize)(this.transparencyControl)).BeginInit();
			this.appearanceGroupBox.SuspendLayout();
			this.backgroundGroupBox.SuspendLayout();
			this.positionGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Location = new Point(6, 48);
			this.label2.Name = "label2";
			this.label2.Size = new Size(63, 23);
			this.label2.TabIndex = 28;
			this.label2.Text = "Font:";
			this.label2.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// formatControlText
			// 
			this.formatControlText.Anchor = ((AnchorStyles) ((AnchorStyles.Top | AnchorStyles.Right)));
			this.formatControlText.Location = new Point(215, 48);
			this.formatControlText.Name = "formatControlText";
			this.formatControlText.Size = new Size(50, 23);
			this.formatControlText.TabIndex = 33;
			this.formatControlText.Text = "Color:";
			this.formatControlText.TextAlign = ContentAlignment.MiddleRight;
			// 
			// transparencyControl
			// 
			this.transparencyControl.Anchor = ((AnchorStyles) ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
			this.transparencyControl.AutoSize = false;
			this.transparencyControl.Location = new Point(67, 41);
			this.transparencyControl.Maximum = 100;
			this.transparencyControl.Name = "transparencyControl";
			this.transparencyControl.Size = new Size(161, 24);
			this.transparencyControl.TabIndex = 0;
			this.transparencyControl.TickFrequency = 5;
			this.transparencyControl.TickStyle = TickStyle.None;
			// 
			// backgroundColorControlText
			// 
			this.backgroundColorControlText.Location = new Point(6, 71);
			this.backgroundColorControlText.Name = "backgroundColorControlText";
			this.backgroundColorControlText.Size = new Size(63, 23);
			this.backgroundColorControlText.TabIndex = 31;
			this.backgroundColorControlText.Text = "Color:";
			this.backgroundColorControlText.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// previewButton
			// 
			this.previewButton.Anchor = ((AnchorStyles) ((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.previewButton.Location = new Point(161, 288);
			this.previewButton.Name = "previewButton";
			this.previewButton.Size = new Size(146, 23);
			this.previewButton.TabIndex = 3;
			this.previewButton.Text = "Change...";
			this.previewButton.UseVisualStyleBackColor = true;
			this.previewButton.Click += new EventHandler(this.OnPreviewButtonClick);
			// 
			// appearanceGroupBox
			// 
			this.appearanceGroupBox.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			this.appearanceGroupBox.Controls.Add(this.formatControl);
			this.appearanceGroupBox.Controls.Add(this.label3);
			this.appearanceGroupBox.Controls.Add(this.label2);
			this.appearanceGroupBox.Controls.Add(this.fontControl);
			this.appearanceGroupBox.Controls.Add(this.textColorControl);
			this.appearanceGroupBox.Controls.Add(this.formatControlText);
			this.appearanceGroupBox.Location = new Point(3, 3);
			this.appearanceGroupBox.Name = "appearanceGroupBox";
			this.appearanceGroupBox.Size = new Size(304, 82);
			this.appearanceGroupBox.TabIndex = 0;
			this.appearanceGroupBox.TabStop = false;
			this.appearanceGroupBox.Text = "Appearance";
			// 
			// formatControl
			// 
			this.formatControl.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			this.formatControl.DropDownStyle = ComboBoxStyle.DropDownList;
			this.formatControl.FormattingEnabled = true;
			this.formatControl.Location = new Point(75, 21);
			this.formatControl.Name = "formatControl";
			this.formatControl.Size = new Size(220, 21);
			this.formatControl.TabIndex = 0;
			// 
			// label3
			// 
			this.label3.Location = new Point(6, 19);
			this.label3.Name = "label3";
			this.label3.Size = new Size(63, 23);
			this.label3.TabIndex = 37;
			this.label3.Text = "Text:";
			this.label3.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// fontControl
			// 
			this.fontControl.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			this.fontControl.BackColor = Color.White;
			this.fontControl.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
			this.fontControl.Location = new Point(75, 48);
			this.fontControl.Margin = new Padding(3, 3, 6, 3);
			this.fontControl.Name = "fontControl";
			this.fontControl.Size = new Size(131, 23);
			this.fontControl.TabIndex = 1;
			// 
			// textColorControl
			// 
			this.textColorControl.Anchor = ((AnchorStyles) ((AnchorStyles.Top | AnchorStyles.Right)));
			this.textColorControl.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
			this.textColorControl.ForeColor = Color.White;
			this.textColorControl.Location = new Point(271, 48);
			this.textColorControl.Name = "textColorControl";
			this.textColorControl.Size = new Size(23, 23);
			this.textColorControl.TabIndex = 2;
			this.textColorControl.Text = "Text";
			// 
			// backgroundGroupBox
			// 
			this.backgroundGroupBox.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			this.backgroundGroupBox.Controls.Add(this.label4);
			this.backgroundGroupBox.Controls.Add(this.label1);
			this.backgroundGroupBox.Controls.Add(this.transparencyControlText2);
			this.backgroundGroupBox.Controls.Add(this.backgroundColorControl);
			this.backgroundGroupBox.Controls.Add(this.backgroundColorControlText);
			this.backgroundGroupBox.Controls.Add(this.transparencyControl);
			this.backgroundGroupBox.Location = new Point(3, 91);
			this.backgroundGroupBox.Name = "backgroundGroupBox";
			this.backgroundGroupBox.Size = new Size(304, 105);
			this.backgroundGroupBox.TabIndex = 1;
			this.backgroundGroupBox.TabStop = false;
			this.backgroundGroupBox.Text = "Background";
			// 
			// label4
			// 
			this.label4.Anchor = ((AnchorStyles) ((AnchorStyles.Top | AnchorStyles.Right)));
			this.label4.Location = new Point(234, 45);
			this.label4.Name = "label4";
			this.label4.Size = new Size(60, 13);
			this.label4.TabIndex = 39;
			this.label4.Text = "100%";
			// 
			// label1
			// 
			this.label1.Location = new Point(6, 45);
			this.label1.Name = "label1";
			this.label1.Size = new Size(55, 13);
			this.label1.TabIndex = 38;
			this.label1.Text = "0%";
			this.label1.TextAlign = ContentAlignment.TopRight;
			// 
			// transparencyControlText2
			// 
			this.transparencyControlText2.Location = new Point(6, 22);
			this.transparencyControlText2.Name = "transparencyControlText2";
			this.transparencyControlText2.Size = new Size(288, 13);
			this.transparencyControlText2.TabIndex = 37;
			this.transparencyControlText2.Text = "Transparency";
			// 
			// backgroundColorControl
			// 
			this.backgroundColorControl.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
			this.backgroundColorControl.ForeColor = Color.Black;
			this.backgroundColorControl.Location = new Point(75, 71);
			this.backgroundColorControl.Name = "backgroundColorControl";
			this.backgroundColorControl.Size = new Size(23, 23);
			this.backgroundColorControl.TabIndex = 1;
			this.backgroundColorControl.Text = "Text";
			// 
			// positionGroupBox
			// 
			this.positionGroupBox.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			this.positionGroupBox.Controls.Add(this.checkPosition);
			this.positionGroupBox.Controls.Add(this.buttonPosition);
			this.positionGroupBox.Controls.Add(this.placementComboBox);
			this.positionGroupBox.Controls.Add(this.placementControl);
			this.positionGroupBox.Location = new Point(3, 202);
			this.positionGroupBox.Name = "positionGroupBox";
			this.positionGroupBox.Size = new Size(304, 77);
			this.positionGroupBox.TabIndex = 2;
			this.positionGroupBox.TabStop = false;
			this.positionGroupBox.Text = "Placement";
			// 
			// buttonPosition
			// 
			this.buttonPosition.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			this.buttonPosition.Location = new Point(158, 42);
			this.buttonPosition.Name = "buttonPosition";
			this.buttonPosition.Size = new Size(136, 23);
			this.buttonPosition.TabIndex = 3;
			this.buttonPosition.Text = "X:10%  Y: 10%";
			this.buttonPosition.UseVisualStyleBackColor = true;
			this.buttonPosition.Click += new EventHandler(this.OpenPositionDialog);
			// 
			// placementControl
			// 
			this.placementControl.Location = new Point(9, 18);
			this.placementControl.Name = "placementControl";
			this.placementControl.Size = new Size(45, 45);
			this.placementControl.TabIndex = 0;
			// 
			// placementComboBox
			// 
			this.placementComboBox.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			this.placementComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.placementComboBox.FormattingEnabled = true;
			this.placementComboBox.Location = new Point(60, 19);
			this.placementComboBox.Name = "placementComboBox";
			this.placementComboBox.Size = new Size(234, 21);
			this.placementComboBox.TabIndex = 1;
			// 
			// checkPosition
			// 
			this.checkPosition.Location = new Point(60, 46);
			this.checkPosition.Name = "checkPosition";
			this.checkPosition.Size = new Size(92, 17);
			this.checkPosition.TabIndex = 2;
			this.checkPosition.Text = "Use Custom";
			this.checkPosition.UseVisualStyleBackColor = true;
			// 
			// FileNameOptions
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.positionGroupBox);
			this.Controls.Add(this.backgroundGroupBox);
			this.Controls.Add(this.appearanceGroupBox);
			this.Controls.Add(this.previewButton);
			this.Name = "FileNameOptions";
			this.Size = new Size(310, 314);
			((System.ComponentModel.ISupportInitialize)(this.transparencyControl)).EndInit();
			this.appearanceGroupBox.ResumeLayout(false);
			this.backgroundGroupBox.ResumeLayout(false);
			this.positionGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
