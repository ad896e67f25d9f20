using System;

namespace Bytescout.BarCodeReader.Internal.Barcelona.Datamatrix
{
    /// <summary>
    /// Вектор на плоскости. В качестве р-да констр-ра принимает 2 вектора A(2;3), B(4;5)
    /// </summary>
    public class Vector2D
    {
        public float x;
        public float y;
        public float z;

        /// <summary>
        /// Holds the displacement end − start, not a position.
        /// </summary>
        public Vector2D(Pointf start, Pointf end)
        {
            x = end.x - start.x;
            y = end.y - start.y;
        }

        /// <summary>
        /// Position vector of A, that is, its displacement from the origin.
        /// </summary>
        public Vector2D(Pointf A)
        {
            x = A.x;
            y = A.y;
        }

        /// <summary>
        /// Конструктор объекта Vector2D
        /// </summary>
        public Vector2D()
        {
        }

        /// <summary>
        /// Метод, возвращающий копию объекта Vector2D
        /// </summary>
        /// <returns>Копию объекта Vector2D</returns>
        public Vector2D Clone()
        {
            Vector2D NewV = new Vector2D();
            NewV.x = x;
            NewV.y = y;
            NewV.z = z;
            return NewV;
        }

        /// <summary>
        /// Метод, который складывает два вектора
        /// </summary>
        /// <param name="A">Вектор 1</param>
        /// <param name="B">Вектор 2</param>
        /// <returns>Вектор - сумму двух векторов</returns>
        public Vector2D APlusB(Vector2D A, Vector2D B)
        {
            // Uses only its arguments; the instance it is called on is neither read nor changed.
            Vector2D result = new Vector2D();
            result.x = A.x + B.x;
            result.y = A.y + B.y;
            return result;
        }

        /// <summary>
        /// Метод, который вычитает два вектора
        /// </summary>
        /// <param name="A">Вектор 1</param>
        /// <param name="B">Вектор 2</param>
        /// <returns>Вектор - разность двух векторов</returns>
        public Vector2D AMinusB(Vector2D A, Vector2D B)
        {
            Vector2D result = new Vector2D();
            result.x = A.x - B.x;
            result.y = A.y - B.y;
            return result;
        }

        /// <summary>
        /// Метод, умножающий вектор на определенное число
        /// </summary>
        /// <param name="scalar">Число</param>
        /// <returns>Вектор, умноженный на число</returns>
        public Vector2D TimesScalar(float scalar)
        {
            Vector2D result = new Vector2D();
            result.x = this.x * scalar;
            result.y = this.y * scalar;
            return result;
        }

        /// <summary>
        /// Метод, который делает из данного вектора вектор, с длиной=1
        /// </summary>
        /// <returns>Вектор с длиной=1</returns>
        public Vector2D GetNormalizedVector()
        {
            // A zero-length vector gives 0/0, so both components become NaN; no exception is
            // thrown.
            Vector2D result = new Vector2D();
            float length = GetLength();
            result.x = this.x / length;
            result.y = this.y / length;
            return result;
        }

        /// <summary>
        /// Метод, возвращающий скалярное произведение двух векторов
        /// </summary>
        /// <param name="A">Вектор 1</param>
        /// <param name="B">Вектор 2</param>
        /// <returns>Скалярное произведение двух векторов</returns>
        public float DotProduct(Vector2D A, Vector2D B)
        {
            return A.x * B.x + A.y * B.y;
        }

        /// <summary>
        /// Метод, возвращающий длину данного вектора
        /// </summary>
        public float GetLength()
        {
            // The squares are summed in float before widening, so components beyond about 1.8e19
            // overflow to infinity.
            return (float)Math.Sqrt(Convert.ToDouble(this.x * this.x + this.y * this.y));
        }


        /// <summary>
        /// Метод, возвращающий угол между двумя векторами
        /// </summary>
        /// <param name="A">Вектор 1</param>
        /// <param name="B">Вектор 2</param>
        /// <returns>Угол между двумя векторами</returns>
        public float GetAngleBetweenVectors(Vector2D A, Vector2D B)
        {
            // Returns radians in 0..π. Example: (1,0) and (1,1) give acos(1/1.414) = π/4. If
            // either vector has zero length, π/2 is returned instead of NaN.
            float ALength = A.GetLength();
            float BLength = B.GetLength();
            float Divisor = ALength * BLength;
            if (Divisor == 0)
                return (float)(Math.PI / 2);

            return (float)Math.Acos(DotProduct(A, B) / (Divisor));

        }
    }
}
