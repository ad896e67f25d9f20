using System;
using System.IO;
using Bytescout.SpreadsheetSDKConsole;

/// <summary>
/// A source file of the converter: its full path and its format, taken from the extension.
/// </summary>
public class InputFile
{
	public string Path;
	public InputFormat Format;

	public InputFile(string path)
	{
		Path = path;
		switch (System.IO.Path.GetExtension(path).ToUpperInvariant())
		{
			case ".XLS":
				Format = InputFormat.XLS;
				break;
			case ".XLSX":
				Format = InputFormat.XLSX;
				break;
			case ".CSV":
				Format = InputFormat.CSV;
				break;
			case ".TXT":
				Format = InputFormat.TXT;
				break;
			case ".ODS":
				Format = InputFormat.ODS;
				break;
			default:
				Format = InputFormat.Unknown;
				break;
		}
	}
}
