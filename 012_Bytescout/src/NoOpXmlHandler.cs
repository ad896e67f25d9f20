/*
 * Does nothing; both constructors are empty and leave any reader untouched.
 */
using System.Xml;

class NoOpXmlHandler
{
    public NoOpXmlHandler()
    {
    }

    public NoOpXmlHandler(XmlReader reader)
    {
    }
}
