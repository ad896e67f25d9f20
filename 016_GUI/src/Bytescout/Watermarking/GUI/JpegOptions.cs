using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// JPEG quality (0-100) of the output, OK/Cancel.
	/// </summary>
	public class JpegOptions : Form
	{
		private readonly TrackBar trackQuality;
		private readonly NumericUpDown numQuality;

		public JpegOptions()
		{
			Text = Startup.Translator.GetString("JpegOptions", "JPEG Options");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(360, 110);

			Label label = new Label();
			label.Text = Startup.Translator.GetString("JpegQuality", "Quality:");
			label.SetBounds(10, 14, 60, 20);
			trackQuality = new TrackBar();
			trackQuality.SetBounds(70, 8, 200, 40);
			trackQuality.Maximum = 100;
			trackQuality.TickFrequency = 10;
			numQuality = new NumericUpDown();
			numQuality.SetBounds(280, 10, 65, 20);
			numQuality.Maximum = 100;
			trackQuality.ValueChanged += delegate { numQuality.Value = trackQuality.Value; };
			numQuality.ValueChanged += delegate { trackQuality.Value = (int)numQuality.Value; };

			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(190, 72, 75, 26);
			Button cancel = new Button();
			cancel.Text = Startup.Translator.GetString("Cancel", "Cancel");
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(272, 72, 75, 26);
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { label, trackQuality, numQuality, ok, cancel });
			Startup.Translator.LocalizeForm(this);
		}

		public int Quality
		{
			get { return (int)numQuality.Value; }
			set { numQuality.Value = Math.Max(0, Math.Min(100, value)); }
		}
	}
}
