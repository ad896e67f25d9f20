// Example host of SpreadsheetControl (014): opens the workbook given on the command line
// (CSV, TXT, ODS or a raw BIFF8 .xls) in the control.
using System;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Spreadsheet;

static class Program
{
	[STAThread]
	static int Main(string[] args)
	{
		if (args.Length < 1)
		{
			Console.WriteLine("Usage: SpreadsheetViewer <workbook>");
			return 1;
		}

		Spreadsheet document = new Spreadsheet();
		document.LoadFromFile(args[0]);

		Form form = new Form();
		form.Text = args[0];
		form.ClientSize = new Size(800, 500);
		SpreadsheetControl control = new SpreadsheetControl();
		control.Dock = DockStyle.Fill;
		form.Controls.Add(control);
		control.Spreadsheet = document;

		Application.Run(form);
		return 0;
	}
}
