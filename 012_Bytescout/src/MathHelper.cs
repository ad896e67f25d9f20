using System;

internal class MathHelper
{
		#region CeilingDivide (деление с округлением вверх)

		/// <summary>
		/// Деление с округлением частного вверх
		/// </summary>
		/// <returns>Частное от деления, округленное вверх.</returns>
		/// <param name="a">Делимое.</param>
		/// <param name="b">Делитель, не равный 0.</param>
		public static int CeilingDivide(int a, int b)
		{
			return (int)Math.Ceiling(a / (double)b);
		}

		#endregion

		#region Truncate (отбрасывание дробной части)

		/// <summary>
		/// Отбрасывание дробной части числа
		/// </summary>
		/// <param name="a">Число.</param>
		/// <returns>Целая часть вещественного числа</returns>
		public static double Truncate(double a)
		{
			double i;
			if (a >= 0) i = Math.Floor(a);
			else i = -Math.Floor(-a);
			return i;
		}
		#endregion

		#region IsWhole (проверка, является ли вещественное число целым)

		/// <summary>Проверка, является ли вещественное число целым.</summary>
		/// <param name="val">Вещественное число, которое необходимо проверить.</param>
		/// <returns>Возвращаемое значение</returns>
		public static bool IsWhole(double val)
		{
			if (Math.Abs(val - (int)val) <= double.Epsilon)
				return true;
			else
				return false;
		}

		#endregion

		#region Gcd (получение наибольшего общего делителя)

		/// <summary>
		/// Получение наибольшего общего делителя
		/// </summary>
		/// <param name="a">Целое число.</param>
		/// <param name="b">Целое число.</param>
		/// <returns>Возвращаемое значение</returns>
		public static int Gcd(int a, int b)
		{
			int temp;
			while (b != 0)
			{
				temp = a % b;
				a = b;
				b = temp;
			}

			return a;
		}

		#endregion

        #region LongBitsToDouble

        /// <summary>Преобразование 8-байтового представления в Double</summary>
        /// <param name="D8">значение</param>
        /// <returns>Возвращаемое значение</returns>
        public static double LongBitsToDouble(Int64 D8)
        {
            if (D8 == 1L)
                return double.Epsilon;
            if (D8 == -2251799813685248L)
                return double.NaN;

            int sign;
            if (D8 >= 0)
                sign = 1;
            else
                sign = -1;
            UInt64 mantissa = (UInt64)Math.Abs(D8 & 0xFFFFFFFFFFFFF);
            UInt16 exponent = (UInt16)((UInt64)(D8 >> 52) & 0x7FF); // 2047

            // Zero and denormals (exponent 0) have no implicit leading 1.
            double fractionA = (exponent == 0 ? 0.0 : 1.0) + (mantissa / 4503599627370496.0);
            return sign * fractionA * Math.Pow(2, (exponent == 0 ? 1 : exponent) - 1023);
        }
        #endregion

}
