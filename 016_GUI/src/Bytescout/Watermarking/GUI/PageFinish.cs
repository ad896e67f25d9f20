using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Last page: shows the progress of Startup.ExecuteWatermarking (the engine's events), lets
	/// Cancel stop it, asks what to do with existing output files, and then offers the error log
	/// and the final action.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public class PageFinish : UserControl
	{
		private Panel panelCaption;
		private Label lblCaption;
		private ProgressBar pbProgress;
		private Label lblStatus;
		private ListView lvLog;
		private Label lblFinish;
		private LinkLabel lnkOutputFolder;
		private Button btnErrors;
		public GroupBox grpWhatsNext;
		private CheckBox cbExplore;
		private RadioButton rbRestart;
		private RadioButton rbClose;
		private bool _stop;
		private readonly StringBuilder _errors = new StringBuilder();

		public PageFinish()
		{
			InitializeComponent();
			Startup.Translator.LocalizeForm(this);

			Startup.WatermarkEngine.Progress += WatermarkEngine_Progress;
			Startup.WatermarkEngine.UserActionRequired += WatermarkEngine_UserActionRequired;
			Startup.WatermarkEngine.FileExists += WatermarkEngine_FileExists;

			cbExplore.Checked = Startup.AppConfig.ExploreOutputFolder;
			if (Startup.AppConfig.FinalAction == FinalActions.StartAgain)
				rbRestart.Checked = true;
			else
				rbClose.Checked = true;
			cbExplore.CheckedChanged += cbExplore_CheckedChanged;
			rbRestart.CheckedChanged += rb_CheckedChanged;
			rbClose.CheckedChanged += rb_CheckedChanged;
			Reset();
		}

		private void WatermarkEngine_Progress(double percent, string status, string fileName, ref bool abort)
		{
			Application.DoEvents();
			pbProgress.Value = Math.Max(0, Math.Min(100, Convert.ToInt32(percent)));
			lblStatus.Text = string.IsNullOrEmpty(fileName) ? status : status + " " + Path.GetFileName(fileName);
			if (!string.IsNullOrEmpty(fileName))
			{
				ListViewItem found = null;
				foreach (ListViewItem lvi in lvLog.Items)
					if ((string)lvi.Tag == fileName && lvi.ForeColor != Color.Red) // a failed row keeps its reason
						found = lvi;
				if (found == null)
				{
					found = lvLog.Items.Add(fileName);
					found.Tag = fileName;
					found.SubItems.Add(status);
					found.EnsureVisible();
				}
				else
					found.SubItems[1].Text = status;
			}
			Application.DoEvents();
			if (_stop)
				abort = true;
		}

		private void WatermarkEngine_UserActionRequired(string fileName, Exception exception, ref bool abort)
		{
			// the failing file is logged and the batch goes on with the next one
			string message = string.Format(Constants.ProcessingError, fileName, exception.Message);
			_errors.AppendLine(message).AppendLine();
			ListViewItem item = lvLog.Items.Add(fileName ?? "");
			item.Tag = fileName;
			item.SubItems.Add(exception.Message);
			item.ForeColor = Color.Red;
			if (_stop)
				abort = true;
		}

		private void WatermarkEngine_FileExists(string fileName, ref FileExistsAction action)
		{
			action = AskFileExists(fileName);
		}

		/// <summary>
		/// Asks what to do with an output file that exists already; "for all files" gives the
		/// *All form of the answer, which the engine then keeps for the rest of the batch.
		/// </summary>
		private FileExistsAction AskFileExists(string fileName)
		{
			FileExistsAction result = FileExistsAction.Skip;
			using (Form dlg = new Form())
			{
				dlg.Text = Path.GetFileName(fileName);
				dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
				dlg.StartPosition = FormStartPosition.CenterParent;
				dlg.MinimizeBox = dlg.MaximizeBox = dlg.ShowInTaskbar = false;
				dlg.ClientSize = new Size(440, 120);
				Label text = new Label();
				text.Text = string.Format(Startup.Translator.GetString("FileExists", "The file \"{0}\" exists already."), fileName);
				text.SetBounds(10, 10, 420, 40);
				CheckBox forAll = new CheckBox();
				forAll.Text = Startup.Translator.GetString("ForAllFiles", "Do the same for all files");
				forAll.SetBounds(10, 52, 420, 20);
				dlg.Controls.Add(text);
				dlg.Controls.Add(forAll);
				FileExistsAction[] actions = { FileExistsAction.Overwrite, FileExistsAction.Rename, FileExistsAction.Backup, FileExistsAction.Skip, FileExistsAction.Abort };
				string[] labels = { "Overwrite", "Rename", "Backup", "Skip", "Abort" };
				for (int i = 0; i < actions.Length; i++)
				{
					Button b = new Button();
					b.Text = Startup.Translator.GetString(labels[i], labels[i]);
					b.SetBounds(10 + i * 85, 82, 80, 26);
					FileExistsAction a = actions[i];
					b.Click += delegate
					{
						result = a;
						if (forAll.Checked && a != FileExistsAction.Abort)
							result = (FileExistsAction)((int)a + 1);
						dlg.DialogResult = DialogResult.OK;
					};
					dlg.Controls.Add(b);
				}
				dlg.ShowDialog(this);
			}
			return result;
		}

		/// <summary>
		/// Called by the main form after the run: shows the result, the error log and what's next.
		/// </summary>
		public void Done()
		{
			_stop = false;
			pbProgress.Value = 100;
			lblFinish.Visible = true;
			lnkOutputFolder.Visible = true;
			lnkOutputFolder.Text = Startup.OutputSettings.OutputDirectory;
			grpWhatsNext.Visible = true;
			btnErrors.Visible = _errors.Length > 0;
		}

		public void Stop()
		{
			_stop = true;
		}

		public void Reset()
		{
			_stop = false;
			_errors.Length = 0;
			pbProgress.Value = 0;
			lblStatus.Text = "";
			lblFinish.Visible = false;
			lnkOutputFolder.Text = "";
			lnkOutputFolder.Visible = false;
			grpWhatsNext.Visible = false;
			btnErrors.Visible = false;
			lvLog.Items.Clear();
		}

		private void btnErrors_Click(object sender, EventArgs e)
		{
			ErrorLog.Show(Startup.Translator.GetString("Errors", "Errors"), _errors.ToString());
		}

		private void lnkOutputFolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process prc = new System.Diagnostics.Process();
			prc.StartInfo.FileName = lnkOutputFolder.Text;
			prc.StartInfo.UseShellExecute = true;
			try
			{
				prc.Start();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "v3_bvwmarker");
			}
		}

		private void cbExplore_CheckedChanged(object sender, EventArgs e)
		{
			Startup.AppConfig.ExploreOutputFolder = cbExplore.Checked;
		}

		private void rb_CheckedChanged(object sender, EventArgs e)
		{
			Startup.AppConfig.FinalAction = rbRestart.Checked ? FinalActions.StartAgain : FinalActions.Close;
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
			lblCaption.Text = Startup.Translator.GetString("Processing", "Processing");

			Panel top = new Panel();
			top.Dock = DockStyle.Top;
			top.Height = 50;
			pbProgress = new ProgressBar();
			pbProgress.SetBounds(10, 5, 600, 20);
			pbProgress.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
			lblStatus = new Label();
			lblStatus.SetBounds(10, 28, 600, 18);
			lblStatus.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
			top.Controls.Add(pbProgress);
			top.Controls.Add(lblStatus);

			lvLog = new ListView();
			lvLog.Dock = DockStyle.Fill;
			lvLog.View = View.Details;
			lvLog.FullRowSelect = true;
			lvLog.Columns.Add(Constants.FileName, 380);
			lvLog.Columns.Add(Startup.Translator.GetString("Status", "Status"), 220);

			Panel bottom = new Panel();
			bottom.Dock = DockStyle.Bottom;
			bottom.Height = 110;
			lblFinish = new Label();
			lblFinish.Text = Startup.Translator.GetString("FinishedOutput", "Finished. Output folder:");
			lblFinish.SetBounds(10, 6, 160, 18);
			lnkOutputFolder = new LinkLabel();
			lnkOutputFolder.SetBounds(170, 6, 340, 18);
			lnkOutputFolder.LinkClicked += lnkOutputFolder_LinkClicked;
			btnErrors = new Button();
			btnErrors.Text = Startup.Translator.GetString("ShowErrors", "Errors...");
			btnErrors.SetBounds(520, 2, 90, 24);
			btnErrors.Click += btnErrors_Click;
			grpWhatsNext = new GroupBox();
			grpWhatsNext.Text = Startup.Translator.GetString("WhatsNext", "What's next?");
			grpWhatsNext.SetBounds(10, 28, 600, 78);
			cbExplore = new CheckBox();
			cbExplore.Text = Startup.Translator.GetString("ExploreOutput", "Open the output folder");
			cbExplore.SetBounds(10, 18, 300, 20);
			rbRestart = new RadioButton();
			rbRestart.Text = Startup.Translator.GetString("StartAgain", "Start again");
			rbRestart.SetBounds(10, 44, 150, 20);
			rbClose = new RadioButton();
			rbClose.Text = Startup.Translator.GetString("CloseProgram", "Close the program");
			rbClose.SetBounds(170, 44, 200, 20);
			grpWhatsNext.Controls.AddRange(new Control[] { cbExplore, rbRestart, rbClose });
			bottom.Controls.AddRange(new Control[] { lblFinish, lnkOutputFolder, btnErrors, grpWhatsNext });

			Controls.Add(lvLog);
			Controls.Add(bottom);
			Controls.Add(top);
			Controls.Add(panelCaption);
			Name = "PageFinish";
			Size = new Size(640, 400);
			ResumeLayout(false);
		}
	}
}
