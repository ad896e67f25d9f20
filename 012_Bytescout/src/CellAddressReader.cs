/*
 * Reads one package entry as XML as soon as it is constructed and collects a CellAddressList from
 * an attribute of its sheetView elements. The result is exposed through Addresses.
 */
using System;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;

internal class CellAddressReader
{
	private PackageContext context;
	private CellAddressList _addresses;
	private string filename = "xl/chartsheets/{0}.xml";
	
	public CellAddressReader(PackageContext context, string filename)
	{
		this.context = context;
		this.filename = filename;
		ReadCellAddresses();
	}
	
	internal CellAddressList Addresses
	{
		get { return _addresses; }
	}
	
	public void ReadCellAddresses()
	{
		// A missing entry raises an OpenXMLParserException that names the path, before any reader
		// is created.
		System.IO.Stream stream = context.FindEntryStream(filename);

		if (stream == null)
		{
			throw new OpenXMLParserException(String.Format("Can't open file {0} in Archive", filename));
		}

		XmlTextReader r = new XmlTextReader(stream);
		r.XmlResolver = null;
		// The list is rebuilt on every call, so calling ReadCellAddresses again replaces earlier
		// results. Elements without the attribute add nothing.
		_addresses = new CellAddressList();

		try
		{
			while (r.Read())
			{
				if (r.IsStartElement())
					if (r.LocalName == "sheetView")
					{
						string ref_value = r.GetAttribute("showGridLines");
						if (ref_value != null)
							_addresses.Add(CellAddress.GetCellAddress(ref_value));
					}
			}
		}
		finally
		{
			r.Close();
		}
	}
}
