/*
 * Converts the in-memory PDF to a Word .docx file in flowing render mode, forwarding per-page
 * progress as status text.
 */
using System;
using System.IO;
using System.Text;
using SautinSoft;
using Bytescout.PDFExtractor;

namespace PDF2XLAutoconverter
{
    class DocxExtractor : BaseConverter
    {
        public DocxExtractor(int pageCount)
        {
            PageCount = pageCount;
        }

        /// <summary>
        /// Returns true only when ToWord finished without throwing; an error becomes a
        /// StatusChanged message and a false result.
        /// </summary>
        public bool Convert(MemoryStream memStream, string docxName)
        {
            bool retval = false;
            try
            {
                OnStepStatusChanged(new StatusChangedArgs { Status = "Converting PDF to Word" });
                PdfFocus f = new PdfFocus();
                f.Serial = Properties.Resources.SautinSerial;
                f.WordOptions.Format = PdfFocus.CWordOptions.eWordDocument.Docx;
                f.WordOptions.RenderMode = PdfFocus.CWordOptions.eRenderMode.Flowing;
                f.NotifyPageProgress += (current, total) =>
                {
                    StringBuilder statusMsg = new StringBuilder();
                    // For page 3 of a 10-page file the status reads "Converting page 3 of 10".
                    statusMsg.AppendFormat("Converting page {0} of {1}", current, total);

                    OnStatusChanged(new StatusChangedArgs { Status = statusMsg.ToString() });
                }; 
                // Reading starts from the stream's current position, which LoadPdf rewinds to 0
                // before returning it.
                f.OpenPdf(memStream);
                f.ToWord(docxName);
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
    }
}
