using System;

namespace Bytescout.BarCodeReader.Internal.Barcelona.Datamatrix
{
    /// <summary>
    /// Класс - Точка
    /// </summary>
    public class mPoint : IComparable
    {
        public int X;
        public int Y;

        /// <summary>
        /// Конструктор Точки
        /// </summary>
        /// <param name="x">int X</param>
        /// <param name="y">int Y</param>
        public mPoint(int x, int y)
        {
            this.X = x;
            this.Y = y;
        }

        /// <summary>
        /// Конструктор Точки
        /// </summary>
        public mPoint()
        {
            this.X = 0;
            this.Y = 0;
        }

        /// <summary>
        /// Compares the other point to this one, so sorting gives X descending, then Y descending,
        /// the reverse of Pointf. obj must be an mPoint; anything else fails the cast.
        /// </summary>
        public int CompareTo(object obj)
        {
            mPoint Cp = (mPoint)obj;

            int result = Cp.X.CompareTo(this.X);

            if (result == 0)
                result = Cp.Y.CompareTo(this.Y);

            return result;
        }
    }
}
