/*
 * Edits the resize percentage with one spinner and a preset menu. Spinner changes are written to
 * both Startup.OutputSettings and Startup.AppConfig. UpdateControls loads the stored percentage
 * with the handler detached, so loading causes no write-back. Presets set the spinner, which
 * stores the value through that same handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Bytescout.Watermarking.GUI
{
	public class ResizePercentsSubpage : UserControl
	{
		private IContainer components = null;
		private NumericUpDown percentUpDown;
		private Label percentLabel;
		private Button presetButton;
		public ResizePercentsSubpage()
		{
			InitializeComponent();
			Startup.Translator.LocalizeForm(this);
			UpdateControls();
		}
		/// <summary>
		/// The stored percentage must lie within the spinner's range of 0 to 10000, or the
		/// assignment throws.
		/// </summary>
		public void UpdateControls()
		{
			this.percentUpDown.ValueChanged -= new EventHandler(this.percentUpDown_ValueChanged);
			this.percentUpDown.Value = Startup.OutputSettings.ResizePercentage;
			this.percentUpDown.ValueChanged += new EventHandler(this.percentUpDown_ValueChanged);
		}
		private void percentUpDown_ValueChanged(object sender, EventArgs e)
		{
			// The cast to int drops any fraction; the spinner shows no decimal places.
			Startup.OutputSettings.ResizePercentage = (int)percentUpDown.Value;
			Startup.AppConfig.ResizePercent = Startup.OutputSettings.ResizePercentage;
		}
		/// <summary>
		/// A new menu is built on each click and shown just below the button's left edge. 100% is
		/// not among the presets.
		/// </summary>
		private void presetButton_Click(object sender, EventArgs e)
		{
			ContextMenu constraintSizeMenu = new ContextMenu();
			constraintSizeMenu.MenuItems.Add("25%", new EventHandler(PresetPercentMenuItem_Click));
			constraintSizeMenu.MenuItems.Add("50%", new EventHandler(PresetPercentMenuItem_Click));
			constraintSizeMenu.MenuItems.Add("150%", new EventHandler(PresetPercentMenuItem_Click));
			constraintSizeMenu.MenuItems.Add("200%", new EventHandler(PresetPercentMenuItem_Click));
			constraintSizeMenu.MenuItems.Add("250%", new EventHandler(PresetPercentMenuItem_Click));
			constraintSizeMenu.MenuItems.Add("300%", new EventHandler(PresetPercentMenuItem_Click));
			constraintSizeMenu.MenuItems.Add("400%", new EventHandler(PresetPercentMenuItem_Click));
			constraintSizeMenu.MenuItems.Add("500%", new EventHandler(PresetPercentMenuItem_Click));
			constraintSizeMenu.Show(this, new Point(this.presetButton.Location.X, presetButton.Location.Y + presetButton.Height));
		}
		/// <summary>
		/// Matches on the item's text, so these literals must equal the menu labels above. The
		/// spinner change then stores the percentage through its handler.
		/// </summary>
		protected void PresetPercentMenuItem_Click(object sender, EventArgs e)
		{
			MenuItem percentMenu = (MenuItem)sender;
			if (percentMenu.Text == @"25%")
			{
				percentUpDown.Value = 25M;
			}
			else if (percentMenu.Text == @"50%")
			{
				percentUpDown.Value = 50M;
			}
			else if (percentMenu.Text == @"150%")
			{
				percentUpDown.Value = 150M;
			}
			else if (percentMenu.Text == @"200%")
			{
				percentUpDown.Value = 200M;
			}
			else if (percentMenu.Text == @"250%")
			{
				percentUpDown.Value = 250M;
			}
			else if (percentMenu.Text == @"300%")
			{
				percentUpDown.Value = 300M;
			}
			else if (percentMenu.Text == @"400%")
			{
				percentUpDown.Value = 400M;
			}
			else if (percentMenu.Text == @"500%")
			{
				percentUpDown.Value = 500M;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Designer layout. The spinner accepts whole percentages from 0 to 10000.
		/// </summary>
		private void InitializeComponent()
		{
			this.percentUpDown = new System.Windows.Forms.NumericUpDown();
			this.percentLabel = new System.Windows.Forms.Label();
			this.presetButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.percentUpDown)).BeginInit();
			this.SuspendLayout();
			// percentUpDown
			this.percentUpDown.Location = new System.Drawing.Point(90, 0);
			this.percentUpDown.Maximum = new decimal(new int[] {
			        10000,
			        0,
			        0,
			        0});
			this.percentUpDown.Name = "percentUpDown";
			this.percentUpDown.Size = new System.Drawing.Size(54, 20);
			this.percentUpDown.TabIndex = 0;
			// percentLabel
			this.percentLabel.Location = new System.Drawing.Point(0, 2);
			this.percentLabel.Name = "percentLabel";
			this.percentLabel.Size = new System.Drawing.Size(84, 13);
			this.percentLabel.TabIndex = 16;
			this.percentLabel.Text = "Percentage: ";
			// presetButton
			this.presetButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.presetButton.Location = new System.Drawing.Point(150, -1);
			this.presetButton.Name = "presetButton";
			this.presetButton.Size = new System.Drawing.Size(160, 23);
			this.presetButton.TabIndex = 1;
			this.presetButton.Text = "Preset...";
			this.presetButton.UseVisualStyleBackColor = true;
			this.presetButton.Click += new System.EventHandler(this.presetButton_Click);
			// ResizePercentsSubpage
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.percentUpDown);
			this.Controls.Add(this.percentLabel);
			this.Controls.Add(this.presetButton);
			this.Name = "ResizePercentsSubpage";
			this.Size = new System.Drawing.Size(313, 31);
			((System.ComponentModel.ISupportInitialize)(this.percentUpDown)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
