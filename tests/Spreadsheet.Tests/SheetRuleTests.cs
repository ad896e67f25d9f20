using System;
using System.IO;
using System.Text;
using Bytescout.Spreadsheet;
using Xunit;

/// <summary>The rules sheet edits and saves rest on: inserted cells and columns keep their own index, an empty sheet auto-fits and saves.</summary>
public class SheetRuleTests
{
    [Fact]
    public void InsertingSeveralColumnsGivesEachNewCellAndColumnItsOwnIndex()
    {
        Spreadsheet document = new Spreadsheet();
        Worksheet sheet = document.Workbook.Worksheets.Add("S");
        for (int c = 0; c < 4; c++)
            sheet.Cell(0, c).Value = "v" + c;
        sheet.Columns[3].Width = 90;
        sheet.Columns.Insert(1, 2);
        sheet.Range("C1:D1").Merge();
        Assert.Equal(new[] { false, true, true }, new[] { sheet.Cell(0, 1).Merged, sheet.Cell(0, 2).Merged, sheet.Cell(0, 3).Merged });
        sheet.Cell(1, 2).Value = "new";
        Assert.True(sheet.Columns[2].IsNotEmptyCells);
    }

    [Fact]
    public void EmptySheetAutoFitsRowsAndSavesAsXmlWithNoRows()
    {
        Worksheet sheet = new Spreadsheet().Workbook.Worksheets.Add("Empty");
        sheet.AutoFitRows();
        MemoryStream stream = new MemoryStream();
        sheet.SaveAsXML(stream);
        string xml = Encoding.UTF8.GetString(stream.ToArray());
        Assert.Contains("<Table>", xml);
        Assert.DoesNotContain("<Row>", xml);
    }
}
