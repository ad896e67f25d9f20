// Stand-in for the PDF-to-Word converter library that 042's DocxExtractor calls (not served by a
// registry). Only the members 042 calls: it reads the page text with PdfPig (the words of each
// line in reading order) and writes a DOCX with DocumentFormat.OpenXml, one paragraph per text
// line and a page break between pages. It throws on failure, since 042 ignores return codes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;

namespace SautinSoft
{
    public class PdfFocus
    {
        public delegate void NotifyPageProgressHandler(int current, int total);

        public event NotifyPageProgressHandler NotifyPageProgress;

        private byte[] pdf;

        /// <summary>
        /// Licence serial of the converter; kept, not checked.
        /// </summary>
        public string Serial { get; set; }

        public CWordOptions WordOptions { get; } = new CWordOptions();

        public class CWordOptions
        {
            public enum eWordDocument { Docx }

            public enum eRenderMode { Flowing }

            public eWordDocument Format { get; set; }

            public eRenderMode RenderMode { get; set; }
        }

        public void OpenPdf(Stream stream)
        {
            MemoryStream ms = new MemoryStream();
            stream.CopyTo(ms);
            pdf = ms.ToArray();
        }

        /// <summary>
        /// Writes the opened PDF as a Word document.
        /// </summary>
        public int ToWord(string fileName)
        {
            if (pdf == null)
                throw new InvalidOperationException("No PDF is open.");

            using (PdfDocument document = PdfDocument.Open(pdf))
            using (WordprocessingDocument word = WordprocessingDocument.Create(fileName, WordprocessingDocumentType.Document))
            {
                MainDocumentPart main = word.AddMainDocumentPart();
                Body body = new Body();
                int total = document.NumberOfPages;
                for (int number = 1; number <= total; number++)
                {
                    if (number > 1)
                        body.AppendChild(new Paragraph(new Run(new Break { Type = BreakValues.Page })));
                    foreach (string line in Lines(document.GetPage(number)))
                        body.AppendChild(new Paragraph(new Run(new Text(line) { Space = SpaceProcessingModeValues.Preserve })));
                    NotifyPageProgress?.Invoke(number, total);
                }
                main.Document = new Document(body);
                main.Document.Save();
            }
            return 0;
        }

        /// <summary>
        /// The words of the page grouped into lines (words whose baselines lie within half a
        /// word height), top to bottom, each line left to right.
        /// </summary>
        private static IEnumerable<string> Lines(Page page)
        {
            List<List<Word>> lines = new List<List<Word>>();
            foreach (Word word in page.GetWords().OrderByDescending(w => w.BoundingBox.Bottom))
            {
                List<Word> line = lines.LastOrDefault();
                if (line != null && Math.Abs(line[0].BoundingBox.Bottom - word.BoundingBox.Bottom) <= word.BoundingBox.Height / 2)
                    line.Add(word);
                else
                    lines.Add(new List<Word> { word });
            }
            return lines.Select(line => string.Join(" ", line.OrderBy(w => w.BoundingBox.Left).Select(w => w.Text)));
        }
    }
}
