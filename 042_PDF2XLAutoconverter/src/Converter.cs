/*
 * Runs one conversion from command-line settings and reports its progress to a status window. Run
 * checks that the input and output paths are set, reads the page count and whether the first page
 * looks scanned, and opens the status window on its own thread. Pdf2Stream then loads the PDF into
 * memory, running OCR first when the file is scanned, and that stream goes to the Docx, Csv or
 * Xlsx converter chosen by Format. Every converter event reaches the window through Invoke, and
 * Run returns one of the ExitCode values.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using static PDF2XLAutoconverter.Program;

namespace PDF2XLAutoconverter
{
    public class Converter
    {
        /// <summary>
        /// Process exit codes returned by Run; Main adds -1 for exceptions that escape.
        /// </summary>
        enum ExitCode : int
        {
            Success = 0,
            StreamError = 1,
            ConversionError = 2,
            ParamError = 3
        }

        /// <summary>
        /// Program.Main fills in these settings from the command line; FirstPage and LastPage stay
        /// 0 when their flags are absent or not integers.
        /// </summary>
        internal OutputFormat Format;
        internal int PageCount;
        internal bool SingleSheet;
        internal bool IncludeText;
        internal bool ForceOcr;
        internal int FirstPage;
        internal int LastPage;

        internal string PdfFilename = string.Empty;
        internal string OutFilename = string.Empty;
        internal string Password = string.Empty;
        /// <summary>
        /// Status window created in Run; while it is null, every Form?. call is skipped.
        /// </summary>
        internal StatusForm Form;
        /// <summary>
        /// Owner window handle taken from -hwnd; zero means the status window runs as its own
        /// application window.
        /// </summary>
        internal IntPtr Hwnd = IntPtr.Zero;

        internal int Run()
        {
            Debug.AutoFlush = true;

            // Both paths are checked before any file is opened. The window does not exist yet, so
            // these messages appear only if Form was set beforehand.
            if (PdfFilename == string.Empty)
            {
                Form?.Invoke(new MethodInvoker(() => { Form?.SetStep("Missing input file"); }));
                return (int)ExitCode.ParamError;
            }

            if (OutFilename == string.Empty)
            {
                Form?.Invoke(new MethodInvoker(() => { Form?.SetStep("Missing output file"); }));
                return (int)ExitCode.ParamError;
            }

            bool scanned = false;
            // Run does not catch failures here; they reach the handler in Main. Only the first
            // page decides whether the whole file counts as scanned.
            Pdf2Stream.GetPdfInfo(PdfFilename, Password, out PageCount, out scanned);

            // With an owner handle the window is shown modally over it; otherwise it gets its own
            // message loop through Application.Run. In both cases it runs on a new foreground
            // thread, so the process keeps running after Run returns until the window is closed.
            if (Hwnd != IntPtr.Zero)
            {
                IWin32Window window = Control.FromHandle(Hwnd);
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Form = new StatusForm();
                new Thread(() =>
                {
                    Form.ShowDialog(window);
                }).Start();

                // Invoke needs the form's handle to exist, and this pause gives the new thread
                // time to create it before the first status update.
                Thread.Sleep(500);
            }
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Form = new StatusForm();
                new Thread(() =>
                {
                    Application.Run(Form);
                }).Start();

                Thread.Sleep(500);
            }

            ExitCode code = ExitCode.Success;

            Pdf2Stream pdf2Stream = new Pdf2Stream();
            // Library events arrive on the worker thread, so each handler passes the text to the
            // window through Invoke, which waits until the window has applied it. StatusChanged
            // feeds SetStatus and StepStatusChanged feeds SetStep.
            pdf2Stream.StatusChanged += (sender, args) => Form?.Invoke(new MethodInvoker(() => { Form?.SetStatus(args.Status); }));
            pdf2Stream.StepStatusChanged += (sender, args) => Form?.Invoke(new MethodInvoker(() => { Form?.SetStep(args.Status); }));

            Form?.Invoke(new MethodInvoker(() => { Form?.SetStatus(scanned ? "Running OCR" : "Loading file"); }));
            // Returns null on any load or OCR failure, which maps to StreamError below.
            MemoryStream msConv = pdf2Stream.LoadPdf(PdfFilename, Password, PageCount, scanned);

            if (msConv != null)
            {
                if (Format == OutputFormat.DocxFormat)
                {
                    DocxExtractor converter = new DocxExtractor(PageCount) { Interactive = Form != null, SinglePage = SingleSheet };
                    converter.StatusChanged += (sender, args) => Form?.Invoke(new MethodInvoker(() => { Form?.SetStatus(args.Status); }));
                    converter.StepStatusChanged += (sender, args) => Form?.Invoke(new MethodInvoker(() => { Form?.SetStep(args.Status); }));
                    bool success = converter.Convert(msConv, OutFilename);

                    // On success the step line shows completion, the detail line is cleared and
                    // the output path is handed to the window.
                    if (success)
                    {
                        Form?.Invoke(new MethodInvoker(() => { Form?.SetStep("Conversion complete"); }));
                        Form?.Invoke(new MethodInvoker(() => { Form?.SetStatus(""); }));
                        Form?.Invoke(new MethodInvoker(() => { Form?.SetOutFile(OutFilename); }));
                    }
                    else
                    {
                        Form?.Invoke(new MethodInvoker(() => { Form?.SetStep("Conversion failed"); }));
                        code = ExitCode.ConversionError;
                    }
                }
                else if (Format == OutputFormat.CsvFormat)
                {
                    CsvExtractor converter = new CsvExtractor(PageCount) { Interactive = Form != null, SinglePage = SingleSheet };
                    converter.StatusChanged += (sender, args) => Form?.Invoke(new MethodInvoker(() => { Form?.SetStatus(args.Status); }));
                    converter.StepStatusChanged += (sender, args) => Form?.Invoke(new MethodInvoker(() => { Form?.SetStep(args.Status); }));
                    bool success = converter.Convert(msConv, OutFilename);

                    if (success)
                    {
                        Form?.Invoke(new MethodInvoker(() => { Form?.SetStep("Conversion complete"); }));
                        Form?.Invoke(new MethodInvoker(() => { Form?.SetStatus(""); }));
                        Form?.Invoke(new MethodInvoker(() => { Form?.SetOutFile(OutFilename); }));
                    }
                    else
                    {
                        Form?.Invoke(new MethodInvoker(() => { Form?.SetStep("Conversion failed"); }));
                        code = ExitCode.ConversionError;
                    }
                }
                else
                {
                    // Any Format other than Docx or Csv, including the default XlsxFormat, is
                    // handled here.
                    XlsxExtractor converter = new XlsxExtractor(PageCount) { SinglePage = SingleSheet, Interactive = Form != null };
                    converter.StatusChanged += (sender, args) => Form?.Invoke(new MethodInvoker(() => { Form?.SetStatus(args.Status); }));
                    converter.StepStatusChanged += (sender, args) => Form?.Invoke(new MethodInvoker(() => { Form?.SetStep(args.Status); }));

                    bool success = converter.Convert(msConv, OutFilename);

                    if (success)
                    {
                        Form?.Invoke(new MethodInvoker(() => { Form?.SetStep("Conversion complete"); }));
                        Form?.Invoke(new MethodInvoker(() => { Form?.SetStatus(""); }));
                        Form?.Invoke(new MethodInvoker(() => { Form?.SetOutFile(OutFilename); }));
                    }
                    else
                    {
                        Form?.Invoke(new MethodInvoker(() => { Form?.SetStep("Conversion failed"); }));
                        code = ExitCode.ConversionError;
                    }
                }
            }
            else
            {
                Form?.Invoke(new MethodInvoker(() => { Form?.SetStep("Can't load file"); }));
                code = ExitCode.StreamError;
            }

            return (int)code;
        }

        public override string ToString()
        {
            // Main uses this text in its crash dump; when a password is set it is shown only as
            // ***.
            StringBuilder sb = new StringBuilder(1200);

            sb.AppendLine($"Input: {PdfFilename}");
            sb.AppendLine($"Output: {OutFilename}");
            sb.AppendLine($"Password: {(string.IsNullOrEmpty(Password) ? string.Empty : "***")}");

            sb.AppendLine($"PageCount: {PageCount}");
            sb.AppendLine($"SingleSheet: {SingleSheet}");
            sb.AppendLine($"IncludeText: {IncludeText}");
            sb.AppendLine($"ForceOcr: {ForceOcr}");
            sb.AppendLine($"FirstPage: {FirstPage}");
            sb.AppendLine($"LastPage: {LastPage}");
            sb.AppendLine($"Format: {Format}");

            sb.AppendLine($"Hwnd: {Hwnd}");

            return sb.ToString();
        }
    }
}
