using System;

namespace Bytescout.Watermarking
{
    internal class Fraction
    {
        private const string delimiter = ":";

		/// <summary>
		/// Нумератор
		/// </summary>
        private int num;

		/// <summary>
		/// Знаменатель
		/// </summary>
        private int denom;

		/// <summary>
		/// Создает дробь (a/b), при этом обрабатывая ее, т.е. приводя к минимуму
		/// </summary>
		/// <param name="a">нумератор</param>
		/// <param name="b">знаменатель</param>
        public Fraction(int a, int b)
        {
            this.num = a;
            this.denom = b;
            this.ProcessFraction(ref this.num, ref this.denom);
        }

        public Fraction(uint a, uint b)
        {
            this.num = Convert.ToInt32(a);
            this.denom = Convert.ToInt32(b);
            this.ProcessFraction(ref this.num, ref this.denom);
        }

		/// <summary>
		/// Создает "zero" дробь
		/// </summary>
        public Fraction()
        {
            this.num = this.denom = 0;
        }

		/// <summary>
		/// Строковое представление дроби
		/// </summary>
		/// <returns>a:b</returns>
        public string Format(string s)
        {
            string d = s == null ? Fraction.delimiter : s;
            return this.num.ToString() + d + this.denom.ToString();
        }

		/// <summary>
		/// Значение дроби в формате с двойной точностью
		/// </summary>
		/// <returns>Результат a/b</returns>
        public double Evaluate()
        {
            if (this.denom == 0) return 0;
            return Math.Round((Convert.ToDouble(this.num) / Convert.ToDouble(this.denom)), 2);
        }

		/// <summary>
		/// Сокращает входные значения a и b к минимуму
		/// </summary>
		/// <param name="a">первое значение дроби</param>
		/// <param name="b">второе значение дроби</param>
        private void ProcessFraction(ref int a, ref int b)
        {
			//Если a или b = 0, то нечего обрабатывать
            if (a == 0 || b == 0) return;

			//Получаем НОД
            int gcd = this.GCD(a, b);
			
			//делим на НОД = получаем дробь, приведенную к минимуму
            a = a / gcd;
            b = b / gcd;

       }

		/// <summary>
		/// Получает НОД
		/// </summary>
		/// <param name="a">первое значение</param>
		/// <param name="b">второе значение</param>
		/// <returns>НОД</returns>
        private int GCD(int a, int b)
        {
            if (b == 0)
                return a;
            else
                return this.GCD(b, a % b);        
        }
    }
}
