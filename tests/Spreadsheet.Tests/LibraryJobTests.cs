using System;
using System.Data;
using System.IO;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Xunit;

/// <summary>One test a job of the library's public API, on workbooks the tests make.</summary>
public class LibraryJobTests
{
    [Fact]
    public void CsvLoadsIntoOneSheetAndSavesWithOtherDelimiterAndQuote()
    {
        string dir = TestFiles.NewFolder();
        string input = Path.Combine(dir, "in.csv");
        File.WriteAllText(input, "Name,Qty\r\n\"Widget, \"\"big\"\"\",3\r\nGadget,2.5\r\n");

        Spreadsheet document = new Spreadsheet();
        document.LoadFromFile(input);
        Worksheet sheet = document.Workbook.Worksheets[0];
        Assert.Equal(1, document.Workbook.Worksheets.Count);
        Assert.Equal("Widget, \"big\"", sheet.Cell(1, 0).Value);
        Assert.Equal(3d, sheet.Cell(1, 1).Value);

        string output = Path.Combine(dir, "out.csv");
        sheet.SaveAsCSV(output, ";", "\"");
        Assert.Equal(new[] { "Name;Qty", "\"Widget, \"\"big\"\"\";3", "Gadget;2.5" }, File.ReadAllLines(output));
    }

    [Fact]
    public void HtmlSaveWritesOneFilePerSheetInTheChosenFolder()
    {
        string dir = TestFiles.NewFolder();
        Spreadsheet document = new Spreadsheet();
        for (int i = 1; i <= 3; i++)
            document.Workbook.Worksheets.Add("S" + i).Cell(0, 0).Value = "value" + i;
        document.Workbook.Worksheets[1].Cell(1, 0).SetFontProperties("Sans <Light>", false, false, false, 10, 0, 0, 0);

        string[] files = document.SaveAsHTML(Path.Combine(dir, "book.html"));

        Assert.Equal(3, files.Length);
        foreach (string file in files)
            Assert.Equal(dir, Path.GetDirectoryName(file));
        Assert.Contains("<td>value2</td>", File.ReadAllText(files[1]));
        Assert.Contains("font-family: Sans &lt;Light&gt;;", File.ReadAllText(files[1]));
        Assert.DoesNotContain("<Light>", File.ReadAllText(files[1]));
    }

    [Fact]
    public void RawBiffWorkbookLoadsWithValuesAndCalculatesItsFormulas()
    {
        string dir = TestFiles.NewFolder();
        string path = TestFiles.RawBiff(dir, sheet =>
        {
            TestFiles.Set(sheet, 0, 0, "Name");
            TestFiles.Set(sheet, 0, 1, 2.5);
            TestFiles.Set(sheet, 1, 0, 4);
            TestFiles.Set(sheet, 1, 1, "=A2+B1*2");
            TestFiles.Set(sheet, 1, 2, "=SUM(A2:B2)/2");
        });

        Spreadsheet document = new Spreadsheet();
        document.LoadFromFile(path);
        Worksheet loaded = document.Workbook.Worksheets[0];
        document.Workbook.Calculate();

        Assert.Equal("Sheet1", loaded.Name);
        Assert.Equal("Name", loaded.Cell(0, 0).Value);
        Assert.Equal(2.5, loaded.Cell(0, 1).Value);
        Assert.Equal(9d, loaded.Cell(1, 1).Value);
        Assert.Equal(6.5, loaded.Cell(1, 2).Value);
    }

    [Fact]
    public void ExportToJsonWritesTheUsedRangeOfTheSheetAsRows()
    {
        Spreadsheet document = new Spreadsheet();
        Worksheet sheet = document.Workbook.Worksheets.Add("Data");
        sheet.Cell(0, 0).Value = "Name";
        sheet.Cell(0, 1).Value = 12.5;
        sheet.Cell(1, 0).Value = "a\"b";

        string json = document.ExportToJSON(0);

        Assert.Equal("[\r\n  {\r\n    \"column0\": \"Name\",\r\n    \"column1\": \"12.5\"\r\n  },\r\n  {\r\n    \"column0\": \"a\\\"b\",\r\n    \"column1\": null\r\n  }\r\n]",
            json.Replace("\r\n", "\n").Replace("\n", "\r\n"));
    }

    [Fact]
    public void OdsZipWithWorkbookXmlLoadsEverySheet()
    {
        string dir = TestFiles.NewFolder();
        string path = TestFiles.Ods(dir,
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
            "<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">" +
            "<Worksheet ss:Name=\"First\"><Table><Row><Cell ss:StyleID=\"CDATA\"><Data>a</Data></Cell><Cell ss:StyleID=\"Number\" ss:MergeAcross=\"1.5\"/></Row></Table></Worksheet>" +
            "<Worksheet ss:Name=\"Second\"><Table><Row ss:Index=\"2\"><Cell ss:StyleID=\"CDATA\"><Data>b</Data></Cell></Row></Table></Worksheet>" +
            "</Workbook>");

        Spreadsheet document = new Spreadsheet();
        document.LoadFromFile(path);

        Assert.Equal(new[] { "First", "Second" }, new[] { document.Workbook.Worksheets[0].Name, document.Workbook.Worksheets[1].Name });
        Assert.Equal("a", document.Workbook.Worksheets[0].Cell(0, 0).Value);
        Assert.Equal(1.5, document.Workbook.Worksheets[0].Cell(0, 1).Value);
        Assert.Equal("b", document.Workbook.Worksheets[1].Cell(1, 0).Value);
    }

    [Fact]
    public void DataTableAndArraysRoundTripThroughASheet()
    {
        DataTable table = new DataTable("T");
        table.Columns.Add("Name");
        table.Columns.Add("Qty", typeof(double));
        table.Rows.Add("x", 1.5);
        table.Rows.Add("y", 2d);

        Spreadsheet document = new Spreadsheet();
        document.Workbook.Worksheets.Add("Data");
        document.ImportFromDataTable(table, 0);
        DataTable exported = document.ExportToDataTable(0);

        Assert.Equal(2, exported.Rows.Count);
        Assert.Equal("y", exported.Rows[1][0].ToString());
        Assert.Equal("2", exported.Rows[1][1].ToString());

        document.ImportFromJaggedArray(new[] { new[] { "a", "b" }, new[] { "c", "d" } }, 0);
        Assert.Equal("d", document.ExportTo2DArray(0)[1, 1]);
    }

    [Fact]
    public void RangeSortOrdersRowsByTheKeyColumn()
    {
        Spreadsheet document = new Spreadsheet();
        Worksheet sheet = document.Workbook.Worksheets.Add("S");
        sheet.Cell(0, 0).Value = 5; sheet.Cell(0, 1).Value = "five";
        sheet.Cell(1, 0).Value = 2; sheet.Cell(1, 1).Value = "two";
        sheet.Cell(2, 0).Value = 9; sheet.Cell(2, 1).Value = "nine";

        sheet.Range("A1:B3").Sort("A1", SortOrder.Descending, false, SortOrientation.SortColumns, SortDataOption.SortNormal);

        Assert.Equal(new object[] { "nine", "five", "two" }, new[] { sheet.Cell(0, 1).Value, sheet.Cell(1, 1).Value, sheet.Cell(2, 1).Value });
    }

    [Fact]
    public void ProtectedSheetRefusesToChangeLockedCells()
    {
        Spreadsheet document = new Spreadsheet();
        Worksheet sheet = document.Workbook.Worksheets.Add("S");
        sheet.Cell(0, 0).Value = "kept";
        sheet.Protect("pw");

        Assert.ThrowsAny<SpreadsheetException>(() => sheet.Cell(0, 0).Value = "changed");
        Assert.Equal("kept", sheet.Cell(0, 0).Value);
    }

    [Fact]
    public void ColumnDeleteAndCopyMoveCellsWidthsAndMerges()
    {
        Spreadsheet document = new Spreadsheet();
        Worksheet sheet = document.Workbook.Worksheets.Add("S");
        for (int c = 0; c < 6; c++)
            sheet.Cell(0, c).Value = "c" + c;
        sheet.Columns[3].Width = 50;
        sheet.Range("E1:F1").Merge();
        sheet.Range("C3:F3").Merge();

        sheet.Columns.Delete(1);
        Assert.Equal("c2", sheet.Cell(0, 1).Value);
        Assert.Equal(50u, sheet.Columns[2].Width);
        Assert.Equal(new[] { false, true }, new[] { sheet.Cell(0, 2).Merged, sheet.Cell(0, 3).Merged });
        sheet.Columns.Delete(0, 1);
        Assert.Equal("A3:C3", sheet.Cell(2, 0).MergedWith.Address(false, false, false));

        Worksheet copy = document.Workbook.Worksheets.Add("Copy");
        for (int c = 0; c < 4; c++)
            copy.Cell(0, c).Value = "v" + c;
        copy.Columns.CopyAndPaste(0, 2, 1);
        Assert.Equal(new object[] { "v0", "v0", "v1", "v2" }, new[] { copy.Cell(0, 0).Value, copy.Cell(0, 1).Value, copy.Cell(0, 2).Value, copy.Cell(0, 3).Value });

        Worksheet insert = document.Workbook.Worksheets.Add("Insert");
        for (int c = 0; c < 4; c++)
            insert.Cell(0, c).Value = "i" + c;
        insert.Range("C1:D1").Merge();
        insert.Columns.Insert(1);
        Assert.Equal(new[] { false, true }, new[] { insert.Cell(0, 2).Merged, insert.Cell(0, 3).Merged });
    }

    [Fact]
    public void RowInsertDeleteAndCopyKeepRowsAndMerges()
    {
        Spreadsheet document = new Spreadsheet();
        Worksheet sheet = document.Workbook.Worksheets.Add("S");
        for (int r = 0; r < 7; r++)
            sheet.Cell(r, 0).Value = "r" + r;
        sheet.Range("B3:B6").Merge();

        sheet.Rows.Delete(1, 3);
        Assert.Equal("B2:B3", sheet.Cell(1, 1).MergedWith.Address(false, false, false));
        sheet.Rows.Insert(10, 2);
        sheet.Cell(11, 0).Value = "end";
        Assert.Equal("r4", sheet.Cell(1, 0).Value);

        sheet.Rows.CopyAndPaste(0, 2, 1);
        Assert.Equal(new object[] { "r0", "r0", "r4", "r5" }, new[] { sheet.Cell(0, 0).Value, sheet.Cell(1, 0).Value, sheet.Cell(2, 0).Value, sheet.Cell(3, 0).Value });
        sheet.Rows[5].Height = 30;
        Assert.Equal(5, sheet.Rows.FirstFormatedRow);
        sheet.Rows.CopyAndPaste(5, 5, 2);
        Assert.Equal(2, sheet.Rows.FirstFormatedRow);
    }

    [Fact]
    public void RangeCopyIntoOverlapAndMultiAreaAddresses()
    {
        Spreadsheet document = new Spreadsheet();
        Worksheet sheet = document.Workbook.Worksheets.Add("S");
        for (int r = 0; r < 3; r++)
            for (int c = 0; c < 3; c++)
                sheet.Cell(r, c).Value = r + "" + c;

        sheet.Range("A1:B2").CopyInto(1, 1);
        Assert.Equal(new object[] { "00", "01", "10", "11" }, new[] { sheet.Cell(1, 1).Value, sheet.Cell(1, 2).Value, sheet.Cell(2, 1).Value, sheet.Cell(2, 2).Value });

        Range areas = sheet.Range(sheet.Range("E5:F6,H8").Address());
        Assert.Equal(2, areas.Areas.Count);
        sheet.Cell(7, 7).Value = "x";
        Assert.True(areas.IsNotEmptyCells);
    }
}
