/*
 * Builds a new PDF from a raster image, where each page shows one selected frame with the OCR text
 * drawn over it. Initialize must run first: it rewinds the source stream, loads the image, and
 * creates the empty document that AddPage fills and Finish saves to the target stream. Rotation
 * follows the isStretchText flag. When it is set, the frame is drawn as stored and the text goes
 * through a rotation transform. When it is clear, the frame bitmap itself is rotated and the page
 * sides swap for 90 and 270. Dispose releases the image and the document.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Bytescout.PDFExtractor;

internal class ImageTextLayerWriter : TextLayerWriterBase, IDisposable
{
    private readonly Stream inputPdfStream; // stream to image
    private readonly Stream outputStream;
    private readonly string embeddedFont;
    private readonly bool isStretchText;

    private Image inputImage;
    private PdfDocument document;

    public Stream SourceStream => this.inputPdfStream;

    public Stream TargetStream => this.outputStream;

    public string FontName => this.embeddedFont;

    public bool RotateInImage => this.isStretchText;

    public ImageTextLayerWriter(Stream inputPdfStream, Stream outputStream, string embeddedFont, bool isStretchText)
    {
        this.inputPdfStream = inputPdfStream;
        this.outputStream = outputStream;
        this.embeddedFont = embeddedFont;
        this.isStretchText = isStretchText;
    }

    public void Dispose()
    {
        // Both fields are assigned only in LoadImage, which is reached through Initialize.
        this.inputImage.Dispose();
        this.document.Dispose();
    }

    private void LoadImage()
    {
        Stream inputFileStream = this.SourceStream;
        // The stream is rewound before decoding, so a source that was already read from is loaded
        // from its start.
        inputFileStream.Position = 0;
        this.inputImage = Image.FromStream(this.SourceStream);
        this.document = new PdfDocument();
    }

    public void Initialize()
    {
        LoadImage();
    }

    public void AddPage(int pageNumber, List<OCRCell> textData, int rotation)
    {
        float imageHorizontalResolution = this.inputImage.HorizontalResolution;
        float imageVerticalResolution = this.inputImage.VerticalResolution;
        // Pixels divided by dots per inch give inches, and inches times 72 give PDF points. For
        // example, a 2480-pixel-wide image at 300 dpi becomes a page 595.2 points wide.
        float pageWidth = this.inputImage.Width / imageHorizontalResolution * 72f;
        float pageHeight = this.inputImage.Height / imageVerticalResolution * 72f;
        // When the bitmap itself is turned by a quarter turn, its width and height trade places,
        // so the page sides are swapped to match.
        if (!this.RotateInImage && (rotation == 90 || rotation == 270))
        {
            float swap = pageWidth;
            pageWidth = pageHeight;
            pageHeight = swap;
        }

        var page = new PdfPage(pageWidth, pageHeight);
        this.document.Pages.Add(page);
        // With RotateInImage set, the frame is fetched unrotated (angle 0) because the rotation is
        // applied to the text instead.
        Stream selectedFrame = Bitmap(pageNumber, this.RotateInImage ? 0 : rotation);
        // Bitmap leaves the stream positioned at the end of what it wrote, so it is rewound before
        // the image resource reads it.
        selectedFrame.Position = 0L;
        var image = new ImageResource(selectedFrame);
        page.Graphics.DrawImage(image, 0.0f, 0.0f, pageWidth, pageHeight);
        var graphics = new RenderState();
        var point = new BackgroundImage { X = 0.0f };
        // The text coordinate system is shifted by a page side and turned by the same angle.
        // Saving the state first lets this transform be undone after the text is drawn.
        if (this.RotateInImage && rotation > 0)
        {
            page.Graphics.SaveGraphicsState();
            switch (rotation)
            {
                case 90:
                    page.Graphics.TranslateTransform(page.Width, 0.0f);
                    page.Graphics.RotateTransform(90f);
                    break;
                case 180:
                    page.Graphics.TranslateTransform(page.Width, page.Height);
                    page.Graphics.RotateTransform(180f);
                    break;
                case 270:
                    page.Graphics.TranslateTransform(0.0f, page.Height);
                    page.Graphics.RotateTransform(270f);
                    break;
            }
        }
        foreach (OCRCell ocrCell in textData)
        {
            double x = ocrCell.X;
            double y = ocrCell.Y;
            double width = ocrCell.Width;
            double height = ocrCell.Height;
            // The font size is the cell height but never below 4 points, and Helvetica is used
            // when no font name was given.
            var font = string.IsNullOrEmpty(this.FontName) ? new FontDescriptor(Bytescout.PDF.StandardFonts.Helvetica,
                (float)Math.Max(height, 4.0)) : new FontDescriptor(this.FontName, (float)Math.Max(height, 4.0));
            // The horizontal scaling stretches or squeezes the text so its drawn width matches the
            // OCR cell width.
            graphics.HorizontalScaling = TextFitting.GetTextSizeScale(font, (float)width, ocrCell.Text);
            page.Graphics.DrawText(ocrCell.Text, font, point, (float)x, (float)y, graphics);
        }
        // The state is restored only in the same case that saved it, which keeps save and restore
        // paired.
        if (this.RotateInImage && rotation > 0)
        {
            page.Graphics.RestoreGraphicsState();
        }
    }

    public void Finish(bool isCompressed)
    {
        if (isCompressed)
        {
            DocumentFinisher.OptimizeDocument(this.document);
        }

        this.document.Save(this.TargetStream);
    }

    private Stream Bitmap(int pageNumber, int angle)
    {
        // pageNumber is used directly as the frame index of the multi-frame image. The selected
        // frame is then re-encoded in the image's original format.
        this.inputImage.SelectActiveFrame(FrameDimension.Page, pageNumber);
        MemoryStream memoryStream = new MemoryStream();
        this.inputImage.Save(memoryStream, this.inputImage.RawFormat);
        // Angles of 0 or below skip this block. Inside it, only 90, 180 and 270 rotate, and any
        // other value returns the frame stream unrotated.
        if (angle > 0)
        {
            memoryStream.Position = 0L;
            Image image = Image.FromStream(memoryStream);
            try
            {
                switch (angle)
                {
                    case 90:
                        // RotateFlip turns clockwise, so the bitmap turns the opposite way: 90
                        // maps to a clockwise 270 turn, 270 to a clockwise 90 turn, and 180 stays
                        // 180.
                        image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        break;
                    case 180:
                        image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                        break;
                    case 270:
                        image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        break;
                    default:
                        return memoryStream;
                }
                memoryStream.Dispose();
                // The rotated image is encoded into a fresh stream in the original format. Like
                // the unrotated path, this stream is returned positioned at its end.
                MemoryStream result = new MemoryStream();
                image.Save(result, this.inputImage.RawFormat);
                return result;
            }
            finally
            {
                // The finally block releases the decoded copy on every path, including the early
                // return for unlisted angles.
                image?.Dispose();
            }
        }
        return memoryStream;
    }
}
