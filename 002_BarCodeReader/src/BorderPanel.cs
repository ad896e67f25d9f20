/*
 * Paints an optional border around the panel's client area, chosen by the FrameStyle and FrameSide
 * properties. Setting either property invalidates the panel, and OnPaint redraws the border after
 * the normal panel painting. Dashed and Dotted draw one-pixel lines in ControlDarkDark with
 * ControlPaint.DrawBorder, None draws nothing, and the other styles use ControlPaint.DrawBorder3D.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

[ToolboxItem(true)]
internal class BorderPanel : Panel
{
	public enum FrameStyleKind
	{
		None = 0,
		Dashed = 1,
		Dotted = 2,
		Bump = 3,
		Etched = 4,
		Flat = 5,
		Raised = 6,
		Sunken = 7
	}
	public enum FrameSideKind
	{
		All = 0,
		Left = 1,
		Top = 2,
		Right = 3,
		Bottom = 4
	}
	/// <summary>
	/// Both fields start at enum value 0 (None and All), matching the DefaultValue attributes.
	/// </summary>
	private FrameStyleKind frameStyle;
	private FrameSideKind frameSide;
	[DefaultValue(FrameStyleKind.None)]
	public FrameStyleKind FrameStyle
	{
		get { return frameStyle; }
		set
		{
			frameStyle = value;
			Invalidate();
		}
	}
	[DefaultValue(FrameSideKind.All)]
	public FrameSideKind FrameSide
	{
		get { return frameSide; }
		set
		{
			frameSide = value;
			Invalidate();
		}
	}
	public BorderPanel()
	{
		// Repaints the whole panel on resize; otherwise only the newly exposed area is painted and
		// old border lines stay visible.
		SetStyle(ControlStyles.ResizeRedraw, true);
	}
	protected override void OnPaint(PaintEventArgs e)
	{
		base.OnPaint(e);
		if (FrameStyle == FrameStyleKind.Dotted || FrameStyle == FrameStyleKind.Dashed)
		{
			ButtonBorderStyle lineStyle;
			if (FrameStyle == FrameStyleKind.Dashed) { lineStyle = ButtonBorderStyle.Dashed; } else { lineStyle = ButtonBorderStyle.Dotted; }
			// Sides left at None are skipped by DrawBorder; for example, Dashed with FrameSide Top
			// draws just a dashed top line.
			ButtonBorderStyle leftStyle = ButtonBorderStyle.None;
			ButtonBorderStyle topStyle = ButtonBorderStyle.None;
			ButtonBorderStyle rightStyle = ButtonBorderStyle.None;
			ButtonBorderStyle bottomStyle = ButtonBorderStyle.None;
			switch (FrameSide)
			{
				case FrameSideKind.All:
					leftStyle = lineStyle;
					topStyle = lineStyle;
					rightStyle = lineStyle;
					bottomStyle = lineStyle;
					break;
				case FrameSideKind.Left:
					leftStyle = lineStyle;
					break;
				case FrameSideKind.Top:
					topStyle = lineStyle;
					break;
				case FrameSideKind.Right:
					rightStyle = lineStyle;
					break;
				case FrameSideKind.Bottom:
					bottomStyle = lineStyle;
					break;
			}
			ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDarkDark, 1, leftStyle, SystemColors.ControlDarkDark, 1, topStyle, SystemColors.ControlDarkDark, 1, rightStyle, SystemColors.ControlDarkDark, 1, bottomStyle);
			// Stops here so the 3D border below is not drawn as well.
			return;
		}
		if (FrameStyle == FrameStyleKind.None)
		{
			return;
		}
		Border3DSide side;
		switch (FrameSide)
		{
			case FrameSideKind.Left:
				side = Border3DSide.Left;
				break;
			case FrameSideKind.Top:
				side = Border3DSide.Top;
				break;
			case FrameSideKind.Right:
				side = Border3DSide.Right;
				break;
			case FrameSideKind.Bottom:
				side = Border3DSide.Bottom;
				break;
			// Covers All and any value not named in FrameSideKind.
			default:
				side = Border3DSide.All;
				break;
		}
		Border3DStyle style;
		switch (FrameStyle)
		{
			case FrameStyleKind.Bump:
				style = Border3DStyle.Bump;
				break;
			case FrameStyleKind.Etched:
				style = Border3DStyle.Etched;
				break;
			case FrameStyleKind.Raised:
				style = Border3DStyle.Raised;
				break;
			case FrameStyleKind.Sunken:
				style = Border3DStyle.Sunken;
				break;
			// Reached by Flat and by values not named in FrameStyleKind.
			default:
				style = Border3DStyle.Flat;
				break;
		}
		ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, style, side);
	}
}
