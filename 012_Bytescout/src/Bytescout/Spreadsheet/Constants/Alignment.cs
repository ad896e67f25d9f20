/*
 * Cell alignment codes. Horizontal values use the low nibble (0x0 to 0x7) and vertical values the
 * high nibble (0x10 to 0x40), so ORing Centered with Bottom gives 0x22.
 */
namespace Bytescout.Spreadsheet.Constants
{
  public enum AlignmentHorizontal : byte
  {
    General = 0x0,
    Left = 0x1,
    Centered = 0x2,
    Right = 0x3,
    Filled = 0x4,// Fill means repeating the same char many times
    Justified = 0x5,
    CenteredSelect = 0x6,
    Distributed = 0x7,
  }

  public enum AlignmentVertical : byte
  {
    Top = 0x0,
    Centered = 0x10,
    Bottom = 0x20,
    Justified = 0x30,
    Distributed = 0x40,
  }
}
