/*
 * Writes the PDF held in a memory stream to a CSV file through the extractor library, reporting
 * the phase and the percentage progress through BaseConverter's events.
 */
using System;
using System.IO;
using System.Text;
using Bytescout.PDFExtractor;

namespace PDF2XLAutoconverter
{
    public class CsvExtractor : BaseConverter
    {
        public CsvExtractor(int pageCount)
        {
            PageCount = pageCount;
        }

        /// <summary>
        /// Expects memStream at position 0, which is where LoadPdf leaves it. Returns true only
        /// when the file was saved without an exception; any failure is reported through
        /// StatusChanged and is not thrown.
        /// </summary>
        public bool Convert(MemoryStream memStream, string fileName)
        {
            bool retval = false;
            try
            {
                OnStepStatusChanged(new StatusChangedArgs { Status = "Converting PDF to CSV" });
                CSVExtractor extractor = new CSVExtractor();

                extractor.RegistrationKey = Properties.Resources.BsRegKey;
                extractor.RegistrationName = Properties.Resources.BsRegName;

                extractor.ProgressChanged += Extractor_ProgressChanged;

                extractor.LoadDocumentFromStream(memStream);

                extractor.ColumnDetectionMode = ColumnDetectionMode.ContentGroupsAndBorders;
                // OCR stays off because scanned input was already made searchable in
                // Pdf2Stream.LoadPdf.
                extractor.OCRMode = OCRMode.Off;

                extractor.SaveCSVToFile(fileName);

                extractor.Dispose();
                retval = true;
            }
            catch (PDFExtractorException eEx)
            {
                OnStatusChanged(new StatusChangedArgs { Status = string.Format("Failed to complete conversion: {0}", eEx.Message) });
            }
            catch (Exception eEx)
            {
                Console.WriteLine("Exception: {0}", eEx.Message);
                OnStatusChanged(new StatusChangedArgs { Status = string.Format("Failed to complete conversion: {0}", eEx.Message) });

            }

            return retval;
        }

        private void Extractor_ProgressChanged(object sender, OngoingOperation operation, double progress, ref bool cancel)
        {
            StringBuilder statusMsg = new StringBuilder();
            // progress is a double printed as it is, so 42.5 gives "Converting pages (42.5%)".
            statusMsg.AppendFormat("Converting pages ({0}%)", progress);

            OnStatusChanged(new StatusChangedArgs { Status = statusMsg.ToString() });
        }
    }
}
