using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using PDFCore.Utils;

namespace PDFCore
{
    internal enum DocumentType
    {
        PDF,
        Image
    }

    /// <summary>
    /// A PDF file opened from a seekable stream: cross-reference tables and streams (rebuilt by a
    /// scan when damaged), object streams, the page tree, and reading of objects, dictionaries and
    /// streams by number or offset. Objects are handed on as text (dictionaries as PDFDictionary)
    /// and raw stream bytes; PDFObjectDecoder applies the filters. Encrypted files (standard
    /// security handler) are opened with the user password, and their streams come back
    /// decrypted. A stream holding a raster image (TIFF, PNG, JPEG...) opens as an image document
    /// with one page per frame.
    /// </summary>
    internal partial class PDFDocument : IDisposable
    {
        public Stream docstream;
        public string filename = string.Empty;
        public DocumentType DocumentType = DocumentType.PDF;
        public List<PDFXref> xrefs = new List<PDFXref>();
        public List<PDFObjectStm> objstmobjects = new List<PDFObjectStm>();
        public List<PDFPage> Pages = new List<PDFPage>();
        public List<PDFObject> PDFImageObjects = new List<PDFObject>();

        /// <summary>
        /// Set when the cross-reference data was unusable and was rebuilt by scanning the file.
        /// </summary>
        public bool BadIndexes = false;

        /// <summary>
        /// Set when PDF/A compliance is checked while parsing; PDFA then tells whether the file
        /// complies, and PDFA_Errors lists why not.
        /// </summary>
        public bool CheckPDFA = false;
        public bool PDFA = true;
        public List<string> PDFA_Errors = new List<string>();

        /// <summary>
        /// /Rotate of the root of the page tree, which pages without their own /Rotate use.
        /// </summary>
        public bool AutoRotate = false;
        public int AutoRotateAngle = 0;

        public delegate void ParsingErrorCallback(string errorMessage, ref bool shouldThrow);
        public ParsingErrorCallback ParsingError;

        private int objectCount = 0;
        private PDFDictionary trailer;
        private Image image;

        public PDFDocument(Stream stream)
            : this(stream, string.Empty)
        {
        }

        public PDFDocument(Stream stream, string password)
        {
            if (stream == null || !stream.CanRead || !stream.CanSeek || stream.Length == 0)
                throw new PDFException("Invalid input stream.");
            docstream = stream;
            docstream.Position = 0;
            if (!IsPDF())
            {
                DocumentType = DocumentType.Image;
                image = Image.FromStream(docstream);
                int frames = image.GetFrameCount(FrameDimension.Page);
                for (int i = 0; i < frames; i++)
                    Pages.Add(new PDFPage(i, this));
                return;
            }
            ReadFooter();
            ReadObjectStreams();
            trailer = GetTrailerEntries();
            if (trailer["/Encrypt"] != null)
                InitEncryption(password);
            ReadPages();
            ReadImageObjects();
        }

        /// <summary>
        /// The trailer entries (/Root, /Info, /Encrypt, /ID...), newest section first.
        /// </summary>
        internal PDFDictionary Trailer
        {
            get { return trailer; }
        }

        /// <summary>
        /// The /Title of the document information dictionary, "" when there is none.
        /// </summary>
        public string Title
        {
            get
            {
                PDFDictionary info = trailer == null ? null : getDictionaryFromString(trailer["/Info"]);
                return info == null ? string.Empty : StringReader(info["/Title"]) ?? string.Empty;
            }
        }

        public int ObjectCount
        {
            get { return objectCount; }
        }

        public bool Encrypted
        {
            get { return encryptionKey != null || (trailer != null && trailer["/Encrypt"] != null); }
        }

        private bool IsPDF()
        {
            byte[] head = new byte[Math.Min(1024, (int)docstream.Length)];
            docstream.Read(head, 0, head.Length);
            docstream.Position = 0;
            return PDFUtils.IndexOf(head, head.Length, "%PDF", 0) > -1;
        }

        #region cross-reference

        /// <summary>
        /// Finds startxref at the end of the file and reads the chain of cross-reference sections;
        /// a missing or broken chain is rebuilt by scanning the file for objects.
        /// </summary>
        private void ReadFooter()
        {
            int offset = -1;
            int tail = (int)Math.Min(2048, docstream.Length);
            docstream.Seek(-tail, SeekOrigin.End);
            byte[] buffer = new byte[tail];
            docstream.Read(buffer, 0, tail);
            string end = Encoding.ASCII.GetString(buffer);
            int index = end.LastIndexOf("startxref", StringComparison.Ordinal);
            if (index > -1)
            {
                string[] tokens = PDFUtils.SplitStringIntoTokens(end.Substring(index + 9));
                if (tokens.Length > 0)
                    PDFUtils.TryIntParseFast(tokens[0], ref offset);
            }
            try
            {
                if (offset > 0 && offset < docstream.Length && !IsInvalidXrefOffset(offset))
                {
                    ReadXref(offset, new List<int>());
                    return;
                }
            }
            catch (Exception)
            {
            }
            RebuildXref();
        }

        private bool IsInvalidXrefOffset(int offset)
        {
            docstream.Seek(offset, SeekOrigin.Begin);
            string line = ReadLine().Trim();
            while (line == "" && docstream.Position < docstream.Length)
                line = ReadLine().Trim();
            if (line.StartsWith("xref", StringComparison.Ordinal))
                return false;
            return line.IndexOf(" obj", StringComparison.Ordinal) < 0 && !line.EndsWith(" obj") && !PDFUtils.TryIntParseFast(line);
        }

        private string ReadLine()
        {
            StringBuilder sb = new StringBuilder();
            int b;
            while ((b = docstream.ReadByte()) != -1)
            {
                if (b == '\n')
                    break;
                if (b == '\r')
                {
                    if (docstream.ReadByte() != '\n')
                        docstream.Seek(-1, SeekOrigin.Current);
                    break;
                }
                sb.Append((char)b);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads the cross-reference table or stream at offset, then the one named by /Prev (and
        /// /XRefStm of hybrid files).
        /// </summary>
        private void ReadXref(int offset, List<int> visited)
        {
            if (visited.Contains(offset))
                return;
            visited.Add(offset);
            PDFXref table = new PDFXref(offset);
            docstream.Seek(offset, SeekOrigin.Begin);
            string line = ReadLine().Trim();
            while (line == "")
                line = ReadLine().Trim();
            if (line.StartsWith("xref", StringComparison.Ordinal))
            {
                table.XReftype = PDFXref.XrefType.Table;
                int objectNumber = 0;
                string rest = line.Substring(4).Trim();
                while (true)
                {
                    string entry = rest.Length > 0 ? rest : ReadLine().Trim();
                    rest = "";
                    if (docstream.Position >= docstream.Length && entry == "")
                        throw new PDFException("Cross-reference table without trailer.");
                    if (entry.StartsWith("trailer", StringComparison.Ordinal))
                    {
                        docstream.Seek(-(entry.Length - 7) - 1, SeekOrigin.Current);
                        break;
                    }
                    string[] parts = PDFUtils.SplitStringIntoTokens(entry);
                    if (parts.Length == 3 && (parts[2] == "n" || parts[2] == "f"))
                    {
                        int entryOffset = 0, generation = 0;
                        PDFUtils.TryIntParseFast(parts[0], ref entryOffset);
                        PDFUtils.TryIntParseFast(parts[1], ref generation);
                        table.AddEntry(objectNumber, new XrefEntry(entryOffset, generation, parts[2][0]));
                        objectNumber++;
                    }
                    else if (parts.Length == 2)
                    {
                        objectNumber = PDFUtils.IntParseFast(parts[0]);
                    }
                    else if (entry != "")
                    {
                        throw new PDFException("Invalid cross-reference entry: " + entry);
                    }
                }
                table.Trailer = new PDFDictionary(ReadBrackets());
                xrefs.Add(table);
                objectCount = Math.Max(objectCount, PDFUtils.IntParseFast(table.Trailer["/Size"]));
                if (table.Trailer["/XRefStm"] != null)
                    ReadXref(PDFUtils.IntParseFast(table.Trailer["/XRefStm"]), visited);
            }
            else
            {
                table.XReftype = PDFXref.XrefType.Stream;
                docstream.Seek(offset, SeekOrigin.Begin);
                PDFObject o = ReadObjectAtOffset(offset);
                if (o.Dictionary == null || !o.Dictionary.IsType("/XRef"))
                    throw new PDFException("No cross-reference stream at " + offset);
                PDFXref streamTable = PDFObjectDecoder.XrefDecode(o, this);
                streamTable.Offset = offset;
                streamTable.ObjNo = o.Id;
                streamTable.XReftype = PDFXref.XrefType.Stream;
                streamTable.Trailer = o.Dictionary;
                table = streamTable;
                xrefs.Add(table);
                objectCount = Math.Max(objectCount, PDFUtils.IntParseFast(table.Trailer["/Size"]));
            }
            int previous = table.Previous;
            if (previous > 0 && previous < docstream.Length)
            {
                if (IsInvalidXrefOffset(previous))
                    throw new PDFException("Invalid /Prev offset.");
                ReadXref(previous, visited);
            }
        }

        /// <summary>
        /// Scans the whole file for "N G obj" headers and makes one table of them; the trailer is
        /// taken from the last "trailer" dictionary, or from the cross-reference streams found, or
        /// is made from the catalog found.
        /// </summary>
        private void RebuildXref()
        {
            xrefs.Clear();
            BadIndexes = true;
            PDFXref table = new PDFXref(-1);
            table.XReftype = PDFXref.XrefType.Table;
            byte[] data = new byte[docstream.Length];
            docstream.Seek(0, SeekOrigin.Begin);
            docstream.Read(data, 0, data.Length);
            string text = Encoding.GetEncoding(28591).GetString(data);
            string root = null;
            List<int> xrefStreams = new List<int>();
            int position = 0;
            while ((position = text.IndexOf("obj", position, StringComparison.Ordinal)) > -1)
            {
                int objEnd = position + 3;
                int p = position - 1;
                while (p >= 0 && (text[p] == ' ' || text[p] == '\r' || text[p] == '\n' || text[p] == '\t')) p--;
                int genEnd = p + 1;
                while (p >= 0 && char.IsDigit(text[p])) p--;
                int genStart = p + 1;
                while (p >= 0 && (text[p] == ' ' || text[p] == '\t')) p--;
                int numEnd = p + 1;
                while (p >= 0 && char.IsDigit(text[p])) p--;
                int numStart = p + 1;
                position = objEnd;
                if (genStart == genEnd || numStart == numEnd || genStart == numEnd || (objEnd < text.Length && char.IsLetter(text[objEnd])))
                    continue;
                int number = int.Parse(text.Substring(numStart, numEnd - numStart), CultureInfo.InvariantCulture);
                int generation = int.Parse(text.Substring(genStart, genEnd - genStart), CultureInfo.InvariantCulture);
                table.AddEntry(number, new XrefEntry(numStart, generation, 'n'));
                objectCount = Math.Max(objectCount, number + 1);
                int dictStart = objEnd;
                while (dictStart < text.Length && char.IsWhiteSpace(text[dictStart])) dictStart++;
                if (dictStart + 1 < text.Length && text[dictStart] == '<' && text[dictStart + 1] == '<')
                {
                    int head = Math.Min(text.Length - dictStart, 400);
                    string start = text.Substring(dictStart, head);
                    if (start.IndexOf("/XRef", StringComparison.Ordinal) > -1)
                        xrefStreams.Add(numStart);
                    if (start.IndexOf("/Catalog", StringComparison.Ordinal) > -1)
                        root = number + " " + generation + " R";
                }
            }
            int trailerIndex = text.LastIndexOf("trailer", StringComparison.Ordinal);
            PDFDictionary trailerDictionary = null;
            if (trailerIndex > -1)
            {
                docstream.Seek(trailerIndex, SeekOrigin.Begin);
                trailerDictionary = new PDFDictionary(ReadBrackets());
            }
            if (trailerDictionary == null || trailerDictionary["/Root"] == null)
            {
                foreach (int offset in xrefStreams)
                {
                    PDFObject o = ReadObjectAtOffset(offset);
                    if (o.Dictionary != null && o.Dictionary["/Root"] != null)
                        trailerDictionary = o.Dictionary;
                }
            }
            if (trailerDictionary == null || trailerDictionary["/Root"] == null)
            {
                trailerDictionary = new PDFDictionary("<<>>");
                if (root != null)
                    trailerDictionary.Add("/Root", root);
            }
            table.Trailer = trailerDictionary;
            if (table.Trailer["/Size"] == null)
                table.Trailer.Add("/Size", objectCount.ToString(CultureInfo.InvariantCulture));
            xrefs.Add(table);
            if (xrefs[0].XRefs.Count == 0)
                throw new DocumentParseException("Damaged PDF document: no objects found.");
        }

        private PDFDictionary GetTrailerEntries()
        {
            PDFDictionary result = new PDFDictionary("<<>>");
            foreach (PDFXref x in xrefs)
                if (x.Trailer != null)
                    foreach (DictionaryEntry e in x.Trailer)
                        if (!result.ContainsKey(e.Key))
                            result.Add(e.Key, e.Value);
            return result;
        }

        /// <summary>
        /// Offset of the object with the given number, -1 when it is in an object stream or
        /// unknown. The newest section that names the object wins.
        /// </summary>
        public int getOffsetFromID(int id)
        {
            foreach (PDFXref x in xrefs)
            {
                int index = x.ObjNumbers.IndexOf(id);
                if (index < 0)
                    continue;
                XrefEntry entry = x.XRefs[index];
                if (entry.Type == 'c' || entry.Type == 'f')
                    return -1;
                return entry.Offset;
            }
            return -1;
        }

        private void ReadObjectStreams()
        {
            HashSet<int> done = new HashSet<int>();
            foreach (PDFXref x in xrefs)
            {
                for (int i = 0; i < x.XRefs.Count; i++)
                {
                    XrefEntry entry = x.XRefs[i];
                    if (entry.Type != 'c' || done.Contains(entry.Offset))
                        continue;
                    done.Add(entry.Offset);
                    LoadObjectStream(entry.Offset);
                }
            }
            if (BadIndexes)
            {
                foreach (PDFXref x in xrefs)
                    for (int i = 0; i < x.XRefs.Count; i++)
                        if (!done.Contains(x.ObjNumbers[i]))
                        {
                            int offset = x.XRefs[i].Offset;
                            docstream.Seek(offset, SeekOrigin.Begin);
                            int number;
                            PDFDictionary d;
                            try
                            {
                                ReadObjectHeader(out number, out d);
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                            if (d != null && d.IsType("/ObjStm"))
                            {
                                done.Add(number);
                                objstmobjects.Add(new PDFObjectStm(offset, number, d, ReadStreamData(offset, d, number), this));
                            }
                        }
            }
        }

        private void LoadObjectStream(int number)
        {
            int offset = getOffsetFromID(number);
            if (offset < 0)
                return;
            docstream.Seek(offset, SeekOrigin.Begin);
            int id;
            PDFDictionary d;
            ReadObjectHeader(out id, out d);
            if (d == null)
                return;
            objstmobjects.Add(new PDFObjectStm(offset, id, d, ReadStreamData(offset, d, id), this));
        }

        #endregion

        #region pages

        private void ReadPages()
        {
            PDFDictionary catalog = getDictionaryFromString(trailer["/Root"]);
            if (catalog == null || catalog["/Pages"] == null)
                throw new DocumentParseException("Damaged PDF document: can not read pages information.");
            int root = PDFUtils.getObjectID(catalog["/Pages"]);
            PDFDictionary pages = getDictionaryFromID(root);
            if (pages["/Rotate"] != null)
            {
                AutoRotateAngle = (int)Math.Round(PDFUtils.FloatParse(getObjectAsStringFromString(pages["/Rotate"])));
                AutoRotate = AutoRotateAngle != 0;
            }
            CollectPages(root, pages, new HashSet<int>());
        }

        private void CollectPages(int id, PDFDictionary node, HashSet<int> visited)
        {
            if (!visited.Add(id))
                return;
            if (node["/Kids"] == null && !node.IsType("/Pages"))
            {
                Pages.Add(new PDFPage(id, this));
                return;
            }
            string kids = getObjectAsStringFromString(node["/Kids"] ?? "[]");
            foreach (object kid in PDFUtils.GetObjectsArray(kids))
                CollectPages((int)kid, getDictionaryFromID((int)kid), visited);
        }

        private void ReadImageObjects()
        {
            HashSet<int> seen = new HashSet<int>();
            foreach (PDFXref x in xrefs)
            {
                for (int i = 0; i < x.XRefs.Count; i++)
                {
                    int id = x.ObjNumbers[i];
                    if (x.XRefs[i].Type != 'n' || !seen.Add(id))
                        continue;
                    try
                    {
                        docstream.Seek(x.XRefs[i].Offset, SeekOrigin.Begin);
                        int number;
                        PDFDictionary d;
                        ReadObjectHeader(out number, out d);
                        if (d != null && d.IsImage)
                            PDFImageObjects.Add(getObjectFromOffset(x.XRefs[i].Offset));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        #endregion

        #region objects

        public PDFObject getObjectFromID(int id)
        {
            int offset = getOffsetFromID(id);
            if (offset < 0)
            {
                string key = id.ToString(CultureInfo.InvariantCulture);
                string text = "";
                foreach (PDFObjectStm stm in objstmobjects)
                {
                    if (stm.offsetIndex != null && stm.Contains(key))
                    {
                        text = stm[key].Trim();
                        break;
                    }
                }
                if (text.StartsWith("["))
                    return new PDFObject(offset, id, new PDFDictionary("<</ObjectAsArray " + text + ">>"), null);
                if (text.StartsWith("<<"))
                    return new PDFObject(offset, id, new PDFDictionary(text), null);
                return new PDFObject(offset, id, null, PDFUtils.StringtoBytes(text));
            }
            return getObjectFromOffset(offset);
        }

        /// <summary>
        /// The object at offset: its dictionary and raw (still filtered) stream bytes, or, for an
        /// object without dictionary, its text as bytes.
        /// </summary>
        public PDFObject getObjectFromOffset(int offset)
        {
            return ReadObjectAtOffset(offset);
        }

        private PDFObject ReadObjectAtOffset(int offset)
        {
            docstream.Seek(offset, SeekOrigin.Begin);
            int id;
            PDFDictionary dict;
            string text = ReadObjectHeader(out id, out dict);
            if (dict == null)
            {
                if (text.TrimStart().StartsWith("["))
                    return new PDFObject(offset, id, new PDFDictionary("<</ObjectAsArray " + text.Trim() + ">>"), null);
                return new PDFObject(offset, id, null, PDFUtils.StringtoBytes(text));
            }
            return new PDFObject(offset, id, dict, ReadStreamData(offset, dict, id));
        }

        /// <summary>
        /// The raw bytes of the stream of the object at offset (decrypted), or null when the
        /// object has no stream.
        /// </summary>
        private byte[] ReadStreamData(int offset, PDFDictionary dict, int id)
        {
            if (!HasStreamKeyword())
                return null;
            int length = findLength(dict);
            docstream.Seek(offset, SeekOrigin.Begin);
            byte[] data = ReadStream(length);
            return DecryptStream(data, id, dict);
        }

        private bool HasStreamKeyword()
        {
            long position = docstream.Position;
            int b;
            do
            {
                b = docstream.ReadByte();
            } while (b == ' ' || b == '\r' || b == '\n' || b == '\t' || b == '\f');
            bool result = b == 's' && docstream.ReadByte() == 't' && docstream.ReadByte() == 'r';
            docstream.Position = position;
            return result;
        }

        public PDFDictionary getDictionaryFromID(int id)
        {
            int offset = getOffsetFromID(id);
            if (offset < 0)
            {
                string key = id.ToString(CultureInfo.InvariantCulture);
                foreach (PDFObjectStm stm in objstmobjects)
                    if (stm.offsetIndex != null && stm.Contains(key))
                        return new PDFDictionary(stm[key]);
                return new PDFDictionary("<<>>");
            }
            docstream.Seek(offset, SeekOrigin.Begin);
            int number;
            PDFDictionary dict;
            string text = ReadObjectHeader(out number, out dict);
            return dict ?? new PDFDictionary("<<>>");
        }

        /// <summary>
        /// An inline dictionary, or the dictionary a reference points to; null for nothing.
        /// </summary>
        public PDFDictionary getDictionaryFromString(string s)
        {
            if (string.IsNullOrEmpty(s))
                return null;
            if (PDFUtils.isDictionary(s))
                return new PDFDictionary(s);
            int id = PDFUtils.getObjectID(s);
            if (id == -1)
                return null;
            return getDictionaryFromID(id);
        }

        /// <summary>
        /// The text of the object with the given number: decoded stream data, the body of a
        /// non-dictionary object, or the array of an array object.
        /// </summary>
        public string getObjectAsString(int id)
        {
            PDFObject o = getObjectFromID(id);
            if (o.Data != null)
                return PDFUtils.BytestoString(o.Dictionary != null ? PDFObjectDecoder.ByteDecoder(o, this) : o.Data);
            if (o.Dictionary != null && o.Dictionary["/ObjectAsArray"] != null)
                return o.Dictionary["/ObjectAsArray"];
            return o.Dictionary != null ? o.Dictionary.ToString() : "";
        }

        /// <summary>
        /// Replaces the references in s to objects that are not dictionaries or streams (numbers,
        /// names, arrays, strings) by their values; references to dictionaries stay.
        /// </summary>
        public string getObjectAsStringFromString(string s)
        {
            return ResolveReferences(s, new List<int>());
        }

        private string ResolveReferences(string s, List<int> visited)
        {
            if (s == null || s.IndexOf('R') < 0)
                return s;
            string[] tokens = PDFUtils.SplitStringIntoTokens(PDFUtils.NormalizeStringBeforeTokenizing(s));
            if (tokens.Length == 3 && tokens[2] == "R")
            {
                int id = -1;
                if (!PDFUtils.isPDFObject(s.Trim(), out id) || visited.Contains(id))
                    return s;
                string body = ReadPlainObjectBody(id);
                if (body == null)
                    return s;
                visited.Add(id);
                string result = ResolveReferences(body.Trim(), visited);
                visited.Remove(id);
                return result;
            }
            if (tokens.Length < 3 || s.IndexOf(" R", StringComparison.Ordinal) < 0 || s.TrimStart().StartsWith("<<"))
                return s;
            StringBuilder sb = new StringBuilder();
            bool changed = false;
            for (int i = 0; i < tokens.Length; i++)
            {
                int number = 0, generation = 0;
                if (i + 2 < tokens.Length && tokens[i + 2] == "R" && PDFUtils.TryIntParseFast(tokens[i], ref number) && PDFUtils.TryIntParseFast(tokens[i + 1], ref generation)
                    && tokens[i].IndexOf('.') < 0 && !visited.Contains(number))
                {
                    string body = ReadPlainObjectBody(number);
                    if (body != null)
                    {
                        visited.Add(number);
                        sb.Append(ResolveReferences(body.Trim(), visited)).Append(' ');
                        visited.Remove(number);
                        i += 2;
                        changed = true;
                        continue;
                    }
                }
                sb.Append(tokens[i]).Append(' ');
            }
            return changed ? sb.ToString().Trim().Replace("[ ", "[").Replace(" ]", "]") : s;
        }

        /// <summary>
        /// The body of a non-dictionary, non-stream object; null for dictionaries and streams.
        /// </summary>
        private string ReadPlainObjectBody(int id)
        {
            int offset = getOffsetFromID(id);
            if (offset < 0)
            {
                string key = id.ToString(CultureInfo.InvariantCulture);
                foreach (PDFObjectStm stm in objstmobjects)
                    if (stm.offsetIndex != null && stm.Contains(key))
                    {
                        string text = stm[key].Trim();
                        return text.StartsWith("<<") ? null : text;
                    }
                return null;
            }
            docstream.Seek(offset, SeekOrigin.Begin);
            int number;
            PDFDictionary dict;
            string body = ReadObjectHeader(out number, out dict);
            return dict != null ? null : DecryptStringsIn(body, number);
        }

        /// <summary>
        /// The object with the given number expanded to its text: a dictionary as its text,
        /// anything else as its value.
        /// </summary>
        public string ExpandObject(int id)
        {
            string body = ReadPlainObjectBody(id);
            if (body != null)
                return body.Trim();
            return getDictionaryFromID(id).ToString();
        }

        /// <summary>
        /// Reads "N G obj" at the current position and then the object: a dictionary is returned
        /// through dictionary (and null as text, the stream position left after it), anything
        /// else as its text up to endobj.
        /// </summary>
        public string ReadObjectHeader(out int objectNumber, out PDFDictionary dictionary)
        {
            StringBuilder text = new StringBuilder();
            while (!text.EndsWith("obj"))
            {
                int b = docstream.ReadByte();
                if (b == -1)
                    throw new PDFException("Invalid cross-reference offset.");
                text.Append((char)b);
                if (text.Length > 64 && text.ToString().Trim().Length > 64)
                    throw new PDFException("Invalid cross-reference offset.");
            }
            string[] header = PDFUtils.SplitStringIntoTokens(text.ToString(0, text.Length - 3));
            objectNumber = header.Length >= 2 ? PDFUtils.IntParseFast(header[header.Length - 2]) : -1;
            text.Length = 0;
            int depth = 0;
            while (!text.EndsWith("endobj"))
            {
                int b = docstream.ReadByte();
                if (b == -1)
                    break;
                char c = (char)b;
                text.Append(c);
                if (c == '(' )
                    depth++;
                else if (c == ')' && depth > 0)
                    depth--;
                else if (c == '<' && depth == 0 && text.ToString().Trim() == "<")
                {
                    int next = docstream.ReadByte();
                    docstream.Seek(-2, SeekOrigin.Current);
                    if (next == '<')
                    {
                        string dictionaryText = ReadBrackets();
                        dictionary = new PDFDictionary(DecryptStringsIn(dictionaryText, objectNumber));
                        if (encryptionKey != null && dictionary.IsType("/XRef"))
                            dictionary = new PDFDictionary(dictionaryText);
                        return null;
                    }
                    docstream.Seek(1, SeekOrigin.Current);
                }
                else if (c == '%' && depth == 0)
                {
                    text.Length--;
                    int v = docstream.ReadByte();
                    while (v != '\n' && v != '\r' && v != -1)
                        v = docstream.ReadByte();
                }
                else if (c == 's' && depth == 0 && text.EndsWith("stream") && !text.EndsWith("endstream"))
                    break;
            }
            dictionary = null;
            string result = text.ToString();
            if (result.EndsWith("endobj"))
                result = result.Substring(0, result.Length - 6);
            return result.Trim();
        }

        /// <summary>
        /// The text of the object at offset (after "obj", up to "endobj").
        /// </summary>
        public string ReadObjectBody(long offset)
        {
            docstream.Seek(offset, SeekOrigin.Begin);
            int number;
            PDFDictionary dict;
            string text = ReadObjectHeader(out number, out dict);
            return dict != null ? dict.ToString() : text;
        }

        /// <summary>
        /// Reads the next "&lt;&lt; ... &gt;&gt;" from the current position and returns its text
        /// (the stream is left after it). Escapes inside literal strings become octal escapes.
        /// </summary>
        public string ReadBrackets()
        {
            StringBuilder text = new StringBuilder();
            int depth = -1;
            bool openPending = false;
            bool closePending = false;
            char current = ' ';
            int parenDepth = 0;
            while (true)
            {
                char previous = current;
                int b = docstream.ReadByte();
                if (b == -1)
                    break;
                current = (char)b;
                if (depth == -1)
                {
                    if (current != '<')
                        continue;
                    depth = 0;
                }
                if (parenDepth > 0)
                {
                    if (previous == '\\')
                    {
                        switch (current)
                        {
                            case ')': text.Append("051"); break;
                            case '(': text.Append("050"); break;
                            case 't': text.Append("011"); break;
                            case 'b': text.Append("010"); break;
                            case 'f': text.Append("014"); break;
                            case 'r': text.Append("015"); break;
                            case 'n': text.Append("012"); break;
                            case '\\': text.Append("134"); current = ' '; break;
                            case '\r':
                                text.Length--;
                                if (docstream.ReadByte() != '\n')
                                    docstream.Seek(-1, SeekOrigin.Current);
                                break;
                            case '\n': text.Length--; break;
                            default: text.Append(current); break;
                        }
                        continue;
                    }
                    if (current == ')')
                        parenDepth--;
                    else if (current == '(')
                        parenDepth++;
                    if (current < ' ' || current > '~')
                        text.Append(string.Format("\\{0:000}", int.Parse(Convert.ToString((int)current, 8), CultureInfo.InvariantCulture)));
                    else
                        text.Append(current);
                    continue;
                }
                if (current == '<')
                {
                    text.Append(current);
                    closePending = false;
                    if (openPending)
                    {
                        depth++;
                        openPending = false;
                    }
                    else
                        openPending = true;
                    continue;
                }
                if (current == '>')
                {
                    text.Append(current);
                    if (openPending)
                        openPending = false;
                    else if (closePending)
                    {
                        depth--;
                        closePending = false;
                        if (depth == 0)
                            break;
                    }
                    else
                        closePending = true;
                    continue;
                }
                closePending = false;
                openPending = false;
                if (current == '(')
                    parenDepth++;
                if (current == '%')
                {
                    int v = docstream.ReadByte();
                    while (v != '\n' && v != '\r' && v != -1)
                        v = docstream.ReadByte();
                    text.Append(' ');
                    continue;
                }
                text.Append(current == '\r' || current == '\n' || current == '\t' ? ' ' : current);
            }
            return text.ToString();
        }

        /// <summary>
        /// From the current position (at or before the object's dictionary): skips the dictionary
        /// and the "stream" keyword and returns length bytes of data. When the length is wrong
        /// (no "endstream" after it), the data up to "endstream" is returned.
        /// </summary>
        public byte[] ReadStream(int length)
        {
            int b;
            while ((b = docstream.ReadByte()) != '<' && b != -1)
            {
            }
            docstream.Seek(-1, SeekOrigin.Current);
            ReadBrackets();
            StringBuilder keyword = new StringBuilder();
            while (!keyword.EndsWith("stream"))
            {
                b = docstream.ReadByte();
                if (b == -1)
                    return new byte[0];
                keyword.Append((char)b);
            }
            b = docstream.ReadByte();
            if (b == '\r')
            {
                if (docstream.ReadByte() != '\n')
                    docstream.Seek(-1, SeekOrigin.Current);
            }
            else if (b != '\n')
                docstream.Seek(-1, SeekOrigin.Current);
            long start = docstream.Position;
            bool lengthOk = length >= 0 && start + length <= docstream.Length;
            if (lengthOk)
            {
                docstream.Position = start + length;
                byte[] after = new byte[Math.Min(32, (int)(docstream.Length - docstream.Position))];
                docstream.Read(after, 0, after.Length);
                lengthOk = Encoding.ASCII.GetString(after).TrimStart().StartsWith("endstream", StringComparison.Ordinal);
            }
            if (!lengthOk)
            {
                if (CheckPDFA)
                {
                    PDFA = false;
                    PDFA_Errors_Add(PDFAErrorMsg.IncorrectValueLengthKey);
                }
                int remaining = (int)(docstream.Length - start);
                byte[] rest = new byte[remaining];
                docstream.Position = start;
                docstream.Read(rest, 0, remaining);
                int end = PDFUtils.IndexOf(rest, remaining, "endstream", 0);
                length = end < 0 ? remaining : end;
                while (length > 0 && (rest[length - 1] == '\n' || rest[length - 1] == '\r'))
                    length--;
            }
            byte[] data = new byte[Math.Max(0, length)];
            docstream.Position = start;
            docstream.Read(data, 0, data.Length);
            return data;
        }

        #endregion

        #region dictionary values

        private int ResolveInt(PDFDictionary d, string key, string shortKey)
        {
            string s = d[key] ?? (shortKey != null ? d[shortKey] : null);
            if (s == null)
                return -1;
            s = getObjectAsStringFromString(s);
            int value = -1;
            PDFUtils.TryIntParseFast(s, ref value);
            return value;
        }

        public int findLength(PDFDictionary d)
        {
            return ResolveInt(d, "/Length", "/L");
        }

        public int findWidth(PDFDictionary d)
        {
            return ResolveInt(d, "/Width", "/W");
        }

        public int findHeight(PDFDictionary d)
        {
            return ResolveInt(d, "/Height", "/H");
        }

        /// <summary>
        /// The /Filter entry (a name or an array of names), references resolved; null if none.
        /// </summary>
        public string findFilter(PDFDictionary d)
        {
            string s = d["/Filter"] ?? d["/F"];
            if (s == null)
                return null;
            return getObjectAsStringFromString(s);
        }

        /// <summary>
        /// The colour space of an image or shading as the decoders want it: "/DeviceGray",
        /// "/DeviceRGB", "/DeviceCMYK" (calibrated and ICC spaces by their components),
        /// "[/Indexed base hival &lt;palette hex&gt;]", or the resolved text of other spaces
        /// (/Separation, /DeviceN, /Lab, /Pattern). "/G" when there is none.
        /// </summary>
        public string findColorSpace(ref PDFObject o)
        {
            string cs = o.Dictionary["/MyAltColorSpace"] ?? o.Dictionary["/ColorSpace"] ?? o.Dictionary["/CS"];
            if (cs == null)
                return "/G";
            return ResolveColorSpace(cs, 0);
        }

        private string ResolveColorSpace(string cs, int level)
        {
            cs = getObjectAsStringFromString(cs.Trim()).Trim();
            int id;
            if (PDFUtils.isPDFObject(cs, out id))
            {
                PDFDictionary d = getDictionaryFromID(id);
                return d.Count > 0 && d["/N"] != null ? PDFUtils.resolveICCColorSpace(d) : cs;
            }
            string inner = PDFUtils.StripSquareBrackets(cs);
            string[] tokens = PDFUtils.SplitStringIntoTokens(PDFUtils.NormalizeStringBeforeTokenizing(inner));
            if (tokens.Length == 0)
                return "/G";
            switch (tokens[0])
            {
                case "/DeviceRGB": case "/RGB": case "/CalRGB": return "/DeviceRGB";
                case "/DeviceGray": case "/G": case "/CalGray": return "/DeviceGray";
                case "/DeviceCMYK": case "/CMYK": case "/CalCMYK": return "/DeviceCMYK";
                case "/ICCBased":
                    return tokens.Length >= 4 ? PDFUtils.resolveICCColorSpace(getDictionaryFromID(PDFUtils.IntParseFast(tokens[1]))) : "/DeviceRGB";
                case "/Indexed":
                case "/I":
                    {
                        if (level > 2)
                            return "/DeviceGray";
                        string rest = inner.Substring(inner.IndexOf(tokens[0], StringComparison.Ordinal) + tokens[0].Length).Trim();
                        string baseSpace;
                        string afterBase;
                        if (rest.StartsWith("["))
                        {
                            int close = rest.IndexOf(']');
                            baseSpace = rest.Substring(0, close + 1);
                            afterBase = rest.Substring(close + 1).Trim();
                        }
                        else
                        {
                            string[] t = PDFUtils.SplitStringIntoTokens(rest);
                            if (t.Length > 2 && t[2] == "R")
                            {
                                baseSpace = t[0] + " " + t[1] + " R";
                                afterBase = rest.Substring(rest.IndexOf('R') + 1).Trim();
                            }
                            else
                            {
                                baseSpace = t[0];
                                afterBase = rest.Substring(t[0].Length).Trim();
                            }
                        }
                        string resolvedBase = ResolveColorSpace(baseSpace, level + 1);
                        if (!resolvedBase.StartsWith("/Device"))
                            resolvedBase = "/DeviceRGB";
                        int components = resolvedBase == "/DeviceCMYK" ? 4 : resolvedBase == "/DeviceRGB" ? 3 : 1;
                        int digits = 0;
                        while (digits < afterBase.Length && char.IsDigit(afterBase[digits]))
                            digits++;
                        int hival = PDFUtils.IntParseFast(afterBase);
                        string lookup = afterBase.Substring(digits).Trim();
                        byte[] palette = ReadLookup(lookup);
                        byte[] exact = new byte[(hival + 1) * components];
                        Array.Copy(palette, exact, Math.Min(palette.Length, exact.Length));
                        return "[/Indexed " + resolvedBase + " " + hival + " <" + BitConverter.ToString(exact).Replace("-", "") + ">]";
                    }
                default:
                    return cs;
            }
        }

        private byte[] ReadLookup(string lookup)
        {
            int id;
            if (PDFUtils.isPDFObject(lookup, out id))
            {
                PDFObject o = getObjectFromID(id);
                if (o.Dictionary != null)
                    return PDFObjectDecoder.ByteDecoder(o, this) ?? new byte[0];
                lookup = PDFUtils.BytestoString(o.Data).Trim();
            }
            if (lookup.StartsWith("<"))
                return PDFUtils.HexToBytes(PDFUtils.StripAngleBrackets(lookup));
            if (lookup.StartsWith("("))
                return PDFUtils.StringtoBytes(UnescapeLiteral(lookup.Substring(1, lookup.LastIndexOf(')') - 1)));
            return new byte[0];
        }

        /// <summary>
        /// The bytes of a literal string body: escapes (including the octal ones the readers
        /// write) are resolved.
        /// </summary>
        internal static string UnescapeLiteral(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c != '\\' || i + 1 >= s.Length)
                {
                    sb.Append(c);
                    continue;
                }
                c = s[++i];
                if (c >= '0' && c <= '7')
                {
                    int value = 0, n = 0;
                    while (n < 3 && i < s.Length && s[i] >= '0' && s[i] <= '7')
                    {
                        value = value * 8 + (s[i] - '0');
                        i++;
                        n++;
                    }
                    i--;
                    sb.Append((char)(value & 0xFF));
                    continue;
                }
                switch (c)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case '\r': if (i + 1 < s.Length && s[i + 1] == '\n') i++; break;
                    case '\n': break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// A text string value as text: a literal or hex string is decoded (UTF-16 with a byte
        /// order mark, else PDFDocEncoding read as Latin-1); a reference is followed; null stays null.
        /// </summary>
        public string StringReader(string s)
        {
            if (s == null)
                return null;
            s = getObjectAsStringFromString(s).Trim();
            byte[] bytes;
            if (s.StartsWith("(") && s.EndsWith(")"))
                bytes = PDFUtils.StringtoBytes(UnescapeLiteral(s.Substring(1, s.Length - 2)));
            else if (s.StartsWith("<") && !s.StartsWith("<<") && s.EndsWith(">"))
                bytes = PDFUtils.HexToBytes(s.Substring(1, s.Length - 2));
            else
                return s;
            if (bytes.Length >= 2 && bytes[0] == 0xFE && bytes[1] == 0xFF)
                return Encoding.BigEndianUnicode.GetString(bytes, 2, bytes.Length - 2);
            if (bytes.Length >= 3 && bytes[0] == 0xEF && bytes[1] == 0xBB && bytes[2] == 0xBF)
                return Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3);
            return PDFUtils.BytestoString(bytes);
        }

        #endregion

        #region PDF/A, errors, image documents

        public void PDFA_Errors_Add(string error)
        {
            if (!PDFA_Errors.Contains(error))
                PDFA_Errors.Add(error);
        }

        /// <summary>
        /// Reports a parsing error to the ParsingError handler, which may clear shouldThrow to
        /// go on.
        /// </summary>
        public void OnParsingError(string errorMessage, ref bool shouldThrow)
        {
            if (ParsingError != null)
                ParsingError(errorMessage, ref shouldThrow);
        }

        public void ChangeFilename(string newFileName)
        {
            filename = newFileName;
        }

        /// <summary>
        /// Frame pageNumber (0-based) of an image document.
        /// </summary>
        public Bitmap GetImagePage(int pageNumber)
        {
            image.SelectActiveFrame(FrameDimension.Page, pageNumber);
            return new Bitmap(image);
        }

        public Size GetImageDimensions(out float horizontalResolution, out float verticalResolution)
        {
            horizontalResolution = image.HorizontalResolution > 0 ? image.HorizontalResolution : 72;
            verticalResolution = image.VerticalResolution > 0 ? image.VerticalResolution : 72;
            return image.Size;
        }

        public void Dispose()
        {
            if (image != null)
                image.Dispose();
            image = null;
        }

        #endregion
    }
}
