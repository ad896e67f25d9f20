using System;

namespace Bytescout.BarCodeReader.Internal.Barcelona.Datamatrix
{
    /// <summary>
    /// Реализация алгоритма RotatingCalipersAlgorithm
    /// </summary>
    public class RotatingCalipersAlgorithm
    {
        /// <summary>
        /// Содержит индексы указанных экстремальных точек. При первоначальной установке, содержит индексы:<br />
        /// [0] - самая нижняя y точка<br />
        /// [1] - самая левая x точка<br />
        /// [2] - самая верхняя y точка<br />
        /// [3] - самая правая x точка<br />
        /// </summary>
        public int[] ExtremePointIndex;

        /// <summary>
        /// Объект, который используется для работы с векторами
        /// </summary>
        public Vector2D m_Vector;

        /// <summary>
        /// Объект, который содержит координаты и всю инфу о границах текущей ограничивающей рамки
        /// </summary>
        public BoundingRectangle CurrentBoundingRectangle;

        /// <summary>
        /// Содержит фиксированные координаты минимальной ограничивающей рамки
        /// </summary>
        public BoundingRectangle MinimumBoundingRectangle;
        
        /// <summary>
        /// Общий угол, на который повернулась ограничивающая рамка
        /// </summary>
        public float TraversedAngle;

        /// <summary>
        /// Конструктор объекта RotatingCalipersAlgorithm
        /// </summary>
        public RotatingCalipersAlgorithm()
        {
            // TraversedAngle is set to 0 here and at the start of each
            // GetMinimumBoundingRectangle run, and grows with every step.
            ExtremePointIndex = new int[4];
            m_Vector = new Vector2D();
            MinimumBoundingRectangle = new BoundingRectangle();
            CurrentBoundingRectangle = new BoundingRectangle();
            TraversedAngle = 0;
        }

        /// <summary>
        /// Метод, устанавливающий индексы экстремальных точек. Заполняет массив ExtremePointIndex
        /// </summary>
        /// <param name="ClockwiseConvexHull">Массив, содержащий точки</param>
        public void FindInitialExtremePoints(Pointf[] ClockwiseConvexHull)
        {
            // Strict comparisons keep the earliest index on ties. An empty array leaves all four
            // at 0.
            for (int i = 0; i < 4; i++)
            {
                ExtremePointIndex[i] = 0;
            }

            for (int j = 0; j < ClockwiseConvexHull.Length; j++)
            {
                Pointf PointExtreme = ClockwiseConvexHull[j].Clone();

                if (ClockwiseConvexHull[ExtremePointIndex[3]].x < PointExtreme.x)
                    ExtremePointIndex[3] = j;

                if (ClockwiseConvexHull[ExtremePointIndex[2]].y < PointExtreme.y)
                    ExtremePointIndex[2] = j;

                if (ClockwiseConvexHull[ExtremePointIndex[1]].x > PointExtreme.x)
                    ExtremePointIndex[1] = j;

                if (ClockwiseConvexHull[ExtremePointIndex[0]].y > PointExtreme.y)
                    ExtremePointIndex[0] = j;
            }
        }

        /// <summary>
        /// Метод, возвращающий угол между векторами AB и БС, где AB, ВС векторы, образованные точками А, В и С
        /// </summary>
        /// <param name="Astart">Начальная точка вектора А</param>
        /// <param name="Aend">Конечная точка вектора А</param>
        /// <param name="Bstart">Начальная точка вектора В</param>
        /// <param name="Bend">Конечная точка вектора В</param>
        /// <returns>Угол, образованный векторами А и В</returns>
        public float AngleBetweenTwoVectors(Pointf Astart, Pointf Aend, Pointf Bstart, Pointf Bend)
        {
            // Radians in 0..π; if either segment has zero length the result is π/2.
            return m_Vector.GetAngleBetweenVectors(new Vector2D(Astart, Aend), new Vector2D(Bstart, Bend));
        }

        /// <summary>
        /// Метод, возвращающий точку пересечения двух прямых, каждая из которых проходит через заданную точку и
        /// параллельна данному вектору
        /// </summary>
        /// <param name="Point1">Первая точка</param>
        /// <param name="Vector1">Вектор, которому параллельна первая прямая</param>
        /// <param name="Point2">Вторая точка</param>
        /// <param name="Vector2">Вектор, которому параллельна вторая прямая</param>
        /// <returns>Пересекающаяся точка</returns>
        public Pointf FindInterSectionPoint(Pointf Point1, Vector2D Vector1, Pointf Point2, Vector2D Vector2)
        {
            // Solves for the point Point2 + t·Vector2 that lies on the line through Point1 along
            // Vector1: t = cross(Vector1, Point1 − Point2) / cross(Vector1, Vector2). Example:
            // Point1 (0,0), Vector1 (1,0), Point2 (2,5), Vector2 (0,1) give t = −5 and the point
            // (2,0). Parallel vectors divide by zero, giving infinity or NaN rather than an
            // exception.
            Pointf PPRESULT = new Pointf();
            float a = Point1.x;
            float b = Vector1.x;
            float c = Point2.x;
            float d = Vector2.x;

            float aa = Point1.y;
            float cc = Vector1.y;
            float ee = Point2.y;
            float ff = Vector2.y;

            float pqr = (Math.Abs(cc) > Math.Abs(b)) ? (cc * a - b * aa - cc * c + b * ee) / (d * cc - b * ff)
                                                     : (b * aa - a * cc - ee * b + cc * c) / (b * ff - cc * d);

            PPRESULT.x = c + pqr * d;
            PPRESULT.y = ee + pqr * ff;
            return PPRESULT;

        }

        /// <summary>
        /// Метод, возвращающий новую ограничивающую рамку, которая меньше/равна предудущей
        /// </summary>
        /// <param name="ClockwiseConvexHull">Набор точек, из которых состоит выпуклая фигура</param>
        /// <returns>Новую ограничивающую рамку</returns>
        public BoundingRectangle GetNextBoundingRectangle(Pointf[] ClockwiseConvexHull)
        {
            // Each extreme point's outgoing hull edge is compared with one side of the current
            // rectangle: min y with D→C, min x with C→A, max y with A→B, max x with B→D. The
            // smallest of the four angles is how far the calipers turn this step.
            int n = ClockwiseConvexHull.Length;

            Pointf T0 = ClockwiseConvexHull[ExtremePointIndex[0]].Clone();
            Pointf T1 = ClockwiseConvexHull[ExtremePointIndex[1]].Clone();
            Pointf T2 = ClockwiseConvexHull[ExtremePointIndex[2]].Clone();
            Pointf T3 = ClockwiseConvexHull[ExtremePointIndex[3]].Clone();

            // Indices wrap with % n. A hull that repeats its first point at the end makes one of
            // these edges zero length; GetMinimumBoundingRectangle removes such repeats first.
            Pointf T0_I = ClockwiseConvexHull[(ExtremePointIndex[0] + 1) % n].Clone();
            Pointf T1_I = ClockwiseConvexHull[(ExtremePointIndex[1] + 1) % n].Clone();
            Pointf T2_I = ClockwiseConvexHull[(ExtremePointIndex[2] + 1) % n].Clone();
            Pointf T3_I = ClockwiseConvexHull[(ExtremePointIndex[3] + 1) % n].Clone();

            float[] Edge0Edge1 = new float[4];
            Edge0Edge1[0] = AngleBetweenTwoVectors(T0, T0_I, CurrentBoundingRectangle.D, CurrentBoundingRectangle.C);
            Edge0Edge1[1] = AngleBetweenTwoVectors(T1, T1_I, CurrentBoundingRectangle.C, CurrentBoundingRectangle.A);
            Edge0Edge1[2] = AngleBetweenTwoVectors(T2, T2_I, CurrentBoundingRectangle.A, CurrentBoundingRectangle.B);
            Edge0Edge1[3] = AngleBetweenTwoVectors(T3, T3_I, CurrentBoundingRectangle.B, CurrentBoundingRectangle.D);

            float MinAngle = Edge0Edge1[0];
            if (MinAngle > Edge0Edge1[1])
                MinAngle = Edge0Edge1[1];
            if (MinAngle > Edge0Edge1[2])
                MinAngle = Edge0Edge1[2];
            if (MinAngle > Edge0Edge1[3])
                MinAngle = Edge0Edge1[3];

            // GetMinimumBoundingRectangle stops on this running total.
            TraversedAngle += MinAngle;

            Vector2D[] EdgesRotations = new Vector2D[4];

            for (int i = 0; i < 4; i++)
            {
                int TempIndex = (ExtremePointIndex[i] + 1) % n;
                // An edge already lying on its side (exact float 0) only advances its index;
                // nothing rotates, and the unchanged current rectangle is returned below.
                if (MinAngle == 0)
                {
                    if (Edge0Edge1[i] == 0)
                        ExtremePointIndex[i] = TempIndex;
                    continue;
                }

                // The edge that sets the minimum becomes the new side direction, and its extreme
                // point moves to the edge's far end.
                if (Edge0Edge1[i] - MinAngle == 0)
                {
                    EdgesRotations[i] = new Vector2D(ClockwiseConvexHull[ExtremePointIndex[i]], ClockwiseConvexHull[TempIndex]);
                    ExtremePointIndex[i] = TempIndex;
                    continue;
                }

                // Other sides keep their extreme point and take the direction of their outgoing
                // edge turned by the leftover angle with the standard rotation matrix. Example:
                // edge (1,0) and leftover π/2 give about (0,1).
                Pointf rotated = new Pointf();
                double difference = Edge0Edge1[i] - MinAngle;
                double dX = Convert.ToDouble(ClockwiseConvexHull[TempIndex].x) - Convert.ToDouble(ClockwiseConvexHull[ExtremePointIndex[i]].x);
                double dY = Convert.ToDouble(ClockwiseConvexHull[TempIndex].y) - Convert.ToDouble(ClockwiseConvexHull[ExtremePointIndex[i]].y);

                rotated.x = (float)(Math.Cos(difference) * dX - Math.Sin(difference) * dY);
                rotated.y = (float)(Math.Sin(difference) * dX + Math.Cos(difference) * dY);
                EdgesRotations[i] = new Vector2D(new Pointf(0, 0), rotated);
            }

            if (MinAngle == 0)
                return CurrentBoundingRectangle;

            BoundingRectangle NewRectangle = new BoundingRectangle();

            // Each corner is where two neighbouring side lines cross: A from min x and max y, B
            // from max y and max x, C from min y and min x, D from max x and min y.
            NewRectangle.A = FindInterSectionPoint(ClockwiseConvexHull[ExtremePointIndex[1]], EdgesRotations[1], ClockwiseConvexHull[ExtremePointIndex[2]], EdgesRotations[2]);
            NewRectangle.B = FindInterSectionPoint(ClockwiseConvexHull[ExtremePointIndex[2]], EdgesRotations[2], ClockwiseConvexHull[ExtremePointIndex[3]], EdgesRotations[3]);
            NewRectangle.C = FindInterSectionPoint(ClockwiseConvexHull[ExtremePointIndex[0]], EdgesRotations[0], ClockwiseConvexHull[ExtremePointIndex[1]], EdgesRotations[1]);
            NewRectangle.D = FindInterSectionPoint(ClockwiseConvexHull[ExtremePointIndex[3]], EdgesRotations[3], ClockwiseConvexHull[ExtremePointIndex[0]], EdgesRotations[0]);

            // RotationAngle is left for the caller to set.
            NewRectangle.SetArea();

            return NewRectangle;
        }

        /// <summary>
        /// Метод, снабжающий массив ExtremePointIndex первоначальными данными и устанавливающий начальные параметры
        /// MinimumBoundingRectangle.
        /// </summary>
        /// <param name="ClockwiseConvexHull">Набор точек выпуклой фигуры</param>
        /// <returns>Возвращает прямоугольник, с первоначальными параметрами</returns>
        public BoundingRectangle GetInitialRectangle(Pointf[] ClockwiseConvexHull)
        {
            // Overwrites MinimumBoundingRectangle in place and returns that same object, not a
            // copy.
            FindInitialExtremePoints(ClockwiseConvexHull);

            Pointf MinYP = ClockwiseConvexHull[ExtremePointIndex[0]].Clone();
            Pointf MinXP = ClockwiseConvexHull[ExtremePointIndex[1]].Clone();
            Pointf MaxYP = ClockwiseConvexHull[ExtremePointIndex[2]].Clone();
            Pointf MaxXP = ClockwiseConvexHull[ExtremePointIndex[3]].Clone();

            MinimumBoundingRectangle.SetRectangleFromInitialExtremePoints(MaxXP, MaxYP, MinXP, MinYP);
            MinimumBoundingRectangle.SetArea();

            return MinimumBoundingRectangle;
        }

        /// <summary>
        /// Перебирает все ограничивающие рамки и выдает наиболее подходящую минимальную
        /// </summary>
        /// <param name="ClockwiseConvexHull">Набор точек выпуклой фигуры, вершин ограничивающей рамки</param>
        /// <returns>Возвращает минимальную ограничивающую рамку</returns>
        public BoundingRectangle GetMinimumBoundingRectangle(Pointf[] ClockwiseConvexHull)
        {
            // Points are keyed by their default text form "x|y"; the first point with each key is
            // kept, in order.
            System.Collections.Specialized.StringDictionary Points = new System.Collections.Specialized.StringDictionary();

            Pointf[] NewPoints = new Pointf[ClockwiseConvexHull.Length];

            int Counter = 0;
            bool ArrayChange = false;
            for (int i = 0; i < ClockwiseConvexHull.Length; i++)
            {
                string PointAsString = ClockwiseConvexHull[i].x.ToString() + "|" + ClockwiseConvexHull[i].y.ToString();
                if (Points.ContainsKey(PointAsString))
                    ArrayChange = true;
                else
                {
                    Points.Add(PointAsString, PointAsString);
                    NewPoints[Counter] = ClockwiseConvexHull[i];
                    Counter++;
                }
            }
            // A shorter array is built only when a repeat was found; otherwise the caller's array
            // is used as given.
            if (ArrayChange)
            {
                ClockwiseConvexHull = new Pointf[Counter];
                for (int i = 0; i < Counter; i++)
                {
                    ClockwiseConvexHull[i] = NewPoints[i];
                }
            }

            FindInitialExtremePoints(ClockwiseConvexHull);

            // At least one point is required; an empty hull fails on this index.
            Pointf MinYP = ClockwiseConvexHull[ExtremePointIndex[0]].Clone();
            Pointf MinXP = ClockwiseConvexHull[ExtremePointIndex[1]].Clone();
            Pointf MaxYP = ClockwiseConvexHull[ExtremePointIndex[2]].Clone();
            Pointf MaxXP = ClockwiseConvexHull[ExtremePointIndex[3]].Clone();

            MinimumBoundingRectangle.SetRectangleFromInitialExtremePoints(MaxXP, MaxYP, MinXP, MinYP);
            MinimumBoundingRectangle.SetArea();

            // FirstRect keeps the axis-aligned start; its OriginalRectangle is put back on the
            // result at the end.
            BoundingRectangle FirstRect = MinimumBoundingRectangle.Clone();

            CurrentBoundingRectangle = MinimumBoundingRectangle.Clone();
            TraversedAngle = 0;

            // Every step adds its smallest edge angle; a zero-angle step only advances indices.
            while (TraversedAngle < 3.1416926535897933)
            {
                CurrentBoundingRectangle = GetNextBoundingRectangle(ClockwiseConvexHull).Clone();
                // Total rotation, in radians, from the axis-aligned start.
                CurrentBoundingRectangle.RotationAngle = TraversedAngle;

                // Strict comparison: on equal areas the earlier rectangle, starting with the
                // axis-aligned one, is kept.
                if (MinimumBoundingRectangle.Area > CurrentBoundingRectangle.Area)
                    MinimumBoundingRectangle = CurrentBoundingRectangle.Clone();
            }

            // Set first because the next call leaves this value unchanged when a checked corner is
            // NaN.
            MinimumBoundingRectangle.OriginalRectangle = FirstRect.OriginalRectangle;
            MinimumBoundingRectangle.SetOriginalRectangleFromCurrentRectangle();

            return MinimumBoundingRectangle;
        }
    }
}
