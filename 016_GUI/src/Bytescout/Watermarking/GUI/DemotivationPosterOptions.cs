using System;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Watermarking.Presets;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Options pane of the demotivation poster preset, kept in Config.Demotivator* as the LOLCat
	/// pane keeps its own: the two texts with their fonts and colours, the width, the background
	/// and frame colours.
	/// </summary>
	public class DemotivationPosterOptions : UserControl
	{
		private readonly DemotivationPoster _watermark;
		private readonly Config _cfg;
		private readonly TextBox txtText1 = new TextBox();
		private readonly TextBox txtText2 = new TextBox();
		private readonly FontControl fontControl1 = new FontControl();
		private readonly FontControl fontControl2 = new FontControl();
		private readonly ColorControl colorText1 = new ColorControl();
		private readonly ColorControl colorText2 = new ColorControl();
		private readonly NumericUpDown numMaxWidth = new NumericUpDown();
		private readonly ColorControl colorBack = new ColorControl();
		private readonly ColorControl colorFrame = new ColorControl();
		private bool updating;

		public DemotivationPosterOptions(DemotivationPoster watermark, Config cfg)
		{
			_watermark = watermark;
			_cfg = cfg;

			TableLayoutPanel table = new TableLayoutPanel();
			table.Dock = DockStyle.Fill;
			table.ColumnCount = 2;
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			numMaxWidth.Maximum = 10000;
			Control[] controls = { txtText1, fontControl1, colorText1, txtText2, fontControl2, colorText2, numMaxWidth, colorBack, colorFrame };
			string[] labels = { "Title", "Title font", "Title color", "Text", "Text font", "Text color", "Max width", "Background", "Frame" };
			for (int i = 0; i < controls.Length; i++)
			{
				Label l = new Label();
				l.Text = Startup.Translator.GetString("Demotivator" + labels[i], labels[i]);
				l.AutoSize = true;
				l.Anchor = AnchorStyles.Left;
				controls[i].Anchor = AnchorStyles.Left | AnchorStyles.Right;
				controls[i].Height = 22;
				if (controls[i] is ColorControl)
					((ColorControl)controls[i]).BorderStyle = CustomBorderStyle.Flat;
				if (controls[i] is FontControl)
					((FontControl)controls[i]).BorderStyle = CustomBorderStyle.Flat;
				table.RowCount++;
				table.Controls.Add(l, 0, i);
				table.Controls.Add(controls[i], 1, i);
			}
			Controls.Add(table);
			Name = "DemotivationPosterOptions";
			Size = new Size(300, 280);

			GetConfigValues();

			txtText1.TextChanged += Changed;
			txtText2.TextChanged += Changed;
			fontControl1.FontChanged += Changed;
			fontControl2.FontChanged += Changed;
			colorText1.ForeColorChanged += Changed;
			colorText2.ForeColorChanged += Changed;
			numMaxWidth.ValueChanged += Changed;
			colorBack.ForeColorChanged += Changed;
			colorFrame.ForeColorChanged += Changed;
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
			_watermark.Text1 = _cfg.DemotivatorText1;
			_watermark.Text2 = _cfg.DemotivatorText2;
			_watermark.Font1 = _cfg.DemotivatorFont1;
			_watermark.Font2 = _cfg.DemotivatorFont2;
			_watermark.TextColor1 = _cfg.DemotivatorTextColor1;
			_watermark.TextColor2 = _cfg.DemotivatorTextColor2;
			_watermark.MaxWidth = _cfg.DemotivatorMaxWidth;
			_watermark.BackgroundColor = _cfg.DemotivatorBackColor;
			_watermark.FrameColor = _cfg.DemotivatorFrameColor;

			txtText1.Text = _watermark.Text1;
			txtText2.Text = _watermark.Text2;
			fontControl1.Font = _watermark.Font1;
			fontControl2.Font = _watermark.Font2;
			colorText1.ForeColor = _watermark.TextColor1;
			colorText2.ForeColor = _watermark.TextColor2;
			numMaxWidth.Value = Math.Max(numMaxWidth.Minimum, Math.Min(numMaxWidth.Maximum, _watermark.MaxWidth));
			colorBack.ForeColor = _watermark.BackgroundColor;
			colorFrame.ForeColor = _watermark.FrameColor;
			updating = false;
		}

		private void Changed(object sender, EventArgs e)
		{
			if (updating)
				return;
			_cfg.DemotivatorText1 = _watermark.Text1 = txtText1.Text;
			_cfg.DemotivatorText2 = _watermark.Text2 = txtText2.Text;
			_cfg.DemotivatorFont1 = _watermark.Font1 = fontControl1.Font;
			_cfg.DemotivatorFont2 = _watermark.Font2 = fontControl2.Font;
			_cfg.DemotivatorTextColor1 = _watermark.TextColor1 = colorText1.ForeColor;
			_cfg.DemotivatorTextColor2 = _watermark.TextColor2 = colorText2.ForeColor;
			_cfg.DemotivatorMaxWidth = _watermark.MaxWidth = (int)numMaxWidth.Value;
			_cfg.DemotivatorBackColor = _watermark.BackgroundColor = colorBack.ForeColor;
			_cfg.DemotivatorFrameColor = _watermark.FrameColor = colorFrame.ForeColor;
		}
	}
}
