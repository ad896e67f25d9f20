using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PDF2XLAutoconverter;
using Xunit;

namespace PdfSdks.Tests
{
    /// <summary>
    /// 042 PDF2XLAutoconverter: the program from its Main (in-process, its status window closed
    /// afterwards) and its CSV and DOCX conversion steps.
    /// </summary>
    public class ConverterTests
    {
        private static readonly string[][] Table =
        {
            new[] { "Item", "Qty", "Price" },
            new[] { "Apples", "3", "1.50" },
        };

        [Fact]
        public void TextPdfStopsAtTheOptimizersDemoRefusal()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string input = Path.Combine(dir, "in.pdf");
            File.WriteAllBytes(input, TablePdf.Make(Table));

            MethodInfo main = typeof(Converter).Assembly.GetType("PDF2XLAutoconverter.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            int code = (int)main.Invoke(null, new object[] { new[] { "-input=" + input, "-output=" + Path.Combine(dir, "out.csv"), "-format=csvfile" } });

            Form form = Application.OpenForms.OfType<StatusForm>().Single();
            string[] texts = (string[])form.Invoke(new Func<string[]>(() => form.Controls.Cast<Control>().Select(c => c.Text).ToArray()));
            form.Invoke(new MethodInvoker(form.Close));

            Assert.Equal(1, code);
            Assert.Contains("Can't load file", texts);
            Assert.Contains(texts, t => t.StartsWith("Failed to finish conversion: ") && t.Contains("demo version"));
            Assert.False(File.Exists(Path.Combine(dir, "out.csv")));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ScannedPdfIsRecognisedAndWrittenAsCsv()
        {
            // The program reads its OCR data from %APPDATA%/PrileNor/PDF2XL/ocrdata (README).
            string ocrData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PrileNor", "PDF2XL", "ocrdata");
            if (!Directory.Exists(ocrData))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(ocrData));
                System.Diagnostics.Process.Start("ln", "-s " + OcrTests.TessData + " " + ocrData).WaitForExit();
            }
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string input = Path.Combine(dir, "scan.pdf"), output = Path.Combine(dir, "scan.csv");
            using (System.Drawing.Bitmap bitmap = OcrTests.Scan())
                File.WriteAllBytes(input, TablePdf.MakeScanned(bitmap, 150));

            int code = RunMain("-input=" + input, "-output=" + output, "-format=csvfile");

            Assert.Equal(0, code);
            string[] lines = File.ReadAllLines(output);
            Assert.Contains("PDF Extractor SDK", lines[0]);
            Assert.Contains("Invoice Number 4711", lines);
            Assert.Contains("Apples delivered today", lines);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Runs Program.Main and closes the status window it leaves open.
        /// </summary>
        private static int RunMain(params string[] args)
        {
            MethodInfo main = typeof(Converter).Assembly.GetType("PDF2XLAutoconverter.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            int code = (int)main.Invoke(null, new object[] { args });
            foreach (Form form in Application.OpenForms.OfType<StatusForm>().ToArray())
                form.Invoke(new MethodInvoker(form.Close));
            return code;
        }

        [Fact]
        public void MissingOutputEndsWithParameterErrorBeforeAnyWindow()
        {
            MethodInfo main = typeof(Converter).Assembly.GetType("PDF2XLAutoconverter.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            Assert.Equal(3, (int)main.Invoke(null, new object[] { new[] { "-input=whatever.pdf" } }));
        }

        [Fact]
        public void CsvStepWritesTheGrid()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            CsvExtractor converter = new CsvExtractor(1);
            Assert.True(converter.Convert(new MemoryStream(TablePdf.Make(Table)), file));
            string[] lines = File.ReadAllLines(file);
            Assert.Equal("Item,Qty,Price", lines[1]);
            Assert.Equal("Apples,3,1.50", lines[2]);
            File.Delete(file);
        }

        [Fact]
        public void DocxStepWritesALineParagraphPerTextLine()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".docx");
            DocxExtractor converter = new DocxExtractor(2);
            string progress = null;
            converter.StatusChanged += (s, e) => progress = e.Status;
            Assert.True(converter.Convert(new MemoryStream(TablePdf.Make(Table, new[] { new[] { "Pears" } })), file));
            Assert.Equal("Converting page 2 of 2", progress);
            using (ZipArchive zip = ZipFile.OpenRead(file))
            using (StreamReader reader = new StreamReader(zip.GetEntry("word/document.xml").Open()))
            {
                string xml = reader.ReadToEnd();
                Assert.Contains("Item Qty Price", xml);
                Assert.True(xml.IndexOf("Apples 3 1.50") < xml.IndexOf("Pears"));
            }
            File.Delete(file);

            Assert.False(converter.Convert(new MemoryStream(new byte[] { 1, 2, 3 }), file));
        }
    }
}
