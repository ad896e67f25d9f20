/*
 * Reads the filterMode and autoFilterRef attributes of one element into Locked and Title, then
 * walks its child elements. A sortState child becomes a ChartSpace, a filterColumn child becomes a
 * SheetSettings, and a customSheetView child becomes a ReaderStub, each built from the reader
 * positioned at that child. If a child name repeats, the last one wins, because each assignment
 * replaces the earlier object. The package is passed through only to SheetSettings.
 */
using System.Xml;

internal class SheetReader
{
	private ChartSpace header;

	private SheetSettings printSetup;

	private ReaderStub protection;

	private bool locked;

	private string title;

	public ChartSpace Header
	{
		get
		{
			return this.header;
		}
		set
		{
			this.header = value;
		}
	}

	public ReaderStub Protection
	{
		get
		{
			return this.protection;
		}
		set
		{
			this.protection = value;
		}
	}

	public SheetSettings PrintSetup
	{
		get
		{
			return this.printSetup;
		}
		set
		{
			this.printSetup = value;
		}
	}

	public bool Locked
	{
		get
		{
			return this.locked;
		}
		set
		{
			this.locked = value;
		}
	}

	public string Title
	{
		get
		{
			return this.title;
		}
		set
		{
			this.title = value;
		}
	}

	public SheetReader(XmlReader reader, PackageContext package)
	{
		// If an attribute is absent, Locked stays false and Title stays null.
		string attribute = reader.GetAttribute("filterMode");
		if (attribute != null)
		{
			this.locked = XlsxStyleConverter.ParseBoolean(attribute);
		}
		attribute = reader.GetAttribute("autoFilterRef");
		if (attribute != null)
		{
			this.title = attribute;
		}
		// A self-closing element has no children, and reading further would run into its siblings.
		if (!reader.IsEmptyElement)
		{
			int depth = reader.Depth;
			// The walk ends at the element's end tag, where the depth returns to the element's own
			// level.
			while (reader.Read() && reader.Depth > depth)
			{
				if (!reader.IsStartElement())
				{
					continue;
				}
				string localName = reader.LocalName;
				string str = localName;
				if (localName == null)
				{
					continue;
				}
				if (str == "sortState")
				{
					this.header = new ChartSpace(reader);
				}
				else
				{
					if (str == "filterColumn")
					{
						this.printSetup = new SheetSettings(reader, package);
						continue;
					}
					if (str != "customSheetView")
					{
						continue;
					}
					this.protection = new ReaderStub(reader);
				}
			}
		}
	}
}
