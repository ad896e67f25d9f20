/*
 * Holds one cache entry: a key, a version number, a payload and an optional extra payload, all
 * fixed at construction.
 */
using System;
using System.Diagnostics.CodeAnalysis;

internal class CachedBlob : CacheItem {
  private readonly CacheKey key;
  private readonly int version;
  private readonly byte[] payload;
  private readonly byte[] extraPayload;

  /// <summary>
  /// Leaves the extra payload null, so GetExtraPayload returns null for such entries.
  /// </summary>
  public CachedBlob(CacheKey key, int version, byte[] payload)
    : this(key, version, payload, null) {
  }

  public CachedBlob(CacheKey key, int version, byte[] payload, byte[] extraPayload)
    : base() {
    this.key = key;
    this.version = version;
    this.payload = payload;
    this.extraPayload = extraPayload;
  }

  public CacheKey Key {
    get {
      return key;
    }
  }

  public int Version {
    get {
      return version;
    }
  }

  /// <summary>
  /// Returns the stored array itself, so a caller's changes to it show in this entry.
  /// </summary>
  public byte[] GetPayload() {
    return payload;
  }

  public byte[] GetExtraPayload() {
    return extraPayload;
  }
}
