/*
 * Panel that paints an optional extra border over its client area, with ExtraBorder choosing the
 * style and Sides choosing the edge. Setting either property invalidates the panel, and
 * ResizeRedraw repaints it on every resize so the border follows the new edges. Dotted and dashed
 * styles are drawn as 1-pixel dark lines per side; the other styles use the system 3D border
 * drawing.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NicePanels
{
	[System.ComponentModel.ToolboxItem(true)]
	internal class NicePanel : Panel
	{
		#region Border style

		public enum NicePanelBorderStyle
		{
			None,
			Dashed,
			Dotted,
			Bump,
			Etched,
			Flat,
			Raised,
			Sunken,
		}

		private NicePanelBorderStyle extraBorder; 

		[System.ComponentModel.DefaultValue(NicePanelBorderStyle.None)]
		public NicePanelBorderStyle ExtraBorder 
		{
			get {return extraBorder;}
			set 
			{
				extraBorder = value;
				Invalidate();
			}
		}

		#endregion 

		#region Border sides

		/// <summary>
		/// Sides picks one edge or all of them, not a combination; the values are not flags, and
		/// All is 0 and the default.
		/// </summary>
		public enum NicePanelBorderSides
		{
			All = 0,
			Left = 1,
			Top = 2,
			Right = 3,
			Bottom = 4,
		}

		private NicePanelBorderSides sides;

		[System.ComponentModel.DefaultValue(NicePanelBorderSides.All)]
		public NicePanelBorderSides Sides 
		{
			get {return sides;}
			set 
			{
				sides = value;
				Invalidate();
			}
		}

		#endregion 

		public NicePanel()
		{
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);

			// Dotted and Dashed set a style for each edge, and an edge left at None is not drawn:
			// Sides = Top with Dashed draws only a dashed top line.
			if (ExtraBorder == NicePanelBorderStyle.Dotted || ExtraBorder == NicePanelBorderStyle.Dashed)
			{
				ButtonBorderStyle patternBorderStyle; 
				if (ExtraBorder == NicePanelBorderStyle.Dashed)
					patternBorderStyle = ButtonBorderStyle.Dashed;
				else
					patternBorderStyle = ButtonBorderStyle.Dotted;

				ButtonBorderStyle left = ButtonBorderStyle.None;
				ButtonBorderStyle top = ButtonBorderStyle.None;
				ButtonBorderStyle right = ButtonBorderStyle.None;
				ButtonBorderStyle bottom = ButtonBorderStyle.None;
				
				switch (Sides)
				{
					case NicePanelBorderSides.All: 
						left = patternBorderStyle; 
						top = patternBorderStyle; 
						right = patternBorderStyle; 
						bottom = patternBorderStyle; 
						break;
					case NicePanelBorderSides.Left: 
						left = patternBorderStyle;
						break;
					case NicePanelBorderSides.Top: 
						top = patternBorderStyle;
						break;
					case NicePanelBorderSides.Right: 
						right = patternBorderStyle;
						break;
					case NicePanelBorderSides.Bottom: 
						bottom = patternBorderStyle;
						break;
				}

				// All four edges use ControlDarkDark at width 1; only the style of each edge
				// differs.
				ControlPaint.DrawBorder(e.Graphics, ClientRectangle,
					SystemColors.ControlDarkDark, 1,
					left,
					SystemColors.ControlDarkDark, 1,
					top,
					SystemColors.ControlDarkDark, 1,
					right,
					SystemColors.ControlDarkDark, 1,
					bottom);
			}
			else if (ExtraBorder != NicePanelBorderStyle.None)
			{
				// Every other style except None goes through DrawBorder3D, mapping Sides to
				// Border3DSide with All as the fallback.
				Border3DSide border3DSide; 

				switch (Sides)
				{
					case NicePanelBorderSides.Left: border3DSide = Border3DSide.Left; break;
					case NicePanelBorderSides.Top: border3DSide = Border3DSide.Top; break;
					case NicePanelBorderSides.Right: border3DSide = Border3DSide.Right; break;
					case NicePanelBorderSides.Bottom: border3DSide = Border3DSide.Bottom; break;
					default: border3DSide = Border3DSide.All; break;
				}

				Border3DStyle style;

				// Flat has no case of its own and reaches the default branch, which maps it to
				// Border3DStyle.Flat.
				switch (ExtraBorder)
				{
					case NicePanelBorderStyle.Bump: style = Border3DStyle.Bump; break;
					case NicePanelBorderStyle.Etched: style = Border3DStyle.Etched; break;
					case NicePanelBorderStyle.Raised: style = Border3DStyle.Raised; break;
					case NicePanelBorderStyle.Sunken: style = Border3DStyle.Sunken; break;
					default: style = Border3DStyle.Flat; break;
				}

				ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, style, border3DSide);
			}
		}
	}
}
