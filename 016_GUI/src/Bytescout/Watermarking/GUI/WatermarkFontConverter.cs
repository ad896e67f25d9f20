/*
 * Converts a WatermarkFont to and from one string of four semicolon-separated fields, in the order
 * name, style, size type and size. ConvertTo joins the ToString results of each field. ConvertFrom
 * splits on ';' and parses each field back by position. Any other source or target type is passed
 * to the base TypeConverter.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using Bytescout.Watermarking.GUI.Properties;
using Bytescout.Watermarking;

namespace Bytescout.Watermarking.GUI
{
    /// <summary>
    /// Converter of the Watermark Font to String and back.
    /// </summary>
    public class WatermarkFontConverter : TypeConverter
    {
        #region WatermarkFontConverter Members

        /// <summary>
        /// Returns whether string can be converted to Watermark Font.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only strings are accepted as input. Every other type is left to the base class.
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Converts specified string to Watermark Font.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                string sValue = ((string)value);
                string[] sValues = sValue.Split(';');
                // Exactly four fields are required. A font name containing ';' produces extra
                // fields, and the method then returns null.
                if (sValues != null && sValues.Length == 4)
                {
                    WatermarkFont res = new WatermarkFont();
                    res.Name = sValues[0];
                    // Enum.Parse throws on an unknown name. It accepts the comma-joined flags that
                    // ToString writes, such as "Bold, Italic".
                    res.Style = (FontStyle)Enum.Parse(typeof(FontStyle), sValues[1]);
                    res.SizeType = (FontSizeType)Enum.Parse(typeof(FontSizeType), sValues[2]);
                    // float.Parse uses the current thread culture, not the culture argument.
                    // Size.ToString in ConvertTo does the same, so a value like 12.5 round-trips
                    // only under one culture.
                    res.Size = float.Parse(sValues[3]);

                    return res;
                }
                else
                {

                    // A wrong field count gives null rather than an exception.
                    return null;
                }
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only a WatermarkFont converted to string is handled here. Any other pair goes to the
            // base class.
            if (destinationType == typeof(string) && value is WatermarkFont)
            {
                WatermarkFont color = (WatermarkFont)value;

                StringBuilder sb = new StringBuilder();
                // Field order must match the indices 0 to 3 that ConvertFrom reads. For example,
                // Arial, Bold and size 12 produce "Arial;Bold;<size type>;12".
                sb.Append(color.Name).Append(";").Append(color.Style.ToString()).Append(";").Append(color.SizeType.ToString()).Append(";").Append(color.Size.ToString());
                return sb.ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        #endregion
    }
}
