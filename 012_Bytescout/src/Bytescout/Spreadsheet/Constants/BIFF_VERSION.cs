/*
 * Names two BIFF format versions as 16-bit codes.
 */
namespace Bytescout.Spreadsheet.Constants
{
  public enum BIFF_VERSION : ushort
  {
    BIFF7 = 0x0500,      
    BIFF8 = 0x0600,
  }
}
