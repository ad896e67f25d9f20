/*
 * Parses the command-line flags into a Converter, runs it and returns its exit code. Any exception
 * that escapes the conversion is written, together with the converter's settings, to
 * autoconv_except.txt in the working directory and gives exit code -1.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Bytescout.PDFExtractor;

namespace PDF2XLAutoconverter
{
    internal static class Program
    {
        /// <summary>
        /// Chosen with -format=; XlsxFormat is the default.
        /// </summary>
        internal enum OutputFormat
        {
            XlsxFormat,
            DocxFormat,
            CsvFormat
        }

        /// <summary>
        /// Windows Forms calls on the main thread, such as the error MessageBox, need a
        /// single-threaded apartment.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            Converter autoConv = new Converter();
            try
            {
                autoConv.Format = OutputFormat.XlsxFormat;

                // Each argument is tested against the flags in this order, and the first match
                // wins through continue. The value is everything after the flag's length, so
                // "-format=csvfile" yields "csvfile". Arguments that match no flag are ignored.
                foreach (string arg in args)
                {
                    if (arg.Contains("-input="))
                    {
                        autoConv.PdfFilename = arg.Substring("-input=".Length);
                        continue;
                    }

                    if (arg.Contains("-output="))
                    {
                        autoConv.OutFilename = arg.Substring("-output=".Length);
                        continue;
                    }

                    if (arg.Contains("-password="))
                    {
                        autoConv.Password = arg.Substring("-password=".Length);
                        continue;
                    }

                    if (arg.Contains("-format="))
                    {
                        string val = arg.Substring("-format=".Length);
                        // A format value that is not recognized leaves the earlier choice in
                        // place, which is Xlsx by default.
                        switch (val)
                        {
                            case "xlsxfile":
                                autoConv.Format = OutputFormat.XlsxFormat;
                                break;
                            case "docxfile":
                                autoConv.Format = OutputFormat.DocxFormat;
                                break;
                            case "csvfile":
                                autoConv.Format = OutputFormat.CsvFormat;
                                break;
                        }
                        continue;
                    }

                    if (arg.Contains("-single"))
                    {
                        autoConv.SingleSheet = true;
                        continue;
                    }

                    if (arg.Contains("-includeText"))
                    {
                        autoConv.IncludeText = true;
                        continue;
                    }

                    if (arg.Contains("-forceOcr"))
                    {
                        autoConv.ForceOcr = true;
                        continue;
                    }

                    if (arg.Contains("-firstPage="))
                    {
                        // TryParse writes 0 when the value is not an integer.
                        Int32.TryParse(arg.Substring("-firstPage=".Length), out autoConv.FirstPage);
                        continue;
                    }

                    if (arg.Contains("-lastPage="))
                    {
                        Int32.TryParse(arg.Substring("-lastPage=".Length), out autoConv.LastPage);
                        continue;
                    }

                    if (arg.Contains("-hwnd="))
                    {
                        // Only a nonzero handle is kept; 0 or text that does not parse leaves Hwnd
                        // at zero and the window without an owner.
                        Int32 hwnd = 0;
                        Int32.TryParse(arg.Substring("-hwnd=".Length), out hwnd);
                        if (hwnd != 0)
                        {
                            autoConv.Hwnd = new IntPtr(hwnd);
                        }
                    }
                }
                return autoConv.Run();
            }
            catch (Exception eEx)
            {
                // An InvalidOperationException is only logged. Any other exception also shows an
                // error box, owned by the caller's window when the handle resolves to a control.
                if (!(eEx is InvalidOperationException))
                {
                    MessageBox.Show(Control.FromHandle(autoConv.Hwnd), "The conversion process found an unexpected error and is aborting the automatic conversion.\nPlease contact support team for further assistance.");
                }

                // The dump starts with Converter.ToString, which masks the password, and then
                // appends the full exception text; each failure overwrites the file.
                File.WriteAllText("autoconv_except.txt", autoConv.ToString());
                File.AppendAllText("autoconv_except.txt", eEx.ToString());
                return -1;
            }
        }
    }
}
