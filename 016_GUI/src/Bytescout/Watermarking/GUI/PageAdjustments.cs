using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Adjustments page: resize, resolution, effects and EXIF. As on the output page, each change
	/// is written both to AppConfig, which persists, and to OutputSettings, which is used for
	/// processing.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public class PageAdjustments : UserControl
	{
		private static readonly Effects[] EffectValues =
		{
			Effects.Grayscale, Effects.Sepia, Effects.BlurLight, Effects.BlurHard,
			Effects.TextureWeaveLight, Effects.TextureWeaveHard, Effects.TextureFiberLight, Effects.TextureFiberHard,
			Effects.TextureOilLight, Effects.TextureOilHard
		};

		private Panel panelCaption;
		private Label lblCaption;
		private Panel panelBody;
		private CheckBox chkResize;
		private ComboBox cmbResizeType;
		private Panel panelPixels;
		private NumericUpDown numWidth;
		private NumericUpDown numHeight;
		private ComboBox cmbFitWithin;
		private CheckBox chkDontEnlarge;
		private ResizePercentsSubpage percentsSubpage;
		private ResizeActualSubpage actualSubpage;
		private CheckBox chkResolution;
		private NumericUpDown numHorizontalResolution;
		private NumericUpDown numVerticalResolution;
		private CheckBox chkEffects;
		private CheckedListBox lstEffects;
		private CheckBox chkRemoveExif;
		private CheckBox[] chkExif;
		private TextBox[] txtExif;
		private bool updating;
		private int pendingEffect = -1;
		private bool pendingChecked;

		public PageAdjustments()
		{
			InitializeComponent();
			Startup.Translator.LocalizeForm(this);
			UpdateControls();
		}

		/// <summary>
		/// Loads the controls and OutputSettings from AppConfig.
		/// </summary>
		public void UpdateControls()
		{
			updating = true;
			Config cfg = Startup.AppConfig;
			OutputOptions o = Startup.OutputSettings;

			o.Resize = cfg.UseResize;
			o.ResizeType = cfg.ResizeType;
			o.ResizeWidthInPixels = cfg.ResizeWidthInPixels;
			o.ResizeHeightInPixels = cfg.ResizeHeightInPixels;
			o.ResizeFitWithin = cfg.ResizeFitWithin;
			o.DontEnlargeSmallImages = cfg.DontEnlargeSmallImages;
			o.ResizePercentage = cfg.ResizePercent;
			o.ResizeActualUnits = cfg.ResizeActualUnits;
			o.ResizeWidthInUnits = cfg.ResizeWidthInUnits;
			o.ResizeHeightInUnits = cfg.ResizeHeightInUnits;
			o.OverrideResolution = cfg.OverrideResolution;
			o.HorizontalResolution = cfg.HorizontalResolution;
			o.VerticalResolution = cfg.VerticalResolution;
			o.UseEffects = cfg.UseEffects;
			o.Effects = cfg.Effects;
			o.RemoveExif = cfg.RemoveExif;
			o.OverrideExifTitle = cfg.OverrideExifTitle;
			o.ExifTitle = cfg.ExifTitle;
			o.OverrideExifDescription = cfg.OverrideExifDescription;
			o.ExifDescription = cfg.ExifDescription;
			o.OverrideExifAuthor = cfg.OverrideExifAuthor;
			o.ExifAuthor = cfg.ExifAuthor;
			o.OverrideExifCopyright = cfg.OverrideExifCopyright;
			o.ExifCopyright = cfg.ExifCopyright;
			o.OverrideExifComments = cfg.OverrideExifComments;
			o.ExifComments = cfg.ExifComments;

			chkResize.Checked = o.Resize;
			cmbResizeType.SelectedIndex = (int)o.ResizeType;
			numWidth.Value = Clamp(numWidth, o.ResizeWidthInPixels);
			numHeight.Value = Clamp(numHeight, o.ResizeHeightInPixels);
			cmbFitWithin.SelectedIndex = (int)o.ResizeFitWithin;
			chkDontEnlarge.Checked = o.DontEnlargeSmallImages;
			percentsSubpage.UpdateControls();
			actualSubpage.UpdateControls();

			chkResolution.Checked = o.OverrideResolution;
			numHorizontalResolution.Value = Clamp(numHorizontalResolution, o.HorizontalResolution);
			numVerticalResolution.Value = Clamp(numVerticalResolution, o.VerticalResolution);

			chkEffects.Checked = o.UseEffects;
			for (int i = 0; i < EffectValues.Length; i++)
				lstEffects.SetItemChecked(i, (o.Effects & EffectValues[i]) == EffectValues[i]);

			chkRemoveExif.Checked = o.RemoveExif;
			bool[] overrides = { o.OverrideExifTitle, o.OverrideExifDescription, o.OverrideExifAuthor, o.OverrideExifCopyright, o.OverrideExifComments };
			string[] values = { o.ExifTitle, o.ExifDescription, o.ExifAuthor, o.ExifCopyright, o.ExifComments };
			for (int i = 0; i < chkExif.Length; i++)
			{
				chkExif[i].Checked = overrides[i];
				txtExif[i].Text = values[i] ?? "";
			}
			updating = false;
			UpdateEnabled();
		}

		private static decimal Clamp(NumericUpDown n, decimal value)
		{
			return Math.Max(n.Minimum, Math.Min(n.Maximum, value));
		}

		private void UpdateEnabled()
		{
			cmbResizeType.Enabled = chkResize.Checked;
			panelPixels.Visible = cmbResizeType.SelectedIndex == (int)ResizeType.Pixels;
			percentsSubpage.Visible = cmbResizeType.SelectedIndex == (int)ResizeType.Percentage;
			actualSubpage.Visible = cmbResizeType.SelectedIndex == (int)ResizeType.Actual;
			panelPixels.Enabled = percentsSubpage.Enabled = actualSubpage.Enabled = chkResize.Checked;
			numHorizontalResolution.Enabled = numVerticalResolution.Enabled = chkResolution.Checked;
			lstEffects.Enabled = chkEffects.Checked;
			for (int i = 0; i < chkExif.Length; i++)
			{
				chkExif[i].Enabled = !chkRemoveExif.Checked;
				txtExif[i].Enabled = !chkRemoveExif.Checked && chkExif[i].Checked;
			}
		}

		private void Changed(object sender, EventArgs e)
		{
			if (updating)
				return;
			Config cfg = Startup.AppConfig;
			OutputOptions o = Startup.OutputSettings;

			cfg.UseResize = o.Resize = chkResize.Checked;
			cfg.ResizeType = o.ResizeType = (ResizeType)Math.Max(0, cmbResizeType.SelectedIndex);
			cfg.ResizeWidthInPixels = o.ResizeWidthInPixels = (int)numWidth.Value;
			cfg.ResizeHeightInPixels = o.ResizeHeightInPixels = (int)numHeight.Value;
			cfg.ResizeFitWithin = o.ResizeFitWithin = (FitWithin)Math.Max(0, cmbFitWithin.SelectedIndex);
			cfg.DontEnlargeSmallImages = o.DontEnlargeSmallImages = chkDontEnlarge.Checked;

			cfg.OverrideResolution = o.OverrideResolution = chkResolution.Checked;
			cfg.HorizontalResolution = o.HorizontalResolution = (int)numHorizontalResolution.Value;
			cfg.VerticalResolution = o.VerticalResolution = (int)numVerticalResolution.Value;

			Effects effects = Effects.None;
			for (int i = 0; i < EffectValues.Length; i++)
				if (i == pendingEffect ? pendingChecked : lstEffects.GetItemChecked(i))
					effects |= EffectValues[i];
			cfg.UseEffects = o.UseEffects = chkEffects.Checked;
			cfg.Effects = o.Effects = effects;

			cfg.RemoveExif = o.RemoveExif = chkRemoveExif.Checked;
			cfg.OverrideExifTitle = o.OverrideExifTitle = chkExif[0].Checked;
			cfg.ExifTitle = o.ExifTitle = txtExif[0].Text;
			cfg.OverrideExifDescription = o.OverrideExifDescription = chkExif[1].Checked;
			cfg.ExifDescription = o.ExifDescription = txtExif[1].Text;
			cfg.OverrideExifAuthor = o.OverrideExifAuthor = chkExif[2].Checked;
			cfg.ExifAuthor = o.ExifAuthor = txtExif[2].Text;
			cfg.OverrideExifCopyright = o.OverrideExifCopyright = chkExif[3].Checked;
			cfg.ExifCopyright = o.ExifCopyright = txtExif[3].Text;
			cfg.OverrideExifComments = o.OverrideExifComments = chkExif[4].Checked;
			cfg.ExifComments = o.ExifComments = txtExif[4].Text;

			UpdateEnabled();
		}

		private void lstEffects_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// the list takes the new state only after this event
			pendingEffect = e.Index;
			pendingChecked = e.NewValue == CheckState.Checked;
			Changed(sender, e);
			pendingEffect = -1;
		}

		private static NumericUpDown NewNumber(int x, int y, int max)
		{
			NumericUpDown n = new NumericUpDown();
			n.Location = new Point(x, y);
			n.Width = 80;
			n.Minimum = 1;
			n.Maximum = max;
			return n;
		}

		private static Label NewLabel(string text, int x, int y)
		{
			Label l = new Label();
			l.Text = text;
			l.Location = new Point(x, y + 3);
			l.AutoSize = true;
			return l;
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			panelCaption = new Panel();
			lblCaption = new Label();
			panelCaption.Dock = DockStyle.Top;
			panelCaption.Height = 40;
			panelCaption.BackColor = Color.White;
			panelCaption.Controls.Add(lblCaption);
			lblCaption.Dock = DockStyle.Fill;
			lblCaption.Font = new Font(Font, FontStyle.Bold);
			lblCaption.TextAlign = ContentAlignment.MiddleLeft;
			lblCaption.Text = Startup.Translator.GetString("Adjustments", "Image adjustments");

			panelBody = new Panel();
			panelBody.Dock = DockStyle.Fill;
			panelBody.AutoScroll = true;

			chkResize = new CheckBox();
			chkResize.Text = Startup.Translator.GetString("Resize", "Resize");
			chkResize.Location = new Point(10, 10);
			chkResize.AutoSize = true;
			cmbResizeType = new ComboBox();
			cmbResizeType.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbResizeType.Items.AddRange(new object[] { Constants.SizeInPixels, Constants.PercentageOfOriginal, Constants.ActualPrintSize });
			cmbResizeType.Location = new Point(120, 8);
			cmbResizeType.Width = 200;

			panelPixels = new Panel();
			panelPixels.Location = new Point(10, 36);
			panelPixels.Size = new Size(560, 90);
			numWidth = NewNumber(80, 0, 20000);
			numHeight = NewNumber(250, 0, 20000);
			cmbFitWithin = new ComboBox();
			cmbFitWithin.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbFitWithin.Items.AddRange(new object[] { Constants.WidthOnly, Constants.HeightOnly, Constants.WidthAndHeight, Constants.DoNotKeepAspectRatio });
			cmbFitWithin.Location = new Point(80, 30);
			cmbFitWithin.Width = 250;
			chkDontEnlarge = new CheckBox();
			chkDontEnlarge.Text = Startup.Translator.GetString("DontEnlarge", "Do not enlarge small images");
			chkDontEnlarge.Location = new Point(80, 60);
			chkDontEnlarge.AutoSize = true;
			panelPixels.Controls.AddRange(new Control[] { NewLabel(Startup.Translator.GetString("Width", "Width:"), 0, 0), numWidth, NewLabel(Startup.Translator.GetString("Height", "Height:"), 180, 0), numHeight, cmbFitWithin, chkDontEnlarge });

			percentsSubpage = new ResizePercentsSubpage();
			percentsSubpage.Location = new Point(10, 36);
			actualSubpage = new ResizeActualSubpage();
			actualSubpage.Location = new Point(10, 36);

			int y = 170;
			chkResolution = new CheckBox();
			chkResolution.Text = Startup.Translator.GetString("OverrideResolution", "Change resolution (DPI):");
			chkResolution.Location = new Point(10, y);
			chkResolution.AutoSize = true;
			numHorizontalResolution = NewNumber(220, y - 2, 2400);
			numVerticalResolution = NewNumber(310, y - 2, 2400);

			y += 32;
			chkEffects = new CheckBox();
			chkEffects.Text = Startup.Translator.GetString("Effects", "Effects");
			chkEffects.Location = new Point(10, y);
			chkEffects.AutoSize = true;
			lstEffects = new CheckedListBox();
			lstEffects.Location = new Point(120, y);
			lstEffects.Size = new Size(250, 100);
			lstEffects.CheckOnClick = true;
			lstEffects.Items.AddRange(new object[] { Constants.Grayscale, Constants.Sepia, Constants.BlurLight, Constants.BlurHard,
				Constants.TextureWeaveLight, Constants.TextureWeaveHard, Constants.TextureFiberLight, Constants.TextureFiberHard,
				Constants.TextureOilLight, Constants.TextureOilHard });

			y += 110;
			chkRemoveExif = new CheckBox();
			chkRemoveExif.Text = Startup.Translator.GetString("RemoveExif", "Remove EXIF information");
			chkRemoveExif.Location = new Point(10, y);
			chkRemoveExif.AutoSize = true;
			string[] exifNames = { "Title", "Description", "Author", "Copyright", "Comments" };
			chkExif = new CheckBox[exifNames.Length];
			txtExif = new TextBox[exifNames.Length];
			for (int i = 0; i < exifNames.Length; i++)
			{
				y += 26;
				chkExif[i] = new CheckBox();
				chkExif[i].Text = Startup.Translator.GetString("Exif" + exifNames[i], exifNames[i] + ":");
				chkExif[i].Location = new Point(30, y);
				chkExif[i].Width = 110;
				txtExif[i] = new TextBox();
				txtExif[i].Location = new Point(150, y);
				txtExif[i].Width = 300;
				chkExif[i].CheckedChanged += Changed;
				txtExif[i].TextChanged += Changed;
				panelBody.Controls.Add(chkExif[i]);
				panelBody.Controls.Add(txtExif[i]);
			}

			panelBody.Controls.AddRange(new Control[] { chkResize, cmbResizeType, panelPixels, percentsSubpage, actualSubpage,
				chkResolution, numHorizontalResolution, numVerticalResolution, chkEffects, lstEffects, chkRemoveExif });

			chkResize.CheckedChanged += Changed;
			cmbResizeType.SelectedIndexChanged += Changed;
			numWidth.ValueChanged += Changed;
			numHeight.ValueChanged += Changed;
			cmbFitWithin.SelectedIndexChanged += Changed;
			chkDontEnlarge.CheckedChanged += Changed;
			chkResolution.CheckedChanged += Changed;
			numHorizontalResolution.ValueChanged += Changed;
			numVerticalResolution.ValueChanged += Changed;
			chkEffects.CheckedChanged += Changed;
			lstEffects.ItemCheck += lstEffects_ItemCheck;
			chkRemoveExif.CheckedChanged += Changed;

			Controls.Add(panelBody);
			Controls.Add(panelCaption);
			Name = "PageAdjustments";
			Size = new Size(640, 400);
			ResumeLayout(false);
		}
	}
}
