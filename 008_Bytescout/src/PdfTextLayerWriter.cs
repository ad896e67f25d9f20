/*
 * Adds an OCR text layer to an existing PDF. Initialize rewinds the source stream and opens it as
 * a document, AddPage draws recognized text onto one existing page, and Finish can optimize the
 * document before saving it to the target stream. For each page, the OCR direction is combined
 * with the page's current rotation into one transform angle. The isStretchText flag, read as
 * RotateInPlace, decides whether the page's stored rotation is also rewritten or left alone.
 * Dispose works even if Initialize never ran.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bytescout.PDFExtractor;

internal class PdfTextLayerWriter : TextLayerWriterBase, IDisposable
{
    private readonly Stream inputPdfStream; // stream to pdf
    private readonly Stream outputPdfStream;
    private readonly string embeddedFont;
    private readonly bool isStretchText;

    private PdfDocument document;

    public Stream SourceStream => this.inputPdfStream;

    public Stream TargetStream => this.outputPdfStream;

    public string FontName => this.embeddedFont;

    public bool RotateInPlace => this.isStretchText;

    public PdfTextLayerWriter(Stream inputPdfStream, Stream outputPdfStream, string embeddedFont, bool isStretchText)
    {
        this.inputPdfStream = inputPdfStream;
        this.outputPdfStream = outputPdfStream;
        this.embeddedFont = embeddedFont;
        this.isStretchText = isStretchText;
    }

    public void Dispose()
    {
        document?.Dispose();
    }

    private void LoadPDFModifier()
    {
        this.SourceStream.Position = 0;

        this.document = new PdfDocument(this.SourceStream);
    }

    public void Initialize()
    {
        LoadPDFModifier();
    }

    /// <summary>
    /// Only 90, 180 and 270 have their own value; any other angle, including 0 or a negative one,
    /// becomes Portrait.
    /// </summary>
    private PageRotation2 IntToRotation(int angle)
    {
        switch (angle)
        {
            case 90:
                return PageRotation2.LandscapeLeft;
            case 180:
                return PageRotation2.PortraitUpsideDown;
            case 270:
                return PageRotation2.LandscapeRight;
            default:
                return PageRotation2.Portrait;
        }
    }

    /// <summary>
    /// This is the inverse of IntToRotation for the four rotation values, and anything else is read
    /// as 0.
    /// </summary>
    private int RotationToInt(PageRotation2 r)
    {
        switch (r)
        {
            case PageRotation2.LandscapeLeft:
                return 90;
            case PageRotation2.PortraitUpsideDown:
                return 180;
            case PageRotation2.LandscapeRight:
                return 270;
            default:
                return 0;
        }
    }

    public void AddPage(int pageNumber, List<OCRCell> textData, int direction)
    {
        // Get page.
        var page = this.document.Pages[pageNumber];

        var graphics = new RenderState();
        var translateTransformation = new BackgroundImage { X = 0f };

        int pageRotation = RotationToInt(page.Rotation);
        // For example, a page rotated 0 with direction 90 gives (360 - 90 + 0) % 360 = 270. The
        // page is then set to LandscapeRight, unless RotateInPlace keeps its stored rotation.
        int newPageRotation = this.RotateInPlace ? pageRotation : (360 - direction + pageRotation) % 360;
        // The drawing transform uses this angle in both modes. For direction 90 on a page rotated
        // 90 it is 0, and no transform is applied. For direction and rotation in 0..359, the
        // result stays in 0..359.
        int transformAngle = (360 - direction + pageRotation) % 360;

        page.Rotation = IntToRotation(newPageRotation);
        // Any non-zero angle saves the graphics state so it can be restored after the text. An
        // angle other than 90, 180 or 270 saves and restores with no transform in between.
        if (transformAngle != 0)
        {
            page.Graphics.SaveGraphicsState();

            switch (transformAngle)
            {
                case 90:
                    page.Graphics.TranslateTransform(0f, page.Height);
                    page.Graphics.RotateTransform(270f);
                    break;
                case 180:
                    page.Graphics.TranslateTransform(page.Width, page.Height);
                    page.Graphics.RotateTransform(180f);
                    break;
                case 270:
                    page.Graphics.TranslateTransform(page.Width, 0f);
                    page.Graphics.RotateTransform(90f);
                    break;
            }
        }

        foreach (var cell in textData)
        {
            // A cell is skipped only when it fails all three checks. Each one alone lets a cell
            // through: the FontCoverage whitespace check, the FontMetrics2 ASCII check, or a
            // non-zero FontMetrics2 non-ASCII count.
            if (!FontCoverage.IsNullOrWhiteSpace(cell.Text) || !FontMetrics2.IsAscii(cell.Text) || FontMetrics2.GetNonAsciiCharacterCount(cell.Text) != 0)
            {
                // The font size follows the cell height with a floor of 4 points, and Helvetica is
                // used when no font name was supplied.
                FontDescriptor embeddedFont = string.IsNullOrEmpty(this.FontName)
                    ? new FontDescriptor(Bytescout.PDF.StandardFonts.Helvetica, (float)Math.Max(cell.Height, 4d))
                    : new FontDescriptor(this.FontName, (float)Math.Max(cell.Height, 4d));

                // The scaling makes the drawn text as wide as the OCR cell.
                graphics.HorizontalScaling = TextFitting.GetTextSizeScale(embeddedFont, (float)cell.Width, cell.Text);

                page.Graphics.DrawText(cell.Text, embeddedFont, translateTransformation, (float)cell.X, (float)cell.Y, graphics);
            }
        }

        if (transformAngle != 0)
        {
            page.Graphics.RestoreGraphicsState();
        }
    }

    public void Finish(bool isCompressed)
    {
        // Optimization runs before saving, so the saved stream holds the optimized document.
        if (isCompressed)
        {
            DocumentFinisher.OptimizeDocument(this.document);
        }

        this.document.Save(this.TargetStream);
    }
}
