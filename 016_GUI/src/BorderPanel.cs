/*
 * A Panel that draws a border along all sides or one chosen side of its client area. Dotted and
 * Dashed are drawn as one-pixel lines in the dark system control colour. None draws nothing. Every
 * other style is drawn as a 3D border, and any value not mapped there is drawn as Flat.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;

[ToolboxItem(true)]
internal class BorderPanel : Panel
{
	#region enums
	public enum BorderLineStyle
	{
		None,
		Dashed,
		Dotted,
		Bump,
		Etched,
		Flat,
		Raised,
		Sunken,
		// drawn as Flat
		BorderChess, ChildWindow, Double, Inset, Shadow, Solid, Thin, nodistortion
	}
	public enum BorderSide
	{
		All,
		Left,
		Top,
		Right,
		Bottom
	}
	#endregion


	#region Properties

	private BorderPanel.BorderLineStyle lineStyle;
	private BorderPanel.BorderSide sideSelection;

	/// <summary>
	/// Both setters call Invalidate, so a changed style or side shows on the next paint.
	/// </summary>
	[DefaultValue(BorderPanel.BorderLineStyle.None)]
	public BorderPanel.BorderLineStyle LineStyle
	{
		get { return lineStyle; }
		set
		{
			lineStyle = value;
			this.Invalidate();
		}
	}

	[DefaultValue(BorderPanel.BorderSide.All)]
	public BorderPanel.BorderSide SideSelection
	{
		get { return sideSelection; }
		set
		{
			sideSelection = value;
			this.Invalidate();
		}
	}

	#endregion

	public BorderPanel()
	{
		// ResizeRedraw repaints the whole panel on resize, so the border follows the new client
		// edges.
		this.SetStyle(ControlStyles.ResizeRedraw, true);
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		base.OnPaint(e);

		if (LineStyle == BorderLineStyle.Dotted || LineStyle == BorderLineStyle.Dashed)
		{
			ButtonBorderStyle lineBorderStyle;
			if (LineStyle == BorderLineStyle.Dashed)
			{
				lineBorderStyle = ButtonBorderStyle.Dashed;
			}
			else
			{
				lineBorderStyle = ButtonBorderStyle.Dotted;
			}

			// Sides left at None are not drawn, so choosing one side draws only that edge.
			ButtonBorderStyle leftStyle = ButtonBorderStyle.None;
			ButtonBorderStyle topStyle = ButtonBorderStyle.None;
			ButtonBorderStyle rightStyle = ButtonBorderStyle.None;
			ButtonBorderStyle bottomStyle = ButtonBorderStyle.None;

			switch (SideSelection)
			{
				case BorderSide.All:
					leftStyle = lineBorderStyle;
					topStyle = lineBorderStyle;
					rightStyle = lineBorderStyle;
					bottomStyle = lineBorderStyle;
					break;
				case BorderSide.Left:
					leftStyle = lineBorderStyle;
					break;
				case BorderSide.Top:
					topStyle = lineBorderStyle;
					break;
				case BorderSide.Right:
					rightStyle = lineBorderStyle;
					break;
				case BorderSide.Bottom:
					bottomStyle = lineBorderStyle;
					break;
			}

			ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle,
				SystemColors.ControlDarkDark, 1, leftStyle,
				SystemColors.ControlDarkDark, 1, topStyle,
				SystemColors.ControlDarkDark, 1, rightStyle,
				SystemColors.ControlDarkDark, 1, bottomStyle);
			// Returning here keeps the 3D path below from drawing over the line border.
			return;
		}

		if (LineStyle == BorderLineStyle.None)
		{
			return;
		}

		Border3DSide side;
		switch (SideSelection)
		{
			case BorderSide.Left:
				side = Border3DSide.Left;
				break;
			case BorderSide.Top:
				side = Border3DSide.Top;
				break;
			case BorderSide.Right:
				side = Border3DSide.Right;
				break;
			case BorderSide.Bottom:
				side = Border3DSide.Bottom;
				break;
			// BorderSide.All and any unlisted value both reach this default, giving a border on
			// every side.
			default:
				side = Border3DSide.All;
				break;
		}

		Border3DStyle style;
		switch (LineStyle)
		{
			case BorderLineStyle.Bump:
				style = Border3DStyle.Bump;
				break;
			case BorderLineStyle.Etched:
				style = Border3DStyle.Etched;
				break;
			case BorderLineStyle.Raised:
				style = Border3DStyle.Raised;
				break;
			case BorderLineStyle.Sunken:
				style = Border3DStyle.Sunken;
				break;
			// This default catches Flat and each of BorderChess, ChildWindow, Double, Inset,
			// Shadow, Solid, Thin and nodistortion.
			default:
				style = Border3DStyle.Flat;
				break;
		}

		ControlPaint.DrawBorder3D(e.Graphics, this.ClientRectangle, style, side);
	}
}
