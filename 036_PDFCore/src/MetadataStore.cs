/*
 * Exposes the entries of one EncryptionDictionary as typed document information properties. Text
 * getters return an empty string for any entry that is not a BinaryValue, and setters store a new
 * BinaryValue, turning null into an empty string. The date properties go through DateFormat and
 * fall back to DateTime.MinValue or an empty string when the entry is absent. CustomProperties
 * lists every key outside a fixed exclusion set. GetStore returns the wrapped dictionary itself,
 * so it reflects every change made through these properties.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
///	Reads and writes the document information entries.
/// </summary>
internal class MetadataStore
{
	/// <summary>
	/// Shared by every property and readonly, so it is the same instance for the object's whole
	/// life.
	/// </summary>
	private readonly EncryptionDictionary _dictionary;

	public string Title
	{
		get
		{
			BinaryValue value = _dictionary["Title"] as BinaryValue;

			return value != null ? value.GetText() : "";
		}
		set { _dictionary.SetItem("Title", new BinaryValue(value ?? "", false)); }
	}
	public string Subject
	{
		get
		{
			BinaryValue value = _dictionary["Subject"] as BinaryValue;

			return value != null ? value.GetText() : "";
		}
		set { _dictionary.SetItem("Subject", new BinaryValue(value ?? "", false)); }
	}
	public string Keywords
	{
		get
		{
			BinaryValue value = _dictionary["Keywords"] as BinaryValue;

			return value != null ? value.GetText() : "";
		}
		set { _dictionary.SetItem("Keywords", new BinaryValue(value ?? "", false)); }
	}
	public string Creator
	{
		get
		{
			BinaryValue value = _dictionary["Creator"] as BinaryValue;

			return value != null ? value.GetText() : "";
		}
		set { _dictionary.SetItem("Creator", new BinaryValue(value ?? "", false)); }
	}
	public string Producer
	{
		get
		{
			BinaryValue value = _dictionary["Producer"] as BinaryValue;

			return value != null ? value.GetText() : "";
		}
		set { _dictionary.SetItem("Producer", new BinaryValue(value ?? "", false)); }
	}
	public string Author
	{
		get
		{
			BinaryValue value = _dictionary["Author"] as BinaryValue;

			return value != null ? value.GetText() : "";
		}
		set { _dictionary.SetItem("Author", new BinaryValue(value ?? "", false)); }
	}
	public DateTime CreationDate
	{
		get
		{
			BinaryValue value = _dictionary["CreationDate"] as BinaryValue;

			if (value != null)
			{
				// DateTime.MinValue stands for a missing or non-BinaryValue entry, so callers can
				// test for it.
				return DateFormat.ParseDate(value.GetText());
			}

			return DateTime.MinValue;
		}
		set
		{
			string text = DateFormat.FormatDate(value);
			// Dates are stored as the ASCII bytes of the formatted text, while the text properties
			// pass the string straight to BinaryValue.
			_dictionary.SetItem("CreationDate", new BinaryValue(Encoding.ASCII.GetBytes(text), false));
		}
	}
	public string CreationDateText
	{
		get
		{
			BinaryValue value = _dictionary["CreationDate"] as BinaryValue;

			if (value != null)
			{
				// The raw stored text goes straight to ToUtcText without becoming a DateTime;
				// BuildWidget reads this form rather than the DateTime one.
				return DateFormat.ToUtcText(value.GetText());
			}

			return string.Empty;
		}
	}
	public DateTime ModificationDate
	{
		get
		{
			BinaryValue value = _dictionary["ModDate"] as BinaryValue;

			if (value != null)
			{
				return DateFormat.ParseDate(value.GetText());
			}

			return DateTime.MinValue;
		}
		set
		{
			string text = DateFormat.FormatDate(value);
			_dictionary.SetItem("ModDate", new BinaryValue(Encoding.ASCII.GetBytes(text), false));
		}
	}
	public string ModificationDateText
	{
		get
		{
			BinaryValue value = _dictionary["ModDate"] as BinaryValue;

			if (value != null)
			{
				return DateFormat.ToUtcText(value.GetText());
			}

			return string.Empty;
		}
	}
	public Dictionary<string, string> CustomProperties
	{
		get
		{
			// A new dictionary is built on each read, so changes made to it are not written back.
			var properties = new Dictionary<string, string>();

			foreach (string key in _dictionary.GetKeys())
			{
				// Nine fixed keys from StringTable are skipped. Every other key is copied with its
				// text, or with an empty string when the entry is not a BinaryValue.
				if (key != StringTable.GetString("", 61129)
					&& key != StringTable.GetString("", 63342)
					&& key != StringTable.GetString("", 61604)
					&& key != StringTable.GetString("", 58665)
					&& key != StringTable.GetString("", 62450)
					&& key != StringTable.GetString("", 57532)
					&& key != StringTable.GetString("", 62420)
					&& key != StringTable.GetString("", 58342)
					&& key != StringTable.GetString("", 61493))
				{
					BinaryValue value = _dictionary[key] as BinaryValue;
					properties.Add(key, value?.GetText() ?? "");
				}
			}

			return properties;
		}
	}

	internal MetadataStore()
	{
		_dictionary = new EncryptionDictionary();
	}

	internal MetadataStore(EncryptionDictionary dictionary)
	{
		_dictionary = dictionary;
	}

	internal EncryptionDictionary GetStore()
	{
		return _dictionary;
	}

	internal void SetTitleAndSubject(string text)
	{
		// Writes the same text under two StringTable keys. Unlike the property setters, it does
		// not turn null into an empty string.
		_dictionary.SetItem(StringTable.GetString("", 62735), new BinaryValue(text, false));
		_dictionary.SetItem(StringTable.GetString("", 59418), new BinaryValue(text, false));
	}
}
