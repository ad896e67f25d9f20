/*
 * Integer point whose CompareTo orders by X, then by Y, both descending, because it compares the
 * argument against this instance: sorting (5,1), (9,0), (5,3) gives (9,0), (5,3), (5,1).
 */
using System;

namespace Bytescout.BarCodeReader.Internal.Almerix.Finder2
{
    public class mPoint : IComparable
    {
        public int X;
        public int Y;

        public mPoint(int x, int y)
        {
            this.X = x;
            this.Y = y;
        }

        public mPoint()
        {
            this.X = 0;
            this.Y = 0;
        }


        public int CompareTo(object obj)
        {
            mPoint Point = (mPoint)obj;
            int Result = 0;

            Result = Point.X.CompareTo(this.X);

            if (Result == 0)
            {
                Result = Point.Y.CompareTo(this.Y);
            }

            return Result;
        }
    }
}
