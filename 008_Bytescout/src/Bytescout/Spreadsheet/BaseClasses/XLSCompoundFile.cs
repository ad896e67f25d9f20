namespace Bytescout.Spreadsheet.BaseClasses
{
    using Bytescout.MSCompoundFile;
    using Bytescout.Spreadsheet;
    using System;
    using System.IO;

    public class XLSCompoundFile : CompoundFile
    {
        // Fields
        private DirectoryEntry workbookEntry;
        private BiffStream xlsFile;

        // Methods
        internal XLSCompoundFile(Stream fileStream, bool direct) : base(fileStream, direct)
        {
        }

        internal Workbook Load(Spreadsheet spreadsheet)
        {
            StreamRead();
            this.xlsFile = this.ReadXlsFile();
            Workbook workbook = this.xlsFile.LoadWorkbook("", spreadsheet);
            this.ReadProperties(workbook);
            return workbook;
        }

        internal Workbook Load(string password, Spreadsheet spreadsheet)
        {
            StreamRead();
            DirectoryEntry encryptedEntry = Directory.FindEntryByName(cvf.arln("", 57861));
            if (encryptedEntry == null)
            {
                this.xlsFile = this.ReadXlsFile();
                Workbook workbook = this.xlsFile.LoadWorkbook(password, spreadsheet);
                this.ReadProperties(workbook);
                return workbook;
            }
            Workbook decryptedWorkbook;
            using (PackageContext reader = new PackageContext(spreadsheet))
            {
                try
                {
                    reader.meu(this.DecryptStream(encryptedEntry, cvf.arln("", 60693)));
                    reader.asme.asod = spreadsheet;
                    reader.Workbook.Password = cvf.arln("", 60693);
                }
                catch (InvalidPasswordException)
                {
                    reader.meu(this.DecryptStream(encryptedEntry, password));
                    reader.asme.asod = spreadsheet;
                    reader.Workbook.Password = password;
                }
                decryptedWorkbook = reader.Workbook;
            }
            return decryptedWorkbook;
        }

        internal void Save(Workbook workbook)
        {
            this.Save(BaseStream, workbook);
        }

        internal void Save(Stream stream, Workbook workbook)
        {
            if (this.xlsFile == null)
            {
                this.xlsFile = new BiffStream();
            }
            if (Directory != null)
            {
                DirectoryEntry encryptedEntry = Directory.FindEntryByName(cvf.arln("", 57861));
                if (encryptedEntry != null)
                {
                    NewDocument = true;
                    Directory = new oo();
                }
            }
            bool encrypted = (workbook.Password != null) && (workbook.Password != "") && (workbook.EncryptionType == Bytescout.Spreadsheet.Protection.EncryptionType.RC4);
            if (NewDocument)
            {
                this.xlsFile.jbz(workbook);
                if (Directory == null)
                {
                    Directory = new oo();
                }
                int index = Directory.Entries.IndexOfName(cvf.arln("", 62788));
                if (index < 0)
                {
                    index = Directory.AddEntry(this.xlsFile, cvf.arln("", 62788), StateKind.Stream);
                    Directory.Entries[index].ColorFlag = ToggleKind.Black;
                }
                if (encrypted)
                {
                    BlockChainStream encryptionStream = new BlockChainStream();
                    encryptionStream.WriteData(ny.SerializeWorkbook(workbook));
                    index = Directory.Entries.IndexOfName(cvf.arln("", 59522));
                    if (index < 0)
                    {
                        index = Directory.AddEntry(encryptionStream, cvf.arln("", 59522), StateKind.Stream);
                        Directory.Entries[index].ColorFlag = ToggleKind.Black;
                        Directory.Entries[index].asdc = 1u;
                    }
                }
                else
                {
                    index = Directory.Entries.IndexOfName(cvf.arln("", 60354));
                    if (index < 0)
                    {
                        index = Directory.AddEntry(new ou(workbook.Properties), cvf.arln("", 60354), StateKind.Stream);
                        Directory.Entries[index].ColorFlag = ToggleKind.Black;
                        Directory.Entries[index].asdc = 1u;
                        Directory.Entries[index].asde = 3u;
                    }
                    index = Directory.Entries.IndexOfName(cvf.arln("", 57582));
                    if (index < 0)
                    {
                        index = Directory.AddEntry(new nw(workbook.DocumentProperties), cvf.arln("", 57582), StateKind.Stream);
                        Directory.Entries[index].ColorFlag = ToggleKind.Black;
                    }
                }
                Directory.asfm.asdg = 2u;
                cvn(stream);
            }
            else
            {
                this.xlsFile.jbz(workbook);
                this.GetWorkbookEntry().kut(this.xlsFile.jaw.itz());
                if (encrypted)
                {
                    DirectoryEntry encryptionEntry = Directory.FindEntryByName(cvf.arln("", 59522));
                    if (encryptionEntry != null)
                    {
                        encryptionEntry.ktl = new ny(workbook);
                    }
                    else
                    {
                        DirectoryEntry summaryEntry = Directory.NamedEntryPrimary;
                        if (summaryEntry != null)
                        {
                            summaryEntry.ktl = new ny(workbook);
                            summaryEntry.ascy = cvf.arln("", 59522);
                            DirectoryEntry documentSummaryEntry = Directory.NamedEntrySecondary;
                            if (documentSummaryEntry != null)
                            {
                                DocumentSummaryInformation summaryInformation = new DocumentSummaryInformation();
                                summaryInformation.Codepage = workbook.DocumentProperties.Codepage;
                                documentSummaryEntry.ktl = new nw(summaryInformation);
                            }
                        }
                        else
                        {
                            BlockChainStream encryptionStream = new BlockChainStream();
                            encryptionStream.WriteData(ny.SerializeWorkbook(workbook));
                            int index = Directory.AddEntry(encryptionStream, cvf.arln("", 59522), StateKind.Stream);
                            Directory.Entries[index].ColorFlag = ToggleKind.Black;
                            uint sibling = Directory.asfm.asdg;
                            while (Directory.Entries[index].asdc != uint.MaxValue)
                            {
                                sibling = Directory.Entries[index].asdc;
                            }
                            Directory.Entries[index].asdc = (uint)index;
                        }
                    }
                }
                else
                {
                    DirectoryEntry summaryEntry = Directory.NamedEntryPrimary;
                    if (summaryEntry != null)
                    {
                        summaryEntry.ktl = new ou(workbook.Properties);
                    }
                    else
                    {
                        int index = Directory.AddEntry(new ou(workbook.Properties), cvf.arln("", 60354), StateKind.Stream);
                        Directory.Entries[index].ColorFlag = ToggleKind.Black;
                        uint sibling = Directory.asfm.asdg;
                        while (Directory.Entries[index].asdc != uint.MaxValue)
                        {
                            sibling = Directory.Entries[index].asdc;
                        }
                        Directory.Entries[index].asdc = (uint)index;
                    }
                    DirectoryEntry documentSummaryEntry = Directory.NamedEntrySecondary;
                    if (documentSummaryEntry != null)
                    {
                        documentSummaryEntry.ktl = new nw(workbook.DocumentProperties);
                    }
                    else
                    {
                        int index = Directory.AddEntry(new nw(workbook.DocumentProperties), cvf.arln("", 57582), StateKind.Stream);
                        Directory.Entries[index].ColorFlag = ToggleKind.Black;
                        uint sibling = Directory.asfm.asdg;
                        while (Directory.Entries[index].asdc != uint.MaxValue)
                        {
                            sibling = Directory.Entries[index].asdc;
                        }
                        Directory.Entries[index].asdc = (uint)index;
                    }
                }
                WriteToFile2(stream);
            }
            for (int i = 0; i < workbook.Worksheets.Count; i++)
            {
                if (workbook.spreadsheet.Options.ThrowExceptionsOnFormatIncompatibilities && ((workbook.Worksheets[i].UsedRangeRowMax > 0x10000L) || (workbook.Worksheets[i].UsedRangeColumnMin > 0x100L)))
                {
                    throw new SpreadsheetProtectionXLSSheetLimitationsException(string.Format(ErrorMessages.SheetSizeLimitExceeded, 0x10000u, 0x100u));
                }
            }
        }

        internal BiffStream ReadXlsFile()
        {
            this.workbookEntry = this.GetWorkbookEntry();
            if (this.workbookEntry.StreamSizeLow < Header.MiniStreamCutoff)
            {
                return new BiffStream(RootStreamBuffer, (nm)cvk, Header.MiniSectorSize, this.workbookEntry.StartSector);
            }
            return new BiffStream(BaseStream, (nm)cvj, Header.SectorSize, this.workbookEntry.StartSector);
        }

        internal void ReadProperties(Workbook workbook)
        {
            DirectoryEntry entry = Directory.FindEntryByName(cvf.arln("", 60354));
            if (entry != null)
            {
                ou summaryStream;
                if (entry.StreamSizeLow < Header.MiniStreamCutoff)
                {
                    summaryStream = new ou(RootStreamBuffer, (nm)cvk, Header.MiniSectorSize, entry.StartSector);
                }
                else
                {
                    summaryStream = new ou(BaseStream, (nm)cvj, Header.SectorSize, entry.StartSector);
                }
                workbook.Properties = summaryStream.ReadSummary();
                entry = Directory.FindEntryByName(cvf.arln("", 57582));
                if (entry == null)
                {
                    return;
                }
                nw documentSummaryStream;
                if (entry.StreamSizeLow < Header.MiniStreamCutoff)
                {
                    documentSummaryStream = new nw(RootStreamBuffer, (nm)cvk, Header.MiniSectorSize, entry.StartSector);
                }
                else
                {
                    documentSummaryStream = new nw(BaseStream, (nm)cvj, Header.SectorSize, entry.StartSector);
                }
                workbook.DocumentProperties = documentSummaryStream.kvf();
                return;
            }
            DirectoryEntry encryptionEntry = Directory.FindEntryByName(cvf.arln("", 59522));
            if ((encryptionEntry == null) || (workbook.ecd == null))
            {
                return;
            }
            ny encryptionStream;
            if (encryptionEntry.StreamSizeLow < Header.MiniStreamCutoff)
            {
                encryptionStream = new ny(RootStreamBuffer, (nm)cvk, Header.MiniSectorSize, encryptionEntry.StartSector);
            }
            else
            {
                encryptionStream = new ny(BaseStream, (nm)cvj, Header.SectorSize, encryptionEntry.StartSector);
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

        internal Stream DecryptStream(DirectoryEntry encryptedEntry, string password)
        {
            DirectoryEntry infoEntry = Directory.FindEntryByName(cvf.arln("", 63358));
            if (infoEntry == null)
            {
                throw new SpreadsheetProtectionException(cvf.arln("", 63562));
            }
            AgileEncryptionInfo infoStream;
            if (infoEntry.StreamSizeLow < Header.MiniStreamCutoff)
            {
                infoStream = new AgileEncryptionInfo(RootStreamBuffer, (nm)cvk, Header.MiniSectorSize, infoEntry.StartSector);
            }
            else
            {
                infoStream = new AgileEncryptionInfo(BaseStream, (nm)cvj, Header.SectorSize, infoEntry.StartSector);
            }
            nx packageStream;
            if (encryptedEntry.StreamSizeLow < Header.MiniStreamCutoff)
            {
                packageStream = new nx(RootStreamBuffer, (nm)cvk, Header.MiniSectorSize, encryptedEntry.StartSector);
            }
            else
            {
                packageStream = new nx(BaseStream, (nm)cvj, Header.SectorSize, encryptedEntry.StartSector);
            }
            return new MemoryStream(OfficeCrypto.DecryptPackage(password, infoStream, packageStream));
        }

        internal DirectoryEntry GetWorkbookEntry()
        {
            DirectoryEntry entry = Directory.FindEntryByName(cvf.arln("", 62788));
            if (entry == null)
            {
                entry = Directory.FindEntryByName(cvf.arln("", 59104));
            }
            if (entry == null)
            {
                entry = Directory.FindEntryByName(cvf.arln("", 59685));
                if (entry != null)
                {
                    throw new SpreadsheetException(cvf.arln("", 63064));
                }
            }
            if (entry == null)
            {
                throw new FileNotFoundException(cvf.arln("", 59059));
            }
            if (entry.ObjectType != StateKind.Stream)
            {
                throw new FormatException(cvf.arln("", 62191));
            }
            return entry;
        }
    }
}
