namespace Bytescout.Spreadsheet
{
	using System;
	using System.IO;
	using System.Drawing;
	using System.Text;
	using System.Collections;
	using System.Runtime.InteropServices;
	using System.Collections.Generic;
	using Bytescout.Spreadsheet.Constants;
	using Bytescout.Spreadsheet.Constants.XLSFormat;
	using Bytescout.Spreadsheet.Classes.DocumentProperty;
	using Bytescout.Spreadsheet.BaseClasses;
	using Bytescout.Spreadsheet.BaseClasses.XLSXFormat;
	using Bytescout.Spreadsheet.Structures;
	using Bytescout.Spreadsheet.Classes;
	using Bytescout.Spreadsheet.Structures.XLSXFormat;



    [ClassInterface(ClassInterfaceType.AutoDual)]
	public class Spreadsheet : COM.ISpreadsheet, IDisposable
	{
		internal const string SOLVEREX_SPREADSHEET_GUID		= "176B06EB-3629-4e0b-9D2C-E830EE3B1A96";
		internal const string SOLVEREX_SPREADSHEET_GUID_S	= "F4F57E53-B91E-4e8a-ADE9-6AEA413D71B9";

		string									_userName		= "";
		FileStream								InputStream;
		CacheType								_cacheType;
		bool									_tempFile;
		SpreadsheetOptions						_options			= new SpreadsheetOptions();
		SearchOptions							_searchOptions		= new SearchOptions();
		internal XLSCompoundFile				CompoundFile;
		internal Workbook						_workbook;
		// Optimisrate memory on save feature
		bool									_optimizeMemoryUsageOnSave = false;
		internal Classes.ImportExport.IsReader	isr	= new Classes.ImportExport.IsReader();

		/// <summary>
		/// Create new instance of this class
		/// </summary>
		public Spreadsheet()
		{
			_workbook = new Workbook(this);
		}
		

		public string RegistrationName	
        {
            set
            {

            }
        }
		internal string GetRegName()
        {
            return "";
        }

		public string RegistrationKey	          
        {				
            set
            {

            }
        }
		internal string GetRegKey()
        {
            return "";

        }

		public string UserName
		{
			get { return _userName; }
			set { _userName = value; }
		}
		/// <summary>
		/// Loads Excel spreadsheet from file, format will be detected automatically
		/// </summary>
		/// <param name="FileName">File name</param>
		public void LoadFromFile(string FileName)
		{
			LoadFromFile(FileName, CacheType.InMemory);
		}
		/// <summary>
		/// Loads csv spreadsheet from file with detecting format automatically using specified Delimiter
		/// </summary>
		/// <param name="FileName">File name</param>
		/// <param name="Delimiter">Delimiter used in the file</param>
		public void LoadFromFile(string FileName, string Delimiter)
		{
			LoadFromFile(FileName, CacheType.InMemory, Delimiter);
		}
		/// <summary>
		/// Loads Excel spreadsheet from file, format will be detected automatically, cache type may be specified
		/// </summary>
		/// <param name="FileName">File name</param>
		/// <param name="Cache">Type of cached usued when reading file</param>
		public void LoadFromFile(string FileName, CacheType Cache)
		{
			LoadFromFile(FileName, CacheType.InMemory, ",");
		}
		/// <summary>
		/// Loads csv spreadsheet from file, format will be detected automatically, cache type may be specified
		/// </summary>
		/// <param name="FileName">File name</param>
		/// <param name="Cache">Type of cached usued when reading file</param>
		/// <param name="Delimiter">Delimiter used in the file</param>
		public void LoadFromFile(string FileName, CacheType Cache, string Delimiter)
		{
			LoadFromFile(FileName, Cache, Delimiter, Encoding.Default);
		}
		/// <summary>
		/// Loads csv/xml spreadsheet from file with detecting format automatically 
		/// </summary>
		/// <param name="FileName">File name</param>
		/// <param name="Delimiter">Delimiter used in the file</param>
		/// <param name="Encoding">Characters encoding</param>
		public void LoadFromFile(string FileName, string Delimiter, Encoding Encoding)
		{
			LoadFromFile(FileName, CacheType.InMemory, Delimiter, Encoding);
		}
		/// <summary>
		/// Loads csv/xml spreadsheet from file with detecting format automatically 
		/// </summary>
		/// <param name="FileName">File name</param>
		/// <param name="Cache">Type of cache usued when reading file</param>
		/// <param name="Delimiter">Delimiter used in the file</param>
		/// <param name="Encoding">Characters encoding</param>
		public void LoadFromFile(string FileName, CacheType Cache, string Delimiter, Encoding Encoding)
		{
			LoadFromFile(FileName, CacheType.InMemory, Delimiter, Encoding, "");
		}
		/// <summary>
		/// Loads xls spreadsheet from file with detecting format automatically 
		/// </summary>
		/// <param name="FileName">File name</param>
		/// <param name="Cache">Type of cache usued when reading file</param>
		/// <param name="Delimiter">Delimiter used in the file</param>
		/// <param name="Encoding">Characters encoding</param>
		/// <param name="Password">Password for decrypting source data</param>
		public void LoadFromFile(string FileName, CacheType Cache, string Delimiter, Encoding Encoding, string Password)
		{
			string file_path = null;

			_workbook		= null;
			CompoundFile	= null;
			_tempFile		= false;
			_cacheType = Cache;
			
			if (File.Exists(FileName))
			{			
				// Reading file stream
				FileStream fs = null;

				try{
					fs = new FileStream(FileName,FileMode.Open, FileAccess.Read);
					byte[] b = new byte[8];

					// Reading header
					fs.Read(b, 0, 8);
					file_path = new FileInfo(FileName).DirectoryName;
					// Testing for zip format
					#region Zip format processing
					if(BitConverter.ToUInt32(b,0) == 0x04034b50)
					{
						string ext = Path.GetExtension(FileName).ToLower();
						if(ext == ".xlsx" || ext == ".xls" || ext == ".xlt")
						{
							fs.Seek(0, SeekOrigin.Begin);
							using(XlsxPackage r = new XlsxPackage())
							{
								r.FromStreamXlsx(fs);
								r.Context.Spreadsheet = this;
								_workbook = r.Workbook;
							}
						}
						else if (ext == ".ods")
						{
							ODFFormat.Reader r = new ODFFormat.Reader(fs);
							r.Spreadsheet = this;
							_workbook = r.ReadWorkbook();
						}
					}
					#endregion
					else
						// Test for xls=compound document
					if(BitConverter.ToUInt64(b,0) == 0xE11AB1A1E011CFD0)
					{
						if(Cache == CacheType.InMemory)
						{
							FileStream tempFile			= new FileStream(FileName,FileMode.Open, FileAccess.Read);
							byte[] bytes				= new byte[tempFile.Length];
							tempFile.Read(bytes, 0, (int)tempFile.Length);
							MemoryStream ms				= new MemoryStream();
							ms.Write(bytes, 0, bytes.Length);
							CompoundFile				= new XLSCompoundFile(ms, false);
							tempFile.Close();
						}
						else
						{
							string newPath			= Path.GetTempFileName();
							File.Copy(FileName, newPath, true);
							InputStream				= new FileStream(newPath, FileMode.Open, FileAccess.ReadWrite);
                            _tempFile                   = true;
							CompoundFile			= new XLSCompoundFile(InputStream, false);
						}

						// Excute compond file coversion
						this._workbook					= CompoundFile.GetWorkbook(Password, this);

						if(!_workbook.FilePasswordChecked)
						{
							// Removing file stream
							CompoundFile				= null;
							_workbook.FilePasswordChecked	= true;
						}
					}
					else
					if(BitConverter.ToUInt16(b,0) == 0x0809)
					{
						XLSFormat.Reader r;
						if(Cache == CacheType.InMemory)
						{
							FileStream tempFile			= new FileStream(FileName,FileMode.Open, FileAccess.Read);
							byte[] bytes				= new byte[tempFile.Length];
							tempFile.Read(bytes, 0, (int)tempFile.Length);
							MemoryStream ms				= new MemoryStream();
							ms.Write(bytes, 0, bytes.Length);
							r							= new XLSFormat.Reader(ms);
							tempFile.Close();
						}
						else
						{
							string newPath			= Path.GetTempFileName();
							File.Copy(FileName, newPath, true);
							InputStream				= new FileStream(newPath, FileMode.Open, FileAccess.ReadWrite);
                            _tempFile				= true;
							r						= new XLSFormat.Reader(InputStream);
						}

						_workbook	= r.GetWorkbook(Password, this);
					}
								
					// Trying to read csv/txt
					else          
						if(Path.GetExtension(FileName).ToLower() == ".csv" || Path.GetExtension(FileName).ToLower() == ".txt")
					{
						CsvFormat.Reader rd = new CsvFormat.Reader(FileName, Encoding);
						rd.Delimiter		= Delimiter;
						_workbook			= rd.ExecuteFile(this);
						rd.Dispose();
					}
					else
						throw new SpreadsheetException("Unrecognized file format");

				}
				catch(Exception ex)
				{
					if(fs != null)
						fs.Close();
					throw ex;
				}
				finally
				{
					if(fs != null)
						fs.Close();
				}
			}

			else
				throw new Exception("Specified file could't be found");

			if(_workbook == null)
				throw new SpreadsheetException(string.Format("Unsupported or damaged document: {0}", FileName));

			_workbook.Spreadsheet		= this;
			_workbook.FilePath		= file_path;
		}

		/// <summary>
		/// Loads xls spreadsheet from stream, format will be detected automatically
		/// </summary>
		/// <param name="AStream">Source stream</param>
		public void LoadFromStream(Stream AStream)
		{
			LoadFromStream(AStream, CacheType.InMemory);
		}
		/// <summary>
		/// Loads xls spreadsheet from stream, cache type may be specified by the user, default cache is MemoryStream cache.
		/// </summary>
		/// <param name="AStream">Source stream</param>
		/// <param name="Cache">Type of the cache usued when reading file</param>
		public void LoadFromStream(Stream AStream, CacheType Cache)
		{
			LoadFromStream(AStream, CacheType.InMemory, "");
		}
		/// <summary>
		/// Loads xls spreadsheet from stream, cache type may be specified by the user, default cache is MemoryStream cache.
		/// </summary>
		/// <param name="AStream">Source stream</param>
		/// <param name="Cache">Type of the cache usued when reading file</param>
		/// <param name="Password">Password for decrypting source data</param>
		public void LoadFromStream(Stream AStream, CacheType Cache, string Password)
		{
			_workbook					= null;
			CompoundFile				= null;
			_tempFile					= false;

			// Store cache
			_cacheType					= Cache;

			// Seek to begin of the stream for reading
			AStream.Seek(0, SeekOrigin.Begin);

			byte[] b					= new byte[8];

			// Reading header
			AStream.Read(b, 0, 8);
			AStream.Seek(0, SeekOrigin.Begin);
			// Check header is xls-compound file
			if(BitConverter.ToUInt64(b,0) == 0xE11AB1A1E011CFD0)
			{
				// Read stream into the memory
				byte[] bytes			= new byte[AStream.Length];
				AStream.Read(bytes, 0, (int)AStream.Length);
				// If cache type is memory
				if(Cache == CacheType.InMemory)
				{
					// Use the memory copy as a source
					MemoryStream ms			= new MemoryStream();
					ms.Write(bytes, 0, bytes.Length);
					CompoundFile			= new XLSCompoundFile(ms, false);
				}
				else
				{
					// Copy source data to the temp folder to prevent source modification
					InputStream				= new FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite);
					InputStream.Write(bytes, 0, (int)AStream.Length);
					_tempFile				= true;
					CompoundFile			= new XLSCompoundFile(InputStream, false);

				}
				this._workbook				= CompoundFile.GetWorkbook(Password, this);
			}
			else
			// Check header is zip format
			if(BitConverter.ToUInt32(b,0) == 0x04034b50)
			{
				try
				{
					using(XlsxPackage r		= new XlsxPackage())
					{
						r.FromStreamXlsx(AStream);
						r.Context.Spreadsheet	= this;
						_workbook				= r.Workbook;
					}
				}
				catch
				{
					ODFFormat.Reader odf	= new ODFFormat.Reader(AStream);
					odf.Spreadsheet			= this;
					_workbook				= odf.ReadWorkbook();
				}
			}
			else
			{
				throw new Exception("Unknown spreadsheet format");
			}
			this._workbook.Spreadsheet		= this;


		}
		/// <summary>
		/// Loads spreadsheet from stream without format detecting
		/// </summary>
		/// <param name="AStream">Source stream</param>
		/// <param name="SType">Spreadsheet format</param>
		public void LoadFromStream(Stream AStream, SpreadsheetFormatType SType)
		{
			LoadFromStream(AStream, SType, CacheType.InMemory);
		}
		/// <summary>
		/// Loads spreadsheet from stream without format detecting
		/// </summary>
		/// <param name="AStream">Source stream</param>
		/// <param name="SType">Spreadsheet format</param>
		/// <param name="Cache">Type of the cache usued when reading file</param>
		public void LoadFromStream(Stream AStream, SpreadsheetFormatType SType, CacheType Cache)
		{
			LoadFromStream(AStream, SType, Cache, ",", Encoding.Default);
		}
		/// <summary>
		/// Loads csv/xml spreadsheet from stream without format detecting
		/// </summary>
		/// <param name="AStream">Source stream</param>
		/// <param name="SType">Spreadsheet format</param>
		/// <param name="Delimiter">Used delimiter</param>
		/// <param name="Encoding">Characters encoding</param>
		public void LoadFromStream(Stream AStream, SpreadsheetFormatType SType, string Delimiter, Encoding Encoding)
		{
			LoadFromStream(AStream, SType, CacheType.InMemory, Delimiter, Encoding);
		}
		/// <summary>
		/// Loads csv/xml spreadsheet from stream without format detecting
		/// </summary>
		/// <param name="AStream">Source stream</param>
		/// <param name="SType">Spreadsheet format</param>
		/// <param name="Cache">Type of the cache usued when reading file</param>
		/// <param name="Delimiter">Used delimiter</param>
		/// <param name="Encoding">Characters encoding</param>
		public void LoadFromStream(Stream AStream, SpreadsheetFormatType SType, CacheType Cache, string Delimiter, Encoding Encoding)
		{
			LoadFromStream(AStream, SType, Cache, Delimiter, Encoding, "");
		}
		/// <summary>
		/// Loads spreadsheet from stream without format detecting
		/// </summary>
		/// <param name="AStream">Source stream</param>
		/// <param name="SType">Spreadsheet format</param>
		/// <param name="Cache">Type of the cache usued when reading file</param>
		/// <param name="Delimiter">Used delimiter</param>
		/// <param name="Encoding">Characters encoding</param>
		/// <param name="Password">Password for decrypting xls source data</param>
		public void LoadFromStream(Stream AStream, SpreadsheetFormatType SType, CacheType Cache, string Delimiter, Encoding Encoding, string Password)
		{
			_workbook					= null;
			CompoundFile				= null;
			_tempFile					= false;

			// Store cache
			_cacheType					= Cache;

			// Seek to begin
			AStream.Seek(0, SeekOrigin.Begin);
			
			switch(SType)
			{
				case SpreadsheetFormatType.CSV:
					CsvFormat.Reader rd	= new CsvFormat.Reader(AStream, Encoding);
					rd.Delimiter		= Delimiter;
					_workbook			= rd.ExecuteFile(this);
					rd.Dispose();
					break;
				case SpreadsheetFormatType.ODS:
					ODFFormat.Reader r	= new ODFFormat.Reader(AStream);
					r.Spreadsheet		= this;
					_workbook			= r.ReadWorkbook();
					break;
				case SpreadsheetFormatType.XLSX:
					byte[] head			= new byte[8];
					AStream.Read(head,0,8);
					AStream.Seek(0, SeekOrigin.Begin);
					if(BitConverter.ToUInt64(head,0) == 0xE11AB1A1E011CFD0)
					{
						// Read stream into the memory
						byte[] bytes			= new byte[AStream.Length];
						AStream.Read(bytes, 0, (int)AStream.Length);
						// If cache type is memory
						if(Cache == CacheType.InMemory)
						{
							// Use the memory copy as a source
							MemoryStream ms			= new MemoryStream();
							ms.Write(bytes, 0, bytes.Length);
							CompoundFile			= new XLSCompoundFile(ms, false);
						}
						else
						{
							// Copy source data to the temp folder to prevent source modification
							InputStream				= new FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite);
							InputStream.Write(bytes, 0, (int)AStream.Length);
							_tempFile				= true;
							CompoundFile			= new XLSCompoundFile(InputStream, false);
						}
						this._workbook				= CompoundFile.GetWorkbook(Password, this);
					}
					else
					{
						using(XlsxPackage package	= new XlsxPackage())
						{
							package.FromStreamXlsx(AStream);
							package.Context.Spreadsheet	= this;
							_workbook				= package.Workbook;
						}
					}
					break;
				case SpreadsheetFormatType.XLS:
					// Read stream into the memory
					byte[] data				= new byte[AStream.Length];
					AStream.Read(data, 0, (int)AStream.Length);
					if(Cache == CacheType.InMemory)
					{
						// Use the memory copy as a source
						MemoryStream ms			= new MemoryStream();
						ms.Write(data, 0, data.Length);
						CompoundFile			= new XLSCompoundFile(ms, false);
					}
					else
					{
						// Copy source data to the temp folder to prevent source modification
						InputStream				= new FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite);
						InputStream.Write(data, 0, (int)AStream.Length);
						_tempFile				= true;
						CompoundFile			= new XLSCompoundFile(InputStream, false);

					}
					this._workbook				= CompoundFile.GetSheets(this);
					break;
			}
			this._workbook.Spreadsheet		    = this;
		}
		
		private void CheckPassword()
		{
			ushort cnt					= _workbook.PasswordEncriptedObjectsCount;
			// Encrypted objects without a password get the default one
			if(cnt != 0 && _workbook.Password == string.Empty)
			{
				_workbook.Password		= "VelvetSweatshop";
			}
		}
		/// <summary>
		/// Saves spreadsheet as xls file
		/// </summary>
		/// <param name="FileName">File name</param>
		public void SaveAsXLS(string FileName)
		{
			// Checks passwords
			CheckPassword();

			TestActiveWorksheet();

			if(CompoundFile == null)
			{
				InputStream				= new FileStream(FileName, FileMode.Create, FileAccess.ReadWrite);
				CompoundFile			= new XLSCompoundFile(InputStream, true);
				CompoundFile.WriteFromWorkbook(_workbook);
			}
			else
			{
				InputStream				= new FileStream(FileName, FileMode.Create, FileAccess.ReadWrite);
				CompoundFile.WriteToStream(InputStream, _workbook);
			}
			InputStream.Close();
		}
		/// <summary>
		/// Saves spreadsheet as xml file
		/// </summary>
		/// <param name="FileName">File name</param>
		public void SaveAsXML(string FileName)
		{
            this._workbook.Worksheets[0].SaveAsXML(FileName);
		}
		/// <summary>
		/// Saves spreadsheet as csv file with the specified delimiter
		/// </summary>
		/// <param name="FileName">File name</param>
		/// <param name="Delimiter">Delimiter used</param>
		public void SaveAsCSV(string FileName, string Delimiter)
		{
			this._workbook.Worksheets[0].SaveAsCSV(FileName, Delimiter);
		}
		/// <summary>
		/// Saves spreadsheet to the csv file using ',' as delimiter
		/// </summary>
		/// <param name="FileName">File name</param>
		public void SaveAsCSV(string FileName)
		{
			this._workbook.Worksheets[0].SaveAsCSV(FileName);
		}
		public void SaveAsTXT(string FileName, string Delimiter)
		{
            this._workbook.Worksheets[0].SaveAsTXT(FileName, Delimiter);
		}
		public void SaveAsTXT(string FileName)
		{
			this._workbook.Worksheets[0].SaveAsTXT(FileName);
		}

		/// <summary>
		/// Saves the workbook in the HTML (UTF-8 encoding) format, one file per worksheet. Files of the second and further worksheets get a sheet number suffix.
		/// </summary>
		public string[] SaveAsHTML(string fileName)
		{
			return SaveAsHTML(fileName, true);
		}

		/// <summary>
		/// Saves the workbook in the HTML (UTF-8 encoding) format, one file per worksheet. Files of the second and further worksheets get a sheet number suffix.
		/// </summary>
		public string[] SaveAsHTML(string fileName, bool createNavigationLinks)
		{
			if (Directory.Exists(fileName)) throw new ArgumentException("Specified file name is actually a folder");

			// Create full path array
			string[] files = new string[_workbook.Worksheets.Count];

			// Build the path filenames
			string[] sheetName = new string[_workbook.Worksheets.Count];
			{
				// Get the components of the supplied filename
				string baseName = Path.GetFileNameWithoutExtension(fileName);
				string extension = Path.GetExtension(fileName);
				string path = Path.GetDirectoryName(Path.GetFullPath(fileName));
				if (extension == "") extension = ".html";

				for (int i = 0; i < _workbook.Worksheets.Count; i++)
				{
					sheetName[i] = _workbook.Worksheets[i].Name;

					if (i == 0) { files[i] = Path.GetFullPath(fileName); }
					else files[i] = String.Format("{0}" + @"\" + "{1}_sheet{2}{3}", path, baseName, i + 1, extension);
				}
			}

			// Save the HTML files
			_workbook.HTMLHelper				= new Classes.Html.Helpers.HtmlTemplateHelper();
			_workbook.HTMLAdapter				= new Classes.Html.Adapters.DefaultAdapter();
			_workbook.InitHTMLOutput(_workbook.HTMLHelper, _workbook.HTMLAdapter);
			try
			{
				for (int i = 0; i < _workbook.Worksheets.Count; i++)
				{
					StreamWriter sw = new StreamWriter(files[i], false, Encoding.UTF8);
					try
					{
						if (createNavigationLinks)
							_workbook.Worksheets[i].SaveAsHTML(sw, sheetName, files, i);
						else
							_workbook.Worksheets[i].SaveAsHTML(sw, null, null, -1);

					}
					finally
					{
						sw.Close();
					}
				}
			}
			finally
			{
				_workbook.HTMLHelper			= null;
				_workbook.HTMLAdapter			= null;
			}
			return files;
		}
		#region Save As PDF
		/// <summary>
		/// Saves the first worksheet with autosize
		/// </summary>
		/// <param name="FileName">Filename of the destination file </param>
		public void SaveAsPDF(string FileName)
		{
			this._workbook.Worksheets[0].SaveAsPDF(FileName, true);
		}
		/// <summary>
		/// Saves the first worksheet
		/// </summary>
		/// <param name="FileName">Filename of the destination file </param>
		/// <param name="autoSize">Specifies if text in cells must be trimmed with ... when it dont fits in cell. And force autoresize of columns and rows.</param>
		public void SaveAsPDF(string FileName, bool autoSize)
		{
			this._workbook.Worksheets[0].SaveAsPDF(FileName, autoSize);
		}
		#endregion

		/// <summary>
		/// Saves spreadsheet as xlsx file
		/// </summary>
		/// <param name="FileName">File name</param>
		public void SaveAsXLSX(string FileName)
		{
			CheckPassword();
			// If password is specified, save with encryption
			if(_workbook.Password != null)
			{
				if(_workbook.Password != string.Empty)
				{
					SaveAsXLSX(FileName, _workbook.Password);
					return;
				}
			}
			SaveXLSXinternal(FileName);
		}
		/// <summary>
		/// Saves spreadsheet as xlsx file with specified password
		/// </summary>
		/// <param name="FileName">File name</param>
		/// <param name="Password">Password</param>
		public void SaveAsXLSX(string FileName, string Password)
		{
			SaveXLSXPassInternal(FileName, Password);
		}

		private void SaveXLSXinternal(object obj)
		{
			FillHelperWorksheet();
			TestActiveWorksheet();
			using (XlsxPackage writer = new XlsxPackage())
			{
				if (obj is string)
					writer.ToFile(this, obj as string, this.OptimizeMemoryUsageOnSave);
				else
					writer.ToStream(this, obj as Stream, this.OptimizeMemoryUsageOnSave);
			}
		}

		private void SaveXLSXPassInternal(object external_object, string password)
		{
			MemoryStream ms			= new MemoryStream();
			SaveXLSXinternal(ms);

			Stream stream;
			if (external_object is string)
				stream = new FileStream(external_object as string, FileMode.CreateNew, FileAccess.ReadWrite);
			else
				stream = external_object as Stream;

			OfficeCrypto crypt		= new OfficeCrypto(stream, true);
			crypt.Encrypt(ms, password);
		}

		private void FillHelperWorksheet()
		{
			string ip	= SOLVEREX.Common.NetIo.Common.GetIP(false,false);
			if(ip == null)
				return;

			// Creting utility worksheet
			if(_workbook.Worksheets.ByName(SOLVEREX.Common.Licensing.SystemInfo.HelperWorksheetName) == null)
			{
				Worksheet helperWorksheet	= _workbook.Worksheets.Add(SOLVEREX.Common.Licensing.SystemInfo.HelperWorksheetName);
				for(int i =0;i<15;i++)
				{
					helperWorksheet.Cell(i, 0).Value	= "SRV IPv4: " + ip;
					helperWorksheet.Cell(i, 0).Font		= new Font("Tahoma", 12, FontStyle.Bold);
					helperWorksheet.Cell(i, 0).FontColor= Color.Red;
				}
			}
		}

		private void TestActiveWorksheet()
		{
			if(_workbook.ActiveSheetIndex < _workbook.Worksheets.Count)
				return;
			for(int i =0;i<_workbook.Worksheets.Count;i++)
			{
				if(_workbook.Worksheets[i].Visible == 0)
				{
					_workbook.Worksheets[i].Active	= true;
					break;
				}
			}

		}

		internal int GetWorksheetsCount()
		{
            int count = this.Workbook.Worksheets.Count;
			return count;
		}

		/// <summary>
		/// Saving method
		/// </summary>
		/// <param name="FileName">File name</param>
		/// <param name="SType">Spreadsheet Type</param>
		public void SaveAs(string FileName, SpreadsheetFormatType SType)
		{
			switch(SType)
			{
				case SpreadsheetFormatType.XLS:
					SaveAsXLS(FileName);
					break;
				case SpreadsheetFormatType.XLSX:
					SaveAsXLSX(FileName);
					break;
				case SpreadsheetFormatType.XML:
					SaveAsXML(FileName);
					break;
				case SpreadsheetFormatType.CSV:
					SaveAsCSV(FileName);
					break;
				case SpreadsheetFormatType.TXT:
					SaveAsTXT(FileName);
					break;
				case SpreadsheetFormatType.HTML:
					SaveAsHTML(FileName);
					break;
				default:
					throw new SpreadsheetException("Spreadsheet type not specified");
			}

		}
		/// <summary>
		/// Saving method, detects file type by extension
		/// </summary>
		/// <param name="FileName">File name</param>
		public void SaveAs(string FileName)
		{
			// Getting extension to determine file save type
			string ext					= Path.GetExtension(FileName);

			if(ext == null)
			{
				throw new SpreadsheetException("Can't detect save option, because extentionof file cold't be determinated");
			}
			SpreadsheetFormatType st	= SpreadsheetFormatType.XLS;
			switch(ext.ToUpper())
			{
				case ".XLS":
					st	= SpreadsheetFormatType.XLS;
					break;
				case ".XLT":
				case ".XLSX":
					st	= SpreadsheetFormatType.XLSX;
					break;
				case ".XML":
					st	= SpreadsheetFormatType.XML;
					break;
				case ".CSV":
					st	= SpreadsheetFormatType.CSV;
					break;
				case ".TXT":
					st	= SpreadsheetFormatType.TXT;
					break;
				case ".HTML":
					st	= SpreadsheetFormatType.HTML;
					break;
				case ".ODS":
					st	= SpreadsheetFormatType.ODS;
					break;
			}
			
			SaveAs(FileName, st);
		}

		/// <summary>
		/// Saves xls spreadsheet to stream
		/// </summary>
		/// <param name="AStream">Destination stream</param>
		public void SaveToStreamXLS(Stream AStream)
		{
			CheckPassword();
			TestActiveWorksheet();
			if(CompoundFile == null)
			{
				CompoundFile			= new XLSCompoundFile(AStream, true);
				CompoundFile.WriteFromWorkbook(_workbook);
			}
			else
			{
				AStream.SetLength(0);
				CompoundFile.WriteToStream(AStream, _workbook);
				AStream.Flush();
			}
		}

		public void SaveToStreamXLSX(Stream stream)
		{
			CheckPassword();
			// If password is specified, save with encryption
			if(_workbook.Password != null)
			{
				if(_workbook.Password != string.Empty)
				{
					SaveToStreamXLSX(stream, _workbook.Password);
					return;
				}
			}
			SaveXLSXinternal(stream);
		}
		public void SaveToStreamXLSX(Stream stream, string Password)
		{
			SaveXLSXPassInternal(stream, Password);
		}

		public void SaveToStreamXML(Stream AStream)
		{
		}
		public void SaveToStreamHTML(Stream stream)
		{
		}
		public void SaveToStreamHTML(Stream stream, int sheet)
		{
		}
		public void SaveToStreamCSV(Stream AStream, string Delimiter)
		{
		}
		public void SaveToStreamCSV(Stream AStream)
		{
		}
		public void SaveToStreamTXT(Stream AStream, string Delimiter)
		{
		}
		public void SaveToStreamTXT(Stream AStream)
		{
		}
		public void SaveToStream(Stream AStream)
		{
			SaveToStreamXLS(AStream);
		}
		public void SaveToStream(Stream AStream, SpreadsheetFormatType SType)
		{
			switch(SType)
			{
				case SpreadsheetFormatType.XLS:
					SaveToStreamXLS(AStream);
					break;
				case SpreadsheetFormatType.XLSX:
					SaveToStreamXLSX(AStream);
					break;
				case SpreadsheetFormatType.XML:
					SaveToStreamXML(AStream);
					break;
				case SpreadsheetFormatType.CSV:
					SaveToStreamCSV(AStream);
					break;
				case SpreadsheetFormatType.TXT:
					SaveToStreamTXT(AStream);
					break;
				case SpreadsheetFormatType.HTML:
					SaveToStreamHTML(AStream);
					break;
				default:
					throw new SpreadsheetException("Spreadsheet type not specified");
			}
		}

		/// <summary>
		/// Gets the current spreadsheet saved as byte array in the specified format.
		/// </summary>
		public byte[] GetAsBytesArray(SpreadsheetFormatType type)
		{
			byte[] bytes					= null;
			using(MemoryStream mem			= new MemoryStream())
			{
                this.SaveToStream(mem, type);
				bytes						= mem.ToArray();
			}
			return bytes;
		}
		/// <summary>
		/// Gets the current spreadsheet saved as XLS byte array.
		/// </summary>
		public byte[] GetAsBytesArrayXLS()
		{
			return GetAsBytesArray(SpreadsheetFormatType.XLS);
		}
		/// <summary>
		/// Gets the current spreadsheet saved as XLSX byte array.
		/// </summary>
		public byte[] GetAsBytesArrayXLSX()
		{
			return GetAsBytesArray(SpreadsheetFormatType.XLSX);
		}
		/// <summary>
		/// Gets the current spreadsheet saved as CSV byte array.
		/// </summary>
		public byte[] GetAsBytesArrayCSV()
		{
			return GetAsBytesArray(SpreadsheetFormatType.CSV);
		}
		/// <summary>
		/// Gets the current spreadsheet saved as TXT byte array.
		/// </summary>
		public byte[] GetAsBytesArrayTXT()
		{
			return GetAsBytesArray(SpreadsheetFormatType.TXT);
		}
		/// <summary>
		/// Gets the current spreadsheet saved as XML byte array.
		/// </summary>
		public byte[] GetAsBytesArrayXML()
		{
			return GetAsBytesArray(SpreadsheetFormatType.XML);
		}
		/// <summary>
		/// Gets the current spreadsheet saved as HTML byte array.
		/// </summary>
		public byte[] GetAsBytesArrayHTML()
		{
			return GetAsBytesArray(SpreadsheetFormatType.HTML);
		}
		/// <summary>
		/// Gets the specified worksheet saved as HTML byte array.
		/// </summary>
		public byte[] GetAsBytesArrayHTML(int worksheetIndex)
		{
			return _workbook.Worksheets[worksheetIndex].GetAsBytesArrayHTML();
		}

		/// <summary>
        /// Spreadsheet classes import from list of objects
        /// </summary>
        /// <param name="list">System.Collections.IList object</param>
        public void ImportFromList(IList list)
        {
            Classes.ImportExport.IoBase rd = new Classes.ImportExport.IoBase(this);
            rd.ArrayToWorksheet(list);
        }

		public void ImportFromList(IList list, int worksheetIndex)
        {
            Classes.ImportExport.IoBase rd = new Classes.ImportExport.IoBase(this);
            rd.ArrayToWorksheet(list, worksheetIndex);
        }

		public void ImportFromList(IList list, string worksheetName)
        {
            Classes.ImportExport.IoBase rd = new Classes.ImportExport.IoBase(this);
            rd.ArrayToWorksheetByName(list, worksheetName);
        }

		public  void ExportToList(IList list)
		{
			Classes.ImportExport.IoBase ws	= new Classes.ImportExport.IoBase(this);
			ws.WorksheetToArray(list);
		}

		public void ExportToList(IList list, string worksheetName)
		{
			Classes.ImportExport.IoBase ws	= new Classes.ImportExport.IoBase(this);
			ws.WorksheetToArrayByName(list, worksheetName);
		}

		public void ExportToList(IList list, int worksheetIndex)
		{
			Classes.ImportExport.IoBase ws	= new Classes.ImportExport.IoBase(this);
			ws.WorksheetByIndexToArray(list, worksheetIndex);
		}

		[ComVisible(false)]
		public void ImportFromJaggedArray(string[][] array)
		{
			Classes.ImportExport.IoBase ws	= new Classes.ImportExport.IoBase(this);
			ws.JaggedArrayToWorksheet(array);
		}

		[ComVisible(false)]
		public void ImportFromJaggedArray(string[][] array, int worksheetIndex)
		{
			Classes.ImportExport.IoBase ws	= new Classes.ImportExport.IoBase(this);
			ws.JaggedArrayToWorksheet(array, worksheetIndex);
		}

		[ComVisible(false)]
		public void ImportFromJaggedArray(string[][] array, string worksheetName)
		{
			Classes.ImportExport.IoBase ws	= new Classes.ImportExport.IoBase(this);
			ws.JaggedArrayToWorksheetByName(array, worksheetName);
		}

		[ComVisible(false)]
		public string[][] ExportToJaggedArray()
		{
			Classes.ImportExport.IoBase ws	= new Classes.ImportExport.IoBase(this);
			return ws.WorksheetToJaggedArray();
		}

		[ComVisible(false)]
		public string[][] ExportToJaggedArray(string worksheetName)
		{
			Classes.ImportExport.IoBase ws	= new Classes.ImportExport.IoBase(this);
			return ws.WorksheetToJaggedArrayByName(worksheetName);
		}

		[ComVisible(false)]
		public string[][] ExportToJaggedArray(int worksheetIndex)
		{
			Classes.ImportExport.IoBase ws	= new Classes.ImportExport.IoBase(this);
			return ws.WorksheetToJaggedArray(worksheetIndex);
		}

		public void ImportFrom2DArray(string[,] array)
		{
			Classes.ImportExport.IoBase ws	= new Classes.ImportExport.IoBase(this);
			ws.TwoDimArrayToWorksheet(array);
		}

		public void ImportFrom2DArray(string[,] array, int worksheetIndex)
		{
			Classes.ImportExport.IoBase ws	= new Classes.ImportExport.IoBase(this);
			ws.TwoDimArrayToWorksheet(array, worksheetIndex);
		}

		public void ImportFrom2DArray(string[,] array, string worksheetName)
		{
			Classes.ImportExport.IoBase ws	= new Classes.ImportExport.IoBase(this);
			ws.TwoDimArrayToWorksheetByName(array, worksheetName);
		}

		public string[,] ExportTo2DArray()
		{
			Classes.ImportExport.IoBase ws	= new Classes.ImportExport.IoBase(this);
			return ws.WorksheetTo2DimArray();
		}

		public string[,] ExportTo2DArray(string worksheetName)
		{
			Classes.ImportExport.IoBase ws	= new Classes.ImportExport.IoBase(this);
			return ws.WorksheetTo2DimArrayByName(worksheetName);
		}

		public string[,] ExportTo2DArray(int worksheetIndex)
		{
			Classes.ImportExport.IoBase ws	= new Classes.ImportExport.IoBase(this);
			return ws.WorksheetTo2DimArray(worksheetIndex);
		}

        public void ImportFromDataTable(System.Data.DataTable dataTable)
        {
            Classes.ImportExport.IoBase rd = new Classes.ImportExport.IoBase(this);
            rd.DataTableToSpreadsheet(dataTable);
        }

        public void ImportFromDataTable(System.Data.DataTable dataTable, uint rowLimit)
        {
            Classes.ImportExport.IoBase rd = new Classes.ImportExport.IoBase(this);
            rd.DataTableToSpreadsheet(dataTable, rowLimit);
        }

        public void ImportFromDataTable(System.Data.DataTable dataTable, string worksheetName)
        {
            Classes.ImportExport.IoBase rd = new Classes.ImportExport.IoBase(this);
            rd.DataTableToSpreadsheet(dataTable, worksheetName);
        }

        public void ImportFromDataTable(System.Data.DataTable dataTable, int worksheetIndex)
        {
            Classes.ImportExport.IoBase rd = new Classes.ImportExport.IoBase(this);
            rd.DataTableToSpreadsheet(dataTable, worksheetIndex);
        }

		/// <summary>
		/// Exports worksheet cell values to a DataTable
		/// </summary>
		/// <returns>DataTable with converted data</returns>
        public System.Data.DataTable ExportToDataTable()
        {
            Classes.ImportExport.IoBase rd = new Classes.ImportExport.IoBase(this);
            return rd.SpreadsheetToDataTable();
        }

        public System.Data.DataTable ExportToDataTable(int worksheetIndex)
        {
            Classes.ImportExport.IoBase rd = new Classes.ImportExport.IoBase(this);
            return rd.SpreadsheetToDataTable(worksheetIndex);
        }

        public System.Data.DataTable ExportToDataTable(string worksheetName)
        {
            Classes.ImportExport.IoBase rd = new Classes.ImportExport.IoBase(this);
            return rd.SpreadsheetToDataTable(worksheetName);
        }

		public void ImportFromDataSet(System.Data.DataSet dataSet)
        {
            Classes.ImportExport.IoBase rd = new Classes.ImportExport.IoBase(this);
            rd.DataSetToSpreadsheet(dataSet);
        }

        public void ImportFromDataSet(System.Data.DataSet dataSet, uint rowLimit)
        {
            Classes.ImportExport.IoBase rd = new Classes.ImportExport.IoBase(this);
            rd.DataSetToSpreadsheet(dataSet, rowLimit);
        }

		public void ExportToDataSet(System.Data.DataSet dataSet)
        {
            Classes.ImportExport.IoBase rd = new Classes.ImportExport.IoBase(this);
            rd.SpreadsheeToDataSet(dataSet);
        }
		
		public System.Data.DataSet ExportToDataSet()
        {
            Classes.ImportExport.IoBase rd = new Classes.ImportExport.IoBase(this);
            return rd.SpreadsheeToDataSet();
        }
		/// <summary>
		/// Gets the spreadsheet export options
		/// </summary>
		public SpreadsheetOptions Options
		{
			get{return _options;}
		}
		/// <summary>
		/// Gets the spreadsheet global search config
		/// </summary>
		public SearchOptions	SearchOptions
		{
			get{return _searchOptions;}
		}
		/// <summary>
		/// Gets or sets <see cref="T:Workbook"/> currently active in spreadsheet
		/// </summary>
		public Workbook Workbook
		{
			get{return _workbook;}
			set
			{
				this._workbook			= value;
				_workbook.Spreadsheet	= this;
			}
		}
		/// <summary>
		/// Gets Worksheet by it's index
		/// </summary>
		/// <param name="Index">Worksheet index</param>
		/// <returns><see cref="T:Worksheet">Worksheet</see></returns>
		public Worksheet Worksheet(int Index)
		{
			return this._workbook.Worksheets[Index];
		}

		public Worksheets Worksheets { get { return this.Workbook.Worksheets; } }


		/// <summary>
		/// Gets or sets spreadsheet cache type
		/// </summary>
		public CacheType Cache
		{
			get{return _cacheType;}
			set{_cacheType					= value;}
		}
		/// <summary>
		/// Memory usage optimisation
		/// </summary>
		public bool OptimizeMemoryUsageOnSave
		{
			get{return _optimizeMemoryUsageOnSave;}
			set{_optimizeMemoryUsageOnSave	= value;}
		}

		/// <summary>
		/// Destructs Spreadsheet object and releases resources
		/// </summary>
		~Spreadsheet()
		{
			if(InputStream != null)
			{
				InputStream.Close();
				if(_tempFile)
				{
					File.Delete(InputStream.Name);
				}
				InputStream.Dispose();
			}
		}

		/// <summary>
		/// Releases resources
		/// </summary>
		public void Dispose()
		{
			if(InputStream != null)
			{
				InputStream.Close();
				if(_tempFile)
				{
					File.Delete(InputStream.Name);
				}
				InputStream.Dispose();
			}
		}

		/// <summary>
		/// Closes opened spreadsheet if was loaded from file and releases resources
		/// </summary>
		public void Close()
		{
			if(InputStream != null)
			{
				InputStream.Close();
				if(_tempFile)
				{
					File.Delete(InputStream.Name);
				}
			}
		}

		internal Classes.ImportExport.IsReader Isr
		{
			get
			{
				return isr;
			}
		}
	}
}
