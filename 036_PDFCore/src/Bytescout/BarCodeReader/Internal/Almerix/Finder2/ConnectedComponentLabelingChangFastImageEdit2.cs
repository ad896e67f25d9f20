/*
 * Finds connected foreground regions in a bitmap by tracing their contours. It turns each region
 * into a minimum-area rotated bounding rectangle, and it can crop and optionally rotate a bitmap
 * to such a rectangle. ConnectComponents1 and ConnectComponents2 convert the image to 24 bits and
 * threshold its bytes into ImageGridOriginal. They widen that grid into ImageGrid with
 * SetImageGridWithRadius, then raster-scan ImageGrid while ExternalTracer, InternalTracer and
 * FindNextPoint walk contours and fill LabledGrid. The grids, Width, Height and
 * PositionOfPreviousContourPoint are instance state shared by all these steps, so a second
 * labeling on the same instance overwrites the first, and the public tracing methods rely on grids
 * built by a ConnectComponents call. Each region's original pixels go through a convex hull and
 * RotatingCalipersAlgorithm, while GetBitmapFromBoundingBox, CropBitmap and RotateImageThenCrop
 * cut a found rectangle out of an image.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Bytescout.BarCodeReader.Internal.Almerix.Finder2
{
    /// <summary>
    /// All grids are indexed [x, y] and are two cells larger than the image in each direction.
    /// Image pixel (px, py) lives at (px + 1, py + 1) and the outer ring stays background, so
    /// neighbour lookups at x ± 1 and y ± 1 never leave the array.
    /// </summary>
    public class ConnectedComponentLabelingChangFastImageEdit2
    {
        private const int DefaultPadding = 5;

        /// <summary>
        /// When false, CropBitmap never enlarges or rotates the crop, whatever the box angle is.
        /// </summary>
        public bool AutoRotateSegments = true;

        /// <summary>
        /// Thresholded pixels before widening, where true is foreground. Region points for the hull
        /// are read from this grid, so pixels added by the widening never enter a hull.
        /// </summary>
        public bool[,] ImageGridOriginal;

        /// <summary>
        /// Thresholded grid after SetImageGridWithRadius has widened it. Contour tracing and the
        /// raster scan run on this grid, so shapes that the widening makes touch end up under one
        /// label.
        /// </summary>
        public bool[,] ImageGrid;

        /// <summary>
        /// Per-cell scan state. 0 means not yet visited, -1 marks a background cell already checked
        /// by a contour search, and a positive value is a region label starting at 1.
        /// </summary>
        public int[,] LabledGrid;

        /// <summary>
        /// Image size in pixels, set from the locked bitmap; every grid is Width + 2 by Height + 2.
        /// </summary>
        public int Width;

        public int Height;

        /// <summary>
        /// Neighbour index 0 to 7 used by FindNextPoint. On screen, with y growing downward, 0 is
        /// right and the count goes clockwise: 1 down-right, 2 down, 3 down-left, 4 left, 5
        /// up-left, 6 up, 7 up-right. It carries the direction of the last step from one tracer
        /// call to the next and is -1 only before any trace.
        /// </summary>
        public int PositionOfPreviousContourPoint;

        /// <summary>
        /// Starts with empty grids; tracing needs a ConnectComponents call to size them first.
        /// </summary>
        public ConnectedComponentLabelingChangFastImageEdit2()
        {
            Width = 0;
            Height = 0;
            ImageGrid = new bool[0, 0];
            LabledGrid = new int[0, 0];
            ImageGridOriginal = new bool[0, 0];
            PositionOfPreviousContourPoint = -1;
        }

        /// <summary>
        /// Shared by every instance; GetRandomColor draws its channels from it.
        /// </summary>
        static System.Random RandomGenerator = new System.Random();

        /// <summary>
        /// A new int array is already all 0, the unvisited value the raster scan tests for.
        /// </summary>
        private void InitLabledGrid(int a, int b)
        {
            LabledGrid = new int[a, b];
            for (int c = 0; c < a; c++)
            {
                for (int d = 1; d < b; d++)
                {
                    LabledGrid[c, d] = 0;
                }
            }
        }

        /// <summary>
        /// Thresholds a bitmap pixel by pixel with GetPixel: a red value below 100 is foreground,
        /// so 99 gives true and 100 gives false. Only ImageGrid is filled; ImageGridOriginal keeps
        /// whatever it held before.
        /// </summary>
        private void SetImageGridFromBitmap(Bitmap a)
        {
            ImageGrid = new bool[a.Width + 2, a.Height + 2];
            for (int b = 0; b < a.Width; b++)
            {
                for (int c = 0; c < a.Height; c++)
                {
                    System.Drawing.Color d = a.GetPixel(b, c);
                    {
                        short e = Convert.ToInt16(d.R);
                        if (e < 100)
                        {
                            ImageGrid[b + 1, c + 1] = true;
                        }
                        else
                        {
                            ImageGrid[b + 1, c + 1] = false;
                        }
                    }
                }
            }
            // Clears the one-cell ring around the image so that tracing never finds foreground
            // outside it.
            for (int f = 0; f < a.Width + 2; f++)
            {
                ImageGrid[f, 0] = false;
                ImageGrid[f, a.Height + 1] = false;
            }
            for (int g = 0; g < a.Height + 2; g++)
            {
                ImageGrid[0, g] = false;
                ImageGrid[a.Width + 1, g] = false;
            }
        }

        /// <summary>
        /// Builds both grids from raw locked-bitmap bytes. b is bytes per pixel and c is the row
        /// stride, so pixel (f, e) starts at e * c + f * b; with stride 32 and 3 bytes per pixel,
        /// pixel (2, 1) starts at byte 38. A pixel is foreground when its first byte lies in the
        /// minRed..maxRed range, else when its second byte lies in the green range, else when its
        /// third byte lies in the blue range. All bounds are inclusive.
        /// </summary>
        private void SetImageGridFromBytes(byte[] a, int b, int c, ThresholdSettings d)
        {
            ImageGrid = new bool[Width + 2, Height + 2];
            ImageGridOriginal = new bool[Width + 2, Height + 2];
            for (int e = 0; e < Height; e++)
                for (int f = 0; f < Width; f++)
                {
                    // Background by default. It becomes true only when one channel test passes,
                    // and ImageGridOriginal gets the same value.
                    ImageGrid[f + 1, e + 1] = false;
                    {
                        int g = a[e * c + f * b];
                        int h = a[e * c + f * b + 1];
                        int i = a[e * c + f * b + 2];
                        if (d.minRed <= g && g <= d.maxRed)
                        {
                            ImageGridOriginal[f + 1, e + 1] = true;
                            ImageGrid[f + 1, e + 1] = true;
                        }
                        else if (d.minGreen <= h && h <= d.maxGreen)
                        {
                            ImageGridOriginal[f + 1, e + 1] = true;
                            ImageGrid[f + 1, e + 1] = true;
                        }
                        else if (d.minBlue <= i && i <= d.maxBlue)
                        {
                            ImageGridOriginal[f + 1, e + 1] = true;
                            ImageGrid[f + 1, e + 1] = true;
                        }
                        else
                        {
                            ImageGridOriginal[f + 1, e + 1] = false;
                        }
                    }
                }
            // Forces the outer ring of both grids to background, so neighbour checks at the image
            // edge see background.
            for (int q = 0; q < Width + 2; q++)
            {
                ImageGridOriginal[q, 0] = false;
                ImageGridOriginal[q, Height + 1] = false;
                ImageGrid[q, 0] = false;
                ImageGrid[q, Height + 1] = false;
            }
            for (int r = 0; r < Height + 2; r++)
            {
                ImageGridOriginal[0, r] = false;
                ImageGridOriginal[Width + 1, r] = false;
                ImageGrid[0, r] = false;
                ImageGrid[Width + 1, r] = false;
            }
        }

        /// <summary>
        /// Widens shapes in ImageGrid while reading only ImageGridOriginal, so newly set pixels
        /// never feed back into the test. For each original foreground pixel with background on one
        /// side, the pixel Radius steps out on that side is set. Where two perpendicular sides are
        /// background, the straight runs of 1 to Radius - 1 pixels toward both sides are filled as
        /// well. With Radius 3 and background left of and above (10, 10), the cells (7, 10) and
        /// (10, 7) are set, plus (9, 10), (8, 10), (10, 9) and (10, 8).
        /// </summary>
        public void SetImageGridWithRadius(int Radius)
        {
            // Only pixels at least Radius cells inside the grid are handled, so j ± Radius and i ±
            // Radius stay within 1..Width and 1..Height and the background ring is never written.
            // With Radius 0 every image pixel qualifies and only sets itself, which is already
            // true.
            for (int i = 1 + Radius; i < Height + 1 - Radius; i++)
                for (int j = 1 + Radius; j < Width + 1 - Radius; j++)
                {
                    if (ImageGridOriginal[j, i])
                    {
                        // x and y flag background above and below; k and l flag background to the
                        // left and right.
                        bool x = false;
                        bool y = false;
                        bool k = false;
                        bool l = false;
                        if (!ImageGridOriginal[j - 1, i])
                        {
                            k = true;
                            ImageGrid[j - Radius, i] = true;
                        }
                        if (!ImageGridOriginal[j + 1, i])
                        {
                            l = true;
                            ImageGrid[j + Radius, i] = true;
                        }
                        if (!ImageGridOriginal[j, i - 1])
                        {
                            x = true;
                            ImageGrid[j, i - Radius] = true;
                        }
                        if (!ImageGridOriginal[j, i + 1])
                        {
                            y = true;
                            ImageGrid[j, i + Radius] = true;
                        }
                        // Corner with background left and above: fill the runs upward and
                        // leftward. These corner loops do nothing when Radius is 1 or less.
                        if (k)
                        {
                            if (x)
                            {
                                for (int t = 1; t < Radius; t++)
                                {
                                    ImageGrid[j, i - t] = true;
                                    ImageGrid[j - t, i] = true;
                                }
                            }
                        }
                        if (k)
                        {
                            if (y)
                            {
                                for (int u = 1; u < Radius; u++)
                                {
                                    ImageGrid[j, i + u] = true;
                                    ImageGrid[j - u, i] = true;
                                }
                            }
                        }
                        if (l)
                        {
                            if (x)
                            {
                                for (int u = 1; u < Radius; u++)
                                {
                                    ImageGrid[j, i - u] = true;
                                    ImageGrid[j + u, i] = true;
                                }
                            }
                        }
                        if (l)
                        {
                            if (y)
                            {
                                for (int u = 1; u < Radius; u++)
                                {
                                    ImageGrid[j, i + u] = true;
                                    ImageGrid[j + u, i] = true;
                                }
                            }
                        }
                    }
                }
        }

        /// <summary>
        /// Returns the next point of an outer contour from (x, y). On the first call it checks the
        /// 8 neighbours for foreground. If there is none, the pixel is isolated: all 8 neighbours
        /// are marked -1 and (-1, -1) is returned. Otherwise the search starts at index 7
        /// (up-right). Later calls start at (previous + 6) % 8, two steps clockwise past the point
        /// just left. After a step in direction 0, the previous point lies at 4 and the search
        /// starts at 6.
        /// </summary>
        public Point ExternalTracer(int x, int y, bool StartingPoint)
        {
            if (StartingPoint)
            {
                if (ImageGrid[x + 1, y] || ImageGrid[x - 1, y] || ImageGrid[x, y + 1] || ImageGrid[x, y - 1]
                    || ImageGrid[x + 1, y + 1] || ImageGrid[x - 1, y - 1] || ImageGrid[x - 1, y + 1] || ImageGrid[x + 1, y - 1])
                {
                }
                else
                {
                    LabledGrid[x, y + 1] = -1;
                    LabledGrid[x, y - 1] = -1;
                    LabledGrid[x + 1, y] = -1;
                    LabledGrid[x - 1, y] = -1;
                    LabledGrid[x + 1, y + 1] = -1;
                    LabledGrid[x - 1, y - 1] = -1;
                    LabledGrid[x - 1, y + 1] = -1;
                    LabledGrid[x + 1, y - 1] = -1;
                    return new Point(-1, -1);
                }
                PositionOfPreviousContourPoint = 7;
            }
            else
            {
                PositionOfPreviousContourPoint = (PositionOfPreviousContourPoint + 4 + 2) % 8;
            }
            return FindNextPoint(x, y);
        }

        /// <summary>
        /// Same as ExternalTracer, but the first search starts at index 3 (down-left). The scan
        /// calls it for a pixel whose lower neighbour is unvisited background.
        /// </summary>
        public Point InternalTracer(int x, int y, bool StartingPoint)
        {
            if (StartingPoint)
            {
                if (ImageGrid[x + 1, y] || ImageGrid[x - 1, y] || ImageGrid[x, y + 1] || ImageGrid[x, y - 1]
                    || ImageGrid[x + 1, y + 1] || ImageGrid[x - 1, y - 1] || ImageGrid[x - 1, y + 1] || ImageGrid[x + 1, y - 1])
                {
                }
                else
                {
                    LabledGrid[x, y + 1] = -1;
                    LabledGrid[x, y - 1] = -1;
                    LabledGrid[x + 1, y] = -1;
                    LabledGrid[x - 1, y] = -1;
                    LabledGrid[x + 1, y + 1] = -1;
                    LabledGrid[x - 1, y - 1] = -1;
                    LabledGrid[x - 1, y + 1] = -1;
                    LabledGrid[x + 1, y - 1] = -1;
                    return new Point(-1, -1);
                }
                PositionOfPreviousContourPoint = 3;
            }
            else
            {
                PositionOfPreviousContourPoint = (PositionOfPreviousContourPoint + 4 + 2) % 8;
            }
            return FindNextPoint(x, y);
        }

        /// <summary>
        /// Checks the neighbours of (x, y) clockwise from PositionOfPreviousContourPoint and
        /// returns the first foreground one, leaving PositionOfPreviousContourPoint at that
        /// neighbour's index. The loop ends within 8 checks whenever (x, y) has a foreground
        /// neighbour. The tracers test for this on the first step, and on later steps the point
        /// just come from is one.
        /// </summary>
        private Point FindNextPoint(int x, int y)
        {
            bool p = false;
            Point i = new Point(-1, -1);
            while (!p)
            {
                switch (PositionOfPreviousContourPoint)
                {
                    case 0:
                        i = new Point(x + 1, y);
                        break;
                    case 1:
                        i = new Point(x + 1, y + 1);
                        break;
                    case 2:
                        i = new Point(x, y + 1);
                        break;
                    case 3:
                        i = new Point(x - 1, y + 1);
                        break;
                    case 4:
                        i = new Point(x - 1, y);
                        break;
                    case 5:
                        i = new Point(x - 1, y - 1);
                        break;
                    case 6:
                        i = new Point(x, y - 1);
                        break;
                    case 7:
                        i = new Point(x + 1, y - 1);
                        break;
                }
                if (ImageGrid[i.X, i.Y])
                {
                    p = true;
                    return i;
                }
                {
                    // Background neighbour: mark it -1 so the raster scan can tell that a hole
                    // below was already traced, then move one step clockwise. The modulo below
                    // wraps 8 back to 0.
                    LabledGrid[i.X, i.Y] = -1;
                    PositionOfPreviousContourPoint++;
                }
                PositionOfPreviousContourPoint %= 8;
            }
            return i;
        }

        /// <summary>
        /// Gives CurrentContour to every point of the outer contour through the start (x, y); h is
        /// the second contour point. The walk stops only when it is back at the start and the very
        /// next point is h again. Contours that pass through the start more than once, such as
        /// one-pixel-wide lines, are therefore followed to the end. An isolated pixel gets just its
        /// own label.
        /// </summary>
        public void TraceExternalContour(int x, int y, int CurrentContour)
        {
            Point h = ExternalTracer(x, y, true);
            if (h.X < 0 || h.Y < 0)
            {
                LabledGrid[x, y] = CurrentContour;
                return;
            }
            Point FP = new Point(h.X, h.Y);
            LabledGrid[FP.X, FP.Y] = CurrentContour;
            bool SL = false;
            bool AL = false;
            while (!AL)
            {
                FP = ExternalTracer(FP.X, FP.Y, false);
                LabledGrid[FP.X, FP.Y] = CurrentContour;
                if (SL)
                {
                    if (FP == h)
                    {
                        AL = true;
                        return;
                    }
                    SL = false;
                }
                // Reaching the start arms the stop test for the following step.
                if (FP.X == x)
                    if (FP.Y == y)
                    {
                        SL = true;
                    }
            }
        }

        /// <summary>
        /// Same walk as TraceExternalContour, but with InternalTracer, so the first search starts
        /// down-left. The scan uses it for hole boundaries, labelled with the region's existing
        /// label.
        /// </summary>
        public void TraceInternalContour(int x, int y, int CurrentContour)
        {
            Point h = InternalTracer(x, y, true);
            if (h.X < 0 || h.Y < 0)
            {
                LabledGrid[x, y] = CurrentContour;
                return;
            }
            Point FP = new Point(h.X, h.Y);
            LabledGrid[FP.X, FP.Y] = CurrentContour;
            bool SL = false;
            bool AL = false;
            while (!AL)
            {
                FP = InternalTracer(FP.X, FP.Y, false);
                LabledGrid[FP.X, FP.Y] = CurrentContour;
                if (SL)
                {
                    if (FP == h)
                    {
                        AL = true;
                        return;
                    }
                    SL = false;
                }
                if (FP.X == x)
                    if (FP.Y == y)
                    {
                        SL = true;
                    }
            }
        }

        /// <summary>
        /// Each channel is drawn from 0 to 219 (the upper bound of Next is exclusive), so the
        /// colour is never white.
        /// </summary>
        public static Color GetRandomColor()
        {
            return Color.FromArgb(RandomGenerator.Next(0, 220), RandomGenerator.Next(0, 220), RandomGenerator.Next(0, 220));
        }

        /// <summary>
        /// Labels the regions of bmp and paints them into the image. bmp is replaced by a 24-bit
        /// copy in which each label gets one random colour and all other pixels turn white. For
        /// every region with more than 3 corner pixels, a hull is built with chainHull_2D and a
        /// minimum rectangle is found with RotatingCalipersAlgorithm.
        /// </summary>
        public void ConnectComponents1(ref Bitmap bmp, ThresholdSettings m_Threshold, int Radius)
        {
            ArrayList BoundingBoxArrayList = new ArrayList();
            // The caller's reference now points to the 24-bit copy, which is the bitmap locked,
            // read and painted below.
            Bitmap bmp2 = ConvertTo24bit(bmp);
            bmp = bmp2;
            {
                int X = 0;
                int Y = 0;
                int bmpWidth = bmp.Width;
                int bmpHeight = bmp.Height;
                {
                    Rectangle rect = new Rectangle(X, Y, bmpWidth, bmpHeight);
                    System.Drawing.Imaging.BitmapData bmpData = bmp.LockBits(rect, ImageLockMode.ReadWrite, bmp.PixelFormat);
                    {
                        IntPtr ptr = bmpData.Scan0;
                        // Stride can be negative for bottom-up bitmaps, hence Math.Abs when sizing
                        // the byte buffer.
                        int bytes = Math.Abs(bmpData.Stride) * bmp.Height;
                        byte[] rgbValues = new byte[bytes];
                        System.Runtime.InteropServices.Marshal.Copy(ptr, rgbValues, 0, bytes);
                        Width = bmp.Width;
                        Height = bmp.Height;
                        // Bytes per pixel from the stride. A 24-bit image 10 pixels wide has
                        // stride 32 (rows padded to 4 bytes), and 32 / 10 gives 3.
                        int Channels = bmpData.Stride / Width;
                        // Width and Height must be set before these calls, which size all three
                        // grids from them.
                        SetImageGridFromBytes(rgbValues, Channels, bmpData.Stride, m_Threshold);
                        SetImageGridWithRadius(Radius);
                        InitLabledGrid(Width + 2, Height + 2);
                        // Labels start at 1 because 0 and -1 already mean unvisited and checked
                        // background.
                        int LastLabel = 1;
                        for (int y = 1; y < Height + 1; y = y + 1)
                        {
                            for (int x = 1; x < Width + 1; x = x + 1)
                            {
                                // Row-order scan. An unlabelled foreground pixel with background
                                // above starts a new region, and its outer contour is traced. A
                                // pixel whose lower neighbour is background still at 0 lies on an
                                // untraced hole boundary, which is traced with the pixel's label.
                                // Any other pixel copies the label of its left neighbour, or of
                                // the pixel above when the left cell is 0.
                                if (ImageGrid[x, y])
                                {
                                    bool LabelFlag = false;
                                    if (LabledGrid[x, y] == 0)
                                        if (!ImageGrid[x, y - 1])
                                        {
                                            LabledGrid[x, y] = LastLabel;
                                            TraceExternalContour(x, y, LastLabel);
                                            LastLabel++;
                                            LabelFlag = true;
                                        }
                                    if (!ImageGrid[x, y + 1])
                                        if (LabledGrid[x, y + 1] == 0)
                                        {
                                            // Foreground cells are never set to -1, so this
                                            // catches an unlabelled pixel, which takes its left
                                            // neighbour's label before the hole is traced.
                                            if (LabledGrid[x, y] <= 0)
                                            {
                                                LabledGrid[x, y] = LabledGrid[x - 1, y];
                                            }
                                            TraceInternalContour(x, y, LabledGrid[x, y]);
                                            LabelFlag = true;
                                        }
                                    if (!LabelFlag)
                                    {
                                        // When the left cell is -1, neither branch runs and the
                                        // pixel keeps its current label.
                                        if (LabledGrid[x - 1, y] > 0)
                                        {
                                            LabledGrid[x, y] = LabledGrid[x - 1, y];
                                        }
                                        else if (LabledGrid[x - 1, y] == 0)
                                        {
                                            LabledGrid[x, y] = LabledGrid[x, y - 1];
                                        }
                                    }
                                }
                            }
                        }
                        // One list per label. Index 0 stays empty because labels start at 1.
                        ArrayList[] alloc = new ArrayList[LastLabel];
                        for (int i = 0; i < LastLabel; i++)
                        {
                            alloc[i] = new ArrayList();
                        }
                        for (int y = 1; y < Height + 1; y = y + 1)
                        {
                            for (int x = 1; x < Width + 1; x = x + 1)
                            {
                                int i = LabledGrid[x, y];
                                // Points come from the unwidened grid but carry labels from the
                                // widened one, so shapes joined by the widening pool their pixels
                                // in one list.
                                if (i > 0 && ImageGridOriginal[x, y])
                                {
                                    // A pixel is kept when a left or right neighbour and an upper
                                    // or lower neighbour are background. A pixel whose two
                                    // vertical, or two horizontal, neighbours are both in the
                                    // shape lies midway between them and cannot be a hull corner.
                                    // This filter therefore cuts down the points without losing
                                    // hull vertices.
                                    if (!ImageGridOriginal[x - 1, y])
                                    {
                                        if (!ImageGridOriginal[x, y + 1] || !ImageGridOriginal[x, y - 1])
                                        {
                                            alloc[i].Add(new Pointf(x, y));
                                        }
                                    }
                                    else if (!ImageGridOriginal[x + 1, y])
                                    {
                                        if (!ImageGridOriginal[x, y + 1] || !ImageGridOriginal[x, y - 1])
                                        {
                                            alloc[i].Add(new Pointf(x, y));
                                        }
                                    }
                                    else if (!ImageGridOriginal[x, y + 1])
                                    {
                                        if (!ImageGridOriginal[x + 1, y] || !ImageGridOriginal[x - 1, y])
                                        {
                                            alloc[i].Add(new Pointf(x, y));
                                        }
                                    }
                                    else if (!ImageGridOriginal[x, y - 1])
                                    {
                                        if (!ImageGridOriginal[x + 1, y] || !ImageGridOriginal[x - 1, y])
                                        {
                                            alloc[i].Add(new Pointf(x, y));
                                        }
                                    }
                                }
                            }
                        }
                        // Each list is sorted with Pointf's own ordering before hull building.
                        for (int i = 0; i < LastLabel; i++)
                        {
                            alloc[i].Sort();
                        }
                        ChainHullAlgorithm cha = new ChainHullAlgorithm();
                        for (int i = 0; i < LastLabel; i++)
                        {
                            int n = alloc[i].Count;
                            // P has n + 1 slots and receives the hull from chainHull_2D; the
                            // returned IndexOfChain is used as the number of filled entries.
                            Pointf[] P = (new Pointf[n + 1]);
                            Pointf[] Chain = (new Pointf[n]);
                            for (int j = 0; j < n; j++)
                            {
                                P[j] = new Pointf();
                                Chain[j] = ((Pointf) alloc[i][j]);
                            }
                            P[n] = new Pointf();
                            // Regions with 3 or fewer kept points get no rectangle.
                            if (n > 3)
                            {
                                int IndexOfChain = cha.chainHull_2D(Chain, n, P);
                                Pointf[] ConvexHullPoints = (new Pointf[IndexOfChain - 1]);
                                int ConvexHullIndex = 0;
                                // Copies P[IndexOfChain - 1] down to P[1] in reverse order,
                                // leaving out P[0]. With IndexOfChain 5 the array holds P[4],
                                // P[3], P[2] and P[1].
                                for (int j = IndexOfChain - 1; j > 0; j--)
                                {
                                    ConvexHullPoints[ConvexHullIndex] = P[j];
                                    ConvexHullIndex++;
                                }
                                RotatingCalipersAlgorithm rca = new RotatingCalipersAlgorithm();
                                BoundingRectangle r = rca.GetMinimumBoundingRectangle(ConvexHullPoints);
                                BoundingBoxArrayList.Add(r);
                            }
                        }
                        // One colour per label index. Painted pixels have labels of 1 or more, so
                        // the colour at index 0 is never drawn.
                        Color[] Colors = new Color[LastLabel];
                        for (int i = 0; i < LastLabel; i++)
                        {
                            Color randomColor = ConnectedComponentLabelingChang.GetRandomColor();
                            Colors[i] = randomColor;
                        }
                        // Paints over the copied bytes, where grid cell (x + 1, y + 1) maps to
                        // image pixel (x, y). With 3 bytes per pixel, the colour's R, G and B go
                        // to bytes 0, 1 and 2, and unlabelled pixels become white. With any other
                        // pixel size only the first byte is written: 12 for labelled pixels and 0
                        // otherwise.
                        for (int y = 0; y < Height; y = y + 1)
                        {
                            for (int x = 0; x < Width; x = x + 1)
                            {
                                int i = LabledGrid[x + 1, y + 1];
                                if (i > 0)
                                {
                                    if (Channels == 3)
                                    {
                                        rgbValues[y * bmpData.Stride + x * Channels] = Colors[i].R;
                                        rgbValues[y * bmpData.Stride + x * Channels + 1] = Colors[i].G;
                                        rgbValues[y * bmpData.Stride + x * Channels + 2] = Colors[i].B;
                                    }
                                    else
                                        rgbValues[y * bmpData.Stride + x * Channels] = 12;
                                }
                                else
                                {
                                    if (Channels == 3)
                                    {
                                        Color white = Color.White;
                                        rgbValues[y * bmpData.Stride + x * Channels] = white.R;
                                        rgbValues[y * bmpData.Stride + x * Channels + 1] = white.G;
                                        rgbValues[y * bmpData.Stride + x * Channels + 2] = white.B;
                                    }
                                    else
                                    {
                                        rgbValues[y * bmpData.Stride + x * Channels] = 0;
                                    }
                                }
                            }
                        }
                        // Copies the painted bytes back before UnlockBits; without this step bmp
                        // would keep its thresholded-from pixels.
                        System.Runtime.InteropServices.Marshal.Copy(rgbValues, 0, ptr, bytes);
                    }
                    bmp.UnlockBits(bmpData);
                }
            }
        }

        /// <summary>
        /// Labels regions the same way as ConnectComponents1 and returns their rectangles without
        /// painting. Every original pixel of a region with more than 2 points goes to Convexhull
        /// and then RotatingCalipersAlgorithm. A rectangle is kept when its diameter is at least
        /// MinDiameter and its area is positive, and AddFrameBuffer(Radius) is then applied to it.
        /// bmp is replaced by a 24-bit clone whose pixels are not changed, since no bytes are
        /// copied back.
        /// </summary>
        public ArrayList ConnectComponents2(double MinDiameter, ref Bitmap bmp, ThresholdSettings m_Threshold, int Radius)
        {
            ArrayList BoundingBoxArrayList = new ArrayList();
            Bitmap tempBitmap = (Bitmap) ConvertTo24bit(bmp).Clone();
            bmp = tempBitmap;
            {
                int X = 0;
                int Y = 0;
                int bmpWidth = bmp.Width;
                int bmpHeight = bmp.Height;
                {
                    Rectangle rect = new Rectangle(X, Y, bmpWidth, bmpHeight);
                    System.Drawing.Imaging.BitmapData bmpData = bmp.LockBits(rect, ImageLockMode.ReadWrite, bmp.PixelFormat);
                    {
                        IntPtr ptr = bmpData.Scan0;
                        int bytes = Math.Abs(bmpData.Stride) * bmp.Height;
                        byte[] rgbValues = new byte[bytes];
                        System.Runtime.InteropServices.Marshal.Copy(ptr, rgbValues, 0, bytes);
                        Width = bmp.Width;
                        Height = bmp.Height;
                        // Bytes per pixel from the stride, exactly as in ConnectComponents1; the
                        // scan below is also the same.
                        int Channels = bmpData.Stride / Width;
                        SetImageGridFromBytes(rgbValues, Channels, bmpData.Stride, m_Threshold);
                        SetImageGridWithRadius(Radius);
                        InitLabledGrid(Width + 2, Height + 2);
                        int LastLabel = 1;
                        for (int y = 1; y < Height + 1; y = y + 1)
                        {
                            for (int x = 1; x < Width + 1; x = x + 1)
                            {
                                if (ImageGrid[x, y])
                                {
                                    bool LabelFlag = false;
                                    if (LabledGrid[x, y] == 0)
                                        if (!ImageGrid[x, y - 1])
                                        {
                                            LabledGrid[x, y] = LastLabel;
                                            TraceExternalContour(x, y, LastLabel);
                                            LastLabel++;
                                            LabelFlag = true;
                                        }
                                    if (!ImageGrid[x, y + 1])
                                        if (LabledGrid[x, y + 1] == 0)
                                        {
                                            if (LabledGrid[x, y] <= 0)
                                            {
                                                LabledGrid[x, y] = LabledGrid[x - 1, y];
                                            }
                                            TraceInternalContour(x, y, LabledGrid[x, y]);
                                            LabelFlag = true;
                                        }
                                    if (!LabelFlag)
                                    {
                                        if (LabledGrid[x - 1, y] > 0)
                                        {
                                            LabledGrid[x, y] = LabledGrid[x - 1, y];
                                        }
                                        else if (LabledGrid[x - 1, y] == 0)
                                        {
                                            LabledGrid[x, y] = LabledGrid[x, y - 1];
                                        }
                                    }
                                }
                            }
                        }
                        ArrayList[] alloc = new ArrayList[LastLabel];
                        for (int i = 0; i < LastLabel; i++)
                        {
                            alloc[i] = new ArrayList();
                        }
                        for (int y = 1; y < Height + 1; y = y + 1)
                        {
                            for (int x = 1; x < Width + 1; x = x + 1)
                            {
                                int i = LabledGrid[x, y];
                                if (i > 0 && ImageGridOriginal[x, y])
                                {
                                    // Every labelled original pixel is collected here, not only
                                    // the corner pixels that ConnectComponents1 keeps.
                                    alloc[i].Add(new Pointf(x, y));
                                }
                            }
                        }
                        for (int i = 0; i < LastLabel; i++)
                        {
                            alloc[i].Sort();
                        }
                        for (int i = 0; i < LastLabel; i++)
                        {
                            int n = alloc[i].Count;
                            ConvexHullAlgorithm.Point[] psB = (new ConvexHullAlgorithm.Point[n]);
                            for (int j = 0; j < n; j++)
                            {
                                Pointf p = ((Pointf) alloc[i][j]);
                                psB[j] = new ConvexHullAlgorithm.Point(Convert.ToDouble(p.x), Convert.ToDouble(p.y));
                            }
                            // Hulls need at least 3 points, so regions of 1 or 2 pixels are
                            // skipped.
                            if (n > 2)
                            {
                                // An ArithmeticException from the hull or caliper step drops only
                                // this region; the rectangles of all other regions are still
                                // returned.
                                try
                                {
                                    var initialConvexHull = ConvexHullAlgorithm.Convexhull.convexhull(psB);
                                    int hullCount = initialConvexHull.Length;
                                    Pointf[] convexHull2 = new Pointf[hullCount];
                                    for (int k = 0; k < hullCount; k++)
                                    {
                                        convexHull2[k] = new Pointf((float) initialConvexHull[k].x, (float) initialConvexHull[k].y);
                                    }

                                    var rca = new RotatingCalipersAlgorithm();
                                    var br = rca.GetMinimumBoundingRectangle(convexHull2);

                                    // do not accept bounding boxes with a diameter below MinDiameter or without area.
                                    if (!(br.GetDiameter() < MinDiameter) && br.Area > 0)
                                    {
                                        // The rectangle is passed the same Radius that widened the
                                        // grid.
                                        br.AddFrameBuffer(Radius);
                                        BoundingBoxArrayList.Add(br);
                                    }
                                }
                                catch (ArithmeticException)
                                {
                                }
                            }
                        }
                    }
                    bmp.UnlockBits(bmpData);
                }
            }
            return BoundingBoxArrayList;
        }

        /// <summary>
        /// Crops m_bitmap to the box. When the box's OriginalRectangle has zero width or height, a
        /// blank 100 by 100 bitmap is returned instead.
        /// </summary>
        public Bitmap GetBitmapFromBoundingBox(int padding, ref Bitmap m_bitmap, BoundingRectangle m_box)
        {
            if (m_box.OriginalRectangle.Width != 0)
            {
                if (m_box.OriginalRectangle.Height != 0)
                {
                    Bitmap b = CropBitmap(padding, ref m_bitmap, m_box.OriginalRectangle.X,
                        m_box.OriginalRectangle.Y, m_box.OriginalRectangle.Width, m_box.OriginalRectangle.Height, m_box);
                    return (b);
                }
            }

            return (new Bitmap(100, 100));
        }

        public Bitmap CropBitmap(int padding, ref Bitmap bitmap, int cropX, int cropY, int cropWidth, int cropHeight,
            BoundingRectangle m_box)
        {
            // Converts the box angle from radians to degrees. Boxes more than 1.5 times taller
            // than wide are turned a further 90 degrees back, so 30 becomes -60.
            float angle = (float) (180 * m_box.RotationAngle / Math.PI);
            if (m_box.mHeight / m_box.mWidth > 1.5)
                angle -= 90;
            // Closed polygon through A, B, D, C and back to A. Its bounds, grown by padding and
            // clipped to the bitmap, form the plain crop area.
            PointF[] A = new PointF[5];
            A[0] = new PointF(m_box.A.x, m_box.A.y);
            A[1] = new PointF(m_box.B.x, m_box.B.y);
            A[2] = new PointF(m_box.D.x, m_box.D.y);
            A[3] = new PointF(m_box.C.x, m_box.C.y);
            A[4] = new PointF(m_box.A.x, m_box.A.y);
            GraphicsPath pathSource = new GraphicsPath();
            pathSource.AddLines(A);
            pathSource.CloseFigure();
            Region regionSource = new Region(pathSource);
            Graphics l = Graphics.FromImage(bitmap);
            RectangleF recSource = regionSource.GetBounds(l);
            // Inflate grows every side, so a 50 by 20 area with padding 5 becomes 60 by 30 and
            // shifts 5 up and 5 left.
            recSource.Inflate(padding, padding);
            if (recSource.X < 0)
                recSource.X = 0;
            if (recSource.Y < 0)
                recSource.Y = 0;
            if (recSource.Right > bitmap.Width)
                recSource.Width = bitmap.Width - recSource.X;
            if (recSource.Bottom > bitmap.Height)
                recSource.Height = bitmap.Height - recSource.Y;
            l.Dispose();
            RectangleF nabor = new RectangleF();
            // Angles within 0.01 of zero, of either sign, skip rotation entirely.
            if (Math.Abs(angle) > 0.01)
            {
                if (AutoRotateSegments)
                {
                    // Rotation is used only for angles strictly between 5 and 85, or between -85
                    // and -5, or above 95 or below -95 with a remainder modulo 90 above 5. So 30
                    // rotates, while 88 and 93 do not.
                    if ((angle > -85 && angle < -5) ||
                        (angle > 5 && angle < 85) ||
                        (angle > 95 && angle % 90 > 5) ||
                        (angle < -95 && Math.Abs(angle % 90) > 5))
                    {
                        // Enlarges the crop so the rotated content has room. The new padding is
                        // the diagonal minus the shorter side: a 30 by 40 area has diagonal 50, so
                        // padding is 20, and the area grows to 70 by 80 when it fits. nabor
                        // records how much of that padding really lies left of and above the
                        // original area, so that RotateImageThenCrop can trim it away again.
                        double a = Math.Sqrt(Math.Pow(recSource.Width, 2) + Math.Pow(recSource.Height, 2)) / 2.0;
                        int newside = (int) Math.Round(2.0 * a);
                        padding = newside - (int) (Math.Min(recSource.Width, recSource.Height));
                        float pox = recSource.X;
                        float poy = recSource.Y;
                        recSource.X -= padding;
                        // Too close to the left edge: the area starts at 0 and only grows on the
                        // right. nabor.X keeps the old left position, which is the room that was
                        // actually available there.
                        if (recSource.X < 0)
                        {
                            nabor.X = Math.Max(0, pox);
                            nabor.Width = padding;
                            recSource.X = 0;
                            recSource.Width += padding;
                        }
                        else
                        {
                            recSource.Width += (padding * 2);
                            nabor.X = padding;
                            nabor.Width = padding;
                        }
                        recSource.Y -= padding;
                        if (recSource.Y < 0)
                        {
                            nabor.Y = Math.Max(0, poy);
                            nabor.Height = padding;
                            recSource.Y = 0;
                            recSource.Height += padding;
                        }
                        else
                        {
                            recSource.Height += (padding * 2);
                            nabor.Y = padding;
                            nabor.Height = padding;
                        }
                        // Clipping at the right or bottom edge also shrinks nabor's extent by the
                        // overhang, never below 0.
                        if (recSource.Right > bitmap.Width)
                        {
                            nabor.Width = Math.Max(0, nabor.Width - (recSource.Right - bitmap.Width));
                            recSource.Width = bitmap.Width - recSource.X;
                        }
                        if (recSource.Bottom > bitmap.Height)
                        {
                            nabor.Height = Math.Max(0, nabor.Height - (recSource.Bottom - bitmap.Height));
                            recSource.Height = bitmap.Height - recSource.Y;
                        }
                    }
                }
            }
            // Copies the crop area into a new bitmap of the same size, keeping the source
            // resolution.
            Bitmap cropImg = new Bitmap((int) recSource.Width, (int) recSource.Height);
            cropImg.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
            Graphics g = Graphics.FromImage(cropImg);
            g.DrawImage(bitmap, new Rectangle(0, 0, cropImg.Width, cropImg.Height), recSource, GraphicsUnit.Pixel);
            g.Dispose();

            // Same angle test as above. When it passes, the enlarged crop is rotated by angle,
            // trimmed by nabor, and the unrotated crop is disposed.
            if (Math.Abs(angle) > 0.01 && AutoRotateSegments && ((angle > -85 && angle < -5) || (angle > 5 && angle < 85) ||
                                                       (angle > 95 && angle % 90 > 5) ||
                                                       (angle < -95 && Math.Abs(angle % 90) > 5)))
            {
                Bitmap rotatedImage = RotateImageThenCrop(ref cropImg, angle, ref nabor, Color.White);
                cropImg.Dispose();
                cropImg = null;
                return (rotatedImage);
            }
            return (cropImg);
        }

        /// <summary>
        /// Returns a new bitmap framed on every side by borderWidth pixels of color, with
        /// originalImage drawn at (borderWidth, borderWidth). The input bitmap itself is not drawn
        /// on.
        /// </summary>
        private static Bitmap AddPaddingToRotatedImage(ref Bitmap originalImage, int borderWidth, Color color)
        {
            Bitmap newImage = new Bitmap(
                (originalImage.Width + (borderWidth * 2)), (originalImage.Height + (borderWidth * 2)));


            Graphics g = Graphics.FromImage(newImage);


            using (SolidBrush l = new SolidBrush(color))
            {
                g.FillRectangle(l, 0, 0, newImage.Width, newImage.Height);
            }

            g.DrawImage(originalImage, borderWidth, borderWidth);
            g.Dispose();

            return (newImage);
        }


        //A utility function which rotates an image around its centre.
        public Bitmap CropAndRotateImageFromWholeImage(ref Bitmap bmp, float angle, Color bkColor, BoundingRectangle m_box)
        {
            // Rotates the whole bitmap by angle and returns only the part covered by the box. The
            // image is first copied onto a bkColor background, then drawn into a canvas the size
            // of the rotated bounds with drawing clipped to the box polygon. Finally the canvas is
            // cut to the bounds of the box's transformed corners.
            int bmpWidth = bmp.Width;
            int bmpHeight = bmp.Height;
            //create a new empty bitmap to hold rotated image
            PixelFormat destination = bmp.PixelFormat;
            PixelFormat source;
            // A transparent background needs an alpha channel, so 32-bit ARGB is used in that
            // case; otherwise the source format is kept.
            if (bkColor == Color.Transparent)
                source = PixelFormat.Format32bppArgb;
            else
                source = bmp.PixelFormat;
            Bitmap tempBmp = new Bitmap(bmpWidth, bmpHeight, source);
            tempBmp.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);
            Graphics g = Graphics.FromImage(tempBmp);
            g.Clear(bkColor);
            g.DrawImageUnscaled(bmp, 0, 0);
            g.Dispose();
            GraphicsPath pt = new GraphicsPath();
            pt.AddRectangle(new RectangleF(0, 0, bmpWidth, bmpHeight));
            Matrix mNew = new Matrix();
            mNew.Rotate(angle);
            // Bounds of the image rectangle rotated about its top-left corner. Their size becomes
            // the canvas, and the translation below undoes their offset.
            RectangleF rctBound = pt.GetBounds(mNew);
            Bitmap tempImg = new Bitmap(Convert.ToInt32(rctBound.Width), Convert.ToInt32(rctBound.Height), source);
            g = Graphics.FromImage(tempImg);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.Clear(bkColor);
            System.Drawing.Graphics after = Graphics.FromImage(tempImg);
            after.InterpolationMode = InterpolationMode.HighQualityBicubic;
            //move rotation point to center of image   
            g.TranslateTransform(-rctBound.X, -rctBound.Y);
            // With the default prepend order, each point is first rotated about the top-left
            // corner and then shifted by the negated bounds offset, so the rotated image fills the
            // canvas from (0, 0).
            g.RotateTransform(angle);
            GraphicsPath pathSource = new GraphicsPath();
            pathSource.AddLine(m_box.C.x, m_box.C.y, m_box.D.x, m_box.D.y);
            pathSource.AddLine(m_box.D.x, m_box.D.y, m_box.B.x, m_box.B.y);
            pathSource.AddLine(m_box.B.x, m_box.B.y, m_box.A.x, m_box.A.y);
            pathSource.AddLine(m_box.A.x, m_box.A.y, m_box.C.x, m_box.C.y);
            PointF[] ptsSource = pathSource.PathPoints;
            // The clip is set after the transforms, so the polygon is taken in source-image
            // coordinates and only the box area of the rotated image is drawn.
            g.Clip = new Region(pathSource);
            // Maps the box corners from world to page space, giving where the box lands on the
            // canvas.
            g.TransformPoints(CoordinateSpace.Page, CoordinateSpace.World, ptsSource);
            GraphicsPath pt2 = new GraphicsPath();
            pt2.AddLines(ptsSource);
            Region regionDest = new Region(pt2);
            // after carries no transform, so these bounds are in canvas pixels.
            RectangleF recDest = regionDest.GetBounds(after);
            g.InterpolationMode = InterpolationMode.HighQualityBilinear;
            g.DrawImageUnscaled(tempBmp, 0, 0);
            g.Dispose();
            g = null;
            tempBmp.Dispose();
            tempBmp = null;
            // Clamps the cut to the canvas. If the right edge comes within a pixel of the canvas
            // edge, the width runs to the edge instead. A 200-wide canvas with X 150.3 and width
            // 49.5 gives ceil(199.8) = 200, which is at least 199, so the width becomes 200 - 151
            // = 49.
            if (recDest.X < 0)
                recDest.X = 0;
            if (recDest.Y < 0)
                recDest.Y = 0;
            if (Convert.ToInt32(Math.Ceiling((recDest.Width + recDest.X))) >= (tempImg.Width - 1))
            {
                recDest.Width = tempImg.Width - Convert.ToInt32(Math.Ceiling(recDest.X));
            }
            if (Convert.ToInt32(Math.Ceiling((recDest.Height + recDest.Y))) >= (tempImg.Height - 1))
            {
                recDest.Height = tempImg.Height - Convert.ToInt32(Math.Ceiling(recDest.Y));
            }
            return tempImg.Clone(recDest, tempImg.PixelFormat);
        }

        //A utility function which rotates an image around its centre.
        public Bitmap RotateImageThenCrop(ref Bitmap bmp, float angle, ref RectangleF rectPadding, Color bkColor)
        {
            // Rotates bmp onto a bkColor canvas the size of its rotated bounds, shifted so those
            // bounds start at (0, 0). It then cuts off rectPadding: X and Y are dropped from the
            // left and top, and the width shrinks by rectPadding.Width + X - 2, with the height
            // handled likewise. On a 120-wide canvas with padding X 20 and width 20, the cut is 82
            // wide and starts at 20.
            int bmpWidth = bmp.Width;
            int bmpHeight = bmp.Height;
            PixelFormat source;
            if (bkColor == Color.Transparent)
                source = PixelFormat.Format32bppArgb;
            else
                source = bmp.PixelFormat;
            //create a new empty bitmap to hold rotated image
            Bitmap tempBmp = new Bitmap(bmpWidth, bmpHeight, source);
            // Copying onto a bkColor background first gives the rotation a source in the chosen
            // pixel format.
            tempBmp.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);
            Graphics g = Graphics.FromImage(tempBmp);
            g.Clear(bkColor);
            g.DrawImageUnscaled(bmp, 0, 0);
            g.Dispose();
            GraphicsPath pt = new GraphicsPath();
            pt.AddRectangle(new RectangleF(0, 0, bmpWidth, bmpHeight));
            Matrix mNew = new Matrix();
            mNew.Rotate(angle);
            RectangleF rctBound = pt.GetBounds(mNew);
            Bitmap tempImg = new Bitmap(Convert.ToInt32(rctBound.Width), Convert.ToInt32(rctBound.Height), source);
            tempImg.SetResolution(tempBmp.HorizontalResolution, tempBmp.VerticalResolution);
            g = Graphics.FromImage(tempImg);
            g.Clear(bkColor);
            //move rotation point to center of image   
            g.TranslateTransform(-rctBound.X, -rctBound.Y);
            // Same transform order as in CropAndRotateImageFromWholeImage: rotate about the
            // top-left corner, then shift into the canvas.
            g.RotateTransform(angle);
            g.InterpolationMode = InterpolationMode.HighQualityBilinear;
            g.DrawImageUnscaled(tempBmp, 0, 0);
            g.Dispose();
            tempBmp.Dispose();
            Rectangle drawRect = new Rectangle();
            drawRect.X = (int) rectPadding.X;
            drawRect.Y = (int) rectPadding.Y;
            drawRect.Width = (int) (tempImg.Width - rectPadding.Width - rectPadding.X + 2);
            // A width that overruns the canvas is cut to fit, and a negative width becomes 1; the
            // height below gets the same treatment.
            if (drawRect.Width > 0 && (drawRect.Width + drawRect.X) > tempImg.Width)
                drawRect.Width = tempImg.Width - drawRect.X;
            if (drawRect.Width < 0)
                drawRect.Width = 1;
            drawRect.Height = (int) (tempImg.Height - rectPadding.Height - rectPadding.Y + 2);
            if (drawRect.Height > 0 && (drawRect.Height + drawRect.Y) > tempImg.Height)
                drawRect.Height = tempImg.Height - drawRect.Y;
            if (drawRect.Height < 0)
                drawRect.Height = 1;

            return (tempImg.Clone(drawRect, tempImg.PixelFormat));
        }

        /// <summary>
        /// Redraws img into a new 24-bit RGB bitmap of the same pixel size. Drawing into an
        /// explicit rectangle scales by pixels rather than by resolution, and img itself is not
        /// drawn on.
        /// </summary>
        public Bitmap ConvertTo24bit(Image img)
        {
            Bitmap final =
                new Bitmap(img.Width, img.Height, PixelFormat.Format24bppRgb);
            using (Graphics g =
                Graphics.FromImage(final))
            {
                g.DrawImage(img, new Rectangle(0, 0, img.Width, img.Height));
            }
            return final;
        }

        /// <summary>
        /// Returns a black-and-white copy. The colour matrix makes each output channel 0.299 R +
        /// 0.587 G + 0.114 B, and SetThreshold then sets each channel to full when it is above
        /// Threshold and to 0 otherwise. Threshold is on a 0 to 1 scale: pure red gives 0.299, so
        /// with Threshold 0.5 it turns black, while pure green at 0.587 turns white.
        /// </summary>
        public Bitmap ToBlackAndWhite(Bitmap OriginalImage, float Threshold)
        {
            Bitmap NewBitmap = new Bitmap(OriginalImage.Width, OriginalImage.Height);
            float[][] colorMatrixElements = {
                new float[] {0.299f, 0.299f, 0.299f, 0, 0},
                new float[] {0.587f, 0.587f, 0.587f, 0, 0},
                new float[] {0.114f, 0.114f, 0.114f, 0, 0},
                new float[] {0, 0, 0, 1, 0},
                new float[] {0, 0, 0, 0, 1}};


            using (Graphics g = Graphics.FromImage(NewBitmap))
            {
                var colorMatrix = new ColorMatrix(colorMatrixElements);
                using (ImageAttributes attributes = new ImageAttributes())
                {
                    attributes.SetColorMatrix(
                        colorMatrix);
                    attributes.SetThreshold(Threshold);
                    g.DrawImage
                    (OriginalImage,
                        new Rectangle(0, 0, OriginalImage.Width, OriginalImage.Height),
                        0,
                        0,
                        OriginalImage.Width,
                        OriginalImage.Height,
                        GraphicsUnit.Pixel,
                        attributes);
                }
            }


            // The new bitmap uses the default 32-bit ARGB format, not the source format.
            return (NewBitmap);
        }
    }
}
