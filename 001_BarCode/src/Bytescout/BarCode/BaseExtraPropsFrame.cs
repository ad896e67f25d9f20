using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Bytescout.BarCode
{
	/// <summary>
	/// Base of the frames that edit the options of one symbology.
	/// </summary>
	public class BaseExtraPropsFrame : UserControl, INotifyChanged
	{
		private int nextTop = 5;

		public BaseExtraPropsFrame()
		{
			AutoScroll = true;
		}

		/// <summary>
		/// Occurs when an option is changed in the frame.
		/// </summary>
		public event EventHandler Changed;

		protected void FireChangedEvent()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}

		/// <summary>
		/// Adds an option row: a check box holds its own caption, other controls get a label before them.
		/// </summary>
		protected T AddOption<T>(string caption, T control) where T : Control
		{
			if (control is CheckBox)
			{
				control.Text = caption;
				control.AutoSize = true;
				control.Location = new Point(4, nextTop);
			}
			else
			{
				Label label = new Label();
				label.AutoSize = true;
				label.Text = caption;
				label.Location = new Point(4, nextTop + 3);
				Controls.Add(label);
				control.Location = new Point(150, nextTop);
				control.Width = 160;
			}
			Controls.Add(control);
			nextTop += 28;
			return control;
		}

		protected static ComboBox CreateEnumCombo(Type enumType, object value)
		{
			ComboBox comboBox = new ComboBox();
			comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBox.Items.AddRange(Enum.GetValues(enumType).Cast<object>().Distinct().ToArray());
			comboBox.SelectedItem = value;
			return comboBox;
		}

		protected static NumericUpDown CreateNumeric(int minimum, int maximum, int value)
		{
			NumericUpDown numeric = new NumericUpDown();
			numeric.Minimum = minimum;
			numeric.Maximum = maximum;
			numeric.Value = Math.Max(minimum, Math.Min(maximum, value));
			return numeric;
		}

		protected static CheckBox CreateCheck(bool value)
		{
			CheckBox checkBox = new CheckBox();
			checkBox.Checked = value;
			return checkBox;
		}

		protected static TextBox CreateText(string value)
		{
			TextBox textBox = new TextBox();
			textBox.Text = value;
			return textBox;
		}
	}
}
