/*
 * Shows its ForeColor as a filled swatch with an optional frame and lets the user change it. A
 * left click or any key opens a ColorDialog, and a right click offers a menu item that sets
 * Color.Transparent. Each ForeColor change rewrites the tooltip with the color's name and RGB
 * values. A transparent color is drawn as the tiled BackgroundImage when one is set. DrawBorder is
 * static so other controls can draw the same frame styles.
 */
#region Usings / Using-выражения

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Bytescout.BarCode;

#endregion

namespace Bytescout.Watermarking.GUI;

public sealed class ColorControl : Control
{
	#region Private Fields & Constructors / Закрытые поля и конструкторы

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private IContainer components;

	private CustomBorderStyle frameStyle;

	public ColorControl()
	{
		InitializeComponent();

		// User painting, painting only in WM_PAINT and double buffering let OnPaint draw the whole
		// control without flicker.
		this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		this.SetStyle(ControlStyles.UserPaint, true);
		this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

		this.UpdateStyles();
		this.AutoSize = false;
	}

	#endregion

	[DefaultValue(CustomBorderStyle.None)]
	public CustomBorderStyle BorderStyle
	{
		get { return frameStyle; }
		set
		{
			frameStyle = value;
			// Refresh repaints at once, so the new frame shows immediately.
			Refresh();
		}
	}
	
	protected override void OnPaint(PaintEventArgs e)
	{
		base.OnPaint(e);

		if (this.ForeColor == Color.Transparent && this.BackgroundImage != null)
		{
			// Draw transparency pattern as background
			using (Brush brush = new TextureBrush(this.BackgroundImage))
				e.Graphics.FillRectangle(brush, this.ClientRectangle);
		}
		else
		{
			using (Brush brush = new SolidBrush(this.ForeColor))
				e.Graphics.FillRectangle(brush, this.ClientRectangle);
		}

		DrawBorder(e.Graphics, this.ClientRectangle, BorderStyle);

		if (this.Focused)
		{
			// The focus rectangle is inset 2 pixels inside the frame: a 40x20 client area gives
			// (2, 2, 36, 16).
			Rectangle focusrectangle = new Rectangle(ClientRectangle.X + 2, ClientRectangle.Y + 2, ClientRectangle.Width - 4, ClientRectangle.Height - 4);
			ControlPaint.DrawFocusRectangle(e.Graphics, focusrectangle);
		}
	}

	/// <summary>
	/// Draws the frame of the given style around r (FontControl draws its frame with it too).
	/// </summary>
	internal static void DrawBorder(Graphics g, Rectangle r, CustomBorderStyle style)
	{
		// Обработка стиля границы
		if (style == CustomBorderStyle.Dotted)
		{
			ControlPaint.DrawBorder(g, r, SystemColors.ControlDarkDark, ButtonBorderStyle.Dotted);
		}
		else if (style == CustomBorderStyle.Dashed)
		{
			ControlPaint.DrawBorder(g, r, SystemColors.ControlDarkDark, ButtonBorderStyle.Dashed);
		}
		else if (style != CustomBorderStyle.None)
		{
			// Styles without a case fall back to a flat 3D border.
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

	protected override void OnMouseClick(MouseEventArgs e)
	{
		base.OnMouseClick(e);
		// Focusing first lets the focus rectangle and key handling follow the click.
		Focus();

		if (e.Button == MouseButtons.Left)
		{
			using (ColorDialog dlg = new ColorDialog())
			{
				dlg.AnyColor = true;
				dlg.FullOpen = true;
				// The dialog gets an opaque copy of the color, so Transparent (alpha 0) opens as
				// its RGB, which is white.
				dlg.Color = Color.FromArgb(255, ForeColor);
				if (dlg.ShowDialog() != DialogResult.OK)
					return;

				ForeColor = dlg.Color;
			}
		}
		else if (e.Button == MouseButtons.Right)
		{
			ContextMenu cm = new ContextMenu();
			MenuItem mi = new MenuItem(Bytescout.BarCode.Language.Current.CpTransparent, new EventHandler(transparentColor));
			cm.MenuItems.Add(mi);
			cm.Show(this, e.Location);
		}
	}

	private void transparentColor(object sender, EventArgs e)
	{
		ForeColor = Color.Transparent;
	}

	protected override void OnKeyDown(KeyEventArgs e)
	{
		// Any key opens the dialog, and the current color is passed with its own alpha.
		using (ColorDialog dlg = new ColorDialog())
		{
			dlg.AnyColor = true;
			dlg.FullOpen = true;
			dlg.Color = ForeColor;
			if (dlg.ShowDialog() == DialogResult.OK)
				ForeColor = dlg.Color;
		}

		base.OnKeyDown(e);
	}

	protected override void OnForeColorChanged(EventArgs e)
	{
		string name = string.Empty;

		// ToKnownColor gives 0 for colors built from ARGB. So Color.Red gets the tip "Red (R: 255,
		// G: 0, B: 0)", while FromArgb(10, 20, 30) gets only "R: 10, G: 20, B: 30".
		if (this.ForeColor.ToKnownColor() != 0)
			name = this.ForeColor.ToKnownColor().ToString();
		else if (this.ForeColor.IsNamedColor)
			name = this.ForeColor.ToString();

		string rgb = string.Format("R: {0}, G: {1}, B: {2}", ForeColor.R, ForeColor.G, ForeColor.B);

		string tip = name.Length > 0 ? name + " (" + rgb + ")" : rgb;

		this.toolTip.SetToolTip(this, tip);

		base.OnForeColorChanged(e);
	}

	/// <summary>
	/// Created in InitializeComponent inside the components container.
	/// </summary>
	private ToolTip toolTip;

	#region Component Designer generated code

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		this.toolTip = new ToolTip(components);
		this.SuspendLayout();

		this.toolTip.SetToolTip(this, Bytescout.BarCode.Language.Current.CpTChoose);
		
		this.ResumeLayout(false);
	}
	#endregion
}
