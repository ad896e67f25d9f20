using System;
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>The converter program (sc), started as a process on files the tests make.</summary>
public class ProgramTests
{
    private static int RunConverter(string workDir, params string[] args)
    {
        string ignored;
        return Run("SpreadsheetSDKConsole.exe", workDir, out ignored, args);
    }

    private static int Run(string program, string workDir, out string output, params string[] args)
    {
        string exe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ProgramTests).Assembly.CodeBase).LocalPath), program);
        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args));
        start.WorkingDirectory = workDir;
        start.UseShellExecute = false;
        start.RedirectStandardOutput = true;
        start.RedirectStandardError = true;
        start.RedirectStandardInput = true;
        using (Process process = Process.Start(start))
        {
            System.Threading.Tasks.Task<string> errors = process.StandardError.ReadToEndAsync();
            output = process.StandardOutput.ReadToEnd();
            process.WaitForExit(60000);
            errors.Wait();
            return process.ExitCode;
        }
    }

    private static void WriteTable(string path)
    {
        TestFiles.RawBiff(Path.GetDirectoryName(path), sheet =>
        {
            TestFiles.Set(sheet, 0, 0, "Name");
            TestFiles.Set(sheet, 0, 1, "Qty");
            TestFiles.Set(sheet, 1, 0, "Widget");
            TestFiles.Set(sheet, 1, 1, 3);
        });
        File.Move(Path.Combine(Path.GetDirectoryName(path), "raw.xls"), path);
    }

    [Fact]
    public void ExportToJsonSampleWritesTheFirstSheetOfTableXls()
    {
        string dir = TestFiles.NewFolder();
        WriteTable(Path.Combine(dir, "Table.xls"));

        string output;
        Run("ExportToJSON.exe", dir, out output);

        Assert.Equal("[\n  {\n    \"column0\": \"Name\",\n    \"column1\": \"Qty\"\n  },\n  {\n    \"column0\": \"Widget\",\n    \"column1\": \"3\"\n  }\n]",
            File.ReadAllText(Path.Combine(dir, "exported.json.txt")).Replace("\r\n", "\n"));
    }

    [Fact]
    public void HelloWorldSampleRenamesSheet1AndSavesOutputXls()
    {
        string dir = TestFiles.NewFolder();
        WriteTable(Path.Combine(dir, "Data.xls"));

        string output;
        Run("HelloWorld.exe", dir, out output);

        string saved = System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(dir, "Output.xls")));
        Assert.Contains("Collected Data Sheet", saved);
    }

    [Fact]
    public void BookPropertiesSamplePrintsTheThreeProperties()
    {
        string dir = TestFiles.NewFolder();
        WriteTable(Path.Combine(dir, "Input.xls"));

        string output;
        Assert.Equal(0, Run("Bookpropertiesread.exe", dir, out output));

        Assert.Equal(new[] { "Author: ", "Comments: ", "Subject: " }, output.Replace("\r", "").TrimEnd('\n').Split('\n'));
    }

    [Fact]
    public void ConvertsCsvToHtmlInTheOutputFolder()
    {
        string dir = TestFiles.NewFolder();
        File.WriteAllText(Path.Combine(dir, "in.csv"), "Name,Qty\r\nWidget,3\r\n");

        Assert.Equal(0, RunConverter(dir, "in.csv", "-f", "html", "-o", "out", "-y"));

        Assert.Contains("<td>Widget</td>", File.ReadAllText(Path.Combine(dir, "out", "in.html")));
    }

    [Fact]
    public void ConvertsEachFileThatAnAsteriskWildcardMatches()
    {
        string dir = TestFiles.NewFolder();
        File.WriteAllText(Path.Combine(dir, "a.csv"), "Widget,3\r\n");
        File.WriteAllText(Path.Combine(dir, "b.csv"), "Gadget,5\r\n");

        Assert.Equal(0, RunConverter(dir, "*.csv", "-f", "html", "-o", "out", "-y"));

        Assert.Contains("<td>Widget</td>", File.ReadAllText(Path.Combine(dir, "out", "a.html")));
        Assert.Contains("<td>Gadget</td>", File.ReadAllText(Path.Combine(dir, "out", "b.html")));
    }

    [Fact]
    public void WritesEachSheetOfAWorkbookIntoASubfolderWithSheetNames()
    {
        string dir = TestFiles.NewFolder();
        TestFiles.Ods(dir,
            "<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">" +
            "<Worksheet ss:Name=\"A\"><Table><Row><Cell ss:StyleID=\"CDATA\"><Data>first;x</Data></Cell></Row></Table></Worksheet>" +
            "<Worksheet ss:Name=\"B\"><Table><Row><Cell ss:StyleID=\"CDATA\"><Data>second</Data></Cell></Row></Table></Worksheet>" +
            "</Workbook>");

        Assert.Equal(0, RunConverter(dir, "book.ods", "-f", "txt", "-csv", ";", "-w", "~", "-s", "-o", "out", "-y"));

        Assert.Equal("~first;x~", File.ReadAllText(Path.Combine(dir, "out", "book", "book.txt")).Trim('\uFEFF', '\r', '\n'));
        Assert.Equal("second", File.ReadAllText(Path.Combine(dir, "out", "book", "book-sheet2.txt")).Trim('\uFEFF', '\r', '\n'));
    }

    [Fact]
    public void ExitCodesReportMissingArgumentsAndBadParameters()
    {
        string dir = TestFiles.NewFolder();
        File.WriteAllText(Path.Combine(dir, "in.csv"), "a\r\n");

        Assert.Equal(1, RunConverter(dir));
        Assert.Equal(2, RunConverter(dir, "in.csv", "-f", "pdf"));
    }
}
