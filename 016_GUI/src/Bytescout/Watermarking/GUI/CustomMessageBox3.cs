/*
 * A two-button confirmation dialog that returns OK or Cancel. Show creates one with the given
 * title and text, shows it modally and disposes it after ShowDialog returns. Yes maps to OK and No
 * to Cancel. The No button is also the form's CancelButton, so Esc gives Cancel, and Yes is the
 * AcceptButton for Enter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Description of CustomMessageBox.
	/// </summary>
	public sealed class CustomMessageBox3 : Form
	{
		private System.ComponentModel.IContainer components;
		private Label labelText;
		private Button buttonNo;
		private Button buttonYes;

		public CustomMessageBox3(string title, string text)
		{
			//we don't want make something static because dev might need to create several instances
			InitializeComponent();

            // Localization comes before the title and message are set, so the caller's values win.
            Startup.Localizer2.LocalizeForm(this);

			this.Text = title;
			this.labelText.Text = text;
			this.UpdateDefaultButton();
		}
		
		void buttonNo_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
		
		void buttonYes_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
		
		public static DialogResult Show(string title, string text)
		{
			// A form shown with ShowDialog is not disposed when it closes, so the using block
			// releases it once the result is read.
			using (var msgbox = new CustomMessageBox3(title, text))
				return msgbox.ShowDialog();
		}

        /// <summary>
        /// Disposes the resources
        /// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.labelText = new Label();
			this.buttonNo = new Button();
			this.buttonYes = new Button();
			this.SuspendLayout();
			this.labelText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.labelText.Location = new Point(12, 9);
			this.labelText.Name = StringTable.cyb(37102);
			this.labelText.Size = new Size(463, 84);
			this.labelText.TabIndex = 0;
			this.labelText.Text = StringTable.cyb(37011);
			this.labelText.TextAlign = ContentAlignment.MiddleLeft;
			this.buttonNo.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonNo.DialogResult = DialogResult.Cancel;
			this.buttonNo.Location = new Point(12, 104);
			this.buttonNo.Name = StringTable.cyb(37020);
			this.buttonNo.Size = new Size(172, 23);
			this.buttonNo.TabIndex = 1;
			this.buttonNo.Text = StringTable.cyb(36994);
			this.buttonNo.UseVisualStyleBackColor = true;
			this.buttonNo.Click += new EventHandler(this.buttonNo_Click);
			this.buttonYes.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonYes.Font = new Font(StringTable.cyb(39161), 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
			this.buttonYes.Location = new Point(190, 104);
			this.buttonYes.Name = StringTable.cyb(37055);
			this.buttonYes.Size = new Size(285, 23);
			this.buttonYes.TabIndex = 0;
			this.buttonYes.Text = StringTable.cyb(37031);
			this.buttonYes.UseVisualStyleBackColor = true;
			this.buttonYes.Click += new EventHandler(this.buttonYes_Click);
			this.AcceptButton = this.buttonYes;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.CancelButton = this.buttonNo;
			this.ClientSize = new Size(487, 139);
			this.Controls.Add(this.buttonYes);
			this.Controls.Add(this.buttonNo);
			this.Controls.Add(this.labelText);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = StringTable.cyb(37190);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
	}
}
