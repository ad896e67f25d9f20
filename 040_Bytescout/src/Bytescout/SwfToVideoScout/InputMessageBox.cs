using System.Drawing;
using System.Windows.Forms;

namespace Bytescout.SwfToVideoScout
{
	/// <summary>
	/// Asks for one line of text. InputText holds the box's text; OK and Cancel close it.
	/// </summary>
	public class InputMessageBox : Form
	{
		private Label lblPrompt;
		private TextBox tbInput;
		private Button btnOK;
		private Button btnCancel;

		public string InputText
		{
			get { return tbInput.Text; }
		}

		public InputMessageBox(string title, string prompt, string value)
		{
			InitializeComponent();
			this.Text = title;
			this.lblPrompt.Text = prompt;
			this.tbInput.Text = value;
		}

		private void InitializeComponent()
		{
			this.lblPrompt = new Label();
			this.tbInput = new TextBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			this.lblPrompt.Location = new Point(12, 9);
			this.lblPrompt.Name = "lblPrompt";
			this.lblPrompt.Size = new Size(400, 20);
			this.tbInput.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.tbInput.Location = new Point(12, 32);
			this.tbInput.Name = "tbInput";
			this.tbInput.Size = new Size(400, 20);
			this.tbInput.TabIndex = 0;
			this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(256, 64);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(337, 64);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(424, 99);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.tbInput);
			this.Controls.Add(this.lblPrompt);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InputMessageBox";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
