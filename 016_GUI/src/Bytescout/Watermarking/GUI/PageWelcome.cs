using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Optional first page (Config.ShowWelcomePage): a greeting and the switch that hides it.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public class PageWelcome : UserControl
	{
		private Label lblCaption;
		private Label lblText;
		private CheckBox chkShowWelcome;

		public PageWelcome()
		{
			lblCaption = new Label();
			lblText = new Label();
			chkShowWelcome = new CheckBox();
			SuspendLayout();
			lblCaption.Text = CustomTypes._PRODUCT_NAME_;
			lblCaption.Font = new Font(Font.FontFamily, 14f, FontStyle.Bold);
			lblCaption.SetBounds(20, 20, 560, 30);
			lblText.Text = Startup.Translator.GetString("WelcomeText", "This wizard adds watermarks to a batch of images: choose the images, the watermarks, the adjustments and the output folder.");
			lblText.SetBounds(20, 60, 560, 60);
			chkShowWelcome.Text = Startup.Translator.GetString("ShowWelcomePage", "Show this page at start");
			chkShowWelcome.SetBounds(20, 130, 400, 20);
			chkShowWelcome.Checked = Startup.AppConfig.ShowWelcomePage;
			chkShowWelcome.CheckedChanged += delegate { Startup.AppConfig.ShowWelcomePage = chkShowWelcome.Checked; };
			Controls.AddRange(new Control[] { lblCaption, lblText, chkShowWelcome });
			Name = "PageWelcome";
			Size = new Size(640, 400);
			ResumeLayout(false);
			Startup.Translator.LocalizeForm(this);
		}
	}
}
