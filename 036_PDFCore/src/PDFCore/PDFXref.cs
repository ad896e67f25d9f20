/*
 * Holds one cross-reference section: entries in a list, a parallel list of their object numbers,
 * an index from ObjID to list position, and the trailer dictionary. AddEntry keeps the two lists
 * aligned and replaces the entry in place when the same ObjID arrives again. GetXrefStream turns
 * the entries into binary xref-stream rows and adds /W, /Index and /Length (and sometimes
 * /DecodeParms) to the trailer. It returns the Flate-compressed rows, choosing the predictor
 * variant when it is smaller. Trailer must be set and at least one entry added before that call,
 * since it reads _objNumbers[0].
 */
using System;
using System.Collections.Generic;
using System.IO;
using PDFCore.CompressionCodecs.Zlib;
using PDFCore.Imaging;
using PDFCore.Utils;

namespace PDFCore
{
    class PDFXref
    {
        /// <summary>
        /// Maps each ObjID to its position in both XRefs and ObjNumbers.
        /// </summary>
        public Dictionary<ObjID, int> ObjID
        {
            get { return _objID; }
        }

        public List<int> ObjNumbers
        {
            get { return _objNumbers; }
            set { _objNumbers = value; }
        }

        public List<XrefEntry> XRefs
        {
            get { return _xrefs; }
            set { _xrefs = value; }
        }

        public PDFDictionary Trailer
        {
            get { return _trailer; }
            set { _trailer = value; }
        }

        public int Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        public int ObjNo
        {
            get { return _objNo; }
            set { _objNo = value; }
        }

        /// <summary>
        /// Reads /Prev, falling back to /Previous, and caches the parsed value. Because -1 is both
        /// the cache sentinel and the "none" result, a missing entry is looked up again on every
        /// call. int.Parse throws on non-numeric text.
        /// </summary>
        public int Previous
        {
            get
            {
                if (_cachedPrevious != -1)
                    return _cachedPrevious;

                String prev = _trailer["/Prev"];
                if (prev == null)
                {
                    prev = _trailer["/Previous"];
                }

                if (prev == null)
                {
                    return -1;
                }

                _cachedPrevious = int.Parse(prev);
                return _cachedPrevious;
            }
        }

        public void AddEntry(int objNo, XrefEntry entry)
        {
            // ObjNo is set first because the entry's ObjID is derived from it.
            entry.ObjNo = objNo;
            ObjID id = entry.ObjID;
            // Adding object 7 generation 0 twice overwrites its slot, keeping its first position
            // in both lists.
            if (_objID.ContainsKey(id))
            {
                int index = _objID[id];
                _xrefs[index] = entry;
                _objNumbers[index] = objNo;
            }
            else
            {
                _objID.Add(entry.ObjID, _xrefs.Count);
                _xrefs.Add(entry);
                _objNumbers.Add(objNo);
            }
        }

        private int _cachedPrevious = -1;
        public enum XrefType
        {
            Stream,
            Table
        }
        public PDFXref(int off)
        {
            Offset = off;
            _objID = new Dictionary<ObjID, int>();
            _xrefs = new List<XrefEntry>();
            _objNumbers = new List<int>();
        }

        public String Startxref
        {
            get { return _startxref; }
            set { _startxref = value; }
        }

        public XrefType XReftype
        {
            get { return _xreftype; }
            set { _xreftype = value; }
        }

        public MemoryStream GetXrefStream()
        {
            // Field widths: the type takes 1 byte, and the other two take the bytes needed for
            // their largest value. A max offset of 70000 gives ceil(log2(70001)/8) = ceil(2.1) =
            // 3, while a max generation of 0 gives 0 bytes.
            byte[] W = new byte[3];
            W[0] = 1;
            int maxObjId = 0;
            int maxGenId = 0;
            for (int i = 0; i < _xrefs.Count; i++)
            {
                XrefEntry entry = _xrefs[i];
                if (entry.Offset > maxObjId)
                    maxObjId = entry.Offset;
                if (entry.GenNo > maxGenId)
                    maxGenId = entry.GenNo;
            }
            W[1] = (byte)Math.Ceiling(Math.Log(maxObjId + 1, 2) / 8);
            W[2] = (byte)Math.Ceiling(Math.Log(maxGenId + 1, 2) / 8);

            // Row width in bytes, for example [1 3 0] gives 4; it is also the predictor's column
            // count.
            byte predictorColumn = (byte)(W[0] + W[1] + W[2]);

            MemoryStream streamData = new MemoryStream();
            // The Index is built as start/count pairs over runs of consecutive object numbers.
            // Numbers 0,1,2,7,8 produce "0 3 7 2".
            int lastObjNumber = _objNumbers[0];
            int noOfEntries = 1;
            string IndexEntries = lastObjNumber.ToString();

            //write xrefs
            for (int i = 0; i < _xrefs.Count; i++)
            {
                XrefEntry entry = _xrefs[i];

                int objn = _objNumbers[i];

                if (i > 0)
                {
                    if (objn - lastObjNumber != 1)
                    {
                        IndexEntries += " " + noOfEntries + " " + objn;
                        lastObjNumber = objn;
                        noOfEntries = 1;
                    }
                    else
                    {
                        noOfEntries++;
                        lastObjNumber = objn;
                    }
                }

		byte[] fields = new byte[W[0]];
		byte[] offset = new byte[W[1]];
		byte[] gennum = new byte[W[2]];


                   // TypeN maps 'f' to 0, 'c' to 2 and anything else to 1.
                   fields[0] = entry.TypeN;

                // Values are written least significant byte first and then reversed into
                // big-endian order; offset 0x012345 in 3 bytes becomes 01 23 45. Bytes beyond the
                // field width are dropped.
                uint gennumtemp = (uint)entry.GenNo;
                for (int j = 0; j < gennum.Length; j++)
                {
                    gennum[j] = (byte)(gennumtemp & 0xFF);
                    gennumtemp >>= 8;
                }

                Array.Reverse(gennum);
                

                uint cross = (uint)entry.Offset;
                for (int j = 0; j < offset.Length; j++)
                {
                    offset[j] = (byte)(cross & 0xFF);
                    cross >>= 8;
                }

                Array.Reverse(offset);

                streamData.Write(fields, 0, fields.Length);
                streamData.Write(offset, 0, offset.Length);
                streamData.Write(gennum, 0, gennum.Length);
            }
            IndexEntries += " " + noOfEntries;


            _trailer.Add("/W", "[" + W[0] + " " + W[1] + " " + W[2] + "]");
            if (IndexEntries.IndexOf(' ') > 0)
            {
                _trailer.Add("/Index", "[" + IndexEntries + "]");
            }
            //apply predictor

            MemoryStream indexDataPredictor = PDFObjectWriter.predictorIt(streamData.ToArray(), predictorColumn);

            //apply Flate

            MemoryStream zippedIndexDataPredictor = new MemoryStream();
            // Compresses the predictor-filtered rows at level 6; Finish completes the deflate data
            // in the memory stream.
            ZDeflaterOutputStream zlibZip = new ZDeflaterOutputStream(zippedIndexDataPredictor, 6);
            zlibZip.Write(indexDataPredictor.ToArray(), 0, (int)indexDataPredictor.Length);


            zlibZip.Finish();

            indexDataPredictor = zippedIndexDataPredictor;

            //no predictor

            MemoryStream zippedIndexData = new MemoryStream();
            // A second compression without the predictor, kept for size comparison.
            zlibZip = new ZDeflaterOutputStream(zippedIndexData, 6);
            zlibZip.Write(streamData.ToArray(), 0, (int)streamData.Length);
            zlibZip.Finish();

            streamData = zippedIndexData;

            // The predictor version is chosen only when strictly smaller. /DecodeParms with
            // Predictor 12 and Columns equal to the row width lets readers reverse it.
            if (indexDataPredictor.Length < streamData.Length)
            {
                _trailer.Add("/DecodeParms", "<</Columns " + predictorColumn + "/Predictor 12>>");

                streamData = indexDataPredictor;

            }
            // /Length is the compressed size actually returned.
            _trailer.Add("/Length", streamData.Length.ToString());
            return streamData;
        }

        private Dictionary<ObjID, int> _objID;
        private List<int> _objNumbers;
        private List<XrefEntry> _xrefs;
        private PDFDictionary _trailer;
        private int _offset;
        private int _objNo;
        private String _startxref;
        private XrefType _xreftype;
    }

    /// <summary>
    /// Value key pairing an object number with a generation; equality compares both parts.
    /// </summary>
    internal struct ObjID
    {
        public readonly int ObjNo;
        public readonly int GenNo;

        public ObjID(int obj, int gen)
        {
            ObjNo = obj;
            GenNo = gen;
        }

        public override int GetHashCode()
        {
            return ObjNo << 5 ^ (GenNo);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ObjID))
                return false;
            ObjID other = (ObjID)obj;
            return ObjNo == other.ObjNo && GenNo == other.GenNo;
        }
    }

   


    class XrefEntry
    {
        public int Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        public int GenNo
        {
            get { return _genNo; }
            set { _genNo = value; }
        }

        public char Type
        {
            get { return _type; }
            set
            {
                _type = value;
            }
        }

        /// <summary>
        /// Numeric type for xref-stream rows; unknown characters count as in-use (1).
        /// </summary>
        public byte TypeN
        {
            get
            {
                switch (_type)
                {
                    case 'f':
                        return 0;
                    case 'c':
                        return 2;
                    case 'n':
                    default:
                        return 1;
                }
            }
        }

        public int ObjNo
        {
            get { return _objNo; }
            set { _objNo = value; }
        }

        public XrefEntry(int offset, int gen, char type)
        {
            Offset = offset;
            GenNo = gen;
            // In-use entries with a generation above 65535 are stored as free ('f').
            if (gen > 65535 && type=='n')
            {
                Type = 'f';
            }
            else
            {
                Type = type;
            }
        }

        public XrefEntry(XrefEntry entry)
        {
            ObjNo = entry.ObjNo;
            Offset = entry.Offset;
            GenNo = entry.GenNo;
            Type = entry.Type;
        }

        /// <summary>
        /// Compressed ('c') entries always key with generation 0. An entry whose ObjNo is still -1
        /// keys as (-1,-1).
        /// </summary>
        public ObjID ObjID
        {
            get
            {
                if (_objNo > -1)
                {
                    if (_type == 'c')
                        return new ObjID(ObjNo, 0);
                    else
                        return new ObjID(ObjNo, GenNo);
                }
                else
                    return new ObjID(-1, -1);
            }
        }

        public override int GetHashCode()
        {
            return Offset << 5 ^ ObjNo ^ GenNo;
        }

        /// <summary>
        /// Equality looks only at offset and generation, not at the object number or type.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is XrefEntry))
                return false;
            XrefEntry other = (XrefEntry)obj;
            return Offset == other.Offset && GenNo == other.GenNo;
        }

        public override string ToString()
        {
            return _objNo.ToString() + " " + Offset.ToString();
        }

        /// <summary>
        /// -1 means no object number has been assigned yet; AddEntry sets it.
        /// </summary>
        private int _objNo = -1;
        private int _offset;
        private int _genNo;
        private char _type;
    }
}
