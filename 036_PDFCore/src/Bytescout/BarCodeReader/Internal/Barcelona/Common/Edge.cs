/*
 * Records a run of pixels as a start corner, set by the constructor, and an end corner that each
 * Add call moves, along with whether the run goes from white to black. GetRectangle, Width and
 * Height count both corners as inclusive, so a single pixel gives a 1 by 1 rectangle, and
 * SetRectangle removes that +1 so the two round-trip. Center, the corner points and Dist are all
 * worked out from the same four fields.
 */
using System;
using System.Drawing;

namespace Bytescout.BarCodeReader.Internal.Barcelona.Common
{
    public class Edge
    {
        /// <summary>
        /// Start and end are the same point until Add is called, so Edge(5, 7, ...) spans one
        /// pixel.
        /// </summary>
        public Edge(int x, int y, bool whiteToBlack)
        {
            xIn = xEnd = x;
            yIn = yEnd = y;
            whiteToBlack_ = whiteToBlack;
        }
        /// <summary>
        /// Only the end moves; if it lands before the start, Width or Height drop to zero or below.
        /// </summary>
        public void Add(int x, int y)
        {
            xEnd = x;
            yEnd = y;
        }

        public Rectangle GetRectangle()
        {
            return new Rectangle(xIn, yIn, xEnd - xIn + 1, yEnd - yIn + 1);
        }

        public void SetRectangle(Rectangle r)
        {
            xIn = r.X;
            yIn = r.Y;
            xEnd = r.X + r.Width -1;
            yEnd = r.Y + r.Height -1;
        }

        public int XIn
        {
            get { return xIn; }
            set { xIn = value; }
        }

        public int XEnd
        {
            get { return xEnd; }
            set { xEnd = value; }
        }

        public int YIn
        {
            get { return yIn; }
            set { yIn = value; }
        }

        public int YEnd
        {
            get { return yEnd; }
            set { yEnd = value; }
        }

        /// <summary>
        /// Distance between the two corners without the +1, so a one-pixel edge has Length 0 while
        /// its Width is 1.
        /// </summary>
        public float Length
        {
            get
            {
                float x2 = xEnd - xIn, y2 = yEnd - yIn;
                return (float)Math.Sqrt(x2 * x2 + y2 * y2);
            }
        }

        public int Width
        {
            get
            {
                return xEnd - xIn + 1;
            }
        }

        public int Height
        {
            get
            {
                return yEnd - yIn + 1;
            }
        }

        public bool WhiteToBlack
        {
            get
            {
                return whiteToBlack_;
            }
        }

        public Point[] GetBBox()
        {
            Point[] bbox = new Point[2];

            // Both x values are shifted one pixel left, while the y values stay as stored.
            bbox[0] = new Point(xIn - 1, yIn);
            bbox[1] = new Point(xEnd - 1, yEnd);

            return bbox;
        }

        public Point Center
        {
            get
            {
                // Integer division truncates, so corners (2,0) and (5,3) give a center of (3,1).
                return new Point( (xIn + xEnd)/2, (yIn + yEnd)/2);
            }
        }

        public Point LU
        {
            get
            {
                return new Point(xIn, yIn);
            }
        }

        public Point LD
        {
            get
            {
                return new Point(xIn, yEnd);
            }
        }

        public Point RU
        {
            get
            {
                return new Point(xEnd, yIn);
            }
        }

        public Point RD
        {
            get
            {
                return new Point(xEnd, yEnd);
            }
        }

        /// <summary>
        /// Euclidean distance between the truncated integer centers of the two edges.
        /// </summary>
        public float Dist(Edge p)
        {
            Point p1 = p.Center;
            Point p2 = Center;

            return (float)Math.Sqrt((p2.X - p1.X) * (p2.X - p1.X) + (p2.Y - p1.Y) * (p2.Y - p1.Y));
        }

        public override string ToString()
        {
            return "("+xIn+","+yIn+"; "+xEnd+","+yEnd+")";
        }

        private int xIn;
        private int xEnd;
        private int yIn;
        private int yEnd;
        private bool whiteToBlack_;
    }
}
