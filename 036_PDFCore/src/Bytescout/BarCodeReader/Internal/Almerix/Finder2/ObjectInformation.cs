using System;
using System.Drawing;

namespace Bytescout.BarCodeReader.Internal.Almerix.Finder2
{
    /// <summary>
    /// Contains information for a found rectangle that bounds an object in the source image.
    /// </summary>
    public class ObjectInformation
    {
        /// <summary>
        /// Initializes a new instance of ObjectInformation.
        /// By default all bounds are -1 and the SearchEntireImage property is true.
        /// </summary>
        public ObjectInformation()
        {
            this.SearchEntireImage = true;

            this.Left = -1;
            this.Top = -1;
            this.Right = -1;
            this.Bottom = -1;

            pA = new Pointf(0, 0);
            pB = new Pointf(0, 0);
            pC = new Pointf(0, 0);
            pD = new Pointf(0, 0);
        }

        /// <summary>
        /// Sets the bounds for the search and removes the flag SearchEntireImage.
        /// </summary>
        /// <param name="left">Left bound of the search area.</param>
        /// <param name="top">Top bound of the search area.</param>
        /// <param name="right">Right bound of the search area.</param>
        /// <param name="bottom">Bottom bound of the search area.</param>
        public void Set(long left, long top, long right, long bottom)
        {
            this.Left = left;
            this.Top = top;
            this.Right = right;
            this.Bottom = bottom;

            this.SetSearchEntireImage();
        }

        /// <summary>
        /// Gets a rectangle structure based on the bounds if they are set.
        /// If not set they are calculated based on the width and height of the image on disk.
        /// </summary>
        /// <param name="BitMapWidth">Width of the image source.</param>
        /// <param name="BitMapHeight">Height of the image source.</param>
        /// <returns></returns>
		public Rectangle GetBoundingRectangle(int BitMapWidth, int BitMapHeight)
		{
			Rectangle Result;

            if (this.SearchEntireImage)
            {
                Result = new Rectangle(0, 0, BitMapWidth, BitMapHeight);
            }
            else
            {
                if (this.Left < 0) this.Left = 0;
                if (this.Top < 0) this.Top = 0;

                if (this.Right > BitMapWidth) this.Right = BitMapWidth;
                if (this.Bottom > BitMapHeight) this.Bottom = BitMapHeight;

                long Width = Right - Left;
                long Height = Bottom - Top;

                if (Width < 0) Width = Width * -1;
                if (Height < 0) Height = Height * -1;

                if ((Height + Top) > BitMapHeight)
                {
                    Height = BitMapHeight - Top;
                }

                if ((Width + Left) > BitMapWidth)
                {
                    Width = BitMapWidth - Left;
                }

                Result = new Rectangle(Convert.ToInt32(Left), Convert.ToInt32(Top), Convert.ToInt32(Width), Convert.ToInt32(Height));
            }

			return Result;
		}

        /// <summary>
        /// Sets the flag for searching the entire image.
        /// This flag is automatically set when all coordinates are set to -1 (unset).
        /// </summary>
        public void SetSearchEntireImage()
        {
            this.SearchEntireImage = false;

            if ( (this.Left == -1) && (this.Top == -1) && (this.Right == -1) && (this.Bottom == -1) )
            {
                this.SearchEntireImage = true;
            }
        }

        /// <summary>
        /// Gets/Sets current range as a System.Drawing.Rectangle
        /// </summary>
        public Rectangle AsRectangle
        {
            set { this.Left = value.Left; this.Right = value.Right; this.Top = value.Top; this.Bottom = value.Bottom; }
            get { return new Rectangle((int)this.Left, (int)this.Top, (int)this.Width, (int)this.Height); }
        }

        /// <summary>
        /// Width of the range.
        /// </summary>
        public long Width
        {
            get { return Math.Abs(this.Right - this.Left); }
        }

        /// <summary>
        /// Height of the range.
        /// </summary>
        public long Height
        {
            get 
            {
                return Math.Abs(this.Bottom - this.Top);
            }
        }

        /// <summary>
        /// Defines wether to search the entire image or not.
        /// If true, the 4 bounds will be ignored.
        /// </summary>
        public bool SearchEntireImage;

        /// <summary>
        /// Left bound for the search.
        /// </summary>
        public long Left;

        /// <summary>
        /// Top bound for the search.
        /// </summary>
        public long Top;

        /// <summary>
        /// Right bound for the search.
        /// </summary>
        public long Right;

        /// <summary>
        /// Bottom bound for the search.
        /// </summary>
        public long Bottom;

        public BarcodeType BarcodeType;


        // 相对应的四个角点
	    public Pointf pA; 
	    public Pointf pB; 
	    public Pointf pC; 
	    public Pointf pD;        
    }
}
