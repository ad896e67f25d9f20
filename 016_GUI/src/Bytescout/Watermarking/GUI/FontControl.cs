using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Font label: shows the watermark font and picks a new one with the font dialog on click or key.
	/// With IgnoreFontSize the size chosen in the dialog is not taken (the preset sizes the text itself).
	/// </summary>
	public class FontControl : Control
	{
		private CustomBorderStyle borderStyle;
		private WatermarkFont font = new WatermarkFont();
		private bool ignoreFontSize;
		// shown text; kept off the native window text, which cannot take every font name
		private string displayText = "";

		public FontControl()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
			UpdateStyles();
			Cursor = Cursors.Hand;
			UpdateText();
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

		[DefaultValue(false)]
		public bool IgnoreFontSize
		{
			get { return ignoreFontSize; }
			set
			{
				ignoreFontSize = value;
				UpdateText();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new WatermarkFont Font
		{
			get { return font; }
			set
			{
				font = value == null ? new WatermarkFont() : new WatermarkFont(value);
				UpdateText();
				OnFontChanged(EventArgs.Empty);
			}
		}

		private void UpdateText()
		{
			string size = font.SizeType == FontSizeType.Points ? string.Format(" [{0:0.#} pt]", font.Size) : string.Format(" [{0:0.#}%]", font.Size);
			displayText = font.Name + (ignoreFontSize ? "" : size);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			using (Brush back = new SolidBrush(BackColor))
				e.Graphics.FillRectangle(back, ClientRectangle);
			TextRenderer.DrawText(e.Graphics, displayText, base.Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
			ColorControl.DrawBorder(e.Graphics, ClientRectangle, BorderStyle);
			if (Focused)
				ControlPaint.DrawFocusRectangle(e.Graphics, new Rectangle(ClientRectangle.X + 2, ClientRectangle.Y + 2, ClientRectangle.Width - 4, ClientRectangle.Height - 4));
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

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			Focus();
			if (e.Button == MouseButtons.Left)
				ChooseFont();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Enter)
				ChooseFont();
			base.OnKeyDown(e);
		}

		private void ChooseFont()
		{
			using (FontDialog dialog = new FontDialog())
			{
				float points = font.SizeType == FontSizeType.Points && font.Size > 0 ? font.Size : 12f;
				try
				{
					dialog.Font = new System.Drawing.Font(font.Name, points, font.Style);
				}
				catch (ArgumentException)
				{
				}
				if (dialog.ShowDialog() != DialogResult.OK)
					return;
				float size = ignoreFontSize || font.SizeType != FontSizeType.Points ? font.Size : dialog.Font.SizeInPoints;
				Font = new WatermarkFont(dialog.Font.Name, dialog.Font.Style, font.SizeType, size);
			}
		}
	}
}
