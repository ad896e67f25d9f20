/*
 * Hosts a CheckBox inside a transparent Panel so it can sit on a ToolStrip, and forwards Checked,
 * CheckedChanged, Text and ToolTipText to that checkbox.
 */
#region Usings / Using-выражения

using System;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Bytescout.BarCode
{
	public class CheckBoxToolStripItem : ToolStripControlHost
	{
		#region Constructor / Конструктор

		private Panel panel;

		/// <summary>
		/// checkBoxControl is set by a field initializer, so it already exists when this body runs.
		/// </summary>
		public CheckBoxToolStripItem() : base(new Panel())
		{
			Panel control = (Panel)Control;
			panel = control;

			panel.BackColor = Color.Transparent;
			checkBoxControl.AutoSize = true;
			checkBoxControl.Dock = DockStyle.Fill;

			checkBoxControl.Click += checkBoxControl_Click;

			panel.Controls.Add(checkBoxControl);
		}

		private void checkBoxControl_Click(object sender, EventArgs e)
		{
			// Moves focus from the checkbox to the owning strip after each click.
			this.Parent.Focus();
		}

		#endregion

		#region Properties / Свойства

		public bool Checked
		{
			get { return checkBoxControl.Checked; }
			set { checkBoxControl.Checked = value; }
		}

		private CheckBox checkBoxControl = new CheckBox();

		public event EventHandler CheckedChanged
		{
			add { checkBoxControl.CheckedChanged += value; }
			remove { checkBoxControl.CheckedChanged -= value; }
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);

			checkBoxControl.Text = base.Text;
		}

		private ToolTip toolTip = new ToolTip();

		public new string ToolTipText
		{
			get
			{
				return base.ToolTipText;
			}
			set
			{
				base.ToolTipText = value;

				// The tip is also attached to the checkbox itself through a separate ToolTip.
				toolTip.SetToolTip(checkBoxControl, value);
			}
		}

		#endregion
	}
}
