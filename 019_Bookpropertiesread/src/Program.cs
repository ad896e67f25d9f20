/*
 * Loads Input.xls from the working directory with Bytescout.Spreadsheet and prints the workbook's
 * author, comments and subject document properties to the console.
 */
using Bytescout.Spreadsheet;
using System;

namespace Book_properties_read
{
    class Program
    {
        static void Main(string[] args)
        {
            // This one instance holds the loaded workbook that each of the following property
            // reads uses.
            Bytescout.Spreadsheet.Spreadsheet spreadsheet = new Bytescout.Spreadsheet.Spreadsheet();

            // Load book

            spreadsheet.LoadFromFile("Input.xls");
            
            // Get document properties

            Console.WriteLine("Author: " + spreadsheet.Workbook.Properties.Author);
            Console.WriteLine("Comments: " + spreadsheet.Workbook.Properties.Comments);
            Console.WriteLine("Subject: " + spreadsheet.Workbook.Properties.Subject);
        }
    }
}
