/*
 * Turns an image into a poster. The image, scaled down if needed, sits inside a 40-pixel margin
 * with a thin frame on a solid background, with up to two centred text lines below it.
 * CalculateLayout measures everything with the same font sizes ApplyWatermark then uses to draw.
 * The result replaces the caller's bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace Bytescout.Watermarking.Presets {
   public class DemotivationPoster : WatermarkBase {
      public string Text1 { 
         get => this.firstText; 
         set => this.firstText = value; 
      }
      public string Text2 { 
         get => this.secondText; 
         set => this.secondText = value; 
      }
      public WatermarkFont Font1 {
         get => this.firstFont;
         // A null value restores the default bold font at 10 percent of the image height.
         set {
            this.firstFont = value ?? new WatermarkFont(StringDecoder.DecodeString("", 63284), System.Drawing.FontStyle.Bold, FontSizeType.Percents, 10.0f);
         }
      }
      public WatermarkFont Font2 {
         get => this.secondFont;
         set {
            // A null value restores the default regular font at 8 percent of the image height.
            this.secondFont = value ?? new WatermarkFont(StringDecoder.DecodeString("", 63277), System.Drawing.FontStyle.Regular, FontSizeType.Percents, 8.0f);
         }
      } 
      public Color TextColor1 { 
         get => this.firstTextColor; 
         set => this.firstTextColor = value; 
      }
      public Color TextColor2 { 
         get => this.secondTextColor; 
         set => this.secondTextColor = value; 
      }
      public int MaxWidth {
         get => this.maxWidth;
         set {
            // Zero or negative values fall back to 500.
            this.maxWidth = value <= 0 ? 500 : value;
         }
      } 
      public Color BackgroundColor { 
         get => this.backgroundColor; 
         set => this.backgroundColor = value; 
      }
      public Color FrameColor { 
         get => this.frameColor; 
         set => this.frameColor = value; 
      }
      #region Private
      private string firstText = "";
      private string secondText = "";
      private WatermarkFont firstFont = new WatermarkFont(StringDecoder.DecodeString("", 63284), System.Drawing.FontStyle.Bold,
FontSizeType.Percents, 10.0f);
      private WatermarkFont secondFont = new WatermarkFont(StringDecoder.DecodeString("", 63277), System.Drawing.FontStyle.Regular,
FontSizeType.Percents, 8.0f);
      private Color firstTextColor = Color.White;
      private Color secondTextColor = Color.White;
      private int maxWidth = 500;
      private Color backgroundColor = Color.Black;
      private Color frameColor = Color.White;
      #endregion
      public DemotivationPoster() {
      }
      /// <summary>
      /// Computes the poster size, the image rectangle, the pixel font sizes and the text anchors.
      /// For example, a 1000x600 image with MaxWidth 500 gets a 420x252 rectangle, and a 10 percent
      /// font becomes round(25.2) = 25 pixels.
      /// </summary>
      private void CalculateLayout(Bitmap image, out Size size, out float fontSize1, out float fontSize2, out PointF textPosition1, out PointF textPosition2, out Rectangle imageRect) {
         size = Size.Empty;
         fontSize1 = 0;
         fontSize2 = 0;
         textPosition1 = PointF.Empty;
         textPosition2 = PointF.Empty;
         imageRect = Rectangle.Empty;
         // The 80 is a 40-pixel margin on each side. Only images wider than MaxWidth - 80 are
         // scaled, and the aspect ratio is kept.
         if (image.Width + 80 > this.MaxWidth) {
            size.Width = MaxWidth;
            imageRect.Width = MaxWidth - 80;
            imageRect.Height = (int)((float)imageRect.Width * (float)image.Height / image.Width);
         } else {
            size.Width = image.Width + 80;
            imageRect.Width = image.Width;
            imageRect.Height = image.Height;
         }
         imageRect.X = imageRect.Y = 40;
         SizeF textSize1 = SizeF.Empty;
         SizeF textSize2 = SizeF.Empty;
         using Bitmap bitmap = new Bitmap(1, 1);
         using Graphics graphics = Graphics.FromImage(bitmap);
         if (!string.IsNullOrEmpty(this.Text1)) {
            // Percent sizes scale with the drawn image height. Other sizes are read as points and
            // converted to pixels at 96 DPI, so 12 gives 16.
            fontSize1 = this.Font1.SizeType == FontSizeType.Percents ?
               (float)Math.Round(imageRect.Height / 100.0f * this.Font1.Size) :
               (float)Math.Round(this.Font1.Size * 96.0f / 72.0f);
            // Keeps the size at least 1 so the Font constructor gets a positive value.
            fontSize1 = Math.Max(fontSize1, 1);
            using Font font = new Font(this.Font1.Name, fontSize1, this.Font1.Style, GraphicsUnit.Pixel);
            textSize1 = graphics.MeasureString(this.Text1, font);
         }
         if (!string.IsNullOrEmpty(this.Text2)) {
            fontSize2 = this.Font2.SizeType == FontSizeType.Percents ?
               (float)Math.Round(imageRect.Height / 100.0f * this.Font2.Size) :
               (float)Math.Round(this.Font2.Size * 96.0f / 72.0f);
            fontSize2 = Math.Max(fontSize2, 1);
            using Font font = new Font(this.Font2.Name, fontSize2, this.Font2.Style, GraphicsUnit.Pixel);
            textSize2 = graphics.MeasureString(this.Text2, font);
         }
         // 40-pixel top margin, the image, then a 30-pixel gap before the first text line.
         size.Height = 40 + imageRect.Height + 30;
         // A size stays empty when its text was empty, so that line adds no height.
         if (!textSize1.IsEmpty) {
            textPosition1.X = (float)(size.Width / 2);
            textPosition1.Y = size.Height;
            size.Height += (int)textSize1.Height;
         }
         if (!textSize2.IsEmpty) {
            textPosition2.X = (float)(size.Width / 2);
            // The 10-pixel gap between lines is added only when both lines are present.
            if (!textSize1.IsEmpty)
               size.Height += 10;
            textPosition2.Y = size.Height;
            size.Height += (int)textSize2.Height;
         }
         size.Height += 40;
      }
      /// <summary>
      /// Falls back to the file's image when no bitmap is passed. The input is disposed and the ref
      /// parameter is replaced with the new poster, which the caller then owns.
      /// </summary>
      public override void ApplyWatermark(ref Bitmap inputImage, InputImageFile inputImageFile) {
         if (inputImage == null)
            inputImage = (Bitmap)inputImageFile.Image;
         CalculateLayout(inputImage, out Size layoutSize, out float fontSize1, out float fontSize2, out PointF textPosition1, out PointF
textPosition2, out Rectangle imageRect);
         Bitmap poster = new Bitmap(layoutSize.Width, layoutSize.Height);
         using Graphics graphics = Graphics.FromImage(poster);
         graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
         graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
         graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
         graphics.CompositingQuality = CompositingQuality.HighQuality;
         graphics.SmoothingMode = SmoothingMode.AntiAlias;
         using (Brush brush = new SolidBrush(this.BackgroundColor))
            graphics.FillRectangle(brush, 0, 0, poster.Width, poster.Height);
         using (Pen pen = new Pen(this.FrameColor, 2.0f)) {
            Rectangle rect = imageRect;
            // Inflating by 3 makes the 2-pixel frame sit just outside the image, not over it.
            rect.Inflate(3, 3);
            graphics.DrawRectangle(pen, rect);
         }
         // Draws the whole source scaled into the rectangle that CalculateLayout fitted.
         graphics.DrawImage(inputImage, imageRect, 0, 0, inputImage.Width, inputImage.Height, GraphicsUnit.Pixel);
         StringFormat format = StringFormat.GenericTypographic;
         // Centre alignment is why the text X positions are half the poster width.
         format.Alignment = StringAlignment.Center;
         string text;
         if (!string.IsNullOrEmpty(this.Text1)) {
            text = Macros.PreprocessText(this.Text1, inputImageFile);
            using Font font = new Font(this.Font1.Name, fontSize1, this.Font1.Style, GraphicsUnit.Pixel);
            graphics.DrawString(text, font, new SolidBrush(this.TextColor1), textPosition1.X, textPosition1.Y,
format);
         }
         if (!string.IsNullOrEmpty(this.Text2)) {
            text = Macros.PreprocessText(this.Text2, inputImageFile);
            using Font font = new Font(this.Font2.Name, fontSize2, this.Font2.Style, GraphicsUnit.Pixel);
            graphics.DrawString(text, font, new SolidBrush(this.TextColor2), textPosition2.X, textPosition2.Y,
format);
         }
         // If the bitmap came from inputImageFile.Image, that image is disposed here too.
         inputImage.Dispose();
         inputImage = poster;
      }
      /// <summary>
      /// Fails when both text lines are empty or when MaxWidth is below 1.
      /// </summary>
      public override bool IsValid(out string errorInfo) {
         errorInfo = null;
         if (string.IsNullOrEmpty(this.Text1) && string.IsNullOrEmpty(this.Text2)) {
            errorInfo = StringDecoder.DecodeString("", 59778);
            return false;
         }
         if (this.MaxWidth < 1) {
            errorInfo = StringDecoder.DecodeString("", 59988);
            return false;
         }
         return true;
      }
      /// <summary>
      /// These four setters build colours from separate alpha, red, green and blue components.
      /// Color.FromArgb throws for components outside 0 to 255.
      /// </summary>
      public void SetTextColor1(int a, int r, int g, int b) {
         this.firstTextColor = Color.FromArgb(a, r, g, b);
      }
      public void SetTextColor2(int a, int r, int g, int b) {
         this.secondTextColor = Color.FromArgb(a, r, g, b);
      }
      public void SetBackgroundColor(int a, int r, int g, int b) {
         this.backgroundColor = Color.FromArgb(a, r, g, b);
      }
      public void SetFrameColor(int a, int r, int g, int b) {
         this.frameColor = Color.FromArgb(a, r, g, b);
      }
   }
}
