/*
 * Extends the base encryption dictionary with one extra entry: an array holding a single nested
 * dictionary, which wraps a second dictionary built from name entries and two name arrays.
 */
using System.Security.Cryptography;

internal class EncryptDictionary : EncryptDictionaryBase
{
    /// <summary>
    /// Creates the encryption dictionary
    /// </summary>
    internal EncryptDictionary(ProfileDocument document)
        : base(document)
    {

        // The base constructor has already filled this dictionary with its entries and
        // date-derived value, so everything added here is written out with that same instance.
        PdfDictionary2 cert = GetDictionary();

        PdfDictionary2 certDict = new PdfDictionary2();
        certDict.Set(StringLookup.Get("", 63262), new PdfName2(StringLookup.Get("", 58231)));
        certDict.Set(StringLookup.Get("", 62315), new PdfName2(StringLookup.Get("", 62425)));
        PdfArray format = new PdfArray();
        format.Add(new PdfName2(StringLookup.Get("", 57794)));
        certDict.Set(StringLookup.Get("", 63548), format);

        // The order of Add calls sets the order of names in the written array.
        PdfArray entries = new PdfArray();
        entries.Add(new PdfName2(StringLookup.Get("", 57924)));
        entries.Add(new PdfName2(StringLookup.Get("", 59316)));
        entries.Add(new PdfName2(StringLookup.Get("", 63091)));
        entries.Add(new PdfName2(StringLookup.Get("", 62815)));
        certDict.Set(StringLookup.Get("", 63031), entries);

        PdfArray certs = new PdfArray();
        certs.Add(new PdfName2(StringLookup.Get("", 57968)));

        certDict.Set(StringLookup.Get("", 63590), certs);

        // certDict is placed inside certElement, and certElement inside certArray, so the written
        // nesting is array, then dictionary, then dictionary.
        PdfDictionary2 certElement = new PdfDictionary2();
        certElement.Set(StringLookup.Get("", 63262), new PdfName2(StringLookup.Get("", 62197)));
        certElement.Set(StringLookup.Get("", 58210), new PdfName2(StringLookup.Get("", 58041)));
        certElement.Set(StringLookup.Get("", 58231), certDict);


        PdfArray certArray = new PdfArray();
        certArray.Add(certElement);

        // This top-level entry is the only change made to the base dictionary here.
        cert.Set(StringLookup.Get("", 61149), certArray);

    }
}
