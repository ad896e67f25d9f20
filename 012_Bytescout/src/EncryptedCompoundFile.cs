/*
 * Writes a password-encrypted package into a compound file. WriteEncrypted reads the whole package
 * into memory and has OfficeCrypto produce the encrypted bytes plus an encryption-info object. It
 * then adds a fixed set of directory entries, links them into a tree through child and sibling ids
 * and red/black colors, and saves to BaseStream.
 */
using System.IO;
using Bytescout.MSCompoundFile;

internal class EncryptedCompoundFile : CompoundFile
{
	public EncryptedCompoundFile(Stream stream, bool isNew) : base(stream, isNew)
	{
	}

	internal void WriteEncrypted(Stream package, string password)
	{
		// The package is buffered whole and read from its start, whatever its current position.
		byte[] packageBytes = new byte[package.Length];
		package.Seek(0L, SeekOrigin.Begin);
		package.Read(packageBytes, 0, (int)package.Length);
		AgileEncryptionInfo encryptionInfo;
		SizedBlock encryptedPackage;
		OfficeCrypto.EncryptPackage(packageBytes, password, out encryptionInfo, out encryptedPackage);
		if (Directory == null)
		{
			Directory = new DirectoryTree();
		}
		// The numeric ChildId, LeftSiblingId and RightSiblingId values below refer to other
		// entries by number. Adding, removing or reordering AddEntry calls therefore means
		// updating them.
		int entryIndex = Directory.AddEntry(encryptedPackage, "EncryptedPackage", StateKind.Stream);
		Directory.Entries[entryIndex].ColorFlag = ToggleKind.Red;
		entryIndex = Directory.AddEntry(null, "EncryptionInfo", StateKind.Storage);
		Directory.Entries[entryIndex].ColorFlag = ToggleKind.Red;
		Directory.Entries[entryIndex].ChildId = 4U;
		entryIndex = Directory.AddEntry(new PropertyRecord(), "\u0005DocumentSummaryInformation", StateKind.Stream);
		Directory.Entries[entryIndex].ColorFlag = ToggleKind.Black;
		entryIndex = Directory.AddEntry(new SummaryInformationStream(new Bytescout.MSCompoundFile.SummaryInformation()), "\u0005SummaryInformation", StateKind.Stream);
		Directory.Entries[entryIndex].ColorFlag = ToggleKind.Black;
		Directory.Entries[entryIndex].LeftSiblingId = 3U;
		Directory.Entries[entryIndex].RightSiblingId = 5U;
		entryIndex = Directory.AddEntry(null, "Root Entry", StateKind.Storage);
		Directory.Entries[entryIndex].ColorFlag = ToggleKind.Black;
		Directory.Entries[entryIndex].RightSiblingId = 7U;
		Directory.Entries[entryIndex].ChildId = 6U;
		entryIndex = Directory.AddEntry(new NameTableStream(), "\u0001CompObj", StateKind.Stream);
		Directory.Entries[entryIndex].ColorFlag = ToggleKind.Black;
		entryIndex = Directory.AddEntry(null, "\u0001Ole", StateKind.Storage);
		Directory.Entries[entryIndex].ColorFlag = ToggleKind.Red;
		Directory.Entries[entryIndex].ChildId = 8U;
		entryIndex = Directory.AddEntry(null, "\u0003Paks Security", StateKind.Storage);
		Directory.Entries[entryIndex].ColorFlag = ToggleKind.Black;
		Directory.Entries[entryIndex].ChildId = 9U;
		entryIndex = Directory.AddEntry(new StandardEncryptionInfo(), "\u0003Paks Security Info", StateKind.Stream);
		Directory.Entries[entryIndex].ColorFlag = ToggleKind.Black;
		entryIndex = Directory.AddEntry(encryptionInfo, "WorkbookProtectionDescriptor", StateKind.Stream);
		Directory.Entries[entryIndex].LeftSiblingId = 2U;
		Directory.Entries[entryIndex].RightSiblingId = 1U;
		Directory.Entries[entryIndex].ColorFlag = ToggleKind.Black;
		// Set last, after every entry exists, so the root's child link can name entry 10.
		Directory.RootEntry.ChildId = 10U;
		SaveToStream(BaseStream);
	}
}
