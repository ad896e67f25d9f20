/*
 * Wraps a PDF dictionary so its text name can be read and written as a string. The public
 * constructor builds a new dictionary holding a name string and a name-object entry, while Wrap
 * adopts an existing one. Both store the wrapper in the dictionary's Tag, so Wrap returns the same
 * Layer for a dictionary already wrapped.
 */
using System;

class Layer
{
    readonly PdfDictionary layer;

    public string Name
    {
        get
        {
            PdfString nameObj = layer[StringDecryptor.DecryptString("OBFUSCATED", 61309)] as PdfString;

            // A missing entry, or one that is not a PdfString, reads as an empty string.
            if (nameObj == null)
                return string.Empty;

            return nameObj.DecodeText();
        }

        set
        {
            if ( string.IsNullOrEmpty(value) )
                layer.Set(StringDecryptor.DecryptString("OBFUSCATED", 60533), new PdfString("OBFUSCATED", false));
            else
                layer.Set(StringDecryptor.DecryptString("OBFUSCATED", 60533), new PdfString(value, false));
        }
    }
    
    public Layer(string name)
    {
        if (name == null)
            throw new NullReferenceException();

        layer = new PdfDictionary();
        layer.Set(StringDecryptor.DecryptString("OBFUSCATED", 59806), new PdfString(name, false));
        layer.Set(StringDecryptor.DecryptString("OBFUSCATED", 58226), new PdfName(StringDecryptor.DecryptString("OBFUSCATED", 61050)));

        layer.Tag = this;
    }

    private Layer(PdfDictionary CpdfLayer)
    {
        layer = CpdfLayer;

        layer.Tag = this;
    }

    internal static Layer Wrap(PdfDictionary CpdfLayer)
    {
        if (CpdfLayer.Tag is Layer)
            return CpdfLayer.Tag as Layer;
        return new Layer(CpdfLayer);
    }

    public override string ToString()
    {
        return Name;
    }

    internal PdfDictionary GetBag()
    {
        return layer;
    }
}
