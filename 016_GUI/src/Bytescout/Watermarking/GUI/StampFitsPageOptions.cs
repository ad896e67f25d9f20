/*
 * A WinForms panel that edits a fit-to-page stamp preset: the image file, opacity and tint color,
 * plus a dialog for margins and rotation. The constructor copies the saved Config values into the
 * watermark, and each time the panel gets a parent it does this again and refreshes the controls
 * and the preview. Each change handler writes the new value to both _watermark and _config, so the
 * two stay in step, and then redraws the preview. When the panel is removed from its parent, the
 * config is saved if its Subsection flag is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace Bytescout.Watermarking.GUI
{
    public class StampFitsPageOptions : UserControl
    {
        /// <summary>
        /// The preset being edited live. The handlers write to it first and then copy the same
        /// value into _config.
        /// </summary>
        private readonly Presets.StampFitsPage _watermark;

        private readonly Config _config;

        /// <summary>
        /// The localized "Opacity" prefix, set in _updateControls. tbTransparency_ValueChanged
        /// reads it, and that handler is only attached after this field has been set.
        /// </summary>
        private string _strOpacity;

        private IContainer components;

        private Label lblAngle;

        private Label lblPager;

        private Button btnChangeMargins;

        private Label lblOpacity;

        private TrackBar tbTransparency;

        private PictureBox pbImage;

        private ColorComboBox cbImageColor;

        private StampComboBox cbImage;

        private Button btnAddImage;

        private Label lblImageFile;

        private Label lblColor;

        private GroupBox gbStampSettings;

        private BorderPanel pbStamp;

        private OpenFileDialog ofdStamp;

        public StampFitsPageOptions(Presets.StampFitsPage watermark, Config cfg)
        {
            _watermark = watermark;
            _config = cfg;
            
            InitializeComponent();
            // Localization runs after InitializeComponent because it needs the controls to exist.
            Startup.Translator.LocalizeForm(this);

            // Only the model is loaded here. Controls and the preview are refreshed in
            // OnParentChanged once the panel is parented.
            _setConfig();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            if (Parent == null)
            {
                if (_config.Subsection)
                {
                    _config.Save();
                }
            }
            else
            {
                // On attach, the steps run in this order: reload from config, sync the controls,
                // then redraw the preview.
                _setConfig();
                _updateControls();
                _updateSampleImage();
            }

            base.OnParentChanged(e);
        }

        private void _setConfig()
        {
            // Any exception from assigning the stored image path is swallowed, so the remaining
            // settings below still load.
            try
            {
                _watermark.ImageFile = _config.StampImage;
            }
            catch {}

            _watermark.Transparency = _config.Transparency;
            _watermark.Margins = new WatermarkMargins(
                _config.LeftMargin, _config.TopMargin,
                _config.RightMargin, _config.BottomMargin,
                _config.MarginUnits
            );
            _watermark.ColorizeRed = _config.ColorizeRed;
            _watermark.ColorizeGreen = _config.ColorizeGreen;
            _watermark.ColorizeBlue = _config.ColorizeBlue;
        }

        private void _updateControls()
        {
            // The handlers are detached so that the assignments below don't write back to config
            // or redraw. Without this, an Empty color selection would also open the margins
            // dialog.
            tbTransparency.ValueChanged -= tbTransparency_ValueChanged;
            cbImage.SelectedIndexChanged -= cbImage_SelectedIndexChanged;
            cbImageColor.SelectedIndexChanged -= cbImageColor_SelectedIndexChanged;

            cbImage.Text = _watermark.ImageFile;

            _strOpacity = Startup.Translator.GetString("Opacity", "Opacity");
            lblOpacity.Text = string.Format("{0}: {1}%", _strOpacity, _watermark.Transparency);
            tbTransparency.Value = _watermark.Transparency;

            // The match compares R, G and B only. Alpha is ignored, and if nothing matches,
            // Color.Empty is selected.
            var currentColor = Color.FromArgb(_watermark.ColorizeRed, _watermark.ColorizeGreen, _watermark.ColorizeBlue);
            var selectedColor = Color.Empty;
            foreach (Color color in cbImageColor.Items)
            {
                if (color.R == currentColor.R && color.G == currentColor.G && color.B == currentColor.B)
                {
                    selectedColor = color;
                    break;
                }
            }
            cbImageColor.SelectedItem = selectedColor;

            tbTransparency.ValueChanged += tbTransparency_ValueChanged;
            cbImage.SelectedIndexChanged += cbImage_SelectedIndexChanged;
            cbImageColor.SelectedIndexChanged += cbImageColor_SelectedIndexChanged;
        }

        private void tbTransparency_ValueChanged(object sender, EventArgs e)
        {
            // This guard skips redundant writes when the value already matches the model.
            if (_watermark.Transparency != tbTransparency.Value)
            {
                _watermark.Transparency = tbTransparency.Value;
                _config.Transparency = _watermark.Transparency;
                lblOpacity.Text = string.Format("{0}: {1}%", _strOpacity, _watermark.Transparency);
            }
        }

        private void btnChangeMargins_Click(object sender, EventArgs e)
        {
            // The dialog receives the same watermark and config objects. After OK, the controls
            // and preview are rebuilt from them.
            using (var frmMargins = new StampPresetForm(_watermark, _config))
            {
                if (frmMargins.ShowDialog() == DialogResult.OK)
                {
                    _updateControls();
                    _updateSampleImage();
                }
            }
        }

        private void btnAddImage_Click(object sender, EventArgs e)
        {
            // The chooser starts in the folder stored in LastUsedFolder3 and stores the picked
            // file's folder back there.
            ofdStamp.InitialDirectory = _config.LastUsedFolder3;
            if (ofdStamp.ShowDialog() == DialogResult.OK)
            {
                _config.LastUsedFolder3 = Path.GetDirectoryName(ofdStamp.FileName);
                _watermark.ImageFile = ofdStamp.FileName;
                cbImage.Text = _watermark.ImageFile;
                _config.StampImage = _watermark.ImageFile;

                _updateSampleImage();
            }
        }

        private void cbImage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected item's name is used as the image path, saved to config and previewed.
            _watermark.ImageFile = ((StampComboBoxItem) cbImage.SelectedItem).name;
            _config.StampImage = _watermark.ImageFile;
            _updateSampleImage();
        }

        private void _updateSampleImage()
        {
            try
            {
                if (_watermark.Image != null)
                {
                    var width = _watermark.Image.Width;
                    var height = _watermark.Image.Height;

                    // The image is fitted to the box with integer division, keeping its aspect
                    // ratio. For example, a 200x100 image in a 75x75 box gives 75x37, a 100x200
                    // image gives 37x75, and a square image fills all 75x75.
                    int scaleWidth = pbImage.Width;
                    if (width < height)
                        scaleWidth = pbImage.Width * _watermark.Image.Width / _watermark.Image.Height;

                    var scaleHeight = _watermark.Image.Width < _watermark.Image.Height
                        ? pbImage.Height
                        : pbImage.Height * _watermark.Image.Height / _watermark.Image.Width;

                    Image img = new Bitmap(scaleWidth, scaleHeight);
                    var g = Graphics.FromImage(img);
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;

                    var imageAttributes = new ImageAttributes();

                    // The first four rows are an identity matrix. The fifth row adds Colorize/255
                    // to R, G and B for every pixel, so ColorizeGreen 128 lifts green by about 0.5
                    // and a black pixel turns mid-green.
                    var colorMatrix = new ColorMatrix(new[] {
                        new float[] {1, 0, 0, 0, 0},
                        new float[] {0, 1, 0, 0, 0},
                        new float[] {0, 0, 1, 0, 0},
                        new float[] {0, 0, 0, 1, 0},
                        new float[] {
                            _watermark.ColorizeRed/255f,
                            _watermark.ColorizeGreen/255f,
                            _watermark.ColorizeBlue/255f,
                            0,
                            0,
                            1
                        }
                    });

                    // The tint applies only when bitmaps are drawn with these attributes.
                    imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                    // The whole source image, in pixels, is drawn into the scaled destination
                    // rectangle with the tint applied.
                    g.DrawImage(
                        _watermark.Image,
                        new Rectangle(0, 0, scaleWidth, scaleHeight),
                        0, 0, _watermark.Image.Width, _watermark.Image.Height,
                        GraphicsUnit.Pixel, imageAttributes
                    );
                    g.Dispose();

                    // Centering places the smaller scaled preview in the middle of the box.
                    pbImage.SizeMode = PictureBoxSizeMode.CenterImage;
                    pbImage.Image = img;
                }
            }
            catch (Exception exc)
            {
                // Any failure while loading or drawing shows the message and clears the preview.
                MessageBox.Show(exc.Message, "Error");
                pbImage.Image = null;
            }
        }

        private void cbImageColor_SelectedIndexChanged(object sender, EventArgs e)
        {
            var color = (Color) cbImageColor.SelectedItem;
            // Empty comes up when no listed color matched the stored tint. Selecting it opens the
            // margins and rotation dialog instead of changing the tint, and the preview is redrawn
            // either way.
            if (color != Color.Empty)
            {
                _watermark.ColorizeRed = color.R;
                _watermark.ColorizeGreen = color.G;
                _watermark.ColorizeBlue = color.B;
                _config.ColorizeRed = _watermark.ColorizeRed;
                _config.ColorizeGreen = _watermark.ColorizeGreen;
                _config.ColorizeBlue = _watermark.ColorizeBlue;
            }
            else
            {
                btnChangeMargins_Click(this, EventArgs.Empty);
            }

            _updateSampleImage();
        }

        protected override void Dispose(bool disposing)
        {
            // components can be null because InitializeComponent never assigns it.
            if (disposing && null != components)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The trackbar's 0–100 range matches the percentage shown in
        /// lblOpacity. The trackbar and combo handlers are not wired here; _updateControls attaches
        /// them.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblAngle = new Label();
            this.lblPager = new Label();
            this.btnChangeMargins = new Button();
            this.lblOpacity = new Label();
            this.tbTransparency = new TrackBar();
            this.btnAddImage = new Button();
            this.lblImageFile = new Label();
            this.lblColor = new Label();
            this.gbStampSettings = new GroupBox();
            this.ofdStamp = new OpenFileDialog();
            this.cbImageColor = new ColorComboBox();
            this.pbStamp = new BorderPanel();
            this.pbImage = new PictureBox();
            this.cbImage = new StampComboBox();
            ((ISupportInitialize) (this.tbTransparency)).BeginInit();
            this.gbStampSettings.SuspendLayout();
            this.pbStamp.SuspendLayout();
            ((ISupportInitialize) (this.pbImage)).BeginInit();
            this.SuspendLayout();
            // 
            // lblAngle
            // 
            this.lblAngle.Anchor = ((AnchorStyles) ((AnchorStyles.Top | AnchorStyles.Right)));
            this.lblAngle.Location = new Point(234, 158);
            this.lblAngle.Name = "lblAngle";
            this.lblAngle.Size = new Size(60, 13);
            this.lblAngle.TabIndex = 63;
            this.lblAngle.Text = "Image Angle:";
            // 
            // lblPager
            // 
            this.lblPager.Location = new Point(6, 158);
            this.lblPager.Name = "lblPager";
            this.lblPager.Size = new Size(48, 13);
            this.lblPager.TabIndex = 62;
            this.lblPager.Text = "Rotation:";
            this.lblPager.TextAlign = ContentAlignment.TopRight;
            // 
            // btnChangeMargins
            // 
            this.btnChangeMargins.Anchor = ((AnchorStyles) ((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnChangeMargins.Location = new Point(161, 203);
            this.btnChangeMargins.Name = "btnChangeMargins";
            this.btnChangeMargins.Size = new Size(146, 23);
            this.btnChangeMargins.TabIndex = 4;
            this.btnChangeMargins.Text = "Edit Margins &&&& Rotation ...";
            this.btnChangeMargins.UseVisualStyleBackColor = true;
            this.btnChangeMargins.Click += new EventHandler(this.btnChangeMargins_Click);
            // 
            // lblOpacity
            // 
            this.lblOpacity.Location = new Point(6, 135);
            this.lblOpacity.Name = "lblOpacity";
            this.lblOpacity.Size = new Size(288, 13);
            this.lblOpacity.TabIndex = 61;
            this.lblOpacity.Text = "Opacity";
            // 
            // tbTransparency
            // 
            this.tbTransparency.Anchor =
                ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.tbTransparency.AutoSize = false;
            this.tbTransparency.Location = new Point(77, 154);
            this.tbTransparency.Maximum = 100;
            this.tbTransparency.Name = "tbTransparency";
            this.tbTransparency.Size = new Size(151, 24);
            this.tbTransparency.TabIndex = 60;
            this.tbTransparency.TickFrequency = 5;
            this.tbTransparency.TickStyle = TickStyle.None;
            // 
            // btnAddImage
            // 
            this.btnAddImage.Anchor = ((AnchorStyles) ((AnchorStyles.Top | AnchorStyles.Right)));
            this.btnAddImage.Location = new Point(270, 17);
            this.btnAddImage.Name = "btnAddImage";
            this.btnAddImage.Size = new Size(24, 23);
            this.btnAddImage.TabIndex = 1;
            this.btnAddImage.Text = ":::";
            this.btnAddImage.UseVisualStyleBackColor = true;
            this.btnAddImage.Click += new EventHandler(this.btnAddImage_Click);
            // 
            // lblImageFile
            // 
            this.lblImageFile.Location = new Point(6, 22);
            this.lblImageFile.Name = "lblImageFile";
            this.lblImageFile.Size = new Size(81, 13);
            this.lblImageFile.TabIndex = 44;
            this.lblImageFile.Text = "Image File:";
            // 
            // lblColor
            // 
            this.lblColor.Anchor =
                ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.lblColor.Location = new Point(171, 46);
            this.lblColor.Name = "lblColor";
            this.lblColor.Size = new Size(123, 13);
            this.lblColor.TabIndex = 54;
            this.lblColor.Text = "Color:";
            // 
            // gbStampSettings
            // 
            this.gbStampSettings.Anchor =
                ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.gbStampSettings.Controls.Add(this.lblAngle);
            this.gbStampSettings.Controls.Add(this.lblPager);
            this.gbStampSettings.Controls.Add(this.lblOpacity);
            this.gbStampSettings.Controls.Add(this.tbTransparency);
            this.gbStampSettings.Controls.Add(this.cbImageColor);
            this.gbStampSettings.Controls.Add(this.lblColor);
            this.gbStampSettings.Controls.Add(this.pbStamp);
            this.gbStampSettings.Controls.Add(this.cbImage);
            this.gbStampSettings.Controls.Add(this.btnAddImage);
            this.gbStampSettings.Controls.Add(this.lblImageFile);
            this.gbStampSettings.Location = new Point(3, 3);
            this.gbStampSettings.Name = "gbStampSettings";
            this.gbStampSettings.Size = new Size(304, 190);
            this.gbStampSettings.TabIndex = 3;
            this.gbStampSettings.TabStop = false;
            this.gbStampSettings.Text = "Stamp Settings";
            // 
            // ofdStamp
            // 
            this.ofdStamp.Filter =
                "All Scalable Images (*.eps; *.gif; *.jpeg; *.jpg; *.jpe; *.jfif; *.png; *.tif; *.tiff; *.bmp; *.dib; *.rle; *.svg; *.svgz)|*.eps; *.gif; *.jpeg; *.jpg; *.jpe; *.jfif; *.png; *.tif; *.tiff; *.bmp; *.dib; *.rle; *.svg; *.svgz|Windows Bitmap Files (*.bmp; *.dib; *.rle)|*.bmp; *.dib; *.rle|Device-Independent Bitmap Files (*.dib)|*.dib|Run-Length-Encoded Bitmap Files (*.rle)|*.rle|CCITT Group-4 Facsimile Files (*.g4)|*.g4|Graphics Interchange Format Files (*.gif)|*.gif|Tag-Image File Format Files (*.tif; *.tiff)|*.tif; *.tiff|Joint Photographic Experts Group Files (*.jpeg; *.jpg; *.jpe; *.jfif)|*.jpeg; *.jpg; *.jpe; *.jfif|Portable Network Graphics Files (*.png)|*.png|Encapsulated PostScript Files (*.eps)|*.eps|Scalable Vector Graphics Files (*.svg; *.svgz)|*.svg; *.svgz|All Files|*.*";
            this.ofdStamp.SupportMultiDottedExtensions = true;
            this.ofdStamp.Title = "Load Image";
            // 
            // cbImageColor
            // 
            this.cbImageColor.Anchor =
                ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.cbImageColor.DrawMode = DrawMode.OwnerDrawFixed;
            this.cbImageColor.DropDownHeight = 300;
            this.cbImageColor.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbImageColor.IntegralHeight = false;
            this.cbImageColor.Location = new Point(171, 62);
            this.cbImageColor.Name = "cbImageColor";
            this.cbImageColor.Size = new Size(123, 21);
            this.cbImageColor.TabIndex = 2;
            // 
            // pbStamp
            // 
            this.pbStamp.Controls.Add(this.pbImage);
            this.pbStamp.LineStyle = BorderPanel.BorderLineStyle.Solid;
            this.pbStamp.Location = new Point(85, 46);
            this.pbStamp.Name = "pbStamp";
            this.pbStamp.Padding = new Padding(2, 2, 3, 3);
            this.pbStamp.Size = new Size(80, 80);
            this.pbStamp.TabIndex = 53;
            // 
            // pbImage
            // 
            this.pbImage.BackColor = Color.White;
            this.pbImage.Dock = DockStyle.Fill;
            this.pbImage.Location = new Point(2, 2);
            this.pbImage.Name = "pbImage";
            this.pbImage.Size = new Size(75, 75);
            this.pbImage.TabIndex = 46;
            this.pbImage.TabStop = false;
            // 
            // cbImage
            // 
            this.cbImage.Anchor =
                ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.cbImage.DrawMode = DrawMode.OwnerDrawVariable;
            this.cbImage.DropDownHeight = 300;
            this.cbImage.IntegralHeight = false;
            this.cbImage.Location = new Point(85, 19);
            this.cbImage.Name = "cbImage";
            this.cbImage.Size = new Size(179, 21);
            this.cbImage.TabIndex = 0;
            // 
            // StampFitsPageOptions
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.btnChangeMargins);
            this.Controls.Add(this.gbStampSettings);
            this.Name = "StampFitsPageOptions";
            this.Size = new Size(310, 229);
            ((ISupportInitialize) (this.tbTransparency)).EndInit();
            this.gbStampSettings.ResumeLayout(false);
            this.pbStamp.ResumeLayout(false);
            ((ISupportInitialize) (this.pbImage)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
