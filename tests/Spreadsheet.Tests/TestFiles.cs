using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

/// <summary>
/// Input files the tests make: a scratch folder, a raw BIFF8 workbook stream (NPOI) and a
/// zipped SpreadsheetML workbook (.ods).
/// </summary>
internal static class TestFiles
{
    public static string NewFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "sstest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Writes the BIFF8 workbook stream of the NPOI workbook (no compound file around it).</summary>
    public static string RawBiff(string dir, Action<ISheet> fill)
    {
        HSSFWorkbook workbook = new HSSFWorkbook();
        fill(workbook.CreateSheet("Sheet1"));
        string path = Path.Combine(dir, "raw.xls");
        File.WriteAllBytes(path, workbook.GetBytes());
        return path;
    }

    public static void Set(ISheet sheet, int row, int column, object value)
    {
        IRow r = sheet.GetRow(row) ?? sheet.CreateRow(row);
        ICell cell = r.CreateCell(column);
        if (value is string && ((string)value).StartsWith("="))
            cell.SetCellFormula(((string)value).Substring(1));
        else if (value is string)
            cell.SetCellValue((string)value);
        else
            cell.SetCellValue(Convert.ToDouble(value));
    }

    public static string Ods(string dir, string workbookXml)
    {
        string path = Path.Combine(dir, "book.ods");
        using (FileStream file = File.Create(path))
        using (ZipArchive zip = new ZipArchive(file, ZipArchiveMode.Create))
        using (StreamWriter writer = new StreamWriter(zip.CreateEntry("workbook.xml").Open(), new UTF8Encoding(false)))
            writer.Write(workbookXml);
        return path;
    }
}
