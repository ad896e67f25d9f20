/*
 * Holds the cross-reference table as a list of ObjectEntry indexed by object number, together with
 * the root and info dictionaries and optional encryption settings, and builds the trailer from
 * them. LoadObject resolves entries lazily. A cached value is returned at once, kind 2 entries are
 * filled by parsing their object stream, and other kinds are read through the parser given to
 * SetReader. Failed reads are cached as PdfNull. ConfigureEncryption reads CreationDate and
 * EncryptMetadata, so those should be set before it runs, and it must run before BuildTrailer for
 * the trailer to carry encryption data. Each BuildTrailer call with a handler appends a new
 * encryption entry to the table.
 */
using System;
using System.Collections.Generic;
using System.Text;

class CrossRefBuilder {
  private PdfParser reader;
  /// <summary>
  /// The list index is the object number; a slot may be null.
  /// </summary>
  private readonly List<ObjectEntry> entries;
  private PdfDictionary2 root;
  private PdfDictionary2 info;
  /// <summary>
  /// When null, the document id hashes the current time instead, so ids differ from call to call.
  /// </summary>
  private DateTime? creationDate = null;
  private bool encryptMetadata = false;
  private SecurityHandler securityHandler;

  internal List<ObjectEntry> Entries {
    get {
      return entries;
    }
  }

  internal DateTime? CreationDate {
    get {
      return creationDate;
    }

    set {
      creationDate = value;
    }
  }

  internal bool EncryptMetadata {
    get {
      return encryptMetadata;
    }

    set {
      encryptMetadata = value;
    }
  }

  internal SecurityHandler Security {
    get {
      return securityHandler;
    }

    set {
      securityHandler = value;
    }
  }

  internal CrossRefBuilder() {
    entries = new List<ObjectEntry>();
  }

  /// <summary>
  /// LoadObject needs this parser for every entry that is not held in an object stream.
  /// </summary>
  internal void SetReader(PdfParser parser) {
    reader = parser;
  }

  internal void LoadTrailerRefs(PdfDictionary2 trailer) {
    // Missing or non-dictionary entries leave root or info null.
    root = (trailer[StringLookup.agku("", 59325)]) as PdfDictionary2;
    info = (trailer[StringLookup.agku("", 59277)]) as PdfDictionary2;
  }

  internal PdfDictionary2 GetRoot() {
    return root;
  }

  internal void SetRoot(PdfDictionary2 dictionary) {
    root = dictionary;
  }

  internal PdfDictionary2 GetInfo() {
    return info;
  }

  internal void SetInfo(PdfDictionary2 dictionary) {
    info = dictionary;
  }

  internal void ConfigureEncryption(Bytescout.PDF.Security security) {
    // A null setting or no algorithm clears the handler, so BuildTrailer adds no encryption entry.
    if(security == null || security.EncryptionAlgorithm == Bytescout.PDF.EncryptionAlgorithm.None) {
      securityHandler = null;
      return;
    }

    SecurityHandler handler = new SecurityHandler();

    handler.UserPassword = security.UserPassword;
    handler.OwnerPassword = security.OwnerPassword;
    handler.Permissions = security.GetPermissionFlags();

    // Seeds the handler with an MD5 digest of the creation date text, or of the current time if no
    // date is set.
    handler.SetEncryptionKey(ComputeDocumentId());

    // Any algorithm other than the three tested here falls through to key length 256, version 5,
    // revision 5.
    if(security.EncryptionAlgorithm == Bytescout.PDF.EncryptionAlgorithm.RC4_40bit) {
      handler.KeyLength = 40; handler.Version = 1; handler.Revision = 2;
    } else if(security.EncryptionAlgorithm == Bytescout.PDF.EncryptionAlgorithm.RC4_128bit) {
      handler.KeyLength = 128; handler.Version = 2; handler.Revision = 3;
    } else if(security.EncryptionAlgorithm == Bytescout.PDF.EncryptionAlgorithm.AES_128bit) {
      handler.KeyLength = 128; handler.Version = 4; handler.Revision = 4;
    } else {
      handler.KeyLength = 256; handler.Version = 5; handler.Revision = 5;
    }

    // The current EncryptMetadata value is copied here, so changing it after this call does not
    // affect the handler.
    handler.DeterministicIds = encryptMetadata;

    // Runs only after the passwords, permissions, seed, key length, version and revision are all
    // assigned above.
    handler.GenerateKeys();

    securityHandler = handler;
  }

  internal PdfDictionary2 BuildTrailer() {
    PdfDictionary2 trailer = new PdfDictionary2();

    trailer.Set(StringLookup.agku("", 62605), root);

    trailer.Set(StringLookup.agku("", 58648), info);

    // Rebuilt on every call; without a handler and with no CreationDate, the id depends on the
    // clock.
    trailer.Set(StringLookup.agku("", 61161), BuildFileId());

    if(securityHandler != null)
      trailer.Set(StringLookup.agku("", 60430), BuildEncryptDictionary());

    // Set after the encryption entry is appended, so the count includes it.
    trailer.Set(StringLookup.agku("", 60224), new PdfNumber(entries.Count));

    return trailer;
  }

  internal IChainNode LoadObject(int number) {
    // An out-of-range number or an empty slot yields null rather than an exception.
    if(number < 0 || number >= entries.Count)
      return null;

    ObjectEntry entry = entries[number];

    if(entry == null)
      return null;

    if(entry.Value != null)
      return entry.Value;

    // LoadObjectStream fills this entry and its siblings from the same stream. If this object is
    // not found there, PdfNull is cached so the stream is not parsed again.
    if(entry.EntryKind == 2) {
      LoadObjectStream(entry);

      if(entry.Value == null)
        return entry.Value = new PdfNull();

      return entry.Value;
    }

    // A null read is cached as PdfNull, so later calls also skip the parser.
    IChainNode loaded = reader.ReadIndirectObject(number, entry.StreamNumber, entry.StreamIndex);

    if(loaded == null)
      loaded = new PdfNull();

    entry.Value = loaded;

    return loaded;
  }

  private void LoadObjectStream(ObjectEntry entry) {
    // The containing stream is loaded through LoadObject itself, so it is cached like any other
    // object.
    PdfStream stream = LoadObject(entry.StreamNumber) as PdfStream;

    // The body ends in a return, so it runs at most once; each earlier return stops on a bad
    // header value and leaves entry.Value null.
    while(stream != null) {
      PdfNumber number;

      number = stream.Dictionary[StringLookup.agku("", 61833)] as PdfNumber;
      if(number == null)
        return;

      int count = (int)number.GetValue();

      // Both count and first must be valid (count above 0, first not negative) before anything is
      // parsed.
      if(!(count > 0))
        return;

      number = stream.Dictionary[StringLookup.agku("", 59780)] as PdfNumber;
      if(number == null)
        return;

      int first = (int)number.GetValue();

      if(first < 0)
        return;

      // Decodes the stream's filters so the header and objects are read from plain bytes.
      stream.ApplyFilters();

      List<int> objects = new List<int>();
      List<int> offsets = new List<int>();

      PdfParser parser = new PdfParser(stream.GetStream(), this, null, 512);

      parser.StreamPosition = 0;

      // Reads pairs of object number and offset, stopping at the first unreadable integer, so
      // found may be smaller than count.
      for(int i = 0; i < count; i++) {
        bool success;

        int objectNumber = parser.ReadInt(out success);

        if(!success)
          break;

        int offset = parser.ReadInt(out success);

        if(!success)
          break;

        objects.Add(objectNumber);
        offsets.Add(offset);
      }

      int found = objects.Count;

      for(int j = 0; j < found; j++) {
        // Offsets are relative to first: with first 40 and offset 12, parsing starts at byte 52.
        parser.StreamPosition = offsets[j] + first;

        IChainNode value = parser.ReadObject();

        if(value == null)
          value = new PdfNull();

        int objectNumber = objects[j];

        // Object numbers outside the table are ignored; an empty slot is created with StreamNumber
        // 0.
        if(objectNumber >= 0 && objectNumber < entries.Count) {
          if(entries[objectNumber] == null)
            entries[objectNumber] = new ObjectEntry(0, 0);

          // A value is stored only when the slot names the same stream as the requesting entry, so
          // a slot that points at another stream keeps its own source. A newly created slot is
          // filled only when entry.StreamNumber is 0.
          if(entry.StreamNumber == entries[objectNumber].StreamNumber)
            entries[objectNumber].Value = value;
        }
      }

      return;
    }
  }

  private IChainNode BuildFileId() {
    PdfArray ids = new PdfArray();

    // Both elements of the array hold the same bytes.
    byte[] id = securityHandler == null ? ComputeDocumentId() : securityHandler.GetEncryptionKey();

    ids.Add(new PdfString(id, true));
    ids.Add(new PdfString(id, true));

    return ids;
  }

  private byte[] ComputeDocumentId() {
    return System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.ASCII.GetBytes(creationDate.HasValue ? creationDate.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture)));
  }

  private IChainNode BuildEncryptDictionary() {
    PdfDictionary2 encrypt = new PdfDictionary2();

    encrypt.Set(StringLookup.agku("", 61087), new PdfName2(StringLookup.agku("", 63278)));

    encrypt.Set(StringLookup.agku("", 63545), new PdfNumber(securityHandler.Permissions));
    encrypt.Set(StringLookup.agku("", 60557), new PdfNumber(securityHandler.Revision));
    encrypt.Set(StringLookup.agku("", 58282), new PdfNumber(securityHandler.Version));
    encrypt.Set(StringLookup.agku("", 61648), new PdfNumber(securityHandler.KeyLength));
    encrypt.Set(StringLookup.agku("", 61779), new PdfString(securityHandler.GetUserHash(), true));
    encrypt.Set(StringLookup.agku("", 57949), new PdfString(securityHandler.GetOwnerHash(), true));

    // Revisions 4 and above add a crypt filter: revision 4 sets a length of 128 / 8.0 = 16, and
    // any later revision sets 256 / 8.0 = 32.
    if(securityHandler.Revision >= 4) {
      encrypt.Set(StringLookup.agku("", 62424), new PdfBoolean(securityHandler.EncryptMetadata));
      encrypt.Set(StringLookup.agku("", 58067), new PdfName2(StringLookup.agku("", 57723)));
      encrypt.Set(StringLookup.agku("", 63101), new PdfName2(StringLookup.agku("", 57723)));
      
      PdfDictionary2 filter = new PdfDictionary2();
      
      filter.Set(StringLookup.agku("", 62601), new PdfName2(StringLookup.agku("", 61828)));
      
      if(securityHandler.Revision == 4) {
        filter.Set(StringLookup.agku("", 63136), new PdfName2(StringLookup.agku("", 61082)));
        filter.Set(StringLookup.agku("", 61648), new PdfNumber(128 / 8.0));
      } else {
        filter.Set(StringLookup.agku("", 63136), new PdfName2(StringLookup.agku("", 60618)));
        filter.Set(StringLookup.agku("", 61648), new PdfNumber(256 / 8.0));
      }

      PdfDictionary2 filters = new PdfDictionary2();

      filters.Set(StringLookup.agku("", 57723), filter);

      encrypt.Set(StringLookup.agku("", 60675), filters);
    }

    if(securityHandler.Revision == 5) {
      encrypt.Set(StringLookup.agku("", 62426), new PdfString(securityHandler.GetUserEncryptedKey(), true));
      encrypt.Set(StringLookup.agku("", 60016), new PdfString(securityHandler.GetOwnerEncryptedKey(), true));
      encrypt.Set(StringLookup.agku("", 62591), new PdfString(securityHandler.GetPerms(), true));
    }

    // Appended as a new object whose Index equals its list position, so entries[encrypt.Index] is
    // this entry.
    ObjectEntry entry = new ObjectEntry(0, 0);
    encrypt.Index = entries.Count;
    entry.Value = encrypt;

    entries.Add(entry);

    return encrypt;
  }
}
