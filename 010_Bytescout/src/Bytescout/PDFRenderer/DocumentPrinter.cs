using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;

namespace Bytescout.PDFRenderer
{
	/// <summary>
	/// Provides methods and classes as to print PDF documents using .NET printing.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class DocumentPrinter : IDisposable
	{
		private delegate TResult SizeFactory<T1, T2, TResult>(T1 width, T2 height);

		private readonly RasterRenderer renderer = new RasterRenderer();
		private string loadedFileName = null;

		#region	Printing

		private Margins _margins = new Margins(0, 0, 0, 0);
		private short _copies = 1;
		private Duplex _duplex = Duplex.Default;
		private PaperSize _paperSize = null;
		private PaperSource _paperSource = null;
		private PrinterResolution _printerResolution = null;

		/// <summary>
		/// Gets or sets password for encrypted documents.
		/// </summary>
		public string Password
		{
			get => renderer.Password;
			set => renderer.Password = value;
		}
		
		/// <summary>
		/// Occurs when document is protected with password and password is not specified.
		/// </summary>
		public event EventHandler PasswordRequired;

		/// <summary>
		/// Gets or sets registration name of the product.
		/// </summary>
		public string RegistrationName
		{
			get => renderer.RegistrationName;
			set => renderer.RegistrationName = value;
		}

		/// <summary>
		/// Gets or sets registration key of the product.
		/// </summary>
		public string RegistrationKey
		{
			get => renderer.RegistrationKey;
			set => renderer.RegistrationKey = value;
		}

		/// <summary>
		/// Initializes printing and constructs instance of <see cref="DocumentPrinter"/> class.
		/// </summary>
		public DocumentPrinter()
		{
			SubscribeEvents();
		}

		/// <summary>
		/// Initializes printing and constructs instance of <see cref="DocumentPrinter"/> class using registration name and key.
		/// </summary>
		public DocumentPrinter(string registrationName, string registrationKey)
		{
			RegistrationName = registrationName;
			RegistrationKey = registrationKey;

			SubscribeEvents();
		}

		private void SubscribeEvents()
		{
            renderer.PasswordRequired += Renderer_PasswordRequired;
		}

		/// <summary>
		/// Releases resources obtained by document printer.
		/// </summary>
		public void Dispose()
		{
			renderer.PasswordRequired -= Renderer_PasswordRequired;
			renderer.Dispose();
		}

		private void Renderer_PasswordRequired(object sender, EventArgs e)
		{
			OnPasswordRequired();
		}

		private void OnPasswordRequired()
		{
            PasswordRequired?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Loads document from specified file for printing.
		/// </summary>
		/// <param name="fileName">Name of the PDF file.</param>
		public void LoadDocumentFromFile(string fileName)
		{
			loadedFileName = null;
			
			renderer.LoadDocumentFromFile(fileName);

			loadedFileName = fileName;
		}

		/// <summary>
		/// Loads document from specified stream for printing.
		/// </summary>
		/// <param name="documentFileStream">Input document stream.</param>
		public void LoadDocumentFromStream(Stream documentFileStream)
		{
			loadedFileName = null;

			renderer.LoadDocumentFromStream(documentFileStream);
		}

		/// <summary>
		/// Prints all pages of the document for the specified printer.
		/// </summary>
		/// <param name="printerName">Printer name.</param>
		/// <exception cref="PDFRendererException"></exception>
		public void PrintDocument(string printerName)
		{
			if (renderer.document == null)
				throw new PDFRendererException("Can not print the document because it's not loaded");

			int[] pages = new int[renderer.GetPageCount()];
			for (int n = 0; n < pages.Length; n++)
				pages[n] = n;

			PrintDocument(printerName, pages);
		}

		/// <summary>
		/// Prints specified pages of the document for the specified printer.
		/// </summary>
		/// <param name="printerName">Printer name.</param>
		/// <param name="pages">Pages like "1,2,3-7,9-12"</param>
		/// <exception cref="PDFRendererException"></exception>
		/// <exception cref="ArgumentException"></exception>
		public void PrintDocument(string printerName, string pages)
		{
			if (renderer.document == null)
				throw new PDFRendererException("Can not print the document because it's not loaded");

			string[] chunks = pages.Split(new [] {','}, StringSplitOptions.RemoveEmptyEntries);
			int countOfPages = renderer.GetPageCount();

			var result = new System.Collections.Generic.List<int>();

			foreach (string chunk in chunks)
			{
				string[] dashChunks = chunk.Split('-');
				if (dashChunks.Length == 1)
				{
					result.Add(Int32.Parse(dashChunks[0].Trim()) - 1);
				}
				else if (dashChunks.Length == 2)
				{
					int fromPage = Int32.Parse(dashChunks[0].Trim()) - 1;
					int toPage = dashChunks[1].Trim().Length > 0 ? Int32.Parse(dashChunks[1].Trim()) - 1 : countOfPages - 1;

					for (int page = fromPage; page <= toPage; page++)
						result.Add(page);
				}
				else
				{
					throw new ArgumentException("Wrong format of page list");
				}
			}

			PrintDocument(printerName, result.ToArray());
		}

		/// <summary>
		/// Prints specified document pages for the specified printer.
		/// </summary>
		/// <param name="printerName">Name of the printer</param>
		/// <param name="startPage">Start page index.</param>
		/// <param name="endPage">End page index.</param>
		/// <exception cref="PDFRendererException"></exception>
		public void PrintDocument(string printerName, int startPage, int endPage)
		{
			if (renderer.document == null)
				throw new PDFRendererException("Can not print the document because it's not loaded");

			if (endPage == -1)
				endPage = renderer.GetPageCount() - 1;

			if (startPage > endPage)
				throw new ArgumentException("Start page can't be greater than end page");

			if (!BitmapFilters.IsValidIndex(renderer.document.Pages, startPage))
				throw new ArgumentOutOfRangeException("startPage", "Page index is out of bounds");

			if (!BitmapFilters.IsValidIndex(renderer.document.Pages, endPage))
				throw new ArgumentOutOfRangeException("endPage", "Page index is out of bounds");

			int[] pages = new int[endPage - startPage + 1];
			for (int i = startPage; i <= endPage; i++)
				pages[i - startPage] = i;

			PrintDocument(printerName, pages);
		}

		/// <summary>
		/// Prints specified pages of the document for the specified printer.
		/// </summary>
		/// <param name="printerName">Printer name.</param>
		/// <param name="pages">Array of page indices.</param>
		/// <exception cref="ArgumentException"></exception>
		public void PrintDocument(string printerName, int[] pages)
		{
			PrintDocument printDocument = new PrintDocument();
			printDocument.PrinterSettings.PrinterName = printerName;
			printDocument.PrintController = new StandardPrintController();
			if (!printDocument.PrinterSettings.IsValid)
				throw new ArgumentException("Printer is not valid", "printerName");

			if (!string.IsNullOrEmpty(loadedFileName))
				printDocument.DocumentName = Path.GetFileNameWithoutExtension(loadedFileName);
			else
				printDocument.DocumentName = "Unknown";

			if (Copies > 1 && Copies <= printDocument.PrinterSettings.MaximumCopies)
				printDocument.PrinterSettings.Copies = Copies;

			printDocument.PrinterSettings.Collate = Collate;

			if (printDocument.PrinterSettings.CanDuplex)
				printDocument.PrinterSettings.Duplex = Duplex;

			printDocument.DefaultPageSettings.Landscape = Landscape;
			if (printDocument.PrinterSettings.SupportsColor)
				printDocument.DefaultPageSettings.Color = Color;

			if(PaperSize != null)
				printDocument.DefaultPageSettings.PaperSize = PaperSize;

			if(PaperSource != null)
				printDocument.DefaultPageSettings.PaperSource = PaperSource;

			if(PrinterResolution != null)
				printDocument.DefaultPageSettings.PrinterResolution = PrinterResolution;

			printDocument.DefaultPageSettings.Margins = Margins;
			
			int hResolution;
			int vResolution;

			switch (printDocument.DefaultPageSettings.PrinterResolution.Kind)
			{
				case PrinterResolutionKind.High:
					hResolution = vResolution = 1200;
					break;
				
				case PrinterResolutionKind.Medium:
					hResolution = vResolution = 600;
					break;
				
				case PrinterResolutionKind.Low:
					hResolution = vResolution = 300;
					break;
				
				case PrinterResolutionKind.Draft:
					hResolution = vResolution = 150;
					break;
				
				case PrinterResolutionKind.Custom:
					hResolution = printDocument.DefaultPageSettings.PrinterResolution.X;
					vResolution = printDocument.DefaultPageSettings.PrinterResolution.Y;
					break;
				
				default:
					throw new ArgumentOutOfRangeException();
			}

			float resolution = Math.Max(hResolution, vResolution);
			RenderingOptions renderingOptions = new RenderingOptions();
			
			int pageIndex = 0;
			RectangleF printableArea = printDocument.DefaultPageSettings.PrintableArea;
			printDocument.PrintPage += delegate(object sender, PrintPageEventArgs e)
			                           	{
											if (!BitmapFilters.IsValidIndex(renderer.document.Pages, pages[pageIndex]))
												throw new ArgumentException("Page number is out of range.");

											// Printing margins
											RectangleF marginBounds = printableArea;
											marginBounds.Intersect(e.MarginBounds);
			                           		
			                           		// Automatically rotate to fit page
			                           		System.Drawing.RectangleF pageRect = renderer.GetPageRectangle(pages[pageIndex]);

											renderingOptions.RotateFlipType = RotateFlipType.Rotate180FlipXY;

											if ((marginBounds.Width > marginBounds.Height && pageRect.Width < pageRect.Height)
												|| (marginBounds.Width < marginBounds.Height && pageRect.Width > pageRect.Height))
												renderingOptions.RotateFlipType = RotateFlipType.Rotate270FlipXY;

											using (Image image = renderer.GetImage(pages[pageIndex], resolution, renderingOptions))
											{
												// Scale image to fit page
												float scaleFactor = marginBounds.Width/image.Width;

												float width = marginBounds.Width;
												float height = image.Height*scaleFactor;
												if (height > marginBounds.Height)
												{
													scaleFactor = marginBounds.Height/image.Height;
													width = (int) (image.Width*scaleFactor);
													height = marginBounds.Height;
												}

												e.Graphics.DrawImage(image,
													new RectangleF(marginBounds.X, marginBounds.Y, width, height),
													new RectangleF(0, 0, image.Width, image.Height),
													GraphicsUnit.Pixel);
											}

											e.HasMorePages = (++pageIndex < pages.Length);
			                           	};

			printDocument.Print();
		}


		/// <summary>
		/// Sets the margins (in hundredths of an inch) for the page.
		/// </summary>
		/// <param name="leftMargin"> The left margin in hundredths of an inch.</param>
		/// <param name="topMargin"> The top margin in hundredths of an inch.</param>
		/// <param name="rightMargin"> The right margin in hundredths of an inch.</param>
		/// <param name="bottomMargin"> The bottom margin in hundredths of an inch.</param>
		public void SetMargins(int leftMargin, int topMargin, int rightMargin, int bottomMargin)
		{
			Margins = new Margins(leftMargin, rightMargin, topMargin, bottomMargin);
		}


		/// <summary>
		/// Sets the paper size.
		/// </summary>
		/// <param name="paperFormat"> Paper format (see <a href="http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpref/html/frlrfsystemdrawingprintingpapersizeclassrawkindtopic.asp">PaperSize.RawKind Property (MSDN)</a>)</param>
		public void SetPaperSize(string paperFormat)
		{
			PaperKind paperKindValue;
			try 
			{
				paperKindValue = (PaperKind)Enum.Parse(typeof(PaperKind), paperFormat);
			} 
			catch (ArgumentException ex) 
			{
				throw new PDFRendererException("Invalid paper kind", ex);
			}

			SizeFactory<double, double, PaperSize> createPaperSizeInHundredths = (a, b) =>
				{
					PaperSize paperSize = new PaperSize(paperKindValue.ToString(), (int)(a * 100), (int)(b * 100));
					
					// Raw kind is not assigned automatically so we have to do it manually below
					paperSize.RawKind = (int) paperKindValue;
					
					return paperSize;
				};

			SizeFactory<double, double, PaperSize> createPaperSizeInMillimeters = (a, b) => createPaperSizeInHundredths(a/25.4, b/25.4); 
			
			switch (paperKindValue)
			{
				case PaperKind.Letter:
					PaperSize = createPaperSizeInHundredths(8.5, 11);
					break;
				case PaperKind.Legal:
					PaperSize = createPaperSizeInHundredths(8.5, 14);
					break;
				case PaperKind.A4:
					PaperSize = createPaperSizeInMillimeters(210, 297);
					break;
				case PaperKind.CSheet:
					PaperSize = createPaperSizeInHundredths(17, 22);
					break;
				case PaperKind.DSheet:
					PaperSize = createPaperSizeInHundredths(22, 34);
					break;
				case PaperKind.ESheet:
					PaperSize = createPaperSizeInHundredths(34, 44);
					break;
				case PaperKind.LetterSmall:
					PaperSize = createPaperSizeInHundredths(8.5, 11);
					break;
				case PaperKind.Tabloid:
					PaperSize = createPaperSizeInHundredths(11, 17);
					break;
				case PaperKind.Ledger:
					PaperSize = createPaperSizeInHundredths(17, 11);
					break;
				case PaperKind.Statement:
					PaperSize = createPaperSizeInHundredths(5.5, 8.5);
					break;
				case PaperKind.Executive:
					PaperSize = createPaperSizeInHundredths(7.25, 10.5);
					break;
				case PaperKind.A3:
					PaperSize = createPaperSizeInMillimeters(297, 420);
					break;
				case PaperKind.A4Small:
					PaperSize = createPaperSizeInMillimeters(210, 297);
					break;
				case PaperKind.A5:
					PaperSize = createPaperSizeInMillimeters(148, 210);
					break;
				case PaperKind.B4:
					PaperSize = createPaperSizeInMillimeters(250, 354);
					break;
				case PaperKind.B5:
					PaperSize = createPaperSizeInMillimeters(182, 257);
					break;
				case PaperKind.Folio:
					PaperSize = createPaperSizeInHundredths(8.5, 13);
					break;
				case PaperKind.Quarto:
					PaperSize = createPaperSizeInMillimeters(215, 275);
					break;
				case PaperKind.Standard10x14:
					PaperSize = createPaperSizeInHundredths(10, 14);
					break;
				case PaperKind.Standard11x17:
					PaperSize = createPaperSizeInHundredths(11, 17);
					break;
				case PaperKind.Note:
					PaperSize = createPaperSizeInHundredths(8.5, 11);
					break;
				case PaperKind.Number9Envelope:
					PaperSize = createPaperSizeInHundredths(3.875, 8.875);
					break;
				case PaperKind.Number10Envelope:
					PaperSize = createPaperSizeInHundredths(4.125, 9.5);
					break;
				case PaperKind.Number11Envelope:
					PaperSize = createPaperSizeInHundredths(4.5, 10.375);
					break;
				case PaperKind.Number12Envelope:
					PaperSize = createPaperSizeInHundredths(4.75, 11);
					break;
				case PaperKind.Number14Envelope:
					PaperSize = createPaperSizeInHundredths(5, 11.5);
					break;
				case PaperKind.DLEnvelope:
					PaperSize = createPaperSizeInMillimeters(110, 220);
					break;
				case PaperKind.C5Envelope:
					PaperSize = createPaperSizeInMillimeters(162, 229);
					break;
				case PaperKind.C3Envelope:
					PaperSize = createPaperSizeInMillimeters(324, 458);
					break;
				case PaperKind.C4Envelope:
					PaperSize = createPaperSizeInMillimeters(229, 324);
					break;
				case PaperKind.C6Envelope:
					PaperSize = createPaperSizeInMillimeters(114, 162);
					break;
				case PaperKind.C65Envelope:
					PaperSize = createPaperSizeInMillimeters(114, 229);
					break;
				case PaperKind.B4Envelope:
					PaperSize = createPaperSizeInMillimeters(250, 353);
					break;
				case PaperKind.B5Envelope:
					PaperSize = createPaperSizeInMillimeters(176, 250);
					break;
				case PaperKind.B6Envelope:
					PaperSize = createPaperSizeInMillimeters(176, 125);
					break;
				case PaperKind.ItalyEnvelope:
					PaperSize = createPaperSizeInMillimeters(110, 230);
					break;
				case PaperKind.MonarchEnvelope:
					PaperSize = createPaperSizeInHundredths(3.875, 7.5);
					break;
				case PaperKind.PersonalEnvelope:
					PaperSize = createPaperSizeInHundredths(3.625, 6.5);
					break;
				case PaperKind.USStandardFanfold:
					PaperSize = createPaperSizeInHundredths(14.875, 11);
					break;
				case PaperKind.GermanStandardFanfold:
					PaperSize = createPaperSizeInHundredths(8.5, 12);
					break;
				case PaperKind.GermanLegalFanfold:
					PaperSize = createPaperSizeInHundredths(8.5, 13);
					break;
				case PaperKind.JapanesePostcard:
					PaperSize = createPaperSizeInMillimeters(100, 148);
					break;
				case PaperKind.Standard9x11:
					PaperSize = createPaperSizeInHundredths(9, 11);
					break;
				case PaperKind.Standard10x11:
					PaperSize = createPaperSizeInHundredths(10, 11);
					break;
				case PaperKind.Standard15x11:
					PaperSize = createPaperSizeInHundredths(15, 11);
					break;
				case PaperKind.InviteEnvelope:
					PaperSize = createPaperSizeInMillimeters (220, 220);
					break;
				case PaperKind.LetterExtra:
					PaperSize = createPaperSizeInHundredths (9.275, 12);
					break;
				case PaperKind.LegalExtra:
					PaperSize = createPaperSizeInHundredths (9.275, 15);
					break;
				case PaperKind.TabloidExtra:
					PaperSize = createPaperSizeInHundredths(11.69, 18);
					break;
				case PaperKind.A4Extra:
					PaperSize = createPaperSizeInHundredths (9.27, 12.69);
					break;
				case PaperKind.LetterTransverse:
					PaperSize = createPaperSizeInHundredths (8.275, 11);
					break;
				case PaperKind.A4Transverse:
					PaperSize = createPaperSizeInMillimeters (210, 297);
					break;
				case PaperKind.LetterExtraTransverse:
					PaperSize = createPaperSizeInHundredths (9.275, 12);
					break;
				case PaperKind.APlus:
					PaperSize = createPaperSizeInMillimeters (227, 356);
					break;
				case PaperKind.BPlus:
					PaperSize = createPaperSizeInMillimeters (305, 487);
					break;
				case PaperKind.LetterPlus:
					PaperSize = createPaperSizeInHundredths (8.5, 12.69);
					break;
				case PaperKind.A4Plus:
					PaperSize = createPaperSizeInMillimeters (210, 330);
					break;
				case PaperKind.A5Transverse:
					PaperSize = createPaperSizeInMillimeters (148, 210);
					break;
				case PaperKind.B5Transverse:
					PaperSize = createPaperSizeInMillimeters (182, 257);
					break;
				case PaperKind.A3Extra:
					PaperSize = createPaperSizeInMillimeters (322, 445);
					break;
				case PaperKind.A5Extra:
					PaperSize = createPaperSizeInMillimeters (174, 235);
					break;
				case PaperKind.B5Extra:
					PaperSize = createPaperSizeInMillimeters (201, 276);
					break;
				case PaperKind.A2:
					PaperSize = createPaperSizeInMillimeters (420, 594);
					break;
				case PaperKind.A3Transverse:
					PaperSize = createPaperSizeInMillimeters (297, 420);
					break;
				case PaperKind.A3ExtraTransverse:
					PaperSize = createPaperSizeInMillimeters (322, 445);
					break;
				case PaperKind.JapaneseDoublePostcard:
					PaperSize = createPaperSizeInMillimeters (200, 148);
					break;
				case PaperKind.A6:
					PaperSize = createPaperSizeInMillimeters (105, 148);
					break;
				case PaperKind.JapaneseEnvelopeKakuNumber2:
					PaperSize = createPaperSizeInMillimeters (240, 332);
					break;
				case PaperKind.JapaneseEnvelopeKakuNumber3:
					PaperSize = createPaperSizeInMillimeters (216, 277);
					break;
				case PaperKind.JapaneseEnvelopeChouNumber3:
					PaperSize = createPaperSizeInMillimeters (120, 235);
					break;
				case PaperKind.JapaneseEnvelopeChouNumber4:
					PaperSize = createPaperSizeInMillimeters (90, 205);
					break;
				case PaperKind.LetterRotated:
					PaperSize = createPaperSizeInHundredths (11, 8.5);
					break;
				case PaperKind.A3Rotated:
					PaperSize = createPaperSizeInMillimeters (420, 297);
					break;
				case PaperKind.A4Rotated:
					PaperSize = createPaperSizeInMillimeters (297, 210);
					break;
				case PaperKind.A5Rotated:
					PaperSize = createPaperSizeInMillimeters (210, 148);
					break;
				case PaperKind.JapanesePostcardRotated:
					PaperSize = createPaperSizeInMillimeters (148, 100);
					break;
				case PaperKind.JapaneseDoublePostcardRotated:
					PaperSize = createPaperSizeInMillimeters (148, 200);
					break;
				case PaperKind.A6Rotated:
					PaperSize = createPaperSizeInMillimeters (148, 105);
					break;
				case PaperKind.JapaneseEnvelopeKakuNumber2Rotated:
					PaperSize = createPaperSizeInMillimeters (332, 240);
					break;
				case PaperKind.JapaneseEnvelopeKakuNumber3Rotated:
					PaperSize = createPaperSizeInMillimeters (277, 216);
					break;
				case PaperKind.JapaneseEnvelopeChouNumber3Rotated:
					PaperSize = createPaperSizeInMillimeters (235, 120);
					break;
				case PaperKind.JapaneseEnvelopeChouNumber4Rotated:
					PaperSize = createPaperSizeInMillimeters (205, 90);
					break;
				case PaperKind.Standard12x11:
					PaperSize = createPaperSizeInHundredths (12, 11);
					break;
				case PaperKind.JapaneseEnvelopeYouNumber4:
					PaperSize = createPaperSizeInMillimeters (105, 235);
					break;
				case PaperKind.JapaneseEnvelopeYouNumber4Rotated:
					PaperSize = createPaperSizeInMillimeters (235, 105);
					break;
				default:
					break;
			}
		}


		/// <summary>
		/// Sets the two-sided printing mode.
		/// </summary>
		/// <param name="duplexModeName"> <see cref="System.Drawing.Printing.Duplex"/></param>
		public void SetDuplex(string duplexModeName)
		{
			try 
			{
				// parse string to enumeration value
				Duplex duplexMode = (Duplex) Enum.Parse(typeof(Duplex), duplexModeName);
				
				// assign it
				Duplex = duplexMode;
			} 
			catch (ArgumentException ex) 
			{
				throw new PDFRendererException("Invalid duplex value", ex);
			}
		}

		public void SetPaperSource(string paperSourceName)
		{
			try 
			{
				// parse string to enumeration value
				PaperSourceKind paperSourceKindValue = (PaperSourceKind) Enum.Parse(typeof(PaperSourceKind), paperSourceName);

				// assign it
				PaperSource = new PaperSource
				                     	{
				                     		SourceName = paperSourceKindValue.ToString(), 
											RawKind = (int) paperSourceKindValue
				                     	};
			} 
			catch (ArgumentException ex) 
			{
				throw new PDFRendererException("Invalid paper source value", ex);
			}
		}

		public void SetPrinterResolution(string printerResolutionName)
		{
			try 
			{
				// parse string to enumeration value
				PrinterResolutionKind printerResolutionKindValue = (PrinterResolutionKind) Enum.Parse(typeof(PrinterResolutionKind), printerResolutionName);

				// assign it
				PrinterResolution = new PrinterResolution
				                    	{
				                    		Kind = printerResolutionKindValue,
				                    	};
			} 
			catch (ArgumentException ex) 
			{
				throw new PDFRendererException("Invalid printer resolution value", ex);
			}
		}

		public void SetPrinterResolution(int horizontalResolution, int verticalResolution)
		{
			PrinterResolution = new PrinterResolution
			                    	{
			                    		Kind = PrinterResolutionKind.Custom,
			                    		X = horizontalResolution,
			                    		Y = verticalResolution,
			                    	};
		}

		/// <summary>
		/// Gets or sets the margins (in hundredths of an inch) to use when printing the document.
		/// </summary>
		[ComVisible(false)]
		public Margins Margins
		{
			get => _margins;
            set => _margins = value;
        }

		/// <summary>
		/// Gets or sets a value indicating whether to use the portrait or landscape orientation when printing the document.
		/// </summary>
		public bool Landscape { get; set; } = false;

		/// <summary>
		/// Gets or sets the number of copies of the document to print.
		/// </summary>
		public short Copies
		{
			get => _copies;            
			set => _copies = value;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the printer should collate multiple printed copies of this document.
		/// </summary>
		public bool Collate { get; set; } = false;

		/// <summary>
		/// Gets or sets the two-sided printing mode when printing the document.
		/// </summary>
		public Duplex Duplex
		{
			get => _duplex;            
			set => _duplex = value;
		}

		/// <summary>
		/// true to print color if printer supports it; otherwise, false.
		/// </summary>
		public bool Color { get; set; } = false;

		/// <summary>
		/// Gets or sets the size of paper to use when printing the document.
		/// </summary>
		[ComVisible(false)]
		public PaperSize PaperSize
		{
			get => _paperSize;            
			set => _paperSize = value;
		}

		/// <summary>
		/// Gets or sets the paper tray to use when printing the document.
		/// </summary>
		[ComVisible(false)]
		public PaperSource PaperSource
		{
			get => _paperSource;            
			set => _paperSource = value;
		}

		/// <summary>
		/// Gets or sets the resolution to use when printing the document.
		/// </summary>
		[ComVisible(false)]
		public PrinterResolution PrinterResolution
		{
			get => _printerResolution;            
			set => _printerResolution = value;
		}
		#endregion
	}
}
