/*
 * Loads Data.xls with the Bytescout spreadsheet library, renames its "Sheet1" worksheet, saves the
 * workbook as Output.xls and opens that copy.
 */
namespace HelloWorld
{
    class Program
    {
        static void Main(string[] args)
        {
            Bytescout.Spreadsheet.Spreadsheet objSpreadsheet = new Bytescout.Spreadsheet.Spreadsheet();
            objSpreadsheet.LoadFromFile("Data.xls");

            Bytescout.Spreadsheet.Worksheet objWorksheet = objSpreadsheet.Workbook.Worksheets.ByName("Sheet1");
            objWorksheet.Name = "Collected Data Sheet";

            // Any Output.xls left from an earlier run is deleted before SaveAs writes the new
            // file.
            if (System.IO.File.Exists("Output.xls"))
            {
                System.IO.File.Delete("Output.xls");
            }
            objSpreadsheet.SaveAs("Output.xls");

            objSpreadsheet.Close();

            // Starting a document path opens it in the application associated with .xls files.
            System.Diagnostics.Process.Start("Output.xls");
        }
    }
}
