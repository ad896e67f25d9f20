/*
 * Prepares a PDF for conversion and inspects it. GetPdfInfo reads the page count and whether the
 * first page needs OCR. LoadPdf then returns the document as a rewound MemoryStream: OCR makes it
 * searchable when it is scanned, and the optimizer compresses its images otherwise. Progress from
 * either library step goes out through the BaseConverter events, and LoadPdf turns every exception
 * into a status message and a null result.
 */
using System;
using System.IO;
using System.Text;
using Bytescout.PDFExtractor;

namespace PDF2XLAutoconverter
{
    public class Pdf2Stream : BaseConverter
    {
        /// <summary>
        /// lang selects the OCR language data and defaults to "eng". Returns null on failure;
        /// otherwise returns the output stream rewound to position 0.
        /// </summary>
        public MemoryStream LoadPdf(string pdfName, string password, int pageCount, bool scanned = false, string lang = "eng")
        {
            PageCount = pageCount;
            MemoryStream retval = new MemoryStream();
            try
            {
                if (scanned)
                {
                    OnStepStatusChanged(new StatusChangedArgs { Status = "Converting file to readable format" });
                    // Create searchable PDF.
                    SearchablePDFMaker searchableMaker = new SearchablePDFMaker
                    {
                        RegistrationName = Properties.Resources.BsRegName,
                        RegistrationKey = Properties.Resources.BsRegKey
                    };
                    // An empty password means no password is set on the maker.
                    if (password != string.Empty)
                    {
                        searchableMaker.Password = password;
                    }
                    searchableMaker.ProgressChanged += (object sender, OngoingOperation operation, double progress, ref bool cancel) =>
                    {
                        StringBuilder statusMsg = new StringBuilder();
                        statusMsg.AppendFormat("Recognizing pages ({0}%)", progress);

                        OnStatusChanged(new StatusChangedArgs { Status = statusMsg.ToString() });
                    };
                    searchableMaker.LoadDocumentFromFile(pdfName);
                    // Path to folder that contains language.
                    string commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    // OCR language files are looked up in an ocrdata folder under the user's
                    // roaming application-data folder.
                    string prileNorDataFolder = Path.Combine(commonAppData, @"PrileNor", "PDF2XL");
                    searchableMaker.OCRLanguageDataFolder = Path.Combine(prileNorDataFolder, @"ocrdata");
                    searchableMaker.OCRLanguage = lang;
                    // Pages are recognized at 300 dpi.
                    searchableMaker.OCRResolution = 300;
                    // Recognize text and save result to searchable PDF.
                    searchableMaker.MakePDFSearchable(retval);
                }
                else
                {
                    OnStepStatusChanged(new StatusChangedArgs { Status = "Loading file" });
                    using (FileStream fs = File.OpenRead(pdfName))
                    {
                        MemoryStream msOptimized = new MemoryStream();
                        // SetLength sizes the stream's buffer to the file length, so the file can
                        // be read straight into GetBuffer without a second copy.
                        msOptimized.SetLength(fs.Length);
                        fs.Read(msOptimized.GetBuffer(), 0, (int)fs.Length);

                        DocumentOptimizer optimizer = new DocumentOptimizer();
                        optimizer.RegistrationName = PDF2XLAutoconverter.Properties.Resources.BsRegName;
                        optimizer.RegistrationKey = PDF2XLAutoconverter.Properties.Resources.BsRegKey;
                        // The optimizer asks for the password through this callback, and the
                        // caller's password is handed back as it is.
                        optimizer.PasswordRequired += (object sender, string document, ref string passwd) => passwd = password;
                        optimizer.ProgressChanged += (object sender, double progress, ref bool cancel) =>
                        {
                            StringBuilder statusMsg = new StringBuilder();
                            statusMsg.AppendFormat("Optimizing pages ({0}%)", progress);

                            OnStatusChanged(new StatusChangedArgs { Status = statusMsg.ToString() });
                        };

                        // Images are resampled to 120 dpi and re-encoded as JPEG at quality 50,
                        // which shrinks the stream that the converters read.
                        OptimizationOptions opts = new OptimizationOptions
                        {
                            ResamplingResolution = 120,
                            ImageOptimizationFormat = ImageOptimizationFormat.JPEG,
                            JPEGQuality = 50,
                            ResampleImages = true
                        };
                        optimizer.OptimizeDocument(msOptimized, retval, opts);
                    }
                }
            }
            catch (PDFExtractorException eEx)
            {
                OnStatusChanged(new StatusChangedArgs { Status = string.Format("Failed to finish conversion: {0}", eEx.Message) });
                retval = null;
            }
            catch (InvalidOperationException eEx)
            {
                OnStatusChanged(new StatusChangedArgs { Status = string.Format("Failed to finish conversion: {0}", eEx.Message) });
                retval = null;
            }
            catch (Exception eEx)
            {
                OnStatusChanged(new StatusChangedArgs { Status = string.Format("Failed to finish conversion: {0}", eEx.Message) });
                retval = null;
            }
            // On failure retval is null, so only a successful result is rewound.
            if (retval != null)
            {
                retval.Seek(0, SeekOrigin.Begin);
            }
            return retval;
        }

        /// <summary>
        /// Checks only page 0 and returns true when OCR is not recommended for it. The file is
        /// opened without a password.
        /// </summary>
        public static bool IsSearchable(string pdfName)
        {
            TextExtractor extractor = new TextExtractor();
            extractor.RegistrationKey = Properties.Resources.BsRegKey;
            extractor.RegistrationName = Properties.Resources.BsRegName;
            extractor.LoadDocumentFromFile(pdfName);
            return !extractor.IsOCRRecommendedForPage(0);
        }

        /// <summary>
        /// This method catches no exceptions, so a missing or unreadable file fails here before any
        /// conversion starts. The scanned flag for the whole document comes from page 0 alone.
        /// </summary>
        public static void GetPdfInfo(string pdfName, string password,  out int pageCount, out bool scanned)
        {
            TextExtractor extractor = new TextExtractor();
            extractor.RegistrationKey = Properties.Resources.BsRegKey;
            extractor.RegistrationName = Properties.Resources.BsRegName;
            if (password != string.Empty)
            {
                extractor.Password = password;
            }
            extractor.LoadDocumentFromFile(pdfName);
            scanned = extractor.IsOCRRecommendedForPage(0);
            pageCount = extractor.GetPageCount();
        }
    }
}
