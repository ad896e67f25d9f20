/*
 * Lets the user edit a logo-image watermark: its image file, transparency, transparent color,
 * placement and absolute positioning. The Config is the stored source: loadSettings copies it into
 * the LogoImage, and loadControls then pushes the watermark's values into the controls while their
 * handlers are detached. Each handler writes a user change to both the watermark and the config.
 * Attaching the control to a parent reloads everything and redraws the preview, and detaching it
 * saves a subsection config. Picking a transparent color is a two-step mode: the picker button
 * arms it, the next left click on the preview samples a screen pixel, and a right click cancels
 * it.
 */
using System;
using System.Windows.Forms;
using Bytescout.Watermarking.Presets;

namespace Bytescout.Watermarking.GUI
{
	public partial class LogoImageOptions : UserControl
	{
		/// <summary>
		/// The same instance is handed to the LogoWatermarkForm dialogs, so whatever they change is
		/// picked up by loadControls afterwards.
		/// </summary>
		private readonly LogoImage _watermark;
		private readonly Config _cfg;
        /// <summary>
        /// Set from when the picker button arms pick mode until the next click on the preview;
        /// pictureBox1_MouseClick uses it to choose between sampling a color and browsing for a
        /// file.
        /// </summary>
        private bool _isPaletteOpened = false;
        /// <summary>
        /// Localized prefix read in loadControls and reused by the transparency handler whenever it
        /// rebuilds labelMax.
        /// </summary>
        private string _originalTransparencyString;

		public LogoImageOptions(LogoImage watermark, Config cfg)
		{
			_watermark = watermark;
			_cfg = cfg;

			InitializeComponent();

			Startup.Translator.LocalizeForm(this);

			// The handlers cast directly between the selected index and WatermarkPlacement, so
			// these nine items must stay in the enum's value order.
			cbPlacement.Items.Add(Startup.Translator.GetString(StringTable.cyb(37401), StringTable.cyb(37377)));
			cbPlacement.Items.Add(Startup.Translator.GetString(StringTable.cyb(37384), StringTable.cyb(37438)));
			cbPlacement.Items.Add(Startup.Translator.GetString(StringTable.cyb(37411), StringTable.cyb(37418)));
			cbPlacement.Items.Add(Startup.Translator.GetString(StringTable.cyb(37584), StringTable.cyb(37573)));
			cbPlacement.Items.Add(Startup.Translator.GetString(StringTable.cyb(37577), StringTable.cyb(37628)));
			cbPlacement.Items.Add(Startup.Translator.GetString(StringTable.cyb(37614), StringTable.cyb(37522)));
			cbPlacement.Items.Add(Startup.Translator.GetString(StringTable.cyb(37509), StringTable.cyb(37514)));
			cbPlacement.Items.Add(Startup.Translator.GetString(StringTable.cyb(37566), StringTable.cyb(37537)));
			cbPlacement.Items.Add(Startup.Translator.GetString(StringTable.cyb(37715), StringTable.cyb(37703)));

			// Only the watermark is filled here; the controls are filled once the control gets a
			// parent.
			loadSettings();
		}

		protected override void OnParentChanged(EventArgs e)
		{
			// Each attach refreshes the watermark from config and rebuilds the controls and the
			// thumbnail; on detach, a subsection config is saved.
			if (Parent != null)
			{
				loadSettings();
				loadControls();
				displayImage();
			}
			else
			{
				if (_cfg.Subsection)
				{
					_cfg.Save();
				}
			}
			base.OnParentChanged(e);
		}

		void loadSettings()
		{
			//try to restore the same image file name as was saved in the wizard
			try
			{
				// Any exception from assigning ImageFile is swallowed so that the remaining
				// settings still load.
				_watermark.ImageFile = _cfg.ImageFile;
			}
			catch
			{
				
			}

			_watermark.Transparency = _cfg.Transparency;
			_watermark.Placement = _cfg.Placement;
			_watermark.Margins = new WatermarkMargins(_cfg.LeftMargin, 
				_cfg.TopMargin, 
				_cfg.RightMargin, 
				_cfg.BottomMargin,
				_cfg.MarginUnits);
			_watermark.Scale = _cfg.ImageScale;
			_watermark.Angle = _cfg.ImageRotation;
			_watermark.UseAbsolutePositioning = _cfg.UseAbsolutePositioning;
			_watermark.AbsoluteCoordinateUnits = _cfg.AbsoluteCoordinateUnits;
			_watermark.AbsoluteX = _cfg.AbsoluteX;
			_watermark.AbsoluteY = _cfg.AbsoluteY;
            _watermark.TransparentColor = _cfg.TransparentColor;
		}

		void loadControls()
		{
			// De-register event handlers temporarily
			tbImageFile.TextChanged -= tbImageFile_TextChanged;
			// Handlers are detached so that filling the controls below does not echo the values
			// back into the watermark and config; they are reattached at the end.
			labelTransparency.ValueChanged -= new EventHandler(labelTransparency_ValueChanged);
			placementControl1.PlacementChanged -= new EventHandler(placementControl1_PlacementChanged);
			cbPlacement.SelectedIndexChanged -= new EventHandler(cbPlacement_SelectedIndexChanged);
			chkAbsolute.CheckedChanged -= new EventHandler(chkAbsolute_CheckedChanged);
            clrTransparentColor.ForeColorChanged -= new EventHandler(ClrTransparentColorForeColorChanged);

			tbImageFile.Text = _watermark.ImageFile;
			// The same string serves as both the lookup key and the fallback.
			_originalTransparencyString = Startup.Translator.GetString(StringTable.cyb(39587), StringTable.cyb(39587));
			
			labelTransparency.Value = _watermark.Transparency;
			labelMax.Text = String.Format(StringTable.cyb(34068), _originalTransparencyString, _watermark.Transparency);

			placementControl1.Placement = _watermark.Placement;
			cbPlacement.SelectedIndex = (int) _watermark.Placement;
			chkAbsolute.Checked = _watermark.UseAbsolutePositioning;
			clrTransparentColor.ForeColor = _watermark.TransparentColor;
			// Absolute positioning disables both preset placement selectors and enables only the
			// advanced margins button; chkAbsolute_CheckedChanged applies the same rule.
			placementControl1.Enabled = !_watermark.UseAbsolutePositioning;
			cbPlacement.Enabled = !_watermark.UseAbsolutePositioning;
			btnPositionAdvanced.Enabled = _watermark.UseAbsolutePositioning;

			// Re-register event handlers
			tbImageFile.TextChanged += tbImageFile_TextChanged;
			labelTransparency.ValueChanged += new EventHandler(labelTransparency_ValueChanged);
			placementControl1.PlacementChanged += new EventHandler(placementControl1_PlacementChanged);
			cbPlacement.SelectedIndexChanged += new EventHandler(cbPlacement_SelectedIndexChanged);
			chkAbsolute.CheckedChanged += new EventHandler(chkAbsolute_CheckedChanged);
            clrTransparentColor.ForeColorChanged += new EventHandler(ClrTransparentColorForeColorChanged);
		}

		private void labelTransparency_ValueChanged(object sender, EventArgs e)
		{
			// The equality guard makes the handler a no-op when the value already matches the
			// watermark.
			if (_watermark.Transparency != labelTransparency.Value)
			{
				_watermark.Transparency = labelTransparency.Value;
				labelMax.Text = String.Format(StringTable.cyb(34068), _originalTransparencyString, _watermark.Transparency);

				_cfg.Transparency = _watermark.Transparency;
			}
		}
		
		private void placementControl1_PlacementChanged(object sender, EventArgs e)
		{
			// The two placement selectors mirror each other. Setting SelectedIndex here raises
			// cbPlacement_SelectedIndexChanged, whose own equality check finds the placement
			// already equal and stops, so the updates cannot loop.
			if (_watermark.Placement != placementControl1.Placement)
			{
				_watermark.Placement = placementControl1.Placement;
				cbPlacement.SelectedIndex = (int) _watermark.Placement;

				_cfg.Placement = _watermark.Placement;
			}
		}

		private void cbPlacement_SelectedIndexChanged(object sender, EventArgs e)
		{
			// This is the mirror of the placement-grid handler; assigning
			// placementControl1.Placement fires that handler, and its guard then stops.
			if ((int) _watermark.Placement != cbPlacement.SelectedIndex)
			{
				_watermark.Placement = (WatermarkPlacement) cbPlacement.SelectedIndex;
				placementControl1.Placement = _watermark.Placement;

				_cfg.Placement = _watermark.Placement;
			}
		}
		
		private void chkAbsolute_CheckedChanged(object sender, EventArgs e)
		{
			_watermark.UseAbsolutePositioning = chkAbsolute.Checked;
		    bool val = !_watermark.UseAbsolutePositioning;
		    _cfg.UseAbsolutePositioning = _watermark.UseAbsolutePositioning;
		    placementControl1.Enabled = val;
			cbPlacement.Enabled = !_watermark.UseAbsolutePositioning;
			btnPositionAdvanced.Enabled = _watermark.UseAbsolutePositioning;
		}
		
		private void btnPositionAdvanced_Click(object sender, EventArgs e)
		{
			// The dialog edits the same watermark and config; loadControls afterwards makes the
			// controls show whatever the dialog left in them.
			using (LogoWatermarkForm sub = new LogoWatermarkForm(_watermark, _cfg))
			{
				sub.ShowAppearanceTab();
				sub.ShowDialog();
				loadControls();
			}
		}
		
		void btnBrowseImage_Click(object sender, EventArgs e)
		{
			//open the dialog
			openFileDialog1.InitialDirectory = _cfg.LastUsedFolder3;
			
			if (System.Windows.Forms.DialogResult.OK == openFileDialog1.ShowDialog())
			{
				// Stores the chosen file's folder so that the next browse starts there.
				_cfg.LastUsedFolder3 = System.IO.Path.GetDirectoryName(openFileDialog1.FileName);
				_watermark.ImageFile = openFileDialog1.FileName;
				// Setting the text also raises tbImageFile_TextChanged, which assigns the same
				// name to the watermark and config again.
				tbImageFile.Text = openFileDialog1.FileName;
				
				_cfg.ImageFile = openFileDialog1.FileName;
				
				displayImage();
			}
			
		}
		
		void displayImage()
		{
			try
			{
				// With no image, the preview is left as it was.
				if (_watermark.Image != null)
				{
					System.Drawing.Image thumbnail;
					
					//calculate thumbnail size
					
					if (_watermark.Image.Width < _watermark.Image.Height)
					{
						//height based
						int height = pictureBox1.Height;
						int width = pictureBox1.Width * _watermark.Image.Width / _watermark.Image.Height;
						
						thumbnail = new System.Drawing.Bitmap(width, height);
					}
					else
					{
						//width based
						int width = pictureBox1.Width;
						int height = pictureBox1.Height * _watermark.Image.Height / _watermark.Image.Width;
						
						thumbnail = new System.Drawing.Bitmap(width, height);
					}

					
					using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(thumbnail))
					{
						g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
						g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
						
						g.DrawImage(_watermark.Image, 
						            new System.Drawing.Rectangle(0, 0, thumbnail.Width, thumbnail.Height),
						            new System.Drawing.Rectangle(0, 0, _watermark.Image.Width, _watermark.Image.Height),
						            System.Drawing.GraphicsUnit.Pixel);
					}
					
					// CenterImage draws the prepared thumbnail unscaled in the middle of the box.
					pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
					pictureBox1.Image = thumbnail;
				}
				
			}
			catch (Exception ex)
			{
				// Any failure is shown to the user and clears the preview.
				MessageBox.Show(ex.Message, StringTable.cyb(38963));
				pictureBox1.Image = null;
			}
		}

        void pictureBox1_MouseClick(object sender, MouseEventArgs e)
        {
            // A right click cancels pick mode, a left click while picking samples the color, and
            // otherwise a click opens the browse dialog.
            if (e.Button == MouseButtons.Right)
            {
                chkTransparentColor.Capture = false;
                chkTransparentColor.Checked = false;
                Cursor = Cursors.Default;

                _isPaletteOpened = false;
            }
            else if (_isPaletteOpened)
            {
                pickColor();
            }
            else
            {
                btnBrowseImage_Click(this, EventArgs.Empty);
            }
        }

        void tbImageFile_TextChanged(object sender, EventArgs e)
        {
            try
            {
                _watermark.ImageFile = tbImageFile.Text;

                _cfg.ImageFile = _watermark.ImageFile;
            }
            catch
            {

            }
        }

        private void btnImageInWizard_Click(object sender, EventArgs e)
		{
			using (LogoWatermarkForm ctrl = new LogoWatermarkForm(_watermark, _cfg))
			{
			    ctrl.ShowDialog();
			    
			    loadControls();
			}
		}

        private void btnPickTranspColor_Click(object sender, EventArgs e)
        {
            if (!_isPaletteOpened)
            {
                // AutoCheck is off, so the pressed look is set here by code, together with a
                // crosshair cursor and the flag that routes the next preview click to pickColor.
                chkTransparentColor.Capture = true;
                chkTransparentColor.Checked = true;
                Cursor = Cursors.Cross;

                _isPaletteOpened = true;
            }
        }

        /// <summary>
        /// Leaves pick mode first, then samples the color. Assigning ForeColor raises
        /// ClrTransparentColorForeColorChanged, which stores the color.
        /// </summary>
        private void pickColor()
        {
            chkTransparentColor.Capture = false;
            chkTransparentColor.Checked = false;
            Cursor = Cursors.Default;
            _isPaletteOpened = false;

            // Get the pixel color at the cursor position
            using (var bmp = new System.Drawing.Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format32bppPArgb))
            {
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bmp))
                {
                    // Screen coordinates are used, so the sampled color is whatever is displayed
                    // under the cursor, including the thumbnail drawn over its checkered
                    // background.
                    graphics.CopyFromScreen(Control.MousePosition.X, Control.MousePosition.Y, 0, 0, new System.Drawing.Size(1, 1));
                    clrTransparentColor.ForeColor = bmp.GetPixel(0, 0);
                }
            }
        }

        /// <summary>
        /// This is the only path from the swatch to the watermark and config; it is detached while
        /// loadControls sets the swatch.
        /// </summary>
        private void ClrTransparentColorForeColorChanged(object sender, EventArgs e)
        {
            _watermark.TransparentColor = clrTransparentColor.ForeColor;
            _cfg.TransparentColor = _watermark.TransparentColor;
        }
	}
}
