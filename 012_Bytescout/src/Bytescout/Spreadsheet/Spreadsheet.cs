using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.BaseClasses;

namespace Bytescout.Spreadsheet
{
	/// <summary>
	/// Contains main properties and methods to work with spreadsheets.
	/// </summary>
	public class Spreadsheet : IDisposable, COM.ISpreadsheet
	{
		#region Fields

		internal const string ComClassGuid = "176B06EB-3629-4e0b-9D2C-E830EE3B1A96";
		internal const string ComInterfaceGuid = "F4F57E53-B91E-4e8a-ADE9-6AEA413D71B9";

		private FileStream _FileStream = null;
		private CacheType _Cache;
		private bool _DeleteTemp = false;

		/// <summary>
		/// Internal document representation.
		/// </summary>
		internal XLSCompoundFile compoundFile;
		internal Workbook activeWorkbook = null;

		/// <summary>
		/// Occurs when new chunk of data has been loaded.
		/// </summary>
		public Progress LoadProgress;

		private string _UserName = "Ivan Denysov";

		private SpreadsheetOptions _SpreadsheetOptions = new SpreadsheetOptions();

		private SearchOptions _SearchOptions = new SearchOptions();

		private IdGenerator _IdGenerator = new IdGenerator();

		internal int rowLimit = 100;

		#endregion

		#region Properties

		/// <summary>
		/// Sets registration name.
		/// </summary>
		public string RegistrationName
		{
			set { }
		}

		internal string GetRegistrationName()
		{
			return "";
		}

		/// <summary>
		/// Sets registration key.
		/// </summary>
		public string RegistrationKey
		{
			set { }
		}

		internal string GetRegistrationKey()
		{
			return "";
		}

		/// <summary>
		/// Gets or sets user name.
		/// </summary>
		public string UserName
		{
			get { return _UserName; }
			set { _UserName = value; }
		}

		#endregion

		#region Constructors and destructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public Spreadsheet()
		{
			activeWorkbook = new Workbook(this);
		}

		#endregion

		#region Document loading members

		/// <summary>
		/// Analyzes specified file.
		/// </summary>
        /// <param name="fs">Stream.</param>
		/// <returns></returns>
		ItemIndex GetFileType(Stream fs)
		{
			byte[] bytes = new byte[8];
			fs.Seek(0, SeekOrigin.Begin);
			fs.Read(bytes, 0, 8);

			if (BitConverter.ToUInt32(bytes, 0) == 0x04034B50)
				return ItemIndex.OpenXML;

			if (BitConverter.ToUInt64(bytes, 0) == 0xE11AB1A1E011CFD0)
				return ItemIndex.OLE;

			if (BitConverter.ToUInt16(bytes, 0) == 0x0809)
				return ItemIndex.Biff8Global;

			byte[] buff;
			int bufferSize = (fs.Length > 256) ? 256 : (int)fs.Length;
			buff = new byte[bufferSize];
			fs.Seek(0, SeekOrigin.Begin);
			fs.Read(buff, 0, bufferSize);

			bool hasZero = true;
			for (int i = 0; i < buff.Length; i++)
			{
				if (buff[i] == 0)
				{
					hasZero = false;
					break;
				}
			}
			if (hasZero)
			{
				bufferSize = (int)fs.Length;
				buff = new byte[bufferSize];
				fs.Seek(0, SeekOrigin.Begin);
				fs.Read(buff, 0, bufferSize);

				using (StreamReader sr = new StreamReader(new MemoryStream(buff)))
				{
					string text = sr.ReadToEnd();
					if (text.IndexOf("<ss:Worksheet") >= 0)
						return ItemIndex.XML;

					if (text.IndexOf("<html") >= 0 || text.IndexOf("<body") >= 0)
						return ItemIndex.HTML;
				}

				return ItemIndex.CSV;
			}

			Encoding coding = null;

			if (buff[0] == 0 && buff[1] == 0 && buff[2] == 0xfe && buff[3] == 0xff)
			{
				coding = Encoding.GetEncoding(65006);
			}
			else if (buff[0] == 0xff && buff[1] == 0xfe && buff[2] == 0 && buff[3] == 0)
			{
				coding = Encoding.GetEncoding(65005);
			}
			else if (buff[0] == 0xfe && buff[1] == 0xff)
			{
				coding = Encoding.Unicode;
			}
			else if (buff[0] == 0xff && buff[1] == 0xfe)
			{
				coding = Encoding.BigEndianUnicode;
			}
			else if (buff[0] == 0xef && buff[1] == 0xbb && buff[2] == 0xbf)
			{
				coding = Encoding.UTF8;
			}
			else if (buff[0] == 0x2b && buff[1] == 0x2f && buff[2] == 0x76)
			{
				coding = Encoding.UTF7;
			}

			if (coding != null)
			{
				bufferSize = (int)fs.Length;
				buff = new byte[bufferSize];
				fs.Seek(0, SeekOrigin.Begin);
				fs.Read(buff, 0, bufferSize);

				using (StreamReader sr = new StreamReader(new MemoryStream(buff), coding))
				{
					string text = sr.ReadToEnd();
					if (text.IndexOf("<ss:Worksheet") >= 0)
						return ItemIndex.XML;

					if (text.IndexOf("<html") >= 0 || text.IndexOf("<body") >= 0)
						return ItemIndex.HTML;
				}

				return ItemIndex.CSV;
			}

			return ItemIndex.Unknown;
		}

		/// <summary>
		/// Loads spreadsheet data from file.
		/// </summary>
		/// <param name="FileName">File name.</param>
		public void LoadFromFile(string FileName)
		{
			LoadFromFile(FileName, CacheType.Memory);
		}

		/// <summary>
		/// Loads spreadsheet data from file.
		/// </summary>
		/// <param name="FileName">File name.</param>
		/// <param name="Delimiter">Delimiter (use only for text and csv files).</param>
		public void LoadFromFile(string FileName, string Delimiter)
		{
			LoadFromFile(FileName, CacheType.Memory, Delimiter);
		}

		/// <summary>
		/// Loads spreadsheet data from file.
		/// </summary>
		/// <param name="FileName">File name.</param>
		/// <param name="Cache">Cache type.</param>
		public void LoadFromFile(string FileName, CacheType Cache)
		{
			LoadFromFile(FileName, CacheType.Memory, ",");
		}

		/// <summary>
		/// Loads spreadsheet data from file.
		/// </summary>
		/// <param name="FileName">File name.</param>
		/// <param name="Cache">Cache type.</param>
		/// <param name="Delimiter">Delimiter (use only for text and csv files).</param>
		public void LoadFromFile(string FileName, CacheType Cache, string Delimiter)
		{
            LoadFromFile(FileName, Cache, Delimiter, Encoding.Default);
		}

		/// <summary>
		/// Loads spreadsheet data from csv file.
		/// </summary>
		/// <param name="FileName">File name.</param>
		/// <param name="Delimiter">Delimiter (use only for text and csv files).</param>
		/// <param name="Encoding">Encoding to use.</param>
		public void LoadFromFile(string FileName, string Delimiter, Encoding Encoding)
		{
            LoadFromFile(FileName, CacheType.Memory, Delimiter, Encoding);
		}

		/// <summary>
		/// Loads spreadsheet data from file.
		/// </summary>
		/// <param name="FileName">File name.</param>
		/// <param name="Cache">Cache type.</param>
		/// <param name="Delimiter">Delimiter (use only for text and csv files).</param>
		/// <param name="Encoding">Encoding to use.</param>
		public void LoadFromFile(string FileName, CacheType Cache, string Delimiter, Encoding Encoding)
		{
            LoadFromFile(FileName, CacheType.Memory, Delimiter, Encoding, "");
		}

		/// <summary>
		/// Loads spreadsheet data from file. Fields with passwords should be set for encrypted files.
		/// </summary>
		/// <param name="FileName">File name.</param>
		/// <param name="Cache">Cache type.</param>
		/// <param name="Delimiter">Delimiter (use only for text and csv files).</param>
		/// <param name="Encoding">Encoding to use.</param>
		public void LoadFromFile(string FileName, CacheType Cache, string Delimiter, Encoding Encoding, string Password)
		{
            activeWorkbook = null;

            compoundFile = null;
			_DeleteTemp = false;
			_Cache = Cache;

            if (!File.Exists(FileName))
                throw new Exception("The file does not exist.");

            FileStream fs = null;
			string fileDir = null;

            try
			{
				fileDir = new FileInfo(FileName).DirectoryName;

                fs = new FileStream(FileName, FileMode.Open, FileAccess.Read);
                switch (GetFileType(fs))
                {
                    case ItemIndex.OpenXML:
                        string ext = Path.GetExtension(FileName).ToLower();
                        if (ext == ".xlsx" || ext == ".xlsm" || ext == ".xls" || ext == ".template")
                        {
                            fs.Seek(0, SeekOrigin.Begin);
                            using (PackageContext xlsr = new PackageContext())
                            {
                                xlsr.ReadStream(fs, Cache == CacheType.Memory);
                                xlsr.Workbook.spreadsheet = this;
                                this.activeWorkbook = xlsr.Workbook;
                            }
                        }
                        else
                        {
                            if (ext == ".ods")
                            {
                                ZippedSpreadsheetReader odsrdr = new ZippedSpreadsheetReader(fs);
                                odsrdr.Spreadsheet = this;
                                this.activeWorkbook = odsrdr.ReadWorkbook();
                            }
                        }
                        break;

                    case ItemIndex.OLE:
                        if (Cache == CacheType.Memory)
                        {
                            System.IO.FileStream fLoadS = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                            byte[] fLoadS_BufBytes = new byte[fLoadS.Length];
                            fLoadS.Read(fLoadS_BufBytes, 0, (int)fLoadS.Length);
                            System.IO.MemoryStream memStr = new System.IO.MemoryStream();
                            memStr.Write(fLoadS_BufBytes, 0, fLoadS_BufBytes.Length);
                            this.compoundFile = new XLSCompoundFile(memStr, false);//memStr не dispose-ится.
                            fLoadS.Close();
                        }
                        else
                        {
                            //генерим имя для временного файла жанробезопасно
                            string TempFileName = System.IO.Path.GetTempFileName();
                            System.IO.File.Copy(FileName, TempFileName, true);
                            //true необходим для того что бы сгенерированый временный файл был перезаписан


                            this._FileStream = new System.IO.FileStream(TempFileName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite);
                            this._DeleteTemp = true;
                            this.compoundFile = new XLSCompoundFile(_FileStream, false);
                        }


                        activeWorkbook = compoundFile.OpenWithPassword(Password, this, Cache == CacheType.Memory);
                        if (activeWorkbook.Initialized == false)
                        {
                            compoundFile = null;
                            activeWorkbook.Initialized = true;
                        }
                        break;
                    case ItemIndex.Biff8Global:
                        BiffStream biffStream;
                        if (Cache == CacheType.Memory)
                        {
                            System.IO.FileStream fLoadS = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                            byte[] fLoadS_BufBytes = new byte[fLoadS.Length];
                            fLoadS.Read(fLoadS_BufBytes, 0, (int)fLoadS.Length);
                            System.IO.MemoryStream memStr = new System.IO.MemoryStream();
                            memStr.Write(fLoadS_BufBytes, 0, fLoadS_BufBytes.Length);
                            biffStream = new BiffStream(memStr);
                            fLoadS.Close();
                        }
                        else
                        {
                            string TempFileName = System.IO.Path.GetTempFileName();
                            System.IO.File.Copy(FileName, TempFileName, true);

                            this._FileStream = new System.IO.FileStream(TempFileName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite);
                            this._DeleteTemp = true;
                            biffStream = new BiffStream(_FileStream);
                        }
                        activeWorkbook = biffStream.LoadWorkbook(Password, this);
                        break;
                    case ItemIndex.CSV:
                        CsvWorkbookReader csvr = new CsvWorkbookReader(FileName, Encoding);
                        csvr.Delimiter = Delimiter;
                        activeWorkbook = csvr.ReadFromStream(this);
                        csvr.Dispose();
                        break;

                    default:
                        throw new SpreadsheetException("Unrecognized file format internal error.");

                }
            }

			catch (SpreadsheetException) { throw; }
			catch (Exception ex) { throw new SpreadsheetException(ex.Message, ex); }
			finally
			{
                if (fs != null)
					fs.Close();
			}
            

			if (activeWorkbook == null)
				throw new SpreadsheetException(String.Format("Unrecognized spreadsheet format: {0}", FileName));
            activeWorkbook.spreadsheet = this;
			activeWorkbook.ThemeName = fileDir;
		}

		/// <summary>
		/// Loads spreadsheet from stream.
		/// </summary>
		/// <param name="AStream">Stream.</param>
		public void LoadFromStream(Stream AStream)
		{
			LoadFromStream(AStream, CacheType.Memory);
		}

		/// <summary>
		/// Loads spreadsheet from stream.
		/// </summary>
		/// <param name="AStream">Stream.</param>
		/// <param name="Cache">Cache.</param>
		public void LoadFromStream(Stream AStream, CacheType Cache)
		{
			LoadFromStream(AStream, CacheType.Memory, "");
		}

		/// <summary>
		/// Loads spreadsheet from stream. Fields with passwords should be set for encrypted file.
		/// </summary>
		/// <param name="AStream">Stream.</param>
		/// <param name="Cache">Cache.</param>
		/// <param name="Password">Password.</param>
		public void LoadFromStream(Stream AStream, CacheType Cache, string Password)
		{
            activeWorkbook = null;
            compoundFile = null;
			_DeleteTemp = false;
			_Cache = Cache;

            ItemIndex fileType = GetFileType(AStream);
			AStream.Seek(0, SeekOrigin.Begin);
            switch (fileType)
            {
                case ItemIndex.OpenXML:
                    try
                    {
                        using (PackageContext xlsr = new PackageContext())
                        {
                            xlsr.ReadStream(AStream, Cache == CacheType.Memory);
                            xlsr.Workbook.spreadsheet = this;
                            activeWorkbook = xlsr.Workbook;
                        }
                    }
                    catch
                    {
                        ZippedSpreadsheetReader odsrdr = new ZippedSpreadsheetReader(AStream);
                        odsrdr.Spreadsheet = this;
                        activeWorkbook = odsrdr.ReadWorkbook();
                    }
                    break;
                case ItemIndex.OLE:
                    byte[] bytes1 = new byte[AStream.Length];
                    AStream.Read(bytes1, 0, (int)AStream.Length);

                    if (_Cache == CacheType.Memory)
                    {
                        System.IO.MemoryStream memStr = new System.IO.MemoryStream();
                        memStr.Write(bytes1, 0, bytes1.Length);
                        this.compoundFile = new XLSCompoundFile(memStr, false);
                    }
                    else
                    {
                        this._FileStream = new FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite);
                        this._FileStream.Write(bytes1, 0, (int)AStream.Length);
                        this._DeleteTemp = true;

                        compoundFile = new XLSCompoundFile(_FileStream, false);
                    }
                    activeWorkbook = this.compoundFile.OpenWithPassword(Password, this, Cache == CacheType.Memory);
                    break;
                case ItemIndex.CSV:
                    {
                        CsvWorkbookReader csvr = new CsvWorkbookReader(AStream);
                        activeWorkbook = csvr.ReadFromStream(this);
                        csvr.Dispose();
                    }
                    break;
                default:
                    throw new Exception("Unsupported format of the incoming stream.");
            }

            activeWorkbook.spreadsheet = this;
		}

		/// <summary>
		/// Loads spreadsheet from stream.
		/// </summary>
		/// <param name="AStream">Stream.</param>
		/// <param name="SType">Type of document in stream.</param>
		public void LoadFromStream(Stream AStream, SpreadsheetFormatType SType)
		{
			LoadFromStream(AStream, SType, CacheType.Memory);
		}

		/// <summary>
		/// Loads spreadsheet from stream.
		/// </summary>
		/// <param name="AStream">Stream.</param>
		/// <param name="SType">Type of document in stream.</param>
		/// <param name="Cache">Cache.</param>
		public void LoadFromStream(Stream AStream, SpreadsheetFormatType SType, CacheType Cache)
		{
			LoadFromStream(AStream, SType, Cache, ",", Encoding.Default);
		}

		/// <summary>
		/// Loads spreadsheet from stream.
		/// </summary>
		/// <param name="AStream">Stream.</param>
		/// <param name="SType">Type of document in stream.</param>
		/// <param name="Delimiter">Delimiter.</param>
		/// <param name="Encoding">Encoding.</param>
		public void LoadFromStream(Stream AStream, SpreadsheetFormatType SType, string Delimiter, Encoding Encoding)
		{
			LoadFromStream(AStream, SType, CacheType.Memory, Delimiter, Encoding);
		}

		/// <summary>
		/// Loads spreadsheet from stream.
		/// </summary>
		/// <param name="AStream">Stream.</param>
		/// <param name="SType">Type of document in stream.</param>
		/// <param name="Cache">Cache.</param>
		/// <param name="Delimiter">Delimiter.</param>
		/// <param name="Encoding">Encoding.</param>
		public void LoadFromStream(Stream AStream, SpreadsheetFormatType SType, CacheType Cache, string Delimiter, Encoding Encoding)
		{
			LoadFromStream(AStream, SType, Cache, Delimiter, Encoding, "");
		}

		/// <summary>
		/// Loads spreadsheet from stream. Fields with passwords should be set for encrypted file.
		/// </summary>
		/// <param name="AStream">Stream.</param>
		/// <param name="SType">Type of document in stream.</param>
		/// <param name="Cache">Cache.</param>
		/// <param name="Delimiter">Delimiter.</param>
		/// <param name="Encoding">Encoding.</param>
		/// <param name="Password">Password.</param>
		public void LoadFromStream(Stream AStream, SpreadsheetFormatType SType, CacheType Cache, string Delimiter, Encoding Encoding, string Password)
		{
			this.activeWorkbook = null;
			this.compoundFile = null;
			this._DeleteTemp = false;
			this._Cache = Cache;

			AStream.Seek(0, SeekOrigin.Begin);

			try
			{
				switch (SType)
				{
					case SpreadsheetFormatType.CSV:

						CsvWorkbookReader csvr = new CsvWorkbookReader(AStream, Encoding);
            			csvr.Delimiter = Delimiter;
						activeWorkbook = csvr.ReadFromStream(this);
						csvr.Dispose();
						break;
					case SpreadsheetFormatType.XLS:
						{
							byte[] bytes1 = new byte[AStream.Length];
							AStream.Read(bytes1, 0, (int)AStream.Length);
							
							if (_Cache == CacheType.Memory)
							{
								System.IO.MemoryStream memStr = new System.IO.MemoryStream();
								memStr.Write(bytes1, 0, bytes1.Length);
								this.compoundFile = new XLSCompoundFile(memStr, false);
							}
							else
							{
								this._FileStream = new FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite);
								this._FileStream.Write(bytes1, 0, (int)AStream.Length);
                                this._DeleteTemp = true;
								
								compoundFile = new XLSCompoundFile(_FileStream, false);
							}
							activeWorkbook = this.compoundFile.ReadWorkbook(this);
						}
						break;
					case SpreadsheetFormatType.XLSX:
						byte[] buff = new byte[8];
						AStream.Read(buff, 0, 8);
						AStream.Seek(0, SeekOrigin.Begin);

						if (BitConverter.ToUInt64(buff, 0) == 0xE11AB1A1E011CFD0)//OLE-file-Биффятина-крякозябра
						{
							byte[] bytes1 = new byte[AStream.Length];
							AStream.Read(bytes1, 0, (int)AStream.Length);

							if (_Cache == CacheType.Memory)
							{
								System.IO.MemoryStream memStr = new System.IO.MemoryStream();
								memStr.Write(bytes1, 0, bytes1.Length);
								this.compoundFile = new XLSCompoundFile(memStr, false);
							}
							else
							{
								this._FileStream = new FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite);
								this._FileStream.Write(bytes1, 0, (int)AStream.Length);
								this._DeleteTemp = true;

								compoundFile = new XLSCompoundFile(_FileStream, false);
							}
							activeWorkbook = this.compoundFile.OpenWithPassword(Password, this, Cache == CacheType.Memory);
						}
						else
						{
							using (PackageContext xlsr = new PackageContext())
							{
								xlsr.ReadStream(AStream, Cache == CacheType.Memory);
								xlsr.Workbook.spreadsheet = this;
								activeWorkbook = xlsr.Workbook;
							}
						}
						break;
					case SpreadsheetFormatType.ODS:
						ZippedSpreadsheetReader odsrdr = new ZippedSpreadsheetReader(AStream);
						odsrdr.Spreadsheet = this;
						activeWorkbook = odsrdr.ReadWorkbook();
						break;
				}

				activeWorkbook.spreadsheet = this;
			}
			catch (SpreadsheetException) { throw; }
			catch (Exception ex) { throw new SpreadsheetException(ex.Message, ex); }
		}

		private void DocumentActivityFix()
		{
			ushort passwordHash = activeWorkbook.ModificationPasswordHash;

			if (passwordHash != 0)
			{
				if (activeWorkbook.Password == String.Empty)
					activeWorkbook.Password = KeyDerivation.DefaultKeyText;
			}
		}

		private void ShowErrorList()
		{
			string errorText = ContentGenerator.Generate(false, false);
			if (errorText == null) return;

			Worksheet wsErrorsList = activeWorkbook.Worksheets.ByName("Errors list");
			if (wsErrorsList != null) return;

			wsErrorsList = activeWorkbook.Worksheets.Add("Errors list");
			for (int i = 0; i < 15; i++)
			{
				wsErrorsList.Cell(i, 0).Value = "Error" + errorText;
				wsErrorsList.Cell(i, 0).Font = new System.Drawing.Font("Arial", 12, System.Drawing.FontStyle.Bold);
				wsErrorsList.Cell(i, 0).FontColor = System.Drawing.Color.Red;
			}
		}

		#region Making an action before saving.

		private void SaveActionMake()
		{
			int aci = activeWorkbook.WindowWidth;
			int wCount = activeWorkbook.Worksheets.Count;
			if (aci < wCount) return;

			for (int j = 0; j < activeWorkbook.Worksheets.Count; j++)
			{
				if (activeWorkbook.Worksheets[j].Visible == SHEETVISIBILITY.Visible)
				{
					activeWorkbook.Worksheets[j].Active = true;
					return;
				}
			}
		}

		#endregion

		internal int GetWorksheetCount()
		{
			return this.Workbook.Worksheets.Count;
		}

		#endregion

		#region Saving data to files and Streams

		#region XLS

		/// <summary>
		/// Saves a spreadsheet in the XLS format.
		/// </summary>
		/// <param name="FileName">File name.</param>
		public void SaveAsXLS(string FileName)
		{
			DocumentActivityFix();
			SaveActionMake();
			if (_SpreadsheetOptions.AutoFitRowsBeforeSave)
			{
				activeWorkbook.AutoFitAllRows();
			}

			FileStream outStream;
			if (compoundFile == null) //создаем с нуля если файл не был загружен
			{
				outStream = new System.IO.FileStream(FileName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
				compoundFile = new XLSCompoundFile(outStream, true);
				compoundFile.SaveWorkbook(activeWorkbook);
			}
			else
			{
				outStream = new System.IO.FileStream(FileName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
				compoundFile.WriteWorkbook(outStream, activeWorkbook);
			}
			outStream.Close();
		}

		#endregion

		#region XML

		/// <summary>
		/// Not Supported.
		/// </summary>
		/// <param name="FileName">File name.</param>
		/// <param name="SheetIndex">Sheet index.</param>
		public void SaveAsXML(string FileName, int SheetIndex)
		{
			activeWorkbook.Worksheets[SheetIndex].SaveAsXML(FileName);
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		/// <param name="FileName">File name.</param>
		/// <param name="SheetIndex">Sheet index.</param>
		/// <param name="encoding">Encoding.</param>
		public void SaveAsXML(string FileName, int SheetIndex, Encoding encoding)
		{
            activeWorkbook.Worksheets[SheetIndex].SaveAsXML(FileName, encoding);
		}

		#endregion

		#region CSV

		/// <summary>
		/// Saves a spreadsheet to the CSV specified file.
		/// </summary>
		/// <param name="FileName">File name.</param>
		/// <param name="SheetIndex">Sheet index. Use it if you need to save particular sheet. Default is 0 - first sheet.</param>
		public void SaveAsCSV(string FileName, int SheetIndex)
		{
			activeWorkbook.Worksheets[SheetIndex].SaveAsCSV(FileName);
		}

		/// <summary>
		/// Saves a spreadsheet to the CSV specified file.
		/// </summary>
		/// <param name="FileName">File name.</param>
		/// <param name="SheetIndex">Sheet index. Use it if you need to save particular sheet. Default is 0 - first sheet.</param>
		/// <param name="Delimiter">Delimiter used to separate cell values. Default is comma.</param>
		public void SaveAsCSV(string FileName, int SheetIndex, string Delimiter)
		{
			activeWorkbook.Worksheets[SheetIndex].SaveAsCSV(FileName, Delimiter);
		}

		/// <summary>
		/// Saves a spreadsheet to the CSV specified file.
		/// </summary>
		/// <param name="FileName">File name.</param>
		/// <param name="SheetIndex">Sheet index. Use it if you need to save particular sheet. Default is 0 - first sheet.</param>
		/// <param name="Delimiter">Delimiter used to separate cell values. Default is comma.</param>
		/// <param name="Quote">Quote symbol. This symbol will be used to quote cell values if required. Default is " - double quotes.</param>
		public void SaveAsCSV(string FileName, int SheetIndex, string Delimiter, string Quote)
		{
			activeWorkbook.Worksheets[SheetIndex].SaveAsCSV(FileName, Delimiter, Quote);
		}

		/// <summary>
		/// Saves a spreadsheet to the CSV specified file.
		/// </summary>
		/// <param name="FileName">File name.</param>
		/// <param name="SheetIndex">Sheet index. Use it if you need to save particular sheet. Default is 0 - first sheet.</param>
		/// <param name="Delimiter">Delimiter used to separate cell values. Default is comma.</param>
		/// <param name="Quote">Quote symbol. This symbol will be used to quote cell values if required. Default is " - double quotes.</param>
		/// <param name="encoding">Encoding method to use when saving.</param>
		public void SaveAsCSV(string FileName, int SheetIndex, string Delimiter, string Quote, Encoding encoding)
		{
			activeWorkbook.Worksheets[SheetIndex].SaveAsCSV(FileName, Delimiter, Quote, encoding);
		}

		#endregion

		#region TXT

		/// <summary>
		/// Saves a spreadsheet to the TXT specified file.
		/// </summary>
		/// <param name="FileName">File name.</param>
		/// <param name="SheetIndex">Sheet index. Use it if you need to save particular sheet. Default is 0 - first sheet.</param>
		public void SaveAsTXT(string FileName, int SheetIndex)
		{
			activeWorkbook.Worksheets[SheetIndex].SaveAsTXT(FileName);
		}

		/// <summary>
		/// Saves a spreadsheet to the TXT specified file.
		/// </summary>
		/// <param name="FileName">File name.</param>
		/// <param name="SheetIndex">Sheet index. Use it if you need to save particular sheet. Default is 0 - first sheet.</param>
		/// <param name="Delimiter">Delimiter used to separate cell values. Default is "\t" (Tab).</param>
		public void SaveAsTXT(string FileName, int SheetIndex, string Delimiter)
		{
            activeWorkbook.Worksheets[SheetIndex].SaveAsTXT(FileName, Delimiter);
		}

		/// <summary>
		/// Saves a spreadsheet to the TXT specified file.
		/// </summary>
		/// <param name="FileName">File name.</param>
		/// <param name="SheetIndex">Sheet index. Use it if you need to save particular sheet. Default is 0 - first sheet.</param>
		/// <param name="Delimiter">Delimiter used to separate cell values. Default is "\t" (Tab).</param>
		/// <param name="QuoteSymbol">Quote symbol. This symbol will be used to quote cell values if required. Default is " - double quotes.</param>
		public void SaveAsTXT(string FileName, int SheetIndex, string Delimiter, string QuoteSymbol)
		{
            activeWorkbook.Worksheets[SheetIndex].SaveAsTXT(FileName, Delimiter, QuoteSymbol);
		}

		/// <summary>
		/// Saves a spreadsheet to the text specified file.
		/// </summary>
		/// <param name="FileName">File name.</param>
		/// <param name="SheetIndex">Sheet index. Use it if you need to save particular sheet. Default is 0 - first sheet.</param>
		/// <param name="Delimiter">Delimiter used to separate cell values. Default is "\t" (tab).</param>
		/// <param name="QuoteSymbol">Quote symbol. This symbol will be used to quote cell values if required. Default is " - double quotes.</param>
		/// <param name="encoding">Encoding method to use when saving.</param>
		public void SaveAsTXT(string FileName, int SheetIndex, string Delimiter, string QuoteSymbol, Encoding encoding)
		{
            activeWorkbook.Worksheets[SheetIndex].SaveAsTXT(FileName, Delimiter, QuoteSymbol, encoding);
		}

		#endregion

		#region HTML

        /// <summary>
        /// Сохраняет спрэдшит в файл(-ы) формата HTML.
        /// </summary>
        /// <param name="fileName">Название файла для сохранения.</param>
        /// <returns>Returns list of filenames created when saving.</returns>
        public string[] SaveAsHTML(string fileName)
        {
            return SaveAsHTML(fileName, true);
        }

        /// <summary>
        /// Сохраняет спрэдшит в файл(-ы) формата HTML задавая необходимости создания ссылок на соседние файлы.
        /// </summary>
        /// <param name="fileName">Название файла для сохранения.</param>
        /// <param name="createNavigationLinks">Create navigation links in saved HTML files.</param>
        /// <returns>Returns list of filenames created when saving.</returns>
        public string[] SaveAsHTML(string fileName, bool createNavigationLinks)
        {
            if (Directory.Exists(fileName))
            {
                throw new ArgumentException("Wrong file name: the specified name is a directory name.");
            }
            string[] arrayFileNames = new string[this.activeWorkbook.Worksheets.Count];
            //Кешируем все имена файлов.
            string[] arrWrkShtNames = new string[this.activeWorkbook.Worksheets.Count];
            for (int i = 0; i < this.activeWorkbook.Worksheets.Count; i++)
            {
                string shtFile = this.activeWorkbook.Worksheets[i].Name;
                string baseFileName = Path.GetFileNameWithoutExtension(fileName);

                string fileExt = Path.GetExtension(fileName);

                string fileDirectory = Path.GetDirectoryName(Path.GetFullPath(fileName));

                if (fileExt == "") fileExt = ".html";

                if (i == 0)
                {
                    arrayFileNames[i] = Path.GetFullPath(fileName);
                }
                else
                {
                    arrayFileNames[i] = Path.Combine(fileDirectory, baseFileName + shtFile + (i + 1).ToString() + fileExt);
                }

                arrWrkShtNames[i] = shtFile;
            }

            this.activeWorkbook.styleFonts = new FontCollection();
            this.activeWorkbook.styleTable = new FormatRegistry();
            this.activeWorkbook.RemapStyleIndices(this.activeWorkbook.styleFonts, this.activeWorkbook.styleTable);
            try
            {
                for (int i = 0; i < this.activeWorkbook.Worksheets.Count; i++)
                {
                    using (StreamWriter sr = new StreamWriter(arrayFileNames[i], false, Encoding.UTF8))
                    {
                        if (createNavigationLinks)
                        {
                            this.activeWorkbook.Worksheets[i].WriteHtmlDocument(sr, arrWrkShtNames, arrayFileNames, i);
                        }
                        else
                        {
                            this.activeWorkbook.Worksheets[i].WriteHtmlDocument(sr, null, null, -1);
                        }
                        sr.Close();
                    }
                }
            }
            finally
            {
                this.activeWorkbook.styleFonts = null;
                this.activeWorkbook.styleTable = null;
            }
            return arrayFileNames;
        }

		#endregion

		#region PDF

		/// <summary>
		/// Is not supported (used for ActiveX version compatibility).
		/// </summary>
		/// <param name="FileName">File name.</param>
		public void SaveAsPDF(string FileName)
		{
			throw new Exception("Saving as Adobe PDF files is not supported (used for ActiveX version compatibility).");
		}

		/// <summary>
		/// Is not supported (used for ActiveX version compatibility).
		/// </summary>
		/// <param name="FileName">File name.</param>
		/// <param name="autoSize">Not used.</param>
		public void SaveAsPDF(string FileName, bool autoSize)
		{
			throw new Exception("Saving as Adobe PDF files is not supported (used for ActiveX version compatibility).");
		}

		#endregion

		#region XLSX

		/// <summary>
		/// Saves a spreadsheet in the XLSX format.
		/// </summary>
		/// <param name="FileName">File name.</param>
		public void SaveAsXLSX(string FileName)
		{
            DocumentActivityFix();
            if (activeWorkbook.Password != null && activeWorkbook.Password != string.Empty)
            {
                SaveAsXLSX(FileName, activeWorkbook.Password);
                return;
            }

            SaveAsXLSX((object)FileName);
		}

        private void SaveAsXLSX(object o)
        {
            ShowErrorList();
            SaveActionMake();
            if (_SpreadsheetOptions.AutoFitRowsBeforeSave)
                activeWorkbook.AutoFitAllRows();

            using (PackageContext xlsxr = new PackageContext())
            {
                if (o is string)
                    xlsxr.SaveToFile(this, o as string);
                else
                    xlsxr.SaveToStream(this, o as Stream);
            }
        }

		/// <summary>
		/// Saves a spreadsheet in the XLSX format and encrypts it with Microsoft Office Open XML Encryption.
		/// </summary>
		/// <param name="FileName">File name.</param>
		/// <param name="Password">Password to encrypt the spreadsheet.</param>
		public void SaveAsXLSX(string FileName, string Password)
		{
            SaveAsXLSXEncrypted(FileName, Password);
		}

        private void SaveAsXLSXEncrypted(object _out, string Password)
        {
            MemoryStream ms = new MemoryStream();
            SaveAsXLSX(ms);

            Stream destination = (_out is string) ? new FileStream(_out as string, FileMode.CreateNew, FileAccess.ReadWrite) : _out as Stream;

            EncryptedCompoundFile encrypted = new EncryptedCompoundFile(destination, true);
            encrypted.WriteEncrypted(ms, Password);
        }
		#endregion

		#region SaveAs

        /// <summary>
        /// Saves the spreadsheet to the specified file in the specified format.
        /// </summary>
        /// <param name="FileName">File name.</param>
        /// <param name="SType">Format to save the spreadsheet in.</param>
        public void SaveAs(string FileName, SpreadsheetFormatType SType)
        {
            switch (SType)
            {
                case SpreadsheetFormatType.XLS:  SaveAsXLS(FileName); break;
                case SpreadsheetFormatType.XLSX: SaveAsXLSX(FileName); break;
                case SpreadsheetFormatType.XML:  SaveAsXML(FileName, 0); break;
                case SpreadsheetFormatType.CSV:  SaveAsCSV(FileName, 0); break;
                case SpreadsheetFormatType.TXT:  SaveAsTXT(FileName, 0); break;
                case SpreadsheetFormatType.HTML: SaveAsHTML(FileName); break;
                default: throw new SpreadsheetException("Unsupported formast.");
            }

        }

        /// <summary> 
        /// Saves the spreadsheet to the specified file. Spreadsheet format will be determined from file extention.
        /// </summary> 
        /// <param name="FileName">File name.</param>
        public void SaveAs(string FileName)
        {
            string ext = Path.GetExtension(FileName);
            if (ext == null) throw new SpreadsheetException("File has no extention.");

            SpreadsheetFormatType sfType = SpreadsheetFormatType.Unknown;

            switch (ext.ToUpper())
            {
                case ".XLS": sfType = SpreadsheetFormatType.XLS; break;
                case ".XLSM":
                case ".XLSX": sfType = SpreadsheetFormatType.XLSX; break;
                case ".XML": sfType = SpreadsheetFormatType.XML; break;
                case ".CSV": sfType = SpreadsheetFormatType.CSV; break;
                case ".TXT": sfType = SpreadsheetFormatType.TXT; break;
                case ".HTML": 
                case ".HTM": sfType = SpreadsheetFormatType.HTML; break;
                case ".ODS": sfType = SpreadsheetFormatType.ODS; break;
            }

            SaveAs(FileName, sfType);
        }

		#endregion

		#region SavingToStreams

		#region XLS

		/// <summary>
		/// Saves a spreadsheet in the XLS format to a stream.
		/// </summary>
		/// <param name="AStream">Stream.</param>
		public void SaveToStreamXLS(Stream AStream)
		{
            DocumentActivityFix();

            SaveActionMake();

			if (compoundFile == null)
			{
                compoundFile = new XLSCompoundFile(AStream, true);
				compoundFile.SaveWorkbook(activeWorkbook);
				return;
			}

			//перед сохранением необходимо обнулить длину потока
			AStream.SetLength(0);
			compoundFile.WriteWorkbook(AStream, activeWorkbook);
			AStream.Flush();
		}

		#endregion

		#region XLSX

        /// <summary>
        /// Saves a spreadsheet in the XLSX format to a stream.
        /// </summary>
        /// <param name="stream">Stream.</param>
        public void SaveToStreamXLSX(Stream stream)
        {
            DocumentActivityFix();
            if (activeWorkbook.Password != null && activeWorkbook.Password != String.Empty)
            {
                SaveAsXLSXEncrypted(stream, activeWorkbook.Password);
                return;
            }

            SaveAsXLSX(stream);
        }

		/// <summary>
		/// Saves a spreadsheet in the XLSX format and encrypts it with Microsoft Office Open XML Encryption.
		/// </summary>
		/// <param name="stream">Stream.</param>
		/// <param name="Password">Password to encrypt the spreadsheet.</param>
        public void SaveToStreamXLSX(Stream stream, string Password)
        {
			SaveAsXLSXEncrypted(stream, Password);
        }

		#endregion

		#region XML
		/// <summary>
		/// Not supported.
		/// </summary>
		/// <param name="AStream"></param>
		/// <param name="SheetIndex"></param>
		public void SaveToStreamXML(Stream AStream, int SheetIndex)
		{
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		/// <param name="AStream"></param>
		/// <param name="SheetIndex"></param>
		/// <param name="encoding"></param>
		public void SaveToStreamXML(Stream AStream, int SheetIndex, Encoding encoding)
		{
		}
		#endregion

		#region HTML

		/// <summary>
		/// Not supported.
		/// </summary>
		/// <param name="stream"></param>
		public void SaveToStreamHTML(Stream stream) { }
		
		/// <summary>
		/// Not supported.
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="sheet"></param>
		public void SaveToStreamHTML(Stream stream, int sheet) { }

		#endregion

		#region CSV

		/// <summary>
		/// Not supported.
		/// </summary>
		/// <param name="AStream"></param>
		/// <param name="SheetIndex"></param>
		public void SaveToStreamCSV(Stream AStream, int SheetIndex)
		{
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		/// <param name="AStream"></param>
		/// <param name="SheetIndex"></param>
		/// <param name="Delimiter"></param>
		public void SaveToStreamCSV(Stream AStream, int SheetIndex, string Delimiter)
		{
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		/// <param name="AStream"></param>
		/// <param name="SheetIndex"></param>
		/// <param name="Delimiter"></param>
		/// <param name="Quote"></param>
		public void SaveToStreamCSV(Stream AStream, int SheetIndex, string Delimiter, string Quote)
		{
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		/// <param name="AStream"></param>
		/// <param name="SheetIndex"></param>
		/// <param name="Delimiter"></param>
		/// <param name="Quote"></param>
		/// <param name="encoding"></param>
		public void SaveToStreamCSV(Stream AStream, int SheetIndex, string Delimiter, string Quote, Encoding encoding)
		{
		}

		#endregion

		#region TXT

		/// <summary>
		/// Not supported.
		/// </summary>
		/// <param name="AStream"></param>
		/// <param name="SheetIndex"></param>
		public void SaveToStreamTXT(Stream AStream, int SheetIndex)
		{
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		/// <param name="AStream"></param>
		/// <param name="SheetIndex"></param>
		/// <param name="Delimiter"></param>
		public void SaveToStreamTXT(Stream AStream, int SheetIndex, string Delimiter)
		{
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		/// <param name="AStream"></param>
		/// <param name="SheetIndex"></param>
		/// <param name="Delimiter"></param>
		/// <param name="QuoteSymbol"></param>
		public void SaveToStreamTXT(Stream AStream, int SheetIndex, string Delimiter, string QuoteSymbol)
		{
		}

		/// <summary>
		/// Not supported.
		/// </summary>
		/// <param name="AStream"></param>
		/// <param name="SheetIndex"></param>
		/// <param name="Delimiter"></param>
		/// <param name="QuoteSymbol"></param>
		/// <param name="encoding"></param>
		public void SaveToStreamTXT(Stream AStream, int SheetIndex, string Delimiter, string QuoteSymbol, Encoding encoding)
		{
		}

		#endregion

		#region SaveToStream

		/// <summary>
		/// Saves a spreadsheet in the XLS format to a stream.
		/// </summary>
		/// <param name="AStream">Stream.</param>
		public void SaveToStream(Stream AStream)
		{
			SaveToStreamXLS(AStream);
		}

        /// <summary>
        /// Saves a spreadsheet as a stream in the specified format.
        /// </summary>
        /// <param name="AStream">Stream.</param>
        /// <param name="SType">Format to save the spreadsheet in.</param>
        public void SaveToStream(Stream AStream, SpreadsheetFormatType SType)
        {
            switch (SType)
            {
                case SpreadsheetFormatType.XLS: SaveToStreamXLS(AStream); break;
                case SpreadsheetFormatType.XLSX: SaveToStreamXLSX(AStream); break;
                case SpreadsheetFormatType.XML: SaveToStreamXML(AStream, 0); break;
                case SpreadsheetFormatType.CSV: SaveToStreamCSV(AStream, 0); break;
                case SpreadsheetFormatType.TXT: SaveToStreamTXT(AStream, 0); break;
                case SpreadsheetFormatType.HTML: SaveToStreamHTML(AStream); break;
                default: throw new SpreadsheetException("Unsupported formast.");
            }

        }

		#endregion

		#region GetAsBytesArray

		/// <summary>
		/// Saves a spreadsheet as a array of bytes.
		/// </summary>
		/// <returns>Array of bytes.</returns>
		public byte[] GetAsBytesArray(SpreadsheetFormatType type)
		{
			byte[] outBytes = null;
			using (MemoryStream stream = new MemoryStream())
			{
				this.SaveToStream(stream, type);
				outBytes = stream.ToArray();
			}
			return outBytes;
		}

		/// <summary>
		/// Saves a spreadsheet as a array of bytes.
		/// </summary>
		/// <returns>Array of bytes.</returns>
		public byte[] GetAsBytesArrayXLS()
		{
			return this.GetAsBytesArray(SpreadsheetFormatType.XLS);
		}

		/// <summary>
		/// Saves a spreadsheet as a array of bytes.
		/// </summary>
		/// <returns>Array of bytes.</returns>
		public byte[] GetAsBytesArrayXLSX()
		{
			return this.GetAsBytesArray(SpreadsheetFormatType.XLSX);
		}

		/// <summary>
		/// Saves a spreadsheet as a array of bytes.
		/// </summary>
		/// <returns>Array of bytes.</returns>
		public byte[] GetAsBytesArrayCSV()
		{
			return this.GetAsBytesArray(SpreadsheetFormatType.CSV);
		}

		/// <summary>
		/// Saves a spreadsheet as a array of bytes.
		/// </summary>
		/// <returns>Array of bytes.</returns>
		public byte[] GetAsBytesArrayTXT()
		{
			return this.GetAsBytesArray(SpreadsheetFormatType.TXT);
		}

		/// <summary>
		/// Saves a spreadsheet as a array of bytes.
		/// </summary>
		/// <returns>Array of bytes.</returns>
		public byte[] GetAsBytesArrayXML()
		{
			return this.GetAsBytesArray(SpreadsheetFormatType.XML);
		}

		/// <summary>
		/// Saves a spreadsheet as a array of bytes.
		/// </summary>
		/// <returns>Array of bytes.</returns>
		public byte[] GetAsBytesArrayHTML()
		{
			return this.GetAsBytesArray(SpreadsheetFormatType.HTML);
		}

		/// <summary>
		/// Saves a worksheet as a array of bytes.
		/// </summary> 
		/// <param name="worksheetIndex">Index of the worksheet to save as array of bytes.</param>
		/// <returns>Array of bytes with specified worksheet.</returns>
		public byte[] GetAsBytesArrayHTML(int worksheetIndex)
		{
			return this.activeWorkbook.Worksheets[worksheetIndex].GetAsBytesArrayHTML();
		}

		#endregion

		#endregion

		#endregion

		#region Import and export members

		#region IList
		/// <summary>
		/// Imports data from an IList to the Cells 
		/// </summary>
		/// <param name="list"></param>
		public void ImportFromList(IList list)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			arrOf.WriteListToFirstSheet(list);
		}

		/// <summary>
		/// Imports data from an IList to the Cells 
		/// </summary>
		/// <param name="list"></param>
		public void ImportFromList(IList list, int worksheetIndex)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			arrOf.WriteListToSheetIndex(list, worksheetIndex);
		}

		/// <summary>
		/// Imports data from an IList to the Cells 
		/// </summary>
		/// <param name="list">Input List.</param>
		/// <param name="worksheetName">Name of the worksheetName where data will be imported to.</param>
		public void ImportFromList(IList list, string worksheetName)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			arrOf.WriteListToSheetName(list, worksheetName);
		}

		/// <summary>
		/// Exports to List with strings from ActiveWorksheet
		/// </summary>
		/// <param name="list"></param>
		public void ExportToList(IList list)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			arrOf.WriteListToFirstSheetIndex(list);
		}

		/// <summary>
		/// Exports to List with strings from specified worksheet
		/// </summary>
		/// <param name="list"></param>
		/// <param name="worksheetName"></param>
		public void ExportToList(IList list, string worksheetName)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			arrOf.WriteListToSheetByName(list, worksheetName);
		}

		/// <summary>
		/// Exports to List with strings
		/// </summary>
		/// <param name="list"></param>
		/// <param name="worksheetIndex"></param>
		public void ExportToList(IList list, int worksheetIndex)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			arrOf.WriteListToSheetByIndex(list, worksheetIndex);
		}
		#endregion

		#region Jagged array

		/// <summary>
		/// Imports data from string[][] to Cells. The first array's dimension equals to number of rows, second one -- to number of columns.
		/// </summary>
		/// <param name="array"></param>
		[ComVisible(false)]
		public void ImportFromJaggedArray(string[][] array)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			arrOf.WriteJaggedToFirstSheet(array);
		}


		/// <summary>
		/// Imports data from string[][] to Cells
		/// </summary> 
		/// <param name="array">Input Array</param> 
		/// <param name="worksheetIndex">Sets the worksheet number where data will be imported.</param>
		[ComVisible(false)]
		public void ImportFromJaggedArray(string[][] array, int worksheetIndex)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			arrOf.WriteJaggedToSheetIndex(array, worksheetIndex);
		}

		/// <summary>
		/// Imports data from string[][] to Cells
		/// </summary> 
		/// <param name="array">Input Array</param> 
		/// <param name="worksheetName">Sets the worksheet where data will be imported.</param>
		[ComVisible(false)]
		public void ImportFromJaggedArray(string[][] array, string worksheetName)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			arrOf.WriteJaggedToSheetName(array, worksheetName);
		}


		/// <summary>
		/// Exports to string[][] with strings from ActiveWorksheet. The first array's dimension equals to number of rows, second one -- to number of columns.
		/// </summary>
		[ComVisible(false)]
		public string[][] ExportToJaggedArray()
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			return arrOf.ReadJaggedFromFirstSheet();
		}

		/// <summary>
		/// Exports to string[][] cells from specified Worksheet.
		/// </summary>
		/// <param name="worksheetName"></param>
		[ComVisible(false)]
		public string[][] ExportToJaggedArray(string worksheetName)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			return arrOf.ReadJaggedFromSheetName(worksheetName);
		}


		/// <summary>
		/// Exports to string[][] cells from specified Worksheet. 
		/// The first array's dimension equals to number of rows, second one -- to number of columns.
		/// </summary>
		/// <param name="worksheetIndex">Sets the worksheet number, which should be exported.</param>
		[ComVisible(false)]
		public string[][] ExportToJaggedArray(int worksheetIndex)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			return arrOf.ReadJaggedFromSheetIndex(worksheetIndex);
		}

		#endregion

		#region 2D-array

		/// <summary>
		/// Import data to Worksheet.Cells from two-dimensional array with String values.
		/// </summary>
		/// <param name="array"></param>
		public void ImportFrom2DArray(string[,] array)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			arrOf.WriteRectangularToFirstSheet(array);
		}

		/// <summary>
		/// Import to specified Worksheet.Cells from two-dimensional array with string values.
		/// </summary>
		/// <param name="array"></param>
		/// <param name="worksheetIndex"></param>
		public void ImportFrom2DArray(string[,] array, int worksheetIndex)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			arrOf.WriteRectangularToSheetIndex(array, worksheetIndex);
		}

		/// <summary>
		/// Import to specified Worksheet.Cells from two-dimensional array with string values.
		/// </summary>
		/// <param name="array"></param>
		/// <param name="worksheetName"></param>
		public void ImportFrom2DArray(string[,] array, string worksheetName)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			arrOf.WriteRectangularToSheetName(array, worksheetName);
		}

		/// <summary>
		/// Exports to string[,] cells with values from ActiveWorksheet.
		/// </summary>
		/// <returns></returns>
		public string[,] ExportTo2DArray()
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			return arrOf.ReadRectangularFromFirstSheet();
		}

		/// <summary>
		/// Exports to string[,] cells with values from specified worksheet.
		/// </summary>
		/// <param name="worksheetName"></param>
		public string[,] ExportTo2DArray(string worksheetName)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			return arrOf.ReadRectangularFromSheetName(worksheetName);
		}

		/// <summary>
		/// Exports to string[,] cells with values from specified worksheet.
		/// </summary>
		/// <param name="worksheetIndex"></param>
		public string[,] ExportTo2DArray(int worksheetIndex)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			return arrOf.ReadRectangularFromSheetIndex(worksheetIndex);
		}
		#endregion

		#region DataTable

		/// <summary>
		/// Import data  from DataTable to cells
		/// </summary>
		/// <param name="dataTable">Source Datatable</param>
		public void ImportFromDataTable(DataTable dataTable)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			arrOf.WriteTableToFirstSheet(dataTable);
		}

		/// <summary>
		/// Import data  from DataTable to cells
		/// </summary>
		/// <param name="dataTable">Source Datatable</param>
		/// <param name="rowLimit">Number of rows to import. If is equal to 0 all rows of datatable are imported</param>
		public void ImportFromDataTable(DataTable dataTable, uint rowLimit)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			arrOf.WriteTableWithRowLimit(dataTable, rowLimit);
		}

		/// <summary>
		/// Import data  from DataTable to cells
		/// </summary>
		/// <param name="dataTable">Source Datatable</param>
		/// <param name="worksheetName">Destination worksheet name</param>
		public void ImportFromDataTable(DataTable dataTable, string worksheetName)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			arrOf.WriteTableToSheetName(dataTable, worksheetName);
		}

		/// <summary>
		/// Import data  from DataTable to cells
		/// </summary>
		/// <param name="dataTable"></param>
		/// <param name="worksheetIndex"></param>
		public void ImportFromDataTable(DataTable dataTable, int worksheetIndex)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			arrOf.WriteTableToSheetIndex(dataTable, worksheetIndex);
		}

		/// <summary>
		/// Export the data of a worksheet as JSON: an array with one object per row of the used
		/// range, holding a "column&lt;index&gt;" property per column.
		/// </summary>
		/// <param name="worksheetIndex">Index of the worksheet to export</param>
		public string ExportToJSON(int worksheetIndex)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			return arrOf.ReadJsonFromSheetIndex(worksheetIndex);
		}

		/// <summary>
		/// Export from ActiveWorksheet to a DataTable
		/// </summary>
		/// <returns>DataTable</returns>
		public DataTable ExportToDataTable()
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			return arrOf.ReadFirstSheetAsTable();
		}

		/// <summary>
		/// Export data to a DataTable
		/// </summary>
		/// <param name="worksheetIndex">Index of the worksheet to export</param>
		/// <returns>DataTable</returns>
		public DataTable ExportToDataTable(int worksheetIndex)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			return arrOf.ReadTableFromSheetIndex(worksheetIndex, false);
		}


		/// <summary>
		/// Export data to a DataTable
		/// </summary>
		/// <param name="worksheetIndex"></param>
		/// <param name="FirstRowAsHeader"></param>
		public DataTable ExportToDataTable(int worksheetIndex, bool FirstRowAsHeader)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			return arrOf.ReadTableFromSheetIndex(worksheetIndex, FirstRowAsHeader);
		}

		/// <summary>
		/// Export data to a DataTable
		/// </summary>
		/// <param name="worksheetName"></param>
		public DataTable ExportToDataTable(string worksheetName)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			return arrOf.ReadTableFromSheetName(worksheetName, false);
		}

		/// <summary>
		/// Export data to a DataTable
		/// </summary>
		/// <param name="worksheetName"></param>
		/// <param name="FirstRowAsHeader"></param>
		public DataTable ExportToDataTable(string worksheetName, bool FirstRowAsHeader)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			return arrOf.ReadTableFromSheetName(worksheetName, FirstRowAsHeader);
		}

		#endregion

		#region DataSet

		/// <summary>
		/// Import DataSet to cells
		/// </summary>
		/// <param name="dataSet">DataSet</param>
		public void ImportFromDataSet(DataSet dataSet)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			arrOf.WriteDataSetToWorkbook(dataSet);
		}

		/// <summary>
		/// Import DataSet to cells
		/// </summary>
		/// <param name="dataSet">DataSet</param>
		/// <param name="rowLimit">Number of rows to import from dataSet.Tables[0]</param>
		public void ImportFromDataSet(DataSet dataSet, uint rowLimit)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			arrOf.WriteDataSetWithRowLimit(dataSet, rowLimit);
		}
		
		/// <summary>
		/// Export cells to DataSet
		/// </summary>
		/// <param name="dataSet">DataSet</param>
		public void ExportToDataSet(DataSet dataSet)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			arrOf.ReadWorkbookIntoDataSet(dataSet, false);
		}


		/// <summary>
		/// Export cells to DataSet
		/// </summary>
		/// <param name="dataSet"></param>
		/// <param name="FirstRowAsHeader"></param>
		public void ExportToDataSet(DataSet dataSet, bool FirstRowAsHeader)
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			arrOf.ReadWorkbookIntoDataSet(dataSet, FirstRowAsHeader);
		}
		
		public DataSet ExportToDataSet()
		{
			SpreadsheetExchange arrOf = new SpreadsheetExchange(this);
			return arrOf.ReadWorkbookAsDataSet();
		}

		#endregion

		#endregion

		#region Data representation properties

		/// <summary>
		/// Gets spreadsheet options.
		/// </summary>
		public SpreadsheetOptions Options { get { return _SpreadsheetOptions; } }

		/// <summary>
		/// Gets search options.
		/// </summary>
		public SearchOptions SearchOptions { get { return _SearchOptions; } }

		/// <summary>
		/// Gets workbook.
		/// </summary>
		public Workbook Workbook { get { return activeWorkbook; } set { activeWorkbook = value; activeWorkbook.spreadsheet = this; } }

		/// <summary>
		/// Worksheet at specified index.
		/// </summary>
		/// <param name="Index">Index. Zero-based.</param>
		/// <returns>Worksheet.</returns>
		public Worksheet Worksheet(int Index)
		{
			return activeWorkbook.Worksheets[Index];
		}

		/// <summary>
		/// Collection of Worksheets.
		/// </summary>
        public Worksheets Worksheets
        {
            get{
                 return this.Workbook.Worksheets;
            }
        }

		/// <summary>
		/// Get or set cache type for this spreadsheet.
		/// </summary>
		public CacheType Cache { get { return _Cache; } set { _Cache = value; } }

		#region Public statics

		/// <summary>
		/// Occurs when a calculation error occurs.
		/// </summary>
		public static event CalcErrorHandler OnCalcError
		{
			add { FormulaCompiler.CalcError += value; }
			remove { FormulaCompiler.CalcError -= value; }
		}

		#endregion

		#endregion
    
		#region Internal properties

        internal IdGenerator SessionState { get { return _IdGenerator; } }

	    #endregion

		#region Destructors and Ditisposers

		/// <summary>
		/// Destructor.
		/// </summary>
		~Spreadsheet()
		{
			if (_FileStream != null)
			{
				this._FileStream.Close();
                if (this._DeleteTemp)
                {
                    File.Delete(_FileStream.Name);
                }
			}
		}

		/// <summary>
		/// Disposer.
		/// </summary>
		public void Dispose()
		{
			if (_FileStream != null)
			{
				this._FileStream.Close();
                if (this._DeleteTemp)
                {
                    File.Delete(_FileStream.Name);
                }
			}
		}

        /// <summary>
        /// Closes spreadsheet and releases all used resources.
		/// </summary>
		public void Close()
		{
			if (_FileStream != null)
			{
				this._FileStream.Close();
                if (this._DeleteTemp)
                {
                    File.Delete(_FileStream.Name);
                }
			}
		}

		#endregion

	}
}
