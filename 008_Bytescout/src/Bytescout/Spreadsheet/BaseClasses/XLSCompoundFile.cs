namespace Bytescout.Spreadsheet.BaseClasses
{
    using Bytescout.MSCompoundFile;
    using Bytescout.Spreadsheet;
    using System;
    using System.IO;

    public class XLSCompoundFile : CompoundFile
    {
        // Fields
        private nu workbookEntry;
        private ic xlsFile;

        // Methods
        internal XLSCompoundFile(Stream fileStream, bool direct) : base(fileStream, direct)
        {
        }

        internal Workbook Load(Spreadsheet spreadsheet)
        {
            StreamRead();
            this.xlsFile = this.ReadXlsFile();
            Workbook workbook = this.xlsFile.jbu("", spreadsheet);
            this.ReadProperties(workbook);
            return workbook;
        }

        internal Workbook Load(string password, Spreadsheet spreadsheet)
        {
            StreamRead();
            nu encryptedEntry = cvm.kzx(cvf.arln("", 57861));
            if (encryptedEntry == null)
            {
                this.xlsFile = this.ReadXlsFile();
                Workbook workbook = this.xlsFile.jbu(password, spreadsheet);
                this.ReadProperties(workbook);
                return workbook;
            }
            Workbook decryptedWorkbook;
            using (ub reader = new ub(spreadsheet))
            {
                try
                {
                    reader.meu(this.DecryptStream(encryptedEntry, cvf.arln("", 60693)));
                    reader.asme.asod = spreadsheet;
                    reader.asmb.Password = cvf.arln("", 60693);
                }
                catch (InvalidPasswordException)
                {
                    reader.meu(this.DecryptStream(encryptedEntry, password));
                    reader.asme.asod = spreadsheet;
                    reader.asmb.Password = password;
                }
                decryptedWorkbook = reader.asmb;
            }
            return decryptedWorkbook;
        }

        internal void Save(Workbook workbook)
        {
            this.Save(cvh, workbook);
        }

        internal void Save(Stream stream, Workbook workbook)
        {
            if (this.xlsFile == null)
            {
                this.xlsFile = new ic();
            }
            if (cvm != null)
            {
                nu encryptedEntry = cvm.kzx(cvf.arln("", 57861));
                if (encryptedEntry != null)
                {
                    NewDocument = true;
                    cvm = new oo();
                }
            }
            bool encrypted = (workbook.Password != null) && (workbook.Password != "") && (workbook.EncryptionType == Bytescout.Spreadsheet.Protection.EncryptionType.RC4);
            if (NewDocument)
            {
                this.xlsFile.jbz(workbook);
                if (cvm == null)
                {
                    cvm = new oo();
                }
                int index = cvm.asfl.kks(cvf.arln("", 62788));
                if (index < 0)
                {
                    index = cvm.lac(this.xlsFile, cvf.arln("", 62788), ja.Stream);
                    cvm.asfl[index].asdb = iu.Black;
                }
                if (encrypted)
                {
                    ib encryptionStream = new ib();
                    encryptionStream.jaq(ny.kvw(workbook));
                    index = cvm.asfl.kks(cvf.arln("", 59522));
                    if (index < 0)
                    {
                        index = cvm.lac(encryptionStream, cvf.arln("", 59522), ja.Stream);
                        cvm.asfl[index].asdb = iu.Black;
                        cvm.asfl[index].asdc = 1u;
                    }
                }
                else
                {
                    index = cvm.asfl.kks(cvf.arln("", 60354));
                    if (index < 0)
                    {
                        index = cvm.lac(new ou(workbook.Properties), cvf.arln("", 60354), ja.Stream);
                        cvm.asfl[index].asdb = iu.Black;
                        cvm.asfl[index].asdc = 1u;
                        cvm.asfl[index].asde = 3u;
                    }
                    index = cvm.asfl.kks(cvf.arln("", 57582));
                    if (index < 0)
                    {
                        index = cvm.lac(new nw(workbook.DocumentProperties), cvf.arln("", 57582), ja.Stream);
                        cvm.asfl[index].asdb = iu.Black;
                    }
                }
                cvm.asfm.asdg = 2u;
                cvn(stream);
            }
            else
            {
                this.xlsFile.jbz(workbook);
                this.GetWorkbookEntry().kut(this.xlsFile.jaw.itz());
                if (encrypted)
                {
                    nu encryptionEntry = cvm.kzx(cvf.arln("", 59522));
                    if (encryptionEntry != null)
                    {
                        encryptionEntry.ktl = new ny(workbook);
                    }
                    else
                    {
                        nu summaryEntry = cvm.asfn;
                        if (summaryEntry != null)
                        {
                            summaryEntry.ktl = new ny(workbook);
                            summaryEntry.ascy = cvf.arln("", 59522);
                            nu documentSummaryEntry = cvm.asfo;
                            if (documentSummaryEntry != null)
                            {
                                DocumentSummaryInformation summaryInformation = new DocumentSummaryInformation();
                                summaryInformation.Codepage = workbook.DocumentProperties.Codepage;
                                documentSummaryEntry.ktl = new nw(summaryInformation);
                            }
                        }
                        else
                        {
                            ib encryptionStream = new ib();
                            encryptionStream.jaq(ny.kvw(workbook));
                            int index = cvm.lac(encryptionStream, cvf.arln("", 59522), ja.Stream);
                            cvm.asfl[index].asdb = iu.Black;
                            uint sibling = cvm.asfm.asdg;
                            while (cvm.asfl[index].asdc != uint.MaxValue)
                            {
                                sibling = cvm.asfl[index].asdc;
                            }
                            cvm.asfl[index].asdc = (uint)index;
                        }
                    }
                }
                else
                {
                    nu summaryEntry = cvm.asfn;
                    if (summaryEntry != null)
                    {
                        summaryEntry.ktl = new ou(workbook.Properties);
                    }
                    else
                    {
                        int index = cvm.lac(new ou(workbook.Properties), cvf.arln("", 60354), ja.Stream);
                        cvm.asfl[index].asdb = iu.Black;
                        uint sibling = cvm.asfm.asdg;
                        while (cvm.asfl[index].asdc != uint.MaxValue)
                        {
                            sibling = cvm.asfl[index].asdc;
                        }
                        cvm.asfl[index].asdc = (uint)index;
                    }
                    nu documentSummaryEntry = cvm.asfo;
                    if (documentSummaryEntry != null)
                    {
                        documentSummaryEntry.ktl = new nw(workbook.DocumentProperties);
                    }
                    else
                    {
                        int index = cvm.lac(new nw(workbook.DocumentProperties), cvf.arln("", 57582), ja.Stream);
                        cvm.asfl[index].asdb = iu.Black;
                        uint sibling = cvm.asfm.asdg;
                        while (cvm.asfl[index].asdc != uint.MaxValue)
                        {
                            sibling = cvm.asfl[index].asdc;
                        }
                        cvm.asfl[index].asdc = (uint)index;
                    }
                }
                WriteToFile2(stream);
            }
            for (int i = 0; i < workbook.Worksheets.Count; i++)
            {
                if (workbook.eby.Options.ThrowExceptionsOnFormatIncompatibilities && ((workbook.Worksheets[i].UsedRangeRowMax > 0x10000L) || (workbook.Worksheets[i].UsedRangeColumnMin > 0x100L)))
                {
                    throw new SpreadsheetProtectionXLSSheetLimitationsException(string.Format(jf.jra, 0x10000u, 0x100u));
                }
            }
        }

        internal ic ReadXlsFile()
        {
            this.workbookEntry = this.GetWorkbookEntry();
            if (this.workbookEntry.asdn < cvl.asci)
            {
                return new ic(cvi, (nm)cvk, cvl.ascf, this.workbookEntry.asdm);
            }
            return new ic(cvh, (nm)cvj, cvl.asce, this.workbookEntry.asdm);
        }

        internal void ReadProperties(Workbook workbook)
        {
            nu entry = cvm.kzx(cvf.arln("", 60354));
            if (entry != null)
            {
                ou summaryStream;
                if (entry.asdn < cvl.asci)
                {
                    summaryStream = new ou(cvi, (nm)cvk, cvl.ascf, entry.asdm);
                }
                else
                {
                    summaryStream = new ou(cvh, (nm)cvj, cvl.asce, entry.asdm);
                }
                workbook.Properties = summaryStream.lap();
                entry = cvm.kzx(cvf.arln("", 57582));
                if (entry == null)
                {
                    return;
                }
                nw documentSummaryStream;
                if (entry.asdn < cvl.asci)
                {
                    documentSummaryStream = new nw(cvi, (nm)cvk, cvl.ascf, entry.asdm);
                }
                else
                {
                    documentSummaryStream = new nw(cvh, (nm)cvj, cvl.asce, entry.asdm);
                }
                workbook.DocumentProperties = documentSummaryStream.kvf();
                return;
            }
            nu encryptionEntry = cvm.kzx(cvf.arln("", 59522));
            if ((encryptionEntry == null) || (workbook.ecd == null))
            {
                return;
            }
            ny encryptionStream;
            if (encryptionEntry.asdn < cvl.asci)
            {
                encryptionStream = new ny(cvi, (nm)cvk, cvl.ascf, encryptionEntry.asdm);
            }
            else
            {
                encryptionStream = new ny(cvh, (nm)cvj, cvl.asce, encryptionEntry.asdm);
            }
            encryptionStream.kvr(workbook.Password, workbook.EncryptionKeyLength, workbook.ecd);
            if (encryptionStream.asds != null)
            {
                workbook.Properties = encryptionStream.asds;
            }
            if (encryptionStream.asdt != null)
            {
                workbook.DocumentProperties = encryptionStream.asdt;
            }
            if (encryptionStream.asdu != null)
            {
                workbook.ecl = encryptionStream.asdu;
            }
            if (encryptionStream.asdv != null)
            {
                workbook.ecm = encryptionStream.asdv;
            }
        }

        internal Stream DecryptStream(nu encryptedEntry, string password)
        {
            nu infoEntry = cvm.kzx(cvf.arln("", 63358));
            if (infoEntry == null)
            {
                throw new SpreadsheetProtectionException(cvf.arln("", 63562));
            }
            od infoStream;
            if (infoEntry.asdn < cvl.asci)
            {
                infoStream = new od(cvi, (nm)cvk, cvl.ascf, infoEntry.asdm);
            }
            else
            {
                infoStream = new od(cvh, (nm)cvj, cvl.asce, infoEntry.asdm);
            }
            nx packageStream;
            if (encryptedEntry.asdn < cvl.asci)
            {
                packageStream = new nx(cvi, (nm)cvk, cvl.ascf, encryptedEntry.asdm);
            }
            else
            {
                packageStream = new nx(cvh, (nm)cvj, cvl.asce, encryptedEntry.asdm);
            }
            return new MemoryStream(wf.nkw(password, infoStream, packageStream));
        }

        internal nu GetWorkbookEntry()
        {
            nu entry = cvm.kzx(cvf.arln("", 62788));
            if (entry == null)
            {
                entry = cvm.kzx(cvf.arln("", 59104));
            }
            if (entry == null)
            {
                entry = cvm.kzx(cvf.arln("", 59685));
                if (entry != null)
                {
                    throw new SpreadsheetException(cvf.arln("", 63064));
                }
            }
            if (entry == null)
            {
                throw new FileNotFoundException(cvf.arln("", 59059));
            }
            if (entry.asda != ja.Stream)
            {
                throw new FormatException(cvf.arln("", 62191));
            }
            return entry;
        }
    }
}
