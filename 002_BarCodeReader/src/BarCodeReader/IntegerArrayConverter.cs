/*
 * Converts between int arrays and delimited strings so integer lists can be stored as text, which
 * RegistrySettings uses for int[] settings.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Generic;
using System.Text;

namespace BarCodeReader {
    public class IntegerArrayConverter : TypeConverter {
        /// <summary>
        /// ConvertFrom splits on ';', skips empty pieces and parses each with Int32.Parse, so
        /// "1;;2;" becomes {1, 2} and a non-number throws. ConvertTo joins the items with a
        /// string-table separator, and an empty array gives an empty string. Other types go to the
        /// base converter.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { if (sourceType == typeof(string)) return true; return base.CanConvertFrom(context, sourceType); } public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) { if (value is string) { string _value = (string)value; string[] split = _value.Split(';'); List<int> arr = new List<int>(); foreach (string item in split) if (!string.IsNullOrEmpty(item)) arr.Add(Int32.Parse(item)); return arr.ToArray(); } return base.ConvertFrom(context, culture, value); } public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) { if (destinationType == typeof(string)) return true; return base.CanConvertTo(context, destinationType); } public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) { if (destinationType == typeof(string)) { if (value is int[]) { StringBuilder sb = new StringBuilder(); int[] arr = (int[])value; foreach (int item in arr) { if (sb.Length > 0) sb.Append(StringTable.agf(19770)); sb.Append(item.ToString()); } return sb.ToString(); } } return base.ConvertTo(context, culture, value, destinationType); }
    }
}
