/*
 * Edits the settings of one image-overlay watermark in a dialog. The constructor fills the combo
 * lists with translated labels and copies every value from the LogoImage into the controls. Only
 * after that does it attach the change handlers, so loading values writes nothing back. Each
 * handler writes its edited value into the image and mirrors it into the Config object, keeping
 * the two in step. Paired controls update each other: the trackbar and spin box, the placement
 * grid and combo, and the coordinate boxes and position editor. Equality checks or detached
 * handlers stop these updates from looping.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.IO;
using Bytescout.Watermarking;
using Bytescout.Watermarking.GUI;
using Bytescout.Watermarking.Presets;

class LogoWatermarkForm : Form
{
	/// <summary>
	/// The reference passed in is stored as is, so every edit changes the caller's object at once.
	/// Closing the dialog undoes nothing.
	/// </summary>
	private LogoImage image;
	/// <summary>
	/// Receives a copy of each value written into image, field by field, in the same handler that
	/// writes it.
	/// </summary>
	private Config cfg;

	/// <summary>
	/// True between a click on chkPickColor and the next click on the preview. It decides whether a
	/// left click on the preview picks a color or opens the file dialog.
	/// </summary>
	private bool colorpicker;

	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.TabControl tbsLogoWatermarkGeneral;
	private System.Windows.Forms.TabPage tbiGeneral;
	private System.Windows.Forms.TabPage tbiPosition;
	private BorderPanel panel1;
	private System.Windows.Forms.Button btnOK;
	private System.Windows.Forms.GroupBox gbOptions;
	private System.Windows.Forms.GroupBox gbImage;
	private System.Windows.Forms.NumericUpDown updTransparency;
	private Bytescout.Watermarking.GUI.PlacementControl LogoWatermarkPlacement;
	private System.Windows.Forms.ComboBox cmbWatermarkPlacement;
	private System.Windows.Forms.Button btnBrowse;
	private System.Windows.Forms.TextBox txtImage;
	private System.Windows.Forms.Label lblImage;
	private System.Windows.Forms.Label lblWatermarkScale;
	private System.Windows.Forms.Label lblWatermarkAngle;
	private System.Windows.Forms.OpenFileDialog openFileDialog;
	private System.Windows.Forms.ComboBox cmbWatermarkScale;
	private System.Windows.Forms.ComboBox cmbWatermarkAngle;
	private System.Windows.Forms.Button btnHelp;
	private System.Windows.Forms.Panel panel3;
	private System.Windows.Forms.PictureBox imgPreview;
	private System.Windows.Forms.GroupBox gbImageMargins;
	private System.Windows.Forms.CheckBox chkUseAbsolutePositioning;
	private MarginsEditor MarginEditor;
	private System.Windows.Forms.GroupBox grpPosMargins;
	private System.Windows.Forms.CheckBox chkPickColor;
	private ColorControl cclColorKey;
	private System.Windows.Forms.Label lblColorKey;
	private System.Windows.Forms.Label label3;
	private System.Windows.Forms.ComboBox cboMarginUnits;
	private System.Windows.Forms.NumericUpDown updMarginRight;
	private System.Windows.Forms.NumericUpDown updMarginBottom;
	private System.Windows.Forms.NumericUpDown updMarginTop;
	private System.Windows.Forms.NumericUpDown updMarginLeft;
	private System.Windows.Forms.Label label4;
	private System.Windows.Forms.Label label5;
	private System.Windows.Forms.Label label6;
	private System.Windows.Forms.Label label7;
	private System.Windows.Forms.TextBox txtAbsoluteY;
	private System.Windows.Forms.Label lblAbsoluteY;
	private System.Windows.Forms.TextBox txtAbsoluteX;
	private System.Windows.Forms.Label lblAbsoluteX;
	private System.Windows.Forms.Label lblAbsoluteUnits;
	private System.Windows.Forms.Label label10;
	private System.Windows.Forms.Label label11;
	private System.Windows.Forms.ComboBox cmbAbsoluteUnits;
	private System.Windows.Forms.Label label12;
	private System.Windows.Forms.Label label14;
	private System.Windows.Forms.TrackBar tkbTransparency;

	/// <summary>
	/// The order matters: controls must exist before they are filled, and values must be loaded
	/// before the handlers below are attached. Otherwise the loading assignments would run the
	/// handlers and write into image and cfg.
	/// </summary>
	public LogoWatermarkForm(LogoImage image, Config cfg)
	{
		this.image = image;
		this.cfg = cfg;

		InitializeComponent();

		Startup.Translator.LocalizeForm(this);

		// These nine entries must stay in the order of the WatermarkPlacement values.
		// SelectedIndex and the enum are cast to each other in both directions.
		this.cmbWatermarkPlacement.Items.Add(
			Startup.Translator.GetString("PlacementControl.TopLeft", "Top left"));
		this.cmbWatermarkPlacement.Items.Add(
			Startup.Translator.GetString("PlacementControl.TopCenter", "Top center"));
		this.cmbWatermarkPlacement.Items.Add(
			Startup.Translator.GetString("PlacementControl.TopRight", "Top right"));
		this.cmbWatermarkPlacement.Items.Add(
			Startup.Translator.GetString("PlacementControl.MiddleLeft", "Middle left"));
		this.cmbWatermarkPlacement.Items.Add(
			Startup.Translator.GetString("PlacementControl.MiddleCenter", "Middle center"));
		this.cmbWatermarkPlacement.Items.Add(
			Startup.Translator.GetString("PlacementControl.MiddleRight", "Middle right"));
		this.cmbWatermarkPlacement.Items.Add(
			Startup.Translator.GetString("PlacementControl.BottomLeft", "Bottom left"));
		this.cmbWatermarkPlacement.Items.Add(
			Startup.Translator.GetString("PlacementControl.BottomCenter", "Bottom center"));
		this.cmbWatermarkPlacement.Items.Add(
			Startup.Translator.GetString("PlacementControl.BottomRight", "Bottom right"));

		// Index 0 is Pixels and index 1 is Inches. The casts from Margins.Units and
		// AbsoluteCoordinateUnits to SelectedIndex rely on this order.
		this.cboMarginUnits.Items.Add(Startup.Translator.GetString("Pixels", "Pixels"));
		this.cboMarginUnits.Items.Add(Startup.Translator.GetString("Inches", "Inches"));

		this.cmbAbsoluteUnits.Items.Add(Startup.Translator.GetString("Pixels", "Pixels"));
		this.cmbAbsoluteUnits.Items.Add(Startup.Translator.GetString("Inches", "Inches"));

		this.txtImage.Text = image.ImageFile;
		this.cmbWatermarkAngle.Text = image.Angle.ToString();
		// Scale is a factor shown as whole percent and truncated, so 0.755 appears as "75".
		this.cmbWatermarkScale.Text = ((int)(image.Scale*100)).ToString();
		// Both controls accept 0 to 100, the NumericUpDown default and the trackbar Maximum. A
		// stored transparency outside that range throws here.
		this.updTransparency.Value = image.Transparency;
		this.tkbTransparency.Value = image.Transparency;

		this.LogoWatermarkPlacement.Placement = image.Placement;
		this.cmbWatermarkPlacement.SelectedIndex = (int)image.Placement;

		this.cboMarginUnits.SelectedIndex = (int)image.Margins.Units;
		this.updMarginLeft.Value = image.Margins.Left;
		this.updMarginTop.Value = image.Margins.Top;
		this.updMarginRight.Value = image.Margins.Right;
		this.updMarginBottom.Value = image.Margins.Bottom;

		this.cclColorKey.ForeColor = this.image.TransparentColor;

		// The checkbox handler is not attached yet, so its enable logic is repeated by hand here
		// and below.
		this.grpPosMargins.Enabled = !image.UseAbsolutePositioning;
		this.gbImage.Enabled = !image.UseAbsolutePositioning;

		this.chkUseAbsolutePositioning.Checked = image.UseAbsolutePositioning;

		this.cmbAbsoluteUnits.SelectedIndex = (int)image.AbsoluteCoordinateUnits;
		this.cmbAbsoluteUnits.Enabled = image.UseAbsolutePositioning;
		// The coordinates are truncated to whole numbers at load. The handlers later show them
		// with one decimal.
		this.txtAbsoluteX.Text = ((int)image.AbsoluteX).ToString();
		this.txtAbsoluteX.Enabled = image.UseAbsolutePositioning;
		this.txtAbsoluteY.Text = ((int)image.AbsoluteY).ToString();
		this.txtAbsoluteY.Enabled = image.UseAbsolutePositioning;
		this.lblAbsoluteX.Enabled = image.UseAbsolutePositioning;
		this.lblAbsoluteY.Enabled = image.UseAbsolutePositioning;
		this.lblAbsoluteUnits.Enabled = image.UseAbsolutePositioning;
		this.MarginEditor.Units = image.AbsoluteCoordinateUnits;
		this.MarginEditor.WatermarkPosition = new System.Drawing.PointF(image.AbsoluteX, image.AbsoluteY);

		this.MarginEditor.Enabled = image.UseAbsolutePositioning;

		// Handlers are attached only now. Filling the controls above therefore does not echo
		// values back into image and cfg.
		this.cmbWatermarkAngle.TextChanged += new EventHandler(cmbWatermarkAngle_TextChanged);
		this.cmbWatermarkScale.TextChanged += new EventHandler(cmbWatermarkScale_TextChanged);
		this.updTransparency.ValueChanged += new EventHandler(updTransparency_ValueChanged);
		this.tkbTransparency.ValueChanged += new EventHandler(tkbTransparency_ValueChanged);
		this.LogoWatermarkPlacement.PlacementChanged += new EventHandler(LogoWatermarkPlacement_PlacementChanged);
		this.cmbWatermarkPlacement.SelectedIndexChanged += new EventHandler(cmbWatermarkPlacement_SelectedIndexChanged);

		this.cboMarginUnits.SelectedIndexChanged += new EventHandler(cboMarginUnits_SelectedIndexChanged);
		this.updMarginLeft.ValueChanged += new EventHandler(updMarginLeft_ValueChanged);
		this.updMarginTop.ValueChanged += new EventHandler(updMarginTop_ValueChanged);
		this.updMarginRight.ValueChanged += new EventHandler(updMarginRight_ValueChanged);
		this.updMarginBottom.ValueChanged += new EventHandler(updMarginBottom_ValueChanged);

		this.chkUseAbsolutePositioning.CheckedChanged += new EventHandler(chkUseAbsolutePositioning_CheckedChanged);

		this.cmbAbsoluteUnits.SelectedIndexChanged += new EventHandler(cmbAbsoluteUnits_SelectedIndexChanged);
		this.txtAbsoluteX.TextChanged += new EventHandler(txtAbsoluteX_TextChanged);
		this.txtAbsoluteY.TextChanged += new EventHandler(txtAbsoluteY_TextChanged);

		this.MarginEditor.PositionChanged += new EventHandler(MarginEditor_PositionChanged);

		this.cclColorKey.ForeColorChanged += new EventHandler(cclControlKey_ForeColorChanged);

		this.ShowImage();
	}

	/// <summary>
	/// Angle is reset to 0 first, so any text int.Parse rejects leaves 0. This covers an empty box,
	/// "45.5" or letters. The combo is editable, so free text reaches this handler on every
	/// keystroke.
	/// </summary>
	private void cmbWatermarkAngle_TextChanged(object sender, EventArgs e)
	{
		image.Angle = 0;
		try
		{
			image.Angle = int.Parse(this.cmbWatermarkAngle.Text);
		}
		catch {}
		this.cfg.ImageRotation = image.Angle;
	}

	/// <summary>
	/// Typing "150" gives 1.5. Text that cannot be parsed leaves the factor at 1, which is 100
	/// percent.
	/// </summary>
	private void cmbWatermarkScale_TextChanged(object sender, EventArgs e)
	{
		image.Scale = 1;
		try
		{
			image.Scale = (int.Parse(this.cmbWatermarkScale.Text))/100.0F;
		}
		catch {}
		this.cfg.ImageScale = image.Scale;
	}

	/// <summary>
	/// The inequality check ends the echo. Setting the trackbar raises its ValueChanged, which then
	/// finds equal values and does nothing.
	/// </summary>
	private void updTransparency_ValueChanged(object sender, EventArgs e)
	{
		if (image.Transparency!=(int)this.updTransparency.Value)
		{
			image.Transparency = (int)updTransparency.Value;
			this.tkbTransparency.Value = image.Transparency;

			this.cfg.Transparency = image.Transparency;
		}
	}

	/// <summary>
	/// Mirror of updTransparency_ValueChanged. The check stops the spin box's echo from writing
	/// back here.
	/// </summary>
	private void tkbTransparency_ValueChanged(object sender, EventArgs e)
	{
		if (image.Transparency!=this.tkbTransparency.Value)
		{
			image.Transparency = this.tkbTransparency.Value;
			updTransparency.Value = image.Transparency;

			this.cfg.Transparency = image.Transparency;
		}
	}

	/// <summary>
	/// Keeps the grid control and the combo in step. The equality test stops the combo's
	/// SelectedIndexChanged from coming back into this handler.
	/// </summary>
	private void LogoWatermarkPlacement_PlacementChanged(object sender, EventArgs e)
	{
		if (image.Placement!=LogoWatermarkPlacement.Placement)
		{
			image.Placement = LogoWatermarkPlacement.Placement;
			this.cmbWatermarkPlacement.SelectedIndex = (int)image.Placement;

			this.cfg.Placement = image.Placement;
		}
	}

	private void cmbWatermarkPlacement_SelectedIndexChanged(object sender, EventArgs e)
	{
		if (image.Placement!=(WatermarkPlacement)this.cmbWatermarkPlacement.SelectedIndex)
		{
			image.Placement = (WatermarkPlacement)this.cmbWatermarkPlacement.SelectedIndex;
			this.LogoWatermarkPlacement.Placement = image.Placement;

			this.cfg.Placement = image.Placement;
		}
	}

	/// <summary>
	/// Only the unit is changed. The margin numbers stay as entered, so 10 pixels becomes 10
	/// inches.
	/// </summary>
	private void cboMarginUnits_SelectedIndexChanged(object sender, EventArgs e)
	{
		if (this.image.Margins.Units!=(WatermarkMarginUnits)this.cboMarginUnits.SelectedIndex)
		{
			this.image.Margins.Units = (WatermarkMarginUnits)cboMarginUnits.SelectedIndex;

			this.cfg.MarginUnits = image.Margins.Units;
		}
	}

	/// <summary>
	/// The four margin handlers need no guard because no other control mirrors them. The spin boxes
	/// limit values to -10000 through 10000.
	/// </summary>
	private void updMarginLeft_ValueChanged(object sender, EventArgs e)
	{
		this.image.Margins.Left = (int)updMarginLeft.Value;

		this.cfg.LeftMargin = image.Margins.Left;
	}

	private void updMarginTop_ValueChanged(object sender, EventArgs e)
	{
		this.image.Margins.Top = (int)updMarginTop.Value;

		this.cfg.TopMargin = image.Margins.Top;
	}

	private void updMarginRight_ValueChanged(object sender, EventArgs e)
	{
		this.image.Margins.Right = (int)updMarginRight.Value;
		
		this.cfg.RightMargin = image.Margins.Right;
	}

	private void updMarginBottom_ValueChanged(object sender, EventArgs e)
	{
		this.image.Margins.Bottom = (int)updMarginBottom.Value;
		
		this.cfg.BottomMargin = image.Margins.Bottom;
	}

	/// <summary>
	/// Switches between the placement and margin controls and the absolute-position controls.
	/// Exactly one of the two sets is enabled.
	/// </summary>
	private void chkUseAbsolutePositioning_CheckedChanged(object sender, EventArgs e)
	{
		this.image.UseAbsolutePositioning = this.chkUseAbsolutePositioning.Checked;

		this.cfg.UseAbsolutePositioning = this.image.UseAbsolutePositioning;

		this.gbImage.Enabled = !this.image.UseAbsolutePositioning;
		this.grpPosMargins.Enabled = !this.image.UseAbsolutePositioning;

		this.cmbAbsoluteUnits.Enabled = this.image.UseAbsolutePositioning;
		this.txtAbsoluteX.Enabled = this.image.UseAbsolutePositioning;
		this.txtAbsoluteY.Enabled = this.image.UseAbsolutePositioning;
		this.lblAbsoluteX.Enabled = this.image.UseAbsolutePositioning;
		this.lblAbsoluteY.Enabled = this.image.UseAbsolutePositioning;
		this.lblAbsoluteUnits.Enabled = this.image.UseAbsolutePositioning;
			
		this.MarginEditor.Enabled = this.image.UseAbsolutePositioning;
	}

	/// <summary>
	/// After MarginEditor.Units is set, the position is read back from the editor. It is then
	/// written to image, cfg and both text boxes with one decimal.
	/// </summary>
	private void cmbAbsoluteUnits_SelectedIndexChanged(object sender, EventArgs e)
	{
		this.image.AbsoluteCoordinateUnits = (AbsoluteCoordinateUnits)this.cmbAbsoluteUnits.SelectedIndex;

		this.cfg.AbsoluteCoordinateUnits = this.image.AbsoluteCoordinateUnits;

		this.MarginEditor.Units = this.image.AbsoluteCoordinateUnits;

		// The text handlers are detached so the text written below is not parsed again and pushed
		// back into the editor. Removing with a new delegate works because delegates compare equal
		// by target and method.
		this.txtAbsoluteX.TextChanged -= new EventHandler(txtAbsoluteX_TextChanged);
		this.txtAbsoluteY.TextChanged -= new EventHandler(txtAbsoluteY_TextChanged);
		{
			this.image.AbsoluteX = this.MarginEditor.WatermarkPosition.X;
			this.cfg.AbsoluteX = this.image.AbsoluteX;
			this.txtAbsoluteX.Text = this.image.AbsoluteX.ToString("f1");

			this.image.AbsoluteY = this.MarginEditor.WatermarkPosition.Y;
		}
		this.cfg.AbsoluteY = this.image.AbsoluteY;
		this.txtAbsoluteY.Text = this.image.AbsoluteY.ToString("f1");
		this.txtAbsoluteX.TextChanged += new EventHandler(txtAbsoluteX_TextChanged);
		this.txtAbsoluteY.TextChanged += new EventHandler(txtAbsoluteY_TextChanged);
	}

	/// <summary>
	/// TryParse sets x to 0 when parsing fails, so an empty or invalid box moves the watermark to X
	/// 0. The current culture decides the decimal separator.
	/// </summary>
	private void txtAbsoluteX_TextChanged(object sender, EventArgs e)
	{
		float x;
		float.TryParse(this.txtAbsoluteX.Text, out x);
		this.image.AbsoluteX = x;
		this.cfg.AbsoluteX = this.image.AbsoluteX;
		this.MarginEditor.WatermarkPosition = new System.Drawing.PointF(this.image.AbsoluteX, this.image.AbsoluteY);
	}

	/// <summary>
	/// Same as txtAbsoluteX_TextChanged for Y. The X already stored in image is kept.
	/// </summary>
	private void txtAbsoluteY_TextChanged(object sender, EventArgs e)
	{
		float y;
		float.TryParse(this.txtAbsoluteY.Text, out y);
		this.image.AbsoluteY = y;
		this.cfg.AbsoluteY = this.image.AbsoluteY;
		this.MarginEditor.WatermarkPosition = new System.Drawing.PointF(this.image.AbsoluteX, this.image.AbsoluteY);
	}

	/// <summary>
	/// Raised when the position is dragged in the editor. A value such as 12.34 is shown as "12.3".
	/// If the handlers were left attached, that text would be parsed back as 12.3 and pushed into
	/// the editor.
	/// </summary>
	private void MarginEditor_PositionChanged(object sender, EventArgs e)
	{
		this.txtAbsoluteX.TextChanged -= new EventHandler(txtAbsoluteX_TextChanged);
		this.txtAbsoluteY.TextChanged -= new EventHandler(txtAbsoluteY_TextChanged);
		{
			this.image.AbsoluteX = this.MarginEditor.WatermarkPosition.X;

			this.cfg.AbsoluteX = this.image.AbsoluteX;
			this.txtAbsoluteX.Text = this.image.AbsoluteX.ToString("f1");

			this.image.AbsoluteY = this.MarginEditor.WatermarkPosition.Y;
		}
		this.cfg.AbsoluteY = this.image.AbsoluteY;
		this.txtAbsoluteY.Text = this.image.AbsoluteY.ToString("f1");
		this.txtAbsoluteX.TextChanged += new EventHandler(txtAbsoluteX_TextChanged);
		this.txtAbsoluteY.TextChanged += new EventHandler(txtAbsoluteY_TextChanged);
	}

	/// <summary>
	/// Nothing changes if the dialog is cancelled. On OK the chosen folder is saved as
	/// LastUsedFolder3 before the file path is stored and the preview redrawn.
	/// </summary>
	private void btnBrowse_Click(object sender, EventArgs e)
	{
		if (this.openFileDialog.ShowDialog()==DialogResult.OK)
		{
			this.cfg.LastUsedFolder3 = Path.GetDirectoryName(openFileDialog.FileName);

			image.ImageFile = openFileDialog.FileName;
			this.txtImage.Text = image.ImageFile;

			this.cfg.ImageFile = image.ImageFile;

			this.ShowImage();
		}
	}

	/// <summary>
	/// Scales the image to fit the preview and keeps its aspect ratio. The longer side fills the
	/// preview and integer division shortens the other. In a 75x75 box, a 200x100 image gives 75x37
	/// and a 100x200 image gives 37x75. A null Image leaves the old preview in place.
	/// </summary>
	private void ShowImage()
	{
		try
		{
			if (image.Image!=null)
			{
				int width = 0, height = 0;
				if (image.Image.Width<image.Image.Height)
				{
					width = this.imgPreview.Width*image.Image.Width/image.Image.Height;
					height = this.imgPreview.Height;
				}
				else
				{
					width = this.imgPreview.Width;
					height = image.Image.Width<image.Image.Height ? this.imgPreview.Height : this.imgPreview.Height*image.Image.Height/image.Image.Width;
				}
				// Very thin images can give a zero size. For example, 1x200 in a 75-pixel box
				// gives width 75*1/200 = 0. Bitmap then throws, and the catch shows the message
				// and clears the preview.
				Image img = new Bitmap(width, height);
				Graphics g = Graphics.FromImage(img);
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.PixelOffsetMode = PixelOffsetMode.HighQuality;
				g.DrawImage(image.Image, new Rectangle(0, 0, width, height), new Rectangle(0, 0, image.Image.Width, image.Image.Height), GraphicsUnit.Pixel);
				g.Dispose();
				// CenterImage places the smaller scaled bitmap in the middle of the preview.
				imgPreview.SizeMode = PictureBoxSizeMode.CenterImage;
				imgPreview.Image = img;
			}
		}
		catch (Exception err)
		{
			// Any failure while reading or scaling the image ends here. This includes a file that
			// cannot be loaded.
			MessageBox.Show(err.Message, "Error");
			this.imgPreview.Image = null;
		}
	}

	private void btnHelp_Click(object sender, EventArgs e)
	{
		// The help button only raises Startup.PreviewHandler when one is set. Otherwise, clicking it
		// does nothing.
		if (Startup.PreviewHandler!=null) Startup.PreviewHandler(this, EventArgs.Empty);
	}

	/// <summary>
	/// Selects tab index 1, which is tbiPosition in the order the designer adds the tabs.
	/// </summary>
	public void ShowAppearanceTab()
	{
		this.tbsLogoWatermarkGeneral.SelectedIndex = 1;
	}

	/// <summary>
	/// A right click always cancels picking mode. A left click picks a color while the mode is on,
	/// and otherwise works as the browse button.
	/// </summary>
	private void imgPreview_MouseClick(object sender, MouseEventArgs e)
	{
		if (e.Button==System.Windows.Forms.MouseButtons.Right)
		{
			this.chkPickColor.Capture = false;
			this.chkPickColor.Checked = false;
			this.Cursor = Cursors.Default;

			this.colorpicker = false;
		}
		else if (this.colorpicker)
		{
			this.PickColor();
		}
		else
		{
			this.btnBrowse_Click(this, EventArgs.Empty);
		}
	}


	/// <summary>
	/// chkPickColor has AutoCheck off, so its checked state is set only here and when the mode
	/// ends. The crosshair cursor marks that the next preview click picks a color.
	/// </summary>
	private void chkPickColor_Click(object sender, EventArgs e)
	{
		this.chkPickColor.Capture = true;
		this.chkPickColor.Checked = true;
		this.Cursor = Cursors.Cross;

		this.colorpicker = true;
	}

	/// <summary>
	/// The mode is cleared first, then the single screen pixel under the mouse is copied into a 1x1
	/// bitmap. Setting ForeColor raises ForeColorChanged, which stores the color in image and cfg.
	/// </summary>
	private void PickColor()
	{
        this.chkPickColor.Capture = false;
        this.chkPickColor.Checked = false;
		this.Cursor = Cursors.Default;

		this.colorpicker = false;

		Bitmap bmp = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
		Graphics g = Graphics.FromImage(bmp);
		g.CopyFromScreen(System.Windows.Forms.Control.MousePosition.X, System.Windows.Forms.Control.MousePosition.Y, 0, 0, new Size(1, 1));
		this.cclColorKey.ForeColor = bmp.GetPixel(0, 0);
		g.Dispose();
		bmp.Dispose();
	}

	/// <summary>
	/// The only place the transparent color reaches image and cfg. The color reaches ForeColor
	/// either from a screen pick or from the control itself.
	/// </summary>
	private void cclControlKey_ForeColorChanged(object sender, EventArgs e)
	{
		this.image.TransparentColor = this.cclColorKey.ForeColor;

		this.cfg.TransparentColor = this.image.TransparentColor;
	}

	#region Designer...
	/// <summary>
	/// Releases the designer components container, if it exists, before the base form cleans up its
	/// controls.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if(components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}

	#region Windows Form Designer generated code
	/// <summary>
	/// Builds the layout only. Value-change handlers are attached in the constructor. btnOK is both
	/// AcceptButton and CancelButton with DialogResult OK, so Enter, Escape and Close all end the
	/// dialog the same way. The angle and scale combos are editable; the other combos are drop-down
	/// lists.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogoWatermarkForm));
		this.tbsLogoWatermarkGeneral = new System.Windows.Forms.TabControl();
		this.tbiGeneral = new System.Windows.Forms.TabPage();
		this.chkPickColor = new System.Windows.Forms.CheckBox();
		this.cclColorKey = new Bytescout.Watermarking.GUI.ColorControl();
		this.lblColorKey = new System.Windows.Forms.Label();
		this.panel1 = new BorderPanel();
		this.imgPreview = new System.Windows.Forms.PictureBox();
		this.cmbWatermarkScale = new System.Windows.Forms.ComboBox();
		this.cmbWatermarkAngle = new System.Windows.Forms.ComboBox();
		this.label14 = new System.Windows.Forms.Label();
		this.label12 = new System.Windows.Forms.Label();
		this.lblWatermarkScale = new System.Windows.Forms.Label();
		this.lblWatermarkAngle = new System.Windows.Forms.Label();
		this.btnBrowse = new System.Windows.Forms.Button();
		this.gbOptions = new System.Windows.Forms.GroupBox();
		this.label11 = new System.Windows.Forms.Label();
		this.label10 = new System.Windows.Forms.Label();
		this.tkbTransparency = new System.Windows.Forms.TrackBar();
		this.updTransparency = new System.Windows.Forms.NumericUpDown();
		this.txtImage = new System.Windows.Forms.TextBox();
		this.lblImage = new System.Windows.Forms.Label();
		this.tbiPosition = new System.Windows.Forms.TabPage();
		this.grpPosMargins = new System.Windows.Forms.GroupBox();
		this.label3 = new System.Windows.Forms.Label();
		this.cboMarginUnits = new System.Windows.Forms.ComboBox();
		this.updMarginRight = new System.Windows.Forms.NumericUpDown();
		this.updMarginBottom = new System.Windows.Forms.NumericUpDown();
		this.updMarginTop = new System.Windows.Forms.NumericUpDown();
		this.updMarginLeft = new System.Windows.Forms.NumericUpDown();
		this.label4 = new System.Windows.Forms.Label();
		this.label5 = new System.Windows.Forms.Label();
		this.label6 = new System.Windows.Forms.Label();
		this.label7 = new System.Windows.Forms.Label();
		this.gbImageMargins = new System.Windows.Forms.GroupBox();
		this.txtAbsoluteY = new System.Windows.Forms.TextBox();
		this.lblAbsoluteY = new System.Windows.Forms.Label();
		this.txtAbsoluteX = new System.Windows.Forms.TextBox();
		this.lblAbsoluteX = new System.Windows.Forms.Label();
		this.lblAbsoluteUnits = new System.Windows.Forms.Label();
		this.cmbAbsoluteUnits = new System.Windows.Forms.ComboBox();
		this.MarginEditor = new Bytescout.Watermarking.GUI.MarginsEditor();
		this.chkUseAbsolutePositioning = new System.Windows.Forms.CheckBox();
		this.gbImage = new System.Windows.Forms.GroupBox();
		this.LogoWatermarkPlacement = new Bytescout.Watermarking.GUI.PlacementControl();
		this.cmbWatermarkPlacement = new System.Windows.Forms.ComboBox();
		this.panel3 = new System.Windows.Forms.Panel();
		this.btnHelp = new System.Windows.Forms.Button();
		this.btnOK = new System.Windows.Forms.Button();
		this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
		this.tbsLogoWatermarkGeneral.SuspendLayout();
		this.tbiGeneral.SuspendLayout();
		this.panel1.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.imgPreview)).BeginInit();
		this.gbOptions.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.tkbTransparency)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.updTransparency)).BeginInit();
		this.tbiPosition.SuspendLayout();
		this.grpPosMargins.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.updMarginRight)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.updMarginBottom)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.updMarginTop)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.updMarginLeft)).BeginInit();
		this.gbImageMargins.SuspendLayout();
		this.gbImage.SuspendLayout();
		this.panel3.SuspendLayout();
		this.SuspendLayout();
		// 
		// tbsLogoWatermarkGeneral
		// 
		this.tbsLogoWatermarkGeneral.Controls.Add(this.tbiGeneral);
		this.tbsLogoWatermarkGeneral.Controls.Add(this.tbiPosition);
		this.tbsLogoWatermarkGeneral.Dock = System.Windows.Forms.DockStyle.Fill;
		this.tbsLogoWatermarkGeneral.Location = new System.Drawing.Point(6, 6);
		this.tbsLogoWatermarkGeneral.Name = "tbsLogoWatermarkGeneral";
		this.tbsLogoWatermarkGeneral.SelectedIndex = 0;
		this.tbsLogoWatermarkGeneral.Size = new System.Drawing.Size(372, 340);
		this.tbsLogoWatermarkGeneral.TabIndex = 0;
		// 
		// tbiGeneral
		// 
		this.tbiGeneral.BackColor = System.Drawing.SystemColors.Control;
		this.tbiGeneral.Controls.Add(this.chkPickColor);
		this.tbiGeneral.Controls.Add(this.cclColorKey);
		this.tbiGeneral.Controls.Add(this.lblColorKey);
		this.tbiGeneral.Controls.Add(this.panel1);
		this.tbiGeneral.Controls.Add(this.cmbWatermarkScale);
		this.tbiGeneral.Controls.Add(this.cmbWatermarkAngle);
		this.tbiGeneral.Controls.Add(this.label14);
		this.tbiGeneral.Controls.Add(this.label12);
		this.tbiGeneral.Controls.Add(this.lblWatermarkScale);
		this.tbiGeneral.Controls.Add(this.lblWatermarkAngle);
		this.tbiGeneral.Controls.Add(this.btnBrowse);
		this.tbiGeneral.Controls.Add(this.gbOptions);
		this.tbiGeneral.Controls.Add(this.txtImage);
		this.tbiGeneral.Controls.Add(this.lblImage);
		this.tbiGeneral.Location = new System.Drawing.Point(4, 22);
		this.tbiGeneral.Name = "tbiGeneral";
		this.tbiGeneral.Size = new System.Drawing.Size(364, 314);
		this.tbiGeneral.TabIndex = 0;
		this.tbiGeneral.Text = "General";
		// 
		// chkPickColor
		// 
		this.chkPickColor.Appearance = System.Windows.Forms.Appearance.Button;
		this.chkPickColor.AutoCheck = false;
		this.chkPickColor.Image = global::Bytescout.Watermarking.GUI.Properties.Resources.ColorPicker;
		this.chkPickColor.Location = new System.Drawing.Point(185, 67);
		this.chkPickColor.Name = "chkPickColor";
		this.chkPickColor.Size = new System.Drawing.Size(26, 26);
		this.chkPickColor.TabIndex = 4;
		this.chkPickColor.UseVisualStyleBackColor = true;
		this.chkPickColor.Click += new System.EventHandler(this.chkPickColor_Click);
		// 
		// cclColorKey
		// 
		this.cclColorKey.BackgroundImage = global::Bytescout.Watermarking.GUI.Properties.Resources.TransparentBackground;
		this.cclColorKey.BorderStyle = Bytescout.Watermarking.GUI.CustomBorderStyle.Flat;
		this.cclColorKey.ForeColor = System.Drawing.Color.Transparent;
		this.cclColorKey.Location = new System.Drawing.Point(186, 38);
		this.cclColorKey.Name = "cclColorKey";
		this.cclColorKey.Size = new System.Drawing.Size(23, 23);
		this.cclColorKey.TabIndex = 3;
		this.cclColorKey.Text = "colorControl1";
		this.cclColorKey.ForeColorChanged += new System.EventHandler(this.cclControlKey_ForeColorChanged);
		// 
		// lblColorKey
		// 
		this.lblColorKey.Location = new System.Drawing.Point(215, 38);
		this.lblColorKey.Name = "lblColorKey";
		this.lblColorKey.Size = new System.Drawing.Size(144, 23);
		this.lblColorKey.TabIndex = 59;
		this.lblColorKey.Text = "Transparent color";
		this.lblColorKey.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// panel1
		// 
		this.panel1.Controls.Add(this.imgPreview);
		this.panel1.LineStyle = BorderPanel.BorderLineStyle.Sunken;
		this.panel1.Location = new System.Drawing.Point(100, 38);
		this.panel1.Name = "panel1";
		this.panel1.Padding = new System.Windows.Forms.Padding(2, 2, 3, 3);
		this.panel1.Size = new System.Drawing.Size(80, 80);
		this.panel1.TabIndex = 2;
		// 
		// imgPreview
		// 
		this.imgPreview.BackColor = System.Drawing.Color.White;
		this.imgPreview.BackgroundImage = global::Bytescout.Watermarking.GUI.Properties.Resources.TransparentBackground;
		this.imgPreview.Dock = System.Windows.Forms.DockStyle.Fill;
		this.imgPreview.Location = new System.Drawing.Point(2, 2);
		this.imgPreview.Name = "imgPreview";
		this.imgPreview.Size = new System.Drawing.Size(75, 75);
		this.imgPreview.TabIndex = 46;
		this.imgPreview.TabStop = false;
		this.imgPreview.MouseClick += new System.Windows.Forms.MouseEventHandler(this.imgPreview_MouseClick);
		// 
		// cmbWatermarkScale
		// 
		this.cmbWatermarkScale.FormattingEnabled = true;
		this.cmbWatermarkScale.Items.AddRange(new object[] {
        "10",
        "20",
        "50",
        "75",
        "100",
        "125",
        "150",
        "200"});
		this.cmbWatermarkScale.Location = new System.Drawing.Point(100, 154);
		this.cmbWatermarkScale.Name = "cmbWatermarkScale";
		this.cmbWatermarkScale.Size = new System.Drawing.Size(48, 21);
		this.cmbWatermarkScale.TabIndex = 6;
		// 
		// cmbWatermarkAngle
		// 
		this.cmbWatermarkAngle.FormattingEnabled = true;
		this.cmbWatermarkAngle.Items.AddRange(new object[] {
        "-120",
        "-90",
        "-60",
        "-45",
        "0",
        "45",
        "60",
        "90"});
		this.cmbWatermarkAngle.Location = new System.Drawing.Point(100, 127);
		this.cmbWatermarkAngle.Name = "cmbWatermarkAngle";
		this.cmbWatermarkAngle.Size = new System.Drawing.Size(48, 21);
		this.cmbWatermarkAngle.TabIndex = 5;
		// 
		// label14
		// 
		this.label14.Location = new System.Drawing.Point(3, 157);
		this.label14.Name = "label14";
		this.label14.Size = new System.Drawing.Size(91, 13);
		this.label14.TabIndex = 55;
		this.label14.Text = "Rotation angle:";
		// 
		// label12
		// 
		this.label12.Location = new System.Drawing.Point(154, 157);
		this.label12.Name = "label12";
		this.label12.Size = new System.Drawing.Size(55, 13);
		this.label12.TabIndex = 54;
		this.label12.Text = "percent";
		// 
		// lblWatermarkScale
		// 
		this.lblWatermarkScale.Location = new System.Drawing.Point(154, 130);
		this.lblWatermarkScale.Name = "lblWatermarkScale";
		this.lblWatermarkScale.Size = new System.Drawing.Size(91, 13);
		this.lblWatermarkScale.TabIndex = 52;
		this.lblWatermarkScale.Text = "Scale:";
		// 
		// lblWatermarkAngle
		// 
		this.lblWatermarkAngle.Location = new System.Drawing.Point(3, 130);
		this.lblWatermarkAngle.Name = "lblWatermarkAngle";
		this.lblWatermarkAngle.Size = new System.Drawing.Size(91, 13);
		this.lblWatermarkAngle.TabIndex = 50;
		this.lblWatermarkAngle.Text = "Angle:";
		// 
		// btnBrowse
		// 
		this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.btnBrowse.DialogResult = System.Windows.Forms.DialogResult.None;
		this.btnBrowse.Location = new System.Drawing.Point(335, 10);
		this.btnBrowse.Name = "btnBrowse";
		this.btnBrowse.Size = new System.Drawing.Size(24, 23);
		this.btnBrowse.TabIndex = 1;
		this.btnBrowse.Text = "...";
		this.btnBrowse.UseVisualStyleBackColor = true;
		this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
		// 
		// gbOptions
		// 
		this.gbOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
		this.gbOptions.Controls.Add(this.label11);
		this.gbOptions.Controls.Add(this.label10);
		this.gbOptions.Controls.Add(this.tkbTransparency);
		this.gbOptions.Controls.Add(this.updTransparency);
		this.gbOptions.Location = new System.Drawing.Point(3, 181);
		this.gbOptions.Name = "gbOptions";
		this.gbOptions.Size = new System.Drawing.Size(356, 70);
		this.gbOptions.TabIndex = 38;
		this.gbOptions.TabStop = false;
		this.gbOptions.Text = "Options";
		// 
		// label11
		// 
		this.label11.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
		this.label11.Location = new System.Drawing.Point(250, 46);
		this.label11.Name = "label11";
		this.label11.Size = new System.Drawing.Size(93, 13);
		this.label11.TabIndex = 45;
		this.label11.Text = "Min";
		this.label11.TextAlign = System.Drawing.ContentAlignment.TopRight;
		// 
		// label10
		// 
		this.label10.Location = new System.Drawing.Point(69, 46);
		this.label10.Name = "label10";
		this.label10.Size = new System.Drawing.Size(116, 13);
		this.label10.TabIndex = 44;
		this.label10.Text = "Max";
		// 
		// tkbTransparency
		// 
		this.tkbTransparency.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
		this.tkbTransparency.AutoSize = false;
		this.tkbTransparency.Location = new System.Drawing.Point(63, 19);
		this.tkbTransparency.Maximum = 100;
		this.tkbTransparency.Name = "tkbTransparency";
		this.tkbTransparency.Size = new System.Drawing.Size(285, 24);
		this.tkbTransparency.TabIndex = 43;
		this.tkbTransparency.TickFrequency = 5;
		this.tkbTransparency.TickStyle = System.Windows.Forms.TickStyle.None;
		// 
		// updTransparency
		// 
		this.updTransparency.Location = new System.Drawing.Point(10, 21);
		this.updTransparency.Name = "updTransparency";
		this.updTransparency.Size = new System.Drawing.Size(47, 20);
		this.updTransparency.TabIndex = 0;
		// 
		// txtImage
		// 
		this.txtImage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
		this.txtImage.Location = new System.Drawing.Point(100, 12);
		this.txtImage.Name = "txtImage";
		this.txtImage.Size = new System.Drawing.Size(229, 20);
		this.txtImage.TabIndex = 0;
		// 
		// lblImage
		// 
		this.lblImage.Location = new System.Drawing.Point(3, 15);
		this.lblImage.Name = "lblImage";
		this.lblImage.Size = new System.Drawing.Size(91, 13);
		this.lblImage.TabIndex = 48;
		this.lblImage.Text = "Image file:";
		// 
		// tbiPosition
		// 
		this.tbiPosition.BackColor = System.Drawing.SystemColors.Control;
		this.tbiPosition.Controls.Add(this.grpPosMargins);
		this.tbiPosition.Controls.Add(this.gbImageMargins);
		this.tbiPosition.Controls.Add(this.gbImage);
		this.tbiPosition.Location = new System.Drawing.Point(4, 22);
		this.tbiPosition.Name = "tbiPosition";
		this.tbiPosition.Padding = new System.Windows.Forms.Padding(3);
		this.tbiPosition.Size = new System.Drawing.Size(364, 314);
		this.tbiPosition.TabIndex = 2;
		this.tbiPosition.Text = "Position";
		// 
		// grpPosMargins
		// 
		this.grpPosMargins.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
		this.grpPosMargins.Controls.Add(this.label3);
		this.grpPosMargins.Controls.Add(this.cboMarginUnits);
		this.grpPosMargins.Controls.Add(this.updMarginRight);
		this.grpPosMargins.Controls.Add(this.updMarginBottom);
		this.grpPosMargins.Controls.Add(this.updMarginTop);
		this.grpPosMargins.Controls.Add(this.updMarginLeft);
		this.grpPosMargins.Controls.Add(this.label4);
		this.grpPosMargins.Controls.Add(this.label5);
		this.grpPosMargins.Controls.Add(this.label6);
		this.grpPosMargins.Controls.Add(this.label7);
		this.grpPosMargins.Location = new System.Drawing.Point(6, 85);
		this.grpPosMargins.Name = "grpPosMargins";
		this.grpPosMargins.Size = new System.Drawing.Size(352, 104);
		this.grpPosMargins.TabIndex = 1;
		this.grpPosMargins.TabStop = false;
		this.grpPosMargins.Text = "Margins measurement units";
		// 
		// label3
		// 
		this.label3.Location = new System.Drawing.Point(6, 22);
		this.label3.Name = "label14_";
		this.label3.Size = new System.Drawing.Size(58, 13);
		this.label3.TabIndex = 63;
		this.label3.Text = "Units:";
		this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
		// 
		// cboMarginUnits
		// 
		this.cboMarginUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.cboMarginUnits.FormattingEnabled = true;
		this.cboMarginUnits.Location = new System.Drawing.Point(70, 19);
		this.cboMarginUnits.Name = "cboMarginUnits";
		this.cboMarginUnits.Size = new System.Drawing.Size(168, 21);
		this.cboMarginUnits.TabIndex = 54;
		// 
		// updMarginRight
		// 
		this.updMarginRight.Location = new System.Drawing.Point(70, 72);
        this.updMarginRight.Maximum = new decimal(new int[] {
        10000,
        0,
        0,
        0});
        this.updMarginRight.Minimum = new decimal(new int[] {
        10000,
        0,
        0,
        -2147483648});
		this.updMarginRight.Name = "updMarginRight";
		this.updMarginRight.Size = new System.Drawing.Size(53, 20);
		this.updMarginRight.TabIndex = 57;
		// 
		// updMarginBottom
		// 
		this.updMarginBottom.Location = new System.Drawing.Point(185, 72);
        this.updMarginBottom.Maximum = new decimal(new int[] {
        10000,
        0,
        0,
        0});
        this.updMarginBottom.Minimum = new decimal(new int[] {
        10000,
        0,
        0,
        -2147483648});
		this.updMarginBottom.Name = "updMarginBottom";
		this.updMarginBottom.Size = new System.Drawing.Size(53, 20);
		this.updMarginBottom.TabIndex = 58;
		// 
		// updMarginTop
		// 
		this.updMarginTop.Location = new System.Drawing.Point(185, 46);
        this.updMarginTop.Maximum = new decimal(new int[] {
        10000,
        0,
        0,
        0});
        this.updMarginTop.Minimum = new decimal(new int[] {
        10000,
        0,
        0,
        -2147483648});
		this.updMarginTop.Name = "updMarginTop";
		this.updMarginTop.Size = new System.Drawing.Size(53, 20);
		this.updMarginTop.TabIndex = 56;
		// 
		// updMarginLeft
		// 
		this.updMarginLeft.Location = new System.Drawing.Point(70, 46);
        this.updMarginLeft.Maximum = new decimal(new int[] {
        10000,
        0,
        0,
        0});
        this.updMarginLeft.Minimum = new decimal(new int[] {
        10000,
        0,
        0,
        -2147483648});
		this.updMarginLeft.Name = "updMarginLeft";
		this.updMarginLeft.Size = new System.Drawing.Size(53, 20);
		this.updMarginLeft.TabIndex = 55;
		// 
		// label4
		// 
		this.label4.Location = new System.Drawing.Point(129, 74);
		this.label4.Name = "label4";
		this.label4.Size = new System.Drawing.Size(50, 13);
		this.label4.TabIndex = 62;
		this.label4.Text = "Bottom:";
		this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
		// 
		// label5
		// 
		this.label5.Location = new System.Drawing.Point(6, 74);
		this.label5.Name = "label5";
		this.label5.Size = new System.Drawing.Size(58, 13);
		this.label5.TabIndex = 61;
		this.label5.Text = "Right:";
		this.label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
		// 
		// label6
		// 
		this.label6.Location = new System.Drawing.Point(6, 48);
		this.label6.Name = "label6";
		this.label6.Size = new System.Drawing.Size(58, 13);
		this.label6.TabIndex = 59;
		this.label6.Text = "Left:";
		this.label6.TextAlign = System.Drawing.ContentAlignment.TopRight;
		// 
		// label7
		// 
		this.label7.Location = new System.Drawing.Point(129, 48);
		this.label7.Name = "label7";
		this.label7.Size = new System.Drawing.Size(50, 13);
		this.label7.TabIndex = 60;
		this.label7.Text = "Top:";
		this.label7.TextAlign = System.Drawing.ContentAlignment.TopRight;
		// 
		// gbImageMargins
		// 
		this.gbImageMargins.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
		this.gbImageMargins.Controls.Add(this.txtAbsoluteY);
		this.gbImageMargins.Controls.Add(this.lblAbsoluteY);
		this.gbImageMargins.Controls.Add(this.txtAbsoluteX);
		this.gbImageMargins.Controls.Add(this.lblAbsoluteX);
		this.gbImageMargins.Controls.Add(this.lblAbsoluteUnits);
		this.gbImageMargins.Controls.Add(this.cmbAbsoluteUnits);
		this.gbImageMargins.Controls.Add(this.MarginEditor);
		this.gbImageMargins.Controls.Add(this.chkUseAbsolutePositioning);
		this.gbImageMargins.Location = new System.Drawing.Point(6, 195);
		this.gbImageMargins.Name = "gbImageMargins";
		this.gbImageMargins.Size = new System.Drawing.Size(352, 113);
		this.gbImageMargins.TabIndex = 2;
		this.gbImageMargins.TabStop = false;
		// 
		// txtAbsoluteY
		// 
		this.txtAbsoluteY.Location = new System.Drawing.Point(70, 49);
		this.txtAbsoluteY.Name = "txtAbsoluteY";
		this.txtAbsoluteY.Size = new System.Drawing.Size(42, 20);
		this.txtAbsoluteY.TabIndex = 19;
		// 
		// lblAbsoluteY
		// 
		this.lblAbsoluteY.Location = new System.Drawing.Point(6, 52);
		this.lblAbsoluteY.Name = "label8";
		this.lblAbsoluteY.Size = new System.Drawing.Size(58, 13);
		this.lblAbsoluteY.TabIndex = 23;
		this.lblAbsoluteY.Text = "Y offset:";
		// 
		// txtAbsoluteX
		// 
		this.txtAbsoluteX.Location = new System.Drawing.Point(70, 23);
		this.txtAbsoluteX.Name = "txtAbsoluteX";
		this.txtAbsoluteX.Size = new System.Drawing.Size(42, 20);
		this.txtAbsoluteX.TabIndex = 18;
		// 
		// lblAbsoluteX
		// 
		this.lblAbsoluteX.Location = new System.Drawing.Point(6, 26);
		this.lblAbsoluteX.Name = "label10_";
		this.lblAbsoluteX.Size = new System.Drawing.Size(58, 13);
		this.lblAbsoluteX.TabIndex = 22;
		this.lblAbsoluteX.Text = "X offset:";
		// 
		// lblAbsoluteUnits
		// 
		this.lblAbsoluteUnits.Location = new System.Drawing.Point(6, 77);
		this.lblAbsoluteUnits.Name = "label11_";
		this.lblAbsoluteUnits.Size = new System.Drawing.Size(58, 13);
		this.lblAbsoluteUnits.TabIndex = 21;
		this.lblAbsoluteUnits.Text = "Units:";
		// 
		// cmbAbsoluteUnits
		// 
		this.cmbAbsoluteUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.cmbAbsoluteUnits.FormattingEnabled = true;
		this.cmbAbsoluteUnits.Location = new System.Drawing.Point(70, 74);
		this.cmbAbsoluteUnits.Name = "cmbAbsoluteUnits";
		this.cmbAbsoluteUnits.Size = new System.Drawing.Size(90, 21);
		this.cmbAbsoluteUnits.TabIndex = 20;
		// 
		// MarginEditor
		// 
		this.MarginEditor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.MarginEditor.Location = new System.Drawing.Point(172, 19);
		this.MarginEditor.MaximumSize = new System.Drawing.Size(101, 76);
		this.MarginEditor.MinimumSize = new System.Drawing.Size(101, 76);
		this.MarginEditor.Name = "MarginEditor";
		this.MarginEditor.Size = new System.Drawing.Size(101, 76);
		this.MarginEditor.TabIndex = 17;
		this.MarginEditor.Units = Bytescout.Watermarking.AbsoluteCoordinateUnits.Pixels;
		this.MarginEditor.WatermarkPosition = ((System.Drawing.PointF)(resources.GetObject("MarginEditor.WatermarkPosition")));
		// 
		// chkUseAbsolutePositioning
		// 
		this.chkUseAbsolutePositioning.AutoSize = true;
		this.chkUseAbsolutePositioning.BackColor = System.Drawing.SystemColors.Control;
		this.chkUseAbsolutePositioning.Location = new System.Drawing.Point(6, 0);
		this.chkUseAbsolutePositioning.Name = "chkUseAbsolutePositioning";
		this.chkUseAbsolutePositioning.Size = new System.Drawing.Size(114, 17);
		this.chkUseAbsolutePositioning.TabIndex = 0;
		this.chkUseAbsolutePositioning.Text = "Absolute position";
		this.chkUseAbsolutePositioning.UseVisualStyleBackColor = false;
		// 
		// gbImage
		// 
		this.gbImage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
		this.gbImage.Controls.Add(this.LogoWatermarkPlacement);
		this.gbImage.Controls.Add(this.cmbWatermarkPlacement);
		this.gbImage.Location = new System.Drawing.Point(6, 6);
		this.gbImage.Name = "gbImage";
		this.gbImage.Size = new System.Drawing.Size(352, 73);
		this.gbImage.TabIndex = 0;
		this.gbImage.TabStop = false;
		this.gbImage.Text = "Placement";
		// 
		// LogoWatermarkPlacement
		// 
		this.LogoWatermarkPlacement.Location = new System.Drawing.Point(9, 19);
		this.LogoWatermarkPlacement.Name = "LogoWatermarkPlacement";
		this.LogoWatermarkPlacement.Size = new System.Drawing.Size(45, 45);
		this.LogoWatermarkPlacement.TabIndex = 0;
		// 
		// cmbWatermarkPlacement
		// 
		this.cmbWatermarkPlacement.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.cmbWatermarkPlacement.FormattingEnabled = true;
		this.cmbWatermarkPlacement.Location = new System.Drawing.Point(70, 32);
		this.cmbWatermarkPlacement.Name = "cmbWatermarkPlacement";
		this.cmbWatermarkPlacement.Size = new System.Drawing.Size(168, 21);
		this.cmbWatermarkPlacement.TabIndex = 1;
		// 
		// panel3
		// 
		this.panel3.Controls.Add(this.btnHelp);
		this.panel3.Controls.Add(this.btnOK);
		this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
		this.panel3.Location = new System.Drawing.Point(6, 346);
		this.panel3.Name = "panel3";
		this.panel3.Size = new System.Drawing.Size(372, 35);
		this.panel3.TabIndex = 1;
		// 
		// btnHelp
		// 
		this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.btnHelp.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.btnHelp.Image = global::Bytescout.Watermarking.GUI.Properties.Resources.dcf;
		this.btnHelp.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.btnHelp.Location = new System.Drawing.Point(3, 9);
		this.btnHelp.Name = "btnHelp";
		this.btnHelp.Size = new System.Drawing.Size(190, 23);
		this.btnHelp.TabIndex = 0;
		this.btnHelp.Text = "More watermarking settings";
		this.btnHelp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
		this.btnHelp.UseVisualStyleBackColor = true;
		this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
		// 
		// btnOK
		// 
		this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.btnOK.Location = new System.Drawing.Point(297, 9);
		this.btnOK.Name = "btnOK";
		this.btnOK.Size = new System.Drawing.Size(75, 23);
		this.btnOK.TabIndex = 1;
		this.btnOK.Text = "Close";
		this.btnOK.UseVisualStyleBackColor = true;
		// 
		// openFileDialog
		// 
		this.openFileDialog.Filter = "Image Files (*.tif;*.tiff;*.jpg;*.jpeg;*.gif;*.png;*.bmp)|*.tif;*.tiff;*.jpg;*.jpeg" +
            ";*.gif;*.png;*.bmp";
		this.openFileDialog.SupportMultiDottedExtensions = true;
		this.openFileDialog.Title = "Select image to use as watermark";
		// 
		// LogoWatermarkForm
		// 
	    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
	    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.AcceptButton = this.btnOK;
		this.CancelButton = this.btnOK;
		this.ClientSize = new System.Drawing.Size(384, 387);
		this.Controls.Add(this.tbsLogoWatermarkGeneral);
		this.Controls.Add(this.panel3);
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "LogoWatermarkForm";
		this.Padding = new System.Windows.Forms.Padding(6);
		this.ShowIcon = false;
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "Watermarking: Image as overlay";
		this.tbsLogoWatermarkGeneral.ResumeLayout(false);
		this.tbiGeneral.ResumeLayout(false);
		this.tbiGeneral.PerformLayout();
		this.panel1.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.imgPreview)).EndInit();
		this.gbOptions.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.tkbTransparency)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.updTransparency)).EndInit();
		this.tbiPosition.ResumeLayout(false);
		this.grpPosMargins.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.updMarginRight)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.updMarginBottom)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.updMarginTop)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.updMarginLeft)).EndInit();
		this.gbImageMargins.ResumeLayout(false);
		this.gbImageMargins.PerformLayout();
		this.gbImage.ResumeLayout(false);
		this.panel3.ResumeLayout(false);
		this.ResumeLayout(false);

	}

	#endregion
	#endregion
}
