/// <summary>
/// Turns the bytes held in the inherited cachedData into StringTable entries: a 32-bit value at
/// offset 0, an entry count at offset 4, then entries laid end to end from offset 8. The stream
/// constructor lets the base class set up cachedData first and then parses it; the parameterless
/// one instead builds a new buffer holding the values 8 and 1 followed by one empty StringTable.
/// </summary>
class DirectoryTable : BlockChainStream
{ // Class ice.SecFAT
    // Instance fields
    private StringTable[] entries;

    // Constructors
    public DirectoryTable(System.IO.Stream stream,
                IAllocationTable  allocationTable,
                uint startSector,
                uint length)
        : base(stream, allocationTable, startSector, length)
    { // ice.SecFAT.SecFAT
        ReadEntries();
    } // ice.SecFAT.SecFAT
    public DirectoryTable() : base()
    { // ice.SecFAT.SecFAT
        ByteWriter writer = new ByteWriter();

        writer.AddRange(System.BitConverter.GetBytes(8));
        writer.AddRange(System.BitConverter.GetBytes(1));

        writer.AddRange(new StringTable().ToBytes());

        cachedData = writer.ToArray();
    } // ice.SecFAT.SecFAT
  private void ReadEntries()
  { // ice.SecFAT.ReadData
    uint entryCount = EntryCount;
    // Rejects a count larger than the bytes after the eight-byte header before allocating, e.g. 20
    // buffered bytes allow at most 12 entries.
    if (entryCount > (uint)(cachedData.Length - 8))
        throw new System.FormatException("Entry count exceeds the stream length.");
    entries = new StringTable[entryCount];

    int fSeek = 8;
    for (int i = 0; i < entries.Length; i++)
    {
      entries[i] = new StringTable(cachedData, fSeek);

      // Each entry's Size moves the offset to where the next entry starts.
      fSeek += (int) entries[i].Size;
    }
  } // ice.SecFAT.ReadData

  // Properties
  public uint HeaderSize
  { // ice.SecFAT.Version
    get
    { // ice.SecFAT.get_Version
      return System.BitConverter.ToUInt32(cachedData, 0);
    } // ice.SecFAT.get_Version
  } // ice.SecFAT.Version
  public uint EntryCount
  { // ice.SecFAT.EntryCount
    get
    { // ice.SecFAT.get_EntryCount
      return System.BitConverter.ToUInt32(cachedData, 4);
    } // ice.SecFAT.get_EntryCount
  } // ice.SecFAT.EntryCount
  public StringTable[] Entries
  { // ice.SecFAT.Entries
    get
    { // ice.SecFAT.get_Entries
      return entries;
    } // ice.SecFAT.get_Entries
  } // ice.SecFAT.Entries
} // Class ice.SecFAT
