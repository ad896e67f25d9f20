using System.Linq;
using Bytescout.Spreadsheet;

namespace ExportToJSON
{
    /// <summary>
    /// Paths are relative, so Table.xls is read from and exported.json.txt written to the current
    /// working directory, not the executable's folder.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // The using block disposes the spreadsheet after the viewer is launched; Process.Start
            // does not wait for the viewer to close.
            using (Spreadsheet document = new Spreadsheet())
            {
                // load from file
                document.LoadFromFile("Table.xls");

                // export only the first worksheet to JSON
                string json = document.ExportToJSON(0);

                // save JSON to file
                System.IO.File.WriteAllText("exported.json.txt", json);

                // Open saved JSON file in the default viewer
                System.Diagnostics.Process.Start("exported.json.txt");
            }
        }
    }
}
