using System;
using System.Drawing;

namespace Bytescout.BarCodeReader.Internal.Barcelona.Datamatrix
{
    /// <summary>
    /// Represents a rectangle specified rotated at a specified angle. A is Left-Top, B is Right-Top, C is Left-Bottom, D is Right-Bottom relatively
    /// </summary>
    public class BoundingRectangle
    {
        /// <summary>
        /// Вершина левая верхняя, также может меняться при расчетах
        /// </summary>
        public Pointf A;
        /// <summary>
        /// Right-Top Point
        /// </summary>
        public Pointf B;
        /// <summary>
        /// Left-Bottom Point
        /// </summary>
        public Pointf C;
        /// <summary>
        /// Right-Bottom Point
        /// </summary>
        public Pointf D;

        /// <summary>
        /// Left-Top Rotated Point
        /// </summary>
        public Pointf rA;
        /// <summary>
        /// Right-Top Point
        /// </summary>
        public Pointf rB;
        /// <summary>
        /// Left-Bottom Point
        /// </summary>
        public Pointf rC;
        /// <summary>
        /// Right-Bottom Point
        /// </summary>
        public Pointf rD;

        /// <summary>
        /// Threshold-Image Coordinates before rotation
        /// </summary>
        public Rectangle OriginalRectangle;

        /// <summary>
        /// On what angle do our sides rotate. In Radians
        /// </summary>
        public double RotationAngle;

        /// <summary>
        /// Threshold-Image Area in pixels of the rectangle
        /// </summary>
        public float Area;

        /// <summary>
        /// Ширина рамки прямоугольника
        /// </summary>
        public float mWidth;
        /// <summary>
        /// Длина рамки прямоугольника
        /// </summary>
        public float mHeight;

        /// <summary>
        /// Конструктор объекта BoundingRectangle
        /// </summary>
        public BoundingRectangle()
        {
            // Every corner is its own object, so editing one never moves another.
            OriginalRectangle = new Rectangle();
            A = new Pointf();
            B = new Pointf();
            C = new Pointf();
            D = new Pointf();
            rA = new Pointf();
            rB = new Pointf();
            rC = new Pointf();
            rD = new Pointf();
            RotationAngle = 0;
            Area = 0;
            mWidth = 0;
            mHeight = 0;
        }

        /// <summary>
        /// Метод, возвращающий точную копию данного объекта BoundingRectangle
        /// </summary>
        /// <returns>Точную копию объекта BoundingRectangle</returns>
        public BoundingRectangle Clone()
        {
            // Deep copy: the corners are cloned, and the Rectangle struct is copied by value.
            BoundingRectangle NewRectangle = new BoundingRectangle();
            NewRectangle.A = this.A.Clone();
            NewRectangle.B = this.B.Clone();
            NewRectangle.C = this.C.Clone();
            NewRectangle.D = this.D.Clone();

            NewRectangle.rA = this.rA.Clone();
            NewRectangle.rB = this.rB.Clone();
            NewRectangle.rC = this.rC.Clone();
            NewRectangle.rD = this.rD.Clone();

            NewRectangle.mWidth = this.mWidth;
            NewRectangle.mHeight = this.mHeight;

            NewRectangle.RotationAngle = this.RotationAngle;
            NewRectangle.OriginalRectangle = new Rectangle(OriginalRectangle.X, OriginalRectangle.Y, OriginalRectangle.Width, OriginalRectangle.Height);
            NewRectangle.Area = this.Area;

            return NewRectangle;
        }

        /// <summary>
        /// Метод, устанавливающий параметры данного объекта BoundingRectangle
        /// </summary>
        /// <param name="MaxXP">Угловая экстремальная точка с максимальной x координатой</param>
        /// <param name="MaxYP">Угловая экстремальная точка с максимальной y координатой</param>
        /// <param name="MinXP">Угловая экстремальная точка с минимальной x координатой</param>
        /// <param name="MinYP">Угловая экстремальная точка с минимальной y координатой</param>
        public void SetRectangleFromInitialExtremePoints(Pointf MaxXP, Pointf MaxYP, Pointf MinXP, Pointf MinYP)
        {
            // A and B take the largest y, C and D the smallest. Example: extremes x 2..10 and y
            // 1..6 give A (2,6), B (10,6), C (2,1), D (10,1).
            A.x = MinXP.x;
            A.y = MaxYP.y;

            B.x = MaxXP.x;
            B.y = MaxYP.y;

            C.y = MinYP.y;
            C.x = MinXP.x;

            D.y = MinYP.y;
            D.x = MaxXP.x;

            // Convert.ToInt32 rounds to the nearest integer, with halves going to even, so 2.5
            // becomes 2.
            OriginalRectangle = new Rectangle(Convert.ToInt32(C.x), Convert.ToInt32(C.y), Convert.ToInt32(D.x - C.x), Convert.ToInt32(A.y - C.y));
        }

        /// <summary>
        /// Метод, устанавливающий реальные координаты для данного объекта BoundingRectangle, принимая теперь во внимание
        /// и поворот(RotationAngle) в функцию
        /// </summary>
        public void SetOriginalRectangleFromCurrentRectangle()
        {
            // Finds the axis-aligned bounds of the four corners, which may be rotated.
            float[] rectX = new float[] { A.x, B.x, C.x, D.x };
            float[] rectY = new float[] { A.y, B.y, C.y, D.y };

            int i = 0;
            float maxX = rectX[0];
            float minX = rectX[0];
            float maxY = rectY[0];
            float minY = rectY[0];
            bool AllNumbers = true;
            for (i = 1; i < 4; i++)
            {
                if (maxX < rectX[i])
                    maxX = rectX[i];
                if (maxY < rectY[i])
                    maxY = rectY[i];

                if (minX > rectX[i])
                    minX = rectX[i];
                if (minY > rectY[i])
                    minY = rectY[i];

                if (float.IsNaN(rectY[i]) || float.IsNaN(rectX[i]))
                    AllNumbers = false;
            }

            // If a checked corner has a NaN coordinate, returns before touching rC or
            // OriginalRectangle.
            if (!AllNumbers)
                return;

            // rC is C taken relative to the box centre with y flipped, turned by −RotationAngle,
            // then shifted back by half the box. Example: angle 0, box x 0..10 and y 0..4, C (0,4)
            // give (−5,−2), then rC (0,4).
            float x = this.C.x;
            float y = this.C.y;
            float mXCenter = minX + (maxX - minX) / 2;
            float mYCenter = minY + (maxY - minY) / 2;

            x -= mXCenter;
            y = mYCenter - y;

            rC.x = (float)(Math.Cos(-RotationAngle) * x - Math.Sin(-RotationAngle) * y);
            rC.y = (float)(Math.Sin(-RotationAngle) * x + Math.Cos(-RotationAngle) * y);

            rC.x += (maxX - minX) / 2;
            rC.y = Math.Abs((maxY - minY) / 2 - rC.y);

            // Each value is rounded on its own, so X + Width can differ by one from the rounded
            // maxX.
            OriginalRectangle = new Rectangle(Convert.ToInt32(minX), Convert.ToInt32(minY), Convert.ToInt32(maxX - minX), Convert.ToInt32(maxY - minY));
        }

        /// <summary>
        /// Метод, считающий площадь данного объекта BoundingRectangle
        /// </summary>
        /// <returns>площадь данного объекта</returns>
        public float SetArea()
        {
            // mWidth is |AB| and mHeight is |AC|; Area is their product, which equals the true
            // area only when the corners form a rectangle. Example: A (2,6), B (10,6), C (2,1)
            // give 8 × 5 = 40.
            float e1x = A.x - B.x;
            float e1y = A.y - B.y;
            this.mWidth = (float)Math.Sqrt(Convert.ToDouble(e1x * e1x + e1y * e1y));
            float e2x = A.x - C.x;
            float e2y = A.y - C.y;
            this.mHeight = (float)Math.Sqrt(Convert.ToDouble(e2x * e2x + e2y * e2y));
            Area = mHeight * mWidth;
            return Area;
        }

        // вычисляем диаметр
        /// <summary>
        /// Метод, возвращающий длину диагонали
        /// </summary>
        /// <returns>Длину диагонали</returns>
        public double GetDiameter()
        {
            // Uses mWidth and mHeight from the last SetArea; moving the corners afterwards does
            // not update them.
            return Math.Sqrt(mHeight * mHeight + mWidth * mWidth);
        }

        /// <summary>
        /// Метод, проверяющий является ли данный угол, прямым
        /// </summary>
        /// <param name="Epsilon">Величина, до которой округляется значение</param>
        /// <param name="VertexA">Центральный вектор данного угла</param>
        /// <param name="EdgeB">Концовка вектора AB</param>
        /// <param name="EdgeC">Концовка вектора AС</param>
        /// <param name="CurrentAngle">Возвращает текущий угол</param>
        /// <returns>Является ли данный угол, прямым</returns>
        public bool IsAngle90degrees(float Epsilon, Pointf VertexA, Pointf EdgeB, Pointf EdgeC, ref float CurrentAngle)
        {
            // Epsilon is compared with the acos result, in radians, while CurrentAngle receives
            // the scaled value. The bounds are strict, and a zero-length side yields π/2, so such
            // a corner passes.
            Vector2D AB = new Vector2D(VertexA, EdgeB);
            Vector2D AC = new Vector2D(VertexA, EdgeC);

            float Angle = AB.GetAngleBetweenVectors(AB, AC);

            float xAngle = Angle * 57.295776f;

            //текущий угол
            CurrentAngle = xAngle;

            float xRightAngle = (float)Math.PI / 2;

            bool xResult = false;
            if ((xRightAngle - Epsilon < Angle) && (Angle < xRightAngle + Epsilon))
            {
                xResult = true;
            }

            return xResult;
        }

        /// <summary>
        /// Метод, проверяющий является ли данный объект BoundingRectangle прямоугольником с прямыми углами
        /// </summary>
        /// <returns>Является ли данный объект BoundingRectangle прямоугольником с прямыми углами</returns>
        public bool IsARectangle()
        {
            bool xIsRect = false;

            // One degree in radians, about 0.01745.
            float xEpsAngle = 1 * (float)Math.PI / 180;

            float xCurAngle = 0;
            float xCurAngle11 = 0;
            float xCurAngle12 = 0;
            float xCurAngle13 = 0;

            // All four corners must pass: A with B and C, B with A and D, C with A and D, D with C
            // and B.
            bool xRes1 = IsAngle90degrees(xEpsAngle, this.A, this.B, this.C, ref xCurAngle);
            bool xRes2 = IsAngle90degrees(xEpsAngle, this.B, this.A, this.D, ref xCurAngle11);

            bool xRes3 = IsAngle90degrees(xEpsAngle, this.C, this.A, this.D, ref xCurAngle12);
            bool xRes4 = IsAngle90degrees(xEpsAngle, this.D, this.C, this.B, ref xCurAngle13);

            if ((xRes1) && (xRes2))
            {
                if ((xRes3) && (xRes4))
                {
                    xIsRect = true;
                }
            }

            return xIsRect;
        }

        /// <summary>
        /// Метод, добавляющий к сторонам данной ограничивающей рамки некоторую прибавку
        /// </summary>
        /// <param name="bufferSize">Величина, но которую нужно сдвинуть ограничивающую рамку, чтобы захватить данные</param>
        public void AddFrameBuffer(float bufferSize)
        {
            // Grows the rectangle by bufferSize on every side, then shifts all corners by −1 in x
            // and y. Example: A (0,0), B (10,0), C (0,10), D (10,10) with buffer 2 give A (−3,−3),
            // B (11,−3), C (−3,11), D (11,11).
            Vector2D xA = new Vector2D(this.A);
            Vector2D xB = new Vector2D(this.B);
            Vector2D xC = new Vector2D(this.C);
            Vector2D xD = new Vector2D(this.D);

            Vector2D b = new Vector2D();
            // Unit vector from C to A; A and B move along it, C and D against it. If A and C
            // coincide it becomes NaN.
            b = b.AMinusB(xA, xC);
            b = b.GetNormalizedVector();

            Vector2D TempA = b.APlusB(xA, b.TimesScalar(bufferSize));
            Vector2D TempB = b.APlusB(xB, b.TimesScalar(bufferSize));
            Vector2D TempC = b.AMinusB(xC, b.TimesScalar(bufferSize));
            Vector2D TempD = b.AMinusB(xD, b.TimesScalar(bufferSize));

            Vector2D a = new Vector2D();
            // Unit vector from B to A; A and C move along it, B and D against it.
            a = a.AMinusB(xA, xB);
            a = a.GetNormalizedVector();

            Vector2D A = b.APlusB(TempA, a.TimesScalar(bufferSize));
            Vector2D B = b.AMinusB(TempB, a.TimesScalar(bufferSize));
            Vector2D C = b.APlusB(TempC, a.TimesScalar(bufferSize));
            Vector2D D = b.AMinusB(TempD, a.TimesScalar(bufferSize));

            this.A.x = A.x - 1;
            this.A.y = A.y - 1;

            this.B.x = B.x - 1;
            this.B.y = B.y - 1;

            this.C.x = C.x - 1;
            this.C.y = C.y - 1;

            this.D.x = D.x - 1;
            this.D.y = D.y - 1;

            // mWidth, mHeight and Area are not recomputed here.
            SetOriginalRectangleFromCurrentRectangle();
        }

        /// <summary>
        /// Метод, поднимающий точки данного объекта BoundingRectangle вверх на заданное число
        /// </summary>
        /// <param name="bufferSize">Регулирующая величина</param>
        public void MoveUp(float bufferSize)
        {
            // Subtracts from y, which moves up when y grows downward. Only A to D change; rA to
            // rD, OriginalRectangle and Area stay as they were.
            this.A.y = this.A.y - bufferSize;
            this.B.y = this.B.y - bufferSize;
            this.C.y = this.C.y - bufferSize;
            this.D.y = this.D.y - bufferSize;
        }

        /// <summary>
        /// Метод, сдвигающий точки данного объекта BoundingRectangle влево на заданное число
        /// </summary>
        /// <param name="bufferSize">Регулирующая величина</param>
        public void MoveLeft(float bufferSize)
        {
            // Subtracts from x, so a negative value moves right. Only A to D change.
            this.A.x = this.A.x - bufferSize;
            this.B.x = this.B.x - bufferSize;
            this.C.x = this.C.x - bufferSize;
            this.D.x = this.D.x - bufferSize;
        }
    }
}
