namespace Bytescout.BarCodeReader.Internal.Barcelona.Datamatrix
{
    /// <summary>
    /// Реализация алгоритма Chain Hull
    /// </summary>
    public class ChainHullAlgorithm
    {
        /// <summary>
        /// Конструктор объекта ChainHullAlgorithm
        /// </summary>
        public ChainHullAlgorithm()
        {
        }

        /// <summary>
        /// Метод, возвращающий положительное значение, если точка P2 находится с левой стороны относительно прямой P0P1,
        /// отрицательное значение, если точка P2 находится с правой стороны относительно прямой P0P1,
        /// в случае, если все 3 точки лежат на одной прямой, то будет возвращен 0
        /// </summary>
        /// <param name="P0">Первая точка</param>
        /// <param name="P1">Вторая точка</param>
        /// <param name="P2">Проверяемая точка</param>
        /// <returns>
        /// Возвращает отрицательное значение, если точка P2 находится справа от прямой, образованной P0P1, положительное, если слева, 0 если прямые
        /// </returns>
        public float isLeft(Pointf P0, Pointf P1, Pointf P2)
        {
            // Cross product of P0→P1 and P0→P2, which is twice the signed triangle area. Example:
            // P0 (0,0), P1 (1,0), P2 (0,1) gives 1·1 − 0·0 = 1.
            return ((P1.x - P0.x) * (P2.y - P0.y) - (P2.x - P0.x) * (P1.y - P0.y));
        }

        /// <summary>
        /// Метод, реализующий алгоритм Chain Hull (монотонная цепочка). Первая точка оболочки
        /// повторяется в конце результата.
        /// </summary>
        /// <param name="P">точки, из которых необходимо образовать выпуклую фигуру; массив должен быть отсортирован по возрастанию</param>
        /// <param name="n">количество точек в массиве Р</param>
        /// <param name="H">В результате выполнения метода, данный массив будет содержать вершины выпуклой фигуры(конечная фигура)</param>
        /// <returns>Количество точек, на которые указывает H</returns>
        public int chainHull_2D(Pointf[] P, int n, Pointf[] H)
        {
            // Requires n ≥ 1 and P[0..n-1] sorted by x then y, as Pointf.CompareTo orders them. H
            // needs room for n + 1 points because the start point is repeated at the end.
            int bot = 0;
            int top = (-1);			// индексы таблицы
            int i;				// текущий индекс исходной таблицы
            int minmin = 0, minmax;
            int maxmin, maxmax;
            float xmin = P[0].x;
            int j;

            // Points sharing the smallest x come first and rise in y, so minmin is their lowest
            // point and minmax their highest.
            for (j = 1; j < n; j++)
            {
                if (P[j].x != xmin)
                {
                    break;
                }
            }

            minmax = j - 1;
            // Returns (min, max, min), or just (min, min) when all points coincide, so callers
            // still get a closed chain.
            if (minmax == n - 1)           // ситуация, когда все точки лежат на вертикальной линии
            {
                H[top = top + 1] = P[minmin];
                if (P[minmax].y != P[minmin].y) // добавляем минимальную и максимальную точки
                    H[top = top + 1] = P[minmax];
                H[top = top + 1] = P[minmin];
                return top + 1;
            }

            // Get the indices of points with max x-coord and min|max y-coord
            maxmax = n - 1;
            // Same on the right: maxmin is the lowest and maxmax the highest point with the
            // largest x.
            float P_maxx = P[n - 1].x;
            for (j = n - 2; j >= 0; j--)
                if (P[j].x != P_maxx)
                    break;
            maxmin = j + 1;

            // Compute the lower hull on the stack H
            H[top = top + 1] = P[minmin];      // push minmin point onto stack
            i = minmax;
            while (++i <= maxmin)
            {
                // the lower line joins P[minmin] with P[maxmin]
                if (isLeft(P[minmin], P[maxmin], P[i]) >= 0 && i < maxmin)
                    continue;          // ignore P[i] above or on the lower line

                // Pops unless the turn is strictly left, so collinear points never stay on the
                // hull.
                while (top > 0)        // there are at least 2 points on the stack
                {
                    // test if P[i] is left of the line at the stack top
                    if (isLeft(H[top - 1], H[top], P[i]) > 0)
                        break;         // P[i] is a new hull vertex
                    else
                        top--;         // pop top point off stack
                }
                H[top = top + 1] = P[i];        // push P[i] onto stack
            }

            if (maxmax != maxmin)      // if distinct xmax points
                H[top = top + 1] = P[maxmax];  // push maxmax point onto stack

            // Next, compute the upper hull on the stack H above the bottom hull
            bot = top;                  // the bottom point of the upper hull stack
            i = maxmin;
            while (--i >= minmax)
            {
                // the upper line joins P[maxmax] with P[minmax]
                if (isLeft(P[maxmax], P[minmax], P[i]) >= 0 && i > minmax)
                    continue;          // ignore P[i] below or on the upper line

                while (top > bot)      // at least 2 points on the upper stack
                {
                    // test if P[i] is left of the line at the stack top
                    if (isLeft(H[top - 1], H[top], P[i]) > 0)
                        break;         // P[i] is a new hull vertex
                    else
                        top--;         // pop top point off stack
                }
                H[top = top + 1] = P[i];        // push P[i] onto stack
            }
            // Closes the chain; the returned count includes this repeated first point. With y
            // growing upward the order is counter-clockwise.
            if (minmax != minmin)
                H[top = top + 1] = P[minmin];  // push joining endpoint onto stack

            return top + 1;
        }
    }
}
