using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bytescout.SwfToVideoScout
{
	/// <summary>
	/// Yes/No question with a "Do not ask again" box. DoNotAsk follows the box whatever button
	/// closes the dialog.
	/// </summary>
	public class CustomMessageBox2 : Form
	{
		public bool DoNotAsk;

		private Label labelText;
		private Button buttonNo;
		private Button buttonYes;
		private CheckBox checkBox1;

		public CustomMessageBox2(string title, string text)
		{
			InitializeComponent();
			this.Text = title;
			this.labelText.Text = text;
		}

		private void CheckBoxCheckedChanged(object sender, EventArgs e)
		{
			this.DoNotAsk = this.checkBox1.Checked;
		}

		private void InitializeComponent()
		{
			this.labelText = new Label();
			this.buttonNo = new Button();
			this.buttonYes = new Button();
			this.checkBox1 = new CheckBox();
			this.SuspendLayout();
			this.labelText.Location = new Point(12, 9);
			this.labelText.Name = "labelText";
			this.labelText.Size = new Size(335, 34);
			this.labelText.TextAlign = ContentAlignment.MiddleLeft;
			this.buttonNo.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonNo.DialogResult = DialogResult.No;
			this.buttonNo.Location = new Point(272, 82);
			this.buttonNo.Name = "buttonNo";
			this.buttonNo.Size = new Size(75, 23);
			this.buttonNo.TabIndex = 0;
			this.buttonNo.Text = "&No";
			this.buttonNo.UseVisualStyleBackColor = true;
			this.buttonYes.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonYes.DialogResult = DialogResult.Yes;
			this.buttonYes.Location = new Point(191, 82);
			this.buttonYes.Name = "buttonYes";
			this.buttonYes.Size = new Size(75, 23);
			this.buttonYes.TabIndex = 1;
			this.buttonYes.Text = "&Yes";
			this.buttonYes.UseVisualStyleBackColor = true;
			this.checkBox1.AutoSize = true;
			this.checkBox1.Location = new Point(12, 86);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.TabIndex = 2;
			this.checkBox1.Text = "Do not ask again";
			this.checkBox1.UseVisualStyleBackColor = true;
			this.checkBox1.CheckedChanged += new EventHandler(this.CheckBoxCheckedChanged);
			this.AcceptButton = this.buttonYes;
			this.CancelButton = this.buttonNo;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(359, 117);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.buttonYes);
			this.Controls.Add(this.buttonNo);
			this.Controls.Add(this.labelText);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomMessageBox2";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
