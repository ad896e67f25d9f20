/*
 * Reads and writes spreadsheet workbooks kept inside a compound-file container, using the
 * directory, FAT and mini-FAT that the CompoundFile base provides. Every read path calls
 * StreamRead first so that the directory and allocation tables are loaded. It then locates the
 * workbook stream entry, wraps it in a BiffStream over either the mini stream or the main sector
 * chain, and afterwards fills in the summary properties. OpenWithPassword takes a separate route
 * when a particular directory entry is present: it decrypts that entry into memory and passes it
 * to a PackageContext. Writing either builds a fresh directory tree or patches the entries of the
 * loaded one, then saves the result.
 */
using System;
using System.IO;

using Bytescout.MSCompoundFile;

namespace Bytescout.Spreadsheet.BaseClasses
{
	public class XLSCompoundFile : CompoundFile
	{

		#region private variables

		/// <summary>
		/// Holds the entry returned by FindWorkbookEntry during CreateBiffStorage.
		/// </summary>
		private DirectoryEntry XLSNode;
		/// <summary>
		/// Set by the read methods and reused by WriteWorkbook, which creates an empty BiffStream
		/// when nothing was read first.
		/// </summary>
		private BiffStream XLSFileBase;

		#endregion

		#region constructors

		internal XLSCompoundFile(Stream s, bool leaveOpen) : base(s,leaveOpen) 
		{
		}

		#endregion

		#region internal methods

		/// <summary>
		/// StreamRead must come before CreateBiffStorage, because the directory and FAT it uses are
		/// filled by that call; the workbook is loaded with an empty password.
		/// </summary>
		internal Workbook ReadWorkbook(Spreadsheet doc_)
		{
			//no password 
			StreamRead();
			XLSFileBase = CreateBiffStorage();
			Workbook workBook = XLSFileBase.LoadWorkbook("", doc_);
			ReadDocumentProperties(workBook);
			return workBook;
		}

		internal Workbook OpenWithPassword(string password_, Spreadsheet doc_, bool WriteProtect_)
		{
			Stream workbookStream;

			StreamRead();
			DirectoryEntry node = Directory.FindEntryByName(StringDecoder.Decode(XorHelper.XorString("",62758),62820));
			if(node != null)
			{
				using(PackageContext mc = new PackageContext(doc_))
				{
					try
					{
						// The default key text is tried first, so a file protected only by it
						// opens whatever password_ is; on InvalidPasswordException the caller's
						// password is tried, and a failure there propagates.
						workbookStream = DecryptStream(node,KeyDerivation.DefaultKeyText);
						mc.ReadStream(workbookStream,WriteProtect_);
						mc.Workbook.spreadsheet = doc_;
						mc.Workbook.Password = KeyDerivation.DefaultKeyText;
					}
					catch(InvalidPasswordException )
					{
						workbookStream = DecryptStream(node,password_);
						mc.ReadStream(workbookStream,WriteProtect_);
						mc.Workbook.spreadsheet = doc_;
						mc.Workbook.Password = password_;
					}

					// The workbook is returned from inside the using block, so the PackageContext
					// is disposed after the return value is taken.
					return mc.Workbook;
				}
			}

			XLSFileBase = CreateBiffStorage();
			Workbook workBook = XLSFileBase.LoadWorkbook(password_, doc_);
			ReadDocumentProperties(workBook);
			return workBook;				
		}

		internal void SaveWorkbook(Workbook doc_)
		{
			// Writes back to the same stream the container was opened on.
			WriteWorkbook(BaseStream,doc_);
		}

		internal void WriteWorkbook(Stream s, Workbook doc_)
		{
			if(XLSFileBase == null)
			{
				XLSFileBase = new BiffStream();
			}

			// A directory holding the encrypted-package entry is never patched: it is replaced by
			// an empty tree and the file is rebuilt as a new document.
			if(Directory != null && Directory.FindEntryByName(StringDecoder.Decode(XorHelper.XorString("",62758),62820)) != null)
			{
				NewDocument = true;
				Directory = new DirectoryTree();
			}

			if(NewDocument)
			{
				#region create new xls file

				int index;
				// workbook stream
				XLSFileBase.WriteWorkbook(doc_);
				// Directory can still be null here when nothing was read before saving.
				if(Directory == null) 
				{
					Directory = new DirectoryTree(); 
				}

				// IndexOfName gives a negative index when the name is missing, so each entry is
				// added only once.
				index = Directory.Entries.IndexOfName(StringDecoder.Decode(XorHelper.XorString("",60559),60793));
				if(index < 0)
				{
					index = Directory.AddEntry(XLSFileBase,StringDecoder.Decode(XorHelper.XorString("",60559),60793),StateKind.Stream);
					Directory.Entries[index].ColorFlag = ToggleKind.Black;
				}

				// With RC4 and a non-empty password, the properties go into one serialized
				// container stream instead of the two separate summary streams.
				if( doc_.Password!= null && doc_.Password!="" &&
					doc_.EncryptionType == Bytescout.Spreadsheet.Protection.EncryptionType.RC4)
				{
					BlockChainStream rcf = new BlockChainStream();
					rcf.WriteData(WorkbookContainer.SerializeWorkbook(doc_));
					index = Directory.Entries.IndexOfName(StringDecoder.Decode(XorHelper.XorString("",57575),61168));
					if(index <0 )
					{
						index = Directory.AddEntry(rcf,StringDecoder.Decode(XorHelper.XorString("",57575),61168),StateKind.Stream);
						Directory.Entries[index].ColorFlag = ToggleKind.Black;
						Directory.Entries[index].LeftSiblingId = 1;
					}
				}
				else
				{
					//SummaryInformation
					index = Directory.Entries.IndexOfName(StringDecoder.Decode(XorHelper.XorString("",57385),57528));
					if( index < 0 )
					{
						index = Directory.AddEntry(new SummaryInformationStream(doc_.Properties),StringDecoder.Decode(XorHelper.XorString("",57385),57528),StateKind.Stream);
						Directory.Entries[index].ColorFlag = ToggleKind.Black;
						Directory.Entries[index].LeftSiblingId = 1;
						Directory.Entries[index].RightSiblingId = 3;
					}

					index = Directory.Entries.IndexOfName(StringDecoder.Decode(XorHelper.XorString("",57744),58097));
					if(index < 0)
					{
						index = Directory.AddEntry(new DocumentSummaryStream(doc_.DocumentProperties),StringDecoder.Decode(XorHelper.XorString("",57744),58097),StateKind.Stream);
						Directory.Entries[index].ColorFlag = ToggleKind.Black;
					}
				}

				Directory.RootEntry.ChildId = 2;
				SaveToStream(s);
				#endregion

			}
			else
			{
				#region load xls file
				// Loaded-document path: the workbook is reserialized and only the content of the
				// existing workbook entry is replaced, leaving the other directory entries in
				// place.
				XLSFileBase.WriteWorkbook(doc_);
				FindWorkbookEntry().SetContent(XLSFileBase.recordWriter.ToArray());
				DirectoryEntry node;
				if( doc_.Password!= null && doc_.Password!="" &&
					doc_.EncryptionType == Bytescout.Spreadsheet.Protection.EncryptionType.RC4)
				{
					#region RC4

					node = Directory.FindEntryByName(StringDecoder.Decode(XorHelper.XorString("",57575),61168));
					if(node!=null)
					{
						node.content = new WorkbookContainer(doc_);
					}
					else
					{
						// With no container entry, the primary named entry is renamed and reused
						// for it, and the secondary entry is reduced to a document summary that
						// carries only the codepage.
						node = Directory.NamedEntryPrimary;
						if(node != null)
						{
							node.content = new WorkbookContainer(doc_);
							node.Name = StringDecoder.Decode(XorHelper.XorString("",57575),61168);
							node = Directory.NamedEntrySecondary;
							if(node != null)
							{
								Bytescout.MSCompoundFile.DocumentSummaryInformation rcf = 
									new DocumentSummaryInformation();
								rcf.Codepage = doc_.DocumentProperties.Codepage;
								node.content = new DocumentSummaryStream(rcf);
							}
						}
						else
						{
							// When neither entry exists, a new container entry is appended and
							// hooked into the directory tree.
							BlockChainStream rcf2 = new BlockChainStream();
							rcf2.WriteData(WorkbookContainer.SerializeWorkbook(doc_));
							int index2 = Directory.AddEntry(rcf2,StringDecoder.Decode(XorHelper.XorString("",57575),61168),StateKind.Stream);
							Directory.Entries[index2].ColorFlag = ToggleKind.Black;
							uint sibling = Directory.RootEntry.ChildId;
							// Walks left from the root's child until LeftSiblingId is
							// uint.MaxValue (no sibling), then attaches the new entry there; for
							// example, child 1 whose left is 4, and 4 whose left is MaxValue,
							// makes the new entry 4's left sibling.
							while(Directory.Entries[(int)sibling].LeftSiblingId != uint.MaxValue)
							{
								sibling = Directory.Entries[(int)sibling].LeftSiblingId;
							}

							Directory.Entries[(int)sibling].LeftSiblingId = (uint)index2;
						}
					}
					#endregion
				}
				else
				{
					#region normal

					// SummaryInformation 
					node = Directory.NamedEntryPrimary;
					if(node != null)
					{
						node.content = new SummaryInformationStream(doc_.Properties);
					}
					else
					{
						int index = Directory.AddEntry(new SummaryInformationStream(doc_.Properties),StringDecoder.Decode(XorHelper.XorString("",57385),57528),StateKind.Stream);
						Directory.Entries[index].ColorFlag = ToggleKind.Black;
						uint sibling = Directory.RootEntry.ChildId;
						while(Directory.Entries[(int)sibling].LeftSiblingId != uint.MaxValue)
						{
							sibling = Directory.Entries[(int)sibling].LeftSiblingId;
						}
						Directory.Entries[(int)sibling].LeftSiblingId = (uint)index;
					}

					// DocumentSummaryInformationn
					node = Directory.NamedEntrySecondary;
					if(node != null)
					{
						node.content = new DocumentSummaryStream(doc_.DocumentProperties);
					}
					else
					{
						int index = Directory.AddEntry(new DocumentSummaryStream(doc_.DocumentProperties),StringDecoder.Decode(XorHelper.XorString("",57744),58097),StateKind.Stream);
						Directory.Entries[index].ColorFlag = ToggleKind.Black;
						uint sibling = Directory.RootEntry.ChildId;
						while(Directory.Entries[(int)sibling].LeftSiblingId != uint.MaxValue)
						{
							sibling = Directory.Entries[(int)sibling].LeftSiblingId;
						}
						Directory.Entries[(int)sibling].LeftSiblingId = (uint)index;
					}
					#endregion
				}

				//write out the file
				WriteToFile2(s);
				#endregion
			}

			//
			//File Size Check
			//
			for(int index=0; index<doc_.Worksheets.Count ;index++)
			{
				// Runs only when ThrowExceptionsOnFormatIncompatibilities is set; any sheet whose
				// used range reaches row 65536 or column 256 throws, so UsedRangeRowMax 65535
				// passes and 65536 throws.
				if(doc_.spreadsheet.Options.ThrowExceptionsOnFormatIncompatibilities)
				{

					if(doc_.Worksheets[index].UsedRangeRowMax>=65536 || (doc_.Worksheets[index].UsedRangeColumnMax >=256))
					{
						throw new Bytescout.Spreadsheet.SpreadsheetProtectionXLSSheetLimitationsException( 
							String.Format(ErrorMessages.SheetSizeLimitExceeded
							,65536,256));
					}
				}
			}

		}

		internal BiffStream CreateBiffStorage()
		{
			// Streams smaller than MiniStreamCutoff live in the mini stream and are addressed
			// through MiniFat with mini sectors; larger ones use the main FAT and full sectors.
			// Only StreamSizeLow is compared.
			XLSNode = FindWorkbookEntry();

			if(XLSNode.StreamSizeLow < Header.MiniStreamCutoff)
			{
				return new BiffStream(RootStreamBuffer,MiniFat,Header.MiniSectorSize,XLSNode.StartSector);
			}
			else
			{
				return new BiffStream(BaseStream,Fat,Header.SectorSize,XLSNode.StartSector);
			}
		}

		internal void ReadDocumentProperties(Workbook doc_)
		{
			// When the summary entry exists, both property sets are read from their own streams,
			// and the document summary is read only if its entry is also present.
			DirectoryEntry xlsNode = Directory.FindEntryByName(StringDecoder.Decode(XorHelper.XorString("",57385),57528));
			DirectoryEntry biffNode = xlsNode;
			if(biffNode!= null)
			{
				// Summation
				SummaryInformationStream summaryProperty;
				if(biffNode.StreamSizeLow < Header.MiniStreamCutoff )
				{
					summaryProperty = new SummaryInformationStream(RootStreamBuffer,MiniFat,Header.MiniSectorSize,biffNode.StartSector);
				}
				else
				{
					summaryProperty = new SummaryInformationStream(BaseStream,Fat,Header.SectorSize,biffNode.StartSector);
				}

				Bytescout.MSCompoundFile.SummaryInformation informastion = 
					summaryProperty.ReadSummaryInformation();
				doc_.Properties = informastion;
				// Document Summation
				DirectoryEntry summaryProperty2 = 
					Directory.FindEntryByName(StringDecoder.Decode(XorHelper.XorString("",57744),58097));
				if(summaryProperty2 != null)
				{
					DocumentSummaryStream docSummaryProperty;
					if(summaryProperty2.StreamSizeLow < Header.MiniStreamCutoff )
					{
						docSummaryProperty = new DocumentSummaryStream(RootStreamBuffer,MiniFat,Header.MiniSectorSize,summaryProperty2.StartSector);
					}
					else
					{
						docSummaryProperty = new DocumentSummaryStream(BaseStream,Fat,Header.SectorSize,summaryProperty2.StartSector);
					}
					doc_.DocumentProperties = docSummaryProperty.ReadSummary();
				}
			}
			else
			{
				// Without a summary entry, the properties are taken from the container stream, but
				// only when the workbook already holds a documentHash; each of the four results is
				// copied only when non-null.
				DirectoryEntry filePassNode = Directory.FindEntryByName(StringDecoder.Decode(XorHelper.XorString("",57575),61168));
				if(filePassNode!=null && doc_.documentHash!=null)
				{
					WorkbookContainer fileHelper;
					if(filePassNode.StreamSizeLow < Header.MiniStreamCutoff)
					{
						fileHelper = new WorkbookContainer(RootStreamBuffer,MiniFat,Header.MiniSectorSize,filePassNode.StartSector);
					}
					else
					{
						fileHelper = new WorkbookContainer(BaseStream,Fat,Header.SectorSize,filePassNode.StartSector);
					}
					fileHelper.LoadEntries(doc_.Password,doc_.EncryptionKeyLength,doc_.documentHash);
					if(fileHelper.SummaryInformation!=null)
					{
						doc_.Properties = fileHelper.SummaryInformation;
					}
					if(fileHelper.DocumentSummary!=null)
					{
						doc_.DocumentProperties = fileHelper.DocumentSummary;
					}
					if(fileHelper.OtherEntries!=null)
					{
						doc_.extendedFormats = fileHelper.OtherEntries;
					}
					if(fileHelper.OtherStreams!=null)
					{
						doc_.encryptedBlocks = fileHelper.OtherStreams;
					}
				}
			}
		}


		#endregion

		#region helper methods

		/// <summary>
		/// Decrypts the given entry with the password.
		/// </summary>
		internal Stream DecryptStream(DirectoryEntry node,string password)
		{
			DirectoryEntry passNode;

			// The encryption-info entry is required; when it is missing, a
			// SpreadsheetProtectionException is thrown before anything is decrypted.
			passNode = Directory.FindEntryByName(StringDecoder.Decode(XorHelper.XorString("",62612),63484));
			if(passNode == null)
			{
				throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(StringDecoder.Decode(XorHelper.XorString("",58439),57478));
			}

			AgileEncryptionInfo password2003Node;
			// The encryption info and the package are each read from the mini stream or the main
			// chain by the same size cutoff, and the decrypted bytes are returned as a
			// MemoryStream.
			if(passNode.StreamSizeLow < Header.MiniStreamCutoff)
			{
				password2003Node = new AgileEncryptionInfo(RootStreamBuffer,MiniFat,Header.MiniSectorSize,passNode.StartSector,passNode.StreamSizeLow);
			}
			else
			{
				password2003Node = new AgileEncryptionInfo(BaseStream,Fat,Header.SectorSize,passNode.StartSector,passNode.StreamSizeLow);
			}

			SizedBlock passwordNode;
			if(node.StreamSizeLow < Header.MiniStreamCutoff)
			{
				passwordNode = new SizedBlock(RootStreamBuffer,MiniFat,Header.MiniSectorSize,node.StartSector);
			}
			else
			{
				passwordNode = new SizedBlock(BaseStream,Fat,Header.SectorSize,node.StartSector);
			}
			return new MemoryStream(
				OfficeCrypto.DecryptPackage(password,password2003Node,passwordNode)
				);
		}

		/// <summary>
		/// xls file root node
		/// </summary>
		internal DirectoryEntry FindWorkbookEntry()
		{
			// Two names are tried in order for the workbook entry. A third name found instead
			// raises SpreadsheetException, no match raises FileNotFoundException, and a match that
			// is not a stream raises FormatException.
			DirectoryEntry xlsNode = Directory.FindEntryByName(StringDecoder.Decode(XorHelper.XorString("",60559),60793));
			DirectoryEntry biffNode = xlsNode;
			if(biffNode==null)
			{
				biffNode = Directory.FindEntryByName(StringDecoder.Decode(XorHelper.XorString("",61534),60084));
			}

			if(biffNode== null)
			{
				biffNode = Directory.FindEntryByName(StringDecoder.Decode(XorHelper.XorString("",60140),63575));
				if(biffNode!=null)
				{
					throw new Bytescout.Spreadsheet.SpreadsheetException(StringDecoder.Decode(XorHelper.XorString("",61487),62254));
				}
			}


			if( biffNode == null)
			{
				throw new FileNotFoundException(StringDecoder.Decode(XorHelper.XorString("",63078),58986));
			}

			if(biffNode.ObjectType != StateKind.Stream)
			{
				throw new FormatException(StringDecoder.Decode(XorHelper.XorString("",62887),57739));
			}

			return biffNode;
		}

		#endregion

	}
}
