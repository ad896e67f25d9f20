using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CustomBorderStyle = NicePanels.NicePanel.NicePanelBorderStyle;

namespace Bytescout.SwfToVideoScout
{
	/// <summary>
	/// Colour swatch: paints its ForeColor inside the chosen border. A click opens a colour dialog
	/// and the picked colour becomes ForeColor, so ForeColorChanged reports it.
	/// </summary>
	internal class ColorControl : Control
	{
		private CustomBorderStyle borderStyle;

		public ColorControl()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		[DefaultValue(CustomBorderStyle.None)]
		public CustomBorderStyle BorderStyle
		{
			get { return borderStyle; }
			set
			{
				borderStyle = value;
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			using (Brush brush = new SolidBrush(Enabled ? ForeColor : SystemColors.Control))
				e.Graphics.FillRectangle(brush, ClientRectangle);

			if (borderStyle == CustomBorderStyle.Dotted)
				ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDarkDark, ButtonBorderStyle.Dotted);
			else if (borderStyle == CustomBorderStyle.Dashed)
				ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDarkDark, ButtonBorderStyle.Dashed);
			else if (borderStyle != CustomBorderStyle.None)
			{
				Border3DStyle style = Border3DStyle.Flat;
				switch (borderStyle)
				{
					case CustomBorderStyle.Bump: style = Border3DStyle.Bump; break;
					case CustomBorderStyle.Etched: style = Border3DStyle.Etched; break;
					case CustomBorderStyle.Raised: style = Border3DStyle.Raised; break;
					case CustomBorderStyle.Sunken: style = Border3DStyle.Sunken; break;
				}
				ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, style);
			}
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			Invalidate();
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (e.Button != MouseButtons.Left)
				return;
			using (ColorDialog dlg = new ColorDialog())
			{
				dlg.Color = ForeColor;
				if (dlg.ShowDialog() == DialogResult.OK)
					ForeColor = dlg.Color;
			}
		}
	}
}
