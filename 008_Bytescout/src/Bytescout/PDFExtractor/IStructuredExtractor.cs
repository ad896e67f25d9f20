/*
 * Declares per-page structured access: prepare a page, count rows, count columns in a row, and
 * read a cell.
 */
namespace Bytescout.PDFExtractor
{
    public interface IStructuredExtractor
    {
        void PrepareStructure(int pageIndex);
        int GetRowCount(int pageIndex);
        int GetColumnCount(int pageIndex, int rowIndex);
        string GetCellValue(int pageIndex, int rowIndex, int columnIndex);
    }
}
