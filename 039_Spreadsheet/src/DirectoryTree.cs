/*
 * Holds the flat list of directory entries of a sector-based container. When reading, it splits
 * the sector data loaded by the base class into 128-byte records and turns each child and sibling
 * index into an object link. When writing, the parameterless constructor starts with a root entry,
 * and AddEntry appends streams that have in-memory writers. BuildMiniStream then packs the small
 * streams into one mini stream attached to the root, filling the mini sector chain as it goes.
 * Lookups by name are linear scans that return the first match.
 */
using System;
using System.IO;

internal class DirectoryTree : EncryptionInfo
{
    private DirectoryEntryList entries;

    public DirectoryTree()
    {
        entries = new DirectoryEntryList();
        DirectoryEntry2 entry = new DirectoryEntry2();
        entry.Name = "Workbook";
        entry.ObjectType = ObjectKind.Root;
        entry.ColorFlag = ColorKind.Black;
        entries.Add(entry);
    }

    public DirectoryTree(Stream stream, SectorChainStream sec, uint sectorSize, uint miniSectorSize)
        : base(stream, sec, sectorSize, miniSectorSize)
    {
        entries = new DirectoryEntryList();
        // data comes from the base constructor, which follows the sector chain; i steps over it in
        // 128-byte records.
        for (int i = 0; i < data.Length; i += 128)
            entries.Add(new DirectoryEntry2(data, i));
        for (int i = 0; i < entries.Count; i++)
        {
            DirectoryEntry2 entry = entries[i];
            // uint.MaxValue means no link; any other id must index into the list, or
            // GetLinkedEntry throws.
            if (entry.ChildId != uint.MaxValue)
                entry.Child = GetLinkedEntry(entry.ChildId);
            if (entry.LeftSiblingId != uint.MaxValue)
                entry.LeftSibling = GetLinkedEntry(entry.LeftSiblingId);
            if (entry.RightSiblingId != uint.MaxValue)
                entry.RightSibling = GetLinkedEntry(entry.RightSiblingId);
        }
    }

    private DirectoryEntry2 GetLinkedEntry(uint id)
    {
        if (id >= (uint)entries.Count)
            throw new Exception("Directory entry reference is out of range");
        return entries[(int)id];
    }

    public DirectoryEntry2 FindEntry(string str_richtig)
    {
        for (int i = 0; i < entries.Count; i++)
            if (entries[i].Name == str_richtig)
                return entries[i];
        return null;
    }

    public DirectoryEntryList Entries
    {
        get { return entries; }
    }

    public DirectoryEntry2 RootEntry
    {
        get
        {
            if (entries[0].ObjectType == ObjectKind.Root)
                return entries[0];
            for (int i = 0; i < entries.Count; i++)
                if (entries[i].ObjectType == ObjectKind.Root)
                    return entries[i];
            throw new Exception("Root directory entry could not be found");
        }
    }

    public DirectoryEntry2 PrimaryStreamEntry
    {
        get { return FindEntry("Workbook"); }
    }

    public DirectoryEntry2 SecondaryStreamEntry
    {
        get { return FindEntry("Book"); }
    }

    public int AddEntry(EncryptionInfo memStr, string strName, ObjectKind type)
    {
        DirectoryEntry2 entry = new DirectoryEntry2();
        entry.writer = memStr;
        entry.Name = strName;
        entry.ObjectType = type;
        // The current last entry gets, as its tag, the index the new entry is about to take. With
        // only the root present, root.tag becomes 1 and the method returns 1.
        entries[entries.Count - 1].tag = entries.Count;
        entries.Add(entry);
        return entries.Count - 1;
    }

    public void BuildMiniStream(ref MiniSectorChain sht, uint globalShortSectorChain, ushort shortStreamSectors)
    {
        if (sht == null)
            sht = new MiniSectorChain();
        else
            sht.Flush();
        DirectoryEntry2 oDe = RootEntry;
        EncryptionInfo memStrMinis = new EncryptionInfo();
        int minisCount = 0;
        // Starting at 1 skips the first entry. Only streams with a writer and a size below
        // globalShortSectorChain are packed.
        for (int i = 1; i < entries.Count; i++)
            if (entries[i].ObjectType == ObjectKind.Stream && entries[i].writer != null && entries[i].writer.Size < globalShortSectorChain)
            {
                memStrMinis.WriteBytes(entries[i].writer.GetContents());
                // Pads to whole mini sectors. With 64-byte mini sectors, a 100-byte stream gets 28
                // zero bytes and takes 2 mini sectors, so the chain gets minisCount+1 followed by
                // the end marker 0xFFFFFFFE.
                if (entries[i].writer.Size % shortStreamSectors != 0)
                    memStrMinis.WriteBytes(new byte[shortStreamSectors - entries[i].writer.Size % shortStreamSectors]);
                entries[i].StartSector = (uint)minisCount;
                entries[i].StreamSize = (uint)entries[i].writer.Size;
                int numminis = NumericHelpers.DivideRoundUp((int)entries[i].StreamSize, shortStreamSectors);
                for (int j = 0; j < numminis - 1; j++)
                    sht.AddSector((uint)minisCount + (uint)j + 1);
                sht.AddSector(0xFFFFFFFE);
                minisCount += numminis;
            }
        // The root's writer is replaced only when at least one stream was packed.
        if (memStrMinis.Size > 0)
        {
            oDe.writer = memStrMinis;
            oDe.StreamSize = (uint)memStrMinis.Size;
        }
    }
}
