/*
 * Exposes a read-only view of a font: weight, style, size, color, character set, escapement and
 * underline, plus the matching System.Drawing.Font.
 */
namespace Bytescout.Spreadsheet.COM
{
    using Bytescout.Spreadsheet.Constants;
    using System.Drawing;

    public interface ISpreadsheetFont
    {
        bool Bold { get; }

        byte CharacterSet { get; }

        /// <summary>
        /// Repeats object's Equals on the interface. An implementing class satisfies it, and
        /// GetHashCode, with its own public overrides or with those inherited from object.
        /// </summary>
        bool Equals(object obj);

        Bytescout.Spreadsheet.Constants.FontEscapementType Escapement { get; }

        System.Drawing.Font Font { get; }

        System.Drawing.Color FontColor { get; }

        string FontName { get; }

        int GetHashCode();

        float Height { get; }

        bool Italic { get; }

        bool StruckOut { get; }

        Bytescout.Spreadsheet.Constants.FontUnderlineStyle Underline { get; }
    }
}
