/*
 * Vertical text offset: none, superscript or subscript.
 */
namespace Bytescout.Spreadsheet.Constants
{
  public enum FontEscapementType : ushort
  {
    None = 0,
    Superscript = 1,
    Subscript = 2
  }
}
