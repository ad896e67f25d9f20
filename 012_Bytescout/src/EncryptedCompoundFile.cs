using System.IO;
using Bytescout.MSCompoundFile;

internal class EncryptedCompoundFile : CompoundFile
{
	public EncryptedCompoundFile(Stream b, bool c) : base(b, c)
	{
	}

	internal void WriteEncrypted(Stream b, string c)
	{
		byte[] array = new byte[b.Length];
		b.Seek(0L, SeekOrigin.Begin);
		b.Read(array, 0, (int)b.Length);
		AgileEncryptionInfo encryptionInfo;
		SizedBlock encryptedPackage;
		OfficeCrypto.EncryptPackage(array, c, out encryptionInfo, out encryptedPackage);
		if (Directory == null)
		{
			Directory = new DirectoryTree();
		}
		int num = Directory.AddEntry(encryptedPackage, "EncryptedPackage", StateKind.Stream);
		Directory.Entries[num].ColorFlag = ToggleKind.Red;
		num = Directory.AddEntry(null, "EncryptionInfo", StateKind.Storage);
		Directory.Entries[num].ColorFlag = ToggleKind.Red;
		Directory.Entries[num].ChildId = 4U;
		num = Directory.AddEntry(new PropertyRecord(), "\u0005DocumentSummaryInformation", StateKind.Stream);
		Directory.Entries[num].ColorFlag = ToggleKind.Black;
		num = Directory.AddEntry(new SummaryInformationStream(new Bytescout.MSCompoundFile.SummaryInformation()), "\u0005SummaryInformation", StateKind.Stream);
		Directory.Entries[num].ColorFlag = ToggleKind.Black;
		Directory.Entries[num].LeftSiblingId = 3U;
		Directory.Entries[num].RightSiblingId = 5U;
		num = Directory.AddEntry(null, "Root Entry", StateKind.Storage);
		Directory.Entries[num].ColorFlag = ToggleKind.Black;
		Directory.Entries[num].RightSiblingId = 7U;
		Directory.Entries[num].ChildId = 6U;
		num = Directory.AddEntry(new NameTableStream(), "\u0001CompObj", StateKind.Stream);
		Directory.Entries[num].ColorFlag = ToggleKind.Black;
		num = Directory.AddEntry(null, "\u0001Ole", StateKind.Storage);
		Directory.Entries[num].ColorFlag = ToggleKind.Red;
		Directory.Entries[num].ChildId = 8U;
		num = Directory.AddEntry(null, "\u0003Paks Security", StateKind.Storage);
		Directory.Entries[num].ColorFlag = ToggleKind.Black;
		Directory.Entries[num].ChildId = 9U;
		num = Directory.AddEntry(new StandardEncryptionInfo(), "\u0003Paks Security Info", StateKind.Stream);
		Directory.Entries[num].ColorFlag = ToggleKind.Black;
		num = Directory.AddEntry(encryptionInfo, "WorkbookProtectionDescriptor", StateKind.Stream);
		Directory.Entries[num].LeftSiblingId = 2U;
		Directory.Entries[num].RightSiblingId = 1U;
		Directory.Entries[num].ColorFlag = ToggleKind.Black;
		Directory.RootEntry.ChildId = 10U;
		SaveToStream(BaseStream);
	}
}
