/*
 * Exposes named text and date entries of a single PdfDictionary as typed properties, reading each
 * entry as a PdfString and writing a fresh PdfString on set. Every key comes from
 * StringDecryptor.DecryptString at the moment of access, so no key is cached in the class. Text
 * getters fall back to an empty string and date getters to DateTime.MinValue when the entry is
 * absent or not a PdfString, so callers never get null from them. AllValues lists whatever entries
 * remain after nine keys are excluded, and GetStore hands the underlying dictionary to callers
 * that work with it directly.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class CookieHelper
{
    /// <summary>
    /// Backing dictionary for every property; it is created empty by the parameterless constructor
    /// or supplied by the caller, and is assigned only in the constructors.
    /// </summary>
    private readonly PdfDictionary store;

    internal CookieHelper()
    {
        this.store = new PdfDictionary();
    }

    public string PrimaryText
    {
        get
        {
            // The as cast yields null both when the key is absent and when the entry holds some
            // other object type, so either case ends in the empty-string return below.
            PdfString entry = (this.store[StringDecryptor.DecryptString("", 60484)] as PdfString);
            if (entry != null)
            {
                return entry.DecodeText();
            }
            return "";
        }
        set
        {
            // A null value is written as an empty PdfString rather than rejected or left unset.
            string text;
            if (value != null)
            {
                text = value;
            }
            else
            {
                text = "";
            }
            this.store.Set(StringDecryptor.DecryptString("", 58703), new PdfString(text, false));
        }
    }

    public string SecondaryText
    {
        get
        {
            PdfString entry = (this.store[StringDecryptor.DecryptString("", 61330)] as PdfString);
            if (entry != null)
            {
                return entry.DecodeText();
            }
            return "";
        }
        set
        {
            string text;
            if (value != null)
            {
                text = value;
            }
            else
            {
                text = "";
            }
            this.store.Set(StringDecryptor.DecryptString("", 59373), new PdfString(text, false));
        }
    }

    public string TertiaryText
    {
        get
        {
            PdfString entry = (this.store[StringDecryptor.DecryptString("", 63017)] as PdfString);
            if (entry != null)
            {
                return entry.DecodeText();
            }
            return "";
        }
        set
        {
            string text;
            if (value != null)
            {
                text = value;
            }
            else
            {
                text = "";
            }
            this.store.Set(StringDecryptor.DecryptString("", 62183), new PdfString(text, false));
        }
    }

    public string QuaternaryText
    {
        get
        {
            PdfString entry = (this.store[StringDecryptor.DecryptString("", 59603)] as PdfString);
            if (entry != null)
            {
                return entry.DecodeText();
            }
            return "";
        }
        set
        {
            string text;
            if (value != null)
            {
                text = value;
            }
            else
            {
                text = "";
            }
            this.store.Set(StringDecryptor.DecryptString("", 59238), new PdfString(text, false));
        }
    }

    public string QuinaryText
    {
        get
        {
            PdfString entry = (this.store[StringDecryptor.DecryptString("", 60130)] as PdfString);
            if (entry != null)
            {
                return entry.DecodeText();
            }
            return "";
        }
        set
        {
            string text;
            if (value != null)
            {
                text = value;
            }
            else
            {
                text = "";
            }
            this.store.Set(StringDecryptor.DecryptString("", 61716), new PdfString(text, false));
        }
    }

    public string SenaryText
    {
        get
        {
            PdfString entry = (this.store[StringDecryptor.DecryptString("", 62331)] as PdfString);
            if (entry != null)
            {
                return entry.DecodeText();
            }
            return "";
        }
        set
        {
            string text;
            if (value != null)
            {
                text = value;
            }
            else
            {
                text = "";
            }
            this.store.Set(StringDecryptor.DecryptString("", 61673), new PdfString(text, false));
        }
    }

    public DateTime LastVisitDate
    {
        get
        {
            // Only a PdfString entry is parsed, with its decoded text going through
            // TextHelpers.TryParseDate; a missing or non-string entry gives DateTime.MinValue,
            // which callers can test for as the no-date value.
            PdfString entry = (this.store[StringDecryptor.DecryptString("", 63689)] as PdfString);
            if (entry != null)
            {
                return TextHelpers.TryParseDate(entry.DecodeText());
            }
            return DateTime.MinValue;
        }
        set
        {
            // The date is stored as the ASCII bytes of the text from TextHelpers.FormatIso8601,
            // using the byte-array PdfString constructor rather than the string one the text
            // properties use.
            string text = TextHelpers.FormatIso8601(value);
            this.store.Set(StringDecryptor.DecryptString("", 62973), new PdfString(Encoding.ASCII.GetBytes(text), false));
        }
    }

    public string LastVisitText
    {
        get
        {
            PdfString entry = (this.store[StringDecryptor.DecryptString("", 61720)] as PdfString);
            if (entry != null)
            {
                // Returns the stored timestamp text passed through TextHelpers.NormalizeTimestamp
                // instead of a parsed DateTime; the property has no setter.
                return TextHelpers.NormalizeTimestamp(entry.DecodeText());
            }
            return string.Empty;
        }
    }

    public DateTime CreatedDate
    {
        get
        {
            PdfString entry = (this.store[StringDecryptor.DecryptString("", 57360)] as PdfString);
            if (entry != null)
            {
                return TextHelpers.TryParseDate(entry.DecodeText());
            }
            return DateTime.MinValue;
        }
        set
        {
            string text = TextHelpers.FormatIso8601(value);
            this.store.Set(StringDecryptor.DecryptString("", 63506), new PdfString(Encoding.ASCII.GetBytes(text), false));
        }
    }

    public string CreatedText
    {
        get
        {
            PdfString entry = (this.store[StringDecryptor.DecryptString("", 59876)] as PdfString);
            if (entry != null)
            {
                return TextHelpers.NormalizeTimestamp(entry.DecodeText());
            }
            return string.Empty;
        }
    }

    public Dictionary<string, string> AllValues
    {
        get
        {
            // A new dictionary is built on each read, so changes to the returned dictionary do not
            // reach the store.
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // Enumerates the keys from the store's amub method; the nine keys compared below are
            // skipped and every other key is copied.
            foreach (string text in this.store.amub())
            {
                if (text != StringDecryptor.DecryptString("", 61168) && text != StringDecryptor.DecryptString("", 57346) && text != StringDecryptor.DecryptString("", 57556) && text != StringDecryptor.DecryptString("", 60244) && text != StringDecryptor.DecryptString("", 61385) && text != StringDecryptor.DecryptString("", 63543) && text != StringDecryptor.DecryptString("", 62923) && text != StringDecryptor.DecryptString("", 60136) && text != StringDecryptor.DecryptString("", 60743))
                {
                    PdfString entry = (this.store[text] as PdfString);
                    // Entries that are not PdfString objects still appear, mapped to an empty
                    // string; Dictionary.Add throws ArgumentException if the same key is
                    // enumerated twice.
                    dictionary.Add(text, entry?.DecodeText() ?? "");
                }
            }
            return dictionary;
        }
    }

    /// <summary>
    /// Wraps an existing dictionary instead of creating one, so property reads see the entries
    /// already in it.
    /// </summary>
    internal CookieHelper(PdfDictionary dictionary)
    {
        this.store = dictionary;
    }

    /// <summary>
    /// Returns the field held since construction, giving callers the same dictionary the properties
    /// read and write.
    /// </summary>
    internal PdfDictionary GetStore()
    {
        return this.store;
    }

    /// <summary>
    /// Writes the same value under two different keys in one call; unlike the property setters, it
    /// does not replace null with an empty string before building the PdfString.
    /// </summary>
    internal void SetBothValues(string value)
    {
        this.store.Set(StringDecryptor.DecryptString("", 57542), new PdfString(value, false));
        this.store.Set(StringDecryptor.DecryptString("", 62712), new PdfString(value, false));
    }
}
