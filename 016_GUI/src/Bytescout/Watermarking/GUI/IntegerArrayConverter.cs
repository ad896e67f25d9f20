/*
 * Turns int arrays into semicolon-separated text and back for the int[] settings Config keeps in
 * the registry; for example {3, 10, 42} becomes "3;10;42". Strings and int arrays are handled
 * here, and other cases go to the base TypeConverter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;

namespace Bytescout.Watermarking.GUI
{
	public class IntegerArrayConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			string s;
			if ((s = value as string) != null)
			{
				// Empty pieces are skipped, so "" gives an empty array and "1;;2;" gives {1, 2}. A
				// non-numeric piece makes int.Parse throw, which Config.Get catches.
				string[] v = ((string) value).Split(';');
				List<int> l = new List<int>();
				foreach (string s2 in v)
					if (!string.IsNullOrEmpty(s2))
						l.Add(int.Parse(s2));
				return l.ToArray();
			}

			return base.ConvertFrom(context, culture, value);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof (string) && value is int[])
			{
				StringBuilder sb = new StringBuilder();
				foreach (int v in (int[])value)
				{
					// The separator goes before every element but the first, so there is no
					// trailing semicolon.
					if (sb.Length > 0)
						sb.Append(';');
					sb.Append(v.ToString());
				}
				return sb.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
