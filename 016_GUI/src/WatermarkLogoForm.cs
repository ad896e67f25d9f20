/*
 * Runs a dialog that edits a logo-with-text watermark in place. The constructor copies each value
 * from the passed LogoWithText into the controls, and only then attaches most change handlers.
 * Each handler writes the new value straight into that same settings object and mirrors it into
 * config, so edits take effect as they are made rather than on OK. Controls that show one shared
 * value push updates to each other behind equality guards or temporarily detached handlers, which
 * stops echo loops. These pairs are the two transparency box-and-slider sets, the placement picker
 * and list, and the point picker and X/Y boxes. A scaled preview of the logo is drawn into the
 * picture box, and the transparent color is sampled from the screen under the cursor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Bytescout.Watermarking;
using Bytescout.Watermarking.GUI;
using Bytescout.Watermarking.GUI.Properties;
using Bytescout.Watermarking.Presets;

internal class WatermarkLogoForm: Form {
    /// <summary>
    /// The watermark being edited; handlers change it directly, so the caller sees every edit
    /// without any copy-back step.
    /// </summary>
    private readonly LogoWithText settings;
    /// <summary>
    /// Receives a copy of every value written to settings, one config property per setting, right
    /// after the settings write.
    /// </summary>
    private readonly Config config;
    /// <summary>
    /// True between pressing the picker button and the next click on the logo preview; it decides
    /// whether a left click samples a color or opens the file dialog.
    /// </summary>
    private bool pickingTransparentColor;

    private IContainer components;
    private TabControl tabControl;
    private TabPage logo_tabPage;
    private TabPage placement_tabPage;
    private Panel buttons_panel;
    private Button ok_button;
    private Button browse_button;
    private TextBox logoPath_textBox;
    private Label logoPath_label;
    private Label scale_label;
    private Label percent_label;
    private OpenFileDialog openFileDialog;
    private ComboBox scale_comboBox;
    private Button apply_button;
    private TabPage text_tabPage;
    private Button editText_button;
    private Label textAlignment_label;
    private ComboBox textAlignment_comboBox;
    private Label textColor_label;
    private ColorControl textColor_colorControl;
    private TextBox text_textBox;
    private FontControl textFont_fontControl;
    private CheckBox antialiasedText_checkBox;
    private Label textFont_label;
    private GroupBox textTransparency_groupBox;
    private Label textTransparencyMax_label;
    private Label textTransparencyMin_label;
    /// <summary>
    /// This slider and the numeric box below edit the same settings.Transparency as the logo tab's
    /// pair, so all four always show one value.
    /// </summary>
    private TrackBar textTransparency_trackBar;
    private NumericUpDown textTransparency_numericUpDown;
    private BorderPanel logo_borderPanel;
    private PictureBox logo_pictureBox;
    /// <summary>
    /// A CheckBox drawn as a button with AutoCheck off, so its pressed look is set only by the
    /// picking code, not by clicking it.
    /// </summary>
    private CheckBox transparentColorPickerButton;
    private ColorControl transparentColor_colorControl;
    private Label transparentColor_label;
    private GroupBox transparency_groupBox;
    private Label transparencyMax_label;
    private Label transparencyMin_label;
    private TrackBar transparency_trackBar;
    private NumericUpDown transparency_numericUpDown;
    private Label textPosition_label;
    private ComboBox textPosition_comboBox;
    private GroupBox absolutePosition_groupBox;
    /// <summary>
    /// Shows and edits the absolute watermark position; it is kept in step with the X/Y text boxes
    /// in both directions.
    /// </summary>
    private MarginsEditor pointPicker_control;
    private TextBox positionY_textBox;
    private Label point_y_label;
    private TextBox positionX_textBox;
    private Label point_x_label;
    private Label pointLocation_label;
    private ComboBox coordinatesUnits_comboBox;
    private CheckBox absolutePosition_checkBox;
    private GroupBox aligment_groupBox;
    private ComboBox placementType_comboBox;
    private PlacementControl placementType_picker;
    private GroupBox margins_groupBox;
    private Label margin_units_label;
    private ComboBox margin_units_comboBox;
    private NumericUpDown margin_right_numericUpDown;
    private NumericUpDown margin_bottom_numericUpDown;
    private NumericUpDown margin_top_numericUpDown;
    private NumericUpDown margin_left_numericUpDown;
    private Label margin_bottom_label;
    private Label margin_right_label;
    private Label margin_left_label;
    private Label margin_top_label;

    public WatermarkLogoForm(LogoWithText settings, Config config) {
        this.settings = settings;
        this.config = config;
        // InitializeComponent must run first so the controls exist before localization and
        // filling.
        InitializeComponent();

        Startup.Translator.LocalizeForm(this);
        
        // Items are added in enum order because the handlers cast SelectedIndex straight to
        // TextLocation; index 0 is Left, 4 is Center.
        textPosition_comboBox.Items.Add(Startup.Translator.GetString("Left", "Left"));
        textPosition_comboBox.Items.Add(Startup.Translator.GetString("Top", "Top"));
        textPosition_comboBox.Items.Add(Startup.Translator.GetString("Right", "Right"));
        textPosition_comboBox.Items.Add(Startup.Translator.GetString("Bottom", "Bottom"));
        textPosition_comboBox.Items.Add(Startup.Translator.GetString("Center", "Center"));

        // Index order must match TextAlignment, as the index is cast to it in both directions.
        textAlignment_comboBox.Items.Add(Startup.Translator.GetString("Left", "Left"));
        textAlignment_comboBox.Items.Add(Startup.Translator.GetString("Center", "Center"));
        textAlignment_comboBox.Items.Add(Startup.Translator.GetString("Right", "Right"));

        // Nine entries indexed like WatermarkPlacement; the picker and this list exchange the
        // value through that integer cast.
        placementType_comboBox.Items.Add(Startup.Translator.GetString("TopLeft", "Top Left"));
        placementType_comboBox.Items.Add(Startup.Translator.GetString("TopCenter", "Top Center"));
        placementType_comboBox.Items.Add(Startup.Translator.GetString("TopRight", "Top Right"));
        placementType_comboBox.Items.Add(Startup.Translator.GetString("MiddleLeft", "Middle Left"));
        placementType_comboBox.Items.Add(Startup.Translator.GetString("Middle", "Middle"));
        placementType_comboBox.Items.Add(Startup.Translator.GetString("MiddleRight", "Middle Right"));
        placementType_comboBox.Items.Add(Startup.Translator.GetString("BottomLeft", "Bottom Left"));
        placementType_comboBox.Items.Add(Startup.Translator.GetString("BottomCenter", "Bottom Center"));
        placementType_comboBox.Items.Add(Startup.Translator.GetString("BottomRight", "Bottom Right"));

        // Both unit lists rely on Points being index 0 and Pixels index 1 of their enums.
        margin_units_comboBox.Items.Add(Startup.Translator.GetString("Points", "Points"));
        margin_units_comboBox.Items.Add(Startup.Translator.GetString("Pixels", "Pixels"));

        coordinatesUnits_comboBox.Items.Add(Startup.Translator.GetString("Points", "Points"));
        coordinatesUnits_comboBox.Items.Add(Startup.Translator.GetString("Pixels", "Pixels"));


        logoPath_textBox.Text = settings.ImageFile;
        // Scale is a factor shown as a whole percent and truncated, e.g. 0.755 becomes 75.5, then
        // "75".
        scale_comboBox.Text = ((int)( settings.ImageScale * 100)).ToString();
        // Numeric box and slider both accept 0 to 100, so a stored Transparency outside that range
        // throws here.
        transparency_numericUpDown.Value = settings.Transparency;
        transparency_trackBar.Value = settings.Transparency;
        textPosition_comboBox.SelectedIndex = (int) settings.TextLocation;
        text_textBox.Text = settings.Text;
        textFont_fontControl.Font = settings.Font;
        textColor_colorControl.ForeColor = settings.TextColor;
        antialiasedText_checkBox.Checked = settings.AntialiasedText;
        textAlignment_comboBox.SelectedIndex = (int) settings.TextAlignment;
        // The text tab shows the same single Transparency value; there is no separate text
        // transparency.
        textTransparency_numericUpDown.Value = settings.Transparency;
        textTransparency_trackBar.Value = settings.Transparency;

        placementType_picker.Placement = settings.Placement;
        placementType_comboBox.SelectedIndex = (int) settings.Placement;

        // Margins are cast to decimal for the boxes, whose range is -10000 to 10000 (the sign bit
        // in the last int makes the minimum negative).
        margin_units_comboBox.SelectedIndex = (int)settings.Margins.Units;
        margin_left_numericUpDown.Value = (decimal)settings.Margins.Left;
        margin_top_numericUpDown.Value = (decimal)settings.Margins.Top;
        margin_right_numericUpDown.Value = (decimal)settings.Margins.Right;
        margin_bottom_numericUpDown.Value = (decimal)settings.Margins.Bottom;

        transparentColor_colorControl.ForeColor = this.settings.TransparentColor;

        // Absolute positioning and the margin/alignment groups are exclusive: one side is enabled
        // and the other disabled, the same rule the checkbox handler keeps.
        margins_groupBox.Enabled = !settings.UseAbsolutePositioning;
        aligment_groupBox.Enabled = !settings.UseAbsolutePositioning;
        absolutePosition_checkBox.Checked = settings.UseAbsolutePositioning;

        coordinatesUnits_comboBox.SelectedIndex = (int)settings.AbsoluteCoordinateUnits;
        coordinatesUnits_comboBox.Enabled = settings.UseAbsolutePositioning;

        // X and Y are truncated for display, e.g. 12.7 shows as "12"; the text handlers are not
        // attached yet, so this does not write back.
        positionX_textBox.Text = ((int)settings.AbsoluteX).ToString();
        positionX_textBox.Enabled = settings.UseAbsolutePositioning;
        positionY_textBox.Text = ((int)settings.AbsoluteY).ToString();
        positionY_textBox.Enabled = settings.UseAbsolutePositioning;

        point_x_label.Enabled = settings.UseAbsolutePositioning;
        point_y_label.Enabled = settings.UseAbsolutePositioning;
        pointLocation_label.Enabled = settings.UseAbsolutePositioning;

        // Units are set before the position so the picker interprets the point in the stored
        // units.
        pointPicker_control.Units = settings.AbsoluteCoordinateUnits;
        pointPicker_control.WatermarkPosition = new PointF(settings.AbsoluteX, settings.AbsoluteY);
        pointPicker_control.Enabled = settings.UseAbsolutePositioning;
        

        // Attaching these handlers after the controls are filled keeps the loading above from
        // writing back into settings and config through them.
        scale_comboBox.TextChanged += new EventHandler(scale_comboBox_TextChanged);
        transparency_numericUpDown.ValueChanged +=new EventHandler(transparency_numericUpDown_ValueChanged);
        transparency_trackBar.ValueChanged +=new EventHandler(transparency_trackBar_ValueChanged);
        textPosition_comboBox.SelectedIndexChanged +=new EventHandler(textPosition_comboBox_SelectedIndexChanged);
        text_textBox.TextChanged +=new EventHandler(text_textBox_TextChanged);
        textFont_fontControl.FontChanged +=new EventHandler(textFont_fontControl_FontChanged);
        textColor_colorControl.ForeColorChanged +=new EventHandler(textColor_colorControl_ForeColorChanged);
        antialiasedText_checkBox.CheckedChanged +=new EventHandler(antialiasedText_checkBox_CheckedChanged);
        textAlignment_comboBox.SelectedIndexChanged +=new EventHandler(textAlignment_comboBox_SelectedIndexChanged);
        textTransparency_numericUpDown.ValueChanged +=new EventHandler(textTransparency_numericUpDown_ValueChanged);
        textTransparency_trackBar.ValueChanged +=new EventHandler(textTransparency_trackBar_ValueChanged);
        placementType_picker.PlacementChanged +=new EventHandler(placementType_picker_PlacementChanged);
        placementType_comboBox.SelectedIndexChanged +=new EventHandler(placementType_comboBox_SelectedIndexChanged);

        margin_units_comboBox.SelectedIndexChanged +=new EventHandler(margin_units_comboBox_SelectedIndexChanged);
        margin_left_numericUpDown.ValueChanged +=new EventHandler(margin_left_numericUpDown_ValueChanged);
        margin_top_numericUpDown.ValueChanged +=new EventHandler(margin_top_numericUpDown_ValueChanged);
        margin_right_numericUpDown.ValueChanged +=new EventHandler(margin_right_numericUpDown_ValueChanged);
        margin_bottom_numericUpDown.ValueChanged +=new EventHandler(margin_bottom_numericUpDown_ValueChanged);

        absolutePosition_checkBox.CheckedChanged +=new EventHandler(absolutePosition_checkBox_CheckedChanged);
        coordinatesUnits_comboBox.SelectedIndexChanged +=new EventHandler(coordinatesUnits_comboBox_SelectedIndexChanged);
        positionX_textBox.TextChanged +=new EventHandler(positionX_textBox_TextChanged);
        positionY_textBox.TextChanged +=new EventHandler(positionY_textBox_TextChanged);
        pointPicker_control.PositionChanged +=new EventHandler(pointPicker_control_PositionChanged);


        transparentColor_colorControl.ForeColorChanged += transparentColor_colorControl_ForeColorChanged;

        // Draws the initial thumbnail; nothing is drawn if settings has no image.
        RefreshPreviewImage();
    }

    /// <summary>
    /// Any text that is not a whole number, including empty or "12.5", falls back to factor 1
    /// (100%); "150" gives 1.5.
    /// </summary>
    private void scale_comboBox_TextChanged(object sender, EventArgs e) {
        float percent = 1;
        try {
            percent = Int32.Parse( scale_comboBox.Text ) / 100f;
        } catch {
        }
        settings.ImageScale = percent;
        config.ImageScale = settings.ImageScale;
    }

    /// <summary>
    /// The inequality check ends the echo loop. Typing 40 sets settings to 40, and then setting the
    /// other three controls fires their handlers. Each of those handlers finds 40 already stored
    /// and does nothing, so config is written once.
    /// </summary>
    private void transparency_numericUpDown_ValueChanged(object sender, EventArgs e) {
        var transparency = settings.Transparency;
        if (transparency != (int) transparency_numericUpDown.Value) {
            settings.Transparency = (int) transparency_numericUpDown.Value;
            transparency_trackBar.Value = settings.Transparency;
            textTransparency_numericUpDown.Value = settings.Transparency;
            textTransparency_trackBar.Value = settings.Transparency;
            config.Transparency = settings.Transparency;
        }
    }

    /// <summary>
    /// Same mirroring as the numeric box, started from the slider; the slider's integer Value is
    /// compared directly.
    /// </summary>
    private void transparency_trackBar_ValueChanged(object sender, EventArgs e) {
        var transparency = settings.Transparency ;
        if ( transparency != transparency_trackBar.Value ) {
            settings.Transparency = transparency_trackBar.Value;
            transparency_numericUpDown.Value = settings.Transparency;
            textTransparency_numericUpDown.Value = settings.Transparency;
            textTransparency_trackBar.Value = settings.Transparency;
            config.Transparency = settings.Transparency;
        }
    }

    /// <summary>
    /// The index is cast to TextLocation, which relies on the item order added in the constructor.
    /// </summary>
    private void textPosition_comboBox_SelectedIndexChanged(object sender, EventArgs e) {
        var textLocation = settings.TextLocation;
        if (textLocation != (TextLocation) textPosition_comboBox.SelectedIndex) {
            settings.TextLocation = (TextLocation) textPosition_comboBox.SelectedIndex;
            config.TextLocation = settings.TextLocation;
        }
    }

    /// <summary>
    /// Also runs when the text editor dialog or a menu insertion changes the box, so those paths
    /// save through here.
    /// </summary>
    private void text_textBox_TextChanged(object sender, EventArgs e) {
        settings.Text = text_textBox.Text;
        config.WatermarkText = settings.Text;
    }

    private void textFont_fontControl_FontChanged(object sender, EventArgs e) {
        settings.Font = textFont_fontControl.Font;
        config.Font = settings.Font;
    }

    private void textColor_colorControl_ForeColorChanged(object sender, EventArgs e) {
        settings.TextColor = textColor_colorControl.ForeColor;
        config.TextColor = settings.TextColor;
    }

    private void antialiasedText_checkBox_CheckedChanged(object sender, EventArgs e) {
        settings.AntialiasedText = antialiasedText_checkBox.Checked;
        config.Antialiasing = settings.AntialiasedText ;
    }

    private void textAlignment_comboBox_SelectedIndexChanged(object sender, EventArgs e) {
        settings.TextAlignment = (TextAlignment) textAlignment_comboBox.SelectedIndex;
        config.TextAlignment = settings.TextAlignment;
    }

    /// <summary>
    /// The text tab's box mirrors into the logo tab's controls, guarded the same way as the logo
    /// tab handlers.
    /// </summary>
    private void textTransparency_numericUpDown_ValueChanged(object sender, EventArgs e) {
        var transparency = settings.Transparency ;
        if ( transparency != (int) textTransparency_numericUpDown.Value ) {
            settings.Transparency = (int) textTransparency_numericUpDown.Value ;

            textTransparency_trackBar.Value = settings.Transparency;
            transparency_numericUpDown.Value = settings.Transparency;
            transparency_trackBar.Value = settings.Transparency;
            config.Transparency = settings.Transparency;
        }
    }

    /// <summary>
    /// Slider counterpart on the text tab; all four transparency controls end up equal after one
    /// change.
    /// </summary>
    private void textTransparency_trackBar_ValueChanged(object sender, EventArgs e) {
        var transparency = settings.Transparency ;
        if ( transparency != textTransparency_trackBar.Value ) {
            settings.Transparency = textTransparency_trackBar.Value ;

            textTransparency_numericUpDown.Value = settings.Transparency;
            transparency_numericUpDown.Value = settings.Transparency;
            transparency_trackBar.Value = settings.Transparency;
            config.Transparency = settings.Transparency;
        }
    }

    /// <summary>
    /// Setting the list's SelectedIndex fires its handler, which sees the placement already stored
    /// and stops.
    /// </summary>
    private void placementType_picker_PlacementChanged(object sender, EventArgs e) {
        var placement = settings.Placement;
        if (placement != placementType_picker.Placement) {
            settings.Placement = placementType_picker.Placement;
            placementType_comboBox.SelectedIndex = (int) settings.Placement;
            config.Placement = settings.Placement;
        }
    }

    /// <summary>
    /// Reverse direction of the picker handler; the guard compares the enum as an int against the
    /// index.
    /// </summary>
    private void placementType_comboBox_SelectedIndexChanged(object sender, EventArgs e) {
        var placement = settings.Placement;
        if( (int) placement != placementType_comboBox.SelectedIndex ) {
            settings.Placement = (WatermarkPlacement) placementType_comboBox.SelectedIndex;
            placementType_picker.Placement =  settings.Placement;
            config.Placement = settings.Placement;
        }
    }

    /// <summary>
    /// Only the unit label is changed; the stored margin numbers are kept as they are, not
    /// converted.
    /// </summary>
    private void margin_units_comboBox_SelectedIndexChanged(object sender, EventArgs e) {
        var units = settings.Margins.Units;
        if (units != (WatermarkMarginUnits) margin_units_comboBox.SelectedIndex) {
            settings.Margins.Units = (WatermarkMarginUnits) margin_units_comboBox.SelectedIndex;
            config.MarginUnits = settings.Margins.Units;
        }
    }

    /// <summary>
    /// The boxes hold whole numbers, so the int cast drops nothing in normal use; each side saves
    /// independently.
    /// </summary>
    private void margin_left_numericUpDown_ValueChanged(object sender, EventArgs e) {
        settings.Margins.Left = (int) margin_left_numericUpDown.Value;
        config.LeftMargin = settings.Margins.Left;
    }

    private void margin_top_numericUpDown_ValueChanged(object sender, EventArgs e) {
        settings.Margins.Top = (int) margin_top_numericUpDown.Value;
        config.TopMargin = settings.Margins.Top ;
    }

    private void margin_right_numericUpDown_ValueChanged(object sender, EventArgs e) {
        settings.Margins.Right = (int) margin_right_numericUpDown.Value;
        config.RightMargin = settings.Margins.Right;
    }

    private void margin_bottom_numericUpDown_ValueChanged(object sender, EventArgs e) {
        settings.Margins.Bottom = (int) margin_bottom_numericUpDown.Value;
        config.BottomMargin = settings.Margins.Bottom;
    }

    /// <summary>
    /// Enables the absolute-position inputs and disables the margin and alignment groups, or the
    /// reverse, matching the constructor's rule.
    /// </summary>
    private void absolutePosition_checkBox_CheckedChanged(object sender, EventArgs e) {
        settings.UseAbsolutePositioning = absolutePosition_checkBox.Checked;
        config.UseAbsolutePositioning = settings.UseAbsolutePositioning;

        aligment_groupBox.Enabled = !settings.UseAbsolutePositioning;
        margins_groupBox.Enabled = !settings.UseAbsolutePositioning;
        coordinatesUnits_comboBox.Enabled = settings.UseAbsolutePositioning;
        positionX_textBox.Enabled = settings.UseAbsolutePositioning;
        positionY_textBox.Enabled = settings.UseAbsolutePositioning;
        point_x_label.Enabled = settings.UseAbsolutePositioning;
        point_y_label.Enabled = settings.UseAbsolutePositioning;
        pointLocation_label.Enabled = settings.UseAbsolutePositioning;

        pointPicker_control.Enabled = settings.UseAbsolutePositioning;
    }

    /// <summary>
    /// After the units change, the position is read back from the picker so the boxes, settings and
    /// config show its value in the new units.
    /// </summary>
    private void coordinatesUnits_comboBox_SelectedIndexChanged(object sender, EventArgs e) {
        settings.AbsoluteCoordinateUnits = (AbsoluteCoordinateUnits)coordinatesUnits_comboBox.SelectedIndex;
        config.AbsoluteCoordinateUnits = settings.AbsoluteCoordinateUnits;

        pointPicker_control.Units = settings.AbsoluteCoordinateUnits;


        // refresh values in boxes
        positionX_textBox.TextChanged -= positionX_textBox_TextChanged;
        positionY_textBox.TextChanged -= positionY_textBox_TextChanged;
        
        // Format "0.##" keeps at most two decimals, e.g. 3.14159 shows as 3.14 and 10 as 10.
        settings.AbsoluteX = pointPicker_control.WatermarkPosition.X;
        config.AbsoluteX = settings.AbsoluteX;
        positionX_textBox.Text = settings.AbsoluteX.ToString("0.## ");

        settings.AbsoluteY = pointPicker_control.WatermarkPosition.Y;
        config.AbsoluteY = settings.AbsoluteY;
        positionY_textBox.Text = settings.AbsoluteY.ToString("0.## ");

        // Handlers are reattached only after both boxes are rewritten, so the text changes above
        // do not parse back and reset the picker.
        positionX_textBox.TextChanged += positionX_textBox_TextChanged;
        positionY_textBox.TextChanged += positionY_textBox_TextChanged;
    }

    /// <summary>
    /// Unparsable text such as "" or "-" leaves the stored X unchanged, but the picker is still
    /// refreshed from the stored values.
    /// </summary>
    private void positionX_textBox_TextChanged(object sender, EventArgs e) {
        float newValue;
        if (Single.TryParse(positionX_textBox.Text, out newValue)) {
            settings.AbsoluteX = newValue;
            config.AbsoluteX = settings.AbsoluteX;
        }
        // Pushes both coordinates so the picker matches settings even when only X was edited.
        pointPicker_control.WatermarkPosition = new PointF(settings.AbsoluteX, settings.AbsoluteY);
    }

    /// <summary>
    /// Y counterpart of the X handler, with the same unparsable-text behaviour.
    /// </summary>
    private void positionY_textBox_TextChanged(object sender, EventArgs e) {
        float newValue;
        if (Single.TryParse(positionY_textBox.Text, out newValue)) {
            settings.AbsoluteY = newValue;
            config.AbsoluteY = settings.AbsoluteY;
        }
        pointPicker_control.WatermarkPosition = new PointF(settings.AbsoluteX, settings.AbsoluteY);
    }

    /// <summary>
    /// Runs when the picker is moved; the boxes' handlers are detached while they are rewritten so
    /// the update does not bounce back into the picker.
    /// </summary>
    private void pointPicker_control_PositionChanged(object sender, EventArgs e) {
        // refresh values in boxes
        positionX_textBox.TextChanged -= positionX_textBox_TextChanged;
        positionY_textBox.TextChanged -= positionY_textBox_TextChanged;
            
        // The picker is the source here: its X and Y go to settings and config before being
        // formatted into the boxes.
        settings.AbsoluteX = pointPicker_control.WatermarkPosition.X;
        config.AbsoluteX = settings.AbsoluteX;
        positionX_textBox.Text = settings.AbsoluteX.ToString("0.## ");

        settings.AbsoluteY = pointPicker_control.WatermarkPosition.Y;
        config.AbsoluteY = settings.AbsoluteY;
        positionY_textBox.Text = settings.AbsoluteY.ToString("0.## ");

        positionX_textBox.TextChanged += positionX_textBox_TextChanged;
        positionY_textBox.TextChanged += positionY_textBox_TextChanged;
    }

    /// <summary>
    /// Reached from the browse button and from a left click on the preview when not picking a
    /// color; Cancel changes nothing.
    /// </summary>
    private void ShowLoadImageDialog(object sender, EventArgs e) {
        var result = openFileDialog.ShowDialog();
        if( result == DialogResult.OK ) {
            // Remembers the chosen file's folder in config alongside the new image path.
            config.LastUsedFolder3 = System.IO.Path.GetDirectoryName( openFileDialog.FileName );
            settings.ImageFile = openFileDialog.FileName;
            logoPath_textBox.Text = openFileDialog.FileName;
            config.ImageFile = settings.ImageFile;
            RefreshPreviewImage();
        }
    }

    /// <summary>
    /// Builds a thumbnail that fits the picture box while keeping the aspect ratio, using integer
    /// division. With a 75x75 box, a 200x400 image gives 37x75, and a 400x200 image gives 75x37.
    /// Any exception while getting or drawing the image is shown in a message box and the preview
    /// is cleared.
    /// </summary>
    private void RefreshPreviewImage() {
        try {
            Image resultImage = null;
            if (settings.Image != null) {
                // Taller than wide: full box height, width scaled; square and wide images take the
                // other branch with full width.
                if (settings.Image.Width < settings.Image.Height) {
                    var thumbWidth = logo_pictureBox.Width * settings.Image.Width / settings.Image.Height;
                    resultImage = new Bitmap(thumbWidth, logo_pictureBox.Height);
                } else {
                    resultImage = new Bitmap(logo_pictureBox.Width, settings.Image.Width < settings.Image.Height ? logo_pictureBox.Height : logo_pictureBox.Height * settings.Image.Height / settings.Image.Width);

                }
                // High-quality bicubic scaling from the whole source rectangle into the whole
                // thumbnail.
                var gr = Graphics.FromImage(resultImage);
                gr.InterpolationMode = InterpolationMode.HighQualityBicubic;
                gr.PixelOffsetMode = PixelOffsetMode.HighQuality;
                gr.DrawImage(
                    settings.Image,
                    new Rectangle(0, 0, resultImage.Width, resultImage.Height),
                    new Rectangle(0, 0, settings.Image.Width, settings.Image.Height),
                    GraphicsUnit.Pixel);
                gr.Dispose();
                // CenterImage places the smaller thumbnail in the middle of the box instead of
                // stretching it.
                logo_pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
                logo_pictureBox.Image = resultImage;
            }
        } catch ( Exception ex ) {
            // Failure clears the preview but leaves settings.ImageFile as set.
            MessageBox.Show( ex.Message, "Processing error" );
            logo_pictureBox.Image = null;
        }
    }

    /// <summary>
    /// Apply only raises Startup.PreviewHandler when one is set. The settings are already saved by
    /// then.
    /// </summary>
    private void applyButton_Click(object sender, EventArgs e) {
        if( Startup.PreviewHandler != null)
            Startup.PreviewHandler(this, EventArgs.Empty);
    }

    /// <summary>
    /// Opens the text editor seeded with the box's current text; on OK the text is copied back, and
    /// that change saves through the text box handler.
    /// </summary>
    private void editText_button_Click(object sender, EventArgs e) {
        using (var textEditor = new TextEditor( settings )) {
            textEditor.EditedText = this.text_textBox.Text;
            if ( textEditor.ShowDialog() == DialogResult.OK )
                text_textBox.Text = textEditor.EditedText;
        }
    }

    /// <summary>
    /// Inserts text from a menu item at the caret, replacing any selection. A Macro tag inserts its
    /// quoted name, and a string pair tag inserts its Value. An untagged item inserts its own
    /// caption, and an empty result inserts nothing.
    /// </summary>
    private void MenuItemClick(object sender, EventArgs e) {
        string textToInsert = null;

        var item = sender as ToolStripMenuItem;
        if( item != null ) {
            if (item.Tag is Macro)
                textToInsert = ( (Macro) item.Tag).QuotedName ;
            else if (item.Tag is KeyValuePair<string, string>)
                textToInsert = ((KeyValuePair<string, string>)item.Tag).Value;
            else if (item.Tag == null)
                textToInsert = item.Text;

            if (!string.IsNullOrEmpty(textToInsert)) {
                text_textBox.SelectedText = textToInsert;
                // Assigning SelectedText leaves the caret after the inserted text; it is saved
                // before Focus and restored after, so focusing keeps the caret there.
                var selectionStart = text_textBox.SelectionStart;
                var selectionLength = text_textBox.SelectionLength;
                text_textBox.Focus();
                text_textBox.SelectionStart = selectionStart;
                text_textBox.SelectionLength = selectionLength;
            }
        }
    }

    /// <summary>
    /// Double-click opens the same editor as the Text button.
    /// </summary>
    private void text_textBox_DoubleClick(object sender, EventArgs e) {
        editText_button_Click(this, EventArgs.Empty);
    }

    /// <summary>
    /// Index 2 is the Placement page, the third page added to the tab control.
    /// </summary>
    public void ShowPlacementTab() {
        tabControl.SelectedIndex = 2;
    }


    #region Transparent color picker

    /// <summary>
    /// A right click cancels picking and restores the cursor without changing the color.
    /// </summary>
    private void logo_pictureBox_MouseClick(object sender, MouseEventArgs e) {
        if ( (e.Button & MouseButtons.Right) == MouseButtons.Right ) {
            transparentColorPickerButton.Capture = false;
            transparentColorPickerButton.Checked = false;
            Cursor = Cursors.Default;
            pickingTransparentColor = false;
        }
        else {
            // A left click either completes an active pick or, when not picking, opens the image
            // file dialog.
            if (pickingTransparentColor)
                FinishColorPicking();
            else
                ShowLoadImageDialog(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Starts picking: the button shows pressed, the cursor becomes a cross and the next left click
    /// on the preview samples a color.
    /// </summary>
    private void transparentColorPickerButton_Click(object sender, EventArgs e) {
        transparentColorPickerButton.Capture = true;
        transparentColorPickerButton.Checked = true;
        Cursor = Cursors.Cross;
        pickingTransparentColor = true;
    }


    /// <summary>
    /// Resets the picking state first, then copies the one screen pixel under the mouse.
    /// MousePosition is in screen coordinates, so the result is the rendered preview color over its
    /// background, not the source image's own pixel.
    /// </summary>
    private void FinishColorPicking() {
        transparentColorPickerButton.Capture = false;
        transparentColorPickerButton.Checked = false;
        Cursor = Cursors.Default;
        pickingTransparentColor = false;
        using (var screenPixel = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format32bppPArgb)) {
            using (var screenGraphics = Graphics.FromImage(screenPixel)) {
                // Copies a 1x1 area at the cursor into the bitmap; setting ForeColor then saves it
                // through the color control's handler.
                screenGraphics.CopyFromScreen(Control.MousePosition.X, Control.MousePosition.Y, 0, 0, new Size(1, 1));
                transparentColor_colorControl.ForeColor = screenPixel.GetPixel(0, 0);
            }
        }
    }

    /// <summary>
    /// Saves the transparent color to settings and config, whether it came from the picker or the
    /// color control.
    /// </summary>
    private void transparentColor_colorControl_ForeColorChanged(object sender, EventArgs e) {
        settings.TransparentColor = transparentColor_colorControl.ForeColor;
        config.TransparentColor = settings.TransparentColor;
    }

    #endregion

    /// <summary>
    /// Disposes designer components only on an explicit dispose, then lets the base form release
    /// its controls.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds and lays out all controls. Layout is suspended and init is begun at the start, then
    /// resumed and ended at the end, so the property changes in between apply in one pass.
    /// </summary>
    private void InitializeComponent() {
        var resources = new ComponentResourceManager(typeof(WatermarkLogoForm));
        tabControl = new TabControl();
        logo_tabPage = new TabPage();
        transparency_groupBox = new GroupBox();
        transparencyMax_label = new Label();
        transparencyMin_label = new Label();
        transparency_trackBar = new TrackBar();
        transparency_numericUpDown = new NumericUpDown();
        transparentColorPickerButton = new CheckBox();
        transparentColor_colorControl = new ColorControl();
        transparentColor_label = new Label();
        logo_borderPanel = new BorderPanel();
        logo_pictureBox = new PictureBox();
        scale_comboBox = new ComboBox();
        scale_label = new Label();
        percent_label = new Label();
        browse_button = new Button();
        logoPath_textBox = new TextBox();
        logoPath_label = new Label();
        text_tabPage = new TabPage();
        textPosition_label = new Label();
        textPosition_comboBox = new ComboBox();
        editText_button = new Button();
        textTransparency_groupBox = new GroupBox();
        textTransparencyMax_label = new Label();
        textTransparencyMin_label = new Label();
        textTransparency_trackBar = new TrackBar();
        textTransparency_numericUpDown = new NumericUpDown();
        textAlignment_label = new Label();
        textAlignment_comboBox = new ComboBox();
        textColor_label = new Label();
        text_textBox = new TextBox();
        antialiasedText_checkBox = new CheckBox();
        textFont_label = new Label();
        textColor_colorControl = new ColorControl();
        textFont_fontControl = new FontControl();
        placement_tabPage = new TabPage();
        absolutePosition_groupBox = new GroupBox();
        pointPicker_control = new MarginsEditor();
        positionY_textBox = new TextBox();
        point_y_label = new Label();
        positionX_textBox = new TextBox();
        point_x_label = new Label();
        pointLocation_label = new Label();
        coordinatesUnits_comboBox = new ComboBox();
        absolutePosition_checkBox = new CheckBox();
        aligment_groupBox = new GroupBox();
        placementType_comboBox = new ComboBox();
        placementType_picker = new PlacementControl();
        margins_groupBox = new GroupBox();
        margin_units_label = new Label();
        margin_units_comboBox = new ComboBox();
        margin_right_numericUpDown = new NumericUpDown();
        margin_bottom_numericUpDown = new NumericUpDown();
        margin_top_numericUpDown = new NumericUpDown();
        margin_left_numericUpDown = new NumericUpDown();
        margin_bottom_label = new Label();
        margin_right_label = new Label();
        margin_left_label = new Label();
        margin_top_label = new Label();
        buttons_panel = new Panel();
        apply_button = new Button();
        ok_button = new Button();
        openFileDialog = new OpenFileDialog();
        tabControl.SuspendLayout();
        logo_tabPage.SuspendLayout();
        transparency_groupBox.SuspendLayout();
        ((ISupportInitialize)transparency_trackBar).BeginInit();
        ((ISupportInitialize)transparency_numericUpDown).BeginInit();
        logo_borderPanel.SuspendLayout();
        ((ISupportInitialize)logo_pictureBox).BeginInit();
        text_tabPage.SuspendLayout();
        textTransparency_groupBox.SuspendLayout();
        ((ISupportInitialize)textTransparency_trackBar).BeginInit();
        ((ISupportInitialize)textTransparency_numericUpDown).BeginInit();
        placement_tabPage.SuspendLayout();
        absolutePosition_groupBox.SuspendLayout();
        aligment_groupBox.SuspendLayout();
        margins_groupBox.SuspendLayout();
        ((ISupportInitialize)margin_right_numericUpDown).BeginInit();
        ((ISupportInitialize)margin_bottom_numericUpDown).BeginInit();
        ((ISupportInitialize)margin_top_numericUpDown).BeginInit();
        ((ISupportInitialize)margin_left_numericUpDown).BeginInit();
        buttons_panel.SuspendLayout();
        SuspendLayout();
        // 
        // tabControl
        // 
        tabControl.Controls.Add(logo_tabPage);
        tabControl.Controls.Add(text_tabPage);
        tabControl.Controls.Add(placement_tabPage);
        tabControl.Dock = DockStyle.Fill;
        tabControl.Location = new Point(6, 6);
        tabControl.Name = "tabControl";
        tabControl.SelectedIndex = 0;
        tabControl.Size = new Size(372, 340);
        tabControl.TabIndex = 0;
        // 
        // logo_tabPage
        // 
        logo_tabPage.BackColor = SystemColors.Control;
        logo_tabPage.Controls.Add(transparency_groupBox);
        logo_tabPage.Controls.Add(transparentColorPickerButton);
        logo_tabPage.Controls.Add(transparentColor_colorControl);
        logo_tabPage.Controls.Add(transparentColor_label);
        logo_tabPage.Controls.Add(logo_borderPanel);
        logo_tabPage.Controls.Add(scale_comboBox);
        logo_tabPage.Controls.Add(scale_label);
        logo_tabPage.Controls.Add(percent_label);
        logo_tabPage.Controls.Add(browse_button);
        logo_tabPage.Controls.Add(logoPath_textBox);
        logo_tabPage.Controls.Add(logoPath_label);
        logo_tabPage.Location = new Point(4, 22);
        logo_tabPage.Name = "logo_tabPage";
        logo_tabPage.Size = new Size(364, 314);
        logo_tabPage.TabIndex = 0;
        logo_tabPage.Text = "Logo image";
        // 
        // transparency_groupBox
        // 
        transparency_groupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        transparency_groupBox.Controls.Add(transparencyMax_label);
        transparency_groupBox.Controls.Add(transparencyMin_label);
        transparency_groupBox.Controls.Add(transparency_trackBar);
        transparency_groupBox.Controls.Add(transparency_numericUpDown);
        transparency_groupBox.Location = new Point(3, 154);
        transparency_groupBox.Name = "transparency_groupBox";
        transparency_groupBox.Size = new Size(356, 70);
        transparency_groupBox.TabIndex = 63;
        transparency_groupBox.TabStop = false;
        transparency_groupBox.Text = "Transparency";
        // 
        // transparencyMax_label
        // 
        transparencyMax_label.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        transparencyMax_label.Location = new Point(250, 46);
        transparencyMax_label.Name = "transparencyMax_label";
        transparencyMax_label.Size = new Size(93, 13);
        transparencyMax_label.TabIndex = 45;
        transparencyMax_label.Text = "Transparent";
        transparencyMax_label.TextAlign = ContentAlignment.TopRight;
        // 
        // transparencyMin_label
        // 
        transparencyMin_label.Location = new Point(69, 46);
        transparencyMin_label.Name = "transparencyMin_label";
        transparencyMin_label.Size = new Size(116, 13);
        transparencyMin_label.TabIndex = 44;
        transparencyMin_label.Text = "Opaque";
        // 
        // transparency_trackBar
        // 
        transparency_trackBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        transparency_trackBar.AutoSize = false;
        transparency_trackBar.Location = new Point(63, 19);
        transparency_trackBar.Maximum = 100;
        transparency_trackBar.Name = "transparency_trackBar";
        transparency_trackBar.Size = new Size(285, 24);
        transparency_trackBar.TabIndex = 43;
        transparency_trackBar.TickFrequency = 5;
        transparency_trackBar.TickStyle = TickStyle.None;
        // 
        // transparency_numericUpDown
        // 
        transparency_numericUpDown.Location = new Point(10, 21);
        transparency_numericUpDown.Name = "transparency_numericUpDown";
        transparency_numericUpDown.Size = new Size(47, 20);
        transparency_numericUpDown.TabIndex = 0;
        // 
        // transparentColorPickerButton
        // 
        transparentColorPickerButton.Appearance = Appearance.Button;
        transparentColorPickerButton.AutoCheck = false;
        transparentColorPickerButton.Image = Resources.ColorPicker;
        transparentColorPickerButton.Location = new Point(185, 67);
        transparentColorPickerButton.Name = "transparentColorPickerButton";
        transparentColorPickerButton.Size = new Size(26, 26);
        transparentColorPickerButton.TabIndex = 4;
        transparentColorPickerButton.UseVisualStyleBackColor = true;
        transparentColorPickerButton.Click += new EventHandler(transparentColorPickerButton_Click);
        // 
        // transparentColor_colorControl
        // 
        transparentColor_colorControl.BackgroundImage = Resources.TransparentBackground;
        transparentColor_colorControl.BorderStyle = CustomBorderStyle.Flat;
        transparentColor_colorControl.ForeColor = Color.Transparent;
        transparentColor_colorControl.Location = new Point(186, 38);
        transparentColor_colorControl.Name = "transparentColor_colorControl";
        transparentColor_colorControl.Size = new Size(23, 23);
        transparentColor_colorControl.TabIndex = 3;
        transparentColor_colorControl.Text = "Color";
        transparentColor_colorControl.ForeColorChanged += new EventHandler(transparentColor_colorControl_ForeColorChanged);
        // 
        // transparentColor_label
        // 
        transparentColor_label.Location = new Point(215, 38);
        transparentColor_label.Name = "transparentColor_label";
        transparentColor_label.Size = new Size(144, 23);
        transparentColor_label.TabIndex = 62;
        transparentColor_label.Text = "Transparent color";
        transparentColor_label.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // logo_borderPanel
        // 
        logo_borderPanel.Controls.Add(logo_pictureBox);
        logo_borderPanel.LineStyle = BorderPanel.BorderLineStyle.Shadow;
        logo_borderPanel.Location = new Point(100, 38);
        logo_borderPanel.Name = "logo_borderPanel";
        logo_borderPanel.Padding = new Padding(2, 2, 3, 3);
        logo_borderPanel.Size = new Size(80, 80);
        logo_borderPanel.TabIndex = 2;
        // 
        // logo_pictureBox
        // 
        logo_pictureBox.BackColor = Color.White;
        logo_pictureBox.BackgroundImage = Resources.TransparentBackground;
        logo_pictureBox.Dock = DockStyle.Fill;
        logo_pictureBox.Location = new Point(2, 2);
        logo_pictureBox.Name = "logo_pictureBox";
        logo_pictureBox.Size = new Size(75, 75);
        logo_pictureBox.TabIndex = 46;
        logo_pictureBox.TabStop = false;
        logo_pictureBox.MouseClick += new MouseEventHandler(logo_pictureBox_MouseClick);
        // 
        // scale_comboBox
        // 
        scale_comboBox.FormattingEnabled = true;
        scale_comboBox.Items.AddRange(new object[] {
            "10",
            "25",
            "50",
            "75",
            "100",
            "150",
            "200",
            "300"});
        scale_comboBox.Location = new Point(102, 128);
        scale_comboBox.Name = "scale_comboBox";
        scale_comboBox.Size = new Size(48, 21);
        scale_comboBox.TabIndex = 5;
        // 
        // scale_label
        // 
        scale_label.Location = new Point(3, 131);
        scale_label.Name = "scale_label";
        scale_label.Size = new Size(93, 13);
        scale_label.TabIndex = 55;
        scale_label.Text = "Scale";
        // 
        // percent_label
        // 
        percent_label.AutoSize = true;
        percent_label.Location = new Point(156, 131);
        percent_label.Name = "percent_label";
        percent_label.Size = new Size(15, 13);
        percent_label.TabIndex = 54;
        percent_label.Text = "%";
        // 
        // browse_button
        // 
        browse_button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        browse_button.DialogResult = DialogResult.None;
        browse_button.Location = new Point(335, 10);
        browse_button.Name = "browse_button";
        browse_button.Size = new Size(24, 23);
        browse_button.TabIndex = 1;
        browse_button.Text = "...";
        browse_button.UseVisualStyleBackColor = true;
        browse_button.Click += new EventHandler(ShowLoadImageDialog);
        // 
        // logoPath_textBox
        // 
        logoPath_textBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        logoPath_textBox.Location = new Point(100, 12);
        logoPath_textBox.Name = "logoPath_textBox";
        logoPath_textBox.Size = new Size(229, 20);
        logoPath_textBox.TabIndex = 0;
        // 
        // logoPath_label
        // 
        logoPath_label.Location = new Point(3, 15);
        logoPath_label.Name = "logoPath_label";
        logoPath_label.Size = new Size(91, 13);
        logoPath_label.TabIndex = 48;
        logoPath_label.Text = "Logo image";
        // 
        // text_tabPage
        // 
        text_tabPage.BackColor = SystemColors.Control;
        text_tabPage.Controls.Add(textPosition_label);
        text_tabPage.Controls.Add(textPosition_comboBox);
        text_tabPage.Controls.Add(editText_button);
        text_tabPage.Controls.Add(textTransparency_groupBox);
        text_tabPage.Controls.Add(textAlignment_label);
        text_tabPage.Controls.Add(textAlignment_comboBox);
        text_tabPage.Controls.Add(textColor_label);
        text_tabPage.Controls.Add(text_textBox);
        text_tabPage.Controls.Add(antialiasedText_checkBox);
        text_tabPage.Controls.Add(textFont_label);
        text_tabPage.Controls.Add(textColor_colorControl);
        text_tabPage.Controls.Add(textFont_fontControl);
        text_tabPage.Location = new Point(4, 22);
        text_tabPage.Name = "text_tabPage";
        text_tabPage.Size = new Size(364, 314);
        text_tabPage.TabIndex = 3;
        text_tabPage.Text = "Text";
        // 
        // textPosition_label
        // 
        textPosition_label.Location = new Point(6, 229);
        textPosition_label.Name = "textPosition_label";
        textPosition_label.Size = new Size(153, 30);
        textPosition_label.TabIndex = 59;
        textPosition_label.Text = "Text position relative to logo";
        textPosition_label.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // textPosition_comboBox
        // 
        textPosition_comboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        textPosition_comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        textPosition_comboBox.FormattingEnabled = true;
        textPosition_comboBox.Location = new Point(165, 235);
        textPosition_comboBox.Name = "textPosition_comboBox";
        textPosition_comboBox.Size = new Size(194, 21);
        textPosition_comboBox.TabIndex = 58;
        // 
        // editText_button
        // 
        editText_button.Location = new Point(3, 10);
        editText_button.Name = "editText_button";
        editText_button.Size = new Size(91, 23);
        editText_button.TabIndex = 0;
        editText_button.Text = "Text";
        editText_button.UseVisualStyleBackColor = true;
        editText_button.Click += new EventHandler(editText_button_Click);
        // 
        // textTransparency_groupBox
        // 
        textTransparency_groupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        textTransparency_groupBox.Controls.Add(textTransparencyMax_label);
        textTransparency_groupBox.Controls.Add(textTransparencyMin_label);
        textTransparency_groupBox.Controls.Add(textTransparency_trackBar);
        textTransparency_groupBox.Controls.Add(textTransparency_numericUpDown);
        textTransparency_groupBox.Location = new Point(3, 153);
        textTransparency_groupBox.Name = "textTransparency_groupBox";
        textTransparency_groupBox.Size = new Size(356, 70);
        textTransparency_groupBox.TabIndex = 38;
        textTransparency_groupBox.TabStop = false;
        textTransparency_groupBox.Text = "Transparency";
        // 
        // textTransparencyMax_label
        // 
        textTransparencyMax_label.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        textTransparencyMax_label.Location = new Point(231, 46);
        textTransparencyMax_label.Name = "textTransparencyMax_label";
        textTransparencyMax_label.Size = new Size(113, 13);
        textTransparencyMax_label.TabIndex = 45;
        textTransparencyMax_label.Text = "Transparent";
        textTransparencyMax_label.TextAlign = ContentAlignment.TopRight;
        // 
        // textTransparencyMin_label
        // 
        textTransparencyMin_label.Location = new Point(68, 46);
        textTransparencyMin_label.Name = "textTransparencyMin_label";
        textTransparencyMin_label.Size = new Size(112, 13);
        textTransparencyMin_label.TabIndex = 44;
        textTransparencyMin_label.Text = "Opaque";
        // 
        // textTransparency_trackBar
        // 
        textTransparency_trackBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        textTransparency_trackBar.AutoSize = false;
        textTransparency_trackBar.Location = new Point(63, 19);
        textTransparency_trackBar.Maximum = 100;
        textTransparency_trackBar.Name = "textTransparency_trackBar";
        textTransparency_trackBar.Size = new Size(285, 24);
        textTransparency_trackBar.TabIndex = 1;
        textTransparency_trackBar.TickFrequency = 5;
        textTransparency_trackBar.TickStyle = TickStyle.None;
        // 
        // textTransparency_numericUpDown
        // 
        textTransparency_numericUpDown.Location = new Point(10, 21);
        textTransparency_numericUpDown.Name = "textTransparency_numericUpDown";
        textTransparency_numericUpDown.Size = new Size(47, 20);
        textTransparency_numericUpDown.TabIndex = 0;
        // 
        // textAlignment_label
        // 
        textAlignment_label.Location = new Point(3, 124);
        textAlignment_label.Name = "textAlignment_label";
        textAlignment_label.Size = new Size(91, 23);
        textAlignment_label.TabIndex = 37;
        textAlignment_label.Text = "Alignment";
        textAlignment_label.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // textAlignment_comboBox
        // 
        textAlignment_comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        textAlignment_comboBox.FormattingEnabled = true;
        textAlignment_comboBox.Location = new Point(100, 126);
        textAlignment_comboBox.Name = "textAlignment_comboBox";
        textAlignment_comboBox.Size = new Size(118, 21);
        textAlignment_comboBox.TabIndex = 5;
        // 
        // textColor_label
        // 
        textColor_label.Location = new Point(3, 97);
        textColor_label.Name = "textColor_label";
        textColor_label.Size = new Size(91, 23);
        textColor_label.TabIndex = 33;
        textColor_label.Text = "Text color";
        textColor_label.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // text_textBox
        // 
        text_textBox.AcceptsReturn = true;
        text_textBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        text_textBox.Location = new Point(100, 10);
        text_textBox.Margin = new Padding(3, 10, 6, 3);
        text_textBox.Multiline = true;
        text_textBox.Name = "text_textBox";
        text_textBox.ScrollBars = ScrollBars.Vertical;
        text_textBox.Size = new Size(258, 52);
        text_textBox.TabIndex = 1;
        text_textBox.DoubleClick += new EventHandler(text_textBox_DoubleClick);
        // 
        // antialiasedText_checkBox
        // 
        antialiasedText_checkBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        antialiasedText_checkBox.CheckAlign = ContentAlignment.MiddleRight;
        antialiasedText_checkBox.Location = new Point(188, 101);
        antialiasedText_checkBox.Name = "antialiasedText_checkBox";
        antialiasedText_checkBox.Size = new Size(171, 17);
        antialiasedText_checkBox.TabIndex = 4;
        antialiasedText_checkBox.Text = "Antialiased text";
        antialiasedText_checkBox.TextAlign = ContentAlignment.MiddleRight;
        antialiasedText_checkBox.UseVisualStyleBackColor = true;
        // 
        // textFont_label
        // 
        textFont_label.Location = new Point(3, 68);
        textFont_label.Name = "textFont_label";
        textFont_label.Size = new Size(91, 23);
        textFont_label.TabIndex = 28;
        textFont_label.Text = "Font";
        textFont_label.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // textColor_colorControl
        // 
        textColor_colorControl.BorderStyle = CustomBorderStyle.Flat;
        textColor_colorControl.ForeColor = Color.White;
        textColor_colorControl.Location = new Point(100, 97);
        textColor_colorControl.Name = "textColor_colorControl";
        textColor_colorControl.Size = new Size(23, 23);
        textColor_colorControl.TabIndex = 3;
        textColor_colorControl.Text = "Color";
        // 
        // textFont_fontControl
        // 
        textFont_fontControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        textFont_fontControl.BackColor = Color.White;
        textFont_fontControl.BorderStyle = CustomBorderStyle.Flat;
        textFont_fontControl.Location = new Point(100, 68);
        textFont_fontControl.Margin = new Padding(3, 3, 6, 3);
        textFont_fontControl.Name = "textFont_fontControl";
        textFont_fontControl.Size = new Size(258, 23);
        textFont_fontControl.TabIndex = 2;
        // 
        // placement_tabPage
        // 
        placement_tabPage.BackColor = SystemColors.Control;
        placement_tabPage.Controls.Add(absolutePosition_groupBox);
        placement_tabPage.Controls.Add(aligment_groupBox);
        placement_tabPage.Controls.Add(margins_groupBox);
        placement_tabPage.Location = new Point(4, 22);
        placement_tabPage.Name = "placement_tabPage";
        placement_tabPage.Padding = new Padding(3);
        placement_tabPage.Size = new Size(364, 314);
        placement_tabPage.TabIndex = 2;
        placement_tabPage.Text = "Placement";
        // 
        // absolutePosition_groupBox
        // 
        absolutePosition_groupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        absolutePosition_groupBox.Controls.Add(pointPicker_control);
        absolutePosition_groupBox.Controls.Add(positionY_textBox);
        absolutePosition_groupBox.Controls.Add(point_y_label);
        absolutePosition_groupBox.Controls.Add(positionX_textBox);
        absolutePosition_groupBox.Controls.Add(point_x_label);
        absolutePosition_groupBox.Controls.Add(pointLocation_label);
        absolutePosition_groupBox.Controls.Add(coordinatesUnits_comboBox);
        absolutePosition_groupBox.Controls.Add(absolutePosition_checkBox);
        absolutePosition_groupBox.Location = new Point(6, 195);
        absolutePosition_groupBox.Name = "absolutePosition_groupBox";
        absolutePosition_groupBox.Size = new Size(352, 113);
        absolutePosition_groupBox.TabIndex = 5;
        absolutePosition_groupBox.TabStop = false;
        // 
        // pointPicker_control
        // 
        pointPicker_control.BorderStyle = BorderStyle.FixedSingle;
        pointPicker_control.Location = new Point(172, 19);
        pointPicker_control.MaximumSize = new Size(101, 76);
        pointPicker_control.MinimumSize = new Size(101, 76);
        pointPicker_control.Name = "pointPicker_control";
        pointPicker_control.Size = new Size(101, 76);
        pointPicker_control.TabIndex = 16;
        pointPicker_control.Units = AbsoluteCoordinateUnits.Points;
        pointPicker_control.WatermarkPosition = (PointF)resources.GetObject("pointPicker_control.WatermarkPosition");
        // 
        // positionY_textBox
        // 
        positionY_textBox.Location = new Point(70, 49);
        positionY_textBox.Name = "positionY_textBox";
        positionY_textBox.Size = new Size(42, 20);
        positionY_textBox.TabIndex = 2;
        // 
        // point_y_label
        // 
        point_y_label.ImageAlign = ContentAlignment.MiddleRight;
        point_y_label.Location = new Point(6, 52);
        point_y_label.Name = "point_y_label";
        point_y_label.Size = new Size(58, 13);
        point_y_label.TabIndex = 15;
        point_y_label.Text = "Y";
        // 
        // positionX_textBox
        // 
        positionX_textBox.Location = new Point(70, 23);
        positionX_textBox.Name = "positionX_textBox";
        positionX_textBox.Size = new Size(42, 20);
        positionX_textBox.TabIndex = 1;
        // 
        // point_x_label
        // 
        point_x_label.ImageAlign = ContentAlignment.MiddleRight;
        point_x_label.Location = new Point(6, 26);
        point_x_label.Name = "point_x_label";
        point_x_label.Size = new Size(58, 13);
        point_x_label.TabIndex = 13;
        point_x_label.Text = "X";
        // 
        // pointLocation_label
        // 
        pointLocation_label.ImageAlign = ContentAlignment.MiddleRight;
        pointLocation_label.Location = new Point(6, 77);
        pointLocation_label.Name = "pointLocation_label";
        pointLocation_label.Size = new Size(58, 13);
        pointLocation_label.TabIndex = 12;
        pointLocation_label.Text = "Units";
        // 
        // coordinatesUnits_comboBox
        // 
        coordinatesUnits_comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        coordinatesUnits_comboBox.FormattingEnabled = true;
        coordinatesUnits_comboBox.Location = new Point(70, 74);
        coordinatesUnits_comboBox.Name = "coordinatesUnits_comboBox";
        coordinatesUnits_comboBox.Size = new Size(90, 21);
        coordinatesUnits_comboBox.TabIndex = 3;
        // 
        // absolutePosition_checkBox
        // 
        absolutePosition_checkBox.AutoSize = true;
        absolutePosition_checkBox.BackColor = SystemColors.Control;
        absolutePosition_checkBox.Location = new Point(6, 0);
        absolutePosition_checkBox.Name = "absolutePosition_checkBox";
        absolutePosition_checkBox.Size = new Size(114, 17);
        absolutePosition_checkBox.TabIndex = 0;
        absolutePosition_checkBox.Text = "Absolute position";
        absolutePosition_checkBox.UseVisualStyleBackColor = false;
        // 
        // aligment_groupBox
        // 
        aligment_groupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        aligment_groupBox.Controls.Add(placementType_comboBox);
        aligment_groupBox.Controls.Add(placementType_picker);
        aligment_groupBox.Location = new Point(6, 6);
        aligment_groupBox.Name = "aligment_groupBox";
        aligment_groupBox.Size = new Size(352, 73);
        aligment_groupBox.TabIndex = 3;
        aligment_groupBox.TabStop = false;
        aligment_groupBox.Text = "Position";
        // 
        // placementType_comboBox
        // 
        placementType_comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        placementType_comboBox.FormattingEnabled = true;
        placementType_comboBox.Location = new Point(70, 32);
        placementType_comboBox.Name = "placementType_comboBox";
        placementType_comboBox.Size = new Size(168, 21);
        placementType_comboBox.TabIndex = 8;
        // 
        // placementType_picker
        // 
        placementType_picker.Location = new Point(9, 19);
        placementType_picker.Name = "placementType_picker";
        placementType_picker.Size = new Size(45, 45);
        placementType_picker.TabIndex = 7;
        // 
        // margins_groupBox
        // 
        margins_groupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        margins_groupBox.Controls.Add(margin_units_label);
        margins_groupBox.Controls.Add(margin_units_comboBox);
        margins_groupBox.Controls.Add(margin_right_numericUpDown);
        margins_groupBox.Controls.Add(margin_bottom_numericUpDown);
        margins_groupBox.Controls.Add(margin_top_numericUpDown);
        margins_groupBox.Controls.Add(margin_left_numericUpDown);
        margins_groupBox.Controls.Add(margin_bottom_label);
        margins_groupBox.Controls.Add(margin_right_label);
        margins_groupBox.Controls.Add(margin_left_label);
        margins_groupBox.Controls.Add(margin_top_label);
        margins_groupBox.Location = new Point(6, 85);
        margins_groupBox.Name = "margins_groupBox";
        margins_groupBox.Size = new Size(352, 104);
        margins_groupBox.TabIndex = 4;
        margins_groupBox.TabStop = false;
        margins_groupBox.Text = "Margins";
        // 
        // margin_units_label
        // 
        margin_units_label.Location = new Point(6, 22);
        margin_units_label.Name = "margin_units_label";
        margin_units_label.Size = new Size(58, 13);
        margin_units_label.TabIndex = 53;
        margin_units_label.Text = "Units";
        margin_units_label.TextAlign = ContentAlignment.TopRight;
        // 
        // margin_units_comboBox
        // 
        margin_units_comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        margin_units_comboBox.FormattingEnabled = true;
        margin_units_comboBox.Location = new Point(70, 19);
        margin_units_comboBox.Name = "margin_units_comboBox";
        margin_units_comboBox.Size = new Size(168, 21);
        margin_units_comboBox.TabIndex = 0;
        // 
        // margin_right_numericUpDown
        // 
        margin_right_numericUpDown.Location = new Point(70, 72);
        margin_right_numericUpDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
        margin_right_numericUpDown.Minimum = new decimal(new int[] { 10000, 0, 0, int.MinValue });
        margin_right_numericUpDown.Name = "margin_right_numericUpDown";
        margin_right_numericUpDown.Size = new Size(53, 20);
        margin_right_numericUpDown.TabIndex = 3;
        // 
        // margin_bottom_numericUpDown
        // 
        margin_bottom_numericUpDown.Location = new Point(185, 72);
        margin_bottom_numericUpDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
        margin_bottom_numericUpDown.Minimum = new decimal(new int[] { 10000, 0, 0, int.MinValue });
        margin_bottom_numericUpDown.Name = "margin_bottom_numericUpDown";
        margin_bottom_numericUpDown.Size = new Size(53, 20);
        margin_bottom_numericUpDown.TabIndex = 4;
        // 
        // margin_top_numericUpDown
        // 
        margin_top_numericUpDown.Location = new Point(185, 46);
        margin_top_numericUpDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
        margin_top_numericUpDown.Minimum = new decimal(new int[] { 10000, 0, 0, int.MinValue });
        margin_top_numericUpDown.Name = "margin_top_numericUpDown";
        margin_top_numericUpDown.Size = new Size(53, 20);
        margin_top_numericUpDown.TabIndex = 2;
        // 
        // margin_left_numericUpDown
        // 
        margin_left_numericUpDown.Location = new Point(70, 46);
        margin_left_numericUpDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
        margin_left_numericUpDown.Minimum = new decimal(new int[] { 10000, 0, 0, int.MinValue });
        margin_left_numericUpDown.Name = "margin_left_numericUpDown";
        margin_left_numericUpDown.Size = new Size(53, 20);
        margin_left_numericUpDown.TabIndex = 1;
        // 
        // margin_bottom_label
        // 
        margin_bottom_label.Location = new Point(129, 74);
        margin_bottom_label.Name = "margin_bottom_label";
        margin_bottom_label.Size = new Size(50, 13);
        margin_bottom_label.TabIndex = 47;
        margin_bottom_label.Text = "Bottom";
        margin_bottom_label.TextAlign = ContentAlignment.TopRight;
        // 
        // margin_right_label
        // 
        margin_right_label.Location = new Point(6, 74);
        margin_right_label.Name = "margin_right_label";
        margin_right_label.Size = new Size(58, 13);
        margin_right_label.TabIndex = 46;
        margin_right_label.Text = "Right";
        margin_right_label.TextAlign = ContentAlignment.TopRight;
        // 
        // margin_left_label
        // 
        margin_left_label.Location = new Point(6, 48);
        margin_left_label.Name = "margin_left_label";
        margin_left_label.Size = new Size(58, 13);
        margin_left_label.TabIndex = 44;
        margin_left_label.Text = "Left";
        margin_left_label.TextAlign = ContentAlignment.TopRight;
        // 
        // margin_top_label
        // 
        margin_top_label.Location = new Point(129, 48);
        margin_top_label.Name = "margin_top_label";
        margin_top_label.Size = new Size(50, 13);
        margin_top_label.TabIndex = 45;
        margin_top_label.Text = "Top";
        margin_top_label.TextAlign = ContentAlignment.TopRight;
        // 
        // buttons_panel
        // 
        buttons_panel.Controls.Add(apply_button);
        buttons_panel.Controls.Add(ok_button);
        buttons_panel.Dock = DockStyle.Bottom;
        buttons_panel.Location = new Point(6, 346);
        buttons_panel.Name = "buttons_panel";
        buttons_panel.Size = new Size(372, 35);
        buttons_panel.TabIndex = 1;
        // 
        // apply_button
        // 
        apply_button.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        apply_button.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
        apply_button.Image = Resources.ApplyIcon;
        apply_button.ImageAlign = ContentAlignment.MiddleRight;
        apply_button.Location = new Point(3, 9);
        apply_button.Name = "apply_button";
        apply_button.Size = new Size(190, 23);
        apply_button.TabIndex = 0;
        apply_button.Text = "Apply";
        apply_button.TextImageRelation = TextImageRelation.ImageBeforeText;
        apply_button.UseVisualStyleBackColor = true;
        apply_button.Click += new EventHandler(applyButton_Click);
        // 
        // ok_button
        // 
        ok_button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        ok_button.DialogResult = DialogResult.OK;
        ok_button.Location = new Point(297, 9);
        ok_button.Name = "ok_button";
        ok_button.Size = new Size(75, 23);
        ok_button.TabIndex = 1;
        ok_button.Text = "OK";
        ok_button.UseVisualStyleBackColor = true;
        // 
        // openFileDialog
        // 
        openFileDialog.Filter = "Image files|*.bmp;*.jpg;*.jpeg;*.png;*.gif;*.tif;*.tiff|All files|*.*";
        openFileDialog.SupportMultiDottedExtensions = true;
        openFileDialog.Title = "Select logo image";
        // 
        // WatermarkLogoForm
        // 
        AcceptButton = ok_button;
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = ok_button;
        ClientSize = new Size(384, 387);
        Controls.Add(tabControl);
        Controls.Add(buttons_panel);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "WatermarkLogoForm";
        Padding = new Padding(6);
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Logo with text";
        tabControl.ResumeLayout(false);
        logo_tabPage.ResumeLayout(false);
        logo_tabPage.PerformLayout();
        transparency_groupBox.ResumeLayout(false);
        ((ISupportInitialize)transparency_trackBar).EndInit();
        ((ISupportInitialize)transparency_numericUpDown).EndInit();
        logo_borderPanel.ResumeLayout(false);
        ((ISupportInitialize)logo_pictureBox).EndInit();
        text_tabPage.ResumeLayout(false);
        text_tabPage.PerformLayout();
        textTransparency_groupBox.ResumeLayout(false);
        ((ISupportInitialize)textTransparency_trackBar).EndInit();
        ((ISupportInitialize)textTransparency_numericUpDown).EndInit();
        placement_tabPage.ResumeLayout(false);
        absolutePosition_groupBox.ResumeLayout(false);
        absolutePosition_groupBox.PerformLayout();
        aligment_groupBox.ResumeLayout(false);
        margins_groupBox.ResumeLayout(false);
        ((ISupportInitialize)margin_right_numericUpDown).EndInit();
        ((ISupportInitialize)margin_bottom_numericUpDown).EndInit();
        ((ISupportInitialize)margin_top_numericUpDown).EndInit();
        ((ISupportInitialize)margin_left_numericUpDown).EndInit();
        buttons_panel.ResumeLayout(false);
        ResumeLayout(false);
    }
}
