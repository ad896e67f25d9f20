/*
 * Each method exports one entry of Group to a caller-supplied stream by calling EnsureInitialized,
 * checking RuntimeGuard.IsValid and then delegating to that entry's Save or Write. The overloads
 * differ only in the extra arguments they pass on unchanged.
 */
using System;
using System.IO;
using System.Text;

internal partial class ArchiveWriter : IDisposable, IArchiveWriter
{
  /// <summary>
  /// Save and Write index Group.Entries with pageNumber directly, so the valid range is whatever
  /// that indexer accepts.
  /// </summary>
  internal ArchiveTable Group;

  public void Save(Stream stream, int pageNumber)
  {
    // The stream is written only after initialization and the guard check both pass; otherwise an
    // Exception is thrown first.
    EnsureInitialized();

    if (!RuntimeGuard.IsValid)
      throw new Exception(Messages.Get(@"", 63091));

    
    Group.Entries[pageNumber].Save(stream);
  }

  public void Save(Stream stream, int pageNumber, string password)
  {
    EnsureInitialized();

    if (!RuntimeGuard.IsValid)
      throw new Exception(Messages.Get(@"", 62551));

    
    Group.Entries[pageNumber].Save(stream, password);
  }

  public void Save(Stream stream, int pageNumber, string password, string user)
  {
    EnsureInitialized();

    if (!RuntimeGuard.IsValid)
      throw new Exception(Messages.Get(@"", 59836));

    
    Group.Entries[pageNumber].Save(stream, password, user);
  }

  public void Save(Stream stream, int pageNumber, string password, string user, Encoding encoding)
  {
    EnsureInitialized();

    if (!RuntimeGuard.IsValid)
      throw new Exception(Messages.Get(@"", 59996));

    
    Group.Entries[pageNumber].Save(stream, password, user, encoding);
  }
  /// <summary>
  /// cropExtraneousValues is forwarded as given.
  /// </summary>
  public void Save(Stream stream, int pageNumber, string password, string user, Encoding encoding, bool cropExtraneousValues)
  {
    EnsureInitialized();

    if (!RuntimeGuard.IsValid)
      throw new Exception(Messages.Get(@"", 58629));

    
    Group.Entries[pageNumber].Save(stream, password, user, encoding, cropExtraneousValues);
  }

  /// <summary>
  /// The checks match Save, but this calls the entry's Write.
  /// </summary>
  public void Write(Stream stream, int pageNumber)
  {
    EnsureInitialized();

    if (!RuntimeGuard.IsValid)
      throw new Exception(Messages.Get(@"", 59646));

    Group.Entries[pageNumber].Write(stream);
  }
}
