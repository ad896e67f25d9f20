/*
 * A window that shows a block of text read-only. Show creates it with a title and text, shows it
 * modally and disposes it afterwards. Copy places the whole text on the clipboard. Close ends the
 * dialog through its OK DialogResult and is also the AcceptButton.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Description of ErrorLog.
	/// </summary>
	public sealed class ErrorLog : Form
	{
		private System.ComponentModel.IContainer components;
		private Button buttonClose;
		private Button buttonCopy;
		private RichTextBox textBox;

		public ErrorLog(string title, string text)
		{
			this.InitializeComponent();

            Startup.Localizer2.LocalizeForm(this);

			// Set after localization, so the caller's title replaces the designer and localized
			// caption.
			this.Text = title;
			this.textBox.Text = text;
		}

        /// <summary>
        /// Shows the error log
        /// </summary>
        public static void Show(string title, string text)
        {
            using (var msgbox = new ErrorLog(title, text))
                msgbox.ShowDialog();
        }

        void buttonCopy_Click(object sender, EventArgs e)
        {
            // Copies the full text, not only the current selection.
            Clipboard.SetText(this.textBox.Text);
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
			this.buttonClose = new Button();
			this.buttonCopy = new Button();
			this.textBox = new RichTextBox();
			this.SuspendLayout();
			this.buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonClose.DialogResult = DialogResult.OK;
			this.buttonClose.Location = new Point(353, 262);
			this.buttonClose.Name = StringTable.cyb(37181);
			this.buttonClose.Size = new Size(101, 23);
			this.buttonClose.TabIndex = 0;
			this.buttonClose.Text = StringTable.cyb(37156);
			this.buttonClose.UseVisualStyleBackColor = true;
			this.buttonCopy.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCopy.Location = new Point(144, 262);
			this.buttonCopy.Name = StringTable.cyb(37166);
			this.buttonCopy.Size = new Size(203, 23);
			this.buttonCopy.TabIndex = 1;
			this.buttonCopy.Text = StringTable.cyb(37334);
			this.buttonCopy.UseVisualStyleBackColor = true;
			this.buttonCopy.Click += new EventHandler(this.buttonCopy_Click);
			this.textBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.textBox.Location = new Point(12, 12);
			this.textBox.Name = StringTable.cyb(37316);
			this.textBox.ReadOnly = true;
			this.textBox.Size = new Size(442, 244);
			this.textBox.TabIndex = 2;
			this.textBox.Text = "";
			this.AcceptButton = this.buttonClose;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(466, 297);
			this.Controls.Add(this.textBox);
			this.Controls.Add(this.buttonCopy);
			this.Controls.Add(this.buttonClose);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = StringTable.cyb(37367);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = StringTable.cyb(37374);
			this.ResumeLayout(false);
		}
	}
}
