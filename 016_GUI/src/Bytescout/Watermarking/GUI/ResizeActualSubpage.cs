/*
 * Edits the target page size for resizing in physical units: a units list, width and height
 * spinners, a fit-mode list and a preset menu of paper sizes. Each change handler writes the
 * edited value to both Startup.OutputSettings and Startup.AppConfig. UpdateControls loads the
 * stored values into the controls with those handlers detached, so loading causes no write-back
 * and no unit conversion. When the unit changes, RecalculateSize converts the current numbers from
 * cachedUnits to the new unit, and the width and height handlers then store the converted sizes.
 * Presets overwrite width and height with fixed values for the selected unit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Bytescout.Watermarking.GUI
{
	public class ResizeActualSubpage : UserControl
	{
		/// <summary>
		/// Unit the spinner values are currently expressed in. SelectedIndexChanged only gives the
		/// new index, so this field holds the old unit for RecalculateSize and is updated at the
		/// end of each conversion.
		/// </summary>
		ActualSizeUnits cachedUnits;
		private IContainer components = null;
		private ComboBox unitsComboBox;
		private Label unitsLabel;
		private Label heightLabel;
		private NumericUpDown heightUpDown;
		private NumericUpDown widthUpDown;
		private Label widthLabel;
		private Label fitWithinLabel;
		private ComboBox fitWithinComboBox;
		private Button presetButton;
		public ResizeActualSubpage()
		{
			InitializeComponent();
			Startup.Translator.LocalizeForm(this);
			// The order of these items must match the numeric values of ActualSizeUnits, because
			// the selected index is cast directly to and from that enum. Likewise, the fit-mode
			// items below must follow the order of FitWithin.
			this.unitsComboBox.Items.Add(Startup.Translator.GetString("InchesTag", "Inches"));
			this.unitsComboBox.Items.Add(Startup.Translator.GetString("CentimetersTag", "Centimeters"));
			this.unitsComboBox.Items.Add(Startup.Translator.GetString("MillimetersTag", "Millimeters"));
			this.fitWithinComboBox.Items.Add(Startup.Translator.GetString("IndividuallyTag", "Individually"));
			this.fitWithinComboBox.Items.Add(Startup.Translator.GetString("ProPortionallyTag", "Proportionally"));
			this.fitWithinComboBox.Items.Add(Startup.Translator.GetString("ByTheLargestTag", "By the largest"));
			this.fitWithinComboBox.Items.Add(Startup.Translator.GetString("ByTheSmallestTag", "By the smallest"));
			// Runs after the items are added, since UpdateControls sets SelectedIndex on both
			// lists and the ComboBox rejects an index that has no item.
			UpdateControls();
		}
		public void UpdateControls()
		{
			// Handlers are detached first so the assignments below neither write the same values
			// back to both settings objects nor trigger a unit conversion.
			this.unitsComboBox.SelectedIndexChanged -= new EventHandler(this.unitsComboBox_SelectedIndexChanged);
			widthUpDown.ValueChanged -= new EventHandler(widthUpDown_ValueChanged);
			heightUpDown.ValueChanged -= new EventHandler(heightUpDown_ValueChanged);
			fitWithinComboBox.SelectedIndexChanged -= new EventHandler(fitWithinComboBox_SelectedIndexChanged);
			
			// cachedUnits is set before the list selection so that later conversions start from
			// the unit the stored width and height are in. The stored sizes must lie within the
			// spinners' range of 0 to 100000, or the assignment throws.
			cachedUnits = Startup.OutputSettings.ResizeActualUnits;
			unitsComboBox.SelectedIndex = (int)Startup.OutputSettings.ResizeActualUnits;
			widthUpDown.Value = (decimal)Startup.OutputSettings.ResizeWidthInUnits;
			heightUpDown.Value = (decimal)Startup.OutputSettings.ResizeHeightInUnits;
			fitWithinComboBox.SelectedIndex = (int)Startup.OutputSettings.ResizeFitWithin;

			this.unitsComboBox.SelectedIndexChanged += new EventHandler(this.unitsComboBox_SelectedIndexChanged);
			widthUpDown.ValueChanged += new EventHandler(widthUpDown_ValueChanged);
			heightUpDown.ValueChanged += new EventHandler(heightUpDown_ValueChanged);
			fitWithinComboBox.SelectedIndexChanged += new EventHandler(fitWithinComboBox_SelectedIndexChanged);
		}

		/// <summary>
		/// Stores the new unit, then converts the displayed numbers. The conversion changes the
		/// spinner values, which fires the width and height handlers, so the converted sizes are
		/// stored as well.
		/// </summary>
		private void unitsComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			Startup.OutputSettings.ResizeActualUnits = (ActualSizeUnits)unitsComboBox.SelectedIndex;
			Startup.AppConfig.ResizeActualUnits = Startup.OutputSettings.ResizeActualUnits;
			RecalculateSize();
		}
		private void widthUpDown_ValueChanged(object sender, EventArgs e)
		{
			Startup.OutputSettings.ResizeWidthInUnits = (float)widthUpDown.Value;
			Startup.AppConfig.ResizeWidthInUnits = Startup.OutputSettings.ResizeWidthInUnits;
		}
		private void heightUpDown_ValueChanged(object sender, EventArgs e)
		{
			Startup.OutputSettings.ResizeHeightInUnits = (float)heightUpDown.Value;
			Startup.AppConfig.ResizeHeightInUnits = Startup.OutputSettings.ResizeHeightInUnits;
		}
		private void fitWithinComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			Startup.OutputSettings.ResizeFitWithin = (FitWithin)fitWithinComboBox.SelectedIndex;
			Startup.AppConfig.ResizeFitWithin = Startup.OutputSettings.ResizeFitWithin;
		}

		/// <summary>
		/// Converts width and height from cachedUnits to the newly selected unit using one factor
		/// per pair of units: 2.54 between inches and centimeters, 25.4 between inches and
		/// millimeters, and 10 between centimeters and millimeters. For example, 8.5 inches becomes
		/// 21.59 centimeters, and 215.9 millimeters converted to inches gives 8.5. If the old and
		/// new units are the same, no branch matches and the values stay as they are.
		/// </summary>
		private void RecalculateSize()
		{
			if (this.cachedUnits == ActualSizeUnits.Inches)
			{
				if (this.unitsComboBox.SelectedIndex == 1)
				{
					// Values pass through float and are then rounded to 2 decimal places by the
					// control. Results above Maximum (100000) are capped at Maximum. For
					// example, 5000 multiplied by 25.4 gives 127000.
					this.widthUpDown.Value = Math.Min((decimal)((float)widthUpDown.Value * 2.54F), widthUpDown.Maximum);
					this.heightUpDown.Value = Math.Min((decimal)((float)heightUpDown.Value * 2.54F), heightUpDown.Maximum);
				}
				else if (unitsComboBox.SelectedIndex == 2)
				{
					widthUpDown.Value = Math.Min((decimal)((float)widthUpDown.Value * 25.4F), widthUpDown.Maximum);
					heightUpDown.Value = Math.Min((decimal)((float)heightUpDown.Value * 25.4F), heightUpDown.Maximum);
				}
			}
			else if (this.cachedUnits == ActualSizeUnits.Centimeters)
			{
				if (this.unitsComboBox.SelectedIndex == 0)
				{
					// Dividing branches need no cap, because the result is smaller than a value
					// that is already within Maximum.
					this.widthUpDown.Value = (decimal)((float)widthUpDown.Value / 2.54F);
					this.heightUpDown.Value = (decimal)((float)heightUpDown.Value / 2.54F);
				}
				else if (this.unitsComboBox.SelectedIndex == 2)
				{
					widthUpDown.Value = Math.Min((decimal)((float)widthUpDown.Value * 10F), widthUpDown.Maximum);
					heightUpDown.Value = Math.Min((decimal)((float)heightUpDown.Value * 10F), heightUpDown.Maximum);
				}
			}
			else if (this.cachedUnits == ActualSizeUnits.Millimeters)
			{
				if (this.unitsComboBox.SelectedIndex == 0)
				{
					widthUpDown.Value = (decimal)((float)widthUpDown.Value / 25.4F);
					heightUpDown.Value = (decimal)((float)heightUpDown.Value / 25.4F);
				}
				else if (unitsComboBox.SelectedIndex == 1)
				{
					widthUpDown.Value = (decimal)((float)widthUpDown.Value / 10F);
					heightUpDown.Value = (decimal)((float)heightUpDown.Value / 10F);
				}
			}
			// Recorded after converting so the next unit change starts from this unit.
			this.cachedUnits = (ActualSizeUnits)this.unitsComboBox.SelectedIndex;
		}

		/// <summary>
		/// Builds a new menu on every click, with all entries sharing one handler, and shows it
		/// just below the button's left edge in this control's coordinates.
		/// </summary>
		private void presetButton_Click(object sender, EventArgs e)
		{
			ContextMenu presetMenu = new ContextMenu();
			presetMenu.MenuItems.Add(GlobalTags.Letter, new EventHandler(StandartSizeMenuItem_Click));
			presetMenu.MenuItems.Add(GlobalTags.Legal, new EventHandler(StandartSizeMenuItem_Click));
			presetMenu.MenuItems.Add(GlobalTags.Executive, new EventHandler(StandartSizeMenuItem_Click));
			presetMenu.MenuItems.Add(GlobalTags.Statement, new EventHandler(StandartSizeMenuItem_Click));
			presetMenu.MenuItems.Add(@"A4", new EventHandler(StandartSizeMenuItem_Click));
			presetMenu.MenuItems.Add(@"A5", new EventHandler(StandartSizeMenuItem_Click));
			presetMenu.MenuItems.Add(@"B4", new EventHandler(StandartSizeMenuItem_Click));
			presetMenu.MenuItems.Add(@"B5", new EventHandler(StandartSizeMenuItem_Click));
			presetMenu.Show(this, new Point(this.presetButton.Location.X, presetButton.Location.Y + presetButton.Height));
		}
		/// <summary>
		/// Picks the preset by comparing the item's text with the same strings used to build the
		/// menu. It then fills width and height from a fixed table for the selected unit index,
		/// where 0 is inches, 1 is centimeters and 2 is millimeters; A4, for instance, gives 8.27
		/// by 11.69, 21 by 29.7, or 210 by 297. The assignments fire the spinners' handlers, so the
		/// values are stored. If no unit is selected, no case matches and nothing changes.
		/// </summary>
		protected void StandartSizeMenuItem_Click(object sender, EventArgs e)
		{
			MenuItem sizeMenu = (MenuItem)sender;
			if (sizeMenu.Text == GlobalTags.Letter)
			{
				switch (this.unitsComboBox.SelectedIndex)
				{
					case 0:
						widthUpDown.Value = 8.5M;
						heightUpDown.Value = 11M;
						break;
					case 1:
						widthUpDown.Value = 21.59M;
						heightUpDown.Value = 27.94M;
						break;
					case 2:
						widthUpDown.Value = 215.90M;
						heightUpDown.Value = 279.4M;
						break;
				}
			}
			else if (sizeMenu.Text == GlobalTags.Legal)
			{
				switch (unitsComboBox.SelectedIndex)
				{
					case 0:
						widthUpDown.Value = 8.5M;
						heightUpDown.Value = 14M;
						break;
					case 1:
						widthUpDown.Value = 21.59M;
						heightUpDown.Value = 35.56M;
						break;
					case 2:
						widthUpDown.Value = 215.90M;
						heightUpDown.Value = 355.6M;
						break;
				}
			}
			else if (sizeMenu.Text == GlobalTags.Statement)
			{
				switch (unitsComboBox.SelectedIndex)
				{
					case 0:
						widthUpDown.Value = 5.5M;
						heightUpDown.Value = 8.5M;
						break;
					case 1:
						widthUpDown.Value = 13.97M;
						heightUpDown.Value = 21.59M;
						break;
					case 2:
						widthUpDown.Value = 139.7M;
						heightUpDown.Value = 215.9M;
						break;
				}
			}
			else if (sizeMenu.Text == GlobalTags.Executive)
			{
				switch (unitsComboBox.SelectedIndex)
				{
					case 0:
						widthUpDown.Value = 7.25M;
						heightUpDown.Value = 10.5M;
						break;
					case 1:
						widthUpDown.Value = 18.42M;
						heightUpDown.Value = 26.67M;
						break;
					case 2:
						widthUpDown.Value = 184.15M;
						heightUpDown.Value = 266.7M;
						break;
				}
			}
			else if (sizeMenu.Text == @"A4")
			{
				switch (unitsComboBox.SelectedIndex)
				{
					case 0:
						widthUpDown.Value = 8.27M;
						heightUpDown.Value = 11.69M;
						break;
					case 1:
						widthUpDown.Value = 21m;
						heightUpDown.Value = 29.7M;
						break;
					case 2:
						widthUpDown.Value = 210M;
						heightUpDown.Value = 297M;
						break;
				}
			}
			else if (sizeMenu.Text == @"A5")
			{
				switch (unitsComboBox.SelectedIndex)
				{
					case 0:
						widthUpDown.Value = 5.83M;
						heightUpDown.Value = 8.27M;
						break;
					case 1:
						widthUpDown.Value = 14.8M;
						heightUpDown.Value = 21M;
						break;
					case 2:
						widthUpDown.Value = 148M;
						heightUpDown.Value = 210M;
						break;
				}
			}
			else if (sizeMenu.Text == @"B4")
			{
				switch (unitsComboBox.SelectedIndex)
				{
					case 0:
						widthUpDown.Value = 9.84M;
						heightUpDown.Value = 13.9M;
						break;
					case 1:
						widthUpDown.Value = 25M;
						heightUpDown.Value = 35.3M;
						break;
					case 2:
						widthUpDown.Value = 250M;
						heightUpDown.Value = 353M;
						break;
				}
			}
			else if (sizeMenu.Text == @"B5")
			{
				switch (unitsComboBox.SelectedIndex)
				{
					case 0:
						widthUpDown.Value = 6.93M;
						heightUpDown.Value = 9.84M;
						break;
					case 1:
						widthUpDown.Value = 17.6M;
						heightUpDown.Value = 25M;
						break;
					case 2:
						widthUpDown.Value = 176M;
						heightUpDown.Value = 250M;
						break;
				}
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
		/// Designer layout. Both spinners allow 0 to 100000 with two decimal places, which bounds
		/// the values that the conversion and the presets may set.
		/// </summary>
		private void InitializeComponent()
		{
			this.unitsComboBox = new System.Windows.Forms.ComboBox();
			this.unitsLabel = new System.Windows.Forms.Label();
			this.heightLabel = new System.Windows.Forms.Label();
			this.heightUpDown = new System.Windows.Forms.NumericUpDown();
			this.widthUpDown = new System.Windows.Forms.NumericUpDown();
			this.widthLabel = new System.Windows.Forms.Label();
			this.fitWithinLabel = new System.Windows.Forms.Label();
			this.fitWithinComboBox = new System.Windows.Forms.ComboBox();
			this.presetButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.heightUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.widthUpDown)).BeginInit();
			this.SuspendLayout();
			// unitsComboBox
			this.unitsComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.unitsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.unitsComboBox.FormattingEnabled = true;
			this.unitsComboBox.Location = new System.Drawing.Point(90, 0);
			this.unitsComboBox.Name = "unitsComboBox";
			this.unitsComboBox.Size = new System.Drawing.Size(199, 21);
			this.unitsComboBox.TabIndex = 0;
			// unitsLabel
			this.unitsLabel.Location = new System.Drawing.Point(0, 3);
			this.unitsLabel.Name = "unitsLabel";
			this.unitsLabel.Size = new System.Drawing.Size(84, 13);
			this.unitsLabel.TabIndex = 1;
			this.unitsLabel.Text = "Units: ";
			// heightLabel
			this.heightLabel.Location = new System.Drawing.Point(0, 55);
			this.heightLabel.Name = "heightLabel";
			this.heightLabel.Size = new System.Drawing.Size(84, 13);
			this.heightLabel.TabIndex = 2;
			this.heightLabel.Text = "Height:";
			// heightUpDown
			this.heightUpDown.DecimalPlaces = 2;
			this.heightUpDown.Location = new System.Drawing.Point(90, 53);
			this.heightUpDown.Maximum = new decimal(new int[] {
			        100000,
			        0,
			        0,
			        0});
			this.heightUpDown.Name = "heightUpDown";
			this.heightUpDown.Size = new System.Drawing.Size(57, 20);
			this.heightUpDown.TabIndex = 3;
			// widthUpDown
			this.widthUpDown.DecimalPlaces = 2;
			this.widthUpDown.Location = new System.Drawing.Point(90, 27);
			this.widthUpDown.Maximum = new decimal(new int[] {
			        100000,
			        0,
			        0,
			        0});
			this.widthUpDown.Name = "widthUpDown";
			this.widthUpDown.Size = new System.Drawing.Size(57, 20);
			this.widthUpDown.TabIndex = 1;
			// widthLabel
			this.widthLabel.Location = new System.Drawing.Point(0, 29);
			this.widthLabel.Name = "widthLabel";
			this.widthLabel.Size = new System.Drawing.Size(84, 13);
			this.widthLabel.TabIndex = 21;
			this.widthLabel.Text = "Width:";
			// fitWithinLabel
			this.fitWithinLabel.Location = new System.Drawing.Point(0, 82);
			this.fitWithinLabel.Name = "fitWithinLabel";
			this.fitWithinLabel.Size = new System.Drawing.Size(84, 13);
			this.fitWithinLabel.TabIndex = 26;
			this.fitWithinLabel.Text = "Fit within:";
			// fitWithinComboBox
			this.fitWithinComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.fitWithinComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.fitWithinComboBox.FormattingEnabled = true;
			this.fitWithinComboBox.Location = new System.Drawing.Point(90, 79);
			this.fitWithinComboBox.Name = "fitWithinComboBox";
			this.fitWithinComboBox.Size = new System.Drawing.Size(199, 21);
			this.fitWithinComboBox.TabIndex = 5;
			// presetButton
			this.presetButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.presetButton.Location = new System.Drawing.Point(153, 26);
			this.presetButton.Name = "presetButton";
			this.presetButton.Size = new System.Drawing.Size(136, 23);
			this.presetButton.TabIndex = 2;
			this.presetButton.Text = "Preset...";
			this.presetButton.UseVisualStyleBackColor = true;
			this.presetButton.Click += new System.EventHandler(this.presetButton_Click);
			// ResizeActualSubpage
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.presetButton);
			this.Controls.Add(this.fitWithinLabel);
			this.Controls.Add(this.fitWithinComboBox);
			this.Controls.Add(this.widthLabel);
			this.Controls.Add(this.heightUpDown);
			this.Controls.Add(this.widthUpDown);
			this.Controls.Add(this.heightLabel);
			this.Controls.Add(this.unitsLabel);
			this.Controls.Add(this.unitsComboBox);
			this.Name = "ResizeActualSubpage";
			this.Size = new System.Drawing.Size(293, 137);
			((System.ComponentModel.ISupportInitialize)(this.heightUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.widthUpDown)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
