/*
 * Provides a panel that edits a date-and-time watermark and keeps a configuration object in step
 * with it. Settings flow from the configuration into the watermark in LoadSettings. They flow from
 * the watermark into the on-screen controls in setOptions, and from each control's event handler
 * back into both the watermark and the configuration. Both refreshes run each time the panel gets
 * a parent, and when it loses its parent while the configuration is a subsection, the
 * configuration is saved. Value-change handlers are attached only by setOptions, so controls push
 * nothing back until the panel has first been placed in a parent. The two buttons open a modal
 * settings dialog on the same watermark and configuration and then redisplay the watermark.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Watermarking.Presets;

namespace Bytescout.Watermarking.GUI {
	/// <summary>
	/// Keeps no settings of its own beyond what the controls show; every edit is written into the
	/// watermark and configuration given to the constructor.
	/// </summary>
	public class DateAndTimeOptions : UserControl {
		/// <summary>
		/// Watermark being edited; it receives every value loaded from the configuration and every
		/// user edit.
		/// </summary>
		readonly DateAndTime _watermark;
		/// <summary>
		/// Configuration that values are loaded from and written back to; it is saved when the
		/// panel leaves its parent and Subsection is true.
		/// </summary>
		readonly Config _cfg;
		/// <summary>
		/// Localized prefix for the transparency label, filled in by setOptions and reused by
		/// OnTransparencyChanged so the label is built the same way in both places.
		/// </summary>
		string _sBackgroundTransparency;

		IContainer components;
		Label _lFont;
		FontControl _fFontPicker;
		Label _lTextColor;
		ColorControl _fTextColor;
		ColorControl _fBackgroundColor;
		Label _lBackgroundColor;
		PlacementControl _fMarginsControl;
		TrackBar _fTransparency;
		Button _fSettingsButton;
		GroupBox _gText;
		GroupBox _gBackground;
		Label _fTransparencyLabel;
		GroupBox _gPosition;
		Label _lOpaque;
		Label _lTransparent;
		ComboBox _fPlacement;
		ComboBox _fFormat;
		Label _lFormat;
		CheckBox _fUseAbsolutePositioning;
		Button _fAbsolutePositionButton;

		/// <summary>
		/// Fills both drop-down lists with localized names, then copies the configuration into the
		/// watermark. The controls get their values only later, when a parent is set and setOptions
		/// runs.
		/// </summary>
		public DateAndTimeOptions (DateAndTime watermark, Config cfg) {
			_watermark = watermark;
			_cfg = cfg;

			InitializeComponent();
			Startup.Localizer2.LocalizeForm(this);

			// Item order matters: the selected index is cast straight to DateAndTimeFormat, so
			// entry N must match enum value N.
			_fFormat.Items.Add(Startup.Localizer2.GetString("ShortDate", Constants.ShortDate));
			_fFormat.Items.Add(Startup.Localizer2.GetString("ShortDateWithTime", Constants.ShortDateWithTime));
			_fFormat.Items.Add(Startup.Localizer2.GetString("LongDate", Constants.LongDate));
			_fFormat.Items.Add(Startup.Localizer2.GetString("LongDateWithTime", Constants.LongDateWithTime));

			_fPlacement.Items.Add(Startup.Localizer2.GetString("PositionTopLeftAlignment", "Top Left"));
			_fPlacement.Items.Add(Startup.Localizer2.GetString("PositionTopCenterAlignment", "Top Center"));
			_fPlacement.Items.Add(Startup.Localizer2.GetString("PositionTopRightAlignment", "Top Right"));
			_fPlacement.Items.Add(Startup.Localizer2.GetString("PositionLeftMiddleAlignment", "Left Middle"));
			_fPlacement.Items.Add(Startup.Localizer2.GetString("PositionCenterMiddleAlignment", "Center Middle"));
			_fPlacement.Items.Add(Startup.Localizer2.GetString("PositionRightMiddleAlignment", "Right Middle"));
			_fPlacement.Items.Add(Startup.Localizer2.GetString("PositionBottomLeftAlignment", "Bottom Left"));
			_fPlacement.Items.Add(Startup.Localizer2.GetString("PositionBottomCenterAlignment", "Bottom Center"));
			_fPlacement.Items.Add(Startup.Localizer2.GetString("PositionBottomRightAlignment", "Bottom Right"));

			// Runs before any control has a value, so the watermark matches the configuration even
			// if the panel is never shown.
			LoadSettings();
		}

		/// <summary>
		/// Each attach re-reads the configuration into the watermark and then redraws the controls
		/// from it. Detaching saves the configuration only when it is a subsection; otherwise
		/// nothing is saved here.
		/// </summary>
		protected override void OnParentChanged (EventArgs e) {
			if (Parent!=null) {
				LoadSettings();
				// Must follow LoadSettings, since it reads the watermark that LoadSettings has
				// just refreshed.
				setOptions();
			} else if (_cfg.Subsection)
				_cfg.Save();
			base.OnParentChanged(e);
		}

		/// <summary>
		/// Copies every stored setting from the configuration into the watermark. Margins and
		/// padding are rebuilt as new objects from their four sides, and the margins also carry
		/// their units.
		/// </summary>
		void LoadSettings () {
			_watermark.Format = _cfg.DateAndTimeFormat;
			_watermark.Font = _cfg.Font;
			_watermark.TextColor = _cfg.TextColor;
			_watermark.BackgroundColor = _cfg.BackgroundColor;
			_watermark.BackgroundTransparency = _cfg.BackgroundTransparency;
			_watermark.Placement = _cfg.Placement;
			_watermark.Margins = new WatermarkMargins(
					_cfg.LeftMargin,
					_cfg.TopMargin,
					_cfg.RightMargin,
					_cfg.BottomMargin,
					_cfg.MarginUnits
			);
			_watermark.AntialiasedText = _cfg.Antialiasing;
			_watermark.Radius = _cfg.Roundness;
			_watermark.Padding = new WatermarkPadding(_cfg.LeftPadding, _cfg.TopPadding, _cfg.RightPadding, _cfg.BottomPadding);
			_watermark.UseAbsolutePositioning = _cfg.UseAbsolutePositioning;
			_watermark.AbsoluteCoordinateUnits = _cfg.AbsoluteCoordinateUnits;
			_watermark.AbsoluteX = _cfg.AbsoluteX;
			_watermark.AbsoluteY = _cfg.AbsoluteY;
		}

		/// <summary>
		/// Pushes the watermark's values into the controls. Handlers are detached first so that
		/// setting the index, font, colors, slider and check box does not fire them. That keeps the
		/// same values from being written back, or bouncing between the two placement controls; the
		/// handlers are reattached at the end. This is the only place they are attached, so the
		/// controls stay inert until it has run once.
		/// </summary>
		void setOptions () {
			_fFormat.SelectedIndexChanged -= OnFormatSelectionChanged;
			_fFontPicker.FontChanged -= OnFontSelectionChanged;
			_fTextColor.ForeColorChanged -= OnTextColorSelectionChanged;
			_fBackgroundColor.ForeColorChanged -= OnBackgroundColorSelectionChanged;
			_fTransparency.ValueChanged -= OnTransparencyChanged;
			_fMarginsControl.PlacementChanged -= OnPlacementChanged;
			_fPlacement.SelectedIndexChanged -= OnChangePlacement;
			_fUseAbsolutePositioning.CheckedChanged -= OnUseAbsolutePositioningChanged;

			// Throws ArgumentOutOfRangeException if the stored format's number is not an index in
			// the four-item list.
			_fFormat.SelectedIndex = (int)_watermark.Format;
			_fFontPicker.Font = _watermark.Font;
			_fTextColor.ForeColor = _watermark.TextColor;
			_fBackgroundColor.ForeColor = _watermark.BackgroundColor;

			// Read on each refresh rather than once in the constructor.
			_sBackgroundTransparency = Startup.Localizer2.GetString("Transparency level:", "Transparency level:");
			// Example: with a stored transparency of 40, the label shows the prefix, a space, then
			// 40.
			_fTransparencyLabel.Text = String.Format("{0} {1}", _sBackgroundTransparency, _watermark.BackgroundTransparency);

			// The slider runs from 0 to 100, so a stored transparency outside that range makes
			// this assignment throw.
			_fTransparency.Value = _watermark.BackgroundTransparency;

			_fMarginsControl.Placement = _watermark.Placement;
			// Same ordering rule as the format list: WatermarkPlacement values must match the nine
			// placement items, from Top Left at 0 to Bottom Right at 8.
			_fPlacement.SelectedIndex = (int)_watermark.Placement;

			// Set while its handler is detached, so the enabled states below are applied directly
			// instead of by the handler.
			_fUseAbsolutePositioning.Checked = _watermark.UseAbsolutePositioning;

			// With absolute positioning on, the placement choices are disabled and only the
			// position button is enabled; with it off, the reverse.
			_fMarginsControl.Enabled = !_watermark.UseAbsolutePositioning;
			_fPlacement.Enabled = !_watermark.UseAbsolutePositioning;
			_fAbsolutePositionButton.Enabled = _watermark.UseAbsolutePositioning;

			_fFormat.SelectedIndexChanged += OnFormatSelectionChanged;
			_fFontPicker.FontChanged += OnFontSelectionChanged;
			_fTextColor.ForeColorChanged += OnTextColorSelectionChanged;
			_fBackgroundColor.ForeColorChanged += OnBackgroundColorSelectionChanged;
			_fTransparency.ValueChanged += OnTransparencyChanged;
			_fMarginsControl.PlacementChanged += OnPlacementChanged;
			_fPlacement.SelectedIndexChanged += OnChangePlacement;
			_fUseAbsolutePositioning.CheckedChanged += OnUseAbsolutePositioningChanged;
		}

		/// <summary>
		/// Casts the list index straight to the enum and stores the result in both objects, relying
		/// on the item order set in the constructor.
		/// </summary>
		void OnFormatSelectionChanged (object sender, EventArgs e) {
			_watermark.Format = (DateAndTimeFormat) _fFormat.SelectedIndex;
			_cfg.DateAndTimeFormat = _watermark.Format;
		}

		void OnFontSelectionChanged (object sender, EventArgs e) {
			_watermark.Font = _fFontPicker.Font;
			_cfg.Font = _watermark.Font;
		}

		void OnTextColorSelectionChanged (object sender, EventArgs e) {
			_watermark.TextColor = _fTextColor.ForeColor;
			_cfg.TextColor = _watermark.TextColor;
		}

		void OnBackgroundColorSelectionChanged (object sender, EventArgs e) {
			_watermark.BackgroundColor = _fBackgroundColor.ForeColor;
			_cfg.BackgroundColor = _watermark.BackgroundColor;
		}

		void OnTransparencyChanged (object sender, EventArgs e) {
			// Writes only on a real difference, rebuilding the label with the cached prefix;
			// moving the slider to 75 shows the prefix and 75 and stores 75 in both objects.
			if (_watermark.BackgroundTransparency != _fTransparency.Value) {
				_watermark.BackgroundTransparency = _fTransparency.Value;
				_fTransparencyLabel.Text = String.Format("{0} {1}", _sBackgroundTransparency, _watermark.BackgroundTransparency);
				_cfg.BackgroundTransparency = _watermark.BackgroundTransparency;
			}
		}

		/// <summary>
		/// Handles a pick on the small placement grid. Setting the combo index here fires
		/// OnChangePlacement, which finds the watermark already equal and returns, so the
		/// configuration is written once. Example: picking the bottom-right cell sets placement 8,
		/// the combo moves to item 8, and the second handler does nothing.
		/// </summary>
		void OnPlacementChanged (object sender, EventArgs e) {
			if (_watermark.Placement != _fMarginsControl.Placement) {
				_watermark.Placement = _fMarginsControl.Placement;
				_fPlacement.SelectedIndex = (int)_watermark.Placement;

				_cfg.Placement = _watermark.Placement;
			}
		}

		/// <summary>
		/// Mirror of OnPlacementChanged for the drop-down list; the same equality guard stops the
		/// two controls from updating each other in a loop.
		/// </summary>
		void OnChangePlacement (object sender, EventArgs e) {
			if (_watermark.Placement != (WatermarkPlacement) _fPlacement.SelectedIndex) {
				_watermark.Placement = (WatermarkPlacement) _fPlacement.SelectedIndex;
				_fMarginsControl.Placement = _watermark.Placement;

				_cfg.Placement = _watermark.Placement;
			}
		}

		/// <summary>
		/// Has no equality check, unlike the slider and placement handlers; it always writes both
		/// objects and sets the enabled states to match the box.
		/// </summary>
		void OnUseAbsolutePositioningChanged (object sender, EventArgs e) {
			_watermark.UseAbsolutePositioning = _fUseAbsolutePositioning.Checked;
			_cfg.UseAbsolutePositioning = _watermark.UseAbsolutePositioning;

			_fMarginsControl.Enabled = !_watermark.UseAbsolutePositioning;
			_fPlacement.Enabled = !_watermark.UseAbsolutePositioning;
			_fAbsolutePositionButton.Enabled = _watermark.UseAbsolutePositioning;
		}

		/// <summary>
		/// The dialog works on the same watermark and configuration. After it closes, setOptions
		/// redisplays the watermark rather than the configuration, so whatever the dialog left on
		/// the watermark is shown. The using block then disposes the dialog.
		/// </summary>
		void OnSettingsButton (object sender, EventArgs e) {
			using (DateAndTimeSettingsForm settings = new DateAndTimeSettingsForm(_watermark, _cfg)) {
				settings.ShowDialog();
				setOptions();
			}
		}

		/// <summary>
		/// Same as OnSettingsButton, but ShowPositionTab is called before ShowDialog so the
		/// position tab is already selected when the modal dialog opens.
		/// </summary>
		void OnAbsolutePositionButton (object sender, EventArgs e) {
			using (DateAndTimeSettingsForm settings = new DateAndTimeSettingsForm(_watermark, _cfg)) {
				settings.ShowPositionTab();
				settings.ShowDialog();
				setOptions();
			}
		}

		/// <summary>
		/// Disposes the designer container only on explicit disposal, then lets the base class
		/// release the child controls.
		/// </summary>
		protected override void Dispose (bool disposing) {
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout in code. The slider's BeginInit and the SuspendLayout calls defer
		/// initialization and layout until all properties are set, and they are closed at the end.
		/// Only the two button Click events are wired here.
		/// </summary>
		void InitializeComponent () {
			_lFont = new Label();
			_lTextColor = new Label();
			_fTransparency = new TrackBar();
			_lBackgroundColor = new Label();
			_fSettingsButton = new Button();
			_gText = new GroupBox();
			_fFormat = new ComboBox();
			_lFormat = new Label();
			_gBackground = new GroupBox();
			_lTransparent = new Label();
			_lOpaque = new Label();
			_fTransparencyLabel = new Label();
			_gPosition = new GroupBox();
			_fUseAbsolutePositioning = new CheckBox();
			_fAbsolutePositionButton = new Button();
			_fPlacement = new ComboBox();
			_fMarginsControl = new PlacementControl();
			_fBackgroundColor = new ColorControl();
			_fFontPicker = new FontControl();
			_fTextColor = new ColorControl();
			((ISupportInitialize)_fTransparency).BeginInit();
			_gText.SuspendLayout();
			_gBackground.SuspendLayout();
			_gPosition.SuspendLayout();
			SuspendLayout();
			// font label
			_lFont.Location = new Point(6, 48);
			_lFont.Name = "_lFont";
			_lFont.Size = new Size(62, 23);
			_lFont.TabIndex = 28;
			_lFont.Text = "Font:";
			_lFont.TextAlign = ContentAlignment.MiddleLeft;
			// text color label
			_lTextColor.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			_lTextColor.Location = new Point(215, 48);
			_lTextColor.Name = "_lTextColor";
			_lTextColor.Size = new Size(50, 23);
			_lTextColor.TabIndex = 33;
			_lTextColor.Text = "Color:";
			_lTextColor.TextAlign = ContentAlignment.MiddleRight;
			// transparency
			_fTransparency.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			// AutoSize is off so the slider keeps the fixed 24-pixel height set below.
			_fTransparency.AutoSize = false;
			_fTransparency.Location = new Point(67, 41);
			// Minimum stays at its default of 0, giving the 0 to 100 range the label shows, with
			// the Opaque and Transparent captions at the left and right ends.
			_fTransparency.Maximum = 100;
			_fTransparency.Name = "_fTransparency";
			_fTransparency.Size = new Size(161, 24);
			_fTransparency.TabIndex = 0;
			// TickStyle.None hides the ticks, so this frequency has no visible effect.
			_fTransparency.TickFrequency = 5;
			_fTransparency.TickStyle = TickStyle.None;
			// background color label
			_lBackgroundColor.Location = new Point(6, 71);
			_lBackgroundColor.Name = "_lBackgroundColor";
			_lBackgroundColor.Size = new Size(62, 23);
			_lBackgroundColor.TabIndex = 31;
			_lBackgroundColor.Text = "Color:";
			_lBackgroundColor.TextAlign = ContentAlignment.MiddleLeft;
			// settings button
			_fSettingsButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			_fSettingsButton.Location = new Point(161, 288);
			_fSettingsButton.Name = "_fSettingsButton";
			_fSettingsButton.Size = new Size(146, 23);
			_fSettingsButton.TabIndex = 3;
			_fSettingsButton.Text = "More settings...";
			_fSettingsButton.UseVisualStyleBackColor = true;
			_fSettingsButton.Click += OnSettingsButton;
			// text group
			_gText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			_gText.Controls.Add(_fFormat);
			_gText.Controls.Add(_lFormat);
			_gText.Controls.Add(_lFont);
			_gText.Controls.Add(_fFontPicker);
			_gText.Controls.Add(_fTextColor);
			_gText.Controls.Add(_lTextColor);
			_gText.Location = new Point(3, 3);
			_gText.Name = "_gText";
			_gText.Size = new Size(304, 82);
			_gText.TabIndex = 0;
			_gText.TabStop = false;
			_gText.Text = "Text";
			// format
			_fFormat.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			// DropDownList limits the user to the listed formats, which the index cast in
			// OnFormatSelectionChanged depends on.
			_fFormat.DropDownStyle = ComboBoxStyle.DropDownList;
			_fFormat.FormattingEnabled = true;
			_fFormat.Location = new Point(75, 21);
			_fFormat.Name = "_fFormat";
			_fFormat.Size = new Size(220, 21);
			_fFormat.TabIndex = 0;
			// format label
			_lFormat.Location = new Point(6, 19);
			_lFormat.Name = "_lFormat";
			_lFormat.Size = new Size(62, 23);
			_lFormat.TabIndex = 35;
			_lFormat.Text = "Format:";
			_lFormat.TextAlign = ContentAlignment.MiddleLeft;
			// background group
			_gBackground.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			_gBackground.Controls.Add(_lTransparent);
			_gBackground.Controls.Add(_lOpaque);
			_gBackground.Controls.Add(_fTransparencyLabel);
			_gBackground.Controls.Add(_fBackgroundColor);
			_gBackground.Controls.Add(_lBackgroundColor);
			_gBackground.Controls.Add(_fTransparency);
			_gBackground.Location = new Point(3, 91);
			_gBackground.Name = "_gBackground";
			_gBackground.Size = new Size(304, 105);
			_gBackground.TabIndex = 1;
			_gBackground.TabStop = false;
			_gBackground.Text = "Background";
			// transparent label
			_lTransparent.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			_lTransparent.Location = new Point(234, 45);
			_lTransparent.Name = "_lTransparent";
			_lTransparent.Size = new Size(60, 13);
			_lTransparent.TabIndex = 39;
			_lTransparent.Text = "Transparent";
			// opaque label
			_lOpaque.Location = new Point(6, 45);
			_lOpaque.Name = "_lOpaque";
			_lOpaque.Size = new Size(48, 13);
			_lOpaque.TabIndex = 38;
			_lOpaque.Text = "Opaque";
			_lOpaque.TextAlign = ContentAlignment.TopRight;
			// transparency label
			_fTransparencyLabel.Location = new Point(6, 22);
			_fTransparencyLabel.Name = "_fTransparencyLabel";
			_fTransparencyLabel.Size = new Size(288, 13);
			_fTransparencyLabel.TabIndex = 37;
			_fTransparencyLabel.Text = "Transparency level:";
			// position group
			_gPosition.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			_gPosition.Controls.Add(_fUseAbsolutePositioning);
			_gPosition.Controls.Add(_fAbsolutePositionButton);
			_gPosition.Controls.Add(_fPlacement);
			_gPosition.Controls.Add(_fMarginsControl);
			_gPosition.Location = new Point(3, 202);
			_gPosition.Name = "_gPosition";
			_gPosition.Size = new Size(304, 77);
			_gPosition.TabIndex = 2;
			_gPosition.TabStop = false;
			_gPosition.Text = "Position";
			// use absolute positioning
			_fUseAbsolutePositioning.Location = new Point(60, 46);
			_fUseAbsolutePositioning.Name = "_fUseAbsolutePositioning";
			_fUseAbsolutePositioning.Size = new Size(92, 17);
			_fUseAbsolutePositioning.TabIndex = 3;
			_fUseAbsolutePositioning.Text = "Absolute";
			_fUseAbsolutePositioning.UseVisualStyleBackColor = true;
			// absolute position button
			_fAbsolutePositionButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			_fAbsolutePositionButton.Location = new Point(158, 42);
			_fAbsolutePositionButton.Name = "_fAbsolutePositionButton";
			_fAbsolutePositionButton.Size = new Size(136, 23);
			_fAbsolutePositionButton.TabIndex = 2;
			_fAbsolutePositionButton.Text = "Set position...";
			_fAbsolutePositionButton.UseVisualStyleBackColor = true;
			_fAbsolutePositionButton.Click += OnAbsolutePositionButton;
			// placement
			_fPlacement.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			_fPlacement.DropDownStyle = ComboBoxStyle.DropDownList;
			_fPlacement.FormattingEnabled = true;
			_fPlacement.Location = new Point(60, 19);
			_fPlacement.Name = "_fPlacement";
			_fPlacement.Size = new Size(234, 21);
			_fPlacement.TabIndex = 1;
			// margins control
			_fMarginsControl.Location = new Point(9, 18);
			_fMarginsControl.Name = "_fMarginsControl";
			_fMarginsControl.Size = new Size(45, 45);
			_fMarginsControl.TabIndex = 0;
			// background color
			_fBackgroundColor.BorderStyle = CustomBorderStyle.Flat;
			_fBackgroundColor.ForeColor = Color.Black;
			_fBackgroundColor.Location = new Point(75, 71);
			_fBackgroundColor.Name = "_fBackgroundColor";
			_fBackgroundColor.Size = new Size(23, 23);
			_fBackgroundColor.TabIndex = 1;
			_fBackgroundColor.Text = "";
			// font picker
			_fFontPicker.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			_fFontPicker.BackColor = Color.White;
			_fFontPicker.BorderStyle = CustomBorderStyle.Flat;
			_fFontPicker.Location = new Point(75, 48);
			_fFontPicker.Margin = new Padding(3, 3, 6, 3);
			_fFontPicker.Name = "_fFontPicker";
			_fFontPicker.Size = new Size(131, 23);
			_fFontPicker.TabIndex = 1;
			// text color
			_fTextColor.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			_fTextColor.BorderStyle = CustomBorderStyle.Flat;
			_fTextColor.ForeColor = Color.White;
			_fTextColor.Location = new Point(271, 48);
			_fTextColor.Name = "_fTextColor";
			_fTextColor.Size = new Size(23, 23);
			_fTextColor.TabIndex = 2;
			_fTextColor.Text = "";
			// DateAndTimeOptions
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(_gPosition);
			Controls.Add(_gBackground);
			Controls.Add(_gText);
			Controls.Add(_fSettingsButton);
			Name = "DateAndTimeOptions";
			Size = new Size(310, 314);
			((ISupportInitialize)_fTransparency).EndInit();
			_gText.ResumeLayout(false);
			_gBackground.ResumeLayout(false);
			_gPosition.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
