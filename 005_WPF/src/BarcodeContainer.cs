/*
 * Holds a horizontal and a vertical barcode alignment, both centred at construction, and raises
 * AlignmentChanged after every assignment, even when the new value equals the old one.
 */
using System;
using Bytescout.BarCode;

internal class BarcodeContainer : IBarCodeContainer
{
    private BarcodeHorizontalAlignment horizontalAlignment;
    private BarcodeVerticalAlignment verticalAlignment;

    /// <summary>
    /// Starts as an empty delegate, so the setters can raise the event without a null check when
    /// nobody has subscribed.
    /// </summary>
    public event EventHandler AlignmentChanged = delegate { };

    public BarcodeContainer()
    {
        horizontalAlignment = BarcodeHorizontalAlignment.Center;
        verticalAlignment = BarcodeVerticalAlignment.Center;
    }

    public BarcodeHorizontalAlignment HorizontalAlignment
    {
        get { return horizontalAlignment; }
        set
        {
            horizontalAlignment = value;
            AlignmentChanged(this, EventArgs.Empty);
        }
    }

    public BarcodeVerticalAlignment VerticalAlignment
    {
        get { return verticalAlignment; }
        set
        {
            verticalAlignment = value;
            AlignmentChanged(this, EventArgs.Empty);
        }
    }
}
