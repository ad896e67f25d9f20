using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
//
//
// Miscellaneous text and array helper methods.
//
//
internal class TextUtils
{
    #region -- Public Utility begin region --

	#region -- IsInRange() method --

	/// <summary>
	/// Returns true if index is valid for collection
	/// </summary>
	/// <param name="collection">Collection to be tested.</param>
	/// <param name="index">Zero based index.</param>
	/// <returns>true if given index within range of given <see cref="IList"/> collection; otherwise, false</returns>
	/// <exception cref="ArgumentException"><paramref name="collection"/> is <see langword="null"/>.</exception>
	public static bool IsInRange(IList collection, int index)
    {
        if (collection == null)
            throw new ArgumentException(@"Collection must not be null", nameof(collection));
        if (index < 0 || index > collection.Count - 1)
            return false;
        return true;
    }
	#endregion -- IsInRange() method --


	#region -- Swap() method --

	/// <summary>
	/// Swaps two integer values
	/// </summary>
	/// <param name="a">First integer value</param>
	/// <param name="b">Second integer value</param>
	internal static void Swap(ref int a, ref int b)
    {
        int newA = a ^ b;
        a  = newA;
        b ^= a;
        a ^= b;
    }
	#endregion -- Swap() method --


	#region -- ParseIndexList() --

	/// <summary>
	/// Converts properly formatted string of page numbers (1-1, 1-2, etc. with zero based page count) to an array of zero based page numbers.
	/// </summary>
	/// <param name="s">String to be converted in a format of comma-separated numbers or ranges of numbers. Ie: "1-3, 4-6, 8". Each page number is zero based.</param>
	/// <param name="pageCount">Total number of pages in a document.</param>
	/// <returns>Returns an array of zero based page numbers.</returns>
	/// <exception cref="ArgumentException">Some of ranges set in 'ranges' parameter have invalid bounds or brackets inside paranthesises.</exception>
	internal static int[] ParseIndexList(string s, int pageCount)
    {
        s = s != null ? s.Trim() : null;
        if (string.IsNullOrEmpty(s)) s = string.Empty;
        List<int> pageNumbers = new List<int>();
        string[] ranges = s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        for (int current = 0; current < ranges.Length; ++current) {
            string cur = ranges[current];
            string[] bounds = cur.Split(new char[] { '-' }, StringSplitOptions.None);
            int start = ParseIndex(bounds[0], pageCount);
            int end = bounds.Length > 1 ? (!string.IsNullOrEmpty(bounds[1]) ? ParseIndex(bounds[1], pageCount) : pageCount - 1) : start;
            if (start > end) Swap(ref start, ref end);
            if (start < 0 || end >= pageCount)
                throw new ArgumentException("Some of ranges set in 'ranges' parameter have invalid bounds or brackets inside paranthesises.");
            for (int pageIndex = start; pageIndex <= end; ++pageIndex) {
                pageNumbers.Add(pageIndex);
            }
        }
        return pageNumbers.ToArray();
    }

    /// <summary>
    /// Converts strings into a signed integer value. If negative - so it would be a last index values.
    /// </summary>
    /// <param name="s">String to be converted</param>
    /// <param name="pageCount">Total number of pages or items in a document or collection respectively.</param>
    /// <returns>Returns an integer value of converted string.</returns>
    /// <exception cref="ArgumentException">String has an unsupported value.</exception>
    internal static int ParseIndex(string s, int pageCount)
    {
        string trim = s.Trim();
        if (trim == @"last")
            throw new ArgumentException(@"Page or item index is out of bounds");
        bool fromEnd = trim.StartsWith(@"-", StringComparison.Ordinal);
        if (fromEnd) trim = trim.Substring(1);
        int value;
        if(int.TryParse(trim, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) == false) {
            float flValue;
            if(float.TryParse(trim, NumberStyles.Float, CultureInfo.InvariantCulture, out flValue))
                              value = (int)flValue;
        }
        return fromEnd ? pageCount - value - 1 : value;
    }
	#endregion -- ParseIndexList() method --

	#region -- NormalizeText() method --

	/// <summary>
	/// Replaces space separators with spaces, line separators with new lines and dashes (the minus sign too) with hyphens.
	/// </summary>
	/// <param name="str">String to be normalized.</param>
	/// <returns>A new string with replaced characters.</returns>
	internal static string NormalizeText(string str)
    {
        if (string.IsNullOrEmpty(str))
            return str;
        StringBuilder sb = new StringBuilder();
        for (int current = 0; current < str.Length; ++current) {
            char curChr = str[current];
            if (char.IsWhiteSpace(curChr) || char.IsPunctuation(curChr)) {
                UnicodeCategory unicodeCat = char.GetUnicodeCategory(curChr);
                if (unicodeCat == UnicodeCategory.SpaceSeparator)
                    sb.Append(' ');
                else if (unicodeCat == UnicodeCategory.LineSeparator)
                    sb.Append(Environment.NewLine);
                else if (unicodeCat == UnicodeCategory.DashPunctuation)
                    sb.Append('-');
                else
                    sb.Append(curChr);
            }
            else if (curChr == '\u2212') // minus sign unicode converted to generic unicode character
                sb.Append('-');
            else
                sb.Append(curChr);
        }
        return sb.ToString();
    }
	#endregion -- NormalizeText() method --

	#region -- ReplaceSymbols() method --

	/// <summary>
	/// Converts all special xml unicode entities in a given string into an authentic unicode characters.
	/// </summary>
	/// <param name="str">String to replace unicode entities.</param>
	/// <returns>A new string with replaced unicode entities with it characters.</returns>
	internal static string ReplaceSymbols(string str)
    {
        StringBuilder sb = new StringBuilder(str);
        sb.Replace(@"&apos;", @"'");
        sb.Replace(@"&amp;", @"&");
        sb.Replace(@"&gt;", @">");
        sb.Replace(@"&lt;", @"<");
        sb.Replace(@"&quot;", @"""");
        return sb.ToString();
    }
    #endregion -- ReplaceSymbols() method --

	#region -- ToByteArray() method --

	/// <summary>
	/// Converts object to a byte array. If object is not an array or is an empty array, exception will be thrown.
	/// </summary>
	/// <param name="obj">Array to be converted.</param>
	/// <returns>An array of converted object as a byte array.</returns>
	/// <exception cref="Exception">Object is not an array or the array is empty.</exception>
	internal static byte[] ToByteArray(object obj)
    {
        if (obj is Array arr) {
            if (arr.Length > 0) {
                byte[] result = new byte[arr.Length];
                for (int i = 0; i < arr.Length; i++)
                    result[i] = Convert.ToByte(arr.GetValue(i));
                return result;
            }
            throw new Exception(@"Object is not an array");
        }
        throw new Exception(@"Object is not a byte array. Some element's type was not valid for byte array conversion.");
    }
	#endregion -- ToByteArray() method --

	#region -- ToObjectArray() method --

	/// <summary>
	/// Converts byte array into an array of objects that are now refer to each byte as boxed object.
	/// </summary>
	/// <param name="data">An array of bytes to be converted to an array of objects.</param>
	/// <returns>An array of boxed bytes.</returns>
	internal static object ToObjectArray(byte[] data)
    {
        object[] result = new object[data.Length];
        Array.Copy(data, result, data.Length);
        return result;
    }
	#endregion -- ToObjectArray() method --
	#endregion -- Public Utility end region --

    internal static class RandomFactory
    {
        public static Random CreateRandom()
        {
            return new Random(Interlocked.Increment(ref _seed));
        }

        private static int _seed = Environment.TickCount;
    }
}
