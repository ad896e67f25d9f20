/*
 * A yes/no dialog with a "do not ask" check box. The constructor builds and localizes the
 * controls, then shows the caller's title and message. Yes and No set DialogResult to Yes or No
 * and close the form. The check box state is copied into DoNotAsk so the caller can read it after
 * the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Description of CustomMessageBox.
	/// </summary>
	public class CustomMessageBox2 : Form
	{
		/// <summary>
		/// Follows the check box through CheckBoxCheckedChanged. It stays false unless the box is
		/// ticked.
		/// </summary>
		public bool DoNotAsk;

		private System.ComponentModel.IContainer components;
		private Label labelText;
		private Button buttonNo;
		private Button buttonYes;
		private CheckBox checkBox1;
		
		public CustomMessageBox2(string title, string text)
		{
            InitializeComponent();

            // Localization runs before the title and text are assigned, so the caller's strings
            // are not replaced by localized ones.
            Startup.Localizer2.LocalizeForm(this);

			//we don't want make something static because dev might need to create several instances
			this.Text = title;
			this.labelText.Text = text;
			this.UpdateDefaultButton();
		}
		
		void CheckBoxCheckedChanged(object sender, EventArgs e)
		{
			this.DoNotAsk = this.checkBox1.Checked;
		}
		
		void ButtonYesClick(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Yes;
			this.Close();
		}
		
		void ButtonNoClick(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.No;
			this.Close();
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
			this.checkBox1 = new CheckBox();
			this.SuspendLayout();
			this.labelText.Location = new Point(12, 9);
			this.labelText.Name = StringTable.cyb(37011);
			this.labelText.Size = new Size(335, 34);
			this.labelText.TabIndex = 0;
			this.labelText.Text = StringTable.cyb(37011);
			this.labelText.TextAlign = ContentAlignment.MiddleLeft;
			this.buttonNo.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonNo.Location = new Point(272, 82);
			this.buttonNo.Name = StringTable.cyb(37236);
			this.buttonNo.Size = new Size(75, 23);
			this.buttonNo.TabIndex = 0;
			this.buttonNo.Text = StringTable.cyb(37246);
			this.buttonNo.UseVisualStyleBackColor = true;
			this.buttonNo.Click += new EventHandler(this.ButtonNoClick);
			this.buttonYes.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonYes.Location = new Point(191, 82);
			this.buttonYes.Name = StringTable.cyb(37242);
			this.buttonYes.Size = new Size(75, 23);
			this.buttonYes.TabIndex = 1;
			this.buttonYes.Text = StringTable.cyb(37219);
			this.buttonYes.UseVisualStyleBackColor = true;
			this.buttonYes.Click += new EventHandler(this.ButtonYesClick);
			this.checkBox1.AutoSize = true;
			this.checkBox1.Location = new Point(12, 86);
			this.checkBox1.Name = StringTable.cyb(37230);
			this.checkBox1.Size = new Size(121, 17);
			this.checkBox1.TabIndex = 2;
			this.checkBox1.Text = StringTable.cyb(37139);
			this.checkBox1.UseVisualStyleBackColor = true;
			this.checkBox1.CheckedChanged += new EventHandler(this.CheckBoxCheckedChanged);
			this.AcceptButton = this.buttonNo;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.ClientSize = new Size(359, 117);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.buttonYes);
			this.Controls.Add(this.buttonNo);
			this.Controls.Add(this.labelText);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = StringTable.cyb(37135);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
