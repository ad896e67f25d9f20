/*
 * Holds an XML namespace's name, URI and element prefix, as given to the constructor.
 */
using System;

internal struct XmlNamespace
{
    /// <summary>Element name space prefix.</summary>
    public string Prefix;

    public string Name;

    public string Uri;

    public XmlNamespace(string name, string uri, string prefix)
    {
        Name = name;
        Uri = uri;
        Prefix = prefix;
    }
}
