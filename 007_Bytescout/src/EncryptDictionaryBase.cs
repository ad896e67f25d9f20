/*
 * Builds the dictionary that describes encryption and writes such a dictionary to the output. The
 * constructors fill a fresh dictionary with three name entries and an empty array, a formatted
 * string taken from DecryptionSettings built from the document's profile and tables, and a byte
 * string sized from settings.Compute for a date. The overloads with three strings add up to three
 * more string entries on top of that. GetDictionary exposes the instance so a subclass can add
 * entries before WriteDictionary serializes it and reports the byte positions of two chosen
 * values.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

[ClassInterface(ClassInterfaceType.AutoDual)]
internal class EncryptDictionaryBase
{
    /// <summary>
    /// Set once in each constructor and shared with subclasses through GetDictionary.
    /// </summary>
    private readonly PdfDictionary2 dictionary;

    /// <summary>
    /// Create dictionary with current date
    /// </summary>
    internal EncryptDictionaryBase(ProfileDocument document)
        : this(document, DateTime.Now)
    { }

    /// <summary>
    /// Create dictionary
    /// </summary>
    internal EncryptDictionaryBase(ProfileDocument document, DateTime? date)
    {

        dictionary = new PdfDictionary2();

        dictionary.Set(StringLookup.Get("", 62761), new PdfName2(StringLookup.Get("", 61365)));
        dictionary.Set(StringLookup.Get("", 63267), new PdfName2(StringLookup.Get("", 58289)));
        dictionary.Set(StringLookup.Get("", 61749), new PdfName2(StringLookup.Get("", 58916)));
        dictionary.Set(StringLookup.Get("", 61773), new PdfArray());

        // One settings object supplies both the formatted string and the computed bytes below, so
        // both come from the same profile and tables.
        DecryptionSettings settings = new DecryptionSettings(document.Profile, document.Tables, null, StringLookup.Get("", 57757), true);

        string hash = DecryptionSettings.Create(settings.Value).Format(StringLookup.Get("", 61743));

        // Encoding.Default is the platform's default code page, so any non-ASCII characters in the
        // string may turn into different bytes on different machines.
        dictionary.Set(StringLookup.Get("", 58724), new PdfString(Encoding.Default.GetBytes(hash), false));

        byte[] buffer;
        // A null date falls back to the current time, which makes passing null equivalent to the
        // one-argument constructor.
        if (date == null)
        {
            date = DateTime.Now;
        }

        byte[] data = settings.Compute(null, date.Value, null);

        // The stored byte string takes only its length from the computed data; its contents are a
        // newly allocated array of that size.
        buffer = new byte[data.Length];
        dictionary.Set(StringLookup.Get("", 62729), new PdfString(buffer, true));
    }

    internal EncryptDictionaryBase(ProfileDocument document, string firstValue, string secondValue, string thirdValue)
        : this(document, firstValue, secondValue, thirdValue, DateTime.Now)
    { }

    /// <summary>
    /// The date constructor runs first, so the base entries already exist. Each of the three
    /// strings is added only when it is non-null and non-empty; otherwise its key is left out
    /// rather than stored as an empty string.
    /// </summary>
    internal EncryptDictionaryBase(ProfileDocument document, string firstValue, string secondValue, string thirdValue, DateTime? date)
        : this(document, date)
    {
        if ((thirdValue != null) && (thirdValue != ""))
            dictionary.Set(StringLookup.Get("", 62607), new PdfString(thirdValue, false));
        if ((firstValue != null) && (firstValue != ""))
            dictionary.Set(StringLookup.Get("", 58664), new PdfString(firstValue, false));
        if ((secondValue != null) && (secondValue != ""))
            dictionary.Set(StringLookup.Get("", 58610), new PdfString(secondValue, false));
    }

    /// <summary>
    /// Wraps the given dictionary without copying it, so changes made through GetDictionary reach
    /// the caller's object.
    /// </summary>
    internal EncryptDictionaryBase(PdfDictionary2 source)
    {
        dictionary = source;
    }

    internal PdfDictionary2 GetDictionary()
    {
        return dictionary;
    }

    internal static int WriteDictionary(WriteContext context, PdfDictionary2 dict, out int[] offsets)
    {
        // Stays -1 when the key that marks the start never appears.
        int startOffset = -1;
        // Only slots 1 and 2 are ever filled, and only when their key is present; slots 0 and 3
        // stay 0.
        offsets = new int[4];
        offsets[0] = 0;
        System.IO.Stream output = context.output;
        output.WriteByte((byte)'<');
        output.WriteByte((byte)'<');
        string[] keys = dict.GetKeys();
        for (int count = keys.Length, index = 0; index < count; index++)
        {
            string key = keys[index];
            PdfName2.WriteName(output, key);
            output.WriteByte((byte)' ');
            IChainNode value = dict[key];
            // Positions are taken after the key name and its space, so they mark where the value
            // itself begins.
            if (key == StringLookup.Get("", 59659))
                startOffset = (int)output.Position;
            else if (key == StringLookup.Get("", 61686))
                offsets[1] = (int)output.Position;

            if ((value is PdfDictionary2) || (value is PdfStream))
            {
                // Nested dictionaries and streams are written as an indirect reference "index 0 R"
                // unless RawKeys asks for them to be written inline.
                if (!context.RawKeys)
                {
                    TextHelper.WriteDouble(value.Index, output);
                    output.WriteByte((byte)' ');
                    output.WriteByte((byte)'0');
                    output.WriteByte((byte)' ');
                    output.WriteByte((byte)'R');
                }
                else
                    value.Subscribe(context);
            }
            else
            {
                if (key == StringLookup.Get("", 61686))
                {
                    // The encryptor is cleared so that this one value is written unencrypted, then
                    // restored for the entries that follow. If Subscribe throws, it is not
                    // restored.
                    SecurityHandler savedEncryptor = context.encryptor;
                    context.encryptor = null;
                    value.Subscribe(context);
                    context.encryptor = savedEncryptor;
                }
                else
                    value.Subscribe(context);
            }

            if (key == StringLookup.Get("", 59659))
            {
                // Thirty spaces follow this value and leave a fixed gap after it in the output.
                for (int pad = 0; pad < 30; pad++)
                    output.WriteByte((byte)' ');
            }
            else if (key == StringLookup.Get("", 61686))
                offsets[2] = (int)output.Position;

            // Entries are separated by newlines with none after the last one, so an empty
            // dictionary is written as "<<>>".
            if (index != count - 1)
                output.WriteByte((byte)'\n');
        }

        output.WriteByte((byte)'>');
        output.WriteByte((byte)'>');

        return startOffset;
    }

}
