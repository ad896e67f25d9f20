namespace Bytescout.Spreadsheet
{
	using System;

	/// <summary>
	/// Represents HTML template for Worksheet.SaveAsHTML method. 
	/// </summary>
	/// <seealso cref="Worksheet.SaveAsHTML">Worksheet.SaveAsHTML</seealso>
	public class HTMLTemplate
	{
		internal string tableHeaderText		= "<HTML><BODY><TABLE Border=0 CellPadding=0 CellSpacing=0 alight=Center Width=600><thead><th><div outnline>Table: $TableName7";
		internal string tableFooterText		= "</TABLE></BODY></HTML>";
		internal string cellHeaderText			= "<TD Width=70pt Height=15pt Color:White;font-size:8pt;font-family:Arial'>";
		internal string cellFooterText			= "</TD>";
		internal string rowHeaderText			= "<TR>";
		internal string rowFooterText			= "</TR>";

		/// <summary>
		/// Initializes a new instance of HTMLTemplate class.
		/// </summary>
		public HTMLTemplate()
		{}

		/// <summary>
		/// Gets or sets the table header string.
		/// </summary>
		public string TableHeader
		{
			get
			{
				return tableHeaderText;
			}
			set
			{
				tableHeaderText = value;
			}
		}

		/// <summary>
		/// Gets or sets CellHeader string.
		/// </summary>
		public string CellHeader
		{
			get
			{
				return cellHeaderText;
			}
			set
			{
				cellHeaderText = value;
			}
		}

		public void SaveHTML(Worksheet sheet, System.IO.StreamWriter file)
		{
			// write document prologue
			file.WriteLine("");
			file.WriteLine("");
			file.WriteLine("" + HtmlEncode(sheet.Name) + "");
			file.WriteLine("");
			file.WriteLine("");

			// write header
			file.WriteLine(this.tableHeaderText.Replace("$TableName", HtmlEncode(sheet.Name)));

			// do for each row in worksheet
			for (int r = 0; r <= sheet.UsedRangeRowMax; r++)
			{
				// add row header
				file.WriteLine(this.rowHeaderText);

				// do for each column
				for (int c = 0; c <= sheet.UsedRangeColumnMax; c++)
				{
					string cell_header = this.cellHeaderText.Replace("$ColumnWidth", sheet.Columns[c].Width.ToString());
					cell_header = cell_header.Replace("$RowHeight", sheet.Rows[r].Height.ToString());
					string HTMLColor = CellConversionHelper.ColorToHex(sheet.Cell(r, c).FillPatternForeColor);
					cell_header = cell_header.Replace("$AlternateColor", HTMLColor);
					HTMLColor = CellConversionHelper.ColorToHex(sheet.Cell(r, c).FontColor);
					cell_header = cell_header.Replace("$ForeColor", HTMLColor);
					cell_header = cell_header.Replace("$FontName", HtmlEncode(sheet.Cell(r, c).Font.Name));

					// set cell header
					if (sheet.Cell(r, c).Value != null)
					{
						file.Write(cell_header);
						file.Write(HtmlEncode(sheet.Cell(r, c).Value.ToString()));
						file.Write(this.cellFooterText);
					}
					else
						file.Write("\n");
				}

				// write row footer
				file.WriteLine();
				file.WriteLine(this.rowFooterText);
			}

			// write footer
			file.WriteLine(this.tableFooterText);
			file.WriteLine("");
			file.WriteLine("");
		}

		/// <summary>
		/// Saves worksheet as HTML.
		/// </summary>
		/// <param name="sheet">Worksheet to save.</param>
		/// <param name="stream">Stream to save the worksheet to.</param>
		public void SaveAsHTML(Worksheet sheet, System.IO.Stream stream)
		{
			System.IO.StreamWriter file = new System.IO.StreamWriter(stream, System.Text.Encoding.Default);
			this.SaveHTML(sheet, file);
			file.Flush();
		}

		/// <summary>
		/// Saves worksheet as HTML.
		/// </summary>
		/// <param name="sheet">Worksheet to save.</param>
		/// <param name="FileName">File to save the worksheet to. If file exists its contents will be overwritten.</param>
		public void SaveAsHTML(Worksheet sheet, string FileName)
		{
			System.IO.StreamWriter file = new System.IO.StreamWriter(FileName, false, System.Text.Encoding.Default);

			try
			{
				this.SaveHTML(sheet, file);
			}
			finally
			{
				file.Close();
			}
		}

		private static string HtmlEncode(string text)
		{
			if (text == null)
				return text;

			System.Text.StringBuilder sb = new System.Text.StringBuilder(text.Length);
			foreach (char ch in text)
			{
				switch (ch)
				{
					case '&': sb.Append("&amp;"); break;
					case '<': sb.Append("&lt;"); break;
					case '>': sb.Append("&gt;"); break;
					case '"': sb.Append("&quot;"); break;
					case '\'': sb.Append("&#39;"); break;
					default: sb.Append(ch); break;
				}
			}
			return sb.ToString();
		}
	}
}
