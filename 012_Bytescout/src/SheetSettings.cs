/*
 * Holds four settable sheet settings and fills them from an XML element. An attribute is parsed
 * into Format, a selection child becomes a PictureShapeData, a pane child becomes a
 * NoOpXmlHandler, and a showRuler child sets Hidden.
 */
using Bytescout.Spreadsheet;
using System.Xml;

internal class SheetSettings
{
	private WeekdayKind format;

	private PictureShapeData selection;

	private NoOpXmlHandler pane;

	private bool hidden;

	public WeekdayKind Format
	{
		get
		{
			return format;
		}
		set
		{
			format = value;
		}
	}

	public PictureShapeData Selection
	{
		get
		{
			return selection;
		}
		set
		{
			selection = value;
		}
	}

	public NoOpXmlHandler Pane
	{
		get
		{
			return pane;
		}
		set
		{
			pane = value;
		}
	}

	public bool Hidden
	{
		get
		{
			return hidden;
		}
		set
		{
			hidden = value;
		}
	}

	public SheetSettings()
	{
	}

	/// <summary>
	/// The attribute is read before the empty-element check, so it is applied even to a self-closed
	/// element. Child elements with other names are ignored, and a later child with a repeated name
	/// replaces the earlier value.
	/// </summary>
	public SheetSettings(XmlReader reader, PackageContext context)
	{
		string attribute = reader.GetAttribute("showGridLines");
		if (attribute != null)
		{
			Format = XlsxStyleConverter.ParseNumberFormatId(attribute);
		}
		if (reader.IsEmptyElement)
		{
			return;
		}
		int depth = reader.Depth;
		while (reader.Read() && reader.Depth > depth)
		{
			if (!reader.IsStartElement())
			{
				continue;
			}
			string text;
			if ((text = reader.LocalName) == null)
			{
				continue;
			}
			if (!(text == "selection"))
			{
				if (!(text == "pane"))
				{
					if (text == "showRuler")
					{
						Hidden = true;
					}
				}
				else
				{
					Pane = new NoOpXmlHandler(reader);
				}
			}
			else
			{
				Selection = new PictureShapeData(reader, context);
			}
		}
	}
}
