using System;
using System.Windows.Forms;
using Bytescout.PDFViewer;

namespace PDFViewerExample
{
    /// <summary>
    /// Hosts the PDF viewer control in a window and opens the PDF file given on the command line.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: PDFViewerExample.exe <file.pdf>");
                return;
            }

            Application.EnableVisualStyles();
            Form form = new Form { Text = "PDF Viewer - " + args[0], Width = 900, Height = 700 };
            PDFViewerControl viewer = new PDFViewerControl { Dock = DockStyle.Fill };
            form.Controls.Add(viewer);
            viewer.InputFile = args[0];
            Application.Run(form);
        }
    }
}
