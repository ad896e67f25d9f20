/*
 * Reads and writes spreadsheet workbooks stored in a compound file, building on CompoundFile's
 * directory, header, FAT and mini FAT. Loading calls StreamRead first, then either parses the
 * workbook stream into a BiffStream and reads the property streams, or, when the directory holds
 * the entry named by cvf.arln with 57861, decrypts that entry and reads it through PackageContext.
 * Saving writes the workbook records, then either builds a fresh directory tree or patches the
 * entries of the loaded one. It writes property streams, or a WorkbookContainer entry when RC4
 * encryption applies. The xlsFile field carries the BiffStream from Load into a later Save.
 */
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
        /// <summary>
        /// Set by Load or created on the first Save; Save reuses it, so a Save after Load writes
        /// through the same BiffStream that read the workbook.
        /// </summary>
        private BiffStream xlsFile;

        // Methods
        internal XLSCompoundFile(Stream fileStream, bool direct) : base(fileStream, direct)
        {
        }

        /// <summary>
        /// Runs StreamRead before any directory lookup, reads the workbook with an empty password,
        /// then overlays the summary properties onto the result.
        /// </summary>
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
            // The entry named by cvf.arln with 57861 picks the path: without it the file is read
            // as a plain workbook stream, as in the other Load but with the caller's password.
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
                    // Decryption is first tried with the password from cvf.arln with 60693. Only
                    // if that throws InvalidPasswordException is the caller's password used, and
                    // whichever password worked is stored on the workbook. If the caller's
                    // password also fails, that second exception propagates.
                    reader.ReadStream(this.DecryptStream(encryptedEntry, cvf.arln("", 60693)));
                    reader.Workbook.spreadsheet = spreadsheet;
                    reader.Workbook.Password = cvf.arln("", 60693);
                }
                catch (InvalidPasswordException)
                {
                    reader.ReadStream(this.DecryptStream(encryptedEntry, password));
                    reader.Workbook.spreadsheet = spreadsheet;
                    reader.Workbook.Password = password;
                }
                // The workbook is taken out before the using block disposes the reader.
                decryptedWorkbook = reader.Workbook;
            }
            return decryptedWorkbook;
        }

        internal void Save(Workbook workbook)
        {
            // Writes back into the compound file's own BaseStream.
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
                // A file read from the entry named by 57861 is not patched in place: the directory
                // is replaced by an empty tree and NewDocument is set, so the whole file is
                // rebuilt below.
                DirectoryEntry encryptedEntry = Directory.FindEntryByName(cvf.arln("", 57861));
                if (encryptedEntry != null)
                {
                    NewDocument = true;
                    Directory = new DirectoryTree();
                }
            }
            // Encryption applies only with a non-null, non-empty password and EncryptionType RC4.
            // For example, an empty password with RC4 takes the property-stream path.
            bool encrypted = (workbook.Password != null) && (workbook.Password != "") && (workbook.EncryptionType == Bytescout.Spreadsheet.Protection.EncryptionType.RC4);
            if (NewDocument)
            {
                this.xlsFile.WriteWorkbook(workbook);
                if (Directory == null)
                {
                    Directory = new DirectoryTree();
                }
                // Each entry is added only when no entry of that name exists yet, so a reused tree
                // gets no duplicate names.
                int index = Directory.Entries.IndexOfName(cvf.arln("", 62788));
                if (index < 0)
                {
                    index = Directory.AddEntry(this.xlsFile, cvf.arln("", 62788), StateKind.Stream);
                    Directory.Entries[index].ColorFlag = ToggleKind.Black;
                }
                if (encrypted)
                {
                    // With encryption, the entry named by 59522 holds the serialized workbook
                    // container instead of the two property streams.
                    BlockChainStream encryptionStream = new BlockChainStream();
                    encryptionStream.WriteData(WorkbookContainer.SerializeWorkbook(workbook));
                    index = Directory.Entries.IndexOfName(cvf.arln("", 59522));
                    if (index < 0)
                    {
                        index = Directory.AddEntry(encryptionStream, cvf.arln("", 59522), StateKind.Stream);
                        Directory.Entries[index].ColorFlag = ToggleKind.Black;
                        // Sibling links here use the fixed ids 1 and 3 rather than the indexes
                        // AddEntry returns, and the root's ChildId is then set to the fixed id 2
                        // in both branches.
                        Directory.Entries[index].LeftSiblingId = 1u;
                    }
                }
                else
                {
                    index = Directory.Entries.IndexOfName(cvf.arln("", 60354));
                    if (index < 0)
                    {
                        index = Directory.AddEntry(new SummaryInformationStream(workbook.Properties), cvf.arln("", 60354), StateKind.Stream);
                        Directory.Entries[index].ColorFlag = ToggleKind.Black;
                        Directory.Entries[index].LeftSiblingId = 1u;
                        Directory.Entries[index].RightSiblingId = 3u;
                    }
                    index = Directory.Entries.IndexOfName(cvf.arln("", 57582));
                    if (index < 0)
                    {
                        index = Directory.AddEntry(new DocumentSummaryStream(workbook.DocumentProperties), cvf.arln("", 57582), StateKind.Stream);
                        Directory.Entries[index].ColorFlag = ToggleKind.Black;
                    }
                }
                Directory.RootEntry.ChildId = 2u;
                SaveToStream(stream);
            }
            else
            {
                this.xlsFile.WriteWorkbook(workbook);
                // An existing file keeps its directory: the new record bytes replace the content
                // of the entry GetWorkbookEntry finds.
                this.GetWorkbookEntry().SetContent(this.xlsFile.recordWriter.ToArray());
                if (encrypted)
                {
                    DirectoryEntry encryptionEntry = Directory.FindEntryByName(cvf.arln("", 59522));
                    if (encryptionEntry != null)
                    {
                        encryptionEntry.content = new WorkbookContainer(workbook);
                    }
                    else
                    {
                        // With no entry named by 59522, the primary named entry is turned into it
                        // by changing its content and name. The secondary entry, if present, is
                        // reduced to a document summary that carries only the workbook's code
                        // page.
                        DirectoryEntry summaryEntry = Directory.NamedEntryPrimary;
                        if (summaryEntry != null)
                        {
                            summaryEntry.content = new WorkbookContainer(workbook);
                            summaryEntry.Name = cvf.arln("", 59522);
                            DirectoryEntry documentSummaryEntry = Directory.NamedEntrySecondary;
                            if (documentSummaryEntry != null)
                            {
                                DocumentSummaryInformation summaryInformation = new DocumentSummaryInformation();
                                summaryInformation.Codepage = workbook.DocumentProperties.Codepage;
                                documentSummaryEntry.content = new DocumentSummaryStream(summaryInformation);
                            }
                        }
                        else
                        {
                            // With neither entry present, a new container entry is added and
                            // linked into the tree.
                            BlockChainStream encryptionStream = new BlockChainStream();
                            encryptionStream.WriteData(WorkbookContainer.SerializeWorkbook(workbook));
                            int index = Directory.AddEntry(encryptionStream, cvf.arln("", 59522), StateKind.Stream);
                            Directory.Entries[index].ColorFlag = ToggleKind.Black;
                            uint sibling = Directory.RootEntry.ChildId;
                            // Follows LeftSiblingId from the root's child until it reaches
                            // uint.MaxValue, then links the new entry there as the leftmost
                            // sibling. For example, if the root's child is 2, entry 2's left
                            // sibling is 1, and entry 1 holds uint.MaxValue, the new index becomes
                            // entry 1's left sibling.
                            while (Directory.Entries[(int)sibling].LeftSiblingId != uint.MaxValue)
                            {
                                sibling = Directory.Entries[(int)sibling].LeftSiblingId;
                            }
                            Directory.Entries[(int)sibling].LeftSiblingId = (uint)index;
                        }
                    }
                }
                else
                {
                    // Unencrypted saves refresh or add both property streams, and each added one
                    // is linked by the same leftmost-sibling walk.
                    DirectoryEntry summaryEntry = Directory.NamedEntryPrimary;
                    if (summaryEntry != null)
                    {
                        summaryEntry.content = new SummaryInformationStream(workbook.Properties);
                    }
                    else
                    {
                        int index = Directory.AddEntry(new SummaryInformationStream(workbook.Properties), cvf.arln("", 60354), StateKind.Stream);
                        Directory.Entries[index].ColorFlag = ToggleKind.Black;
                        uint sibling = Directory.RootEntry.ChildId;
                        while (Directory.Entries[(int)sibling].LeftSiblingId != uint.MaxValue)
                        {
                            sibling = Directory.Entries[(int)sibling].LeftSiblingId;
                        }
                        Directory.Entries[(int)sibling].LeftSiblingId = (uint)index;
                    }
                    DirectoryEntry documentSummaryEntry = Directory.NamedEntrySecondary;
                    if (documentSummaryEntry != null)
                    {
                        documentSummaryEntry.content = new DocumentSummaryStream(workbook.DocumentProperties);
                    }
                    else
                    {
                        int index = Directory.AddEntry(new DocumentSummaryStream(workbook.DocumentProperties), cvf.arln("", 57582), StateKind.Stream);
                        Directory.Entries[index].ColorFlag = ToggleKind.Black;
                        uint sibling = Directory.RootEntry.ChildId;
                        while (Directory.Entries[(int)sibling].LeftSiblingId != uint.MaxValue)
                        {
                            sibling = Directory.Entries[(int)sibling].LeftSiblingId;
                        }
                        Directory.Entries[(int)sibling].LeftSiblingId = (uint)index;
                    }
                }
                WriteToFile2(stream);
            }
            // Sheet limits are checked after the stream is written, and only when
            // ThrowExceptionsOnFormatIncompatibilities is on. A sheet whose used range reaches row
            // index 65536 or column index 256 throws: UsedRangeRowMax 65536 throws, while 65535
            // passes.
            for (int i = 0; i < workbook.Worksheets.Count; i++)
            {
                if (workbook.spreadsheet.Options.ThrowExceptionsOnFormatIncompatibilities && ((workbook.Worksheets[i].UsedRangeRowMax >= 0x10000L) || (workbook.Worksheets[i].UsedRangeColumnMax >= 0x100L)))
                {
                    throw new SpreadsheetProtectionXLSSheetLimitationsException(string.Format(ErrorMessages.SheetSizeLimitExceeded, 0x10000u, 0x100u));
                }
            }
        }

        internal BiffStream ReadXlsFile()
        {
            this.workbookEntry = this.GetWorkbookEntry();
            // Streams below Header.MiniStreamCutoff live in the mini stream, so they are read from
            // RootStreamBuffer through MiniFat in MiniSectorSize units. Larger ones come from
            // BaseStream through Fat in SectorSize units. The same rule picks the source for every
            // stream this class reads.
            if (this.workbookEntry.StreamSizeLow < Header.MiniStreamCutoff)
            {
                return new BiffStream(RootStreamBuffer, (nm)MiniFat, Header.MiniSectorSize, this.workbookEntry.StartSector);
            }
            return new BiffStream(BaseStream, (nm)Fat, Header.SectorSize, this.workbookEntry.StartSector);
        }

        internal void ReadProperties(Workbook workbook)
        {
            // Plain property streams take priority. When the entry named by 60354 exists, it and
            // the optional entry named by 57582 are read, and the method returns without looking
            // for an encrypted container.
            DirectoryEntry entry = Directory.FindEntryByName(cvf.arln("", 60354));
            if (entry != null)
            {
                SummaryInformationStream summaryStream;
                if (entry.StreamSizeLow < Header.MiniStreamCutoff)
                {
                    summaryStream = new SummaryInformationStream(RootStreamBuffer, (nm)MiniFat, Header.MiniSectorSize, entry.StartSector);
                }
                else
                {
                    summaryStream = new SummaryInformationStream(BaseStream, (nm)Fat, Header.SectorSize, entry.StartSector);
                }
                workbook.Properties = summaryStream.ReadSummaryInformation();
                entry = Directory.FindEntryByName(cvf.arln("", 57582));
                if (entry == null)
                {
                    return;
                }
                DocumentSummaryStream documentSummaryStream;
                if (entry.StreamSizeLow < Header.MiniStreamCutoff)
                {
                    documentSummaryStream = new DocumentSummaryStream(RootStreamBuffer, (nm)MiniFat, Header.MiniSectorSize, entry.StartSector);
                }
                else
                {
                    documentSummaryStream = new DocumentSummaryStream(BaseStream, (nm)Fat, Header.SectorSize, entry.StartSector);
                }
                workbook.DocumentProperties = documentSummaryStream.ReadSummary();
                return;
            }
            DirectoryEntry encryptionEntry = Directory.FindEntryByName(cvf.arln("", 59522));
            // The container is read only when the workbook has a documentHash, which LoadEntries
            // needs together with the password and key length.
            if ((encryptionEntry == null) || (workbook.documentHash == null))
            {
                return;
            }
            WorkbookContainer encryptionStream;
            if (encryptionEntry.StreamSizeLow < Header.MiniStreamCutoff)
            {
                encryptionStream = new WorkbookContainer(RootStreamBuffer, (nm)MiniFat, Header.MiniSectorSize, encryptionEntry.StartSector);
            }
            else
            {
                encryptionStream = new WorkbookContainer(BaseStream, (nm)Fat, Header.SectorSize, encryptionEntry.StartSector);
            }
            encryptionStream.LoadEntries(workbook.Password, workbook.EncryptionKeyLength, workbook.documentHash);
            // Only the parts the container produced overwrite the workbook, so missing ones keep
            // their earlier values.
            if (encryptionStream.SummaryInformation != null)
            {
                workbook.Properties = encryptionStream.SummaryInformation;
            }
            if (encryptionStream.DocumentSummary != null)
            {
                workbook.DocumentProperties = encryptionStream.DocumentSummary;
            }
            if (encryptionStream.OtherEntries != null)
            {
                workbook.extendedFormats = encryptionStream.OtherEntries;
            }
            if (encryptionStream.OtherStreams != null)
            {
                workbook.encryptedBlocks = encryptionStream.OtherStreams;
            }
        }

        internal Stream DecryptStream(DirectoryEntry encryptedEntry, string password)
        {
            // Without the entry named by 63358 the package cannot be decrypted, so a
            // SpreadsheetProtectionException is thrown.
            DirectoryEntry infoEntry = Directory.FindEntryByName(cvf.arln("", 63358));
            if (infoEntry == null)
            {
                throw new SpreadsheetProtectionException(cvf.arln("", 63562));
            }
            AgileEncryptionInfo infoStream;
            if (infoEntry.StreamSizeLow < Header.MiniStreamCutoff)
            {
                infoStream = new AgileEncryptionInfo(RootStreamBuffer, (nm)MiniFat, Header.MiniSectorSize, infoEntry.StartSector);
            }
            else
            {
                infoStream = new AgileEncryptionInfo(BaseStream, (nm)Fat, Header.SectorSize, infoEntry.StartSector);
            }
            SizedBlock packageStream;
            if (encryptedEntry.StreamSizeLow < Header.MiniStreamCutoff)
            {
                packageStream = new SizedBlock(RootStreamBuffer, (nm)MiniFat, Header.MiniSectorSize, encryptedEntry.StartSector);
            }
            else
            {
                packageStream = new SizedBlock(BaseStream, (nm)Fat, Header.SectorSize, encryptedEntry.StartSector);
            }
            // The whole decrypted package is held in memory and returned as a MemoryStream for
            // PackageContext to read.
            return new MemoryStream(OfficeCrypto.DecryptPackage(password, infoStream, packageStream));
        }

        internal DirectoryEntry GetWorkbookEntry()
        {
            // Looks up the workbook stream by the name from 62788, then by 59104. If both fail and
            // the entry named by 59685 exists, a SpreadsheetException is thrown; if nothing is
            // found, FileNotFoundException is thrown. An entry that is not a stream throws
            // FormatException.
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
