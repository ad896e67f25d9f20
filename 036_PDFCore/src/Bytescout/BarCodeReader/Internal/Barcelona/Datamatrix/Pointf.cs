using System;

namespace Bytescout.BarCodeReader.Internal.Barcelona.Datamatrix
{
    /// <summary>
    /// Класс - Точка
    /// </summary>
    public class Pointf : IComparable
    {
        public float x;
        public float y;

        /// <summary>
        /// Конструктор Точки
        /// </summary>
        /// <param name="X">int X</param>
        /// <param name="Y">int Y</param>
        public Pointf(int X, int Y)
        {
            // The int is stored as float, so magnitudes above 16,777,216 may not be kept exactly.
            this.x = Convert.ToInt32(X);
            this.y = Convert.ToInt32(Y);
        }

        /// <summary>
        /// Конструктор Точки
        /// </summary>
        /// <param name="X">float X</param>
        /// <param name="Y">float Y</param>
        public Pointf(float X, float Y)
        {
            this.x = X;
            this.y = Y;
        }

        /// <summary>
        /// Конструктор Точки
        /// </summary>
        public Pointf()
        {
            this.x = 0;
            this.y = 0;
        }

        /// <summary>
        /// Метод, возвращающий точную копию данного объекта Pointf
        /// </summary>
        /// <returns>Новая точная копия объекта Pointf</returns>
        public Pointf Clone()
        {
            // The copy is a separate object, so moving it leaves the source point unchanged.
            Pointf NewPointf = new Pointf();
            NewPointf.x = this.x;
            NewPointf.y = this.y;
            return NewPointf;
        }

        /// <summary>
        /// Orders by x ascending, then y ascending; this is the sort order chainHull_2D requires of
        /// its input.
        /// </summary>
        public int CompareTo(object obj)
        {
            Pointf Cp = (Pointf)obj;
            int result = this.x.CompareTo(Cp.x);

            if (result == 0)
                result = this.y.CompareTo(Cp.y);

            return result;
        }
    }
}
