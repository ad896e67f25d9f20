/*
 * Computes, for each cross-reference object, a pair holding its aozm value and a number based on
 * the size of its stream once every entry's middle field is re-encoded in four bytes. Both
 * builders follow the same path: parse the /W array, and only when its middle width is below 4,
 * rebuild each entry row as big-endian fields, move the middle value past inserted bytes,
 * optionally pass the rows through jrh, recompress with zlib and subtract gcq's result from the
 * new length. BuildOffsetTable applies a list of shifts in sequence, while BuildShiftedOffsetTable
 * applies one threshold and shift. Other objects get fixed values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

internal class XrefStreamBuilder
{
    /// <summary>
    /// A missing item or a width outside 0 to 8 bytes (the size of a ulong) throws
    /// InvalidDataException, so every field buffer allocated from these widths holds 0 to 8 bytes.
    /// </summary>
    private static uint ReadWidth(string[] parts, int index)
    {
        if (index >= parts.Length)
            throw new InvalidDataException("Malformed /W array in cross-reference stream.");
        var w = PdfValueParser.IntParseFast(parts[index]);
        if (w < 0 || w > sizeof(ulong))
            throw new InvalidDataException("Invalid /W field width in cross-reference stream.");
        return (uint)w;
    }

    /// <summary>
    /// Returns one {aozm, value} pair per object, in list order. Only index 0 (compared) and index
    /// 3 (added) of each shift are read.
    /// </summary>
    public static List<long[]> BuildOffsetTable(ref List<XrefObject> objects, List<long[]> shifts, PdfDocumentContext context)
    {
        List<long[]> _d = new List<long[]>();
        for (int i = 0; i < objects.Count; i++)
        {
            XrefObject _a = objects[i];
            if (_a.aozq == 0)
            {
                string s = _a.aozl["/W"];
                // Drops the first and last characters, the array brackets, and collapses runs of
                // spaces so Split yields one item per width, e.g. "[1  2 1]" becomes "1 2 1".
                s = s.Substring(1, s.Length - 2).Trim();
                while (s.IndexOf("  ") > -1) s = s.Replace("  ", " ");
                string[] _ws = s.Split(' ');

                MemoryStream ms = null;
                // Only a middle width below 4 needs re-encoding; otherwise the object gets the
                // fixed value 20.
                if (PdfValueParser.IntParseFast(_ws[1]) < 4)
                {
                    s = _a.aozl["/W"];
                    s = s.Substring(1, s.Length - 2).Trim();
                    while (s.IndexOf("  ") > -1) s = s.Replace("  ", " ");
                    string[] _wp = s.Split(' ');
                    // The middle width is forced to 4, so with /W [1 2 1] the widths become
                    // {1,4,1} and each row takes 6 bytes.
                    uint[] _WArray = new uint[3] { ReadWidth(_wp, 0), 4, ReadWidth(_wp, 2) };
                    uint _RWBytes = _WArray[0] + _WArray[1] + _WArray[2];

                    ms = new MemoryStream();
                    foreach (XrefEntry _o in _a.aozk)
                    {
                        // The one-byte aoze is written at index 0 and then reversed, so it lands
                        // in the last byte after leading zeros; a zero width leaves the field out.
                        byte[] _t0 = new byte[_WArray[0]], _t1 = new byte[_WArray[1]], _t2 = new byte[_WArray[2]];
                        if (_t0.Length > 0)
                            _t0[0] = _o.aoze;
                        Array.Reverse(_t0);

                        // Because of the cast to uint, only the low four bytes of aozd survive,
                        // and wider fields get leading zero bytes. The bytes are filled low byte
                        // first and then reversed to big-endian.
                        uint _un = (uint)_o.aozd;
                        for (int k = 0; k < _t2.Length; k++)
                        {
                            _t2[k] = (byte)(_un & 0xFF);
                            _un >>= 8;
                        }
                        Array.Reverse(_t2);

                        _un = (uint)_o.aozc;
                        // Shifts apply cumulatively, since the value is updated inside the loop
                        // and later thresholds see the moved value. Entries of type 'c' keep their
                        // value. Example: 0x1234 with shift {0x1000, -, -, 0x10} becomes 0x1244,
                        // written as 00 00 12 44.
                        for (int k = 0; k < shifts.Count; k++)
                        {
                            long[] _long = shifts[k];
                            if (_o.Type != 'c')
                                if (_un > _long[0]) _un += (uint)_long[3];
                        }
                        for (int k = 0; k < _t1.Length; k++)
                        {
                            _t1[k] = (byte)(_un & 0xFF);
                            _un >>= 8;
                        }
                        Array.Reverse(_t1);

                        ms.Write(_t0, 0, _t0.Length);
                        ms.Write(_t1, 0, _t1.Length);
                        ms.Write(_t2, 0, _t2.Length);
                    }

                    string s1 = context.jrb.gct(_a.aozl);
                    int _n = -1;
                    PdfDictionary2 _Flt = null;
                    if (_a.aozl.aows != null)
                    {
                        _Flt = _a.aozl.aows[0];
                        _n = _Flt.aowt;
                    }
                    // When the first aows entry has aowt of 10 or more, the rows go to jrh with
                    // _RWBytes, which must equal the bytes written per entry above.
                    if (_n >= 10)
                        ms = PdfDocumentContext.jrh(ms.ToArray(), _RWBytes);

                    if (s1 == "/FlateDecode")
                    {
                        MemoryStream _ms = new MemoryStream();
                        // Compresses into a fresh stream at level 5, and koy runs before that
                        // stream replaces ms and its length is taken.
                        ZlibCompressor z = new ZlibCompressor(_ms, 5);
                        z.Write(ms.ToArray(), 0, (int)ms.Length);
                        z.koy();
                        ms = _ms;
                    }

                    // Length is read before Close, since a closed MemoryStream throws on Length.
                    // The recorded value is the new length minus gcq's result, plus 20.
                    int _x = (int)ms.Length;
                    ms.Close();
                    _x -= context.jrb.gcq(_a.aozl);
                    _d.Add(new long[2] { _a.aozm, _x + 20 });
                }
                else
                    _d.Add(new long[2] { _a.aozm, 20 });
            }
            else
                _d.Add(new long[2] { _a.aozm, 10 });
        }

        return _d;
    }
    /// <summary>
    /// Same computation with a single shift: a non-'c' entry whose middle value is above threshold
    /// gains shift, e.g. threshold 500 and shift 12 turn 600 into 612 and leave 400 unchanged.
    /// </summary>
    public static List<long[]> BuildShiftedOffsetTable(ref List<XrefObject> objects, long threshold, PdfDocumentContext context, int shift)
    {
        List<long[]> _x = new List<long[]>();
        for (int i = 0; i < objects.Count; i++)
        {
            XrefObject doc = objects[i];
            if (doc.aozq == 0)
            {
                string s = doc.aozl["/W"];
                s = s.Substring(1, s.Length - 2).Trim();
                while (s.IndexOf("  ") > -1) s = s.Replace("  ", " ");
                string[] _ws = s.Split(' ');

                MemoryStream ms = null;
                if (PdfValueParser.IntParseFast(_ws[1]) < 4)
                {
                    s = doc.aozl["/W"];
                    s = s.Substring(1, s.Length - 2).Trim();
                    while (s.IndexOf("  ") > -1) s = s.Replace("  ", " ");
                    string[] _wp = s.Split(' ');
                    uint[] _WArray = new uint[3] { ReadWidth(_wp, 0), ReadWidth(_wp, 1), ReadWidth(_wp, 2) };
                    // In this branch the parsed middle width is already below 4, so this always
                    // gives 4.
                    _WArray[1] = _WArray[1] < 4 ? 4 : _WArray[1];
                    uint _RWBytes = _WArray[0] + _WArray[1] + _WArray[2];

                    ms = new MemoryStream();
                    foreach (XrefEntry _oo in doc.aozk)
                    {
                        byte[] _t0 = new byte[_WArray[0]], _t1 = new byte[_WArray[1]], _t2 = new byte[_WArray[2]];
                        if (_t0.Length > 0)
                            _t0[0] = _oo.aoze;
                        Array.Reverse(_t0);

                        uint _n = (uint)_oo.aozd;
                        for (int k = 0; k < _t2.Length; k++)
                        {
                            _t2[k] = (byte)(_n & 0xFF);
                            _n >>= 8;
                        }
                        Array.Reverse(_t2);

                        _n = (uint)_oo.aozc;
                        if (_oo.Type != 'c')
                            if (_n > threshold) _n += (uint)shift;

                        for (int k = 0; k < _t1.Length; k++)
                        {
                            _t1[k] = (byte)(_n & 0xFF);
                            _n >>= 8;
                        }
                        Array.Reverse(_t1);

                        ms.Write(_t0, 0, _t0.Length);
                        ms.Write(_t1, 0, _t1.Length);
                        ms.Write(_t2, 0, _t2.Length);
                    }

                    string fl = context.jrb.gct(doc.aozl);
                    int fw = -1;
                    PdfDictionary2 _Flt = null;
                    if (doc.aozl.aows != null)
                    {
                        _Flt = doc.aozl.aows[0];
                        fw = _Flt.aowt;
                    }
                    if (fw >= 10)
                        ms = PdfDocumentContext.jrh(ms.ToArray(), _RWBytes);

                    if (fl == "/FlateDecode")
                    {
                        MemoryStream _ms = new MemoryStream();
                        ZlibCompressor z = new ZlibCompressor(_ms, 5);
                        z.Write(ms.ToArray(), 0, (int)ms.Length);
                        z.koy();
                        ms = _ms;
                    }

                    // Read before Close, as above; pairs are appended in object order, so index i
                    // matches objects[i].
                    int _len = (int)ms.Length;
                    ms.Close();
                    _len -= context.jrb.gcq(doc.aozl);
                    _x.Add(new long[2] { doc.aozm, _len + 20 });
                }
                else
                    _x.Add(new long[2] { doc.aozm, 20 });
            }
            else
                _x.Add(new long[2] { doc.aozm, 10 });
        }

        return _x;
    }
}
