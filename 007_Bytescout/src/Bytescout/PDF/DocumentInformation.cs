using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	/// <summary>
	/// The document information dictionary: title, author, subject, keywords, creator, producer,
	/// dates and custom properties.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class DocumentInformation
	{
		private static readonly string[] standardKeys = { "Title", "Author", "Subject", "Keywords", "Creator", "Producer", "CreationDate", "ModDate", "Trapped" };

		private readonly PdfDictionary2 dictionary;

		internal DocumentInformation(PdfDictionary2 dictionary)
		{
			this.dictionary = dictionary;
		}

		public string Title { get { return Get("Title"); } set { Set("Title", value); } }

		public string Author { get { return Get("Author"); } set { Set("Author", value); } }

		public string Subject { get { return Get("Subject"); } set { Set("Subject", value); } }

		public string Keywords { get { return Get("Keywords"); } set { Set("Keywords", value); } }

		public string Creator { get { return Get("Creator"); } set { Set("Creator", value); } }

		public string Producer { get { return Get("Producer"); } set { Set("Producer", value); } }

		/// <summary>
		/// Gets the creation date in ISO 8601 form ("" when the document has none).
		/// </summary>
		public string CreationDateISO => ToIso(Get("CreationDate"));

		/// <summary>
		/// Gets the modification date in ISO 8601 form ("" when the document has none).
		/// </summary>
		public string ModificationDateISO => ToIso(Get("ModDate"));

		/// <summary>
		/// Gets the entries other than the standard ones, as name and text.
		/// </summary>
		public List<KeyValuePair<string, string>> CustomProperties
		{
			get
			{
				List<KeyValuePair<string, string>> properties = new List<KeyValuePair<string, string>>();
				foreach (string key in dictionary.GetKeys())
				{
					if (Array.IndexOf(standardKeys, key.TrimStart('/')) >= 0)
						continue;
					PdfString value = dictionary[key] as PdfString;
					properties.Add(new KeyValuePair<string, string>(key, value == null ? (dictionary[key] == null ? "" : dictionary[key].ToString()) : value.GetText()));
				}
				return properties;
			}
		}

		private string Get(string key)
		{
			PdfString value = dictionary[key] as PdfString;
			return value == null ? "" : value.GetText();
		}

		private void Set(string key, string value)
		{
			if (value == null)
				dictionary.Remove(key);
			else
				dictionary.Set(key, new PdfString(value));
		}

		/// <summary>
		/// A PDF date (D:YYYYMMDDHHmmSS with an optional zone) in ISO 8601 form.
		/// </summary>
		private static string ToIso(string date)
		{
			if (date.StartsWith("D:"))
				date = date.Substring(2);
			if (date.Length < 4)
				return "";
			string digits = date.Length >= 14 ? date.Substring(0, 14) : date.PadRight(14, '0');
			DateTime value;
			if (!DateTime.TryParseExact(digits, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
				return "";
			return value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
		}
	}
}
