namespace Bytescout.Spreadsheet.Constants
{
  /// <summary>
  /// Cell border line styles; the values are the BIFF border codes 0-13, read from the format
  /// record's border bits.
  /// </summary>
  public enum LineStyle : byte
  {
    None = 0,
    Thin = 1,
    Medium = 2,
    Dashed = 3,
    Dotted = 4,
    Thick = 5,
    Double = 6,
    Hair = 7,
    MediumDashed = 8,
    ThinDashDotted = 9,
    MediumDashDotted = 10,
    ThinDashDotDoted = 11,
    MediumDashDotDotted = 12,
    SlantedMediumDashDotted = 13,
    HairLine = Hair,
    ThinDashDotDotted = ThinDashDotDoted
  }
}
