/*
 * Holds no state; both constructors are empty, so the reader overload leaves the XmlReader where
 * it was.
 */
using System.Xml;

internal class EmptyShapeXml
{
	public EmptyShapeXml()
	{
	}

	public EmptyShapeXml(XmlReader reader)
	{
	}
}
