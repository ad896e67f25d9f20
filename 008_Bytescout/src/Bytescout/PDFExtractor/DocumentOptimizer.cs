/*
 * Reads a PDF from a file, stream or COM variant and writes a rebuilt copy to a destination
 * stream. An encrypted source is opened with an empty password, then with one from
 * PasswordRequired, saved unencrypted to memory, and the same method runs again on that copy. The
 * public stream method copies the header bytes, collects the newest cross-reference entries,
 * re-encodes image objects through GetScaledImage, and appends a trailer and a new cross-reference
 * table. When demo restrictions are off, the result is reloaded into a PdfDocument, given
 * attributes and saved. ProgressChanged handlers can abort between steps, which throws
 * PDFExtractorCancellationException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;

namespace Bytescout.PDFExtractor
{
	/// <summary>
	/// Document Optimizer
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class DocumentOptimizer : IDocumentOptimizer, IDisposable
	{
		#region Enums

		/// <summary>
		/// Progress event handler
		/// </summary>
		public delegate void ProgressEventHandler(object sender, double progress, ref bool cancel);

		#endregion

		#region Event

		/// <summary>
		/// Password required
		/// </summary>
		public event PasswordEventHandler PasswordRequired;

		/// <summary>
		/// Progress changed
		/// </summary>
		public event ProgressEventHandler ProgressChanged;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the registration name.
		/// </summary>
		public string RegistrationName
		{
			// The value is kept on the per-instance LicenseState, whose flags the optimize methods
			// also read to decide on demo handling and output finishing.
			get { return LicenseState.RegistrationName; }
			set { LicenseState.RegistrationName = value; }
		}

		/// <summary>
		/// Gets or sets the registration key.
		/// </summary>
		public string RegistrationKey
		{
			get { return LicenseState.RegistrationKey; }
			set { LicenseState.RegistrationKey = value; }
		}

		/// <summary>
		/// Gets the Version.
		/// </summary>
		public string Version
		{
			get
			{
				// This reports the version of the assembly holding this class, not a version read
				// from any PDF.
				return Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}

		/// <summary>
		/// Gets the License Information.
		/// </summary>
		public LicenseInfo LicenseInfo
		{
			get { return LicenseState.GetLicenseInfo(); }
		}

		/// <summary>
		/// With the default of true, an encrypted source whose Documentpermitted flag is false is
		/// rejected before any password is tried.
		/// </summary>
		private bool _checkPermissions = true;

		/// <summary>
		/// Gets or sets whether to check for "allows extracting contents" etc. permissions in the source PDF document.
		/// Default value is <b>True</b>.
		/// </summary>
		public bool CheckPermissions
		{
			get
			{
				return _checkPermissions;
			}
			set
			{
				_checkPermissions = value;
			}
		}

		#endregion

		/// <summary>
		/// Each optimizer owns its own DocumentFinisher, so registration set on one instance does
		/// not reach another.
		/// </summary>
		internal DocumentFinisher LicenseState = new DocumentFinisher();

		#region Constructor

		/// <summary>
		/// Document Optimizer
		/// </summary>
		public DocumentOptimizer()
		{
		}

		/// <summary>
		/// Document Optimizer
		/// </summary>
		/// <param name="registrationName">Registration name</param>
		/// <param name="registrationKey">Registration key</param>
		public DocumentOptimizer(string registrationName, string registrationKey)
		{
			// The values go through the properties, so they land in LicenseState just as setting
			// the properties later would.
			this.RegistrationName = registrationName;
			this.RegistrationKey = registrationKey;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Releases all resources.
		/// </summary>
		public void Dispose()
		{
		}

		/// <summary>
		/// Optimize Document. Loads a PDF document to source path and saves optimized PDF document to destination path.
		/// </summary>
		/// <param name="sourceFileName">Name of the source document to optimize</param>
		/// <param name="destFileName">Name of the destination document path</param>
		public void OptimizeDocument(string sourceFileName, string destFileName)
		{
			// The null options become a default OptimizationOptions inside the stream overload.
			OptimizeDocument(sourceFileName, destFileName, null);
		}

		/// <summary>
		/// Optimize Document. Loads a PDF document to source path and saves optimized PDF document to destination path.
		/// </summary>
		/// <param name="sourceFileName">Name of the source document to optimize</param>
		/// <param name="destFileName">Name of the destination document path</param>
		/// <param name="options">Options when optimizing the document</param>
		public void OptimizeDocument(string sourceFileName, string destFileName, OptimizationOptions options)
		{
			try
			{
				// FileMode.Create creates or truncates the destination, and both files are closed
				// when optimizing ends. Only IOException is wrapped, so argument, permission and
				// parse exceptions pass through unchanged.
				using (FileStream inputFS = File.OpenRead(sourceFileName))
				using (FileStream outputFS = File.Open(destFileName, FileMode.Create))
				{
					OptimizeDocument(inputFS, outputFS, options);
				}
			}
			catch (IOException ex)
			{
				throw new PDFExtractorException("Exception raised during file operation", ex);
			}
		}

		/// <summary>
		/// Optimize Document. Loads a PDF document from Stream and saves optimized PDF document to Stream.
		/// </summary>
		/// <param name="sourceDocumentStream"></param>
		/// <param name="destinationDocumentStream"></param>
		[ComVisible(false)]
		public void OptimizeDocument(System.IO.Stream sourceDocumentStream, System.IO.Stream destinationDocumentStream)
		{
			OptimizeDocument(sourceDocumentStream, destinationDocumentStream, null);
		}

		/// <summary>
		/// Main optimizing path: it validates, decrypts if needed, then rebuilds the file in
		/// memory, swapping image objects for re-encoded ones when that pays off.
		/// </summary>
		[ComVisible(false)]
		public void OptimizeDocument(System.IO.Stream sourceDocumentStream, System.IO.Stream destinationDocumentStream, OptimizationOptions options)
		{
			// With demo restrictions on and no timeout restriction, the call is refused before
			// either stream is touched.
			if (LicenseState.isDemoRestrictionsEnabled == true && LicenseState.isTimeoutRestrictionsEnabled == false)
				throw new PDFExtractorException(DemoRestrictions.MessageDemoRestrictions);

			if (sourceDocumentStream == null || !sourceDocumentStream.CanRead)
				throw new ArgumentException("Must be readable", "sourceDocument");

			if (destinationDocumentStream == null || !destinationDocumentStream.CanWrite)
				throw new ArgumentException("Must be writable", "destinationDocumentStream");

			// Both streams are rewound, so each must support seeking, and output is written from
			// position 0.
			sourceDocumentStream.Position = 0;
			destinationDocumentStream.Position = 0;

			if (options == null)
				options = new OptimizationOptions();

			// DCT stays the choice for any format value not matched below.
			Img.Compression imgFormat = Img.Compression.DCT;
			switch (options.ImageOptimizationFormat)
			{
				case ImageOptimizationFormat.JPEG:
					imgFormat = Img.Compression.DCT;
					break;

				case ImageOptimizationFormat.Fax:
					imgFormat = Img.Compression.CCITT;
					break;

				case ImageOptimizationFormat.Flate:
					imgFormat = Img.Compression.Flate;
					break;
			}

			// Each FireProgress call lets a handler set cancel to true, and OnCancel then throws
			// at once.
			bool cancel = false;
			FireProgress(1, ref cancel);
			if (cancel)
				OnCancel();



			Document pdfp;
			try
			{
				// A parse failure surfaces as a damaged-document exception, with the parser error
				// kept as the inner exception.
				pdfp = new Document(sourceDocumentStream, false, true);
			}
			catch (PdfParseException ex)
			{
				throw new PDFExtractorDamagedDocumentException("Not a PDF document or the document is damaged", ex);
			}
			FireProgress(2, ref cancel);
			if (cancel)
				OnCancel();

			if (pdfp.Encrypted)
			{
				if (CheckPermissions == true && pdfp.Documentpermitted == false)
				{
					throw new PDFExtractorPermissionsException("Permission to access the contents of the source document denied.");
				}

				// The source is rewound because parsing moved its position, and PdfDocument has to
				// read it from the start.
				sourceDocumentStream.Position = 0;

				// The first attempt uses an empty password. If that fails, the handler may replace
				// pwd by ref. With no handler, the retry reuses the empty password and ends in
				// PDFExtractorInvalidPasswordException.
				string pwd = "";
				PdfDocument doc = null;
				try
				{
					doc = new PdfDocument(sourceDocumentStream, pwd);
				}
				catch (InvalidDocPasswordException)
				{
					if (PasswordRequired != null)
						PasswordRequired(this, "", ref pwd);

					sourceDocumentStream.Position = 0;
					if (doc != null)
						doc.Dispose();

					try
					{
						doc = new PdfDocument(sourceDocumentStream, pwd);
					}
					catch (InvalidDocPasswordException)
					{
						throw new PDFExtractorInvalidPasswordException("Incorrect password supplied to open the document.");
					}
				}
				// Encryption is cleared before saving, so the in-memory copy is written
				// unencrypted. The recursive call rewinds and re-parses that copy and writes the
				// real output.
				doc.Security.EncryptionAlgorithm = EncryptionAlgorithm.None;
				System.IO.Stream decryptedStream = new System.IO.MemoryStream();
				doc.Save(decryptedStream);
				doc.Dispose();

				pdfp.Dispose();

				OptimizeDocument(decryptedStream, destinationDocumentStream, options);
				return;
			}

			FireProgress(1, ref cancel);
			if (cancel)
				OnCancel();

			// common part

			Stream outStream = null;
			// With demo restrictions off, output is staged in memory so it can be reloaded and
			// finished at the end. Otherwise the raw rebuilt bytes go straight to the destination.
			outStream = destinationDocumentStream;
			if (LicenseState.isDemoRestrictionsEnabled == false)
				outStream = new MemoryStream();

			// tempMs gathers the whole rebuilt file: header, objects, trailer and table, in that
			// order.
			MemoryStream tempMs = new MemoryStream();

			sourceDocumentStream.Position = 0;
			// The header is the run of source bytes that ExtractHeader finds before the first
			// object.
			byte[] header = ExtractHeader(sourceDocumentStream);
			tempMs.Write(header, 0, header.Length);

			// The trailer gets fixed /Size and /Root values that are not taken from the source,
			// plus an /Info reference built from RootObjNum.
			PdfCrossTable pCTable = new PdfCrossTable(0);
			pCTable.PDFTrailer = new ColumnSpec("");
			pCTable.PDFTrailer.Add("/Size", "46");
			pCTable.PDFTrailer.Add("/Root", "12 0 R");
			pCTable.PDFTrailer.Add("/Info", pdfp.RootObjNum.ToString() + " 0 R");

			int maxObjNum = 0;

			// This maps each object number to the Xref index with the highest Version. For
			// example, object 5 at indices 3 (version 0) and 7 (version 1) maps to 7. On equal
			// versions the earlier index stays.
			Dictionary<int, int> lastVersionOfObject = new Dictionary<int, int>();
			for (int i = 0; i < pdfp.Xref.Count; i++)
			{
				if (lastVersionOfObject.ContainsKey(pdfp.Xref[i].ObjectNum) == true)
				{
					int j = lastVersionOfObject[pdfp.Xref[i].ObjectNum];

					if (pdfp.Xref[i].Version > pdfp.Xref[j].Version)
					{
						lastVersionOfObject[pdfp.Xref[i].ObjectNum] = i;
					}
				}
				else
				{
					lastVersionOfObject.Add(pdfp.Xref[i].ObjectNum, i);
				}

			}

			/// maping available images
			List<int> imageMapping = new List<int>();

			// The retObj of every cross table whose Action is 0 is recorded, and those object
			// numbers are kept out of the rebuilt file below.
			for (int i = 0; i < pdfp.CrossTables.Count; i++)
			{
				if (pdfp.CrossTables[i].Action == 0)
				{
					imageMapping.Add(pdfp.CrossTables[i].retObj);
				}
			}

			// For each page, the image references and their draw rectangles are collected. Only
			// the first rectangle seen for an object number is stored, so an image shared by two
			// pages is sized by the first page.
			int pagesCount = pdfp.PageList.Count;
			List<int> pagesImgCount = new List<int>();
			Dictionary<int, RectangleF> dicRes = new Dictionary<int, RectangleF>();

			for (int i = 0; i < pagesCount; i++)
			{
				PageImages ss = PageImages.Create(pdfp.PageList[i].PageDictionary, pdfp, Geometry.ImageType.bmp);
				pagesImgCount.Add(ss.GetImageCount());
				for (int j = 0; j < pagesImgCount[i]; j++)
				{
					Xref x_ref = ss.GetImageRef(j);
					RectangleF rfBox = ss.GetDrawSizeOfImage(j, false);
					if (!dicRes.ContainsKey(x_ref.ObjectNum))
						dicRes.Add(x_ref.ObjectNum, rfBox);
				}
			}
			/// end mapping images

			for (int i = pdfp.CrossTables.Count - 1; i >= 0; i--)
			{
				// Cross tables are walked from last to first. An entry is kept when it is of type
				// 'n' or 'c', has a positive object number and offset, and is not in imageMapping.
				for (int j = 0; j < pdfp.CrossTables[i].objectData.Count; j++)
				{
					ParserData pData = new ParserData(pdfp.CrossTables[i].objectData[j]);
					int objNum = pdfp.CrossTables[i].objectNumbers[j];

					if ((pData.Type == 'n' || pData.Type == 'c') && objNum > 0 && pData.StreamOffset > 0 && imageMapping.IndexOf(objNum) <= -1)
					{
						pCTable.AddObjectData(objNum, pData);
					}
				}
			}

			// For each kept entry the highest object number is tracked. Only 'n' entries have
			// bytes copied into tempMs; 'c' entries are carried in the table without copying.
			for (int i = 0; i < pCTable.objectData.Count; i++)
			{
				ParserData data = pCTable.objectData[i];
				int objNum = pCTable.objectNumbers[i];

				if (maxObjNum < objNum)
					maxObjNum = objNum;

				if (data.Type == 'n')
				{
					MemoryStream msImage = null;
					// GetScaledImage returns null for objects it cannot or does not re-encode, and
					// the source bytes are then copied as they are.
					if (lastVersionOfObject.ContainsKey(objNum))
					{
						int generation = data.Generation;
						msImage = GetScaledImage(lastVersionOfObject[objNum], generation, pdfp, dicRes, options, imgFormat);

						if (msImage != null)
						{
							MemoryStream msTemp = GetPdfObject(sourceDocumentStream, data.StreamOffset);
							// Without grayscale, the source bytes win when they are no longer than
							// the re-encoded ones. For example, a 40 KB original against a 55 KB
							// result stays original, while a 30 KB result is used. With grayscale
							// on, the re-encoded version is always kept.
							if (msTemp.Length <= msImage.Length && options.GrayscaleImages == false)
								msImage = msTemp;
						}
					}

					if (msImage == null)
						msImage = GetPdfObject(sourceDocumentStream, data.StreamOffset);

					// The entry's offset is moved to where its bytes now start in tempMs. The cast
					// to int means the rebuilt file must stay under 2 GB.
					pCTable.objectData[i].StreamOffset = (int)tempMs.Length;

					tempMs.Seek(0, SeekOrigin.End);
					msImage.WriteTo(tempMs);
					// A carriage return separates each copied object from the next.
					tempMs.WriteByte((byte)13);
				}
			}

			// maxOffset marks the end of the object data and is written later on the "prev" line.
			long maxOffset = tempMs.Length;
			// The trailer object takes the next free number. For example, if the highest number is
			// 40, retObj is 41 and maxObjNum ends at 42, which is written as /Prev.
			maxObjNum++;

			pCTable.retObj = maxObjNum;
			if (pCTable.retObj >= maxObjNum)
				maxObjNum = pCTable.retObj + 1;
			// The trailer object is registered at the current end of tempMs with generation 0,
			// before MakePageTable runs, so the table includes it.
			pCTable.AddObjectData(pCTable.retObj, new ParserData((int)tempMs.Length, 0, 'n'));
			pCTable.PDFTrailer.Add("/Prev", maxObjNum.ToString());

			MemoryStream msNewPage = pCTable.MakePageTable();

			// Each string's length is used as its byte count, so every written string must encode
			// to one byte per character.
			string strTemp = pCTable.retObj.ToString() + " 0 obj\n" + pCTable.PDFTrailer.ToString() + "\nstartxref\n";
			tempMs.Write(Geometry.EncodeText(strTemp), 0, strTemp.Length);

			msNewPage.WriteTo(tempMs);

			string endStr = "%%EOF\n";
			tempMs.Write(Geometry.EncodeText(endStr), 0, endStr.Length);

			// After %%EOF, the "prev" and "size" lines and a "trailer" keyword are appended in
			// this order, after the table bytes.
			string startStr = "\nprev " + maxOffset.ToString() + "\nsize 46\n";
			tempMs.Write(Geometry.EncodeText(startStr), 0, startStr.Length);

			string trailStr = "trailer\n";
			tempMs.Write(Geometry.EncodeText(trailStr), 0, trailStr.Length);


			// The page count and result are reported to LicenseState only after the whole file has
			// been built in memory.
			LicenseState.addPages(pdfp.PageList.Count);
			LicenseState.addResult(0);

			tempMs.Position = 0;
			// The full buffer is copied from its start into the staging stream, or straight into
			// the destination.
			Geometry.CopyStreamToStream(tempMs, outStream);

			if (LicenseState.isDemoRestrictionsEnabled == false)
			{
				// The staged bytes are reloaded as a PdfDocument, given the finisher's attributes
				// and saved into the destination.
				outStream.Position = 0;

				PdfDocument wDoc = new PdfDocument(outStream);
				DocumentFinisher.addAttributesToPdf(wDoc);

				wDoc.Save(destinationDocumentStream);
			}
		}

		/// <summary>
		/// Optimize Document. Loads a PDF document from variant and returns optimized PDF document as variant.
		/// </summary>
		/// <param name="sourceDocument"></param>
		/// <returns></returns>
		public object OptimizeDocumentToVariant(object sourceDocument)
		{
			// The null options again become a default OptimizationOptions in the stream overload.
			return OptimizeDocumentToVariant(sourceDocument, null);
		}

		public object OptimizeDocumentToVariant(object sourceDocument, OptimizationOptions options)
		{
			// The variant is turned into bytes, optimized through the stream overload, and the
			// output bytes are returned as a variant.
			using (MemoryStream sourceStream = new MemoryStream(ByteArrayConverter.ToBytes(sourceDocument)))
			using (MemoryStream outStream = new MemoryStream())
			{
				OptimizeDocument(sourceStream, outStream, options);

				return ByteArrayConverter.ToVariant(outStream.ToArray());
			}
		}

		#endregion

		#region Private

		/// <summary>
		/// Same file handling as the public overload, but it runs the internal path with default
		/// options.
		/// </summary>
		internal void OptimizeFileInternal(string sourceFileName, string destFileName)
		{
			try
			{
				using (FileStream inputFS = File.OpenRead(sourceFileName))
				using (FileStream outputFS = File.Open(destFileName, FileMode.Create))
				{
					OptimizeStreamInternal(inputFS, outputFS, null);
				}
			}
			catch (IOException ex)
			{
				throw new PDFExtractorException("Exception raised during file operation", ex);
			}
		}

		/// <summary>
		/// This follows the public path up to the object copy, with two differences. Every image is
		/// first decoded onto a bitmap, and objects are then copied byte for byte without
		/// re-encoding. The entry filter also requires InUse.
		/// </summary>
		internal void OptimizeStreamInternal(Stream sourceDocumentStream, Stream destinationDocumentStream, OptimizationOptions options)
		{
			if (LicenseState.isDemoRestrictionsEnabled == true && LicenseState.isTimeoutRestrictionsEnabled == false)
				throw new PDFExtractorException(DemoRestrictions.MessageDemoRestrictions);

			if (sourceDocumentStream == null || !sourceDocumentStream.CanRead)
				throw new ArgumentException("Must be readable", "sourceDocument");

			if (destinationDocumentStream == null || !destinationDocumentStream.CanWrite)
				throw new ArgumentException("Must be writable", "destinationDocumentStream");

			sourceDocumentStream.Position = 0;
			destinationDocumentStream.Position = 0;

			if (options == null)
				options = new OptimizationOptions();

			bool cancel = false;
			FireProgress(1, ref cancel);
			if (cancel)
				OnCancel();



			Document pdfp;
			try
			{
				pdfp = new Document(sourceDocumentStream, false, true);
			}
			catch (PdfParseException ex)
			{
				throw new PDFExtractorDamagedDocumentException("Not a PDF document or the document is damaged", ex);
			}
			FireProgress(2, ref cancel);
			if (cancel)
				OnCancel();

			if (pdfp.Encrypted)
			{
				if (CheckPermissions == true && pdfp.Documentpermitted == false)
				{
					throw new PDFExtractorPermissionsException("Permission to access the contents of the source document denied.");
				}

				sourceDocumentStream.Position = 0;

				string pwd = "";
				PdfDocument doc = null;
				try
				{
					doc = new PdfDocument(sourceDocumentStream, pwd);
				}
				catch (InvalidDocPasswordException)
				{
					if (PasswordRequired != null)
						PasswordRequired(this, "", ref pwd);

					sourceDocumentStream.Position = 0;
					if (doc != null)
						doc.Dispose();

					try
					{
						doc = new PdfDocument(sourceDocumentStream, pwd);
					}
					catch (InvalidDocPasswordException)
					{
						throw new PDFExtractorInvalidPasswordException("Incorrect password supplied to open the document.");
					}
				}
				doc.Security.EncryptionAlgorithm = EncryptionAlgorithm.None;
				System.IO.Stream decryptedStream = new System.IO.MemoryStream();
				doc.Save(decryptedStream);
				doc.Dispose();

				pdfp.Dispose();

				OptimizeStreamInternal(decryptedStream, destinationDocumentStream, options);
				return;
			}

			FireProgress(1, ref cancel);
			if (cancel)
				OnCancel();

			// common part

			Stream outStream = null;
			outStream = destinationDocumentStream;
			if (LicenseState.isDemoRestrictionsEnabled == false)
				outStream = new MemoryStream();

			// Each image is drawn onto a 24-bit bitmap whose size is its width and height rounded
			// to the nearest integer. A size that rounds to zero makes the Bitmap constructor
			// throw ArgumentException. The Graphics object is released even when DecodeFilter
			// throws.
			foreach (PageImage imgItem in PageImage.GetImages(pdfp, Geometry.ImageType.png))
			{
				int imgWidth = (int)Math.Round(imgItem.width);
				int imgHeight = (int)Math.Round(imgItem.height);
				System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(imgWidth, imgHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
				System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(bmp);
				try
				{
					imgItem.overwriteColor = true;
					imgItem.isTranslateColor = true;
					imgItem.isRotate = true;
					imgItem.targetWidth = imgWidth;

					imgItem.DecodeFilter(ref gr, ref bmp);
				}
				finally
				{
					gr.Dispose();
				}
			}
			MemoryStream tempMs = new MemoryStream();

			sourceDocumentStream.Position = 0;
			byte[] header = ExtractHeader(sourceDocumentStream);
			tempMs.Write(header, 0, header.Length);

			PdfCrossTable pCTable = new PdfCrossTable(0);
			pCTable.PDFTrailer = new ColumnSpec("");
			pCTable.PDFTrailer.Add("/Size", "46");
			pCTable.PDFTrailer.Add("/Root", "12 0 R");
			pCTable.PDFTrailer.Add("/Info", pdfp.RootObjNum.ToString() + " 0 R");

			int maxObjNum = 0;

			List<int> imageMapping = new List<int>();

			for (int i = 0; i < pdfp.CrossTables.Count; i++)
			{
				if (pdfp.CrossTables[i].Action == 0)
				{
					imageMapping.Add(pdfp.CrossTables[i].retObj);
				}
			}

			for (int i = pdfp.CrossTables.Count - 1; i >= 0; i--)
			{
				for (int j = 0; j < pdfp.CrossTables[i].objectData.Count; j++)
				{
					ParserData pData = new ParserData(pdfp.CrossTables[i].objectData[j]);
					int objNum = pdfp.CrossTables[i].objectNumbers[j];

					// Unlike the public path, entries must also be marked InUse to be copied.
					if ((pData.Type == 'n' || pData.Type == 'c') && objNum > 0 && pData.StreamOffset > 0 && pData.InUse && imageMapping.IndexOf(objNum) <= -1)
					{
						pCTable.AddObjectData(objNum, pData);
					}
				}
			}

			for (int i = 0; i < pCTable.objectData.Count; i++)
			{
				ParserData data = pCTable.objectData[i];
				int objNum = pCTable.objectNumbers[i];

				if (maxObjNum < objNum)
					maxObjNum = objNum;

				if (data.Type == 'n')
				{
					// Every 'n' object is copied exactly as it appears in the source, from its
					// offset up to its endobj.
					MemoryStream msImage = GetPdfObject(sourceDocumentStream, data.StreamOffset);

					pCTable.objectData[i].StreamOffset = (int)tempMs.Length;

					tempMs.Seek(0, SeekOrigin.End);
					msImage.WriteTo(tempMs);
					tempMs.WriteByte((byte)13);
				}
			}

			// The trailer, table and closing lines are written the same way and in the same order
			// as in the public path.
			long maxOffset = tempMs.Length;
			maxObjNum++;

			pCTable.retObj = maxObjNum;
			if (pCTable.retObj >= maxObjNum)
				maxObjNum = pCTable.retObj + 1;
			pCTable.AddObjectData(pCTable.retObj, new ParserData((int)tempMs.Length, 0, 'n'));
			pCTable.PDFTrailer.Add("/Prev", maxObjNum.ToString());

			MemoryStream msNewPage = pCTable.MakePageTable();

			string strTemp = pCTable.retObj.ToString() + " 0 obj\n" + pCTable.PDFTrailer.ToString() + "\nstartxref\n";
			tempMs.Write(Geometry.EncodeText(strTemp), 0, strTemp.Length);

			msNewPage.WriteTo(tempMs);

			string endStr = "%%EOF\n";
			tempMs.Write(Geometry.EncodeText(endStr), 0, endStr.Length);

			string startStr = "\nprev " + maxOffset.ToString() + "\nsize 46\n";
			tempMs.Write(Geometry.EncodeText(startStr), 0, startStr.Length);

			string trailStr = "trailer\n";
			tempMs.Write(Geometry.EncodeText(trailStr), 0, trailStr.Length);


			LicenseState.addPages(pdfp.PageList.Count);
			LicenseState.addResult(0);

			tempMs.Position = 0;
			Geometry.CopyStreamToStream(tempMs, outStream);

			if (LicenseState.isDemoRestrictionsEnabled == false)
			{
				outStream.Position = 0;

				PdfDocument wDoc = new PdfDocument(outStream);
				DocumentFinisher.addAttributesToPdf(wDoc);

				wDoc.Save(destinationDocumentStream);
			}
		}

		//---------------------------scale (and optimize) image------------------------------
		private MemoryStream GetScaledImage(int index, int generation, Document pdfDoc, Dictionary<int, RectangleF> imageMap, OptimizationOptions options, Img.Compression defaultFilter)
		{
			// Returns a complete "number generation obj ... endobj" block built from the decoded
			// image. It returns null for JPXDecode images, and any exception is swallowed and also
			// yields null, so callers fall back to the source bytes.
			try
			{
				Xref image = pdfDoc.Xref[index];

				string encodeType = image.pdfDic["/Filter"];
				if (encodeType != "/JPXDecode")
				{
					Bitmap imgT = ImgProc.DoDecodeFilter(image, pdfDoc);

					/// color convert
					if (options.GrayscaleImages == true)
					{
						// Grayscale conversion is skipped for 1-bit images and for CCITT fax-coded
						// ones.
						if (imgT.PixelFormat != PixelFormat.Format1bppIndexed && encodeType != "/CCITTFaxDecode" && encodeType != "/CCF")
							ImageDeskewer.ConvertTo8bppGrayscale(ref imgT);
					}

					//-------- scale images --------
					RectangleF rfBox;
					// The effective resolution is pixel width divided by draw width in inches, at
					// 72 points per inch. For example, 3000 px drawn 720 pt wide is 300 dpi. At a
					// limit of 150, newWidth is 720*150/72 = 1500, and a 2000 px height becomes
					// 2000*1500/3000 = 1000. A zero draw width makes the ratio infinite and
					// newWidth 0, so no resize happens.
					if (options.ResampleImages == true && imageMap.TryGetValue(image.ObjectNum, out rfBox))
					{
						if (imgT.Width / (rfBox.Width / 72) > options.ResamplingResolution)
						{
							//new size
							int newWidth = (int)(rfBox.Width * options.ResamplingResolution / 72);
							int newHeight = (int)(imgT.Height * newWidth / imgT.Width);

							if (newWidth > 0 && newHeight > 0)
							{
								Bitmap resizedBmp = new Bitmap(imgT, newWidth, newHeight);
								resizedBmp.SetResolution((float)options.ResamplingResolution, (float)options.ResamplingResolution);
								imgT.Dispose();
								imgT = resizedBmp;
							}
						}
					}


					// The bitmap is re-encoded with the chosen compression and JPEGQuality, on a
					// white background and with the watermark settings shown. MakePdfDictionary
					// gets the source Xref.
					Img imgPdfT = new Img(imgT, defaultFilter, options.JPEGQuality)
					{
						FillBackground = true,
						BackgroundColor = Color.White,
						AddWatermark = true,
						WatermarkText = "DEMO"
					};
					Xref pdfRepT = imgPdfT.MakePdfDictionary(image, pdfDoc);

					// The block keeps the source object number and the generation passed in, so
					// the rebuilt table can point at it in place of the source object.
					string startStrTemp = image.ObjectNum.ToString() + " " + generation.ToString() + " obj\n" + pdfRepT.pdfDic.ToString() + "\nstream\n";
					string endStrTemp = "\nendstream\nendobj";

					MemoryStream rTempStream = new MemoryStream();
					rTempStream.Write(Geometry.EncodeText(startStrTemp), 0, startStrTemp.Length);
					rTempStream.Write(pdfRepT.pdfStream, 0, pdfRepT.pdfStream.Length);
					rTempStream.Write(Geometry.EncodeText(endStrTemp), 0, endStrTemp.Length);

					return rTempStream;
				}
			}
			catch { }
			return null;
		}
		//------------------------end scale -----------------------------

		private byte[] ExtractHeader(Stream input)
		{
			// Reads at most 1024 bytes from the start. When "stream" is matched and followed by a
			// delimiter, it walks back from i-4 over end-of-line characters and digits, twice. If
			// both runs end at an end-of-line character, the scan stops. Everything from
			// startTextPos+1 onward is dropped. If no marker is ever matched, startTextPos stays 0
			// and one byte is returned.
			char[] endLineParts = new char[] { ' ', '\r', '\n' };
			char[] delimiter = new char[] { ' ', '\r', '\n', '\x0', '<' };

			input.Position = 0;

			List<byte> byteResult = new List<byte>(512);
			StringBuilder analyseString = new StringBuilder();
			//search stream marker
			int startTextPos = 0;
			for (int i = 0; i < 1024; i++)
			{

				// At end of input ReadByte returns -1, which the cast turns into 255, so short
				// sources still fill the buffer.
				byte rByte = (byte)input.ReadByte();
				byteResult.Add(rByte);

				char rChar = Convert.ToChar(rByte);
				analyseString.Append(rChar);

				if (Geometry.MatchWord(analyseString, "stream"))
				{

					rByte = (byte)input.ReadByte();
					rChar = Convert.ToChar(rByte);

					//skip delimiters after "stream"
					if (Array.IndexOf(delimiter, rChar) == -1)
						analyseString.Append(rChar);
					else
					{
						//stream found
						//search back for endline
						startTextPos = i - 4;
						bool lineFound = false;
						while (startTextPos > -1)
						{
							if (Array.IndexOf(endLineParts, Convert.ToChar(analyseString[startTextPos])) != -1)
							{
								startTextPos--;
								continue;
							}
							else
								break;
						}
						while (startTextPos > -1)
						{
							if (Char.IsDigit(analyseString[startTextPos]))
							{
								startTextPos--;
								continue;
							}
							else if (Array.IndexOf(endLineParts, Convert.ToChar(analyseString[startTextPos])) != -1)
							{
								lineFound = true;
								break;
							}
							else
								break;
						}

						if (lineFound == true)
						{
							lineFound = false;
							while (startTextPos > -1)
							{
								if (Array.IndexOf(endLineParts, Convert.ToChar(analyseString[startTextPos])) != -1)
								{
									startTextPos--;
									continue;
								}
								else
									break;
							}
							while (startTextPos > -1)
							{
								if (Char.IsDigit(analyseString[startTextPos]))
								{
									startTextPos--;
									continue;
								}
								else if (Array.IndexOf(endLineParts, Convert.ToChar(analyseString[startTextPos])) != -1)
								{
									lineFound = true;
									break;
								}
								else
									break;
							}
							if (lineFound == true)
							{
								break;
							}
						}
					}
				}
			}

			startTextPos++;

			byteResult.RemoveRange(startTextPos, byteResult.Count - startTextPos);

			return byteResult.ToArray();
		}

		//-------------------------retrieve object data-------------------------
		private MemoryStream GetPdfObject(Stream input, long fileoffset)
		{
			// Copies bytes from the given offset until Geometry.WordTest reports "endobj" in the
			// buffer or the input ends. The check runs before each read, so the copy includes the
			// endobj keyword.
			input.Seek(fileoffset, SeekOrigin.Begin);
			MemoryStream ms = new MemoryStream();

			while (!Geometry.WordTest(ref ms, "endobj"))
			{
				int b = input.ReadByte();
				if (b == -1)
					break;
				ms.WriteByte((byte)b);
			}
			return ms;
		}
		//-------------------------end retrieve object data-------------------------

		/// <summary>
		/// Fires the progress.
		/// </summary>
		/// <param name="progress">The progress.</param>
		/// <param name="cancel">if set to <c>true</c> [cancel].</param>
		private void FireProgress(double progress, ref bool cancel)
		{
			// Progress is rounded to two decimals, away from zero. With no handler, cancel keeps
			// whatever value the caller passed.
			if (ProgressChanged != null)
				ProgressChanged(this, Math.Round(progress, 2, MidpointRounding.AwayFromZero), ref cancel);
		}

		/// <summary>
		/// Called when [cancel].
		/// </summary>
		private void OnCancel()
		{
			// This always throws, which is how each cancel check stops the optimization; staged
			// buffers are simply abandoned.
			throw new PDFExtractorCancellationException();
		}
		#endregion
	}
}
