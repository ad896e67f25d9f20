using System.ComponentModel;
using System.Globalization;

namespace Bytescout.SwfToVideoScout
{
	/// <summary>
	/// Text form of setting values for profiles, through each type's TypeConverter with the
	/// invariant culture, so the two methods round-trip.
	/// </summary>
	public static class Utils
	{
		public static string ToStr(object o)
		{
			if (o == null) return "";
			return TypeDescriptor.GetConverter(o).ConvertToString(null, CultureInfo.InvariantCulture, o);
		}

		public static T FromStr<T>(string value)
		{
			return (T) TypeDescriptor.GetConverter(typeof (T)).ConvertFromString(null, CultureInfo.InvariantCulture, value);
		}
	}
}
