/*
 * A WinForms user control edits an image stamp's settings and keeps a Stamp object, a Config and
 * the on-screen controls in step. When the control gets a parent, it copies config values into the
 * stamp, copies stamp values into the controls, and redraws a colorized thumbnail. When it loses
 * its parent, it saves the config if cfg.Subsection is set. Each control handler writes its change
 * to the stamp and then to the config. Two buttons open StampSettingsForm3 modally and then
 * refresh the controls and the preview.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Bytescout.Watermarking.Presets;
using Bytescout.Watermarking;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Bytescout.Watermarking.GUI {
	public class StampOptions : UserControl {
		/// <summary>
		/// The stamp being edited; every handler updates it first and then copies the same value
		/// into cfg.
		/// </summary>
		Stamp watermark;
		Config cfg;
		/// <summary>
		/// Localized prefix for the transparency label, set in ApplyToUserInterface; the trackbar
		/// handler reads it and is only attached after that assignment.
		/// </summary>
		string transparancyText;

		IContainer components;
		Button btnMoreOptions;
		OpenFileDialog openFileDialog1;
		GroupBox grpImage;
		Label lblTrackRight;
		Label lblTrackLeft;
		Label lblTransparency;
		TrackBar tbrTransparency;
		ColorComboBox cmbColorize;
		Label lblColorize;
		BorderPanel borderPanel;
		PictureBox picimg;
		StampComboBox cmbImageFile;
		Button btnOpenImage;
		Label lblImageFile;
		GroupBox grpPosition;
		CheckBox chkAbsolutePosition;
		Button button4;
		PlacementControl placementControl;
		ComboBox cmbPlacement;

		/// <summary>
		/// Only config-to-stamp loading happens here; filling the controls and hooking value-change
		/// handlers waits until OnParentChanged gives the control a parent.
		/// </summary>
		public StampOptions(Stamp watermark, Config cfg) {
			this.watermark = watermark;
			this.cfg = cfg;

			InitializeComponent();
			Startup.Localizer2.LocalizeForm(this);

			// Init placement combo
			cmbPlacement.Items.Add(Startup.Localizer2.GetString("TopLeft", "Top Left"));
			// Item order must match the integer values of WatermarkPlacement, because
			// SelectedIndex and Placement are cast to each other in both directions.
			cmbPlacement.Items.Add(Startup.Localizer2.GetString("TopMiddle", "Top Middle"));
			cmbPlacement.Items.Add(Startup.Localizer2.GetString("TopRight", "Top Right"));
			cmbPlacement.Items.Add(Startup.Localizer2.GetString("MiddleLeft", "Middle Left"));
			cmbPlacement.Items.Add(Startup.Localizer2.GetString("MiddleMiddle", "Middle Middle"));
			cmbPlacement.Items.Add(Startup.Localizer2.GetString("MiddleRight", "Middle Right"));
			cmbPlacement.Items.Add(Startup.Localizer2.GetString("BottomLeft", "Bottom Left"));
			cmbPlacement.Items.Add(Startup.Localizer2.GetString("BottomMiddle", "Bottom Middle"));
			cmbPlacement.Items.Add(Startup.Localizer2.GetString("BottomRight", "Bottom Right"));

			// Init stamp from config
			UpdateUserInterface();
		}

		/// <summary>
		/// A null Parent means the control was detached, which is the point where the config is
		/// saved, and only when Subsection is true.
		/// </summary>
		protected override void OnParentChanged(EventArgs e) {
			if (Parent != null) {
				UpdateUserInterface();
				ApplyToUserInterface();
				UpdateLivePreviewPanel();
			} else {

				// save the config
				if (cfg.Subsection)
					cfg.Save();
			}

			base.OnParentChanged(e);
		}

		void UpdateUserInterface() {
			// If assigning ImageFile throws, the exception is swallowed so the remaining settings
			// still load.
			try {
				watermark.ImageFile = cfg.StampImage;
			} catch {
			}

			watermark.Transparency = cfg.Transparency;
			watermark.Placement = cfg.Placement;
			watermark.Margins = new WatermarkMargins(cfg.LeftMargin, cfg.TopMargin, cfg.RightMargin, cfg.BottomMargin, cfg.MarginUnits);
			watermark.Angle = cfg.ImageRotation;
			watermark.Scale = cfg.ImageScale;
			watermark.ColorizeRed = cfg.ColorizeRed;
			watermark.ColorizeGreen = cfg.ColorizeGreen;
			watermark.ColorizeBlue = cfg.ColorizeBlue;
			watermark.UseAbsolutePositioning = cfg.UseAbsolutePositioning;
			watermark.AbsoluteCoordinateUnits = cfg.AbsoluteCoordinateUnits;
			watermark.AbsoluteX = cfg.AbsoluteX;
			watermark.AbsoluteY = cfg.AbsoluteY;
		}

		void ApplyToUserInterface() {
			// Handlers are detached so the assignments below don't write back into stamp and cfg;
			// without this, selecting Color.Empty in cmbColorize would fire m_ColorSelChanged and
			// open the options dialog.
			tbrTransparency.ValueChanged -= m_TransparencyTrackValueChanged;
			placementControl.PlacementChanged -= m_PlacementControlPlacementChanged;
			cmbPlacement.SelectedIndexChanged -= m_cmbPlacement_SelectedIndexChanged;
			cmbImageFile.SelectedIndexChanged -= m_ImageFileSelChanged;
			cmbColorize.SelectedIndexChanged -= m_ColorSelChanged;
			chkAbsolutePosition.CheckedChanged -= m_chkAbsolutePosition_CheckedChanged;

			cmbImageFile.Text = watermark.ImageFile;
			transparancyText = Startup.Localizer2.GetString("Logo:None", "Logo: None");
			lblTransparency.Text = string.Format("{0} {1}%", transparancyText, watermark.Transparency);
			tbrTransparency.Value = watermark.Transparency;
			placementControl.Placement = watermark.Placement;
			cmbPlacement.SelectedIndex = (int)watermark.Placement;
			chkAbsolutePosition.Checked = watermark.UseAbsolutePositioning;

			// Only R, G and B are compared, so alpha is ignored; if no item matches, wantedcol
			// stays Color.Empty.
			Color realcol = Color.FromArgb(watermark.ColorizeRed, watermark.ColorizeGreen, watermark.ColorizeBlue);
			Color wantedcol = Color.Empty;

			foreach (Color c in cmbColorize.Items)
				if (c.R == realcol.R && c.G == realcol.G && c.B == realcol.B) {
					wantedcol = c;
					break;
				}

			// For example, colorize values 10,20,30 with no such color in the list select
			// Color.Empty.
			cmbColorize.SelectedItem = wantedcol;
			// Absolute positioning disables both preset placement controls and enables the
			// coordinates button.
			placementControl.Enabled = !watermark.UseAbsolutePositioning;
			cmbPlacement.Enabled = !watermark.UseAbsolutePositioning;
			button4.Enabled = watermark.UseAbsolutePositioning;

			tbrTransparency.ValueChanged += m_TransparencyTrackValueChanged;
			placementControl.PlacementChanged += m_PlacementControlPlacementChanged;
			cmbPlacement.SelectedIndexChanged += m_cmbPlacement_SelectedIndexChanged;
			cmbImageFile.SelectedIndexChanged += m_ImageFileSelChanged;
			cmbColorize.SelectedIndexChanged += m_ColorSelChanged;
			chkAbsolutePosition.CheckedChanged += m_chkAbsolutePosition_CheckedChanged;
		}

		void m_TransparencyTrackValueChanged(object sender, EventArgs e) {
			// Skips the update when the value is unchanged, so reassigning the same value does not
			// touch cfg.
			if (watermark.Transparency != tbrTransparency.Value) {
				watermark.Transparency = tbrTransparency.Value;
				cfg.Transparency = watermark.Transparency;
				lblTransparency.Text = string.Format("{0} {1}%", transparancyText, watermark.Transparency);
			}
		}

		void m_PlacementControlPlacementChanged(object sender, EventArgs e) {
			// The grid and the combo mirror each other; setting cmbPlacement here fires its
			// handler, whose equality check then stops the loop.
			if (watermark.Placement != placementControl.Placement) {
				watermark.Placement = placementControl.Placement;
				cmbPlacement.SelectedIndex = (int)watermark.Placement;
				cfg.Placement = placementControl.Placement;
			}
		}

		void m_cmbPlacement_SelectedIndexChanged(object sender, EventArgs e) {
			// Counterpart of the grid handler; setting placementControl.Placement fires
			// PlacementChanged, which finds the values already equal.
			if (watermark.Placement != (WatermarkPlacement)cmbPlacement.SelectedIndex) {
				watermark.Placement = (WatermarkPlacement)cmbPlacement.SelectedIndex;
				placementControl.Placement = watermark.Placement;
				cfg.Placement = watermark.Placement;
			}
		}

		void m_chkAbsolutePosition_CheckedChanged(object sender, EventArgs e) {
			watermark.UseAbsolutePositioning = chkAbsolutePosition.Checked;
			placementControl.Enabled = !watermark.UseAbsolutePositioning;
			cmbPlacement.Enabled = !watermark.UseAbsolutePositioning;
			cfg.UseAbsolutePositioning = watermark.UseAbsolutePositioning;
			button4.Enabled = watermark.UseAbsolutePositioning;
		}

		/// <summary>
		/// The dialog edits stamp and cfg directly, so controls and preview are re-synced
		/// afterwards whatever the dialog result.
		/// </summary>
		void m_SetMargin(object sender, EventArgs e) {
			using (StampSettingsForm3 margin = new StampSettingsForm3(watermark, cfg)) {
				margin.ShowDialog();

				// Update User Interface
				ApplyToUserInterface();

				// Update Live Preview Panel
				UpdateLivePreviewPanel();
			}
		}

		void OpenImagePressed(object sender, EventArgs e) {
			// Opens in the last-used folder and, on OK, remembers the chosen file's directory for
			// next time.
			openFileDialog1.InitialDirectory = cfg.LastUsedFolder3;

			if (openFileDialog1.ShowDialog() == DialogResult.OK) {

				// Set LastUsedFolder
				cfg.LastUsedFolder3 = Path.GetDirectoryName(openFileDialog1.FileName);

				watermark.ImageFile = openFileDialog1.FileName;
				cmbImageFile.Text = watermark.ImageFile;
				cfg.StampImage = watermark.ImageFile;

				// Update Live Preview Panel
				UpdateLivePreviewPanel();
			}
		}

		void m_ImageFileSelChanged(object sender, EventArgs e) {
			// Assumes SelectedItem is a StampComboBoxItem and uses its name field as the image
			// path.
			watermark.ImageFile = ((StampComboBoxItem)cmbImageFile.SelectedItem).name;
			cfg.StampImage = watermark.ImageFile;

			// Update Live Preview Panel
			UpdateLivePreviewPanel();
		}

		/// <summary>
		/// Fits the image inside picimg, keeping its aspect ratio. With a 75x75 box, a 200x100
		/// image gives 75x37, a 100x200 image gives 37x75, and a square image gives 75x75.
		/// </summary>
		void UpdateLivePreviewPanel() {
			try {
				Image img = watermark.Image;

				if (img != null) {

					// Calculate scaled image size
					int newWidth = watermark.Image.Width;
					int newHeight = watermark.Image.Height;
					if (newWidth < newHeight)
						newWidth = (picimg.Width * watermark.Image.Width) / watermark.Image.Height;
					else
						newWidth = picimg.Width;
					newHeight = watermark.Image.Width < watermark.Image.Height ? picimg.Height : (picimg.Height * watermark.Image.Height) / watermark.Image.Width;

					// Create new bitmap
					Image im = new Bitmap(newWidth, newHeight);
					Graphics g = Graphics.FromImage(im);

					// Downsample image
					g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
					g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

					// Colorize image
					ImageAttributes imageAttributes = new ImageAttributes();
					// Identity rows keep the pixel; the fifth row adds colorize/255 to red, green
					// and blue. For example, colorize (255,0,0) adds 1.0 to red, pushing it to
					// full while green, blue and alpha stay.
					float[][] colorMatrixElements = {
						new float[5] {1, 0, 0, 0, 0},
						new float[5] {0, 1, 0, 0, 0},
						new float[5] {0, 0, 1, 0, 0},
						new float[5] {0, 0, 0, 1, 0},
						new float[6] {1f*watermark.ColorizeRed/255, 1f*watermark.ColorizeGreen/255, 1f*watermark.ColorizeBlue/255, 0, 0, 1}
					};
					ColorMatrix colorMatrix = new ColorMatrix(colorMatrixElements);
					imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
					// One DrawImage call both resamples the whole source into the target rectangle
					// and applies the color matrix.
					g.DrawImage(watermark.Image, new Rectangle(0, 0, newWidth, newHeight), 0, 0, watermark.Image.Width, watermark.Image.Height, GraphicsUnit.Pixel, imageAttributes);
					
					// Destroy graphics object
					g.Dispose();

					// Adjust image properties and set image
					picimg.SizeMode = PictureBoxSizeMode.CenterImage;
					picimg.Image = im;
				}
			} catch (Exception e) {
				MessageBox.Show(e.Message, "Error");
				picimg.Image = null;
			}
		}

		void m_ColorSelChanged(object sender, EventArgs e) {
			Color col = (Color)cmbColorize.SelectedItem;

			// An Empty entry does not change the colorize values; it opens the More Options dialog
			// instead. The preview is refreshed in both cases.
			if (col != Color.Empty) {
				watermark.ColorizeRed = col.R;
				watermark.ColorizeGreen = col.G;
				watermark.ColorizeBlue = col.B;

				cfg.ColorizeRed = watermark.ColorizeRed;
				cfg.ColorizeGreen = watermark.ColorizeGreen;
				cfg.ColorizeBlue = watermark.ColorizeBlue;

			} else
				m_SetMargin(this, EventArgs.Empty);

			// Update Live Preview Panel
			UpdateLivePreviewPanel();
		}

		void m_UseAbsCoordinates(object sender, EventArgs e) {
			// Same dialog as More Options, but switched to its position tab before showing.
			using (StampSettingsForm3 coords = new StampSettingsForm3(watermark, cfg)) {
				coords.ShowPositionTab();
				coords.ShowDialog();
				ApplyToUserInterface();

				// Update Live Preview Panel
				UpdateLivePreviewPanel();
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Click handlers for the three buttons are wired here, while value-change handlers are
		/// attached in ApplyToUserInterface.
		/// </summary>
		void InitializeComponent() {
			btnMoreOptions = new Button();
			openFileDialog1 = new OpenFileDialog();
			grpImage = new GroupBox();
			lblTrackRight = new Label();
			lblTrackLeft = new Label();
			lblTransparency = new Label();
			tbrTransparency = new TrackBar();
			cmbColorize = new ColorComboBox();
			lblColorize = new Label();
			borderPanel = new BorderPanel();
			picimg = new PictureBox();
			cmbImageFile = new StampComboBox();
			btnOpenImage = new Button();
			lblImageFile = new Label();
			grpPosition = new GroupBox();
			chkAbsolutePosition = new CheckBox();
			button4 = new Button();
			placementControl = new PlacementControl();
			cmbPlacement = new ComboBox();
			grpImage.SuspendLayout();
			((ISupportInitialize)tbrTransparency).BeginInit();
			borderPanel.SuspendLayout();
			((ISupportInitialize)picimg).BeginInit();
			grpPosition.SuspendLayout();
			SuspendLayout();

			// btnMoreOptions
			btnMoreOptions.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnMoreOptions.Location = new Point(161, 280);
			btnMoreOptions.Name = "btnMoreOptions";
			btnMoreOptions.Size = new Size(146, 23);
			btnMoreOptions.TabIndex = 2;
			btnMoreOptions.Text = "More Options...";
			btnMoreOptions.UseVisualStyleBackColor = true;
			btnMoreOptions.Click += m_SetMargin;

			// openFileDialog1
			openFileDialog1.Filter = "Image Files|*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff|All Files|*.*";
			openFileDialog1.SupportMultiDottedExtensions = true;
			openFileDialog1.Title = "Open Image";

			// grpImage
			grpImage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			grpImage.Controls.Add(lblTrackRight);
			grpImage.Controls.Add(lblTrackLeft);
			grpImage.Controls.Add(lblTransparency);
			grpImage.Controls.Add(tbrTransparency);
			grpImage.Controls.Add(cmbColorize);
			grpImage.Controls.Add(lblColorize);
			grpImage.Controls.Add(borderPanel);
			grpImage.Controls.Add(cmbImageFile);
			grpImage.Controls.Add(btnOpenImage);
			grpImage.Controls.Add(lblImageFile);
			grpImage.Location = new Point(3, 3);
			grpImage.Name = "grpImage";
			grpImage.Size = new Size(304, 181);
			grpImage.TabIndex = 4;
			grpImage.TabStop = false;
			grpImage.Text = "Image";

			// lblTrackRight
			lblTrackRight.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			lblTrackRight.Location = new Point(234, 155);
			lblTrackRight.Name = "lblTrackRight";
			lblTrackRight.Size = new Size(60, 13);
			lblTrackRight.TabIndex = 63;
			lblTrackRight.Text = "100%";

			// lblTrackLeft
			lblTrackLeft.Location = new Point(6, 155);
			lblTrackLeft.Name = "lblTrackLeft";
			lblTrackLeft.Size = new Size(48, 13);
			lblTrackLeft.TabIndex = 62;
			lblTrackLeft.Text = "0%";
			lblTrackLeft.TextAlign = ContentAlignment.TopRight;

			// lblTransparency
			lblTransparency.Location = new Point(6, 132);
			lblTransparency.Name = "lblTransparency";
			lblTransparency.Size = new Size(288, 13);
			lblTransparency.TabIndex = 61;
			lblTransparency.Text = "Logo: None";

			// tbrTransparency
			tbrTransparency.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tbrTransparency.AutoSize = false;
			tbrTransparency.Location = new Point(77, 151);
			tbrTransparency.Maximum = 100;
			tbrTransparency.Name = "tbrTransparency";
			tbrTransparency.Size = new Size(151, 24);
			tbrTransparency.TabIndex = 60;
			tbrTransparency.TickFrequency = 5;
			tbrTransparency.TickStyle = TickStyle.None;

			// cmbColorize
			cmbColorize.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			cmbColorize.DrawMode = DrawMode.OwnerDrawFixed;
			cmbColorize.DropDownHeight = 300;
			cmbColorize.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbColorize.IntegralHeight = false;
			cmbColorize.Location = new Point(171, 62);
			cmbColorize.Name = "cmbColorize";
			cmbColorize.Size = new Size(123, 21);
			cmbColorize.TabIndex = 2;

			// lblColorize
			lblColorize.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			lblColorize.Location = new Point(171, 46);
			lblColorize.Name = "lblColorize";
			lblColorize.Size = new Size(123, 13);
			lblColorize.TabIndex = 54;
			lblColorize.Text = "Colorize:";

			// borderPanel
			borderPanel.Controls.Add(picimg);
			borderPanel.LineStyle = BorderPanel.BorderLineStyle.Sunken;
			borderPanel.Location = new Point(85, 46);
			borderPanel.Name = "borderPanel";
			borderPanel.Padding = new Padding(2, 2, 3, 3);
			borderPanel.Size = new Size(80, 80);
			borderPanel.TabIndex = 53;

			// picimg
			picimg.BackColor = Color.White;
			picimg.Dock = DockStyle.Fill;
			picimg.Location = new Point(2, 2);
			picimg.Name = "picimg";
			picimg.Size = new Size(75, 75);
			picimg.TabIndex = 46;
			picimg.TabStop = false;

			// cmbImageFile
			cmbImageFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			cmbImageFile.DrawMode = DrawMode.OwnerDrawVariable;
			cmbImageFile.DropDownHeight = 300;
			cmbImageFile.IntegralHeight = false;
			cmbImageFile.Location = new Point(85, 19);
			cmbImageFile.Name = "cmbImageFile";
			cmbImageFile.Size = new Size(179, 21);
			cmbImageFile.TabIndex = 0;

			// btnOpenImage
			btnOpenImage.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnOpenImage.Location = new Point(270, 17);
			btnOpenImage.Name = "btnOpenImage";
			btnOpenImage.Size = new Size(24, 23);
			btnOpenImage.TabIndex = 1;
			btnOpenImage.Text = "...";
			btnOpenImage.UseVisualStyleBackColor = true;
			btnOpenImage.Click += OpenImagePressed;

			// lblImageFile
			lblImageFile.Location = new Point(6, 22);
			lblImageFile.Name = "lblImageFile";
			lblImageFile.Size = new Size(81, 13);
			lblImageFile.TabIndex = 44;
			lblImageFile.Text = "Image File:";

			// grpPosition
			grpPosition.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			grpPosition.Controls.Add(chkAbsolutePosition);
			grpPosition.Controls.Add(button4);
			grpPosition.Controls.Add(placementControl);
			grpPosition.Controls.Add(cmbPlacement);
			grpPosition.Location = new Point(3, 190);
			grpPosition.Name = "grpPosition";
			grpPosition.Size = new Size(304, 77);
			grpPosition.TabIndex = 5;
			grpPosition.TabStop = false;
			grpPosition.Text = "Position";

			// chkAbsolutePosition
			chkAbsolutePosition.Location = new Point(60, 47);
			chkAbsolutePosition.Name = "chkAbsolutePosition";
			chkAbsolutePosition.Size = new Size(92, 17);
			chkAbsolutePosition.TabIndex = 2;
			chkAbsolutePosition.Text = "Absolute";
			chkAbsolutePosition.UseVisualStyleBackColor = true;

			// button4
			button4.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			button4.Location = new Point(158, 43);
			button4.Name = "button4";
			button4.Size = new Size(136, 23);
			button4.TabIndex = 3;
			button4.Text = "Set Coordinates...";
			button4.UseVisualStyleBackColor = true;
			button4.Click += m_UseAbsCoordinates;

			// placementControl
			placementControl.Location = new Point(9, 19);
			placementControl.Name = "placementControl";
			placementControl.Size = new Size(45, 45);
			placementControl.TabIndex = 0;

			// cmbPlacement
			cmbPlacement.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			cmbPlacement.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbPlacement.FormattingEnabled = true;
			cmbPlacement.Location = new Point(60, 19);
			cmbPlacement.Name = "cmbPlacement";
			cmbPlacement.Size = new Size(234, 21);
			cmbPlacement.TabIndex = 1;

			// StampOptions
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(grpPosition);
			Controls.Add(grpImage);
			Controls.Add(btnMoreOptions);
			Name = "StampOptions";
			Size = new Size(310, 306);
			grpImage.ResumeLayout(false);
			((ISupportInitialize)tbrTransparency).EndInit();
			borderPanel.ResumeLayout(false);
			((ISupportInitialize)picimg).EndInit();
			grpPosition.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
