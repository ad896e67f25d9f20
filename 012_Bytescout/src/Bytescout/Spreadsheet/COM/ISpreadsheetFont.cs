/*
 * Exposes the read-only attributes of a cell font: name, height, style flags, color, escapement,
 * underline and character set, plus Equals and GetHashCode so fonts can be compared.
 */
using System.Drawing;

namespace Bytescout.Spreadsheet.COM
{
  public interface ISpreadsheetFont
  {
    bool Bold
    { get; }

    byte CharacterSet
    { get; }

    bool Equals(object obj);

    Constants.FontEscapementType Escapement
    { get; }

    Font Font
    { get; }

    System.Drawing.Color FontColor
    { get; }

    string FontName
    { get; }

    int GetHashCode();

    float Height
    { get; }

    bool Italic
    { get; }

    bool StruckOut
    { get; }

    Constants.FontUnderlineStyle Underline
    { get; }
}

}
