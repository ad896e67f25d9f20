/*
 * Labels connected dark regions of an image by tracing their contours. It first builds a
 * thresholded boolean grid with a one-pixel padding ring. A row-by-row scan then starts an outer
 * trace at each unlabeled pixel whose upper neighbour is background, and an inner trace where the
 * pixel below is unvisited background. Labels spread left to right between the traced contours.
 * Both tracers share PositionOfPreviousContourPoint, so a starting call must come before the
 * continuation calls of the same contour. Each label gets one random colour, drawn into a new
 * bitmap by LabelObjects or written in place into a 24-bit copy by ConnectComponents1.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Bytescout.BarCodeReader.Internal.Barcelona.Datamatrix;

namespace Bytescout.BarCodeReader.Internal.Almerix.Finder2
{
    public class ConnectedComponentLabelingChangFastImageEdit
    {
        /// <summary>
        /// True marks a foreground (dark) pixel; indices are [x, y] with a false padding ring, so
        /// image pixel (0, 0) sits at [1, 1] and a tracer can read all eight neighbours of any
        /// image pixel without leaving the array.
        /// </summary>
        public bool[,] ImageGrid = null;
        /// <summary>
        /// Same [x, y] padded layout as ImageGrid: 0 means not yet visited, -1 a background pixel
        /// examined during tracing, and a positive value the component label.
        /// </summary>
        public int[,]  LabledGrid = null;
        public int     Width = 0;
        public int     Height = 0;
        /// <summary>
        /// Direction index 0 to 7 of the last neighbour Tracer found, going clockwise from east in
        /// image coordinates with y down: 0 is x+1, 2 is y+1, 4 is x-1, 6 is y-1, and the odd
        /// values are the diagonals between them.
        /// </summary>
        public int PositionOfPreviousContourPoint = -1;
        public ConnectedComponentLabelingChangFastImageEdit()
        {
            Width = 0; Height = 0;
            ImageGrid = new bool[0, 0]; LabledGrid = new int[0, 0];
            PositionOfPreviousContourPoint = (-1);
        }

        static Random random = new Random();
        /// <summary>
        /// A new int array is already zero-filled, so every cell starts as unvisited.
        /// </summary>
        void InitLabledGrid(int w, int h)
        {
            LabledGrid = new int[w, h];
            for (int i = 0; i < w; i++)
                for (int j = 1; j < h; j++)
                    LabledGrid[i, j] = 0;
        }
        /// <summary>
        /// A pixel is foreground when its red channel is below 100, and green and blue are not
        /// looked at; for example, (90, 255, 255) counts as foreground.
        /// </summary>
        void MakeInputGridFromImage(Bitmap img)
        {
            ImageGrid = new bool[img.Width + 2, img.Height + 2];
            for(int i=0;i<img.Width;i++)
                for (int j = 0; j < img.Height; j++)
                {
                    Color pixel = img.GetPixel(i, j);
                    short c = Convert.ToInt16(pixel.R);
                    int duo = c;
                    int radius = 100;
                    if (duo < radius)
                        ImageGrid[i+1, j+1] = true;
                    else ImageGrid[i+1, j+1] = false;
                }
            // Keeps the padding ring as background so that contour walks turn back at the image
            // edge.
            for (int i = 0; i < img.Width+2; i++)
            {
                ImageGrid[i, 0] = false;
                ImageGrid[i, img.Height+1] = false;
            }
            for (int i=0;i < img.Height+2;i++)
            {
                ImageGrid[0, i] = false;
                ImageGrid[img.Width+1, i] = false;
            }
        }
        /// <summary>
        /// Reads one byte per pixel at i * stride + j * bytepp plus a channel offset. Width and
        /// Height must be set before the call, since the grid size comes from them rather than from
        /// the buffer.
        /// </summary>
        void MakeInputGridFromImage(byte[] ImageBytes, int bytepp, int stride, float threshold)
        {
            ImageGrid = new bool[this.Width+2, this.Height+2]; int mode = 1;
            int RGB = mode;
            // Picks the byte tested within each pixel: offset 1 for 4-byte pixels, offset 0 for 1
            // to 3 bytes, and the initial mode of 1 for any other size.
            switch (bytepp)
            {
                case (4):
                    {
                        RGB = 1;
                        break;
                    }
                case (3):
                    {
                        RGB = 0;
                        break;
                    }
                case (2):
                case (1):
                    {
                        RGB = 0;
                        break;
                    }
                default: break;
            }
            for (int i = 0; i < this.Height; i++)
            {
                for (int j = 0; j < this.Width; j++)
                {
                    int r = ImageBytes[(i * stride) + (j * bytepp) + RGB];
                    // Threshold is a fraction of 255, rounded by Convert.ToInt16: 0.5 gives 127.5,
                    // which rounds to the even value 128, so bytes 0 to 127 become foreground.
                    int duo = Convert.ToInt16(threshold * 255);
                    if (r < duo) ImageGrid[j + 1, i + 1] = true;
                    else ImageGrid[j + 1, i + 1] = false;
                }
            }
            for (int i = 0; i < this.Width + 2; i++)
            {
                ImageGrid[i, 0] = false;
                ImageGrid[i, this.Height + 1] = false;
            }
            for (int i = 0; i < this.Height + 2; i++)
            {
                ImageGrid[0, i] = false;
                ImageGrid[this.Width + 1, i] = false;
            }
        }
        /// <summary>
        /// On the first call for a contour, a pixel with no foreground neighbour is isolated: its
        /// eight neighbours are marked -1 and (-1, -1) is returned. Otherwise the search starts at
        /// direction 7 (upper right). Later calls start two steps counter-clockwise of the last
        /// direction, (d + 6) % 8; for example, after moving east (0) the search begins at 6 (up).
        /// </summary>
        public mPoint ExternalTracer(int x, int y, bool StartingPoint)
        {
            if (StartingPoint)
            {
                bool condition = ImageGrid[x, y + 1] || ImageGrid[x, y - 1] || ImageGrid[x + 1, y] || ImageGrid[x - 1, y] || ImageGrid[x + 1, y + 1] || ImageGrid[x - 1, y - 1] || ImageGrid[x - 1, y + 1] || ImageGrid[x + 1, y - 1];
                if (!(condition))
                {
                    LabledGrid[x, y + 1] = -1;
                    LabledGrid[x, y - 1] = -1;
                    LabledGrid[x + 1, y] = -1;
                    LabledGrid[x - 1, y] = -1;
                    LabledGrid[x + 1, y + 1] = -1;
                    LabledGrid[x - 1, y - 1] = -1;
                    LabledGrid[x - 1, y + 1] = -1;
                    LabledGrid[x + 1, y - 1] = -1;
                    return new mPoint(-1, -1);
                }
                PositionOfPreviousContourPoint = 7;
            }
            else { PositionOfPreviousContourPoint = (PositionOfPreviousContourPoint + 4 + 2) % 8; }
            return Tracer(x, y);
        }
        /// <summary>
        /// Works like ExternalTracer, but a new inner contour starts its search at direction 3
        /// (lower left), since the pixel below the start is background.
        /// </summary>
        public mPoint InternalTracer(int x, int y, bool StartingPoint)
        {
            if (StartingPoint)
            {
                bool condition = ImageGrid[x, y + 1] || ImageGrid[x, y - 1] || ImageGrid[x + 1, y] || ImageGrid[x - 1, y] || ImageGrid[x + 1, y + 1] || ImageGrid[x - 1, y - 1] || ImageGrid[x - 1, y + 1] || ImageGrid[x + 1, y - 1];
                if (!(condition))
                {
                    LabledGrid[x, y + 1] = -1;
                    LabledGrid[x, y - 1] = -1;
                    LabledGrid[x + 1, y] = -1;
                    LabledGrid[x - 1, y] = -1;
                    LabledGrid[x + 1, y + 1] = -1;
                    LabledGrid[x - 1, y - 1] = -1;
                    LabledGrid[x - 1, y + 1] = -1;
                    LabledGrid[x + 1, y - 1] = -1;
                    return new mPoint(-1, -1);
                }
                PositionOfPreviousContourPoint = 3;
            }
            else
            {
                PositionOfPreviousContourPoint = (PositionOfPreviousContourPoint + 4 + 2) % 8;
            }
            return Tracer(x, y);
        }
        /// <summary>
        /// Probes neighbours clockwise from PositionOfPreviousContourPoint. Each background
        /// neighbour it passes is marked -1, which stops the row scan from starting an inner trace
        /// there. It returns the first foreground neighbour and leaves the direction field at that
        /// index for the next call. At least one foreground neighbour is needed, which the starting
        /// check in the public tracers ensures for the first pixel.
        /// </summary>
        mPoint Tracer(int x, int y)
        {
            bool PixelFound = false;
            mPoint NextContourPoint = new mPoint(-1, -1);
            while (!PixelFound)
            {
                if (PositionOfPreviousContourPoint == 0)
                    NextContourPoint = new mPoint(x + 1, y);
                else if (PositionOfPreviousContourPoint == 1)
                    NextContourPoint = new mPoint(x + 1, y + 1);
                else if (PositionOfPreviousContourPoint == 2)
                    NextContourPoint = new mPoint(x, y + 1);
                else if (PositionOfPreviousContourPoint == 3)
                    NextContourPoint = new mPoint(x - 1, y + 1);
                else if (PositionOfPreviousContourPoint == 4)
                    NextContourPoint = new mPoint(x - 1, y);
                else if (PositionOfPreviousContourPoint == 5)
                    NextContourPoint = new mPoint(x - 1, y - 1);
                else if (PositionOfPreviousContourPoint == 6)
                    NextContourPoint = new mPoint(x, y - 1);
                else if (PositionOfPreviousContourPoint == 7)
                    NextContourPoint = new mPoint(x + 1, y - 1);
                if (ImageGrid[NextContourPoint.X, NextContourPoint.Y])
                {
                    PixelFound = true;
                    return NextContourPoint;
                }
                else
                {
                    LabledGrid[NextContourPoint.X, NextContourPoint.Y] = -1;
                    PositionOfPreviousContourPoint++;
                }
                // Wraps 8 back to 0 so the probe continues past direction 7.
                PositionOfPreviousContourPoint %= 8;
            }
            return NextContourPoint;
        }
        /// <summary>
        /// Walks one boundary of the component containing (x, y) and gives every contour pixel
        /// CurrentContour; an isolated pixel gets only its own label. The walk stops only when a
        /// step reaches (x, y) and the next step lands again on start, the first point found after
        /// (x, y). Requiring both lets a contour that passes through (x, y) more than once, such as
        /// a one-pixel-wide line, keep going until it repeats that same step.
        /// </summary>
        public void TraceExternalContour(int x, int y, int CurrentContour) 
        {
            mPoint temp = ExternalTracer(x, y, true);
            if (temp.X == (-1))
            {
                LabledGrid[x, y] = CurrentContour;
                return;
            }
            mPoint start = new mPoint(temp.X, temp.Y);
            LabledGrid[start.X, start.Y] = CurrentContour;
            bool isback = false;
            bool finish = false;
            while (!finish)
            {
                temp = ExternalTracer(temp.X, temp.Y, false);
                LabledGrid[temp.X, temp.Y] = CurrentContour;
                if (isback)
                {
                    if (temp.X == start.X && temp.Y == start.Y)
                    {
                        finish = true;
                        return;
                    }
                    else isback = false;
                }
                // isback records that this step reached (x, y); if the following step is not
                // start, the flag is cleared and the walk goes on.
                if (temp.X == x)
                    if (temp.Y == y) isback = true;
            }
        }
        /// <summary>
        /// Same walk as TraceExternalContour around an inner (hole) boundary, using InternalTracer
        /// so the search begins on the lower-left side.
        /// </summary>
        public void TraceInternalContour(int x, int y, int CurrentContour) 
        {
            mPoint temp = InternalTracer(x, y, true);
            if(temp.X == (-1))
            {
                LabledGrid[x, y] = CurrentContour;
                return;
            }
            mPoint start = new mPoint(temp.X, temp.Y);
            LabledGrid[start.X, start.Y] = CurrentContour;
            bool isback = false;
            bool finish = false;
            while (!finish)
            {
                temp = InternalTracer(temp.X, temp.Y, false);
                LabledGrid[temp.X, temp.Y] = CurrentContour;
                if (isback)
                {
                    if (temp.X == start.X && temp.Y == start.Y)
                    {
                        finish = true;
                        return;
                    }
                    else isback = false;
                }
                if (temp.X == x)
                    if (temp.Y == y) isback = true;
            }
        }
        /// <summary>
        /// Scans the padded grid row by row, left to right. An unlabeled foreground pixel with
        /// background above gets a new label and an outer trace. One with unvisited background
        /// below gets an inner trace. Any other foreground pixel copies the left label, or the
        /// upper label when the left cell is unvisited. A left label of -1 copies nothing, so the
        /// pixel keeps the label it already has.
        /// </summary>
        public Bitmap LabelObjects(Bitmap Original, int pixelRadius)
        {
            this.Width = Original.Width;
            this.Height = Original.Height;
            MakeInputGridFromImage(Original);
            InitLabledGrid(this.Width + 2, this.Height + 2);
            int CurrentLabel = 1;
            for(int j=1;j < this.Height+1;j++)
                for (int i = 1; i < this.Width+1; i++)
                {
                    if (this.ImageGrid[i, j])
                    {
                        bool IsThereAnyObjectChecked = false;
                        if ((this.LabledGrid[i, j] == 0) && !(this.ImageGrid[i, j - 1]))
                        {
                            this.LabledGrid[i, j] = CurrentLabel;
                            TraceExternalContour(i, j, CurrentLabel);
                            CurrentLabel++;
                            IsThereAnyObjectChecked = true;
                        }
                        if (!(this.ImageGrid[i, j + 1]))
                            if (this.LabledGrid[i, j + 1] == 0)
                            {
                                // A pixel not yet labelled takes its left neighbour's label before
                                // the inner trace spreads that label around the hole.
                                if (this.LabledGrid[i, j] <= 0)
                                {
                                    LabledGrid[i, j] = LabledGrid[i - 1, j];
                                }
                                TraceInternalContour(i, j, LabledGrid[i, j]);
                                IsThereAnyObjectChecked = true;
                            }
                        if (!IsThereAnyObjectChecked)
                        {
                            if (this.LabledGrid[i - 1, j] > 0) { this.LabledGrid[i, j] = this.LabledGrid[i - 1, j]; }
                            else if (this.LabledGrid[i - 1, j] == 0) { this.LabledGrid[i, j] = this.LabledGrid[i, j - 1]; }
                        }
                    }
                }
            // Labels run from 1 to CurrentLabel - 1, so entry 0 is never read; each label gets a
            // colour from ConnectedComponentLabelingChang.GetRandomColor.
            Color[] ccolors = new Color[CurrentLabel];
            for (int k = 0; k < CurrentLabel; k++)
            {
                Color c = ConnectedComponentLabelingChang.GetRandomColor();
                ccolors[k] = c;
            }

            Bitmap outputimg = new Bitmap(Width, Height);
            for (int j = 0; j < Height; j++)
                for (int i = 0; i < Width; i++)
                {
                    int gridpixel;
                    // Grid indices are shifted by one for the padding ring; cells holding 0 or -1
                    // both draw as white.
                    gridpixel = LabledGrid[i + 1, j + 1];
                    if (gridpixel > 0)
                        outputimg.SetPixel(i, j, ccolors[gridpixel]);
                    else outputimg.SetPixel(i, j, Color.White);
                }
            
            return outputimg;
        }
        /// <summary>
        /// Each channel is drawn from 0 to 219, because Random.Next excludes its upper bound, so a
        /// label colour can never be pure white, the background colour.
        /// </summary>
        public static Color GetRandomColor()
        {
            return Color.FromArgb(random.Next(0, 220), random.Next(0, 220), random.Next(0, 220));
        }

        /// <summary>
        /// Replaces the caller's bitmap with a 24-bit copy and labels that copy with the same scan
        /// as LabelObjects. The grid comes from the tested byte of each pixel against threashold,
        /// and the label colours are written back into the copy's pixel buffer. The bitmap
        /// originally passed in is not modified.
        /// </summary>
        public void ConnectComponents1(ref Bitmap bmp, float threashold)
        {
            Bitmap bmp24 = ConvertTo24bit(bmp);
            bmp = bmp24;
            BitmapData data = null;
            {
                int x = 0;
                int y = 0;
                int width = bmp.Width;
                int height = bmp.Height;
                Rectangle rect = new Rectangle(x, y, width, height);
                data = bmp.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, bmp.PixelFormat);
                IntPtr ptr = data.Scan0;
                // The buffer covers the full stride, padding bytes included, so pixel offsets can
                // use data.Stride directly.
                int bytes = Math.Abs(data.Stride) * bmp.Height;
                byte[] rgbValues = new byte[bytes];
                System.Runtime.InteropServices.Marshal.Copy(ptr, rgbValues, 0, bytes);
                Width = bmp.Width;
                Height = bmp.Height;
                // Bytes per pixel is derived from the padded stride by integer division; for
                // example, a 10-pixel 24-bit row has stride 32, and 32 / 10 = 3.
                int bytepp = data.Stride / Width;
                MakeInputGridFromImage(rgbValues, bytepp, data.Stride, threashold);
                InitLabledGrid(Width + 2, Height + 2);
                int CurrentLabel = 1;
                for (int j = 1; j < Height + 1; j++)
                    for (int i = 1; i < Width + 1; i++)
                    {
                        if (ImageGrid[i, j])
                        {
                            bool IsThereAnyObjectChecked = false;
                            if ((LabledGrid[i, j] == 0) && !(ImageGrid[i, j - 1]))
                            {
                                LabledGrid[i, j] = CurrentLabel;
                                TraceExternalContour(i, j, CurrentLabel);
                                CurrentLabel++;
                                IsThereAnyObjectChecked = true;
                            }
                            if (!(ImageGrid[i, j + 1]))
                                if (LabledGrid[i, j + 1] == 0)
                                {
                                    if (LabledGrid[i, j] <= 0)
                                    {
                                        LabledGrid[i, j] = LabledGrid[i - 1, j];
                                    }
                                    TraceInternalContour(i, j, LabledGrid[i, j]);
                                    IsThereAnyObjectChecked = true;
                                }
                            if (!IsThereAnyObjectChecked)
                            {
                                if (LabledGrid[i - 1, j] > 0) { LabledGrid[i, j] = LabledGrid[i - 1, j]; }
                                else if (LabledGrid[i - 1, j] == 0) { LabledGrid[i, j] = LabledGrid[i, j - 1]; }
                            }
                        }
                    }

                Color[] ccolors = new Color[CurrentLabel];
                for (int k = 0; k < CurrentLabel; k++)
                {
                    Color c = ConnectedComponentLabelingChang.GetRandomColor();
                    ccolors[k] = c;
                }

                for (int j = 0; j < Height; j++)
                {
                    for (int i = 0; i < Width; i++)
                    {
                        int gridpixel;
                        gridpixel = LabledGrid[i + 1, j + 1];
                        if (gridpixel > 0)
                        {
                            // Three-byte pixels get the label colour in all three bytes; any other
                            // size sets only the first byte of the pixel, to 12 for labelled and 0
                            // for background.
                            if (bytepp == 3)
                            {
                                rgbValues[j * data.Stride + i * bytepp] = ccolors[gridpixel].R;
                                rgbValues[j * data.Stride + i * bytepp + 1] = ccolors[gridpixel].G;
                                rgbValues[j * data.Stride + i * bytepp + 2] = ccolors[gridpixel].B;
                            }
                            else
                            {
                                rgbValues[j * data.Stride + i * bytepp] = 12;
                            }
                        }
                        else
                        {
                            if (bytepp == 3)
                            {
                                Color c = Color.White;
                                rgbValues[j * data.Stride + i * bytepp] = c.R;
                                rgbValues[j * data.Stride + i * bytepp + 1] = c.G;
                                rgbValues[j * data.Stride + i * bytepp + 2] = c.B;
                            }
                            else
                            {
                                rgbValues[j * data.Stride + i * bytepp] = 0;
                            }
                        }
                    }
                }

                // Copies the edited bytes back into the locked memory before UnlockBits so the
                // bitmap keeps the colours.
                System.Runtime.InteropServices.Marshal.Copy(rgbValues, 0, ptr, bytes);
            }

            bmp.UnlockBits(data);
        }
        /// <summary>
        /// Draws the image into a new 24bpp bitmap of the same size; the source is left untouched
        /// and the caller owns the returned bitmap.
        /// </summary>
        public Bitmap ConvertTo24bit(Image img)
        {
            Bitmap bmp24 = new Bitmap(img.Width, img.Height,
               System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            using (Graphics gr = Graphics.FromImage(bmp24))
                gr.DrawImage(img, new Rectangle(0, 0, img.Width, img.Height));
            return bmp24;
        }
        /// <summary>
        /// Returns a new bitmap in which every channel is set to the luminance 0.299 R + 0.587 G +
        /// 0.114 B. GDI+ thresholding then pushes each channel to 0 or full intensity using
        /// Threshold, a fraction from 0 to 1. For example, pure red gives 0.299, so with Threshold
        /// 0.5 it turns black.
        /// </summary>
        public Bitmap ToBlackAndWhite(Bitmap OriginalImage, float Threshold)
        {
            Bitmap Image = new Bitmap(OriginalImage.Width, OriginalImage.Height);
            // Each input colour row adds its luminance weight equally to the red, green and blue
            // outputs, while the alpha and translation rows pass through unchanged.
            float[][] ptsArray =
            {
   new float[] {0.299f, 0.299f, 0.299f, 0, 0},
   new float[] {0.587f, 0.587f, 0.587f, 0, 0},
   new float[] {0.114f, 0.114f, 0.114f, 0, 0},
   new float[] {0, 0, 0, 1, 0},
   new float[] {0, 0, 0, 0, 1}
  };
            using (Graphics gr = Graphics.FromImage(Image))
            {
                ImageAttributes imageAttr = new ImageAttributes();
                try
                {
                    ColorMatrix clrMatrix = new ColorMatrix(ptsArray);
                    imageAttr.SetColorMatrix(clrMatrix);
                    imageAttr.SetThreshold(Threshold);
                    gr.DrawImage(OriginalImage, new Rectangle(0, 0, OriginalImage.Width, OriginalImage.Height), 0, 0, OriginalImage.Width, OriginalImage.Height, GraphicsUnit.Pixel, imageAttr);
                }
                finally { if (imageAttr != null) imageAttr.Dispose(); }
            }
            return Image;
        }
    }
}
