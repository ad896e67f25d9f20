/*
 * Pairs a heading string with an int count of header parts.
 */
namespace Bytescout.Spreadsheet.COM
{
    public interface IVtHeadingPair
    {
        int headerParts { get; set; }
        string headingString { get; set; }
    }
}
