using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bytescout.SwfToVideoScout
{
	/// <summary>
	/// Asks what to do with an output file that already exists. Each button sets SelectedAction
	/// and closes; closing the box without a choice leaves Skip, so nothing is overwritten silently.
	/// </summary>
	public class CustomMessageBox : Form
	{
		public FileExistsAction SelectedAction = FileExistsAction.Skip;

		private Label labelText;
		private FlowLayoutPanel pnlButtons;

		public CustomMessageBox(string filePath)
		{
			InitializeComponent();
			this.labelText.Text = "File \"" + filePath + "\" already exists.\nWhat do you want to do?";
			AddButton("&Overwrite", FileExistsAction.Overwrite);
			AddButton("Overwrite &all", FileExistsAction.OverwriteAll);
			AddButton("&Rename", FileExistsAction.Rename);
			AddButton("R&ename all", FileExistsAction.RenameAll);
			AddButton("&Skip", FileExistsAction.Skip);
			AddButton("S&kip all", FileExistsAction.SkipAll);
			AddButton("A&bort", FileExistsAction.Abort);
		}

		private void AddButton(string text, FileExistsAction action)
		{
			Button button = new Button();
			button.Text = text;
			button.Tag = action;
			button.Size = new Size(90, 23);
			button.UseVisualStyleBackColor = true;
			button.Click += new EventHandler(Button_Click);
			pnlButtons.Controls.Add(button);
		}

		private void Button_Click(object sender, EventArgs e)
		{
			SelectedAction = (FileExistsAction) ((Button) sender).Tag;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void InitializeComponent()
		{
			this.labelText = new Label();
			this.pnlButtons = new FlowLayoutPanel();
			this.SuspendLayout();
			this.labelText.Location = new Point(12, 9);
			this.labelText.Name = "labelText";
			this.labelText.Size = new Size(400, 48);
			this.labelText.TextAlign = ContentAlignment.MiddleLeft;
			this.pnlButtons.Location = new Point(12, 64);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new Size(400, 60);
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(424, 132);
			this.Controls.Add(this.pnlButtons);
			this.Controls.Add(this.labelText);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomMessageBox";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "File exists";
			this.ResumeLayout(false);
		}
	}
}
