using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Watermarking.GUI;

/// <summary>
/// A usability control for interactive font selection.
/// </summary>
/// <remarks>
/// It supports focus interface and base border styles.
/// </remarks>
internal sealed class FontBorderLabel : Control {
    private CustomBorderStyle borderStyle;
    private bool hideSizeInText;
    private ToolTip tooltip;

    [DefaultValue(CustomBorderStyle.None)]
    public CustomBorderStyle CustomBorder {
        get { return borderStyle; }
        set {
            borderStyle = value;
            Refresh();
        }
    }
    [DefaultValue(false)]
    public bool HideSizeInText {
        get { return hideSizeInText; }
        set {
            hideSizeInText = value;
            Invalidate();
        }
    }

    public FontBorderLabel() {
        InitializeToolTip(); // initialize the tooltip control

        Cursor = Cursors.Hand; // set up the hand cursor by default

        // this line decreases flickering when non-opaque controls are repainted:
        SetStyle(ControlStyles.AllPaintingInWmPaint, true); 
        SetStyle(ControlStyles.UserPaint, true);
        SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        UpdateStyles();
    }

    private void InitializeToolTip() {
        tooltip = new ToolTip();
        tooltip.SetToolTip(this, StringDecoder.Decode("", 59688));
    }

    public FontBorderLabel(bool hideSize) : this() {
        hideSizeInText = hideSize;

        // update text in the "designer" mode
        Text = Font.Name + (HideSizeInText ? "" : String.Format(" [{0:0.0}]", Font.SizeInPoints));
    }

    protected override void OnFontChanged(EventArgs e) {
        // update text on font change
        Text = Font.Name + (HideSizeInText ? "" : String.Format(" [{0:0.0}]", Font.SizeInPoints));
        Invalidate(); // update with new font
        base.OnFontChanged(e);
    }

    protected override void OnPaint(PaintEventArgs e) {
        base.OnPaint(e); // let .NET paint the base control

        // create the format for proper string positioning
        StringFormat format = new StringFormat();
        format.Alignment = StringAlignment.Center;
        format.LineAlignment = StringAlignment.Center;

        // paint the background brush by back color
        using (Brush backBrush = new SolidBrush(BackColor))
            e.Graphics.FillRectangle(backBrush, ClientRectangle);

        // print the text with the color of foreground
        using (Brush foreBrush = new SolidBrush(ForeColor))
            e.Graphics.DrawString(Text, Font, foreBrush, ClientRectangle, format);

        // draw the border depending on the selected border style
        if (CustomBorder == CustomBorderStyle.Dotted)
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDarkDark, ButtonBorderStyle.Dotted);
        else if (CustomBorder == CustomBorderStyle.Dashed)
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDarkDark, ButtonBorderStyle.Dashed);
        else if (CustomBorder != CustomBorderStyle.None) {
            Border3DStyle style;

            if (CustomBorder == CustomBorderStyle.Bump)
                style = Border3DStyle.Bump;
            else if (CustomBorder == CustomBorderStyle.Etched)
                style = Border3DStyle.Etched;
            else if (CustomBorder == CustomBorderStyle.Raised)
                style = Border3DStyle.Raised;
            else if (CustomBorder == CustomBorderStyle.Sunken)
                style = Border3DStyle.Sunken;
            else
                style = Border3DStyle.Flat;

            ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, style);
        }

        // draw the dash-style focus border
        if (Focused) {
            Rectangle dashRectangle = new Rectangle(ClientRectangle.X + 2, ClientRectangle.Y + 2, ClientRectangle.Width - 4, ClientRectangle.Height - 4);
            ControlPaint.DrawFocusRectangle(e.Graphics, dashRectangle);
        }
    }

    protected override void OnGotFocus(EventArgs e) {
        base.OnGotFocus(e);

        // repaint the border
        Invalidate();
    }

    protected override void OnLostFocus(EventArgs e) {
        base.OnLostFocus(e);

        // repaint the border
        Invalidate();
    }

    protected override void OnMouseClick(MouseEventArgs e) {
        base.OnMouseClick(e);

        // capture the focus
        Focus();
        
        // show the dialog on single click
        using (FontDialog dialog = new FontDialog()) {
            // use current font by default
            dialog.Font = Font;
            // use the result
            if (dialog.ShowDialog() == DialogResult.OK)
                Font = dialog.Font;
        }
    }

    protected override void OnKeyDown(KeyEventArgs e) {
        // when space key pushed
        if (e.KeyCode == Keys.Space) {
            // show the options dialog
            using (FontDialog dialog = new FontDialog()) {
                // use the result
                if (dialog.ShowDialog() == DialogResult.OK)
                    Font = dialog.Font;
            }
        }

        base.OnKeyDown(e);
    }

    protected override void OnTextChanged(EventArgs e) {
        tooltip.SetToolTip(this, Text);
        base.OnTextChanged(e);
    }
}
