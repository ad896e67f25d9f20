// Example for the README: loads a PDF, reports its pages and their sizes, and writes its HTML (030's HTMLExtractor).
// Usage: PDF2HTMLExample.exe input.pdf output.html [password]
using System;
using System.Drawing;
using Bytescout.PDF2HTML;

internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("Usage: PDF2HTMLExample input.pdf output.html [password]");
            return 2;
        }
        using (HTMLExtractor extractor = new HTMLExtractor())
        {
            if (args.Length > 2)
                extractor.Password = args[2];
            try
            {
                extractor.LoadDocumentFromFile(args[0]);
                int count = extractor.GetPageCount();
                Console.WriteLine("Pages: " + count);
                for (int i = 0; i < count; i++)
                {
                    RectangleF rect = extractor.GetPageRectangle(i);
                    Console.WriteLine("Page " + (i + 1) + ": " + rect.Width + " x " + rect.Height + " pt");
                }
                extractor.SaveHtmlToFile(args[1]);
                Console.WriteLine("HTML written to " + args[1]);
                return 0;
            }
            catch (PDF2HTMLException e)
            {
                Console.Error.WriteLine("Failed: " + e.Message);
                return 1;
            }
        }
    }
}
