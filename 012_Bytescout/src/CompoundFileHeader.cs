/// <summary>
/// Holds one fixed 512-byte header block as a raw byte array and exposes each field as a property
/// that reads or writes a slice at a fixed offset through BitConverter. One constructor reads the
/// block from the start of a stream and rejects it unless its first eight bytes match the signature
/// constant; the other fills in a default header. The byte array is the only state, and ToBytes
/// hands it out for callers that need the raw block. The 109 four-byte slots from offset 76 fill
/// the block exactly: 76 + 109 * 4 = 512.
/// </summary>
class CompoundFileHeader
{ // Class ice.SecHeader
    // Fields
    private const ulong MagicNumber = 16220472316735377360;
    // Instance fields
    private readonly byte[] data = new byte[512];

    // Constructors
    public CompoundFileHeader(System.IO.Stream stream)
    { // ice.SecHeader.SecHeader
        // The lock keeps the seek and the read together, so another thread that locks the same
        // stream cannot move its position between them.
        lock (stream)
        {
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            stream.Read(data, 0, 512);
        }

        // A block whose first eight bytes differ from the signature is rejected with
        // FormatException, so no header object is created for it.
        if (GetSignature() != 16220472316735377360)
        { // Invalid magic numer
            throw new System.FormatException("Not an expected magic number.");
        } // Invalid magic numer
    } // ice.SecHeader.SecHeader
    /// <summary>
    /// Writes the signature and format fields straight into data, then uses the setters for the
    /// rest; every offset not written here stays zero, including the class id at 8 to 23 and the
    /// values at 44 and 48.
    /// </summary>
    public CompoundFileHeader()
    { // ice.SecHeader.SecHeader
      // magic number
        System.BitConverter.GetBytes(16220472316735377360).CopyTo(data, 0);
        // revision number
        MinorVersion = 62;
        //  version number
        MajorVersion = 3;
        // byte order
        System.BitConverter.GetBytes((ushort)65534).CopyTo(data, 28);
        // sector shift 512
        System.BitConverter.GetBytes((ushort)9).CopyTo(data, 30);
        // short sector shift 64
        System.BitConverter.GetBytes((ushort)6).CopyTo(data, 32);
        // minimal data threshold size
        System.BitConverter.GetBytes((uint)4096).CopyTo(data, 56);
        // first MiniFat sector index
        FirstMiniFatSector = 4294967294;
        // MiniFat sector count
        MiniFatSectorCount = 0;
        // first DIFat sector index
        FirstDifatSector = 4294967294;
        // DIFat sector count
        DifatSectorCount = 0;
        // Writes 0xFFFFFFFF into every one of the 109 slots, offsets 76 through 511, so none keeps
        // the zero left by the array initializer.
        for (int i = 0; i < 109; i++)
        {
            SetDifat(i, 0xffffffff);
        }
    } // ice.SecHeader.SecHeader

  // Methods
  public ulong GetSignature()
  { // ice.SecHeader.ReadMagicNumber
      return System.BitConverter.ToUInt64(data, 0);
  } // ice.SecHeader.ReadMagicNumber

  // Properties
  public System.Guid ClassId
  { // ice.SecHeader.UniqueId
      get
      { // ice.SecHeader.get_UniqueId
          byte[] id = new byte[16];
          System.Buffer.BlockCopy(data, 8, id, 0, 16);
          return new System.Guid(id);
      } // ice.SecHeader.get_UniqueId
  } // ice.SecHeader.UniqueId
  public ushort MinorVersion
  { // ice.SecHeader.RevisionNumber
    get
    { // ice.SecHeader.get_RevisionNumber
      return System.BitConverter.ToUInt16(data, 24);
    } // ice.SecHeader.get_RevisionNumber
    set
    { // ice.SecHeader.set_RevisionNumber
      System.BitConverter.GetBytes(value).CopyTo(data, 24);
    } // ice.SecHeader.set_RevisionNumber
  } // ice.SecHeader.RevisionNumber
  public ushort MajorVersion
  { // ice.SecHeader.VersionNumber
    get
    { // ice.SecHeader.get_VersionNumber
      return System.BitConverter.ToUInt16(data, 26);
    } // ice.SecHeader.get_VersionNumber
    set
    { // ice.SecHeader.set_VersionNumber
      System.BitConverter.GetBytes(value).CopyTo(data, 26);
    } // ice.SecHeader.set_VersionNumber
  } // ice.SecHeader.VersionNumber
  public ushort ByteOrder
  { // ice.SecHeader.ByteOrder
    get
    { // ice.SecHeader.get_ByteOrder
      return System.BitConverter.ToUInt16(data, 28);
    } // ice.SecHeader.get_ByteOrder
  } // ice.SecHeader.ByteOrder
  public uint SectorSize
  { // ice.SecHeader.SectorSize
    get
    { // ice.SecHeader.get_SectorSize
      // The stored value is an exponent, not a size: with the default 9 this returns 1 << 9 = 512.
      return 1u << System.BitConverter.ToUInt16(data, 30);
    } // ice.SecHeader.get_SectorSize
  } // ice.SecHeader.SectorSize
  public uint MiniSectorSize
  { // ice.SecHeader.MiniSectorSize
    get
    { // ice.SecHeader.get_MiniSectorSize
      // Same scheme with the exponent at offset 32: the default 6 gives 64.
      return 1u << System.BitConverter.ToUInt16(data, 32);
    } // ice.SecHeader.get_MiniSectorSize
  } // ice.SecHeader.MiniSectorSize
  public uint FatSectorCount
  { // ice.SecHeader.TotalFatSectorCount
    get
    { // ice.SecHeader.get_TotalFatSectorCount
      return System.BitConverter.ToUInt32(data, 44);
    } // ice.SecHeader.get_TotalFatSectorCount
    set
    { // ice.SecHeader.set_TotalFatSectorCount
      System.BitConverter.GetBytes(value).CopyTo(data, 44);
    } // ice.SecHeader.set_TotalFatSectorCount
  } // ice.SecHeader.TotalFatSectorCount
  public uint FirstDirectorySector
  {
    get
    {
      return System.BitConverter.ToUInt32(data, 48);
    }
    set
    {
      System.BitConverter.GetBytes(value).CopyTo(data, 48);
    }
  }
  public uint MiniStreamCutoff
  { // ice.SecHeader.MinimalDataThredholdSize
    get
    { // ice.SecHeader.get_MinimalDataThredholdSize
      return System.BitConverter.ToUInt32(data, 56);
    } // ice.SecHeader.get_MinimalDataThredholdSize
  } // ice.SecHeader.MinimalDataThredholdSize
  public uint FirstMiniFatSector
  {
    get
    {
      return System.BitConverter.ToUInt32(data, 60);
    }
    set
    {
      System.BitConverter.GetBytes(value).CopyTo(data, 60);
    }
  }
  public uint MiniFatSectorCount
  {
    get
    {
      return System.BitConverter.ToUInt32(data, 64);
    }
    set
    {
      System.BitConverter.GetBytes(value).CopyTo(data, 64);
    }
  }
  public uint FirstDifatSector
  {
    get
    {
      return System.BitConverter.ToUInt32(data, 68);
    }
    set
    {
      System.BitConverter.GetBytes(value).CopyTo(data, 68);
    }
  }
  public uint DifatSectorCount
  {
    get
    {
      return System.BitConverter.ToUInt32(data, 72);
    }
    set
    {
      System.BitConverter.GetBytes(value).CopyTo(data, 72);
    }
  }
  public uint GetDifat(int index)
  { // ice.SecHeader.GetFirstDifFatIndex
    // Slot index maps to offset 76 + index * 4, so index 0 is at 76 and index 108 at 508; an index
    // below 0 or above 108 reaches past the array and BitConverter throws.
    return System.BitConverter.ToUInt32(data, 76 + index * 4);
  } // ice.SecHeader.GetFirstDifFatIndex
  public void SetDifat(int index, uint sector)
  { // ice.SecHeader.SetFirstDifFatIndex
    // Same offsets as GetDifat; an index outside 0 to 108 makes CopyTo throw because the four
    // bytes no longer fit.
    System.BitConverter.GetBytes(sector).CopyTo(data, 76 + index * 4);
  } // ice.SecHeader.SetFirstDifFatIndex
  public byte[] ToBytes()
  { // ice.SecHeader.ToByteArray
    // Returns the live buffer, not a copy, so changes the caller makes change this header, and
    // later setter calls show up in an array obtained earlier.
    return data;
  } // ice.SecHeader.ToByteArray
} // Class ice.SecHeader
