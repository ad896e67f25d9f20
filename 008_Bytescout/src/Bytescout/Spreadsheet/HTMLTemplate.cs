using System;
using System.IO;
using System.Net;
using System.Text;

namespace Bytescout.Spreadsheet
{
	// ***** HTML TEMPLATE *****
	
	public class HTMLTemplate
	{
		public HTMLTemplate()
		{ }

		internal string templateTableHeader="<table>";
		internal string templateTableFooter="\n</table>";
		internal string templateCellHeader="<td width=\"{0}\" height=\"{1}\" bgcolor=\"{2}\" align=\"left\" style=\"color:{3};font-family:{4}\">";
		internal string templateCellFooter="</td>";
		internal string templateRowHeader="\n<tr>";
		internal string templateRowFooter="\n</tr>";

		// Returns or sets table header
		public string TableHeader
		{
			get { return templateTableHeader; }
			set { templateTableHeader=value; }
		}

		// Returns or sets cell header
		public string CellHeader
		{
			get { return templateCellHeader; }
			set { templateCellHeader=value; }
		}

		// Save worksheet specified to HTML

		public void SaveHTML(Worksheet sheet, StreamWriter file)
		{
			file.WriteLine("<html>");
			file.WriteLine("<head>");
			file.WriteLine("	<title>Worksheet \""+WebUtility.HtmlEncode(sheet.Name)+"\"</title>");
			file.WriteLine("</head>");
			file.WriteLine("<body>");
			string buffer;

			// put table header
			buffer=templateTableHeader.Replace("{0}",WebUtility.HtmlEncode(sheet.Name));
			file.WriteLine(buffer);

			string color;

			// put data
			for(int i=0; i<=sheet.UsedRangeRowMax; i++)
			{
				file.WriteLine(templateRowHeader);

				for(int j=0; j<=sheet.UsedRangeColumnMax; j++)
				{
					buffer=templateCellHeader.Replace("{0}",sheet.Columns[j].Width.ToString());
					buffer=buffer.Replace("{1}",sheet.Rows[i].Height.ToString());
					color=Format.ColorToHTMLString(sheet.Cell(i,j).FillPatternForeColor);
					buffer=buffer.Replace("{2}",color);
					color=Format.ColorToHTMLString(sheet.Cell(i,j).FontColor);
					buffer=buffer.Replace("{3}",color);
					buffer=buffer.Replace("{4}",WebUtility.HtmlEncode(sheet.Cell(i,j).Font.Name));

					if(sheet.Cell(i,j).Value!=null)
					{
						// put html cell tag
						file.Write(buffer);

						// put data
						file.Write(WebUtility.HtmlEncode(sheet.Cell(i,j).Value.ToString()));

						// put "end tag"
						file.Write(templateCellFooter);
					}
					else
					{
						// put empty cell for empty data
						file.Write("<td> </td>");
					}
				}
				file.WriteLine();
				file.WriteLine(templateRowFooter);
			}

			// put table end
			file.WriteLine(templateTableFooter);

			// put file end
			file.WriteLine("\n</body>");
			file.WriteLine("\n</html>");
		}

		// Save worksheet to HTML table. Output can be specified with custom template.

		public void SaveAsHTML(Worksheet sheet, System.IO.Stream stream)
		{
			// open HTML for output
			StreamWriter file=new StreamWriter(stream, System.Text.Encoding.Default);

			SaveHTML(sheet, file);
			file.Flush();
		}

		// Save worksheet as HTML table. Output can be specified with custom template
		public void SaveAsHTML(Worksheet sheet, string FileName)
		{
			// open HTML for output
			StreamWriter file=new StreamWriter(FileName, false, System.Text.Encoding.Default);

			try
			{
				SaveHTML(sheet, file);
			}
			finally
			{
				file.Close();
			}
		}
	}
}
