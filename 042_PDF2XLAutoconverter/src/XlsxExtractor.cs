/*
 * Writes the in-memory PDF to an .xlsx workbook through the extractor library, with number
 * detection and column detection that uses borders, and reports progress through BaseConverter's
 * events.
 */
using System;
using System.IO;
using System.Text;
using Bytescout.PDFExtractor;

namespace PDF2XLAutoconverter
{
    public class XlsxExtractor : BaseConverter
    {
        public XlsxExtractor(int pageCount)
        {
            PageCount = pageCount;
        }

        /// <summary>
        /// Returns true only when the workbook was saved without throwing; a failure is reported
        /// through StatusChanged and gives false.
        /// </summary>
        public bool Convert(MemoryStream memStream, string fileName)
        {
            bool retval = false;
            try
            {
                OnStepStatusChanged(new StatusChangedArgs { Status = "Converting PDF to Excel" });
                XLSExtractor extractor = new XLSExtractor();

                extractor.RegistrationKey = Properties.Resources.BsRegKey;
                extractor.RegistrationName = Properties.Resources.BsRegName;

                extractor.ProgressChanged += Xls_ProgressChanged;

                extractor.LoadDocumentFromStream(memStream);

                extractor.OutputFormat = SpreadseetOutputFormat.XLSX;
                // Cell text that looks numeric is stored as numbers, not as strings.
                extractor.AutoDetectNumbers = true;
                extractor.ColumnDetectionMode = ColumnDetectionMode.ContentGroupsAndBorders;

                // SinglePage comes from -single: true puts all pages on one worksheet, and false
                // gives each page its own worksheet.
                extractor.PageToWorksheet = SinglePage == false;
                extractor.SaveToXLSFile(fileName);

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

        private void Xls_ProgressChanged(object sender, OngoingOperation operation, double progress, ref bool cancel)
        {
            StringBuilder statusMsg = new StringBuilder();
            // progress is a double, so 75 prints "Converting pages (75%)".
            statusMsg.AppendFormat("Converting pages ({0}%)", progress);

            OnStatusChanged(new StatusChangedArgs { Status = statusMsg.ToString() });
        }
    }
}
