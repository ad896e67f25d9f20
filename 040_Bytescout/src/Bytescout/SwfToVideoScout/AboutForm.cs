using System.Drawing;
using System.Windows.Forms;

namespace Bytescout.SwfToVideoScout
{
	/// <summary>
	/// Shows the program's name and version, read from the assembly.
	/// </summary>
	public class AboutForm : Form
	{
		private Label lblProduct;
		private Button btnOK;

		public AboutForm()
		{
			InitializeComponent();
			this.lblProduct.Text = string.Format("{0} {1}", "SWF To Video Scout (Pro)", Application.ProductVersion);
		}

		private void InitializeComponent()
		{
			this.lblProduct = new Label();
			this.btnOK = new Button();
			this.SuspendLayout();
			this.lblProduct.Location = new Point(12, 12);
			this.lblProduct.Name = "lblProduct";
			this.lblProduct.Size = new Size(300, 40);
			this.lblProduct.TextAlign = ContentAlignment.MiddleCenter;
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(124, 60);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 23);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnOK;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(324, 95);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblProduct);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "About";
			this.ResumeLayout(false);
		}
	}
}
