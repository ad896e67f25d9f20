using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Combo box of colour swatches. Its items are Color values; the last one, Color.Empty, stands
	/// for a custom colour (its callers open their options dialog for it).
	/// </summary>
	public class ColorComboBox : ComboBox
	{
		private static readonly Color[] StandardColors =
		{
			Color.Black, Color.White, Color.Red, Color.DarkRed, Color.Green, Color.DarkGreen, Color.Blue, Color.Navy,
			Color.Yellow, Color.Orange, Color.Purple, Color.Magenta, Color.Cyan, Color.Gray, Color.Brown
		};

		public ColorComboBox()
		{
			DrawMode = DrawMode.OwnerDrawFixed;
			DropDownStyle = ComboBoxStyle.DropDownList;
			foreach (Color c in StandardColors)
				Items.Add(c);
			Items.Add(Color.Empty);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index >= 0)
			{
				Color color = (Color)Items[e.Index];
				Rectangle swatch = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 2, 24, e.Bounds.Height - 4);
				if (color == Color.Empty)
				{
					TextRenderer.DrawText(e.Graphics, "...", e.Font, e.Bounds, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
				}
				else
				{
					using (Brush brush = new SolidBrush(color))
						e.Graphics.FillRectangle(brush, swatch);
					e.Graphics.DrawRectangle(SystemPens.WindowText, swatch);
					Rectangle text = new Rectangle(swatch.Right + 4, e.Bounds.Y, e.Bounds.Width - swatch.Width - 6, e.Bounds.Height);
					TextRenderer.DrawText(e.Graphics, color.Name, e.Font, text, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
				}
			}
			e.DrawFocusRectangle();
			base.OnDrawItem(e);
		}
	}
}
