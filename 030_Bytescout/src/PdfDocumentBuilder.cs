/*
 * Builds PDF documents with page canvas operators. One method appends one document's pages to
 * another and outlines every text run found on them. Two others write a one-page sample, save it
 * and can start the saved file. Drawing goes through PdfCanvas.WriteOperator calls whose order
 * forms the page content, so reordering them changes the output.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

internal class PdfDocumentBuilder
{
    public static void CopyPageContent(PdfDocument a, PdfDocument b)
    {
        // A fixed seed gives the same colour sequence on every run; Next(255) yields 0 to 254 for
        // each channel.
        Random random = new Random(255);

        for (int i = 0; i < a.Objects.Count; i++)
        {
            AnnotationGroup targetPages = b.Objects;
            LoadContext page = a.Objects[i];
            // All pages are appended before any drawing, so b.Objects[i] exists when the second
            // loop draws on it.
            targetPages.Add(page);
        }

        for (int i = 0; i < a.Objects.Count; i++)
        {
            PdfCanvas canvas = a.Objects[i].appz;

            List<TextRun> runs = new List<TextRun>();

            // Fills runs with the text runs of page i, starting from the identity matrix
            // {1,0,0,1,0,0} and the page entry looked up by a resource key.
            ccw.aemn(runs,
                new float[] { 1f, 0f, 0f, 1f, 0f, 0f },
                a.Objects[i].afhg()[ResourceKeys.GetString("", 59154)] as cyy,
                a.Objects[i].apqg);

            for (int text = 0; text < runs.Count; text++)
            {
                // Outlines each run with a 0.01-wide border whose Y is Height - (Y + LineHeight)
                // and whose height is LineHeight * 1.2; for example, Height 792, Y 100 and
                // LineHeight 12 give a Y of 680 and a height of 14.4.
                b.Objects[i].
                    appz.
                    StrokeRect(
                        new CellBorder(new RgbColor((byte)random.Next(255),
                        (byte)random.Next(255),
                        (byte)random.Next(255)),
                        0.01f),
                        runs[text].Location.X,
                        a.Objects[i].appz.Height - (runs[text].Location.Y + runs[text].LineHeight),
                        runs[text].Baseline,
                        runs[text].LineHeight * 1.2f);
            }
        }
    }

    public static void WriteSampleDocument()
    {
        PdfDocument document = new PdfDocument();

        document.Objects.Add(new LoadContext(CharsetKind.Standard));

        PdfCanvas canvas = document.Objects[0].appz;

        Font2 font = new Font2(Bytescout.PDF.StandardFonts.Helvetica, 12f);
        Font2 smallFont = new Font2(Bytescout.PDF.StandardFonts.CourierBold, 6f);

        FontBase fontBase = font.aqaa;
        string text = ResourceKeys.GetString("", 58076);

        fontBase.aqad(text);

        font.aihg(canvas.ContentStream, canvas.Resources);

        // With matrix values (1, 0, 0, -1, 0, Height), a point (x, y) maps to (x, Height - y),
        // which flips the y axis.
        canvas.WriteOperator(new TransformOperator(1f, 0f, 0f, -1f, 0f, canvas.Height));
        canvas.WriteOperator(new NoopOperator());
        canvas.WriteOperator(new cbq(1f, 0f, 0f, -1f, 0f, font.aiha()));

        float spaceWidth = font.aihi(' ');

        font.aihg(canvas.ContentStream, canvas.Resources);

        // create pdf
        canvas.WriteOperator(new LeadingOperator(font.aiha()));
        canvas.WriteOperator(new cbs(font.aqaa.aqag(ResourceKeys.GetString("", 58076))));
        canvas.WriteOperator(new EndTextOperator());
        canvas.WriteOperator(new LineWidthOperator(0.001f));
        // Draws four full-height vertical lines at the x positions that font.aihb returns for four
        // resource strings, each closed by its own FillAndStrokeOperator.
        canvas.WriteOperator(new MoveToOperator(font.aihb(ResourceKeys.GetString("", 61880)), canvas.Height));
        canvas.WriteOperator(new LineToOperator(font.aihb(ResourceKeys.GetString("", 61880)), 0f));
        canvas.WriteOperator(new FillAndStrokeOperator());
        canvas.WriteOperator(new MoveToOperator(font.aihb(ResourceKeys.GetString("", 62655)), canvas.Height));
        canvas.WriteOperator(new LineToOperator(font.aihb(ResourceKeys.GetString("", 62655)), 0f));
        canvas.WriteOperator(new FillAndStrokeOperator());
        canvas.WriteOperator(new MoveToOperator(font.aihb(ResourceKeys.GetString("", 61806)), canvas.Height));
        canvas.WriteOperator(new LineToOperator(font.aihb(ResourceKeys.GetString("", 61806)), 0f));
        canvas.WriteOperator(new FillAndStrokeOperator());
        canvas.WriteOperator(new MoveToOperator(font.aihb(ResourceKeys.GetString("", 58539)), canvas.Height));
        canvas.WriteOperator(new LineToOperator(font.aihb(ResourceKeys.GetString("", 58539)), 0f));
        canvas.WriteOperator(new FillAndStrokeOperator());

        //  save to file
        document.Save(ResourceKeys.GetString("", 60255));

        // open pdf/html app
        Process.Start(ResourceKeys.GetString("", 60255));
    }

    /// <summary>
    /// capsulates all steps to make the output work
    /// </summary>
    public static void WriteDocumentFile(
        string fileName,
        bool open)
    {
        // create simple 1 pages document
        PdfDocument document = new PdfDocument();
        // The saved path is fileName plus a resource-key suffix, and the same string goes to
        // Process.Start when open is true, so the two paths always match.
        document.Objects.Add(new LoadContext(CharsetKind.Standard));

        PdfCanvas canvas = document.Objects[0].appz;

        Font2 font = new Font2(Bytescout.PDF.StandardFonts.Helvetica, 12f);

        string text = ResourceKeys.GetString("", 62462);

        canvas.WriteOperator(new NoopOperator());

        font.aihg(canvas.ContentStream, canvas.Resources);
        // Text placement starts at (100, -100) and then moves by (0, -font.aiha()) before the text
        // is shown.
        canvas.WriteOperator(new cbp(100f, -100f));
        canvas.WriteOperator(new TextLineStartOperator());
        canvas.WriteOperator(new MoveOperator(0f, -font.aiha()));
        // aqad is called with the text before aqag encodes it, the same order that
        // WriteSampleDocument uses.
        font.aqaa.aqad(text);
        canvas.WriteOperator(new cbs(font.aqaa.aqag(text)));
        canvas.WriteOperator(new EndTextOperator());

        //  save to file
        document.Save(fileName + ResourceKeys.GetString("", 61282));

        // open pdf/html app
        if (open)
            Process.Start(fileName + ResourceKeys.GetString("", 61282));
    }
}
