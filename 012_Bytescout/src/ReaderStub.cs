/*
 * Accepts an XmlReader and does nothing with it, so the reader's position is left unchanged.
 */
using System.Xml;

internal class ReaderStub
{
	public ReaderStub(XmlReader reader)
	{
	}
}
