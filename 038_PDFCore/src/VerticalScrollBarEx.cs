using System.Windows.Forms;

/// <summary>
/// A vertical scroll bar that can be scrolled from code.
/// </summary>
internal class VerticalScrollBarEx : System.Windows.Forms.VScrollBar
{
  /// <summary>
  /// Raises the Scroll event and sets the Value property of the scroll bar.
  /// </summary>
  /// <param name="e">
  /// The scroll data; its NewValue becomes the Value of the scroll bar.
  /// </param>
  public void ApplyScroll(ScrollEventArgs e)
  {
    this.OnScroll(e);
    this.Value = e.NewValue;
  }
}
