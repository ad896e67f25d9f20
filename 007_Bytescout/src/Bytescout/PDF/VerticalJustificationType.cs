namespace Bytescout.PDF
{
  /// <summary>
  /// Represents a vertical justification.
  /// </summary>
  public enum VerticalJustificationType
  {
    /// <summary>
    /// Align text to the top of rectangle.
    /// </summary>
    Top = 0,
    /// <summary>
    /// Align text to the center of rectangle.
    /// </summary>
    Center = 1,
    /// <summary>
    /// Align text to the bottom of rectangle.
    /// </summary>
    Bottom = 2,
  }
}
