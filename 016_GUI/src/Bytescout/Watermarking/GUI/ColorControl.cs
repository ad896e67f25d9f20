using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Colour swatch: shows ForeColor and picks a new one with the colour dialog on click or key.
	/// </summary>
	public class ColorControl : Control
	{
		private CustomBorderStyle borderStyle;

		public ColorControl()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
			UpdateStyles();
			Cursor = Cursors.Hand;
		}

		[DefaultValue(CustomBorderStyle.None)]
		public new CustomBorderStyle BorderStyle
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

			if (ForeColor == Color.Transparent && BackgroundImage != null)
			{
				using (Brush brush = new TextureBrush(BackgroundImage))
					e.Graphics.FillRectangle(brush, ClientRectangle);
			}
			else
			{
				using (Brush brush = new SolidBrush(ForeColor))
					e.Graphics.FillRectangle(brush, ClientRectangle);
			}

			if (!string.IsNullOrEmpty(Text))
			{
				Color textColor = ForeColor.GetBrightness() > 0.5f ? Color.Black : Color.White;
				TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, textColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			}

			DrawBorder(e.Graphics, ClientRectangle, BorderStyle);

			if (Focused)
				ControlPaint.DrawFocusRectangle(e.Graphics, new Rectangle(ClientRectangle.X + 2, ClientRectangle.Y + 2, ClientRectangle.Width - 4, ClientRectangle.Height - 4));
		}

		internal static void DrawBorder(Graphics g, Rectangle r, CustomBorderStyle style)
		{
			if (style == CustomBorderStyle.Dotted)
				ControlPaint.DrawBorder(g, r, SystemColors.ControlDarkDark, ButtonBorderStyle.Dotted);
			else if (style == CustomBorderStyle.Dashed)
				ControlPaint.DrawBorder(g, r, SystemColors.ControlDarkDark, ButtonBorderStyle.Dashed);
			else if (style != CustomBorderStyle.None)
			{
				Border3DStyle bs = Border3DStyle.Flat;
				switch (style)
				{
					case CustomBorderStyle.Bump: bs = Border3DStyle.Bump; break;
					case CustomBorderStyle.Etched: bs = Border3DStyle.Etched; break;
					case CustomBorderStyle.Raised: bs = Border3DStyle.Raised; break;
					case CustomBorderStyle.Sunken: bs = Border3DStyle.Sunken; break;
				}
				ControlPaint.DrawBorder3D(g, r, bs);
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			Focus();
			if (e.Button == MouseButtons.Left)
				ChooseColor();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Enter)
				ChooseColor();
			base.OnKeyDown(e);
		}

		private void ChooseColor()
		{
			using (ColorDialog dlg = new ColorDialog())
			{
				dlg.AnyColor = true;
				dlg.FullOpen = true;
				dlg.Color = Color.FromArgb(255, ForeColor);
				if (dlg.ShowDialog() == DialogResult.OK)
					ForeColor = dlg.Color;
			}
		}

		protected override void OnForeColorChanged(EventArgs e)
		{
			Invalidate();
			base.OnForeColorChanged(e);
		}
	}
}
