/*
 * Parses a TrueType font from a byte array into a dictionary of table records keyed by tag, each
 * holding a handler that loads that table's bytes and can serialize them again. Parse reads the
 * table directory, and ReadTables builds the handlers in a fixed order because some handlers are
 * built from values read by earlier ones. The properties and width methods read these handlers and
 * scale font units to 1000 units per em. WriteFontTables emits a new font: the header, a directory
 * with fresh offsets and checksums, then the table bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bytescout.PDF;
using System.Drawing;
internal class TrueTypeFont2
{
public string FamilyName 
{
get
{
return ((this.tables[StringLookup.agku("", 59397)].Handler as NameTable)).FontName;
}
}
public bool HasLongOffsets 
{
get
{
return ((this.tables[StringLookup.agku("", 63525)].Handler as HeadTable)).IsBold;
}
}

public Rectangle FontBoundingBox 
{
get
{
return ScaleRectangle(((this.tables[StringLookup.agku("", 60571)].Handler as HeadTable)).GetBounds());
}
}

public int LeftBound 
{
get
{
return (short)(this.tables[StringLookup.agku("", 58724)].Handler as BoundsTable).MaxPoint.X;
}
}

public int Ascent 
{
get
{
	return ScaleToPdfUnits((this.tables[StringLookup.agku("", 59557)].Handler as HheaTable).Ascender);
}
}

public int Descent 
{
get
{
	return ScaleToPdfUnits((this.tables[StringLookup.agku("", 61356)].Handler as HheaTable).Descender);
}
}

public int DefaultAdvanceWidth 
{
get
{
	return ScaleToPdfUnits((this.tables[StringLookup.agku("", 61140)].Handler as HorizontalMetricsTable).GetAdvanceWidth(0));
}
}

protected Dictionary<string, TableRecord> Tables 
{
get
{
	return this.tables;
}
}

/// <summary>
/// Filled only by ReadTables. Every property indexes it directly, so looking up a tag that is
/// absent throws KeyNotFoundException.
/// </summary>
private readonly Dictionary<string, TableRecord> tables = new Dictionary<string, TableRecord>();

/// <summary>
/// Length of the whole input buffer, used to reject directory counts and table ranges that run past
/// its end.
/// </summary>
private readonly long dataLength;

/// <summary>
/// i is a base that is subtracted from every directory offset before that offset is used as a
/// position in b.
/// </summary>
public TrueTypeFont2(byte[] b, long i)
{
this.dataLength = b.Length;
this.Parse(new ByteTextReader(b), i);
}
public ushort MapCharToGlyph(char b)
{
return (this.tables[StringLookup.agku("", 58684)].Handler as CmapTable).GetGlyphIndex(b);

}
/// <summary>
/// Glyph 0 gets width 0 instead of its advance width.
/// </summary>
public int GetCharWidth(char b)
{
ushort i = this.MapCharToGlyph(b);
if (i != 0)
{
return ScaleToPdfUnits((this.tables[StringLookup.agku("", 58825)].Handler as HorizontalMetricsTable).GetAdvanceWidth(i));

}
return 0;
}
public int GetGlyphWidth(int b)
{
return ScaleToPdfUnits((this.tables[StringLookup.agku("", 61382)].Handler as HorizontalMetricsTable).GetAdvanceWidth(b));

}
/// <summary>
/// Returns null for glyph 0 rather than reading the glyph table.
/// </summary>
public virtual ushort[] GetGlyphData(char b)
{
ushort i = this.MapCharToGlyph(b);
if (i != 0)
{
return (this.tables[StringLookup.agku("", 62918)].Handler as GlyphTable).GetComponents(i);

}

return null;

}
public virtual void WriteFontTables(Stream b, ushort[] i, CharMap k)
{
string[] o = new string[]{StringLookup.agku("", 60430), StringLookup.agku("", 58335), StringLookup.agku("", 61820), StringLookup.agku("", 57410), StringLookup.agku("", 58312), StringLookup.agku("", 63477), StringLookup.agku("", 57626), StringLookup.agku("", 59873), StringLookup.agku("", 57487)};
int p = o.Length;
{
Stream v = b;
// Written as the first four bytes of the header.
int x = 65536;
{
WriteOffsetTable(v, (uint)x);
}

byte[][] y = new byte[p][];
// Table data starts after the 12-byte header and one 16-byte record per tag. With 9 tags this is
// 12 + 144 = 156.
long z = 12 + 16 * p;
int @as = 0;
int bv;
for (bv = 0; bv < o.Length; bv++)
{
if (this.tables.ContainsKey(o[bv]))
{
TableRecord by;
byte[] ch;
byte[] @do;
by = this.tables[o[bv]];
// The cmap-type handler is rebuilt from the CharMap, while every other handler serializes against
// the glyph list i.
if (by.Handler is CmapTable)
{
@do = ((by.Handler as CmapTable)).BuildTable(k);
}
else
{
@do = by.Handler.Serialize(i);
}
ch = @do;
y[@as] = ch;
by.Length = ch.Length;
by.Checksum = this.ComputeChecksum(ch);
by.Offset = z;
by.Write(b);
z = z + ch.Length;
@as++;

}

}

int ex;
for (ex = 0; ex < y.Length; ex++)
{
byte[] q = y[ex];
b.Write(q, 0, q.Length);

}

}

}
protected uint ComputeChecksum(byte[] b)
{
ByteTextReader i = new ByteTextReader(b);
// Counts whole 32-bit words only, and reads each as a big-endian uint.
int p = b.Length / 4;
uint o = 0;
int x;
for (x = 0; x < p; x++)
o += (uint)i.ReadUInt32();
return o;

}
protected virtual void ReadTables(List<TableRecord> b, ByteTextReader i, long k)
{
// The order matters: later handlers are built from fields of tables already added to this.tables.
// Every tag is required, and a missing one throws.
string[] o = new string[]{StringLookup.agku("", 59341), StringLookup.agku("", 57354), StringLookup.agku("", 59631), StringLookup.agku("", 62682), StringLookup.agku("", 61106), StringLookup.agku("", 61732), StringLookup.agku("", 62247), StringLookup.agku("", 61014), StringLookup.agku("", 63365)};
int v;
for (v = 0; v < o.Length; v++)
{
int x = this.FindTableIndex(b, o[v]);
bool y = x == -1;
if (y)
throw new Bytescout.PDF.PDFWrongFontFileException();

TableRecord z = b[x];
long start = z.Offset - k;
long length = z.Length;
// Rejects a table whose range, relative to base k, falls outside the input buffer.
if (start < 0 || length < 0 || start + length > this.dataLength)
throw new Bytescout.PDF.PDFWrongFontFileException();
string name = o[v];
if (name == StringLookup.agku("", 59341))
{
z.Handler = new HeadTable();
}
else if (name == StringLookup.agku("", 57354))
{
z.Handler = new HheaTable();
}
else if (name == StringLookup.agku("", 59631))
{
z.Handler = new MetricsTable();
}
else if (name == StringLookup.agku("", 62682))
{
short bv;
ushort @as;
bv = ((this.tables[StringLookup.agku("", 59341)].Handler as HeadTable)).IndexToLocFormat;
@as = ((this.tables[StringLookup.agku("", 59631)].Handler as MetricsTable)).AverageWidth;
z.Handler = new LocaTable(bv, @as);
}
else if (name == StringLookup.agku("", 61106))
{
z.Handler = new CmapTable();
}
else if (name == StringLookup.agku("", 61732))
{
z.Handler = new GlyphTable((this.tables[StringLookup.agku("", 62682)].Handler as LocaTable).Offsets);
}
else if (name == StringLookup.agku("", 62247))
{
ushort ch;
ushort @do;
ch = ((this.tables[StringLookup.agku("", 59631)].Handler as MetricsTable)).AverageWidth;
@do = ((this.tables[StringLookup.agku("", 57354)].Handler as HheaTable)).NumberOfHMetrics;
z.Handler = new HorizontalMetricsTable(@do, ch);
}
else if (name == StringLookup.agku("", 61014))
{
z.Handler = new NameTable();
}
else if (name == StringLookup.agku("", 63365))
{
z.Handler = new BoundsTable();
}

// Each handler reads from the shared reader at the table's rebased offset, for the table's length.
z.Handler.Load(i, (int)(z.Offset - k), (int)z.Length);
this.tables.Add(o[v], z);
}
}
/// <summary>
/// Linear search that returns the first record with a matching tag, or -1.
/// </summary>
protected int FindTableIndex(List<TableRecord> b, string i)
{
int k;
for (k = 0; k < b.Count; k++)
{
if (b[k].Tag == i)
return k;

}

return -1;

}
protected void WriteOffsetTable(Stream b, uint i)
{
byte[] o = BigEndianConverter.GetBytesUInt32(i);
b.Write(o, 0, 4);
int y;
int k = this.tables.Count;
y = k;
byte[] @if = BigEndianConverter.GetBytesUInt16((ushort)y);
int @in = 0;
int q = 2;
b.Write(@if, @in, q);
// For 9 tables, the search range is 8, so this writes 128, then log2 8 = 3, then 9*16-128 = 16.
uint ch = this.GetSearchRange(y);
uint @is = ch * 16;
b.Write(BigEndianConverter.GetBytesUInt16((ushort)@is), 0, 2);
int t = (int)(Math.Log(ch, 2));
b.Write(BigEndianConverter.GetBytesUInt16((ushort)t), 0, 2);
int v = (int)(y * 16 - @is);
b.Write(BigEndianConverter.GetBytesUInt16((ushort)v), 0, 2);

}
private void Parse(ByteTextReader b, long i)
{
b.Position = 0;
long headerStart = 0;
uint k = (uint)b.ReadUInt32();
// When the first four bytes match this value, an extra header is read, and parsing jumps to the
// first offset it lists.
bool x = k == 1953784678;
if (x)
{
Point p = new Point();
p.X = b.ReadUInt16();
p.Y = b.ReadUInt16();
uint fontCount;
uint firstOffset;
fontCount = (uint)b.ReadUInt32();
firstOffset = (uint)b.ReadUInt32();
if ((long)firstOffset + 12 > this.dataLength)
throw new Bytescout.PDF.PDFWrongFontFileException();
headerStart = firstOffset;
// The +4 skips the first four bytes of that font's header. This lines up with the plain path,
// where the first ReadUInt32 already consumed them.
b.Position = (int)firstOffset + 4;
}

ushort numTables = (ushort)b.ReadUInt16();
// The header and the full directory must fit inside the buffer before any records are read.
if (headerStart + 12 + 16L * numTables > this.dataLength)
throw new Bytescout.PDF.PDFWrongFontFileException();
ushort searchRange = (ushort)b.ReadUInt16();
ushort entrySelector = (ushort)b.ReadUInt16();
ushort rangeShift = (ushort)b.ReadUInt16();
List<TableRecord> v = new List<TableRecord>();
int o;
for (o = 0; o < numTables; o++)
{
TableRecord @as = new TableRecord();
@as.Read(b);
v.Add(@as);

}

this.ReadTables(v, b, i);

}
/// <summary>
/// Finds the largest power of two, starting from 2, that does not exceed b. For example, 9 gives 8
/// and 16 gives 16.
/// </summary>
private uint GetSearchRange(int b)
{
uint i = 2;
while (i * 2 <= b)
i = i * 2;
return i;

}
/// <summary>
/// Integer division truncates toward zero. With 2048 units per em, 1229 becomes 600 and -434
/// becomes -211.
/// </summary>
private int ScaleToPdfUnits(int b)
{
return b * 1000 / (this.tables[StringLookup.agku("", 59312)].Handler as HeadTable).UnitsPerEm;

}
private Rectangle ScaleRectangle(Rectangle b)
{
// Each of the four fields is scaled on its own. Rectangle is a struct, so the changed copy is what
// gets returned.
b.X = this.ScaleToPdfUnits(b.X);
b.Y = this.ScaleToPdfUnits(b.Y);
b.Width = this.ScaleToPdfUnits(b.Width);
b.Height = this.ScaleToPdfUnits(b.Height);
return b;

}
}
