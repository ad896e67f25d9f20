/*
 * Converts one or more spreadsheet files to XLS, XLSX, CSV, TXT or HTML from the command line,
 * using the Bytescout Spreadsheet library. Main turns the first argument (a single path or a
 * wildcard) into the shared static InputFiles list, reads the other switches into the other static
 * fields, and then calls ConvertFiles. For each input, ConvertFiles loads the workbook, writes the
 * result to temporary files, copies them into the output folder under the chosen name, and then
 * deletes the temporary files. Name clashes and per-file errors are settled through console
 * prompts, which -y replaces with fixed answers. Exit codes are 1 for no arguments, 2 for a bad
 * source or parameter, 3 when the user stops, and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bytescout.Spreadsheet;
using Bytescout.SpreadsheetSDKConsole;
using OutputFormat = Bytescout.SpreadsheetSDKConsole.OutputFormat;

static class SpreadsheetConverter
{
	/// <summary>
	/// Filled once by Main from the first argument; ConvertFiles walks it by index.
	/// </summary>
	public static List<InputFile> InputFiles = new List<InputFile>();
	/// <summary>
	/// Takes the working directory at startup; ConvertFiles creates the folder if it does not
	/// exist.
	/// </summary>
	public static string OutputDirectory = Environment.CurrentDirectory;
	/// <summary>
	/// When not empty, this is the base name of every output file; otherwise the source name
	/// without its extension is kept. For example, "-n report" with "-f csv" gives report.csv.
	/// </summary>
	public static string InputFilter = "";
	/// <summary>
	/// Passed to LoadFromFile for every input file.
	/// </summary>
	public static string Password = "";
	public static OutputFormat TargetFormat = OutputFormat.XLS;
	/// <summary>
	/// Set by -s. It only matters for CSV, TXT and HTML output with more than one enabled sheet,
	/// which then goes into a subfolder named after the source file.
	/// </summary>
	public static bool PerFileFolders = false;
	/// <summary>
	/// Passed both to the loader and to SaveAsCSV/SaveAsTXT.
	/// </summary>
	public static string Delimiter=",";
	/// <summary>
	/// Empty unless -w is given; passed to SaveAsCSV and SaveAsTXT.
	/// </summary>
	public static string TextQualifier="";
	/// <summary>
	/// Set by -y. ShowAskDialog then answers OverwriteAll and ShowErrorDialog continues, without
	/// reading any key.
	/// </summary>
	public static bool NonInteractive = false;
	/// <summary>
	/// Read by IsWorksheetEnabled; set by -ii.
	/// </summary>
	public static bool VisibleSheetsOnly = false;
	/// <summary>
	/// Read by IsWorksheetEnabled; set by -ie.
	/// </summary>
	public static bool ExcludeEmptySheets = false;

	/// <summary>
	/// Main programm function
	/// </summary>
	/// <param name="args"></param>
	/// <returns></returns>
	static int Main(string[] args)
	{
		Console.ForegroundColor = ConsoleColor.White;
		// With no arguments only the usage text is printed, and ShowUsage prints the header
		// itself.
		if (args.Length < 1)
		{
			ShowUsage();
			return 1;
		}

		ShowHeader();                        

		try 
		{
			String arg=args[0];
			// A '?' or '*' marks a wildcard: the directory part and the file pattern are split and
			// passed to Directory.GetFiles. "C:\Data\*.xls" searches C:\Data for "*.xls", while
			// "*.xls" has no directory part, so "." is used. A pattern that matches nothing leaves
			// the list empty, which is reported later as "No source files found."
			if (arg.Contains("?") || arg.Contains("*"))
			{
				string strDir = Path.GetDirectoryName(arg);
				string strFiles = Path.GetFileName(arg);

				if (String.IsNullOrEmpty(strDir))
					strDir = ".";

                foreach (string file in Directory.GetFiles(strDir, strFiles))
				{
                    InputFiles.Add(new InputFile(file));
				}
			}
			else
			{
			    // A plain path is made absolute before it is stored.
			    arg = Path.GetFullPath(arg);
			    InputFiles.Add(new InputFile(arg));
			}
		}
		catch (Exception)
		{
			// Any exception from path parsing, the directory search or building an InputFile ends
			// the program with code 2.
			ShowError("Invalid source file name.");
			return 2;
		}

		// Switches are matched without regard to case, and unknown arguments are ignored. A switch
		// that takes a value reads args[i + 1] and exits with code 2 when that value is missing.
		for (int i = 1; i < args.Length; i++)
		{
			String p=args[i];

			if (String.Compare(p, "-o", true) == 0) // output folder
			{
				if (i + 1 < args.Length)
				{
					OutputDirectory = args[i + 1];
				}
				else
				{
					ShowError("Invalid parameter.");
					return 2;
				}
			}
			else if (String.Compare(p, "-n", true) == 0) // new file name
			{
				if (i + 1 < args.Length)
				{
					InputFilter = args[i + 1];
                    // Spaces, tabs and quote characters are stripped from both ends, so a quoted
                    // name becomes a plain base name.
                    InputFilter = InputFilter.Trim(' ','\t', '\"', '\'');
				}
				else
				{
					ShowError("Invalid parameter.");
					return 2;
				}

			}
			else if (String.Compare(p, "-f", true) == 0) // output format
			{
                if (i + 1 < args.Length)
				{
                    // Upper-cased so "xlsx" and "XLSX" both match; any other name exits with code
                    // 2.
                    string format=args[i + 1].ToUpper();
                    switch(format)
                    {
                        case "XLS":
                        TargetFormat = OutputFormat.XLS;
                        break;

                        case "XLSX":
                        TargetFormat = OutputFormat.XLSX;
                        break;
                        
                        case "CSV":
                        TargetFormat = OutputFormat.CSV;
                        break;
                        
                        case "TXT":
                        TargetFormat = OutputFormat.TXT;
                        break;

                        case "HTML":
                        TargetFormat = OutputFormat.HTML;
                        break;

                        default:
                        ShowError("Invalid parameter.");
                        return 2;
                    }
				}
				else
				{
					ShowError("Invalid parameter.");
					return 2;
				}
			}
			else if (String.Compare(p, "-s", true) == 0) // convert with subfolders
			{
				PerFileFolders = true;
			}
			else if (String.Compare(p, "-p", true) == 0) // input file password
			{
				if (i + 1 < args.Length)
				{
					Password = args[i + 1];
				}
				else
				{
					ShowError("Invalid parameter.");
					return 2;
				}
			}
			else if (String.Compare(p, "-ii", true) == 0)
			{
				VisibleSheetsOnly = true;
			}
			else if (String.Compare(p, "-ie", true) == 0)
			{
				ExcludeEmptySheets = true;
			}
			else if (String.Compare(p, "-y", true) == 0) // do not ask questions
			{
				NonInteractive = true;
			}
            else if (String.Compare(p, "-csv", true) == 0) // csv delimiter
            {
                if (i + 1 < args.Length)
                {
                    Delimiter = args[i + 1];
                    // Quotes are removed and the two-character text \t becomes a real tab, so
                    // "-csv \t" gives tab-separated output and "-csv ';'" gives ";".
                    Delimiter = Delimiter.Replace("\"", "");
                    Delimiter = Delimiter.Replace("'", "");
                    Delimiter = Delimiter.Replace("\\t", "\t");
                }
                else
                {
                    ShowError("Invalid parameter.");
                    return 2;
                }
            }
			else if (String.Compare(p, "-w", true) == 0) // text qualifier
			{
				if (i + 1 < args.Length)
				{
					TextQualifier = args[i + 1];
                    // Only double quotes are removed, so a single quote passes through and can
                    // itself be the qualifier.
                    TextQualifier = TextQualifier.Replace("\"", "");
				}
				else
				{
					ShowError("Invalid parameter.");
					return 2;
				}
			}
			
		}

		if (InputFiles.Count > 0)
		{
			// The return value of ConvertFiles becomes the process exit code.
			return ConvertFiles();
		}
		else
		{
			Console.WriteLine("No source files found.");
		}

		return 0;
	}

	/// <summary>
	/// Show information near program name
	/// </summary>
	private static void ShowHeader()
	{
		Console.WriteLine(AppInfo.Label + " Version " + AppInfo.AssemblyVersion);
	}

	/// <summary>
	/// Show help about program usage
	/// </summary>
	private static void ShowUsage()
	{
		ShowHeader();

		Console.WriteLine();
		Console.WriteLine("Usage:");
		Console.WriteLine();
		Console.WriteLine("sc <source_files> [-o output_folder] [-n new_file_name]");
		Console.WriteLine("                  [-f target_format] [-s] [-p password]");
        Console.WriteLine("                  [-ii] [-ie] [-y] [-csv delimiter] [-w qualifier]");
		Console.WriteLine();
		Console.WriteLine("<source_files>     - the path to the source file or wildcard like C:\\MyFiles\\*.doc");
		Console.WriteLine();
		Console.WriteLine("[-o_output_folder] - the path to the target folder where the result file or files will be saved");
		Console.WriteLine("                     the default folder is the current folder");
		Console.WriteLine();
		Console.WriteLine("[-n new_file_name] - the new name for the result file");
		Console.WriteLine();
		Console.WriteLine("[-f target_format] - the target file format name (xls, xlsx, csv, txt or html)");
		Console.WriteLine("                     the default format is XLS");
		Console.WriteLine();
		Console.WriteLine("[-s]               - convert with subfolders");
		Console.WriteLine();
		Console.WriteLine("[-p password]      - password to open the protected input file");
		Console.WriteLine();
		Console.WriteLine("[-ii]              - ignore invisible worksheets");
		Console.WriteLine("[-ie]              - ignore empty worksheets");
		Console.WriteLine();
		Console.WriteLine("[-y]               - do not ask, overwrite existing files and continue on errors");
        Console.WriteLine("[-csv delimiter]   - delimiter when saving in CSV");
        Console.WriteLine("                     use \\t for tab");
		Console.WriteLine();
        Console.WriteLine("[-w qualifier]     - text qualifier when saving in CSV or TXT");
        Console.WriteLine("                     quotes are removed from the value");
        Console.WriteLine("                     the default qualifier is empty");
		Console.WriteLine();
		Console.WriteLine("Note: when you do not use -o, then the source file will be overwritten with conversion result.");
		Console.WriteLine();
		Console.WriteLine("Examples");
		Console.WriteLine();
		Console.WriteLine();
		Console.WriteLine(@"sc C:\MyFiles\MyFile.xlsx");
		Console.WriteLine();
		Console.WriteLine(@"sc C:\MyFiles\MyFile.xls -f xlsx -o C:\Output");
		Console.WriteLine(@"sc C:\MyFiles\MyFile.xlsx -f csv -csv ;");
	}

	/// <summary>
	/// Show colored text
	/// </summary>
	/// <param name="text">Text</param>
	/// <param name="color">Color</param>
	static void ShowText(string text, ConsoleColor color)
	{
		// The previous colour is saved and restored, so later output is not left in the given
		// colour.
		ConsoleColor currentColor = Console.ForegroundColor;
		Console.ForegroundColor = color;
		Console.Write(text);
		Console.ForegroundColor = currentColor;
	}

	/// <summary>
	/// Show colored text
	/// </summary>
	/// <param name="text">Text</param>
	/// <param name="color">Color</param>
	static void ShowTextln(string text, ConsoleColor color)
	{
		ConsoleColor currentColor = Console.ForegroundColor;
		Console.ForegroundColor = color;
		Console.WriteLine(text);
		Console.ForegroundColor = currentColor;
	}

	/// <summary>
	/// Show error text in red color
	/// </summary>
	/// <param name="text">Text</param>
	static void ShowError(string text)
	{
		// Blank lines frame the red message; the earlier colour is restored afterwards.
		ConsoleColor currentColor = Console.ForegroundColor;
		Console.ForegroundColor = ConsoleColor.Red;
		Console.WriteLine();
		Console.WriteLine(text);
		Console.WriteLine();
		Console.ForegroundColor = currentColor;
	}

    /// <summary>
    /// Do convert
    /// </summary>
    /// <returns>return code</returns>
	public static int ConvertFiles()
	{
		// Shared by all files in the run. A one-off answer (Overwrite, Rename, Skip) leads to a
		// new prompt at the next clash, while an "All" answer is reused without asking.
		FileExistsAction fileExistsAction = FileExistsAction.Overwrite;
		int convertedFileCount = 0;
		
		try
		{
			// The output folder is created once, before any file is processed.
			if (!Directory.Exists(OutputDirectory))
			{
				Directory.CreateDirectory(OutputDirectory);
			}

			Console.WriteLine("Conversion process:");
			Console.WriteLine();

			for (int i = 0; i < InputFiles.Count; i++)
			{
				InputFile inputFile = InputFiles[i];
				var srcFileName = inputFile.Path;
				// Errors inside this block go to ShowErrorDialog, so a failing file ends the run
				// only if the user answers N.
				try
				{
					Console.Write(Path.GetFileName(srcFileName) + " -> ");

					Spreadsheet doc = new Spreadsheet();
					// The -csv delimiter and the -p password are given to the loader as well.
					doc.LoadFromFile(inputFile.Path, CacheType.Memory, Delimiter, System.Text.Encoding.Default, Password);

					// Counts the sheets that pass the -ii/-ie filters. The count decides the HTML
					// temp path, whether a per-file subfolder is used and whether extra sheet
					// files are copied.
					int visibleSheetsCount = 0;
					for (int index = 0; index < doc.Worksheets.Count; index++)
					{
						if (IsWorksheetEnabled(doc.Worksheets[index]))
						{
							visibleSheetsCount++;
						}
					}
					// The count is raised to at least 1, so a workbook whose sheets are all
					// filtered out is treated as a single-sheet output.
					visibleSheetsCount = Math.Max(1, visibleSheetsCount);

					// One slot per worksheet. Slot 0 holds the main output, and later slots hold
					// the extra CSV/TXT sheet files. Null slots are skipped by the cleanup in
					// finally.
					String[] results = new String[doc.Worksheets.Count];
                    bool isRenamed = false;

					if (TargetFormat == OutputFormat.HTML && visibleSheetsCount > 1)
					{
                        // Multi-sheet HTML gets a name in the temp folder made from the source
                        // name plus "-html", so Book.xlsx gives "<temp folder>Book-html". Other
                        // outputs get a new file from GetTempFileName.
                        results[0] = System.IO.Path.GetTempPath() + Path.GetFileNameWithoutExtension(inputFile.Path) + "-html";
                    }
					else
					{
						results[0] = System.IO.Path.GetTempFileName();
					}

                    // Formats are compared by enum member name, so an input whose InputFormat name
                    // equals the OutputFormat name (both "XLSX", say) is copied as is and not
                    // saved again. In that case the sheet filters do not change the output.
                    if (Enum.GetName(typeof(InputFormat), inputFile.Format).CompareTo(Enum.GetName(typeof(OutputFormat), TargetFormat)) == 0)
                    {
                        // if formats are same, just copy
                        isRenamed = true;
                    }

                    if (!isRenamed)
                    {
                        // GetTempFileName has already created an empty file at this path; it is
                        // removed before the save writes there.
                        File.Delete(results[0]);

                        // Convert
                        switch (TargetFormat)
                        {
                            case OutputFormat.XLS:
                                doc.SaveAsXLS(results[0]);
                                break;

                            case OutputFormat.XLSX:
                                doc.SaveAsXLSX(results[0]);
                                break;

                            case OutputFormat.CSV:
                                // Each enabled sheet is written to its own file. Sheet 0 reuses
                                // results[0] and later sheets get new temp files; a disabled sheet
                                // leaves its slot null.
                                for (int index = 0; index < doc.Worksheets.Count; index++)
                                {
                                    Worksheet worksheet = doc.Worksheets[index];
                                    if (IsWorksheetEnabled(worksheet))
                                    {
                                        if (index > 0)
                                        {
                                            results[index] = Path.GetTempFileName();
                                        }
                                        worksheet.SaveAsCSV(results[index], Delimiter, TextQualifier);
                                    }
                                }
                                break;

                            case OutputFormat.TXT:
                                // Same per-sheet layout as CSV, written through SaveAsTXT.
                                for (int index = 0; index < doc.Worksheets.Count; index++)
                                {
                                    Worksheet worksheet = doc.Worksheets[index];
                                    if (IsWorksheetEnabled(worksheet))
                                    {
                                        if (index > 0)
                                        {
                                            results[index] = Path.GetTempFileName();
                                        }
                                        worksheet.SaveAsTXT(results[index], Delimiter, TextQualifier);
                                    }
                                }
                                break;

                            case OutputFormat.HTML:
                                // results is replaced by the array SaveAsHTML returns, and the
                                // cleanup and the sheet copy loop then work on those entries.
                                results = doc.SaveAsHTML(results[0]);
                                break;
                        }
                    }
                    else
                    {
                        File.Copy(inputFile.Path, results[0], true);
                    }
					doc.Close();

					try
					{
						string finalPath = OutputDirectory;
						// A subfolder is used only with -s, more than one enabled sheet and a
						// multi-file format. For example, Book.xlsx with three visible sheets, -s,
						// -f csv and -o out goes to out\Book\.
						if (visibleSheetsCount > 1 && PerFileFolders)
						{
					        if (TargetFormat == OutputFormat.HTML ||
					            TargetFormat == OutputFormat.CSV ||
					            TargetFormat == OutputFormat.TXT)
					        {
					            finalPath = Path.Combine(finalPath, Path.GetFileNameWithoutExtension(inputFile.Path));

					            if (!Directory.Exists(finalPath))
					                Directory.CreateDirectory(finalPath);
					        }
						}

						// For C:\in\Book.xlsx with -f csv and no -n, the result is Book.csv in
						// finalPath; with -n report it is report.csv. With several inputs and -n,
						// every file targets the same name, so later files meet the existing-file
						// handling.
						string finalFile = Path.Combine(finalPath, (InputFilter.Length > 0 ? InputFilter : Path.GetFileNameWithoutExtension(inputFile.Path)) + "." + GetExtensionByOutputFormat(TargetFormat));

						bool skip = false;
						if (File.Exists(finalFile))
						{
							// An "All" answer is used without prompting; any other current value
							// leads to a new prompt.
							switch (fileExistsAction)
							{
								case FileExistsAction.OverwriteAll:
								case FileExistsAction.RenameAll:
								case FileExistsAction.BackupAll:
								case FileExistsAction.SkipAll:
									break;
								default:
									ShowAskDialog(finalFile, ref fileExistsAction);
									break;	
							}
							if (fileExistsAction == FileExistsAction.Rename || fileExistsAction == FileExistsAction.RenameAll)
							{
								finalFile = GenerateNewName(finalFile);
							}
							else if (fileExistsAction == FileExistsAction.Skip || fileExistsAction == FileExistsAction.SkipAll)
							{
								skip = true;
							}
							else if (fileExistsAction == FileExistsAction.Abort)
							{
								// The fixed message is how the catch below tells an abort apart
								// from other errors, so both texts must stay the same.
								throw new Exception("aborted by user");
							}
						}

						if (!skip)
						{
							try
							{
								// A failed delete is ignored here; the copy below is called with
								// overwrite set to true.
								File.Delete(finalFile);
							}
							catch
							{
							}

							// Creates the folder that holds the target, in case it does not exist
							// yet.
							string folder = Path.GetDirectoryName(finalFile);
							if (!Directory.Exists(folder))
							{
								Directory.CreateDirectory(folder);
							}
							
							// The main file is copied only if the temp file at slot 0 exists.
							if (File.Exists(results[0]))
								File.Copy(results[0], finalFile, true);

							if (visibleSheetsCount > 1)
							{
						        if (TargetFormat == OutputFormat.HTML ||
						            TargetFormat == OutputFormat.CSV ||
						            TargetFormat == OutputFormat.TXT)
						        {
						            // Starts at index 1 because slot 0 was copied above. CSV/TXT
						            // sheet files are named after finalFile plus "-sheet" and the
						            // 1-based index, so index 1 gives Book-sheet2.csv. HTML
						            // entries keep the file names the library gave them.
						            for (int index = 1; index < doc.Worksheets.Count; index++)
									{
										Worksheet worksheet = doc.Worksheets[index];
										if (IsWorksheetEnabled(worksheet))
										{
											string strSrc;
											if (TargetFormat == OutputFormat.HTML)
											{
												strSrc = Path.Combine(finalPath, Path.GetFileName(results[index]));
											}
											else
											{
												strSrc = Path.Combine(finalPath, Path.GetFileNameWithoutExtension(finalFile) + "-sheet" + (index + 1).ToString() + "." + GetExtensionByOutputFormat(TargetFormat));
											}
											System.IO.File.Copy(results[index], strSrc, true);
										}
									}
								}
							}

							// Counted only for files that were not skipped.
							convertedFileCount++;
							ShowTextln("Completed", ConsoleColor.Green);
							Console.WriteLine();
						}
						else
						{
							ShowTextln("Skipped", ConsoleColor.Gray);
							Console.WriteLine();
						}
					}
					catch (Exception eError)
					{
						// Only the abort is handled here, and it returns 3. Any other exception is
						// rethrown to the per-file catch after finally has run.
						if (eError.Message == "aborted by user")
						{
							ShowTextln("Aborted by user", ConsoleColor.Red);
							Console.WriteLine();

							ShowError("Conversion terminated.");
							return 3;
						}
						else
						{
							throw;
						}
					}
					finally
					{
						// Runs after success, skip, abort and error alike, deleting every temp
						// path still held in results; a failed delete is ignored.
						foreach (string file in results)
						{
							if (file != null)
								try
								{
									File.Delete(file);
								}
								catch
								{
								}
						}
					}
				}
				catch (Exception eError)
				{
					// Stays false in -y mode and for any key but N, so processing goes on with the
					// next file.
					bool doStop = false;
					ShowErrorDialog(srcFileName, eError, ref doStop);
					if (doStop)
					{
						ShowError("Conversion terminated.");
						return 3;
					}
					else
					{
						ShowTextln("Failed", ConsoleColor.Gray);
						Console.WriteLine();
					}
				}
                
				// Forces a collection at i = 0, 10, 20 and so on, to free memory held by earlier
				// workbooks.
				if (i % 10 == 0)
				{
					// free memory between files
					GC.Collect();
					GC.WaitForPendingFinalizers();				
				}

				// The summary is printed only after the last file; an early return with code 3
				// skips it.
				if (i == InputFiles.Count - 1)
				{
					Console.WriteLine();
					ShowTextln("Converted " + convertedFileCount + " file(s).", ConsoleColor.Green);
				}
			}
		}
		catch (Exception eError)
		{
			// Errors outside the per-file handling, such as failing to create the output folder,
			// end the loop. The message is joined with the inner exception's message, and the
			// method still returns 0.
			string msg = eError.Message;

			if (eError.InnerException != null)
			{
				msg += ". " + eError.InnerException.Message;
			}

			ShowError(msg);
		}

		return 0;
	}

	/// <summary>
	/// Show error message with buttons Continue and Terminate
	/// </summary>
	/// <param name="srcFileName">Source File name</param>
	/// <param name="eError">Error</param>
	/// <param name="doStop">Return true if user pressed Terminate</param>
	static void ShowErrorDialog(string srcFileName, Exception eError, ref bool doStop)
	{
		// In -y mode the answer is always to continue, and no key is read.
		if (NonInteractive)
		{
			doStop = false;
			return;
		}

		ConsoleColor currentColor = Console.ForegroundColor;
		Console.ForegroundColor = ConsoleColor.Red;
		Console.Write("Error converting file \"" + srcFileName + "\": " + eError.Message + ". Continue? (Y/N) ");
		Console.ForegroundColor = currentColor;

		ConsoleKeyInfo key;
		// ReadKey(true) hides the pressed key; the upper-cased character is echoed instead.
		key = Console.ReadKey(true);

		char k = char.ToUpper(key.KeyChar);
		Console.WriteLine(k);
		// Only N stops the run; any other key continues.
		if (k == 'N')
		{
			doStop = true;
		}
	}

	/// <summary>
	/// Show dialog what to do when file exists
	/// </summary>
	/// <param name="file">File name</param>
	/// <param name="action">Result</param>
	static void ShowAskDialog(string file, ref FileExistsAction action)
	{
		// In -y mode the answer is always OverwriteAll, so no later clash prompts again.
		if (NonInteractive)
		{
			action = FileExistsAction.OverwriteAll;
			return;
		}

		ConsoleColor currentColor = Console.ForegroundColor;
		Console.ForegroundColor = ConsoleColor.Yellow;
		Console.WriteLine();
		Console.WriteLine("File \"" + Path.GetFileName(file) + "\" already exists.");
		Console.WriteLine("[O]verwrite, [R]ename, [S]kip");
		Console.WriteLine("O[v]erwrite all, R[e]name all, S[k]ip all");
		Console.WriteLine("[A]bort");
		Console.Write("Your choice: ");
		Console.ForegroundColor = currentColor;

		ConsoleKeyInfo key;
		key = Console.ReadKey(true);

		// Upper-cased so both cases match. A key that matches none of the letters leaves action as
		// it was, for example Overwrite at the first clash.
		char k = char.ToUpper(key.KeyChar);
		Console.WriteLine(k);

		// Overwrite
		if (k == 'O')
		{
			action = FileExistsAction.Overwrite;
			return;
		}

		// Rename
		if (k == 'R')
		{
			action = FileExistsAction.Rename;
			return;
		}

		// Skip
		if (k == 'S')
		{
			action = FileExistsAction.Skip;
			return;
		}

		// Overwrite ALL
		if (k == 'V')
		{
			action = FileExistsAction.OverwriteAll;
			return;
		}

		// Rename ALL
		if (k == 'E')
		{
			action = FileExistsAction.RenameAll;
			return;
		}

		// Skip ALL
		if (k == 'K')
		{
			action = FileExistsAction.SkipAll;
			return;
		}

		// Abort
		if (k == 'A')
		{
			action = FileExistsAction.Abort;
			return;
		}
	}

	/// <summary>
	/// Return format extansion by enum of Output Format
	/// </summary>
	/// <param name="outFormat">Desirable Output Format</param>
	/// <returns></returns>
	static string GetExtensionByOutputFormat(OutputFormat outFormat)
	{
		// Returns the extension without a dot, since the caller adds "."; values not listed give
		// an empty string.
		switch (outFormat)
		{
			case OutputFormat.XLS:
				return "xls";
			case OutputFormat.XLSX:		
				return "xlsx";
			case OutputFormat.CSV:
				return "csv";
			case OutputFormat.TXT:
				return "txt";
			case OutputFormat.HTML:
				return "html";

			default:
				return "";
		}
	}

	/// <summary>
	/// Generate new name depend on existing file
	/// </summary>
	/// <param name="oldname">Already existing file name</param>
	/// <returns></returns>
	static string GenerateNewName(string oldname)
	{
		string path = Path.GetDirectoryName(oldname);
		string name = Path.GetFileNameWithoutExtension(oldname);
		string ext = Path.GetExtension(oldname);

		// Counts up from 1 until a free name is found: out\Book.csv becomes out\Book (1).csv, or
		// out\Book (2).csv if that one also exists. The loop ends only when a name that does not
		// exist is found.
		int n = 0;
		while(true)
		{
			n++;

			string newname = Path.Combine(path, string.Format("{0} ({1}){2}", name, n, ext));

			if (!File.Exists(newname))
			{
				return newname;
			}
		}
	}

    /// <summary>
    /// Worksheet is enabled
    /// <param name="scheet">Worksheet</param>
    /// <returns>True/False if enabled/disabled</returns>
	/// </summary>
	static bool IsWorksheetEnabled(Worksheet scheet)
	{
		// check the option for not empty worksheets
		if (ExcludeEmptySheets && scheet.UsedRangeRowMax < 0 && scheet.UsedRangeColumnMax < 0)
		{
			// With -ie, a sheet counts as empty only when both UsedRangeRowMax and
			// UsedRangeColumnMax are negative.
			return false;
		}

		// check the option for visible worksheets
		if (VisibleSheetsOnly && scheet.Visible != Bytescout.Spreadsheet.Constants.SHEETVISIBILITY.Visible) 
		{ 
			// With -ii, any visibility other than Visible, hidden or otherwise, excludes the
			// sheet.
			return false;
		}

        // With neither option set, every sheet is enabled. The sheet count, the CSV/TXT saving and
        // the copy loop all use this test, so they agree on which sheets count.
        return true;
	}
}
