/*
 * Lets outside code replay a scroll: raises Scroll, then moves the thumb to NewValue.
 */
using System.Windows.Forms;

class HorizontalScrollBarAdapter : HScrollBar
{
	public void HandleHorizontalScroll(ScrollEventArgs se)
	{
		this.OnScroll(se);
		this.Value = se.NewValue;
	}
}
