using System;
using System.IO;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Xunit;

/// <summary>The rules the jobs rest on: formula evaluation, cell addressing, CSV reading, error paths.</summary>
public class RuleTests
{
    [Fact]
    public void FormulasEvaluateOperatorsAndWorksheetFunctions()
    {
        object[,] cases =
        {
            { "2^3-1", 7d }, { "A1/B1*2", 3.2 }, { "IF(A1<B1,1,0)", 0d }, { "IF(A1>=B1,1,0)", 1d }, { "IF(A1<>4,1,0)", 0d },
            { "ROUND(2.675,2)", 2.68 }, { "ROUNDUP(-2.1,0)", -3d }, { "ROUNDDOWN(2.99,1)", 2.9 }, { "MOD(-7,3)", 2d },
            { "MID(\"spreadsheet\",3,4)", "read" }, { "MONTH(DATE(2024,14,1))", 2d }, { "DAY(DATE(2024,3,0))", 29d },
            { "WEEKDAY(DATE(2024,1,1),2)", 1d }, { "MINUTE(TIME(13,45,30))", 45d }, { "ACOS(2)", FORMULAERROR.NUM },
            { "SUMPRODUCT(A1:B1,A1:B1)", 22.25 }, { "MATCH(2.5,A1:B1,0)", 2d }, { "HLOOKUP(2.5,A1:B2,2,FALSE)", "below" },
            { "FLOOR(7,2)", 6d }, { "CEILING(7,2)", 8d }, { "RANK(2.5,A1:B1)", 2d }, { "SUM(A1:B1,10)", 16.5 },
            { "IF(ACOS(2),1,0)", FORMULAERROR.NUM }, { "ISERROR(IF(ACOS(2),1,0))", true }, { "TEXT(1,ACOS(2))", FORMULAERROR.NUM },
            { "IF(C1<>\"\",1,0)", 0d }, { "IF(\"1\"<>1,1,0)", 1d },
        };
        string dir = TestFiles.NewFolder();
        string path = TestFiles.RawBiff(dir, sheet =>
        {
            TestFiles.Set(sheet, 0, 0, 4);
            TestFiles.Set(sheet, 0, 1, 2.5);
            TestFiles.Set(sheet, 1, 1, "below");
            for (int i = 0; i < cases.GetLength(0); i++)
                TestFiles.Set(sheet, 2 + i, 0, "=" + cases[i, 0]);
        });
        Spreadsheet document = new Spreadsheet();
        document.LoadFromFile(path);
        Worksheet loaded = document.Workbook.Worksheets[0];
        document.Workbook.Calculate();

        for (int i = 0; i < cases.GetLength(0); i++)
        {
            object value = loaded.Cell(2 + i, 0).Value;
            if (value is double)
                value = Math.Round((double)value, 10);
            Assert.True(Equals(cases[i, 1], value), cases[i, 0] + " gave " + value);
        }
    }

    [Fact]
    public void RkCellHoldingTheDoubleZeroLoadsAsZero()
    {
        string path = TestFiles.RawBiff(TestFiles.NewFolder(), sheet => TestFiles.Set(sheet, 0, 0, 0));
        // The NUMBER record of A1 becomes an RK record (0x027E) whose value is the double form of 0.
        byte[] bytes = File.ReadAllBytes(path);
        int at = 0;
        while (BitConverter.ToUInt64(bytes, at) != 0x0E0203UL)
            at++;
        byte[] rk = new byte[bytes.Length - 4];
        Array.Copy(bytes, rk, at + 10);
        Array.Copy(bytes, at + 18, rk, at + 14, bytes.Length - at - 18);
        rk[at] = 0x7E;
        rk[at + 2] = 10;
        Array.Clear(rk, at + 10, 4);
        File.WriteAllBytes(path, rk);

        Spreadsheet document = new Spreadsheet();
        document.LoadFromFile(path);
        Assert.Equal(0d, document.Workbook.Worksheets[0].Cell(0, 0).Value);
    }

    [Fact]
    public void A1AddressesPointAtZeroBasedRowsAndColumns()
    {
        Spreadsheet document = new Spreadsheet();
        Worksheet sheet = document.Workbook.Worksheets.Add("S");
        sheet.Cell(2, 27).Value = "AB3";

        Assert.Equal("AB3", sheet["AB3"].Value);
        sheet.Cell("C27").Value = 1;
        Assert.Equal(1d, sheet.Cell(26, 2).Value);
        Range range = sheet.Range("B2:D5");
        Assert.Equal(new[] { 1, 4, 1, 3 }, new[] { range.TopRowIndex, range.BottomRowIndex, range.LeftColumnIndex, range.RightColumnIndex });
    }

    [Fact]
    public void CsvReaderKeepsQuotedDelimitersLineBreaksAndTextNumbers()
    {
        string dir = TestFiles.NewFolder();
        string input = Path.Combine(dir, "in.txt");
        File.WriteAllText(input, "a\t\"b\tc\"\t\"7\"\r\n\"two\r\nlines\"\t8\t\r\n");

        Spreadsheet document = new Spreadsheet();
        document.LoadFromFile(input, "\t");
        Worksheet sheet = document.Workbook.Worksheets[0];

        Assert.Equal("b\tc", sheet.Cell(0, 1).Value);
        Assert.Equal("7", sheet.Cell(0, 2).Value);
        Assert.Equal("two\r\nlines", sheet.Cell(1, 0).Value);
        Assert.Equal(8d, sheet.Cell(1, 1).Value);
        Assert.Null(sheet.Cell(1, 2).Value);
        Assert.Equal(1, sheet.UsedRangeRowMax);
    }

    [Fact]
    public void MissingInputsAndWorksheetsAreReported()
    {
        Spreadsheet document = new Spreadsheet();
        Exception missing = Assert.ThrowsAny<Exception>(() => document.LoadFromFile(Path.Combine(TestFiles.NewFolder(), "none.csv")));
        Assert.Equal("The file does not exist.", missing.Message);

        document = new Spreadsheet();
        document.Workbook.Worksheets.Add("Only");
        Assert.Null(document.Workbook.Worksheets.ByName("Sheet1"));
        Assert.ThrowsAny<Exception>(() => document.ExportToJSON(3));
    }

    [Fact]
    public void XlsSaveReportsAColumnPastTheFormatLimit()
    {
        Spreadsheet document = new Spreadsheet();
        document.Options.ThrowExceptionsOnFormatIncompatibilities = true;
        Worksheet sheet = document.Workbook.Worksheets.Add("Wide");
        sheet.Cell(0, 0).Value = 1;
        sheet.Cell(0, 256).Value = 2;
        Assert.Throws<SpreadsheetProtectionXLSSheetLimitationsException>(() => document.SaveAsXLS(Path.Combine(TestFiles.NewFolder(), "wide.xls")));
    }
}
