using System;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Watermarking.Presets;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Options pane of the logo with text preset, as the logo pane: the logo file, the text with
	/// its font and colour, placement and transparency; Advanced opens WatermarkLogoForm.
	/// </summary>
	public class LogoWithTextOptions : UserControl
	{
		private readonly LogoWithText _watermark;
		private readonly Config _cfg;
		private readonly TextBox txtImageFile = new TextBox();
		private readonly Button btnBrowse = new Button();
		private readonly TextBox txtText = new TextBox();
		private readonly FontControl fontControl = new FontControl();
		private readonly ColorControl colorControl = new ColorControl();
		private readonly PlacementControl placementControl = new PlacementControl();
		private readonly TrackBar trkTransparency = new TrackBar();
		private readonly Button btnAdvanced = new Button();
		private bool updating;

		public LogoWithTextOptions(LogoWithText watermark, Config cfg)
		{
			_watermark = watermark;
			_cfg = cfg;

			TableLayoutPanel table = new TableLayoutPanel();
			table.Dock = DockStyle.Fill;
			table.ColumnCount = 2;
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			btnBrowse.Text = "...";
			btnBrowse.Width = 30;
			Panel file = new Panel();
			file.Height = 24;
			txtImageFile.Dock = DockStyle.Fill;
			btnBrowse.Dock = DockStyle.Right;
			file.Controls.Add(txtImageFile);
			file.Controls.Add(btnBrowse);
			fontControl.BorderStyle = CustomBorderStyle.Flat;
			fontControl.Height = 22;
			colorControl.BorderStyle = CustomBorderStyle.Flat;
			colorControl.Height = 22;
			trkTransparency.Maximum = 100;
			trkTransparency.TickFrequency = 10;
			btnAdvanced.Text = Startup.Translator.GetString("Advanced", "Advanced...");
			placementControl.Size = new Size(90, 90);

			Control[] controls = { file, txtText, fontControl, colorControl, placementControl, trkTransparency, btnAdvanced };
			string[] labels = { "Logo file", Constants.Text, "Font", "Color", "Placement", Constants.Transparency, "" };
			for (int i = 0; i < controls.Length; i++)
			{
				Label l = new Label();
				l.Text = labels[i].Length == 0 ? "" : Startup.Translator.GetString(labels[i], labels[i]);
				l.AutoSize = true;
				l.Anchor = AnchorStyles.Left;
				if (!(controls[i] is PlacementControl))
					controls[i].Anchor = AnchorStyles.Left | AnchorStyles.Right;
				table.RowCount++;
				table.Controls.Add(l, 0, i);
				table.Controls.Add(controls[i], 1, i);
			}
			Controls.Add(table);
			Name = "LogoWithTextOptions";
			Size = new Size(300, 320);

			GetConfigValues();

			txtImageFile.TextChanged += Changed;
			txtText.TextChanged += Changed;
			fontControl.FontChanged += Changed;
			colorControl.ForeColorChanged += Changed;
			placementControl.PlacementChanged += Changed;
			trkTransparency.ValueChanged += Changed;
			btnBrowse.Click += btnBrowse_Click;
			btnAdvanced.Click += btnAdvanced_Click;
			Startup.Translator.LocalizeForm(this);
		}

		protected override void OnParentChanged(EventArgs e)
		{
			if (Parent != null)
				GetConfigValues();
			else if (_cfg.Subsection)
				_cfg.Save();
			base.OnParentChanged(e);
		}

		private void GetConfigValues()
		{
			updating = true;
			if (!string.IsNullOrEmpty(_cfg.ImageFile) && System.IO.File.Exists(_cfg.ImageFile))
				_watermark.ImageFile = _cfg.ImageFile;
			_watermark.Text = _cfg.WatermarkText;
			_watermark.Font = _cfg.Font;
			_watermark.TextColor = _cfg.TextColor;
			_watermark.Placement = _cfg.Placement;
			_watermark.Transparency = _cfg.Transparency;
			UpdateControls();
			updating = false;
		}

		private void UpdateControls()
		{
			bool wasUpdating = updating;
			updating = true;
			txtImageFile.Text = _watermark.ImageFile ?? "";
			txtText.Text = _watermark.Text ?? "";
			fontControl.Font = _watermark.Font;
			colorControl.ForeColor = _watermark.TextColor;
			placementControl.Placement = _watermark.Placement;
			trkTransparency.Value = Math.Max(0, Math.Min(100, _watermark.Transparency));
			updating = wasUpdating;
		}

		private void Changed(object sender, EventArgs e)
		{
			if (updating)
				return;
			if (sender == txtImageFile && System.IO.File.Exists(txtImageFile.Text))
			{
				try
				{
					_watermark.ImageFile = txtImageFile.Text;
					_cfg.ImageFile = _watermark.ImageFile;
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "Error");
				}
			}
			_cfg.WatermarkText = _watermark.Text = txtText.Text;
			_cfg.Font = _watermark.Font = fontControl.Font;
			_cfg.TextColor = _watermark.TextColor = colorControl.ForeColor;
			_cfg.Placement = _watermark.Placement = placementControl.Placement;
			_cfg.Transparency = _watermark.Transparency = trkTransparency.Value;
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Filter = "Images|*.png;*.jpg;*.jpeg;*.gif;*.bmp;*.tif;*.tiff|*.*|*.*";
				if (dlg.ShowDialog() == DialogResult.OK)
					txtImageFile.Text = dlg.FileName;
			}
		}

		private void btnAdvanced_Click(object sender, EventArgs e)
		{
			using (WatermarkLogoForm dlg = new WatermarkLogoForm(_watermark, _cfg))
				dlg.ShowDialog();
			UpdateControls();
		}
	}
}
