using System;
using System.Xml;

namespace Bytescout.PDFExtractor
{
	/// <summary>
	/// Form field values of the pages as XFDF (the fields' names and values PDFCore places on the
	/// pages). Only the member TextComparer calls.
	/// </summary>
	public class XFDFExtractor : BaseTextExtractor
	{
		public XFDFExtractor()
		{
		}

		public XFDFExtractor(string registrationName, string registrationKey)
			: base(registrationName, registrationKey)
		{
		}

		public string GetXFDF(int startPage, int endPage)
		{
			if (startPage < 0 || endPage >= PagesInternal.Count || startPage > endPage)
				throw new ArgumentOutOfRangeException("startPage", "Invalid page range.");
			const string ns = "http://ns.adobe.com/xfdf/";
			XmlDocument document = new XmlDocument();
			XmlElement root = document.CreateElement("xfdf", ns);
			document.AppendChild(root);
			XmlElement fields = document.CreateElement("fields", ns);
			root.AppendChild(fields);
			for (int i = startPage; i <= endPage; i++)
			{
				ContentReader page = PagesInternal[i];
				PrepareReader(page);
				page.TryDetectTable(false);
				for (int row = 0; row < page.CellRowCount; row++)
					for (int col = 0; col < page.GetCellCount(row); col++)
					{
						CellEntry cell = page.GetItem(row, col);
						if (cell == null || !cell.Sheet.IsControl)
							continue;
						XmlElement field = document.CreateElement("field", ns);
						field.SetAttribute("name", cell.Sheet.FieldName);
						XmlElement value = document.CreateElement("value", ns);
						value.InnerText = page.GetVerticalGroupText(cell, false, false) ?? "";
						field.AppendChild(value);
						fields.AppendChild(field);
					}
			}
			return document.OuterXml;
		}
	}
}
