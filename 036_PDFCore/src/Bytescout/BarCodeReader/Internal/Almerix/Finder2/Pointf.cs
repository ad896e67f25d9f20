/*
 * Floating-point 2D point that sorts ascending by x, then by y, and can be copied with Clone so
 * callers such as the rotating-calipers code keep values independent of the hull array.
 */
using System;

namespace Bytescout.BarCodeReader.Internal.Almerix.Finder2
{
    public class Pointf : IComparable
    {
        public float x;

        public float y;

        /// <summary>
        /// Integer coordinates pass through Convert.ToInt32, which leaves them unchanged, and are
        /// then widened to float.
        /// </summary>
        public Pointf(int X, int Y)
        {
            this.x = System.Convert.ToInt32(X);
            this.y = System.Convert.ToInt32(Y);
        }

        public Pointf(float X, float Y)
        {
            this.x = X;
            this.y = Y;
        }

        public Pointf()
        {
            this.x = 0;
            this.y = 0;
        }

        public Pointf Clone()
        {
            Pointf Result = new Pointf();
            Result.x = this.x;
            Result.y = this.y;

            return Result;
        }
        
        public int CompareTo(object obj)
        {
            Pointf Point = (Pointf)obj;
            int Result = 0;

            Result = this.x.CompareTo(Point.x);

            if (Result == 0)
            {
                Result = this.y.CompareTo(Point.y);
            }

            return Result;
        }
    }

}
