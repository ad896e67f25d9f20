/*
 * Edits a watermark template in a three-tab dialog and writes each setting change straight into
 * two objects: the FileName passed in as the current template and the Config passed in as
 * defaults. The constructor fills the combo boxes, copies the template's values into the controls,
 * and only then subscribes the change handlers, so the initial load writes nothing back. Each
 * handler copies one control value into the template and then copies that template value into the
 * config. Paired controls update each other: the transparency box and slider, the placement grid
 * and preset list, and the position text boxes and position editor. Equality guards or temporary
 * unsubscription stop those updates from looping.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Watermarking;
using Bytescout.Watermarking.GUI.Properties;
using Bytescout.Watermarking.Presets;

namespace Bytescout.Watermarking.GUI
{
    /// <summary>
    /// The dialog has no undo. Edits land in the template and config as they happen, and the OK
    /// button is both the accept and the cancel button, so closing the dialog never rolls anything
    /// back.
    /// </summary>
    internal class WatermarkSettingsForm : Form
    {
        /// <summary>
        /// The template that the controls edit. It is the first target of every handler, and its
        /// value is then copied into the config.
        /// </summary>
        private readonly FileName watermark;
        /// <summary>
        /// Receives a copy of each template value after the template is changed, so the next
        /// template built from these defaults gets the same settings.
        /// </summary>
        private readonly Config config;
        private System.ComponentModel.IContainer components;
        private CheckBox cbAntialiased;
        private Label lbBackground;
        private FontControl fontControl;
        private Label lbTextColor;
        private ColorControl foreColorControlFont;
        private TabControl tabControl;
        private TabPage tabGeneral;
        private TabPage tabAppearance;
        private TabPage tabPosition;
        private ColorControl backgroundColorControl;
        private Label lbBackground2;
        private Label lbRoundness;
        private NumericUpDown udRadius;
        private GroupBox gbPadding;
        private Label lbBottom;
        private Label lbRight;
        private Label lbTop;
        private Label lbLeft;
        private GroupBox gbAppearance;
        /// <summary>
        /// The number box and the slider below both show the background transparency. Their
        /// handlers keep them equal, and the slider is limited to 0 to 100.
        /// </summary>
        private NumericUpDown udBackgroundTransparency;
        private Panel bottomPanel;
        private Button okButton;
        private NumericUpDown udPaddingRight;
        private NumericUpDown udPaddingBottom;
        private NumericUpDown udPaddingTop;
        private NumericUpDown udPaddingLeft;
        private GroupBox gbPreset;
        /// <summary>
        /// The placement grid and the preset combo box show the same placement. Their handlers keep
        /// them in step through the template's current value.
        /// </summary>
        private PlacementControl placementControl;
        private ComboBox comboPredefinedPositions;
        private Label lbMaxTransparent;
        private Label lbMinTransparent;
        private TrackBar sliderTransparency;
        private Button btnCheckout;
        private Label lbTextAlignment;
        private ComboBox comboAlignment;
        private ComboBox comboFileNameFormat;
        private Label lbFilenameFormat;
        private GroupBox gbPosition;
        private TextBox tbPosY;
        private TextBox tbPosX;
        private ComboBox comboXYUnits;
        private CheckBox cbUseAbsolutePositioning;
        /// <summary>
        /// A visual editor for the absolute position. It is kept in step with tbPosX and tbPosY in
        /// both directions.
        /// </summary>
        private MarginsEditor marginsEditor;
        private GroupBox gbWatermarkMargins;
        private Label lbUnits;
        private ComboBox comboMarginUnits;
        private NumericUpDown udRightMargin;
        private NumericUpDown udBottomMargin;
        private NumericUpDown udTopMargin;
        private NumericUpDown udLeftMargin;
        private Label lbBottom2;
        private Label lbRight2;
        private Label lbLeft2;
        private Label lbTop2;
        private Label lbPosY;
        private Label lbPosX;
        private Label lbPosUnits;

        /// <summary>
        /// The order of steps matters. Combo items must exist before SelectedIndex is set, and
        /// handlers are attached last so that loading values into the controls does not write them
        /// back. A value outside a NumericUpDown's Minimum/Maximum throws when assigned.
        /// </summary>
        public WatermarkSettingsForm(FileName currentTemplate, Config defaultTemplate)
        {
            this.watermark = currentTemplate;
            this.config = defaultTemplate;
            this.InitializeComponent();
            Startup.Translator.LocalizeForm(this);
            // Items are added in the same order as the enum values behind them, because each index
            // is later cast straight to or from that enum. For example, FileNameFormat value 2
            // selects the third item.
            this.comboFileNameFormat.Items.Add(Startup.Translator.GetString("FileNameFormat.1", Constants.FileNameWithExtension));
            this.comboFileNameFormat.Items.Add(Startup.Translator.GetString("FileNameFormat.2", Constants.FileNameWithoutExtension));
            this.comboFileNameFormat.Items.Add(Startup.Translator.GetString("FileNameFormat.3", Constants.FullPath));
            this.comboFileNameFormat.Items.Add(Startup.Translator.GetString("FileNameFormat.4", Constants.Directory));
            this.comboAlignment.Items.Add(Startup.Translator.GetString("QS.TextAlignment.1", "Left"));
            this.comboAlignment.Items.Add(Startup.Translator.GetString("QS.TextAlignment.2", "Center"));
            this.comboAlignment.Items.Add(Startup.Translator.GetString("QS.TextAlignment.3", "Right"));
            this.comboPredefinedPositions.Items.Add(Startup.Translator.GetString("QS.FileName.Watermark_Placement.1", Constants.TopLeft));
            this.comboPredefinedPositions.Items.Add(Startup.Translator.GetString("QS.FileName.Watermark_Placement.2", Constants.TopCenter));
            this.comboPredefinedPositions.Items.Add(Startup.Translator.GetString("QS.FileName.Watermark_Placement.3", Constants.TopRight));
            this.comboPredefinedPositions.Items.Add(Startup.Translator.GetString("QS.FileName.Watermark_Placement.4", Constants.MiddleLeft));
            this.comboPredefinedPositions.Items.Add(Startup.Translator.GetString("QS.FileName.Watermark_Placement.5", Constants.MiddleCenter));
            this.comboPredefinedPositions.Items.Add(Startup.Translator.GetString("QS.FileName.Watermark_Placement.6", Constants.MiddleRight));
            this.comboPredefinedPositions.Items.Add(Startup.Translator.GetString("QS.FileName.Watermark_Placement.7", Constants.BottomLeft));
            this.comboPredefinedPositions.Items.Add(Startup.Translator.GetString("QS.FileName.Watermark_Placement.8", Constants.BottomCenter));
            this.comboPredefinedPositions.Items.Add(Startup.Translator.GetString("QS.FileName.Watermark_Placement.9", Constants.BottomRight));
            this.comboMarginUnits.Items.Add(Startup.Translator.GetString("Units.Pixels", "Pixels"));
            this.comboMarginUnits.Items.Add(Startup.Translator.GetString("Units.Percents", "Percents"));
            this.comboXYUnits.Items.Add(Startup.Translator.GetString("Units.Pixels", "Pixels"));
            this.comboXYUnits.Items.Add(Startup.Translator.GetString("Units.Percents", "Percents"));
            // Setting SelectedIndex here raises no handler yet, because subscriptions start
            // further down.
            this.comboFileNameFormat.SelectedIndex = (int) currentTemplate.Format;
            this.fontControl.Font = currentTemplate.Font;
            this.foreColorControlFont.ForeColor = currentTemplate.TextColor;
            this.cbAntialiased.Checked = currentTemplate.AntialiasedText;
            this.comboAlignment.SelectedIndex = (int) currentTemplate.Alignment;
            this.backgroundColorControl.ForeColor = currentTemplate.BackgroundColor;
            this.udRadius.Value = (decimal) currentTemplate.Radius;
            this.udBackgroundTransparency.Value = (decimal) currentTemplate.BackgroundTransparency;
            // The slider accepts 0 to 100 (Minimum keeps its default of 0). A template
            // transparency outside that range makes this assignment throw.
            this.sliderTransparency.Value = currentTemplate.BackgroundTransparency;
            this.udPaddingLeft.Value = (decimal) currentTemplate.Padding.Left;
            this.udPaddingTop.Value = (decimal) currentTemplate.Padding.Top;
            this.udPaddingRight.Value = (decimal) currentTemplate.Padding.Right;
            this.udPaddingBottom.Value = (decimal) currentTemplate.Padding.Bottom;
            this.placementControl.Placement = currentTemplate.Placement;
            this.comboPredefinedPositions.SelectedIndex = (int) currentTemplate.Placement;
            this.comboMarginUnits.SelectedIndex = (int) currentTemplate.Margins.Units;
            this.udLeftMargin.Value = (decimal) currentTemplate.Margins.Left;
            this.udTopMargin.Value = (decimal) currentTemplate.Margins.Top;
            this.udRightMargin.Value = (decimal) currentTemplate.Margins.Right;
            this.udBottomMargin.Value = (decimal) currentTemplate.Margins.Bottom;
            // Absolute positioning and the preset/margin groups exclude each other. When one side
            // is enabled, the other is disabled, the same way OnUseAbsolutePositioningChanged does
            // later.
            this.gbWatermarkMargins.Enabled = !currentTemplate.UseAbsolutePositioning;
            this.gbPreset.Enabled = !currentTemplate.UseAbsolutePositioning;
            this.cbUseAbsolutePositioning.Checked = currentTemplate.UseAbsolutePositioning;
            this.comboXYUnits.SelectedIndex = (int) currentTemplate.AbsoluteCoordinateUnits;
            this.comboXYUnits.Enabled = currentTemplate.UseAbsolutePositioning;
            // The int cast truncates rather than rounds. An AbsoluteX of 12.7 shows as "12", while
            // the template keeps 12.7 until the text box is edited.
            this.tbPosX.Text = ((int) currentTemplate.AbsoluteX).ToString();
            this.tbPosX.Enabled = currentTemplate.UseAbsolutePositioning;
            this.tbPosY.Text = ((int) currentTemplate.AbsoluteY).ToString();
            this.tbPosY.Enabled = currentTemplate.UseAbsolutePositioning;
            this.lbPosX.Enabled = currentTemplate.UseAbsolutePositioning;
            this.lbPosY.Enabled = currentTemplate.UseAbsolutePositioning;
            this.lbPosUnits.Enabled = currentTemplate.UseAbsolutePositioning;
            // Units are set before the position so the editor interprets the coordinates in the
            // template's units.
            this.marginsEditor.Units = currentTemplate.AbsoluteCoordinateUnits;
            this.marginsEditor.WatermarkPosition = new PointF(currentTemplate.AbsoluteX, currentTemplate.AbsoluteY);
            this.marginsEditor.Enabled = currentTemplate.UseAbsolutePositioning;
            // From here on, every user change goes through a handler into both the template and
            // the config.
            this.comboFileNameFormat.SelectedIndexChanged += new EventHandler(this.OnFileNameFormatChanged);
            this.fontControl.FontChanged += new EventHandler(this.OnWatermarkFontChanged);
            this.foreColorControlFont.ForeColorChanged += new EventHandler(this.OnTextColorChanged);
            this.cbAntialiased.CheckedChanged += new EventHandler(this.OnAntialiasingChanged);
            this.comboAlignment.SelectedIndexChanged += new EventHandler(this.OnAlignmentChanged);
            this.backgroundColorControl.ForeColorChanged += new EventHandler(this.OnBackgroundColorChanged);
            this.udRadius.ValueChanged += new EventHandler(this.OnRadiusChanged);
            this.udBackgroundTransparency.ValueChanged += new EventHandler(this.OnTransparencyValueChanged);
            this.sliderTransparency.ValueChanged += new EventHandler(this.OnTransparencySliderChanged);
            this.udPaddingLeft.ValueChanged += new EventHandler(this.OnPaddingLeftChanged);
            this.udPaddingTop.ValueChanged += new EventHandler(this.OnPaddingTopChanged);
            this.udPaddingRight.ValueChanged += new EventHandler(this.OnPaddingRightChanged);
            this.udPaddingBottom.ValueChanged += new EventHandler(this.OnPaddingBottomChanged);
            this.placementControl.PlacementChanged += new EventHandler(this.OnPlacementControlChanged);
            this.comboPredefinedPositions.SelectedIndexChanged += new EventHandler(this.OnPredefinedPositionChanged);
            this.comboMarginUnits.SelectedIndexChanged += new EventHandler(this.OnMarginUnitsChanged);
            this.udLeftMargin.ValueChanged += new EventHandler(this.OnLeftMarginChanged);
            this.udTopMargin.ValueChanged += new EventHandler(this.OnTopMarginChanged);
            this.udRightMargin.ValueChanged += new EventHandler(this.OnRightMarginChanged);
            this.udBottomMargin.ValueChanged += new EventHandler(this.OnBottomMarginChanged);
            this.cbUseAbsolutePositioning.CheckedChanged += new EventHandler(this.OnUseAbsolutePositioningChanged);
            this.comboXYUnits.SelectedIndexChanged += new EventHandler(this.OnAbsoluteUnitsChanged);
            this.tbPosX.TextChanged += new EventHandler(this.OnPosXTextChanged);
            this.tbPosY.TextChanged += new EventHandler(this.OnPosYTextChanged);
            this.marginsEditor.PositionChanged += new EventHandler(this.OnMarginsEditorPositionChanged);
        }

        private void OnFileNameFormatChanged(object sender, EventArgs e)
        {
            this.watermark.Format = (FileNameFormat)this.comboFileNameFormat.SelectedIndex;
            this.config.FileNameFormat = this.watermark.Format;
        }

        private void OnWatermarkFontChanged(object sender, EventArgs e)
        {
            this.watermark.Font = this.fontControl.Font;
            this.config.Font = this.watermark.Font;
        }

        private void OnTextColorChanged(object sender, EventArgs e)
        {
            this.watermark.TextColor = this.foreColorControlFont.ForeColor;
            this.config.TextColor = this.watermark.TextColor;
        }

        private void OnAntialiasingChanged(object sender, EventArgs e)
        {
            this.watermark.AntialiasedText = this.cbAntialiased.Checked;
            this.config.Antialiasing = this.watermark.AntialiasedText;
        }

        private void OnAlignmentChanged(object sender, EventArgs e)
        {
            this.watermark.Alignment = (TextAlignment)this.comboAlignment.SelectedIndex;
            this.config.TextAlignment = this.watermark.Alignment;
        }

        private void OnBackgroundColorChanged(object sender, EventArgs e)
        {
            this.watermark.BackgroundColor = this.backgroundColorControl.ForeColor;
            this.config.BackgroundColor = this.watermark.BackgroundColor;
        }

        private void OnRadiusChanged(object sender, EventArgs e)
        {
            this.watermark.Radius = (int) this.udRadius.Value;
            this.config.Roundness = this.watermark.Radius;
        }

        /// <summary>
        /// The guard ends the two-way update. Typing 40 sets the template and the slider to 40. The
        /// slider handler then sees that the template already holds 40 and does nothing.
        /// </summary>
        private void OnTransparencyValueChanged(object sender, EventArgs e)
        {
            if (this.watermark.BackgroundTransparency != ((int) this.udBackgroundTransparency.Value))
            {
                this.watermark.BackgroundTransparency = (int) this.udBackgroundTransparency.Value;
                this.sliderTransparency.Value = this.watermark.BackgroundTransparency;
                this.config.BackgroundTransparency = this.watermark.BackgroundTransparency;
            }
        }

        /// <summary>
        /// This mirrors OnTransparencyValueChanged. Without the guard, each control would keep
        /// setting the other.
        /// </summary>
        private void OnTransparencySliderChanged(object sender, EventArgs e)
        {
            if (this.watermark.BackgroundTransparency != this.sliderTransparency.Value)
            {
                this.watermark.BackgroundTransparency = this.sliderTransparency.Value;
                this.udBackgroundTransparency.Value = this.watermark.BackgroundTransparency;
                this.config.BackgroundTransparency = this.watermark.BackgroundTransparency;
            }
        }

        private void OnPaddingLeftChanged(object sender, EventArgs e)
        {
            this.watermark.Padding.Left = (int) this.udPaddingLeft.Value;
            this.config.LeftPadding = this.watermark.Padding.Left;
        }

        private void OnPaddingTopChanged(object sender, EventArgs e)
        {
            this.watermark.Padding.Top = (int) this.udPaddingTop.Value;
            this.config.TopPadding = this.watermark.Padding.Top;
        }

        private void OnPaddingRightChanged(object sender, EventArgs e)
        {
            this.watermark.Padding.Right = (int) this.udPaddingRight.Value;
            this.config.RightPadding = this.watermark.Padding.Right;
        }

        private void OnPaddingBottomChanged(object sender, EventArgs e)
        {
            this.watermark.Padding.Bottom = (int) this.udPaddingBottom.Value;
            this.config.BottomPadding = this.watermark.Padding.Bottom;
        }

        /// <summary>
        /// The guard compares against the template, so when the combo handler sets the grid to the
        /// value it has just stored, this handler stops immediately.
        /// </summary>
        private void OnPlacementControlChanged(object sender, EventArgs e)
        {
            if (this.watermark.Placement != this.placementControl.Placement)
            {
                this.watermark.Placement = this.placementControl.Placement;
                this.comboPredefinedPositions.SelectedIndex = (int) this.watermark.Placement;
                this.config.Placement = this.watermark.Placement;
            }
        }

        /// <summary>
        /// The combo index is cast directly to WatermarkPlacement, so the nine items added in the
        /// constructor must stay in the enum's order.
        /// </summary>
        private void OnPredefinedPositionChanged(object sender, EventArgs e)
        {
            // The combo index is cast directly to WatermarkPlacement. The nine items added in the
            // constructor must therefore stay in the enum's order.
            if (this.watermark.Placement != ((WatermarkPlacement) this.comboPredefinedPositions.SelectedIndex))
            {
                this.watermark.Placement = (WatermarkPlacement) this.comboPredefinedPositions.SelectedIndex;
                this.placementControl.Placement = this.watermark.Placement;
                this.config.Placement = this.watermark.Placement;
            }
        }

        /// <summary>
        /// Only the units change here. The stored margin numbers are not converted, so a left
        /// margin of 20 in pixels becomes 20 percent.
        /// </summary>
        private void OnMarginUnitsChanged(object sender, EventArgs e)
        {
            if (this.watermark.Margins.Units != ((WatermarkMarginUnits) this.comboMarginUnits.SelectedIndex))
            {
                this.watermark.Margins.Units = (WatermarkMarginUnits) this.comboMarginUnits.SelectedIndex;
                this.config.MarginUnits = this.watermark.Margins.Units;
            }
        }

        private void OnLeftMarginChanged(object sender, EventArgs e)
        {
            this.watermark.Margins.Left = (int) this.udLeftMargin.Value;
            this.config.LeftMargin = this.watermark.Margins.Left;
        }

        private void OnTopMarginChanged(object sender, EventArgs e)
        {
            this.watermark.Margins.Top = (int) this.udTopMargin.Value;
            this.config.TopMargin = this.watermark.Margins.Top;
        }

        private void OnRightMarginChanged(object sender, EventArgs e)
        {
            this.watermark.Margins.Right = (int) this.udRightMargin.Value;
            this.config.RightMargin = this.watermark.Margins.Right;
        }

        private void OnBottomMarginChanged(object sender, EventArgs e)
        {
            this.watermark.Margins.Bottom = (int) this.udBottomMargin.Value;
            this.config.BottomMargin = this.watermark.Margins.Bottom;
        }

        /// <summary>
        /// Only the enabled state of the position controls changes here. The stored placement,
        /// margins and coordinates stay as they are.
        /// </summary>
        private void OnUseAbsolutePositioningChanged(object sender, EventArgs e)
        {
            this.watermark.UseAbsolutePositioning = this.cbUseAbsolutePositioning.Checked;
            this.config.UseAbsolutePositioning = this.watermark.UseAbsolutePositioning;
            this.gbWatermarkMargins.Enabled = !this.watermark.UseAbsolutePositioning;
            this.gbPreset.Enabled = !this.watermark.UseAbsolutePositioning;
            this.comboXYUnits.Enabled = this.watermark.UseAbsolutePositioning;
            this.tbPosX.Enabled = this.watermark.UseAbsolutePositioning;
            this.tbPosY.Enabled = this.watermark.UseAbsolutePositioning;
            this.lbPosX.Enabled = this.watermark.UseAbsolutePositioning;
            this.lbPosY.Enabled = this.watermark.UseAbsolutePositioning;
            this.lbPosUnits.Enabled = this.watermark.UseAbsolutePositioning;
            this.marginsEditor.Enabled = this.watermark.UseAbsolutePositioning;
        }

        /// <summary>
        /// The editor's units are set first, and then the position is read back from the editor, so
        /// whatever the editor holds after the unit switch becomes the stored X and Y.
        /// </summary>
        private void OnAbsoluteUnitsChanged(object sender, EventArgs e)
        {
            this.watermark.AbsoluteCoordinateUnits = (AbsoluteCoordinateUnits) this.comboXYUnits.SelectedIndex;
            this.config.AbsoluteCoordinateUnits = this.watermark.AbsoluteCoordinateUnits;
            this.marginsEditor.Units = this.watermark.AbsoluteCoordinateUnits;
            // The text handlers are detached while the boxes are filled. Otherwise writing the
            // rounded text would raise them, and they would parse that text and push the rounded
            // value back into the editor.
            this.tbPosX.TextChanged -= new EventHandler(this.OnPosXTextChanged);
            this.tbPosY.TextChanged -= new EventHandler(this.OnPosYTextChanged);
            this.watermark.AbsoluteX = this.marginsEditor.WatermarkPosition.X;
            this.config.AbsoluteX = this.watermark.AbsoluteX;
            // The "0" format rounds to a whole number. For example, 12.6 shows as "13", while the
            // template and config keep 12.6.
            this.tbPosX.Text = this.watermark.AbsoluteX.ToString("0");
            this.watermark.AbsoluteY = this.marginsEditor.WatermarkPosition.Y;
            this.config.AbsoluteY = this.watermark.AbsoluteY;
            this.tbPosY.Text = this.watermark.AbsoluteY.ToString("0");
            // Reattaches the text handlers so later typing is handled again. Each += must follow
            // the matching -= above, or the handler would run twice per change.
            this.tbPosX.TextChanged += new EventHandler(this.OnPosXTextChanged);
            this.tbPosY.TextChanged += new EventHandler(this.OnPosYTextChanged);
        }

        /// <summary>
        /// float.TryParse uses the current culture. If the text does not parse, such as empty text
        /// or "abc", the stored X stays as it was, and the editor is still refreshed from the
        /// stored values.
        /// </summary>
        private void OnPosXTextChanged(object sender, EventArgs e)
        {
            float result;
            if (float.TryParse(this.tbPosX.Text, out result))
            {
                this.watermark.AbsoluteX = result;
                this.config.AbsoluteX = this.watermark.AbsoluteX;
            }
            // This runs even when parsing fails, so the editor always shows the last valid
            // coordinates.
            this.marginsEditor.WatermarkPosition = new PointF(this.watermark.AbsoluteX, this.watermark.AbsoluteY);
        }

        /// <summary>
        /// Works the same way as OnPosXTextChanged, but for Y.
        /// </summary>
        private void OnPosYTextChanged(object sender, EventArgs e)
        {
            float result;
            if (float.TryParse(this.tbPosY.Text, out result))
            {
                this.watermark.AbsoluteY = result;
                this.config.AbsoluteY = this.watermark.AbsoluteY;
            }
            this.marginsEditor.WatermarkPosition = new PointF(this.watermark.AbsoluteX, this.watermark.AbsoluteY);
        }

        /// <summary>
        /// Dragging in the editor copies its position into the template and config. The text boxes
        /// get the rounded display, with their handlers detached as in OnAbsoluteUnitsChanged.
        /// </summary>
        private void OnMarginsEditorPositionChanged(object sender, EventArgs e)
        {
            this.tbPosX.TextChanged -= new EventHandler(this.OnPosXTextChanged);
            this.tbPosY.TextChanged -= new EventHandler(this.OnPosYTextChanged);
            this.watermark.AbsoluteX = this.marginsEditor.WatermarkPosition.X;
            this.config.AbsoluteX = this.watermark.AbsoluteX;
            this.tbPosX.Text = this.watermark.AbsoluteX.ToString("0");
            this.watermark.AbsoluteY = this.marginsEditor.WatermarkPosition.Y;
            this.config.AbsoluteY = this.watermark.AbsoluteY;
            this.tbPosY.Text = this.watermark.AbsoluteY.ToString("0");
            this.tbPosX.TextChanged += new EventHandler(this.OnPosXTextChanged);
            this.tbPosY.TextChanged += new EventHandler(this.OnPosYTextChanged);
        }

        /// <summary>
        /// The preview is delegated to the application-wide PreviewHandler. When no handler is
        /// registered, the button does nothing.
        /// </summary>
        private void OnCheckoutClick(object sender, EventArgs e)
        {
            if (Startup.PreviewHandler != null)
            {
                // Passes this form as the sender, so the handler can use it as the owner of
                // anything it shows.
                Startup.PreviewHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Index 2 is the Position page, the third page added to the tab control in
        /// InitializeComponent. Reordering the pages changes which page this opens.
        /// </summary>
        public void ShowPositionTab()
        {
            this.tabControl.SelectedIndex = 2;
        }

        /// <summary>
        /// When disposing is true, the component container is disposed, and the base Form then
        /// releases the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the three tab pages and the bottom button panel. SuspendLayout/BeginInit calls
        /// are paired with ResumeLayout/EndInit at the end so that properties are applied without
        /// intermediate layout passes. The margin boxes get a range of -10000 to 10000, while the
        /// other number boxes keep the NumericUpDown default of 0 to 100. The editor's initial
        /// position comes from resources and is replaced by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(WatermarkSettingsForm));
            this.cbAntialiased = new System.Windows.Forms.CheckBox();
            this.lbBackground = new System.Windows.Forms.Label();
            this.lbTextColor = new System.Windows.Forms.Label();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabGeneral = new System.Windows.Forms.TabPage();
            this.lbFilenameFormat = new System.Windows.Forms.Label();
            this.comboFileNameFormat = new System.Windows.Forms.ComboBox();
            this.lbTextAlignment = new System.Windows.Forms.Label();
            this.comboAlignment = new System.Windows.Forms.ComboBox();
            this.foreColorControlFont = new Bytescout.Watermarking.GUI.ColorControl();
            this.fontControl = new Bytescout.Watermarking.GUI.FontControl();
            this.tabAppearance = new System.Windows.Forms.TabPage();
            this.gbAppearance = new System.Windows.Forms.GroupBox();
            this.lbMaxTransparent = new System.Windows.Forms.Label();
            this.lbMinTransparent = new System.Windows.Forms.Label();
            this.sliderTransparency = new System.Windows.Forms.TrackBar();
            this.udBackgroundTransparency = new System.Windows.Forms.NumericUpDown();
            this.gbPadding = new System.Windows.Forms.GroupBox();
            this.udPaddingRight = new System.Windows.Forms.NumericUpDown();
            this.udPaddingBottom = new System.Windows.Forms.NumericUpDown();
            this.udPaddingTop = new System.Windows.Forms.NumericUpDown();
            this.udPaddingLeft = new System.Windows.Forms.NumericUpDown();
            this.lbBottom = new System.Windows.Forms.Label();
            this.lbRight = new System.Windows.Forms.Label();
            this.lbLeft = new System.Windows.Forms.Label();
            this.lbTop = new System.Windows.Forms.Label();
            this.lbBackground2 = new System.Windows.Forms.Label();
            this.lbRoundness = new System.Windows.Forms.Label();
            this.udRadius = new System.Windows.Forms.NumericUpDown();
            this.backgroundColorControl = new Bytescout.Watermarking.GUI.ColorControl();
            this.tabPosition = new System.Windows.Forms.TabPage();
            this.gbWatermarkMargins = new System.Windows.Forms.GroupBox();
            this.lbUnits = new System.Windows.Forms.Label();
            this.comboMarginUnits = new System.Windows.Forms.ComboBox();
            this.udRightMargin = new System.Windows.Forms.NumericUpDown();
            this.udBottomMargin = new System.Windows.Forms.NumericUpDown();
            this.udTopMargin = new System.Windows.Forms.NumericUpDown();
            this.udLeftMargin = new System.Windows.Forms.NumericUpDown();
            this.lbBottom2 = new System.Windows.Forms.Label();
            this.lbRight2 = new System.Windows.Forms.Label();
            this.lbLeft2 = new System.Windows.Forms.Label();
            this.lbTop2 = new System.Windows.Forms.Label();
            this.gbPosition = new System.Windows.Forms.GroupBox();
            this.lbPosY = new System.Windows.Forms.Label();
            this.marginsEditor = new Bytescout.Watermarking.GUI.MarginsEditor();
            this.lbPosX = new System.Windows.Forms.Label();
            this.lbPosUnits = new System.Windows.Forms.Label();
            this.tbPosY = new System.Windows.Forms.TextBox();
            this.tbPosX = new System.Windows.Forms.TextBox();
            this.comboXYUnits = new System.Windows.Forms.ComboBox();
            this.cbUseAbsolutePositioning = new System.Windows.Forms.CheckBox();
            this.gbPreset = new System.Windows.Forms.GroupBox();
            this.comboPredefinedPositions = new System.Windows.Forms.ComboBox();
            this.placementControl = new Bytescout.Watermarking.GUI.PlacementControl();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.btnCheckout = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.tabControl.SuspendLayout();
            this.tabGeneral.SuspendLayout();
            this.tabAppearance.SuspendLayout();
            this.gbAppearance.SuspendLayout();
            this.sliderTransparency.BeginInit();
            this.udBackgroundTransparency.BeginInit();
            this.gbPadding.SuspendLayout();
            this.udPaddingRight.BeginInit();
            this.udPaddingBottom.BeginInit();
            this.udPaddingTop.BeginInit();
            this.udPaddingLeft.BeginInit();
            this.udRadius.BeginInit();
            this.tabPosition.SuspendLayout();
            this.gbWatermarkMargins.SuspendLayout();
            this.udRightMargin.BeginInit();
            this.udBottomMargin.BeginInit();
            this.udTopMargin.BeginInit();
            this.udLeftMargin.BeginInit();
            this.gbPosition.SuspendLayout();
            this.gbPreset.SuspendLayout();
            this.bottomPanel.SuspendLayout();
            base.SuspendLayout();
            this.cbAntialiased.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.cbAntialiased.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbAntialiased.Location = new Point(0xb3, 0x48);
            this.cbAntialiased.Name = "cbAntialiased";
            this.cbAntialiased.Size = new Size(0xb3, 0x11);
            this.cbAntialiased.TabIndex = 3;
            this.cbAntialiased.Text = "__Antialiased_text";
            this.cbAntialiased.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbAntialiased.UseVisualStyleBackColor = true;
            this.lbBackground.Location = new Point(6, 0x27);
            this.lbBackground.Name = "lbBackground";
            this.lbBackground.Size = new Size(0x58, 0x17);
            this.lbBackground.TabIndex = 0x1c;
            this.lbBackground.Text = "__Background:";
            this.lbBackground.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lbTextColor.Location = new Point(6, 0x44);
            this.lbTextColor.Name = "lbTextColor";
            this.lbTextColor.Size = new Size(0x58, 0x17);
            this.lbTextColor.TabIndex = 0x21;
            this.lbTextColor.Text = "__Text:";
            this.lbTextColor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.tabControl.Controls.Add(this.tabGeneral);
            this.tabControl.Controls.Add(this.tabAppearance);
            this.tabControl.Controls.Add(this.tabPosition);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new Point(6, 6);
            this.tabControl.Name = "tabControl1";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new Size(0x174, 0x154);
            this.tabControl.TabIndex = 0;
            this.tabGeneral.BackColor = System.Drawing.SystemColors.Control;
            this.tabGeneral.Controls.Add(this.lbFilenameFormat);
            this.tabGeneral.Controls.Add(this.comboFileNameFormat);
            this.tabGeneral.Controls.Add(this.lbTextAlignment);
            this.tabGeneral.Controls.Add(this.comboAlignment);
            this.tabGeneral.Controls.Add(this.lbTextColor);
            this.tabGeneral.Controls.Add(this.foreColorControlFont);
            this.tabGeneral.Controls.Add(this.fontControl);
            this.tabGeneral.Controls.Add(this.cbAntialiased);
            this.tabGeneral.Controls.Add(this.lbBackground);
            this.tabGeneral.Location = new Point(4, 0x16);
            this.tabGeneral.Name = "tabPage1";
            this.tabGeneral.Size = new Size(0x16c, 0x13a);
            this.tabGeneral.TabIndex = 0;
            this.tabGeneral.Text = "__0_General";
            this.lbFilenameFormat.Location = new Point(6, 10);
            this.lbFilenameFormat.Name = "lbFilenameFormat";
            this.lbFilenameFormat.Size = new Size(0x58, 0x17);
            this.lbFilenameFormat.TabIndex = 0x2a;
            this.lbFilenameFormat.Text = "__Filename format:";
            this.lbFilenameFormat.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.comboFileNameFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboFileNameFormat.FormattingEnabled = true;
            this.comboFileNameFormat.Location = new Point(100, 12);
            this.comboFileNameFormat.Name = "comboFileNameFormat";
            this.comboFileNameFormat.Size = new Size(0x9c, 0x15);
            this.comboFileNameFormat.TabIndex = 0;
            this.lbTextAlignment.Location = new Point(3, 0x5f);
            this.lbTextAlignment.Name = "lbTextAlignment";
            this.lbTextAlignment.Size = new Size(0x5b, 0x17);
            this.lbTextAlignment.TabIndex = 0x27;
            this.lbTextAlignment.Text = "__Text alignment:";
            this.lbTextAlignment.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.comboAlignment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboAlignment.FormattingEnabled = true;
            this.comboAlignment.Location = new Point(100, 0x61);
            this.comboAlignment.Name = "comboAlignment";
            this.comboAlignment.Size = new Size(0x76, 0x15);
            this.comboAlignment.TabIndex = 4;
            this.foreColorControlFont.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
            this.foreColorControlFont.ForeColor = System.Drawing.Color.White;
            this.foreColorControlFont.Location = new Point(100, 0x44);
            this.foreColorControlFont.Name = "foreColorControlFont";
            this.foreColorControlFont.Size = new Size(0x17, 0x17);
            this.foreColorControlFont.TabIndex = 2;
            this.foreColorControlFont.Text = "...";
            this.fontControl.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.fontControl.BackColor = System.Drawing.Color.White;
            this.fontControl.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
            this.fontControl.Location = new Point(100, 0x27);
            this.fontControl.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
            this.fontControl.Name = "fontControl";
            this.fontControl.Size = new Size(0x102, 0x17);
            this.fontControl.TabIndex = 1;
            this.tabAppearance.BackColor = System.Drawing.SystemColors.Control;
            this.tabAppearance.Controls.Add(this.gbAppearance);
            this.tabAppearance.Controls.Add(this.gbPadding);
            this.tabAppearance.Controls.Add(this.lbBackground2);
            this.tabAppearance.Controls.Add(this.lbRoundness);
            this.tabAppearance.Controls.Add(this.udRadius);
            this.tabAppearance.Controls.Add(this.backgroundColorControl);
            this.tabAppearance.Location = new Point(4, 0x16);
            this.tabAppearance.Name = "tabPage2";
            this.tabAppearance.Padding = new System.Windows.Forms.Padding(3);
            this.tabAppearance.Size = new Size(0x16c, 0x13a);
            this.tabAppearance.TabIndex = 1;
            this.tabAppearance.Text = "__1_Appearance";
            this.gbAppearance.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.gbAppearance.Controls.Add(this.lbMaxTransparent);
            this.gbAppearance.Controls.Add(this.lbMinTransparent);
            this.gbAppearance.Controls.Add(this.sliderTransparency);
            this.gbAppearance.Controls.Add(this.udBackgroundTransparency);
            this.gbAppearance.Location = new Point(6, 0x3e);
            this.gbAppearance.Name = "gbAppearance";
            this.gbAppearance.Size = new Size(0x160, 0x47);
            this.gbAppearance.TabIndex = 0x24;
            this.gbAppearance.TabStop = false;
            this.gbAppearance.Text = "__Background";
            this.lbMaxTransparent.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lbMaxTransparent.Location = new Point(0xf8, 0x2e);
            this.lbMaxTransparent.Name = "lbMaxTransparent";
            this.lbMaxTransparent.Size = new Size(0x5d, 13);
            this.lbMaxTransparent.TabIndex = 0x2a;
            this.lbMaxTransparent.Text = "__Max. transparency";
            this.lbMaxTransparent.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lbMinTransparent.Location = new Point(0x43, 0x2e);
            this.lbMinTransparent.Name = "lbMinTransparent";
            this.lbMinTransparent.Size = new Size(0x6a, 13);
            this.lbMinTransparent.TabIndex = 0x29;
            this.lbMinTransparent.Text = "__Min. transparency";
            this.sliderTransparency.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.sliderTransparency.AutoSize = false;
            this.sliderTransparency.Location = new Point(0x3d, 0x13);
            this.sliderTransparency.Maximum = 100;
            this.sliderTransparency.Name = "sliderTransparency";
            this.sliderTransparency.Size = new Size(0x11d, 0x18);
            this.sliderTransparency.TabIndex = 40;
            this.sliderTransparency.TickFrequency = 5;
            this.sliderTransparency.TickStyle = System.Windows.Forms.TickStyle.None;
            this.udBackgroundTransparency.Location = new Point(8, 0x16);
            this.udBackgroundTransparency.Name = "udBackgroundTransparency";
            this.udBackgroundTransparency.Size = new Size(0x2f, 20);
            this.udBackgroundTransparency.TabIndex = 0;
            this.gbPadding.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.gbPadding.Controls.Add(this.udPaddingRight);
            this.gbPadding.Controls.Add(this.udPaddingBottom);
            this.gbPadding.Controls.Add(this.udPaddingTop);
            this.gbPadding.Controls.Add(this.udPaddingLeft);
            this.gbPadding.Controls.Add(this.lbBottom);
            this.gbPadding.Controls.Add(this.lbRight);
            this.gbPadding.Controls.Add(this.lbLeft);
            this.gbPadding.Controls.Add(this.lbTop);
            this.gbPadding.Location = new Point(6, 0x8b);
            this.gbPadding.Name = "gbPadding";
            this.gbPadding.Size = new Size(0x160, 110);
            this.gbPadding.TabIndex = 0x23;
            this.gbPadding.TabStop = false;
            this.gbPadding.Text = "__Padding";
            this.udPaddingRight.Location = new Point(0x9f, 0x34);
            this.udPaddingRight.Name = "udPaddingRight";
            this.udPaddingRight.Size = new Size(0x24, 20);
            this.udPaddingRight.TabIndex = 2;
            this.udPaddingBottom.Location = new Point(0x75, 0x3e);
            this.udPaddingBottom.Name = "udPaddingBottom";
            this.udPaddingBottom.Size = new Size(0x24, 20);
            this.udPaddingBottom.TabIndex = 3;
            this.udPaddingTop.Location = new Point(0x75, 0x24);
            this.udPaddingTop.Name = "udPaddingTop";
            this.udPaddingTop.Size = new Size(0x24, 20);
            this.udPaddingTop.TabIndex = 1;
            this.udPaddingLeft.Location = new Point(0x4a, 0x34);
            this.udPaddingLeft.Name = "udPaddingLeft";
            this.udPaddingLeft.Size = new Size(0x24, 20);
            this.udPaddingLeft.TabIndex = 0;
            this.lbBottom.Location = new Point(0x69, 0x55);
            this.lbBottom.Name = "lbBottom";
            this.lbBottom.Size = new Size(60, 20);
            this.lbBottom.TabIndex = 0x27;
            this.lbBottom.Text = "__Bottom";
            this.lbBottom.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbRight.Location = new Point(0xc9, 50);
            this.lbRight.Name = "lbRight";
            this.lbRight.Size = new Size(60, 20);
            this.lbRight.TabIndex = 0x26;
            this.lbRight.Text = "__Right";
            this.lbRight.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbLeft.Location = new Point(8, 50);
            this.lbLeft.Name = "lbLeft";
            this.lbLeft.Size = new Size(60, 20);
            this.lbLeft.TabIndex = 0x24;
            this.lbLeft.Text = "__Left";
            this.lbLeft.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lbTop.Location = new Point(0x68, 13);
            this.lbTop.Name = "lbTop";
            this.lbTop.Size = new Size(60, 20);
            this.lbTop.TabIndex = 0x25;
            this.lbTop.Text = "__Top";
            this.lbTop.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbBackground2.Location = new Point(6, 38);
            this.lbBackground2.Name = "lbBackground2";
            this.lbBackground2.Size = new Size(0x58, 20);
            this.lbBackground2.TabIndex = 0x1a;
            this.lbBackground2.Text = "__Background:";
            this.lbRoundness.Location = new Point(6, 6);
            this.lbRoundness.Name = "lbRoundness";
            this.lbRoundness.Size = new Size(0x58, 0x17);
            this.lbRoundness.TabIndex = 0x1f;
            this.lbRoundness.Text = "__Roundness:";
            this.lbRoundness.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.udRadius.Location = new Point(100, 0x24);
            this.udRadius.Name = "udRadius";
            this.udRadius.Size = new Size(0x2f, 20);
            this.udRadius.TabIndex = 1;
            this.backgroundColorControl.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
            this.backgroundColorControl.ForeColor = System.Drawing.Color.Black;
            this.backgroundColorControl.Location = new Point(100, 6);
            this.backgroundColorControl.Name = "foreColorControlBackgroundColor";
            this.backgroundColorControl.Size = new Size(0x17, 0x17);
            this.backgroundColorControl.TabIndex = 0;
            this.backgroundColorControl.Text = "...";
            this.tabPosition.BackColor = System.Drawing.SystemColors.Control;
            this.tabPosition.Controls.Add(this.gbWatermarkMargins);
            this.tabPosition.Controls.Add(this.gbPosition);
            this.tabPosition.Controls.Add(this.gbPreset);
            this.tabPosition.Location = new Point(4, 0x16);
            this.tabPosition.Name = "tabPage3";
            this.tabPosition.Padding = new System.Windows.Forms.Padding(3);
            this.tabPosition.Size = new Size(0x16c, 0x13a);
            this.tabPosition.TabIndex = 2;
            this.tabPosition.Text = "__2_Position";
            this.gbWatermarkMargins.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.gbWatermarkMargins.Controls.Add(this.lbUnits);
            this.gbWatermarkMargins.Controls.Add(this.comboMarginUnits);
            this.gbWatermarkMargins.Controls.Add(this.udRightMargin);
            this.gbWatermarkMargins.Controls.Add(this.udBottomMargin);
            this.gbWatermarkMargins.Controls.Add(this.udTopMargin);
            this.gbWatermarkMargins.Controls.Add(this.udLeftMargin);
            this.gbWatermarkMargins.Controls.Add(this.lbBottom2);
            this.gbWatermarkMargins.Controls.Add(this.lbRight2);
            this.gbWatermarkMargins.Controls.Add(this.lbLeft2);
            this.gbWatermarkMargins.Controls.Add(this.lbTop2);
            this.gbWatermarkMargins.Location = new Point(6, 0x55);
            this.gbWatermarkMargins.Name = "gbWatermarkMargins";
            this.gbWatermarkMargins.Size = new Size(0x160, 0x68);
            this.gbWatermarkMargins.TabIndex = 1;
            this.gbWatermarkMargins.TabStop = false;
            this.gbWatermarkMargins.Text = "__Custom margins";
            this.lbUnits.Location = new Point(9, 0x16);
            this.lbUnits.Name = "lbUnits";
            this.lbUnits.Size = new Size(0x37, 13);
            this.lbUnits.TabIndex = 0x35;
            this.lbUnits.Text = "__Units";
            this.lbUnits.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.comboMarginUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboMarginUnits.FormattingEnabled = true;
            this.comboMarginUnits.Location = new Point(70, 0x13);
            this.comboMarginUnits.Name = "comboMarginUnits";
            this.comboMarginUnits.Size = new Size(0xa8, 0x15);
            this.comboMarginUnits.TabIndex = 0;
            this.udRightMargin.Location = new Point(70, 0x48);
            this.udRightMargin.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.udRightMargin.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
            this.udRightMargin.Name = "udRightMargin";
            this.udRightMargin.Size = new Size(0x35, 20);
            this.udRightMargin.TabIndex = 3;
            this.udBottomMargin.Location = new Point(0xb9, 0x48);
            this.udBottomMargin.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.udBottomMargin.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
            this.udBottomMargin.Name = "udBottomMargin";
            this.udBottomMargin.Size = new Size(0x35, 20);
            this.udBottomMargin.TabIndex = 4;
            this.udTopMargin.Location = new Point(0xb9, 0x2e);
            this.udTopMargin.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.udTopMargin.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
            this.udTopMargin.Name = "udTopMargin";
            this.udTopMargin.Size = new Size(0x35, 20);
            this.udTopMargin.TabIndex = 2;
            this.udLeftMargin.Location = new Point(70, 0x2e);
            this.udLeftMargin.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.udLeftMargin.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
            this.udLeftMargin.Name = "udLeftMargin";
            this.udLeftMargin.Size = new Size(0x35, 20);
            this.udLeftMargin.TabIndex = 1;
            this.lbBottom2.Location = new Point(0x81, 0x4a);
            this.lbBottom2.Name = "lbBottom2";
            this.lbBottom2.Size = new Size(50, 13);
            this.lbBottom2.TabIndex = 0x2f;
            this.lbBottom2.Text = "__Bottom";
            this.lbBottom2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lbRight2.Location = new Point(8, 0x4a);
            this.lbRight2.Name = "lbRight2";
            this.lbRight2.Size = new Size(0x38, 13);
            this.lbRight2.TabIndex = 0x2e;
            this.lbRight2.Text = "__Right";
            this.lbRight2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lbLeft2.Location = new Point(6, 0x30);
            this.lbLeft2.Name = "lbLeft2";
            this.lbLeft2.Size = new Size(0x3a, 13);
            this.lbLeft2.TabIndex = 0x2c;
            this.lbLeft2.Text = "__Left";
            this.lbLeft2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lbTop2.Location = new Point(0x81, 0x30);
            this.lbTop2.Name = "lbTop2";
            this.lbTop2.Size = new Size(50, 13);
            this.lbTop2.TabIndex = 0x2d;
            this.lbTop2.Text = "__Top";
            this.lbTop2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.gbPosition.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.gbPosition.Controls.Add(this.lbPosY);
            this.gbPosition.Controls.Add(this.marginsEditor);
            this.gbPosition.Controls.Add(this.lbPosX);
            this.gbPosition.Controls.Add(this.lbPosUnits);
            this.gbPosition.Controls.Add(this.tbPosY);
            this.gbPosition.Controls.Add(this.tbPosX);
            this.gbPosition.Controls.Add(this.comboXYUnits);
            this.gbPosition.Controls.Add(this.cbUseAbsolutePositioning);
            this.gbPosition.Location = new Point(6, 0xc3);
            this.gbPosition.Name = "gbPosition";
            this.gbPosition.Size = new Size(0x160, 0x71);
            this.gbPosition.TabIndex = 2;
            this.gbPosition.TabStop = false;
            this.lbPosY.Location = new Point(6, 0x34);
            this.lbPosY.Name = "lbAC";
            this.lbPosY.Size = new Size(0x3a, 13);
            this.lbPosY.TabIndex = 0x12;
            this.lbPosY.Text = "__Units:";
            this.marginsEditor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.marginsEditor.Location = new Point(0xac, 0x13);
            this.marginsEditor.MaximumSize = new Size(0x65, 0x4c);
            this.marginsEditor.MinimumSize = new Size(0x65, 0x4c);
            this.marginsEditor.Name = "marginsEditor1";
            this.marginsEditor.Size = new Size(0x65, 0x4c);
            this.marginsEditor.TabIndex = 0x11;
            this.marginsEditor.Units = default(Bytescout.Watermarking.AbsoluteCoordinateUnits);
            this.marginsEditor.WatermarkPosition = (PointF) manager.GetObject("marginsEditor1.WatermarkPosition");
            this.lbPosX.Location = new Point(6, 0x1a);
            this.lbPosX.Name = "lbY";
            this.lbPosX.Size = new Size(0x3a, 13);
            this.lbPosX.TabIndex = 0x11;
            this.lbPosX.Text = "__Y:";
            this.lbPosUnits.Location = new Point(6, 0x4d);
            this.lbPosUnits.Name = "label2";
            this.lbPosUnits.Size = new Size(0x3a, 13);
            this.lbPosUnits.TabIndex = 0x10;
            this.lbPosUnits.Text = "__Size:";
            this.tbPosY.Location = new Point(0x46, 0x31);
            this.tbPosY.Name = "tbPosY";
            this.tbPosY.Size = new Size(0x2a, 20);
            this.tbPosY.TabIndex = 2;
            this.tbPosX.Location = new Point(0x46, 0x17);
            this.tbPosX.Name = "tbPosX";
            this.tbPosX.Size = new Size(0x2a, 20);
            this.tbPosX.TabIndex = 1;
            this.comboXYUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboXYUnits.FormattingEnabled = true;
            this.comboXYUnits.Location = new Point(70, 0x4a);
            this.comboXYUnits.Name = "comboBoxXYUnits";
            this.comboXYUnits.Size = new Size(90, 0x15);
            this.comboXYUnits.TabIndex = 3;
            this.cbUseAbsolutePositioning.AutoSize = true;
            this.cbUseAbsolutePositioning.BackColor = System.Drawing.SystemColors.Control;
            this.cbUseAbsolutePositioning.Location = new Point(6, 0);
            this.cbUseAbsolutePositioning.Name = "cbUseAbsolutePositioning";
            this.cbUseAbsolutePositioning.Size = new Size(0x72, 0x11);
            this.cbUseAbsolutePositioning.TabIndex = 0;
            this.cbUseAbsolutePositioning.Text = "Use absolute positioning";
            this.cbUseAbsolutePositioning.UseVisualStyleBackColor = false;
            this.gbPreset.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.gbPreset.Controls.Add(this.comboPredefinedPositions);
            this.gbPreset.Controls.Add(this.placementControl);
            this.gbPreset.Location = new Point(6, 6);
            this.gbPreset.Name = "gbPreset";
            this.gbPreset.Size = new Size(0x160, 0x49);
            this.gbPreset.TabIndex = 0;
            this.gbPreset.TabStop = false;
            this.gbPreset.Text = "__Preset";
            this.comboPredefinedPositions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboPredefinedPositions.FormattingEnabled = true;
            this.comboPredefinedPositions.Location = new Point(70, 0x1f);
            this.comboPredefinedPositions.Name = "comboPredefinedPositions";
            this.comboPredefinedPositions.Size = new Size(0xa8, 0x15);
            this.comboPredefinedPositions.TabIndex = 1;
            this.placementControl.Location = new Point(9, 0x13);
            this.placementControl.Name = "placementControlPosition";
            this.placementControl.Size = new Size(0x2d, 0x2d);
            this.placementControl.TabIndex = 0;
            this.bottomPanel.Controls.Add(this.btnCheckout);
            this.bottomPanel.Controls.Add(this.okButton);
            this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomPanel.Location = new Point(6, 346);
            this.bottomPanel.Name = "panel1";
            this.bottomPanel.Size = new Size(0x174, 0x23);
            this.bottomPanel.TabIndex = 1;
            this.btnCheckout.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.btnCheckout.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0xcc);
            this.btnCheckout.Image = Resources.dcf;
            this.btnCheckout.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnCheckout.Location = new Point(3, 9);
            this.btnCheckout.Name = "btnCheckout";
            this.btnCheckout.Size = new Size(190, 0x17);
            this.btnCheckout.TabIndex = 0;
            this.btnCheckout.Text = "__Register PDF Watermarking SDK";
            this.btnCheckout.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnCheckout.UseVisualStyleBackColor = true;
            this.btnCheckout.Click += new EventHandler(this.OnCheckoutClick);
            this.okButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new Point(0x129, 9);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(0x4b, 0x17);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            base.AcceptButton = this.okButton;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.CancelButton = this.okButton;
            base.ClientSize = new Size(0x180, 0x183);
            base.Controls.Add(this.tabControl);
            base.Controls.Add(this.bottomPanel);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "OptionsForm";
            base.Padding = new System.Windows.Forms.Padding(6);
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "__Options";
            this.tabControl.ResumeLayout(false);
            this.tabGeneral.ResumeLayout(false);
            this.tabAppearance.ResumeLayout(false);
            this.gbAppearance.ResumeLayout(false);
            this.sliderTransparency.EndInit();
            this.udBackgroundTransparency.EndInit();
            this.gbPadding.ResumeLayout(false);
            this.udPaddingRight.EndInit();
            this.udPaddingBottom.EndInit();
            this.udPaddingTop.EndInit();
            this.udPaddingLeft.EndInit();
            this.udRadius.EndInit();
            this.tabPosition.ResumeLayout(false);
            this.gbWatermarkMargins.ResumeLayout(false);
            this.udRightMargin.EndInit();
            this.udBottomMargin.EndInit();
            this.udTopMargin.EndInit();
            this.udLeftMargin.EndInit();
            this.gbPosition.ResumeLayout(false);
            this.gbPosition.PerformLayout();
            this.gbPreset.ResumeLayout(false);
            this.bottomPanel.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }
}
