using System.Windows.Forms;

/// <summary>
/// A horizontal scroll bar that can be scrolled from code.
/// </summary>
internal class HorizontalScrollBarEx : System.Windows.Forms.HScrollBar
{
  /// <summary>
  /// Raises the Scroll event and sets the Value property of the scroll bar.
  /// </summary>
  /// <param name="e">
  /// The scroll data; its NewValue becomes the Value of the scroll bar.
  /// </param>
  public void ApplyScroll(System.Windows.Forms.ScrollEventArgs e)
  {
    this.OnScroll(e);
    this.Value = e.NewValue;
  }
}
