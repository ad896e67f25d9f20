/// <summary>
/// Writes a copy of a PDF from the document's input stream to OutputStream in which chosen objects
/// are swapped for new stream objects, and corrects the byte offsets that the swap moves.
/// WriteRevision swaps every non-excluded image for a 5 by 5 white Flate image. WriteReplacedStream
/// swaps one object for a given stream object, and WritePlaceholderStream swaps one object for a
/// one-byte stream. Each method first measures the old object's span in the input. Unless the xref
/// was rebuilt, it then copies the input in offset order, rewriting each cross-reference table or
/// stream and its trailer numbers through the shared offsetShifts table.
/// </summary>
internal class PdfDocumentContext : System.IDisposable
{
    /// <summary>
    /// Destination for every byte these methods produce; it is only written front to back with
    /// Write and WriteByte, never read or sought.
    /// </summary>
    public System.IO.Stream OutputStream;

    /// <summary>
    /// Source document; the methods read, seek and parse through its InputStream, so after a call
    /// that stream sits wherever the copy stopped.
    /// </summary>
    public PdfDocument3 Document;

    /// <summary>
    /// Pairs of [position, bytes] built by XrefStreamBuilder before the copy starts. A value is
    /// moved by the sum of element 1 over all pairs whose element 0 lies below it. The pair at a
    /// section's index in xrefs also sets the width of the fill written after that section.
    /// </summary>
    private System.Collections.Generic.List<long[]> offsetShifts;

    /// <summary>
    /// Optional callback fired roughly once per ten items while writing; null turns it off, and
    /// Dispose sets it back to null.
    /// </summary>
    public PdfDocumentContext.ProgressHandler Progress = null;

    /// <summary>
    /// Orders replacement records by element 0, their start offset in the input, so sorting puts
    /// them in file order for the front-to-back copy.
    /// </summary>
    private class XrefOffsetComparer : System.Collections.Generic.IComparer<long[]>
    {
        public int Compare(long[] x, long[] y)
        {
            // Returns only the sign of the long difference, because casting a large long gap
            // straight to int could wrap and give the wrong sign.
            var difference = x[0] - y[0];
            if (difference > 0L)
            {
                return 1;
            }
            if (difference < 0L)
            {
                return -1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Signature of the Progress callback; it takes no arguments, so a handler only learns that
    /// more work has been done, not how much.
    /// </summary>
    public delegate void ProgressHandler();

    /// <summary>
    /// Only stores the two references; nothing is read or written until a Write method runs, and
    /// offsetShifts stays null until one of those methods builds it.
    /// </summary>
    public PdfDocumentContext(PdfDocument3 document, System.IO.Stream outputStream)
    {
        this.Document = document;
        this.OutputStream = outputStream;
    }

    /// <summary>
    /// Only detaches the Progress handler; neither the input nor the output stream is closed here,
    /// so the caller still owns both.
    /// </summary>
    public void Dispose()
    {
        this.Progress = null;
    }

    /// <summary>
    /// Tests whether the bytes just before the stream's current position spell text, and leaves the
    /// position where it was on every path. Callers read forward one byte at a time and call this
    /// after each byte, which stops a copy right after a keyword. Example: a stream holding
    /// 'abcstream' at position 9, checked for 'stream', compares bytes 3 to 8 and returns true.
    /// </summary>
    private bool IsPrecededBy(ref System.IO.MemoryStream stream, string text)
    {
        // Too few bytes lie behind the position to hold the text, so there can be no match; this
        // also keeps the backward seek from going before offset 0.
        if (stream.Position < (long)text.Length)
        {
            return false;
        }
        // Saved so both exits can restore it; the caller relies on the position being unchanged to
        // keep advancing one byte per call.
        int position = (int)stream.Position;
        // Converted once so the comparison works on bytes, the same units the stream holds.
        byte[] bytes = PdfValueParser.GetBytes(text);
        // Moves back by the text's byte length so the loop below reads exactly the bytes that end
        // at the saved position.
        stream.Seek((long)(-1 * bytes.Length), System.IO.SeekOrigin.Current);
        for (int i = 0; i < bytes.Length; i++)
        {
            if (bytes[i] != stream.ReadByte())
            {
                // On the first mismatch the saved position is restored before returning, so a
                // failed test has no side effect on the stream.
                stream.Seek((long)position, System.IO.SeekOrigin.Begin);
                return false;
            }
        }
        stream.Seek((long)position, System.IO.SeekOrigin.Begin);
        return true;
    }

    /// <summary>
    /// Wraps ReadByte so running out of input raises EndOfStreamException instead of returning -1.
    /// The keyword searches below feed this result into a buffer until a match is found, so a plain
    /// -1 cast to a byte would keep them adding 255 without end.
    /// </summary>
    private static byte ReadRequiredByte(System.IO.Stream stream)
    {
        int value = stream.ReadByte();
        if (value < 0)
        {
            throw new System.IO.EndOfStreamException();
        }
        return (byte)value;
    }

    /// <summary>
    /// Reads one line from the input and keeps its terminator. Bytes go into a new buffer up to and
    /// including the first CR or LF. If the next byte is LF it is kept too, so CR LF counts as one
    /// terminator; otherwise the input steps back one byte. Example: 'abc\r\nxyz' gives 'abc\r\n'
    /// and leaves the input on 'x', while 'abc\rxyz' gives 'abc\r'. The xref table rewrite relies
    /// on the kept terminator to write each line back unchanged.
    /// </summary>
    private System.IO.MemoryStream ReadLine()
    {
        System.IO.MemoryStream result = new System.IO.MemoryStream();
        byte b = ReadRequiredByte(this.Document.InputStream);
        // 13 is CR and 10 is LF; a line that never meets either before the end of input ends in
        // EndOfStreamException.
        while (b != 13 && b != 10)
        {
            result.WriteByte(b);
            b = ReadRequiredByte(this.Document.InputStream);
        }
        // The terminator itself is stored, so callers get the line exactly as it appeared in the
        // file.
        result.WriteByte(b);
        // Peeks at the following byte: an LF directly after the terminator belongs to this line,
        // and anything else is handed back for the next read.
        if (this.Document.InputStream.ReadByte() == 10)
        {
            result.WriteByte(10);
        }
        else
        {
            this.Document.InputStream.Seek(-1L, System.IO.SeekOrigin.Current);
        }
        return result;
    }

    /// <summary>
    /// Encodes data with the PNG Up predictor. Each row of rowLength bytes is written after a tag
    /// byte 2, as its bytewise difference from the previous raw row. The first row goes out
    /// unchanged, which is its difference from an all-zero row. Example with rowLength 3 and data 1
    /// 2 3 4 6 8: the output is 2 1 2 3 2 3 4 5. data must hold at least one row and a whole number
    /// of rows, because Array.Copy throws on a short row.
    /// </summary>
    public static System.IO.MemoryStream ApplyUpPredictor(byte[] data, uint rowLength)
    {
        System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
        // previousRow always holds the raw, unencoded bytes of the row just handled, which the
        // next difference needs.
        byte[] previousRow = new byte[rowLength];
        byte[] row = new byte[rowLength];
        // The first row seeds previousRow; data shorter than rowLength makes this copy throw.
        System.Array.Copy(data, 0, previousRow, 0, (int)rowLength);
        // Tag byte 2 selects the Up filter for the row that follows it in a PNG-predicted stream.
        memoryStream.WriteByte(2);
        memoryStream.Write(previousRow, 0, (int)rowLength);
        // Walks the remaining rows one rowLength step at a time until the offset reaches the data
        // length.
        for (uint offset = rowLength; offset < (uint)data.Length; offset += rowLength)
        {
            System.Array.Clear(row, 0, (int)rowLength);
            // Takes the next raw row; a final partial row makes Array.Copy throw, and the xref
            // code calling this always passes whole fixed-width entries.
            System.Array.Copy(data, (int)offset, row, 0, (int)rowLength);
            for (int j = 0; j < rowLength; j++)
            {
                // Byte subtraction wraps modulo 256, so 1 minus 4 gives 253, which is the value
                // the Up filter stores for that byte.
                row[j] -= previousRow[j];
            }
            for (int k = 0; k < rowLength; k++)
            {
                // Adding the difference back onto the old row gives the current raw row, for
                // example 1 plus 3 gives 4, so previousRow becomes this row without a second copy.
                previousRow[k] += row[k];
            }
            memoryStream.WriteByte(2);
            memoryStream.Write(row, 0, (int)rowLength);
        }
        // Returned with its position at the end; callers take its bytes with ToArray, which
        // ignores the position.
        return memoryStream;
    }

    /// <summary>
    /// Writes the whole document with every image not flagged in excluded replaced by a 5 by 5
    /// white Flate image. A first pass measures each target object's start and end in the input and
    /// the size change its placeholder causes. A second pass copies the input in order, writes
    /// placeholders in place of the measured spans and, unless the xref was rebuilt, rewrites every
    /// xref section so its offsets follow the moved bytes. excluded is read at the same index as
    /// images, so it must be at least as long.
    /// </summary>
    public void WriteRevision(System.Collections.Generic.List<PdfDictionary3> images, bool[] excluded)
    {
        // Closing bytes written after every placeholder's data; its 17 characters are counted in
        // newLength, so changing it alters every measured size change.
        string streamEnd = "\nendstream\nendobj";
        // One 5 by 5 bitmap is the source for every placeholder built in this method.
        System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(5, 5);
        // Each record is [start, end, object number, size change] for one replaced object; the
        // list is sorted by start before anything is written.
        System.Collections.Generic.List<long[]> replacements = new System.Collections.Generic.List<long[]>();
        // Maps object number to image so the copy pass can rebuild the same placeholder; two
        // images sharing an object number make Add throw ArgumentException.
        System.Collections.Generic.Dictionary<long, PdfDictionary3> imagesByNumber = new System.Collections.Generic.Dictionary<long, PdfDictionary3>();
        // Counts only the images actually processed, so excluded ones never trigger Progress.
        int count = 0;
        for (int i = 0; i < images.Count; i++)
        {
            if (!excluded[i])
            {
                // The post-increment tests the old count, so Progress fires at the 1st, 11th, 21st
                // included image and so on.
                if (count++ % 10 == 0 && this.Progress != null)
                {
                    this.Progress();
                }
                PdfDictionary3 image = images[i];
                // Object start in the input; the replaced span begins here and runs to just past
                // endobj.
                long start = image.Offset;
                XObjectImage placeholder = new XObjectImage(bitmap, XObjectImage.ImageFilter.Flate)
                {
                    ScaleToFit = false,
                    BackColor = System.Drawing.Color.White,
                    KeepAspectRatio = false
                };
                // Builds the placeholder object for this image. The same call is repeated in the
                // copy pass, and the recorded size change is right only if both calls give the
                // same dictionary text and data length.
                PdfDictionary3 imageObject = placeholder.ToImageObjectSized(image, this.Document, 5, 5);
                // The generation is written as 0 for every placeholder, whatever the original
                // object's header said.
                string header = image.ObjectNumber.ToString() + " 0 obj\n" + imageObject.Dictionary.ToString() + "\nstream\n";
                // Bytes the placeholder will take in the output: header, data and closing text.
                // Example: a 60-byte header, 90 bytes of data and the 17-byte streamEnd give 167.
                int newLength = header.Length + imageObject.Data.Length + streamEnd.Length;
                // Declared stream length from the original dictionary, used to jump over the data
                // instead of scanning binary bytes for keywords.
                int streamLength = this.Document.GetStreamLength(image.Dictionary);
                // Starts at the object's first byte so the scans below find this object's own
                // dictionary and keywords.
                this.Document.InputStream.Seek(start, System.IO.SeekOrigin.Begin);
                // Skips the object header up to the first '<', the dictionary opener;
                // Convert.ToChar throws on the -1 that ReadByte returns at end of input, so a
                // missing '<' fails instead of looping.
                for (char c = '\0'; c != '<'; c = System.Convert.ToChar(this.Document.InputStream.ReadByte()))
                {
                }
                // Steps back onto the '<' so ParseDictionary starts at the dictionary itself.
                this.Document.InputStream.Seek(-1L, System.IO.SeekOrigin.Current);
                // Called before the keyword scan, so that scan begins wherever dictionary parsing
                // leaves the input.
                this.Document.ParseDictionary();
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                // Reads up to the stream keyword; the next loop then reads through the following
                // LF, so the input sits on the first data byte when the keyword line ends in LF or
                // CR LF.
                while (!PdfValueParser.EndsWith(ref memoryStream, "stream"))
                {
                    memoryStream.WriteByte(ReadRequiredByte(this.Document.InputStream));
                }
                // Only LF ends this scan, so a keyword line ending in a lone CR keeps reading into
                // the data.
                while (!PdfValueParser.EndsWith(ref memoryStream, "\n"))
                {
                    memoryStream.WriteByte(ReadRequiredByte(this.Document.InputStream));
                }
                // Jumps over the data by its declared length; the endobj search then starts at the
                // endstream text right after it.
                this.Document.InputStream.Seek((long)streamLength, System.IO.SeekOrigin.Current);
                // A fresh buffer, so the endobj search cannot match text collected from the header
                // part.
                memoryStream = new System.IO.MemoryStream();
                while (!PdfValueParser.EndsWith(ref memoryStream, "endobj"))
                {
                    memoryStream.WriteByte(ReadRequiredByte(this.Document.InputStream));
                }
                // end is the position just past endobj, so the span from start to end covers the
                // whole old object.
                long end = (int)this.Document.InputStream.Position;
                memoryStream.Close();
                // Positive when the placeholder is larger than the old object. Example: an old
                // object from 1000 to 41000, 40000 bytes, and a newLength of 167 give -39833.
                long sizeDelta = (long)newLength - (end - start);
                // Records the span and size change so the copy pass can skip the span and every
                // later offset can be moved.
                replacements.Add(new long[]
                {
                    start,
                    end,
                    image.ObjectNumber,
                    sizeDelta
                });
                // Stored under the object number so the copy pass can rebuild the placeholder from
                // the record alone.
                imagesByNumber.Add((long)image.ObjectNumber, image);
            }
        }
        // Sorting by start lets both copy paths walk the input once from front to back; the spans
        // must not overlap, since each copy runs forward up to the next start.
        replacements.Sort(new PdfDocumentContext.XrefOffsetComparer());
        // With a rebuilt xref, or with nothing to replace, only object bytes are swapped and no
        // offset anywhere is touched; an empty list makes this path copy the input unchanged.
        if (this.Document.XrefRebuilt || replacements.Count < 1)
        {
            var position = 0;
            this.Document.InputStream.Seek(0L, System.IO.SeekOrigin.Begin);
            // One record per pass: copy the gap before the span, skip the span, write the
            // placeholder.
            while (position < replacements.Count)
            {
                // Ticks on the 1st, 11th, 21st replacement written here.
                if (position % 10 == 0 && this.Progress != null)
                {
                    this.Progress();
                }
                long[] entry = replacements[position];
                long copyEnd = entry[0];
                long resumeAt = entry[1];
                // Byte-by-byte copy of everything between the previous span's end, or the file
                // start, and this span's start.
                while (this.Document.InputStream.Position != copyEnd)
                {
                    this.OutputStream.WriteByte((byte)this.Document.InputStream.ReadByte());
                }
                // Skips the old object by jumping to its measured end.
                this.Document.InputStream.Seek(resumeAt, System.IO.SeekOrigin.Begin);
                // entry[2] holds the object number as a long, matching the dictionary's long key.
                PdfDictionary3 image = imagesByNumber[entry[2]];
                XObjectImage placeholder = new XObjectImage(bitmap, XObjectImage.ImageFilter.Flate)
                {
                    ScaleToFit = false,
                    BackColor = System.Drawing.Color.White,
                    KeepAspectRatio = false
                };
                PdfDictionary3 imageObject = placeholder.ToImageObjectSized(image, this.Document, 5, 5);
                string header = image.ObjectNumber.ToString() + " 0 obj\n" + imageObject.Dictionary.ToString() + "\nstream\n";
                // Writes GetBytes(header) with header.Length as the count, so the header text must
                // encode one byte per character for the written size to match newLength.
                this.OutputStream.Write(PdfValueParser.GetBytes(header), 0, header.Length);
                this.OutputStream.Write(imageObject.Data, 0, imageObject.Data.Length);
                this.OutputStream.Write(PdfValueParser.GetBytes(streamEnd), 0, streamEnd.Length);
                position++;
            }
            // Copies whatever follows the last span through the end of the input.
            while (this.Document.InputStream.Position != this.Document.InputStream.Length)
            {
                this.OutputStream.WriteByte((byte)this.Document.InputStream.ReadByte());
            }
            return;
        }
        // xrefs will hold every xref section, plus the cross-reference stream named by any
        // trailer's /XRefStm, ordered by ascending file offset.
        var xrefs = new System.Collections.Generic.List<XrefObject>();
        // Each section is placed by insertion rather than sorted afterwards, so the list stays
        // ordered as it grows.
        foreach (XrefObject current in this.Document.XrefSections)
        {
            var index = 0;
            // Finds the first element whose offset is not below the new one; inserting there keeps
            // the order and puts the newcomer ahead of any section at the same offset.
            for (int j = 0; j < xrefs.Count; j++)
            {
                if (current.Offset <= xrefs[j].Offset)
                {
                    break;
                }
                index = j + 1;
            }
            xrefs.Insert(index, current);
            // A /XRefStm trailer entry names a cross-reference stream; it is loaded and given its
            // own place in xrefs so the copy rewrites it as a stream section.
            if (current.Dictionary["/XRefStm"] != null)
            {
                // Parsed offset of the cross-reference stream object in the input.
                int xrefStreamOffset = PdfValueParser.ParseInt(current.Dictionary["/XRefStm"]);
                XrefObject xrefStream = new XrefObject(xrefStreamOffset)
                {
                    Kind = XrefObject.EntryKind.Stream
                };
                this.Document.InputStream.Seek((long)xrefStreamOffset, System.IO.SeekOrigin.Begin);
                // Reads the stream object's header to learn its number and dictionary, from which
                // the data length is taken.
                this.Document.ReadObjectHeader(out int objectNumber, out PdfDictionary2 dictionary);
                var length = this.Document.GetStreamLength(dictionary);
                // Returns to the object start before reading length bytes for the stream object.
                this.Document.InputStream.Seek((long)xrefStreamOffset, System.IO.SeekOrigin.Begin);
                var data = this.Document.ReadBytes(length);
                var streamObject = new PdfDictionary3((long)xrefStreamOffset, objectNumber, dictionary, data);
                // Decodes the stream into an XrefObject with its entries; its dictionary is then
                // set from the header just read.
                xrefStream = StreamFilters.ReadXrefStream(streamObject, this.Document);
                xrefStream.Dictionary = dictionary;
                // Same ordered insertion as for the section itself.
                index = 0;
                for (var j = 0; j < xrefs.Count; j++)
                {
                    if (xrefStream.Offset <= xrefs[j].Offset)
                    {
                        break;
                    }
                    index = j + 1;
                }
                xrefs.Insert(index, xrefStream);
            }
        }
        // Built once per call from the ordered sections and the replacements; every offset
        // rewritten below adds the shifts listed here.
        this.offsetShifts = XrefStreamBuilder.BuildOffsetTable(ref xrefs, replacements, this);
        // The copy starts again from the first byte of the input.
        this.Document.InputStream.Seek(0L, System.IO.SeekOrigin.Begin);
        // Gaps are copied in 8192-byte chunks instead of one write per byte.
        var bufferSize = 8192;
        var chunk = 0;
        var buffer = new byte[bufferSize];
        int replacementIndex = 0;
        int xrefIndex = 0;
        // Both cursors start on their first element; replacements is non-empty here because the
        // empty case returned above, and xrefs must hold at least one section for this read.
        XrefObject xref = xrefs[xrefIndex];
        long[] replacement = replacements[replacementIndex];
        // Merges the two sorted lists: each pass handles whichever of the next replacement or the
        // next xref section comes first in the input. When one list runs out its cursor keeps its
        // last element, and the position tests below stop that element from being handled again,
        // because the input is already past it.
        while (xrefIndex < xrefs.Count || replacementIndex < replacements.Count)
        {
            // replacementIndex stays at 0 while sections before the first replacement are written,
            // so Progress can fire on each of those passes as well as on every tenth replacement.
            if (replacementIndex % 10 == 0 && this.Progress != null)
            {
                this.Progress();
            }
            // Refreshes the section only while one remains; otherwise the last one stays as a
            // marker the input has passed.
            if (xrefIndex < xrefs.Count)
            {
                xref = xrefs[xrefIndex];
            }
            if (replacementIndex < replacements.Count)
            {
                replacement = replacements[replacementIndex];
            }
            // row is the current replacement's start and resume its end in the input.
            long row = replacement[0];
            long resume = replacement[1];
            // Takes the replacement first when it starts before the current section and the input
            // has not yet passed its start.
            if (row < xref.Offset && this.Document.InputStream.Position <= row)
            {
                while (this.Document.InputStream.Position != row)
                {
                    // Chunk is the smaller of the remaining gap and the buffer size.
                    chunk = (int)(row - this.Document.InputStream.Position);
                    if (chunk > bufferSize)
                    {
                        chunk = bufferSize;
                    }
                    this.Document.InputStream.Read(buffer, 0, chunk);
                    this.OutputStream.Write(buffer, 0, chunk);
                }
                // Jumps over the old object to its measured end.
                this.Document.InputStream.Position = resume;
                PdfDictionary3 image = imagesByNumber[replacement[2]];
                XObjectImage placeholder = new XObjectImage(bitmap, XObjectImage.ImageFilter.Flate)
                {
                    ScaleToFit = false,
                    BackColor = System.Drawing.Color.White,
                    KeepAspectRatio = false
                };
                // Rebuilt exactly as in the measuring pass so the bytes written equal the
                // newLength that fed the size change.
                PdfDictionary3 imageObject = placeholder.ToImageObjectSized(image, this.Document, 5, 5);
                string header = image.ObjectNumber.ToString() + " 0 obj\n" + imageObject.Dictionary.ToString() + "\nstream\n";
                this.OutputStream.Write(PdfValueParser.GetBytes(header), 0, header.Length);
                this.OutputStream.Write(imageObject.Data, 0, imageObject.Data.Length);
                this.OutputStream.Write(PdfValueParser.GetBytes(streamEnd), 0, streamEnd.Length);
                // Moves to the next replacement; at the last one the cursor passes the count and
                // the loop keeps the old record only as a marker.
                replacementIndex++;
            }
            else if (this.Document.InputStream.Position <= xref.Offset)
            {
                // The section comes next: copy the gap before it, then rewrite the section instead
                // of copying its original bytes.
                while (this.Document.InputStream.Position != xref.Offset)
                {
                    chunk = (int)(xref.Offset - this.Document.InputStream.Position);
                    if (chunk > bufferSize)
                    {
                        chunk = bufferSize;
                    }
                    this.Document.InputStream.Read(buffer, 0, chunk);
                    this.OutputStream.Write(buffer, 0, chunk);
                }
                // Cross-reference stream: every entry is re-encoded with moved offsets, then
                // /Prev, /W, /Columns and /Length are patched inside the object text, along with a
                // startxref that follows it.
                if (xref.Kind == XrefObject.EntryKind.Stream)
                {
                    System.IO.MemoryStream tail;
                    // Collects the whole original object, from its header through endobj, as
                    // editable text.
                    var objectText = new System.IO.MemoryStream();
                    while (!PdfValueParser.EndsWith(ref objectText, "endobj"))
                    {
                        objectText.WriteByte(ReadRequiredByte(this.Document.InputStream));
                    }
                    // Parses /W from the dictionary: '[1  2 1]' becomes '1 2 1' after the brackets
                    // go and repeated spaces collapse, giving widths 1, 2 and 1.
                    string widthText = xref.Dictionary["/W"];
                    widthText = widthText.Substring(1, widthText.Length - 2).Trim();
                    while (widthText.IndexOf("  ") > -1)
                    {
                        widthText = widthText.Replace("  ", " ");
                    }
                    // Three fields per entry, as a cross-reference stream's /W array lists them.
                    var widths = new uint[3];
                    widths[0] = (uint)PdfValueParser.ParseInt(widthText.Split(' ')[0]);
                    widths[1] = (uint)PdfValueParser.ParseInt(widthText.Split(' ')[1]);
                    widths[2] = (uint)PdfValueParser.ParseInt(widthText.Split(' ')[2]);
                    // Length of one re-encoded entry with the offset field widened to at least 4
                    // bytes so moved offsets fit; widths 1, 2, 1 give 1 + 4 + 1 = 6.
                    uint rowLength = widths[0] + (widths[1] < 4u ? 4u : widths[1]) + widths[2];
                    // Collects the re-encoded entries before any predictor or compression is
                    // applied.
                    System.IO.MemoryStream entryData = new System.IO.MemoryStream();
                    foreach (XrefEntry entry in xref.Entries)
                    {
                        // Field buffers for one entry; each is written big-endian, as
                        // cross-reference streams require.
                        byte[] typeBytes = new byte[widths[0]];
                        byte[] offsetBytes = new byte[widths[1] < 4u ? 4u : widths[1]];
                        byte[] fieldBytes = new byte[widths[2]];
                        // The type byte goes in slot 0 and the reverse moves it to the last slot,
                        // so a one-byte field holds it and a wider field is zero-filled in front.
                        typeBytes[0] = entry.EntryType;
                        System.Array.Reverse(typeBytes);
                        // The third field is filled from entry.Generation, low byte first, then
                        // reversed; 300 in 2 bytes becomes 44 1 and then 1 44.
                        var value = (uint)entry.Generation;
                        for (var n = 0; n < fieldBytes.Length; n++)
                        {
                            fieldBytes[n] = (byte)(value & 255u);
                            value >>= 8;
                        }
                        System.Array.Reverse(fieldBytes);
                        // The second field starts from the entry's stored offset value.
                        value = (uint)entry.Offset;
                        // Entries whose Type is 'c' keep their second field as read; every other
                        // entry is treated as a byte offset and moved.
                        if (entry.Type != 'c')
                        {
                            // shift sums the table amounts for points below the offset, and delta
                            // sums the size changes of replacements starting below it. Example:
                            // offset 5000, a table pair [1200, 6] and a replacement at 3000 with
                            // change -800 give 5000 + 6 - 800 = 4206.
                            long shift = 0L;
                            foreach (long[] offsetShift in this.offsetShifts)
                            {
                                if (offsetShift[0] < (long)value)
                                {
                                    shift += offsetShift[1];
                                }
                            }
                            // Every replacement that starts before this offset has already shrunk
                            // or grown the output ahead of it by its size change.
                            long delta = 0L;
                            foreach (long[] other in replacements)
                            {
                                if (other[0] < (long)value)
                                {
                                    delta += other[3];
                                }
                            }
                            // The sum is stored back into the uint that the byte loop below splits
                            // up.
                            value = (uint)((long)value + shift + delta);
                        }
                        // Same big-endian layout for the offset field; it is at least 4 bytes
                        // wide, so every uint value fits.
                        for (var n = 0; n < offsetBytes.Length; n++)
                        {
                            offsetBytes[n] = (byte)(value & 255u);
                            value >>= 8;
                        }
                        System.Array.Reverse(offsetBytes);
                        // Type, offset, generation: the order of the three /W widths.
                        entryData.Write(typeBytes, 0, typeBytes.Length);
                        entryData.Write(offsetBytes, 0, offsetBytes.Length);
                        entryData.Write(fieldBytes, 0, fieldBytes.Length);
                    }
                    // The original filter name decides whether the new entries are compressed
                    // below.
                    string filter = this.Document.GetFilter(xref.Dictionary);
                    PdfDictionary2 decodeParms = null;
                    var predictor = -1;
                    // Only the first DecodeParms dictionary is read for the predictor value.
                    if (xref.Dictionary.DecodeParms != null)
                    {
                        decodeParms = xref.Dictionary.DecodeParms[0];
                        predictor = decodeParms.Predictor;
                    }
                    // Predictor values of 10 or more select PNG predictors; the new rows are
                    // always encoded with the Up tag, which any such value accepts per row.
                    if (predictor >= 10)
                    {
                        entryData = PdfDocumentContext.ApplyUpPredictor(entryData.ToArray(), rowLength);
                    }
                    // Only FlateDecode is applied again; with any other filter the entries are
                    // written unencoded.
                    if (filter == "/FlateDecode")
                    {
                        System.IO.MemoryStream compressed = new System.IO.MemoryStream();
                        // ZlibCompressor writes into compressed; Finish flushes its last block
                        // before those bytes are used as the new data.
                        ZlibCompressor compressor = new ZlibCompressor(compressed, 5);
                        compressor.Write(entryData.ToArray(), 0, (int)entryData.Length);
                        compressor.Finish();
                        entryData = compressed;
                    }
                    // padding counts how many bytes the rewritten object falls short of the
                    // original; positive means spaces are added in the fill after it, negative
                    // means the fill gives bytes back.
                    var padding = 0;
                    string lengthText = xref.Dictionary["/Length"];
                    // Adjusts for the /Length number's own digits: '512' replaced by a 3-digit
                    // length adds 0, by a 2-digit one adds 1.
                    padding += lengthText.Length - entryData.Length.ToString().Length;
                    // Adds the change in data size: an old length of 512 and a new one of 470 add
                    // 42.
                    padding += PdfValueParser.ParseInt(lengthText) - (int)entryData.Length;
                    // /Prev holds the previous section's offset, which moves by the same rule as
                    // the entries.
                    if (xref.Dictionary["/Prev"] != null)
                    {
                        string prevText = xref.Dictionary["/Prev"];
                        long prev = PdfValueParser.ParseInt(xref.Dictionary["/Prev"]);
                        long shift = 0L;
                        foreach (long[] offsetShift in this.offsetShifts)
                        {
                            if (offsetShift[0] < prev)
                            {
                                shift += offsetShift[1];
                            }
                        }
                        long delta = 0L;
                        foreach (long[] other in replacements)
                        {
                            if (other[0] < prev)
                            {
                                delta += other[3];
                            }
                        }
                        // Same shift-plus-delta rule as for the entries.
                        prev += shift + delta;
                        // A longer new /Prev number leaves less room: '99990' becoming '100020'
                        // subtracts 1.
                        padding += prevText.Length - prev.ToString().Length;
                        // A negative result is discarded: the original value comes back and its
                        // padding change is undone.
                        if (prev < 0L)
                        {
                            padding -= prevText.Length - prev.ToString().Length;
                            prev = PdfValueParser.ParseInt(xref.Dictionary["/Prev"]);
                        }
                        // Finds the /Prev value in the object text: skip the 5 characters of the
                        // name, then any separator, up to the first digit.
                        var prevPosition = PdfValueParser.IndexOf(ref objectText, "/Prev") + 5;
                        objectText.Seek((long)prevPosition, System.IO.SeekOrigin.Begin);
                        while ("1234567890".IndexOf(System.Convert.ToChar((byte)objectText.ReadByte())) < 0)
                        {
                        }
                        objectText.Seek(-1L, System.IO.SeekOrigin.Current);
                        // Splits the text at the first digit; tail then drops the old digits so
                        // the new number can be put between the two parts.
                        tail = PdfValueParser.SliceFrom(objectText, (int)objectText.Position);
                        objectText = PdfValueParser.Slice(objectText, 0, (int)objectText.Position);
                        tail.Seek(0L, System.IO.SeekOrigin.Begin);
                        // Reads past the old digits; the seek back below returns the first
                        // non-digit to tail.
                        while ("1234567890".IndexOf(System.Convert.ToChar((byte)tail.ReadByte())) > -1)
                        {
                        }
                        tail.Seek(-1L, System.IO.SeekOrigin.Current);
                        objectText.Seek(0L, System.IO.SeekOrigin.End);
                        // Appends the new /Prev digits, then the rest of the object text after the
                        // old ones.
                        string prevDigits = prev.ToString();
                        for (var n = 0; n < prevDigits.Length; n++)
                        {
                            var digit = prevDigits[n];
                            objectText.WriteByte(System.Convert.ToByte(digit));
                        }
                        while (tail.Position < tail.Length)
                        {
                            objectText.WriteByte((byte)tail.ReadByte());
                        }
                        tail.Close();
                    }
                    // /W is widened only when its offset width is below 4, matching the 4-byte
                    // minimum used when encoding.
                    string widthEntry = xref.Dictionary["/W"];
                    string[] widthParts = widthEntry.Substring(1, widthEntry.Length - 2).Split(' ');
                    // A one-digit width replaced by the one digit 4 keeps the text length, so
                    // padding does not change for this edit.
                    if (PdfValueParser.ParseInt(widthParts[1]) < 4)
                    {
                        // Finds the /W key written either with a space or directly followed by
                        // '['.
                        var widthPosition = PdfValueParser.IndexOf(ref objectText, "/W ");
                        if (widthPosition == -1)
                        {
                            widthPosition = PdfValueParser.IndexOf(ref objectText, "/W[");
                        }
                        // From the key the scan moves to just past '[', where the width numbers
                        // start.
                        objectText.Seek((long)widthPosition, System.IO.SeekOrigin.Begin);
                        while (System.Convert.ToChar((byte)objectText.ReadByte()) != '[')
                        {
                        }
                        // Splits the text just after '[' so the array contents can be rebuilt and
                        // joined back.
                        tail = PdfValueParser.SliceFrom(objectText, (int)objectText.Position);
                        objectText = PdfValueParser.Slice(objectText, 0, (int)objectText.Position);
                        tail.Seek(0L, System.IO.SeekOrigin.Begin);
                        // widthArray collects the text between '[' and ']', for example ' 1 2 1'.
                        var widthArray = "";
                        var c = System.Convert.ToChar((byte)tail.ReadByte());
                        while (c != ']')
                        {
                            widthArray += c;
                            c = System.Convert.ToChar((byte)tail.ReadByte());
                        }
                        tail.Seek(-1L, System.IO.SeekOrigin.Current);
                        // Copies the leading separators, the first number and the separators after
                        // it, then puts '4' in place of the first character of the second number:
                        // ' 1 2 1' becomes ' 1 4 1'.
                        var rebuilt = "";
                        var remaining = widthArray;
                        while ("1234567890".IndexOf(remaining[0]) < 0)
                        {
                            rebuilt += remaining[0];
                            remaining = remaining.Substring(1);
                        }
                        // Copies the first number's digits unchanged.
                        while ("1234567890".IndexOf(remaining[0]) > -1)
                        {
                            rebuilt += remaining[0];
                            remaining = remaining.Substring(1);
                        }
                        // Copies the separators between the first and second numbers.
                        while ("1234567890".IndexOf(remaining[0]) < 0)
                        {
                            rebuilt += remaining[0];
                            remaining = remaining.Substring(1);
                        }
                        // Only one character of the second number is replaced, so a second number
                        // of one digit is expected, which the width-below-4 test ensures.
                        rebuilt = rebuilt + "4" + remaining.Substring(1);
                        widthArray = rebuilt;
                        objectText.Seek(0L, System.IO.SeekOrigin.End);
                        objectText.Write(PdfValueParser.GetBytes(widthArray), 0, widthArray.Length);
                        while (tail.Position < tail.Length)
                        {
                            objectText.WriteByte((byte)tail.ReadByte());
                        }
                        tail.Close();
                        // With a predictor, /Columns must equal the new entry length, so it is
                        // recomputed as the sum of the widened widths, e.g. 1 + 4 + 1 = 6.
                        if (PdfValueParser.IndexOf(ref objectText, "/DecodeParms") != -1 && PdfValueParser.IndexOf(ref objectText, "/Predictor") != -1)
                        {
                            // Splitting on single spaces can give empty parts, which are skipped
                            // below.
                            string[] widthValues = widthArray.Split(' ');
                            var columns = 0;
                            foreach (string widthValue in widthValues)
                            {
                                if (widthValue != null && widthValue != "")
                                {
                                    columns += PdfValueParser.ParseInt(widthValue);
                                }
                            }
                            // Searches /Columns only after /DecodeParms; 12 and 8 are the lengths
                            // of those two names.
                            var columnsPosition = PdfValueParser.IndexOf(ref objectText, "/DecodeParms") + 12;
                            columnsPosition = PdfValueParser.IndexOfFrom(ref objectText, "/Columns", columnsPosition) + 8;
                            objectText.Seek((long)columnsPosition, System.IO.SeekOrigin.Begin);
                            while ("1234567890".IndexOf(System.Convert.ToChar((byte)objectText.ReadByte())) < 0)
                            {
                            }
                            // Steps back onto the first digit of the old /Columns value before
                            // splitting there.
                            objectText.Seek(-1L, System.IO.SeekOrigin.Current);
                            tail = PdfValueParser.SliceFrom(objectText, (int)objectText.Position);
                            objectText = PdfValueParser.Slice(objectText, 0, (int)objectText.Position);
                            tail.Seek(0L, System.IO.SeekOrigin.Begin);
                            // Each old digit dropped frees one byte, so padding falls by one per
                            // digit here and rises by the new value's digits below; '4' replaced
                            // by '6' nets 0.
                            while ("1234567890".IndexOf(System.Convert.ToChar(tail.ReadByte())) > -1)
                            {
                                padding--;
                            }
                            tail.Seek(-1L, System.IO.SeekOrigin.Current);
                            // The new /Columns digits take up room, so padding rises by their
                            // count.
                            padding += columns.ToString().Length;
                            objectText.Seek(0L, System.IO.SeekOrigin.End);
                            objectText.Write(PdfValueParser.GetBytes(columns.ToString()), 0, columns.ToString().Length);
                            while (tail.Position < tail.Length)
                            {
                                objectText.WriteByte((byte)tail.ReadByte());
                            }
                            tail.Close();
                        }
                    }
                    // Patches /Length: 7 is the length of '/Length', and the scan then moves on to
                    // the first digit.
                    var lengthPosition = PdfValueParser.IndexOf(ref objectText, "/Length") + 7;
                    objectText.Seek((long)lengthPosition, System.IO.SeekOrigin.Begin);
                    while ("1234567890".IndexOf(System.Convert.ToChar(objectText.ReadByte())) < 0)
                    {
                    }
                    objectText.Seek(-1L, System.IO.SeekOrigin.Current);
                    // Splits the text at the first digit of the old value.
                    tail = PdfValueParser.SliceFrom(objectText, (int)objectText.Position);
                    objectText = PdfValueParser.Slice(objectText, 0, (int)objectText.Position);
                    var lengthDigits = 0;
                    tail.Seek(0L, System.IO.SeekOrigin.Begin);
                    // A direct number: its digit count comes from the parsed value and those
                    // digits are skipped in tail.
                    try
                    {
                        lengthDigits = PdfValueParser.ParseInt(xref.Dictionary["/Length"]).ToString().Length;
                        while ("1234567890".IndexOf(System.Convert.ToChar((byte)tail.ReadByte())) > -1)
                        {
                        }
                        tail.Seek(-1L, System.IO.SeekOrigin.Current);
                    }
                    catch
                    {
                        // When /Length cannot be parsed as a number, such as an indirect reference
                        // '12 0 R', every character up to and including 'R' is counted and
                        // dropped, so the new direct length replaces the whole reference; '12 0 R'
                        // counts 6.
                        while (System.Convert.ToChar((byte)tail.ReadByte()) != 'R')
                        {
                            lengthDigits++;
                        }
                        lengthDigits++;
                    }
                    // Swaps the old text width for the new digits in padding.
                    padding -= lengthDigits;
                    padding += entryData.Length.ToString().Length;
                    objectText.Seek(0L, System.IO.SeekOrigin.End);
                    string newLengthText = entryData.Length.ToString();
                    for (var n = 0; n < newLengthText.Length; n++)
                    {
                        var digit = newLengthText[n];
                        objectText.WriteByte(System.Convert.ToByte(digit));
                    }
                    while (tail.Position < tail.Length)
                    {
                        objectText.WriteByte((byte)tail.ReadByte());
                    }
                    tail.Close();
                    objectText.Seek(0L, System.IO.SeekOrigin.Begin);
                    // Writes the patched object text up to and including the stream keyword.
                    while (!this.IsPrecededBy(ref objectText, "stream"))
                    {
                        this.OutputStream.WriteByte((byte)objectText.ReadByte());
                    }
                    // Copies an optional CR and then an optional LF after the keyword, keeping the
                    // original end-of-line style.
                    if (objectText.ReadByte() == 13)
                    {
                        this.OutputStream.WriteByte(13);
                    }
                    else
                    {
                        objectText.Seek(-1L, System.IO.SeekOrigin.Current);
                    }
                    // Without an LF the byte is stepped back so the data write starts at the right
                    // place.
                    if (objectText.ReadByte() == 10)
                    {
                        this.OutputStream.WriteByte(10);
                    }
                    else
                    {
                        objectText.Seek(-1L, System.IO.SeekOrigin.Current);
                    }
                    // The new, re-encoded entry data replaces the old stream data.
                    this.OutputStream.Write(entryData.ToArray(), 0, (int)entryData.Length);
                    entryData.Close();
                    // Skips the old data in the object text by the original /Length, landing on
                    // the endstream text that follows it.
                    objectText.Seek((long)PdfValueParser.ParseInt(xref.Dictionary["/Length"]), System.IO.SeekOrigin.Current);
                    // Copies endstream, endobj and anything else left in the object text.
                    while (objectText.Position < objectText.Length)
                    {
                        this.OutputStream.WriteByte((byte)objectText.ReadByte());
                    }
                    // The next step reuses the buffer name for bytes peeked from the input.
                    objectText.Close();
                    objectText = new System.IO.MemoryStream();
                    // Peeks at the input after the object, up to 'xref', 'obj' or end of input, to
                    // catch a startxref that belongs to this stream section.
                    while (!PdfValueParser.EndsWith(ref objectText, "xref") && !PdfValueParser.EndsWith(ref objectText, "obj") && this.Document.InputStream.Position != this.Document.InputStream.Length)
                    {
                        objectText.WriteByte((byte)this.Document.InputStream.ReadByte());
                    }
                    // 'startxref' also ends with 'xref', so this wider test tells the trailer
                    // keyword apart from the next table's xref.
                    if (PdfValueParser.EndsWith(ref objectText, "startxref"))
                    {
                        // Reads through %%EOF so the whole startxref block is patched and written
                        // at once.
                        while (!PdfValueParser.EndsWith(ref objectText, "%%EOF"))
                        {
                            objectText.WriteByte(ReadRequiredByte(this.Document.InputStream));
                        }
                        objectText.Seek(0L, System.IO.SeekOrigin.Begin);
                        // 9 is the length of 'startxref'; the scan then moves to the first digit.
                        var startxrefPosition = PdfValueParser.IndexOf(ref objectText, "startxref") + 9;
                        objectText.Seek((long)startxrefPosition, System.IO.SeekOrigin.Begin);
                        while ("1234567890".IndexOf(System.Convert.ToChar(ReadRequiredByte(objectText))) < 0)
                        {
                        }
                        objectText.Seek(-1L, System.IO.SeekOrigin.Current);
                        tail = PdfValueParser.SliceFrom(objectText, (int)objectText.Position);
                        objectText = PdfValueParser.Slice(objectText, 0, (int)objectText.Position);
                        tail.Seek(0L, System.IO.SeekOrigin.Begin);
                        var startxrefText = "";
                        char c;
                        // Collects the digits plus the first non-digit, which is then cut from the
                        // string and handed back to tail by the seek.
                        while (true)
                        {
                            c = System.Convert.ToChar((byte)tail.ReadByte());
                            startxrefText += c.ToString();
                            if ("1234567890".IndexOf(c) <= -1)
                            {
                                break;
                            }
                        }
                        tail.Seek(-1L, System.IO.SeekOrigin.Current);
                        // Drops the trailing non-digit so only the number is parsed.
                        startxrefText = startxrefText.Substring(0, startxrefText.Length - 1);
                        long startxref = PdfValueParser.ParseInt(startxrefText);
                        // Same shift-plus-delta rule as for the entries and /Prev.
                        long shift = 0L;
                        foreach (long[] offsetShift in this.offsetShifts)
                        {
                            if (offsetShift[0] < startxref)
                            {
                                shift += offsetShift[1];
                            }
                        }
                        long delta = 0L;
                        foreach (long[] other in replacements)
                        {
                            if (other[0] < startxref)
                            {
                                delta += other[3];
                            }
                        }
                        // Tracks the digit count change of startxref in padding: 4210 becoming
                        // 10210 subtracts 1.
                        padding -= startxref.ToString().Length;
                        startxref += shift + delta;
                        padding += startxref.ToString().Length;
                        // A negative result falls back to the original number and undoes its
                        // padding change.
                        if (startxref < 0L)
                        {
                            padding -= startxref.ToString().Length;
                            startxref = PdfValueParser.ParseInt(startxrefText);
                            padding += startxref.ToString().Length;
                        }
                        objectText.Seek(0L, System.IO.SeekOrigin.End);
                        string startxrefDigits = startxref.ToString();
                        for (var n = 0; n < startxrefDigits.Length; n++)
                        {
                            var digit = startxrefDigits[n];
                            objectText.WriteByte(System.Convert.ToByte(digit));
                        }
                        // The rest, from the character after the digits through %%EOF, follows the
                        // new number.
                        while (tail.Position != tail.Length)
                        {
                            objectText.WriteByte((byte)tail.ReadByte());
                        }
                        objectText.Seek(0L, System.IO.SeekOrigin.Begin);
                        while (objectText.Position < objectText.Length)
                        {
                            this.OutputStream.WriteByte((byte)objectText.ReadByte());
                        }
                        objectText.Close();
                    }
                    else
                    {
                        // No startxref here: the peeked bytes go back to the input for the main
                        // loop to copy.
                        this.Document.InputStream.Seek(-1L * objectText.Length, System.IO.SeekOrigin.Current);
                    }
                    // The fill is CR LF plus spaces so its total length equals the table's shift
                    // for this section; a shift of 6 gives CR LF and four spaces, and padding then
                    // makes up for the object's own size change.
                    var spaces = this.offsetShifts[xrefIndex][1] - 2L;
                    var fill = "\r\n";
                    while (spaces > 0L)
                    {
                        fill += " ";
                        spaces -= 1L;
                    }
                    // Negative padding shortens the fill: 6 bytes with padding -3 leave CR LF and
                    // one space; positive padding appends that many spaces.
                    if (padding < 0)
                    {
                        fill = fill.Substring(0, fill.Length + padding);
                    }
                    else
                    {
                        while (padding > 0)
                        {
                            fill += " ";
                            padding--;
                        }
                    }
                    // No fill is written after the last bytes of the file.
                    if (this.Document.InputStream.Position != this.Document.InputStream.Length)
                    {
                        this.OutputStream.Write(PdfValueParser.GetBytes(fill), 0, fill.Length);
                    }
                }
                else if (xref.Kind == XrefObject.EntryKind.Table)
                {
                    // Classic table section: each entry line gets its offset moved, then /Prev,
                    // /XRefStm and startxref in the trailer are patched.
                    var line = this.ReadLine();
                    while (!PdfValueParser.Contains(ref line, "trailer"))
                    {
                        var text = "";
                        foreach (byte b in line.ToArray())
                        {
                            text += System.Convert.ToChar(b);
                        }
                        // Splitting keeps the line terminator on the last part, so rejoining
                        // writes the line back with its original ending.
                        var parts = text.Split(' ');
                        // Entry lines have at least three parts and a third one starting with 'n'
                        // or 'f'; subsection headers such as '0 12' fail this and pass through
                        // unchanged.
                        if (parts.Length >= 3 && (PdfValueParser.StartsWithChar(parts[2], 'n') || PdfValueParser.StartsWithChar(parts[2], 'f')))
                        {
                            // Keeps the field width, 10 digits in a standard table, so the new
                            // offset can be zero-padded back to it.
                            var width = parts[0].Length;
                            long offset = PdfValueParser.ParseInt(parts[0]);
                            long shift = 0L;
                            foreach (long[] offsetShift in this.offsetShifts)
                            {
                                if (offsetShift[0] < offset)
                                {
                                    shift += offsetShift[1];
                                }
                            }
                            long delta = 0L;
                            foreach (long[] other in replacements)
                            {
                                if (other[0] < offset)
                                {
                                    delta += other[3];
                                }
                            }
                            // Example: '0000004321' with shift 6 and delta -800 becomes 3527,
                            // padded to '0000003527'.
                            offset += shift + delta;
                            // A negative result keeps the original number.
                            if (offset < 0L)
                            {
                                offset = PdfValueParser.ParseInt(parts[0]);
                            }
                            // Zero-padding keeps the line the same length as long as the new
                            // number has no more digits than the field.
                            parts[0] = offset.ToString();
                            while (parts[0].Length < width)
                            {
                                parts[0] = "0" + parts[0];
                            }
                            text = parts[0] + " " + parts[1] + " " + parts[2];
                        }
                        // Extra parts, if any, are rejoined with single spaces.
                        for (var n = 3; n < parts.Length; n++)
                        {
                            text = text + " " + parts[n];
                        }
                        // Each rewritten line is written straight to the output.
                        this.OutputStream.Write(PdfValueParser.GetBytes(text), 0, text.Length);
                        line = this.ReadLine();
                    }
                    // Gathers the trailer through the next 'xref', which is either startxref or
                    // the next section's xref keyword.
                    while (!PdfValueParser.EndsWith(ref line, "xref"))
                    {
                        line.WriteByte(ReadRequiredByte(this.Document.InputStream));
                    }
                    // When the match is another section's xref, its 4 bytes go back to the input
                    // and are cut from line.
                    if (!PdfValueParser.EndsWith(ref line, "startxref"))
                    {
                        this.Document.InputStream.Seek(-4L, System.IO.SeekOrigin.Current);
                        line = PdfValueParser.Slice(line, 0, (int)line.Length - 4);
                    }
                    // Here padding counts digits freed by the patched numbers; it is later written
                    // as spaces inside the trailer dictionary.
                    var padding = 0;
                    if (xref.Dictionary["/Prev"] != null)
                    {
                        long prev = PdfValueParser.ParseInt(xref.Dictionary["/Prev"]);
                        long shift = 0L;
                        foreach (long[] offsetShift in this.offsetShifts)
                        {
                            if (offsetShift[0] < prev)
                            {
                                shift += offsetShift[1];
                            }
                        }
                        long delta = 0L;
                        foreach (long[] other in replacements)
                        {
                            if (other[0] < prev)
                            {
                                delta += other[3];
                            }
                        }
                        // Old digits are added and new digits subtracted, so a longer number
                        // leaves less room.
                        padding += prev.ToString().Length;
                        prev += shift + delta;
                        padding -= prev.ToString().Length;
                        if (prev < 0L)
                        {
                            padding += prev.ToString().Length;
                            prev = PdfValueParser.ParseInt(xref.Dictionary["/Prev"]);
                            padding -= prev.ToString().Length;
                        }
                        // Splices the moved /Prev value in place of the old digits, as in the
                        // stream case.
                        var prevPosition = PdfValueParser.IndexOf(ref line, "/Prev") + 5;
                        line.Seek((long)prevPosition, System.IO.SeekOrigin.Begin);
                        while ("1234567890".IndexOf(System.Convert.ToChar((byte)line.ReadByte())) < 0)
                        {
                        }
                        line.Seek(-1L, System.IO.SeekOrigin.Current);
                        var rest = PdfValueParser.SliceFrom(line, (int)line.Position);
                        line = PdfValueParser.Slice(line, 0, (int)line.Position);
                        rest.Seek(0L, System.IO.SeekOrigin.Begin);
                        while ("1234567890".IndexOf(System.Convert.ToChar((byte)rest.ReadByte())) > -1)
                        {
                        }
                        rest.Seek(-1L, System.IO.SeekOrigin.Current);
                        line.Seek(0L, System.IO.SeekOrigin.End);
                        string prevDigits = prev.ToString();
                        for (var n = 0; n < prevDigits.Length; n++)
                        {
                            var digit = prevDigits[n];
                            line.WriteByte(System.Convert.ToByte(digit));
                        }
                        while (rest.Position != rest.Length)
                        {
                            line.WriteByte((byte)rest.ReadByte());
                        }
                        rest.Close();
                    }
                    // /XRefStm is patched the same way so the hybrid trailer still names the moved
                    // cross-reference stream.
                    if (xref.Dictionary["/XRefStm"] != null)
                    {
                        long xrefStm = PdfValueParser.ParseInt(xref.Dictionary["/XRefStm"]);
                        long shift = 0L;
                        foreach (long[] offsetShift in this.offsetShifts)
                        {
                            if (offsetShift[0] < xrefStm)
                            {
                                shift += offsetShift[1];
                            }
                        }
                        // Old digit count added before the value changes; the new count is
                        // subtracted after the move.
                        padding += xrefStm.ToString().Length;
                        if (xrefStm < 0L)
                        {
                            padding += xrefStm.ToString().Length;
                            xrefStm = PdfValueParser.ParseInt(xref.Dictionary["/XRefStm"]);
                            padding -= xrefStm.ToString().Length;
                        }
                        long delta = 0L;
                        foreach (long[] other in replacements)
                        {
                            if (other[0] < xrefStm)
                            {
                                delta += other[3];
                            }
                        }
                        // Same shift-plus-delta rule as for /Prev.
                        xrefStm += shift + delta;
                        padding -= xrefStm.ToString().Length;
                        var xrefStmPosition = PdfValueParser.IndexOf(ref line, "/XRefStm") + 8;
                        line.Seek((long)xrefStmPosition, System.IO.SeekOrigin.Begin);
                        while ("1234567890".IndexOf(System.Convert.ToChar((byte)line.ReadByte())) < 0)
                        {
                        }
                        line.Seek(-1L, System.IO.SeekOrigin.Current);
                        var rest = PdfValueParser.SliceFrom(line, (int)line.Position);
                        line = PdfValueParser.Slice(line, 0, (int)line.Position);
                        rest.Seek(0L, System.IO.SeekOrigin.Begin);
                        while ("1234567890".IndexOf(System.Convert.ToChar((byte)rest.ReadByte())) > -1)
                        {
                        }
                        rest.Seek(-1L, System.IO.SeekOrigin.Current);
                        line.Seek(0L, System.IO.SeekOrigin.End);
                        string xrefStmDigits = xrefStm.ToString();
                        for (var n = 0; n < xrefStmDigits.Length; n++)
                        {
                            var digit = xrefStmDigits[n];
                            line.WriteByte(System.Convert.ToByte(digit));
                        }
                        while (rest.Position != rest.Length)
                        {
                            line.WriteByte((byte)rest.ReadByte());
                        }
                        rest.Close();
                    }
                    // Splits at the last '>>', so the padding spaces land just before the trailer
                    // dictionary's closing brackets.
                    var trailerEnd = PdfValueParser.LastIndexOf(ref line, ">>");
                    var head = PdfValueParser.Slice(line, 0, trailerEnd);
                    line = PdfValueParser.SliceFrom(line, trailerEnd);
                    // Only a trailer followed by startxref has that number patched here.
                    if (PdfValueParser.EndsWith(ref line, "startxref"))
                    {
                        // The number comes from xref.StartXref, while the digits that follow in
                        // the input are skipped and replaced.
                        long startxref = PdfValueParser.ParseInt(xref.StartXref);
                        long shift = 0L;
                        foreach (long[] offsetShift in this.offsetShifts)
                        {
                            if (offsetShift[0] < startxref)
                            {
                                shift += offsetShift[1];
                            }
                        }
                        padding += startxref.ToString().Length;
                        long delta = 0L;
                        foreach (long[] other in replacements)
                        {
                            if (other[0] < startxref)
                            {
                                delta += other[3];
                            }
                        }
                        startxref += shift + delta;
                        padding -= startxref.ToString().Length;
                        if (startxref < 0L)
                        {
                            padding += startxref.ToString().Length;
                            startxref = PdfValueParser.ParseInt(xref.StartXref);
                            padding -= startxref.ToString().Length;
                        }
                        // Copies the whitespace after the keyword into line, stops on the first
                        // digit, then skips the remaining digits.
                        var value = ' ';
                        while ("1234567890".IndexOf(value) < 0)
                        {
                            value = System.Convert.ToChar(this.Document.InputStream.ReadByte());
                            if ("1234567890".IndexOf(value) < 0)
                            {
                                line.WriteByte(System.Convert.ToByte(value));
                            }
                        }
                        // Reads past the old startxref digits in the input.
                        while ("1234567890".IndexOf(value) > -1)
                        {
                            value = System.Convert.ToChar(this.Document.InputStream.ReadByte());
                        }
                        // Steps back one byte so the text after the digits, such as %%EOF, stays
                        // in the input for the main loop.
                        this.Document.InputStream.Seek(-1L, System.IO.SeekOrigin.Current);
                        line.Write(PdfValueParser.GetBytes(startxref.ToString()), 0, startxref.ToString().Length);
                    }
                    // Ten spaces are added on top of the computed padding in every table trailer.
                    padding += 10;
                    while (padding > 0)
                    {
                        head.WriteByte(System.Convert.ToByte(' '));
                        padding--;
                    }
                    // Writes the trailer with its spaces, then the closing brackets and any
                    // startxref text.
                    head.Seek(0L, System.IO.SeekOrigin.Begin);
                    while (head.Position < head.Length)
                    {
                        this.OutputStream.WriteByte((byte)head.ReadByte());
                    }
                    line.Seek(0L, System.IO.SeekOrigin.Begin);
                    while (line.Position < line.Length)
                    {
                        this.OutputStream.WriteByte((byte)line.ReadByte());
                    }
                    head.Close();
                    line.Close();
                }
                // The section is done; the next pass looks at the following section.
                xrefIndex++;
            }
            else if (this.Document.InputStream.Position <= row)
            {
                // Reached only after the last section has been written and the input is past it,
                // so it handles the remaining replacements in order.
                while (this.Document.InputStream.Position != row)
                {
                    chunk = (int)(row - this.Document.InputStream.Position);
                    if (chunk > bufferSize)
                    {
                        chunk = bufferSize;
                    }
                    this.Document.InputStream.Read(buffer, 0, chunk);
                    this.OutputStream.Write(buffer, 0, chunk);
                }
                // Skips the old object, then writes its placeholder exactly as in the first
                // branch.
                this.Document.InputStream.Position = resume;
                PdfDictionary3 image = imagesByNumber[replacement[2]];
                XObjectImage placeholder = new XObjectImage(bitmap, XObjectImage.ImageFilter.Flate)
                {
                    ScaleToFit = false,
                    BackColor = System.Drawing.Color.White,
                    KeepAspectRatio = false
                };
                PdfDictionary3 imageObject = placeholder.ToImageObjectSized(image, this.Document, 5, 5);
                string header = image.ObjectNumber.ToString() + " 0 obj\n" + imageObject.Dictionary.ToString() + "\nstream\n";
                this.OutputStream.Write(PdfValueParser.GetBytes(header), 0, header.Length);
                this.OutputStream.Write(imageObject.Data, 0, imageObject.Data.Length);
                this.OutputStream.Write(PdfValueParser.GetBytes(streamEnd), 0, streamEnd.Length);
                replacementIndex++;
            }
        }
        // Copies the remainder after the last section or replacement.
        while (this.Document.InputStream.Position < this.Document.InputStream.Length)
        {
            chunk = (int)this.Document.InputStream.Length - (int)this.Document.InputStream.Position;
            if (chunk > bufferSize)
            {
                chunk = bufferSize;
            }
            this.Document.InputStream.Read(buffer, 0, chunk);
            this.OutputStream.Write(buffer, 0, chunk);
        }
    }

    /// <summary>
    /// Writes the document with the single object at original.Offset replaced by the given stream
    /// object. The old span is measured as in WriteRevision. With a rebuilt xref the bytes are
    /// simply swapped. Otherwise every xref section is rewritten using offsetShifts plus one size
    /// change, sizeDelta, for offsets past the object, and the new object is written when the copy
    /// reaches it, before the section that follows it or after the last one.
    /// </summary>
    public void WriteReplacedStream(PdfDictionary3 original, PdfDictionary3 replacement)
    {
        // The new object keeps the original's object number.
        var objectNumber = original.ObjectNumber;
        var start = original.Offset;
        // Header built from the original's number and the replacement's dictionary text, with
        // generation 0.
        var header = string.Concat(objectNumber.ToString(), " 0 obj\n", replacement.Dictionary.ToString(), "\nstream\n");
        var streamEnd = "\nendstream\nendobj";
        // Bytes the new object takes in the output: header, replacement data and closing text.
        var newLength = header.Length + replacement.Data.Length + streamEnd.Length;
        // Declared length of the old data, used to jump over it.
        var streamLength = this.Document.GetStreamLength(original.Dictionary);
        // Starts at the old object's first byte to measure its span.
        this.Document.InputStream.Seek(start, System.IO.SeekOrigin.Begin);
        for (var c = '\0'; c != '<'; c = System.Convert.ToChar(this.Document.InputStream.ReadByte()))
        {
        }
        this.Document.InputStream.Seek(-1L, System.IO.SeekOrigin.Current);
        // Called before the keyword scan, so that scan begins wherever dictionary parsing leaves
        // the input.
        this.Document.ParseDictionary();
        var memoryStream = new System.IO.MemoryStream();
        while (!PdfValueParser.EndsWith(ref memoryStream, "stream"))
        {
            memoryStream.WriteByte(ReadRequiredByte(this.Document.InputStream));
        }
        // Accepts all three keyword-line endings: LF, CR LF, and a lone CR.
        while (!PdfValueParser.EndsWith(ref memoryStream, "\n"))
        {
            // After a CR one more byte is read; if it is not LF it is handed back so the data
            // starts right after the CR.
            if (PdfValueParser.EndsWith(ref memoryStream, "\r"))
            {
                memoryStream.WriteByte(ReadRequiredByte(this.Document.InputStream));
                if (!PdfValueParser.EndsWith(ref memoryStream, "\n"))
                {
                    this.Document.InputStream.Seek(-1L, System.IO.SeekOrigin.Current);
                }
                break;
            }
            memoryStream.WriteByte(ReadRequiredByte(this.Document.InputStream));
        }
        // Jumps over the old data by its declared length.
        this.Document.InputStream.Seek(streamLength, System.IO.SeekOrigin.Current);
        memoryStream = new System.IO.MemoryStream();
        while (!PdfValueParser.EndsWith(ref memoryStream, "endobj"))
        {
            memoryStream.WriteByte(ReadRequiredByte(this.Document.InputStream));
        }
        // Position just past endobj, the end of the old span.
        var end = (int)this.Document.InputStream.Position;
        // Example: an object from 2000 to 2500 replaced by 650 bytes gives sizeDelta 150.
        var sizeDelta = (int)(newLength - (end - start));
        memoryStream.Close();
        // With a rebuilt xref only the object bytes are swapped and no offsets are changed.
        if (this.Document.XrefRebuilt)
        {
            // Copies byte by byte up to the old object's start.
            this.Document.InputStream.Seek(0L, System.IO.SeekOrigin.Begin);
            while (this.Document.InputStream.Position != start)
            {
                this.OutputStream.WriteByte((byte)this.Document.InputStream.ReadByte());
            }
            this.Document.InputStream.Seek(end, System.IO.SeekOrigin.Begin);
            this.OutputStream.Write(PdfValueParser.GetBytes(header), 0, header.Length);
            this.OutputStream.Write(replacement.Data, 0, replacement.Data.Length);
            this.OutputStream.Write(PdfValueParser.GetBytes(streamEnd), 0, streamEnd.Length);
            while (this.Document.InputStream.Position != this.Document.InputStream.Length)
            {
                this.OutputStream.WriteByte((byte)this.Document.InputStream.ReadByte());
            }
            return;
        }
        // Collects the sections in ascending offset order, adding any cross-reference stream named
        // by /XRefStm, exactly as in WriteRevision.
        var xrefs = new System.Collections.Generic.List<XrefObject>();
        foreach (var current in this.Document.XrefSections)
        {
            var index = 0;
            for (var j = 0; j < xrefs.Count; j++)
            {
                if (current.Offset <= xrefs[j].Offset)
                {
                    break;
                }
                index = j + 1;
            }
            xrefs.Insert(index, current);
            if (current.Dictionary["/XRefStm"] != null)
            {
                var xrefStreamOffset = PdfValueParser.ParseInt(current.Dictionary["/XRefStm"]);
                var xrefStream = new XrefObject(xrefStreamOffset)
                {
                    Kind = XrefObject.EntryKind.Stream
                };
                // Reads the cross-reference stream's header for its dictionary and data length.
                this.Document.InputStream.Seek(xrefStreamOffset, System.IO.SeekOrigin.Begin);
                this.Document.ReadObjectHeader(out var _, out var dictionary);
                var length = this.Document.GetStreamLength(dictionary);
                this.Document.InputStream.Seek(xrefStreamOffset, System.IO.SeekOrigin.Begin);
                var data = this.Document.ReadBytes(length);
                // The stream object is built with original's object number in this method.
                var streamObject = new PdfDictionary3(xrefStreamOffset, objectNumber, dictionary, data);
                xrefStream = StreamFilters.ReadXrefStream(streamObject, this.Document);
                xrefStream.Dictionary = dictionary;
                index = 0;
                for (var j = 0; j < xrefs.Count; j++)
                {
                    if (xrefStream.Offset <= xrefs[j].Offset)
                    {
                        break;
                    }
                    index = j + 1;
                }
                xrefs.Insert(index, xrefStream);
            }
        }
        // BuildShiftedOffsetTable receives the replaced span's start and sizeDelta instead of a
        // list of replacements.
        this.offsetShifts = XrefStreamBuilder.BuildShiftedOffsetTable(ref xrefs, start, this, sizeDelta);
        // The copy starts again from the first byte of the input.
        this.Document.InputStream.Seek(0L, System.IO.SeekOrigin.Begin);
        var bufferSize = 8192;
        var chunk = 0;
        var buffer = new byte[bufferSize];
        // Visits the sections in offset order; the new object is written while handling the first
        // section that lies after it.
        for (var k = 0; k < xrefs.Count; k++)
        {
            var xref = xrefs[k];
            // The new object is not due here if it lies after this section or has already been
            // written, since the input is past it.
            if (start > xref.Offset || this.Document.InputStream.Position > start)
            {
                // Plain copy up to this section's offset.
                while (this.Document.InputStream.Position != xref.Offset)
                {
                    chunk = (int)(xref.Offset - this.Document.InputStream.Position);
                    if (chunk > bufferSize)
                    {
                        chunk = bufferSize;
                    }
                    this.Document.InputStream.Read(buffer, 0, chunk);
                    this.OutputStream.Write(buffer, 0, chunk);
                }
            }
            else
            {
                // The new object lies before this section: copy up to its start, skip the old
                // span, write the new object, then copy on to the section.
                while (this.Document.InputStream.Position != start)
                {
                    chunk = (int)(start - this.Document.InputStream.Position);
                    if (chunk > bufferSize)
                    {
                        chunk = bufferSize;
                    }
                    this.Document.InputStream.Read(buffer, 0, chunk);
                    this.OutputStream.Write(buffer, 0, chunk);
                }
                // Jumps over the old object to its measured end.
                this.Document.InputStream.Position = end;
                this.OutputStream.Write(PdfValueParser.GetBytes(header), 0, header.Length);
                this.OutputStream.Write(replacement.Data, 0, replacement.Data.Length);
                this.OutputStream.Write(PdfValueParser.GetBytes(streamEnd), 0, streamEnd.Length);
                // Copies the bytes between the old object's end and this section.
                while (this.Document.InputStream.Position != xref.Offset)
                {
                    chunk = (int)(xref.Offset - this.Document.InputStream.Position);
                    if (chunk > bufferSize)
                    {
                        chunk = bufferSize;
                    }
                    this.Document.InputStream.Read(buffer, 0, chunk);
                    this.OutputStream.Write(buffer, 0, chunk);
                }
            }
            // Cross-reference stream: re-encode every entry, then patch /Prev, /W, /Columns,
            // /Length and any following startxref, as in WriteRevision.
            if (xref.Kind == XrefObject.EntryKind.Stream)
            {
                System.IO.MemoryStream tail;
                // Collects the whole section object through endobj as editable text.
                var objectText = new System.IO.MemoryStream();
                while (!PdfValueParser.EndsWith(ref objectText, "endobj"))
                {
                    objectText.WriteByte(ReadRequiredByte(this.Document.InputStream));
                }
                // Width text '[1 3 2]' becomes widths 1, 3 and 2 after brackets and repeated
                // spaces are removed.
                var widthText = xref.Dictionary["/W"];
                widthText = widthText.Substring(1, widthText.Length - 2).Trim();
                while (widthText.IndexOf("  ") > -1)
                {
                    widthText = widthText.Replace("  ", " ");
                }
                // Three field widths, one per /W number.
                var widths = new uint[3];
                widths[0] = (uint)PdfValueParser.ParseInt(widthText.Split(' ')[0]);
                widths[1] = (uint)PdfValueParser.ParseInt(widthText.Split(' ')[1]);
                // The offset width is clamped to 4 here, so offsetBytes below is already at least
                // 4 bytes; widths 1, 3, 2 become 1, 4, 2.
                widths[1] = ((widths[1] < 4u) ? 4u : widths[1]);
                widths[2] = (uint)PdfValueParser.ParseInt(widthText.Split(' ')[2]);
                // With widths 1, 4, 2 each encoded entry is 7 bytes.
                var rowLength = widths[0] + (((widths[1] < 4u) ? 4u : widths[1])) + widths[2];
                var entryData = new System.IO.MemoryStream();
                foreach (var entry in xref.Entries)
                {
                    // Field buffers for one entry, filled big-endian below.
                    var typeBytes = new byte[widths[0]];
                    var offsetBytes = new byte[widths[1]];
                    var fieldBytes = new byte[widths[2]];
                    typeBytes[0] = entry.EntryType;
                    System.Array.Reverse(typeBytes);
                    // The third field comes from entry.Generation: 5 in 2 bytes becomes 5 0,
                    // reversed to 0 5.
                    var value = (uint)entry.Generation;
                    var n = 0;
                    while (n < fieldBytes.Length)
                    {
                        fieldBytes[n] = (byte)(value & 255u);
                        value >>= 8;
                        n++;
                    }
                    System.Array.Reverse(fieldBytes);
                    value = (uint)entry.Offset;
                    // Entries whose Type is 'c' keep their second field; all others are moved as
                    // byte offsets.
                    if (entry.Type != 'c')
                    {
                        // Example: offset 9000, table shift 6, start 4000 and sizeDelta 150 give
                        // 9000 + 6 = 9006, and since 9000 is past 4000 the result is 9156.
                        long shift = 0L;
                        foreach (var offsetShift in this.offsetShifts)
                        {
                            if (offsetShift[0] < (long)value)
                            {
                                shift += offsetShift[1];
                            }
                        }
                        // The table shift is applied first; the original value is recovered below
                        // by subtracting it again.
                        value = (uint)((int)value + shift);
                        // Only objects that began after the replaced one move by sizeDelta; an
                        // offset of 3000 with start 4000 gets only the table shift.
                        if ((long)value - shift > start)
                        {
                            value += (uint)sizeDelta;
                        }
                    }
                    n = 0;
                    while (n < offsetBytes.Length)
                    {
                        offsetBytes[n] = (byte)(value & 255u);
                        value >>= 8;
                        n++;
                    }
                    System.Array.Reverse(offsetBytes);
                    entryData.Write(typeBytes, 0, typeBytes.Length);
                    entryData.Write(offsetBytes, 0, offsetBytes.Length);
                    entryData.Write(fieldBytes, 0, fieldBytes.Length);
                }
                // The original filter decides whether the new entries are compressed.
                var filter = this.Document.GetFilter(xref.Dictionary);
                PdfDictionary2 decodeParms = null;
                var predictor = -1;
                if (xref.Dictionary.DecodeParms != null)
                {
                    decodeParms = xref.Dictionary.DecodeParms[0];
                    predictor = decodeParms.Predictor;
                }
                // Predictor values of 10 or more get the Up-encoded rows, each rowLength bytes
                // plus a tag byte.
                if (predictor >= 10)
                {
                    entryData = PdfDocumentContext.ApplyUpPredictor(entryData.ToArray(), rowLength);
                }
                // Only FlateDecode is applied again, through ZlibCompressor.
                if (filter == "/FlateDecode")
                {
                    var compressed = new System.IO.MemoryStream();
                    var compressor = new ZlibCompressor(compressed, 5);
                    compressor.Write(entryData.ToArray(), 0, (int)entryData.Length);
                    compressor.Finish();
                    entryData = compressed;
                }
                // Bytes the rewritten object falls short of the original; it feeds the fill
                // written after the section.
                var padding = 0;
                var lengthText = xref.Dictionary["/Length"];
                padding += lengthText.Length - entryData.Length.ToString().Length;
                padding += PdfValueParser.ParseInt(lengthText) - (int)entryData.Length;
                // /Prev moves by the table shift and, when past start, by sizeDelta.
                if (xref.Dictionary["/Prev"] != null)
                {
                    var prevText = xref.Dictionary["/Prev"];
                    long prev = PdfValueParser.ParseInt(xref.Dictionary["/Prev"]);
                    long shift = 0L;
                    foreach (var offsetShift in this.offsetShifts)
                    {
                        if (offsetShift[0] < prev)
                        {
                            shift += offsetShift[1];
                        }
                    }
                    // Adds the table shift before deciding on sizeDelta from the original value.
                    prev += shift;
                    // Example: /Prev 7000, shift 6, start 4000 and sizeDelta 150 give 7156, one
                    // digit the same, so padding is unchanged.
                    if (prev - shift > start)
                    {
                        prev += sizeDelta;
                    }
                    // A longer number leaves less room and lowers padding by the extra digits.
                    padding += prevText.Length - prev.ToString().Length;
                    if (prev < 0L)
                    {
                        padding -= prevText.Length - prev.ToString().Length;
                        prev = PdfValueParser.ParseInt(xref.Dictionary["/Prev"]);
                    }
                    // Splices the new /Prev digits in place of the old ones in the object text.
                    var prevPosition = PdfValueParser.IndexOf(ref objectText, "/Prev") + 5;
                    objectText.Seek(prevPosition, System.IO.SeekOrigin.Begin);
                    while ("1234567890".IndexOf(System.Convert.ToChar((byte)objectText.ReadByte())) < 0)
                    {
                    }
                    objectText.Seek(-1L, System.IO.SeekOrigin.Current);
                    tail = PdfValueParser.SliceFrom(objectText, (int)objectText.Position);
                    objectText = PdfValueParser.Slice(objectText, 0, (int)objectText.Position);
                    tail.Seek(0L, System.IO.SeekOrigin.Begin);
                    while ("1234567890".IndexOf(System.Convert.ToChar((byte)tail.ReadByte())) > -1)
                    {
                    }
                    tail.Seek(-1L, System.IO.SeekOrigin.Current);
                    objectText.Seek(0L, System.IO.SeekOrigin.End);
                    var prevDigits = prev.ToString();
                    for (var n = 0; n < prevDigits.Length; n++)
                    {
                        var digit = prevDigits[n];
                        objectText.WriteByte(System.Convert.ToByte(digit));
                    }
                    while (tail.Position < tail.Length)
                    {
                        objectText.WriteByte((byte)tail.ReadByte());
                    }
                    tail.Close();
                }
                var widthEntry = xref.Dictionary["/W"];
                var widthParts = widthEntry.Substring(1, widthEntry.Length - 2).Split(' ');
                // Widens a /W offset width below 4 to 4 in the text, matching the encoded entries;
                // one digit replaces one digit, so padding does not change.
                if (PdfValueParser.ParseInt(widthParts[1]) < 4)
                {
                    var widthPosition = PdfValueParser.IndexOf(ref objectText, "/W ");
                    if (widthPosition == -1)
                    {
                        widthPosition = PdfValueParser.IndexOf(ref objectText, "/W[");
                    }
                    objectText.Seek(widthPosition, System.IO.SeekOrigin.Begin);
                    while (System.Convert.ToChar((byte)objectText.ReadByte()) != '[')
                    {
                    }
                    tail = PdfValueParser.SliceFrom(objectText, (int)objectText.Position);
                    objectText = PdfValueParser.Slice(objectText, 0, (int)objectText.Position);
                    tail.Seek(0L, System.IO.SeekOrigin.Begin);
                    var widthArray = "";
                    var c2 = System.Convert.ToChar((byte)tail.ReadByte());
                    while (c2 != ']')
                    {
                        widthArray += c2;
                        c2 = System.Convert.ToChar((byte)tail.ReadByte());
                    }
                    tail.Seek(-1L, System.IO.SeekOrigin.Current);
                    // Rebuilds the array text: ' 1 3 2' becomes ' 1 4 2'.
                    var rebuilt = "";
                    var remaining = widthArray;
                    while ("1234567890".IndexOf(remaining[0]) < 0)
                    {
                        rebuilt += remaining[0];
                        remaining = remaining.Substring(1);
                    }
                    while ("1234567890".IndexOf(remaining[0]) > -1)
                    {
                        rebuilt += remaining[0];
                        remaining = remaining.Substring(1);
                    }
                    while ("1234567890".IndexOf(remaining[0]) < 0)
                    {
                        rebuilt += remaining[0];
                        remaining = remaining.Substring(1);
                    }
                    // Only the first character of the second number is replaced.
                    rebuilt = rebuilt + "4" + remaining.Substring(1);
                    widthArray = rebuilt;
                    objectText.Seek(0L, System.IO.SeekOrigin.End);
                    objectText.Write(PdfValueParser.GetBytes(widthArray), 0, widthArray.Length);
                    while (tail.Position < tail.Length)
                    {
                        objectText.WriteByte((byte)tail.ReadByte());
                    }
                    tail.Close();
                    // With a predictor, /Columns is set to the new entry length, 1 + 4 + 2 = 7 in
                    // the example.
                    if (PdfValueParser.IndexOf(ref objectText, "/DecodeParms") != -1 && PdfValueParser.IndexOf(ref objectText, "/Predictor") != -1)
                    {
                        var widthValues = widthArray.Split(' ');
                        var columns = 0;
                        foreach (var widthValue in widthValues)
                        {
                            if (widthValue != null && widthValue != "")
                            {
                                columns += PdfValueParser.ParseInt(widthValue);
                            }
                        }
                        // /Columns is searched only after /DecodeParms; 12 and 8 are the lengths
                        // of the two names.
                        var columnsPosition = PdfValueParser.IndexOf(ref objectText, "/DecodeParms") + 12;
                        columnsPosition = PdfValueParser.IndexOfFrom(ref objectText, "/Columns", columnsPosition) + 8;
                        objectText.Seek(columnsPosition, System.IO.SeekOrigin.Begin);
                        while ("1234567890".IndexOf(System.Convert.ToChar((byte)objectText.ReadByte())) < 0)
                        {
                        }
                        objectText.Seek(-1L, System.IO.SeekOrigin.Current);
                        tail = PdfValueParser.SliceFrom(objectText, (int)objectText.Position);
                        objectText = PdfValueParser.Slice(objectText, 0, (int)objectText.Position);
                        tail.Seek(0L, System.IO.SeekOrigin.Begin);
                        // Each old /Columns digit frees a byte; the new value's digits are added
                        // back below.
                        while ("1234567890".IndexOf(System.Convert.ToChar(tail.ReadByte())) > -1)
                        {
                            padding--;
                        }
                        tail.Seek(-1L, System.IO.SeekOrigin.Current);
                        padding += columns.ToString().Length;
                        objectText.Seek(0L, System.IO.SeekOrigin.End);
                        objectText.Write(PdfValueParser.GetBytes(columns.ToString()), 0, columns.ToString().Length);
                        while (tail.Position < tail.Length)
                        {
                            objectText.WriteByte((byte)tail.ReadByte());
                        }
                        tail.Close();
                    }
                }
                // Patches /Length in the object text with the new data size.
                var lengthPosition = PdfValueParser.IndexOf(ref objectText, "/Length") + 7;
                objectText.Seek(lengthPosition, System.IO.SeekOrigin.Begin);
                while ("1234567890".IndexOf(System.Convert.ToChar(objectText.ReadByte())) < 0)
                {
                }
                objectText.Seek(-1L, System.IO.SeekOrigin.Current);
                tail = PdfValueParser.SliceFrom(objectText, (int)objectText.Position);
                objectText = PdfValueParser.Slice(objectText, 0, (int)objectText.Position);
                var lengthDigits = 0;
                tail.Seek(0L, System.IO.SeekOrigin.Begin);
                // A direct /Length has its digits counted and skipped.
                try
                {
                    lengthDigits = PdfValueParser.ParseInt(xref.Dictionary["/Length"]).ToString().Length;
                    while ("1234567890".IndexOf(System.Convert.ToChar((byte)tail.ReadByte())) > -1)
                    {
                    }
                    tail.Seek(-1L, System.IO.SeekOrigin.Current);
                }
                catch
                {
                    // An indirect /Length such as '7 0 R' is dropped through its 'R', 5
                    // characters, and replaced by a direct number.
                    while (System.Convert.ToChar((byte)tail.ReadByte()) != 'R')
                    {
                        lengthDigits++;
                    }
                    lengthDigits++;
                }
                // Swaps the old /Length text width for the new digit count in padding.
                padding -= lengthDigits;
                padding += entryData.Length.ToString().Length;
                objectText.Seek(0L, System.IO.SeekOrigin.End);
                var newLengthText = entryData.Length.ToString();
                for (var n = 0; n < newLengthText.Length; n++)
                {
                    var digit = newLengthText[n];
                    objectText.WriteByte(System.Convert.ToByte(digit));
                }
                while (tail.Position < tail.Length)
                {
                    objectText.WriteByte((byte)tail.ReadByte());
                }
                tail.Close();
                objectText.Seek(0L, System.IO.SeekOrigin.Begin);
                // Writes the patched text up to and including the stream keyword.
                while (!this.IsPrecededBy(ref objectText, "stream"))
                {
                    this.OutputStream.WriteByte((byte)objectText.ReadByte());
                }
                // Copies an optional CR and then an optional LF after the keyword.
                if (objectText.ReadByte() == 13)
                {
                    this.OutputStream.WriteByte(13);
                }
                else
                {
                    objectText.Seek(-1L, System.IO.SeekOrigin.Current);
                }
                if (objectText.ReadByte() == 10)
                {
                    this.OutputStream.WriteByte(10);
                }
                else
                {
                    objectText.Seek(-1L, System.IO.SeekOrigin.Current);
                }
                // Writes the new data in place of the old.
                this.OutputStream.Write(entryData.ToArray(), 0, (int)entryData.Length);
                entryData.Close();
                // Skips the old data in the text by the original /Length, landing on endstream.
                objectText.Seek(PdfValueParser.ParseInt(xref.Dictionary["/Length"]), System.IO.SeekOrigin.Current);
                while (objectText.Position < objectText.Length)
                {
                    this.OutputStream.WriteByte((byte)objectText.ReadByte());
                }
                objectText.Close();
                objectText = new System.IO.MemoryStream();
                // Peeks at the input after the object for a startxref belonging to this section.
                while (!PdfValueParser.EndsWith(ref objectText, "xref") && !PdfValueParser.EndsWith(ref objectText, "obj") && this.Document.InputStream.Position != this.Document.InputStream.Length)
                {
                    objectText.WriteByte((byte)this.Document.InputStream.ReadByte());
                }
                // 'startxref' also ends in 'xref', so this test tells it apart from the next
                // table's keyword.
                if (PdfValueParser.EndsWith(ref objectText, "startxref"))
                {
                    while (!PdfValueParser.EndsWith(ref objectText, "%%EOF"))
                    {
                        objectText.WriteByte(ReadRequiredByte(this.Document.InputStream));
                    }
                    objectText.Seek(0L, System.IO.SeekOrigin.Begin);
                    // 9 is the length of 'startxref'; the scan moves on to the first digit.
                    var startxrefPosition = PdfValueParser.IndexOf(ref objectText, "startxref") + 9;
                    objectText.Seek(startxrefPosition, System.IO.SeekOrigin.Begin);
                    while ("1234567890".IndexOf(System.Convert.ToChar(ReadRequiredByte(objectText))) < 0)
                    {
                    }
                    objectText.Seek(-1L, System.IO.SeekOrigin.Current);
                    tail = PdfValueParser.SliceFrom(objectText, (int)objectText.Position);
                    objectText = PdfValueParser.Slice(objectText, 0, (int)objectText.Position);
                    tail.Seek(0L, System.IO.SeekOrigin.Begin);
                    var startxrefText = "";
                    char c3;
                    while (true)
                    {
                        c3 = System.Convert.ToChar((byte)tail.ReadByte());
                        startxrefText += c3;
                        if ("1234567890".IndexOf(c3) <= -1)
                        {
                            break;
                        }
                    }
                    tail.Seek(-1L, System.IO.SeekOrigin.Current);
                    // Drops the trailing non-digit so only the number is parsed.
                    startxrefText = startxrefText.Substring(0, startxrefText.Length - 1);
                    long startxref = PdfValueParser.ParseInt(startxrefText);
                    long shift = 0L;
                    foreach (var offsetShift in this.offsetShifts)
                    {
                        if (offsetShift[0] < startxref)
                        {
                            shift += offsetShift[1];
                        }
                    }
                    // Old digit count taken out of padding before the number moves, new count
                    // added back after.
                    padding -= startxref.ToString().Length;
                    startxref += shift;
                    // Moves by sizeDelta only when the original startxref lies past the replaced
                    // object.
                    if (startxref - shift > start)
                    {
                        startxref += sizeDelta;
                    }
                    padding += startxref.ToString().Length;
                    if (startxref < 0L)
                    {
                        padding -= startxref.ToString().Length;
                        startxref = PdfValueParser.ParseInt(startxrefText);
                        padding += startxref.ToString().Length;
                    }
                    // Appends the new number, then the text after the old digits through %%EOF.
                    objectText.Seek(0L, System.IO.SeekOrigin.End);
                    var startxrefDigits = startxref.ToString();
                    for (var n = 0; n < startxrefDigits.Length; n++)
                    {
                        var digit = startxrefDigits[n];
                        objectText.WriteByte(System.Convert.ToByte(digit));
                    }
                    while (tail.Position != tail.Length)
                    {
                        objectText.WriteByte((byte)tail.ReadByte());
                    }
                    objectText.Seek(0L, System.IO.SeekOrigin.Begin);
                    while (objectText.Position < objectText.Length)
                    {
                        this.OutputStream.WriteByte((byte)objectText.ReadByte());
                    }
                    objectText.Close();
                }
                else
                {
                    // No startxref: the peeked bytes go back to the input.
                    this.Document.InputStream.Seek(-1L * objectText.Length, System.IO.SeekOrigin.Current);
                }
                // Fill of CR LF plus spaces whose length equals this section's shift in the table.
                var spaces = this.offsetShifts[k][1] - 2L;
                var fill = "\r\n";
                while (spaces > 0L)
                {
                    fill += " ";
                    spaces -= 1L;
                }
                // Grows the fill until its spaces are at least padding; each pass adds one space,
                // so the loop ends.
                while (padding > fill.Length - 2)
                {
                    fill += " ";
                }
                // Negative padding trims the fill; positive padding appends spaces.
                if (padding < 0)
                {
                    // If trimming would cut into the CR LF, the fill is reset to just CR LF.
                    if (fill.Length + padding < 2)
                    {
                        fill = "\r\n";
                    }
                    else
                    {
                        fill = fill.Substring(0, fill.Length + padding);
                    }
                }
                else
                {
                    // Positive padding appends that many spaces.
                    while (padding > 0)
                    {
                        fill += " ";
                        padding--;
                    }
                }
                // No fill after the last bytes of the file.
                if (this.Document.InputStream.Position != this.Document.InputStream.Length)
                {
                    this.OutputStream.Write(PdfValueParser.GetBytes(fill), 0, fill.Length);
                }
            }
            else if (xref.Kind == XrefObject.EntryKind.Table)
            {
                // Classic table section: each entry's offset is moved, then /Prev, /XRefStm and
                // startxref in the trailer are patched.
                var line = this.ReadLine();
                while (!PdfValueParser.Contains(ref line, "trailer"))
                {
                    var text = "";
                    foreach (var b2 in line.ToArray())
                    {
                        text += System.Convert.ToChar(b2);
                    }
                    // The terminator stays on the last part, so the rejoined line keeps its
                    // original ending.
                    var parts = text.Split(' ');
                    // Entry lines have a third part starting with 'n' or 'f'; subsection headers
                    // pass through unchanged.
                    if (parts.Length >= 3 && (PdfValueParser.StartsWithChar(parts[2], 'n') || PdfValueParser.StartsWithChar(parts[2], 'f')))
                    {
                        var width = parts[0].Length;
                        long offset = PdfValueParser.ParseInt(parts[0]);
                        long shift = 0L;
                        foreach (var offsetShift in this.offsetShifts)
                        {
                            if (offsetShift[0] < offset)
                            {
                                shift += offsetShift[1];
                            }
                        }
                        // Example: '0000009000' with shift 6, start 4000 and sizeDelta 150 becomes
                        // '0000009156'.
                        offset += shift;
                        // Subtracting shift recovers the original offset, so only entries past the
                        // replaced object move by sizeDelta.
                        if (offset - shift > start)
                        {
                            offset += sizeDelta;
                        }
                        if (offset < 0L)
                        {
                            offset = PdfValueParser.ParseInt(parts[0]);
                        }
                        // Zero-padded back to the original field width.
                        parts[0] = offset.ToString();
                        while (parts[0].Length < width)
                        {
                            parts[0] = "0" + parts[0];
                        }
                        text = parts[0] + " " + parts[1] + " " + parts[2];
                    }
                    for (var n = 3; n < parts.Length; n++)
                    {
                        text = text + " " + parts[n];
                    }
                    // Each rewritten line is written straight to the output.
                    this.OutputStream.Write(PdfValueParser.GetBytes(text), 0, text.Length);
                    line = this.ReadLine();
                }
                // Gathers the trailer through startxref or the next section's xref.
                while (!PdfValueParser.EndsWith(ref line, "xref"))
                {
                    line.WriteByte(ReadRequiredByte(this.Document.InputStream));
                }
                // The next section's 'xref' is handed back to the input and cut from line.
                if (!PdfValueParser.EndsWith(ref line, "startxref"))
                {
                    this.Document.InputStream.Seek(-4L, System.IO.SeekOrigin.Current);
                    line = PdfValueParser.Slice(line, 0, (int)line.Length - 4);
                }
                // Digits freed by the patched trailer numbers, later written as spaces before
                // '>>'.
                var padding = 0;
                if (xref.Dictionary["/Prev"] != null)
                {
                    long prev = PdfValueParser.ParseInt(xref.Dictionary["/Prev"]);
                    long shift = 0L;
                    foreach (var offsetShift in this.offsetShifts)
                    {
                        if (offsetShift[0] < prev)
                        {
                            shift += offsetShift[1];
                        }
                    }
                    // Old digit count added first; the new count is subtracted after the move.
                    padding += prev.ToString().Length;
                    prev += shift;
                    if (prev - shift > start)
                    {
                        prev += sizeDelta;
                    }
                    padding -= prev.ToString().Length;
                    if (prev < 0L)
                    {
                        padding += prev.ToString().Length;
                        prev = PdfValueParser.ParseInt(xref.Dictionary["/Prev"]);
                        padding -= prev.ToString().Length;
                    }
                    // Splices the moved /Prev value in place of the old digits.
                    var prevPosition = PdfValueParser.IndexOf(ref line, "/Prev") + 5;
                    line.Seek(prevPosition, System.IO.SeekOrigin.Begin);
                    while ("1234567890".IndexOf(System.Convert.ToChar((byte)line.ReadByte())) < 0)
                    {
                    }
                    line.Seek(-1L, System.IO.SeekOrigin.Current);
                    var rest = PdfValueParser.SliceFrom(line, (int)line.Position);
                    line = PdfValueParser.Slice(line, 0, (int)line.Position);
                    rest.Seek(0L, System.IO.SeekOrigin.Begin);
                    while ("1234567890".IndexOf(System.Convert.ToChar((byte)rest.ReadByte())) > -1)
                    {
                    }
                    rest.Seek(-1L, System.IO.SeekOrigin.Current);
                    line.Seek(0L, System.IO.SeekOrigin.End);
                    var prevDigits = prev.ToString();
                    for (var n = 0; n < prevDigits.Length; n++)
                    {
                        var digit = prevDigits[n];
                        line.WriteByte(System.Convert.ToByte(digit));
                    }
                    while (rest.Position != rest.Length)
                    {
                        line.WriteByte((byte)rest.ReadByte());
                    }
                    rest.Close();
                }
                // /XRefStm is moved the same way so the trailer still points at the
                // cross-reference stream.
                if (xref.Dictionary["/XRefStm"] != null)
                {
                    long xrefStm = PdfValueParser.ParseInt(xref.Dictionary["/XRefStm"]);
                    long shift = 0L;
                    foreach (var offsetShift in this.offsetShifts)
                    {
                        if (offsetShift[0] < xrefStm)
                        {
                            shift += offsetShift[1];
                        }
                    }
                    // The negative check here runs on the parsed value before any shift is added.
                    padding += xrefStm.ToString().Length;
                    if (xrefStm < 0L)
                    {
                        padding += xrefStm.ToString().Length;
                        xrefStm = PdfValueParser.ParseInt(xref.Dictionary["/XRefStm"]);
                        padding -= xrefStm.ToString().Length;
                    }
                    // Table shift first, then sizeDelta when the original value lies past start.
                    xrefStm += shift;
                    if (xrefStm - shift > start)
                    {
                        xrefStm += sizeDelta;
                    }
                    padding -= xrefStm.ToString().Length;
                    var xrefStmPosition = PdfValueParser.IndexOf(ref line, "/XRefStm") + 8;
                    line.Seek(xrefStmPosition, System.IO.SeekOrigin.Begin);
                    while ("1234567890".IndexOf(System.Convert.ToChar((byte)line.ReadByte())) < 0)
                    {
                    }
                    line.Seek(-1L, System.IO.SeekOrigin.Current);
                    var rest = PdfValueParser.SliceFrom(line, (int)line.Position);
                    line = PdfValueParser.Slice(line, 0, (int)line.Position);
                    rest.Seek(0L, System.IO.SeekOrigin.Begin);
                    while ("1234567890".IndexOf(System.Convert.ToChar((byte)rest.ReadByte())) > -1)
                    {
                    }
                    rest.Seek(-1L, System.IO.SeekOrigin.Current);
                    line.Seek(0L, System.IO.SeekOrigin.End);
                    var xrefStmDigits = xrefStm.ToString();
                    for (var n = 0; n < xrefStmDigits.Length; n++)
                    {
                        var digit = xrefStmDigits[n];
                        line.WriteByte(System.Convert.ToByte(digit));
                    }
                    while (rest.Position != rest.Length)
                    {
                        line.WriteByte((byte)rest.ReadByte());
                    }
                    rest.Close();
                }
                // Splits at the last '>>', so padding spaces go just before the closing brackets.
                var trailerEnd = PdfValueParser.LastIndexOf(ref line, ">>");
                var head = PdfValueParser.Slice(line, 0, trailerEnd);
                line = PdfValueParser.SliceFrom(line, trailerEnd);
                // Only a trailer followed by startxref has that number replaced.
                if (PdfValueParser.EndsWith(ref line, "startxref"))
                {
                    long startxref = PdfValueParser.ParseInt(xref.StartXref);
                    long shift = 0L;
                    foreach (var offsetShift in this.offsetShifts)
                    {
                        if (offsetShift[0] < startxref)
                        {
                            shift += offsetShift[1];
                        }
                    }
                    // Old digit count added to padding before the value moves.
                    padding += startxref.ToString().Length;
                    startxref += shift;
                    if (startxref - shift > start)
                    {
                        startxref += sizeDelta;
                    }
                    padding -= startxref.ToString().Length;
                    if (startxref < 0L)
                    {
                        padding += startxref.ToString().Length;
                        startxref = PdfValueParser.ParseInt(xref.StartXref);
                        padding -= startxref.ToString().Length;
                    }
                    // Copies the whitespace after the keyword, skips the old digits, steps back
                    // one byte, and appends the new number.
                    var value = ' ';
                    while ("1234567890".IndexOf(value) < 0)
                    {
                        value = System.Convert.ToChar(this.Document.InputStream.ReadByte());
                        if ("1234567890".IndexOf(value) < 0)
                        {
                            line.WriteByte(System.Convert.ToByte(value));
                        }
                    }
                    while ("1234567890".IndexOf(value) > -1)
                    {
                        value = System.Convert.ToChar(this.Document.InputStream.ReadByte());
                    }
                    this.Document.InputStream.Seek(-1L, System.IO.SeekOrigin.Current);
                    line.Write(PdfValueParser.GetBytes(startxref.ToString()), 0, startxref.ToString().Length);
                }
                // Ten spaces are added on top of the padding in every table trailer.
                padding += 10;
                while (padding > 0)
                {
                    head.WriteByte(System.Convert.ToByte(' '));
                    padding--;
                }
                // Writes the trailer with its spaces, then the closing brackets and startxref
                // text.
                head.Seek(0L, System.IO.SeekOrigin.Begin);
                while (head.Position < head.Length)
                {
                    this.OutputStream.WriteByte((byte)head.ReadByte());
                }
                line.Seek(0L, System.IO.SeekOrigin.Begin);
                while (line.Position < line.Length)
                {
                    this.OutputStream.WriteByte((byte)line.ReadByte());
                }
                head.Close();
                line.Close();
            }
        }
        // After every section: if the input is past the old object's start it was already replaced
        // and the rest is copied; otherwise the object lies after the last section and is written
        // now.
        if (this.Document.InputStream.Position > start || this.Document.InputStream.Position > start)
        {
            while (this.Document.InputStream.Position < this.Document.InputStream.Length)
            {
                chunk = (int)this.Document.InputStream.Length - (int)this.Document.InputStream.Position;
                if (chunk > bufferSize)
                {
                    chunk = bufferSize;
                }
                this.Document.InputStream.Read(buffer, 0, chunk);
                this.OutputStream.Write(buffer, 0, chunk);
            }
        }
        else
        {
            // Copies up to the old object's start when it lies after the last section.
            while (this.Document.InputStream.Position != start)
            {
                chunk = (int)(start - this.Document.InputStream.Position);
                if (chunk > bufferSize)
                {
                    chunk = bufferSize;
                }
                this.Document.InputStream.Read(buffer, 0, chunk);
                this.OutputStream.Write(buffer, 0, chunk);
            }
            // Skips the old object and writes the new one in its place.
            this.Document.InputStream.Position = end;
            this.OutputStream.Write(PdfValueParser.GetBytes(header), 0, header.Length);
            this.OutputStream.Write(replacement.Data, 0, replacement.Data.Length);
            this.OutputStream.Write(PdfValueParser.GetBytes(streamEnd), 0, streamEnd.Length);
        }
        // Copies everything left after the new object or the last section.
        while (this.Document.InputStream.Position < this.Document.InputStream.Length)
        {
            chunk = (int)this.Document.InputStream.Length - (int)this.Document.InputStream.Position;
            if (chunk > bufferSize)
            {
                chunk = bufferSize;
            }
            this.Document.InputStream.Read(buffer, 0, chunk);
            this.OutputStream.Write(buffer, 0, chunk);
        }
    }

    /// <summary>
    /// Same flow as WriteReplacedStream, except that the object at original.Offset becomes a stream
    /// with an empty dictionary and one data byte, 0xFF. Unlike that method, the keyword line must
    /// end in LF, and a padding larger than the fill's spaces throws instead of growing the fill.
    /// </summary>
    public void WritePlaceholderStream(PdfDictionary3 original)
    {
        // The placeholder keeps the original object number.
        var objectNumber = original.ObjectNumber;
        var start = original.Offset;
        // The placeholder dictionary '<<>>' holds no entries at all, not even /Length.
        var header = string.Concat(objectNumber.ToString(), " 0 obj\n<<>>\nstream\n");
        var streamEnd = "\nendstream\nendobj";
        // Example: object 12 gives a 21-byte header '12 0 obj\n<<>>\nstream\n', so newLength is 21
        // + 1 + 17 = 39.
        var newLength = header.Length + 1 + streamEnd.Length;
        // Declared length of the old data, used to jump over it.
        var streamLength = this.Document.GetStreamLength(original.Dictionary);
        this.Document.InputStream.Seek(start, System.IO.SeekOrigin.Begin);
        for (var c = '\0'; c != '<'; c = System.Convert.ToChar(this.Document.InputStream.ReadByte()))
        {
        }
        this.Document.InputStream.Seek(-1L, System.IO.SeekOrigin.Current);
        this.Document.ParseDictionary();
        var memoryStream = new System.IO.MemoryStream();
        while (!PdfValueParser.EndsWith(ref memoryStream, "stream"))
        {
            memoryStream.WriteByte(ReadRequiredByte(this.Document.InputStream));
        }
        // Only LF ends this scan, unlike WriteReplacedStream, which also accepts a lone CR.
        while (!PdfValueParser.EndsWith(ref memoryStream, "\n"))
        {
            memoryStream.WriteByte(ReadRequiredByte(this.Document.InputStream));
        }
        this.Document.InputStream.Seek(streamLength, System.IO.SeekOrigin.Current);
        memoryStream = new System.IO.MemoryStream();
        while (!PdfValueParser.EndsWith(ref memoryStream, "endobj"))
        {
            memoryStream.WriteByte(ReadRequiredByte(this.Document.InputStream));
        }
        // Position just past endobj, the end of the old span.
        var end = this.Document.InputStream.Position;
        // Example: an old object of 5000 bytes and newLength 39 give sizeDelta -4961.
        var sizeDelta = (int)(newLength - (end - start));
        memoryStream.Close();
        // With a rebuilt xref only the object bytes are swapped and no offsets change.
        if (this.Document.XrefRebuilt)
        {
            this.Document.InputStream.Seek(0L, System.IO.SeekOrigin.Begin);
            while (this.Document.InputStream.Position != start)
            {
                this.OutputStream.WriteByte((byte)this.Document.InputStream.ReadByte());
            }
            this.Document.InputStream.Seek(end, System.IO.SeekOrigin.Begin);
            this.OutputStream.Write(PdfValueParser.GetBytes(header), 0, header.Length);
            // The single data byte is 255, which is counted as the 1 in newLength.
            this.OutputStream.Write(new byte[]
            {
                byte.MaxValue
            }, 0, 1);
            this.OutputStream.Write(PdfValueParser.GetBytes(streamEnd), 0, streamEnd.Length);
            while (this.Document.InputStream.Position != this.Document.InputStream.Length)
            {
                this.OutputStream.WriteByte((byte)this.Document.InputStream.ReadByte());
            }
            return;
        }
        // Collects the sections in ascending offset order, adding any cross-reference stream named
        // by /XRefStm.
        var xrefs = new System.Collections.Generic.List<XrefObject>();
        foreach (var current in this.Document.XrefSections)
        {
            var index = 0;
            for (var j = 0; j < xrefs.Count; j++)
            {
                if (current.Offset <= xrefs[j].Offset)
                {
                    break;
                }
                index = j + 1;
            }
            xrefs.Insert(index, current);
            if (current.Dictionary["/XRefStm"] != null)
            {
                var xrefStreamOffset = PdfValueParser.ParseInt(current.Dictionary["/XRefStm"]);
                var xrefStream = new XrefObject(xrefStreamOffset)
                {
                    Kind = XrefObject.EntryKind.Stream
                };
                this.Document.InputStream.Seek(xrefStreamOffset, System.IO.SeekOrigin.Begin);
                this.Document.ReadObjectHeader(out var _, out var dictionary);
                var length = this.Document.GetStreamLength(dictionary);
                this.Document.InputStream.Seek(xrefStreamOffset, System.IO.SeekOrigin.Begin);
                var data = this.Document.ReadBytes(length);
                // The stream object is built with original's object number here too.
                var streamObject = new PdfDictionary3(xrefStreamOffset, objectNumber, dictionary, data);
                xrefStream = StreamFilters.ReadXrefStream(streamObject, this.Document);
                xrefStream.Dictionary = dictionary;
                index = 0;
                for (var j = 0; j < xrefs.Count; j++)
                {
                    if (xrefStream.Offset <= xrefs[j].Offset)
                    {
                        break;
                    }
                    index = j + 1;
                }
                xrefs.Insert(index, xrefStream);
            }
        }
        // Shift table built from the placeholder's start and its size change.
        this.offsetShifts = XrefStreamBuilder.BuildShiftedOffsetTable(ref xrefs, start, this, sizeDelta);
        this.Document.InputStream.Seek(0L, System.IO.SeekOrigin.Begin);
        var bufferSize = 8192;
        var chunk = 0;
        var buffer = new byte[bufferSize];
        // Visits the sections in offset order; the placeholder goes out before the first section
        // that lies after it.
        for (var k = 0; k < xrefs.Count; k++)
        {
            var xref = xrefs[k];
            // Not due yet if the object lies after this section; already written if the input is
            // past its start.
            if (start > xref.Offset || this.Document.InputStream.Position > start)
            {
                while (this.Document.InputStream.Position != xref.Offset)
                {
                    chunk = (int)(xref.Offset - this.Document.InputStream.Position);
                    if (chunk > bufferSize)
                    {
                        chunk = bufferSize;
                    }
                    this.Document.InputStream.Read(buffer, 0, chunk);
                    this.OutputStream.Write(buffer, 0, chunk);
                }
            }
            else
            {
                // Copies up to the old object, skips it and writes the placeholder before
                // continuing to the section.
                while (this.Document.InputStream.Position != start)
                {
                    chunk = (int)(start - this.Document.InputStream.Position);
                    if (chunk > bufferSize)
                    {
                        chunk = bufferSize;
                    }
                    this.Document.InputStream.Read(buffer, 0, chunk);
                    this.OutputStream.Write(buffer, 0, chunk);
                }
                // Jumps over the old object to its measured end.
                this.Document.InputStream.Position = end;
                this.OutputStream.Write(PdfValueParser.GetBytes(header), 0, header.Length);
                this.OutputStream.Write(new byte[]
                {
                    byte.MaxValue
                }, 0, 1);
                this.OutputStream.Write(PdfValueParser.GetBytes(streamEnd), 0, streamEnd.Length);
                while (this.Document.InputStream.Position != xref.Offset)
                {
                    chunk = (int)(xref.Offset - this.Document.InputStream.Position);
                    if (chunk > bufferSize)
                    {
                        chunk = bufferSize;
                    }
                    this.Document.InputStream.Read(buffer, 0, chunk);
                    this.OutputStream.Write(buffer, 0, chunk);
                }
            }
            // Cross-reference stream: entries re-encoded and /Prev, /W, /Columns, /Length and
            // startxref patched as in the other two methods.
            if (xref.Kind == XrefObject.EntryKind.Stream)
            {
                System.IO.MemoryStream tail;
                var objectText = new System.IO.MemoryStream();
                while (!PdfValueParser.EndsWith(ref objectText, "endobj"))
                {
                    objectText.WriteByte(ReadRequiredByte(this.Document.InputStream));
                }
                var widthText = xref.Dictionary["/W"];
                widthText = widthText.Substring(1, widthText.Length - 2).Trim();
                while (widthText.IndexOf("  ") > -1)
                {
                    widthText = widthText.Replace("  ", " ");
                }
                var widths = new uint[3];
                widths[0] = (uint)PdfValueParser.ParseInt(widthText.Split(' ')[0]);
                widths[1] = (uint)PdfValueParser.ParseInt(widthText.Split(' ')[1]);
                widths[2] = (uint)PdfValueParser.ParseInt(widthText.Split(' ')[2]);
                // Entry length with the offset field counted as at least 4 bytes, so '[1 2 1]'
                // gives 6.
                var rowLength = widths[0] + (((widths[1] < 4u) ? 4u : widths[1])) + widths[2];
                var entryData = new System.IO.MemoryStream();
                foreach (var entry in xref.Entries)
                {
                    var typeBytes = new byte[widths[0]];
                    // The offset buffer itself is widened here rather than clamping widths[1].
                    var offsetBytes = new byte[(widths[1] < 4u) ? 4u : widths[1]];
                    var fieldBytes = new byte[widths[2]];
                    typeBytes[0] = entry.EntryType;
                    System.Array.Reverse(typeBytes);
                    var value = (uint)entry.Generation;
                    var n = 0;
                    while (n < fieldBytes.Length)
                    {
                        fieldBytes[n] = (byte)(value & 255u);
                        value >>= 8;
                        n++;
                    }
                    System.Array.Reverse(fieldBytes);
                    value = (uint)entry.Offset;
                    // Entries whose Type is 'c' keep their second field; all others are moved.
                    if (entry.Type != 'c')
                    {
                        long shift = 0L;
                        foreach (var offsetShift in this.offsetShifts)
                        {
                            if (offsetShift[0] < (long)value)
                            {
                                shift += offsetShift[1];
                            }
                        }
                        // Table shift first; the original value is recovered by subtracting it
                        // again.
                        value = (uint)((int)value + shift);
                        // Example: offset 20000, shift 4, start 8000 and sizeDelta -4961 give
                        // 20004 - 4961 = 15043.
                        if ((long)value - shift > start)
                        {
                            value += (uint)sizeDelta;
                        }
                    }
                    n = 0;
                    while (n < offsetBytes.Length)
                    {
                        offsetBytes[n] = (byte)(value & 255u);
                        value >>= 8;
                        n++;
                    }
                    System.Array.Reverse(offsetBytes);
                    entryData.Write(typeBytes, 0, typeBytes.Length);
                    entryData.Write(offsetBytes, 0, offsetBytes.Length);
                    entryData.Write(fieldBytes, 0, fieldBytes.Length);
                }
                var filter = this.Document.GetFilter(xref.Dictionary);
                PdfDictionary2 decodeParms = null;
                var predictor = -1;
                if (xref.Dictionary.DecodeParms != null)
                {
                    decodeParms = xref.Dictionary.DecodeParms[0];
                    predictor = decodeParms.Predictor;
                }
                // Predictor values of 10 or more get Up-encoded rows.
                if (predictor >= 10)
                {
                    entryData = PdfDocumentContext.ApplyUpPredictor(entryData.ToArray(), rowLength);
                }
                if (filter == "/FlateDecode")
                {
                    var compressed = new System.IO.MemoryStream();
                    var compressor = new ZlibCompressor(compressed, 5);
                    compressor.Write(entryData.ToArray(), 0, (int)entryData.Length);
                    compressor.Finish();
                    entryData = compressed;
                }
                // Bytes the rewritten object falls short of the original, made up in the fill
                // after it.
                var padding = 0;
                var lengthText = xref.Dictionary["/Length"];
                padding += lengthText.Length - entryData.Length.ToString().Length;
                padding += PdfValueParser.ParseInt(lengthText) - (int)entryData.Length;
                // /Prev moves by the table shift and, when past start, by sizeDelta.
                if (xref.Dictionary["/Prev"] != null)
                {
                    var prevText = xref.Dictionary["/Prev"];
                    long prev = PdfValueParser.ParseInt(xref.Dictionary["/Prev"]);
                    long shift = 0L;
                    foreach (var offsetShift in this.offsetShifts)
                    {
                        if (offsetShift[0] < prev)
                        {
                            shift += offsetShift[1];
                        }
                    }
                    // Table shift added first; the original value decides on sizeDelta.
                    prev += shift;
                    // Example: /Prev 15000, shift 4, start 8000 and sizeDelta -4961 give 10043,
                    // the same 5 digits, so padding is unchanged.
                    if (prev - shift > start)
                    {
                        prev += sizeDelta;
                    }
                    padding += prevText.Length - prev.ToString().Length;
                    if (prev < 0L)
                    {
                        padding -= prevText.Length - prev.ToString().Length;
                        prev = PdfValueParser.ParseInt(xref.Dictionary["/Prev"]);
                    }
                    var prevPosition = PdfValueParser.IndexOf(ref objectText, "/Prev") + 5;
                    objectText.Seek(prevPosition, System.IO.SeekOrigin.Begin);
                    while ("1234567890".IndexOf(System.Convert.ToChar((byte)objectText.ReadByte())) < 0)
                    {
                    }
                    objectText.Seek(-1L, System.IO.SeekOrigin.Current);
                    tail = PdfValueParser.SliceFrom(objectText, (int)objectText.Position);
                    objectText = PdfValueParser.Slice(objectText, 0, (int)objectText.Position);
                    tail.Seek(0L, System.IO.SeekOrigin.Begin);
                    while ("1234567890".IndexOf(System.Convert.ToChar((byte)tail.ReadByte())) > -1)
                    {
                    }
                    tail.Seek(-1L, System.IO.SeekOrigin.Current);
                    objectText.Seek(0L, System.IO.SeekOrigin.End);
                    var prevDigits = prev.ToString();
                    for (var n = 0; n < prevDigits.Length; n++)
                    {
                        var digit = prevDigits[n];
                        objectText.WriteByte(System.Convert.ToByte(digit));
                    }
                    while (tail.Position < tail.Length)
                    {
                        objectText.WriteByte((byte)tail.ReadByte());
                    }
                    tail.Close();
                }
                var widthEntry = xref.Dictionary["/W"];
                var widthParts = widthEntry.Substring(1, widthEntry.Length - 2).Split(' ');
                // Widens a /W offset width below 4 to 4 in the text; one digit replaces one digit.
                if (PdfValueParser.ParseInt(widthParts[1]) < 4)
                {
                    var widthPosition = PdfValueParser.IndexOf(ref objectText, "/W ");
                    if (widthPosition == -1)
                    {
                        widthPosition = PdfValueParser.IndexOf(ref objectText, "/W[");
                    }
                    objectText.Seek(widthPosition, System.IO.SeekOrigin.Begin);
                    while (System.Convert.ToChar((byte)objectText.ReadByte()) != '[')
                    {
                    }
                    tail = PdfValueParser.SliceFrom(objectText, (int)objectText.Position);
                    objectText = PdfValueParser.Slice(objectText, 0, (int)objectText.Position);
                    tail.Seek(0L, System.IO.SeekOrigin.Begin);
                    var widthArray = "";
                    var c2 = System.Convert.ToChar((byte)tail.ReadByte());
                    while (c2 != ']')
                    {
                        widthArray += c2;
                        c2 = System.Convert.ToChar((byte)tail.ReadByte());
                    }
                    tail.Seek(-1L, System.IO.SeekOrigin.Current);
                    var rebuilt = "";
                    var remaining = widthArray;
                    while ("1234567890".IndexOf(remaining[0]) < 0)
                    {
                        rebuilt += remaining[0];
                        remaining = remaining.Substring(1);
                    }
                    while ("1234567890".IndexOf(remaining[0]) > -1)
                    {
                        rebuilt += remaining[0];
                        remaining = remaining.Substring(1);
                    }
                    while ("1234567890".IndexOf(remaining[0]) < 0)
                    {
                        rebuilt += remaining[0];
                        remaining = remaining.Substring(1);
                    }
                    // Only the first character of the second width number becomes '4'.
                    rebuilt = rebuilt + "4" + remaining.Substring(1);
                    widthArray = rebuilt;
                    objectText.Seek(0L, System.IO.SeekOrigin.End);
                    objectText.Write(PdfValueParser.GetBytes(widthArray), 0, widthArray.Length);
                    while (tail.Position < tail.Length)
                    {
                        objectText.WriteByte((byte)tail.ReadByte());
                    }
                    tail.Close();
                    // With a predictor, /Columns is set to the widened entry length.
                    if (PdfValueParser.IndexOf(ref objectText, "/DecodeParms") != -1 && PdfValueParser.IndexOf(ref objectText, "/Predictor") != -1)
                    {
                        var widthValues = widthArray.Split(' ');
                        var columns = 0;
                        foreach (var widthValue in widthValues)
                        {
                            if (widthValue != null && widthValue != "")
                            {
                                columns += PdfValueParser.ParseInt(widthValue);
                            }
                        }
                        var columnsPosition = PdfValueParser.IndexOf(ref objectText, "/DecodeParms") + 12;
                        columnsPosition = PdfValueParser.IndexOfFrom(ref objectText, "/Columns", columnsPosition) + 8;
                        objectText.Seek(columnsPosition, System.IO.SeekOrigin.Begin);
                        while ("1234567890".IndexOf(System.Convert.ToChar((byte)objectText.ReadByte())) < 0)
                        {
                        }
                        objectText.Seek(-1L, System.IO.SeekOrigin.Current);
                        tail = PdfValueParser.SliceFrom(objectText, (int)objectText.Position);
                        objectText = PdfValueParser.Slice(objectText, 0, (int)objectText.Position);
                        tail.Seek(0L, System.IO.SeekOrigin.Begin);
                        while ("1234567890".IndexOf(System.Convert.ToChar(tail.ReadByte())) > -1)
                        {
                            padding--;
                        }
                        tail.Seek(-1L, System.IO.SeekOrigin.Current);
                        padding += columns.ToString().Length;
                        objectText.Seek(0L, System.IO.SeekOrigin.End);
                        objectText.Write(PdfValueParser.GetBytes(columns.ToString()), 0, columns.ToString().Length);
                        while (tail.Position < tail.Length)
                        {
                            objectText.WriteByte((byte)tail.ReadByte());
                        }
                        tail.Close();
                    }
                }
                // Patches /Length with the new data size.
                var lengthPosition = PdfValueParser.IndexOf(ref objectText, "/Length") + 7;
                objectText.Seek(lengthPosition, System.IO.SeekOrigin.Begin);
                while ("1234567890".IndexOf(System.Convert.ToChar(objectText.ReadByte())) < 0)
                {
                }
                objectText.Seek(-1L, System.IO.SeekOrigin.Current);
                tail = PdfValueParser.SliceFrom(objectText, (int)objectText.Position);
                objectText = PdfValueParser.Slice(objectText, 0, (int)objectText.Position);
                var lengthDigits = 0;
                tail.Seek(0L, System.IO.SeekOrigin.Begin);
                try
                {
                    lengthDigits = PdfValueParser.ParseInt(xref.Dictionary["/Length"]).ToString().Length;
                    while ("1234567890".IndexOf(System.Convert.ToChar((byte)tail.ReadByte())) > -1)
                    {
                    }
                    tail.Seek(-1L, System.IO.SeekOrigin.Current);
                }
                catch
                {
                    // An indirect /Length is dropped through its 'R' and replaced by a direct
                    // number.
                    while (System.Convert.ToChar((byte)tail.ReadByte()) != 'R')
                    {
                        lengthDigits++;
                    }
                    lengthDigits++;
                }
                padding -= lengthDigits;
                padding += entryData.Length.ToString().Length;
                objectText.Seek(0L, System.IO.SeekOrigin.End);
                var newLengthText = entryData.Length.ToString();
                for (var n = 0; n < newLengthText.Length; n++)
                {
                    var digit = newLengthText[n];
                    objectText.WriteByte(System.Convert.ToByte(digit));
                }
                while (tail.Position < tail.Length)
                {
                    objectText.WriteByte((byte)tail.ReadByte());
                }
                tail.Close();
                objectText.Seek(0L, System.IO.SeekOrigin.Begin);
                // Writes the patched text through the stream keyword, then an optional CR and LF,
                // then the new data.
                while (!this.IsPrecededBy(ref objectText, "stream"))
                {
                    this.OutputStream.WriteByte((byte)objectText.ReadByte());
                }
                if (objectText.ReadByte() == 13)
                {
                    this.OutputStream.WriteByte(13);
                }
                else
                {
                    objectText.Seek(-1L, System.IO.SeekOrigin.Current);
                }
                if (objectText.ReadByte() == 10)
                {
                    this.OutputStream.WriteByte(10);
                }
                else
                {
                    objectText.Seek(-1L, System.IO.SeekOrigin.Current);
                }
                this.OutputStream.Write(entryData.ToArray(), 0, (int)entryData.Length);
                entryData.Close();
                // Skips the old data in the text by the original /Length.
                objectText.Seek(PdfValueParser.ParseInt(xref.Dictionary["/Length"]), System.IO.SeekOrigin.Current);
                while (objectText.Position < objectText.Length)
                {
                    this.OutputStream.WriteByte((byte)objectText.ReadByte());
                }
                objectText.Close();
                objectText = new System.IO.MemoryStream();
                // Peeks at the input after the object for a startxref belonging to this section.
                while (!PdfValueParser.EndsWith(ref objectText, "xref") && !PdfValueParser.EndsWith(ref objectText, "obj") && this.Document.InputStream.Position != this.Document.InputStream.Length)
                {
                    objectText.WriteByte((byte)this.Document.InputStream.ReadByte());
                }
                // 'startxref' also ends with 'xref', so this test tells them apart.
                if (PdfValueParser.EndsWith(ref objectText, "startxref"))
                {
                    while (!PdfValueParser.EndsWith(ref objectText, "%%EOF"))
                    {
                        objectText.WriteByte(ReadRequiredByte(this.Document.InputStream));
                    }
                    objectText.Seek(0L, System.IO.SeekOrigin.Begin);
                    var startxrefPosition = PdfValueParser.IndexOf(ref objectText, "startxref") + 9;
                    objectText.Seek(startxrefPosition, System.IO.SeekOrigin.Begin);
                    while ("1234567890".IndexOf(System.Convert.ToChar(ReadRequiredByte(objectText))) < 0)
                    {
                    }
                    objectText.Seek(-1L, System.IO.SeekOrigin.Current);
                    tail = PdfValueParser.SliceFrom(objectText, (int)objectText.Position);
                    objectText = PdfValueParser.Slice(objectText, 0, (int)objectText.Position);
                    tail.Seek(0L, System.IO.SeekOrigin.Begin);
                    var startxrefText = "";
                    char c3;
                    while (true)
                    {
                        c3 = System.Convert.ToChar((byte)tail.ReadByte());
                        startxrefText += c3;
                        if ("1234567890".IndexOf(c3) <= -1)
                        {
                            break;
                        }
                    }
                    tail.Seek(-1L, System.IO.SeekOrigin.Current);
                    startxrefText = startxrefText.Substring(0, startxrefText.Length - 1);
                    long startxref = PdfValueParser.ParseInt(startxrefText);
                    long shift = 0L;
                    foreach (var offsetShift in this.offsetShifts)
                    {
                        if (offsetShift[0] < startxref)
                        {
                            shift += offsetShift[1];
                        }
                    }
                    // Old digit count removed from padding before the move, new count added after.
                    padding -= startxref.ToString().Length;
                    startxref += shift;
                    if (startxref - shift > start)
                    {
                        startxref += sizeDelta;
                    }
                    padding += startxref.ToString().Length;
                    if (startxref < 0L)
                    {
                        padding -= startxref.ToString().Length;
                        startxref = PdfValueParser.ParseInt(startxrefText);
                        padding += startxref.ToString().Length;
                    }
                    objectText.Seek(0L, System.IO.SeekOrigin.End);
                    var startxrefDigits = startxref.ToString();
                    for (var n = 0; n < startxrefDigits.Length; n++)
                    {
                        var digit = startxrefDigits[n];
                        objectText.WriteByte(System.Convert.ToByte(digit));
                    }
                    while (tail.Position != tail.Length)
                    {
                        objectText.WriteByte((byte)tail.ReadByte());
                    }
                    objectText.Seek(0L, System.IO.SeekOrigin.Begin);
                    while (objectText.Position < objectText.Length)
                    {
                        this.OutputStream.WriteByte((byte)objectText.ReadByte());
                    }
                    objectText.Close();
                }
                else
                {
                    // No startxref: the peeked bytes go back to the input.
                    this.Document.InputStream.Seek(-1L * objectText.Length, System.IO.SeekOrigin.Current);
                }
                // Fill of CR LF plus spaces matching this section's shift in the table.
                var spaces = this.offsetShifts[k][1] - 2L;
                var fill = "\r\n";
                while (spaces > 0L)
                {
                    fill += " ";
                    spaces -= 1L;
                }
                // More padding than the fill has spaces stops the write with an exception.
                if (padding > fill.Length - 2)
                {
                    throw new System.Exception("xrefstmpadding needs to be larger");
                }
                // Negative padding trims the fill; positive padding appends spaces.
                if (padding < 0)
                {
                    fill = fill.Substring(0, fill.Length + padding);
                }
                else
                {
                    while (padding > 0)
                    {
                        fill += " ";
                        padding--;
                    }
                }
                // No fill after the last bytes of the file.
                if (this.Document.InputStream.Position != this.Document.InputStream.Length)
                {
                    this.OutputStream.Write(PdfValueParser.GetBytes(fill), 0, fill.Length);
                }
            }
            else if (xref.Kind == XrefObject.EntryKind.Table)
            {
                // Classic table section: entry offsets moved, then /Prev, /XRefStm and startxref
                // patched in the trailer.
                var line = this.ReadLine();
                while (!PdfValueParser.Contains(ref line, "trailer"))
                {
                    var text = "";
                    foreach (var b in line.ToArray())
                    {
                        text += System.Convert.ToChar(b);
                    }
                    var parts = text.Split(' ');
                    // Only lines with a third part starting 'n' or 'f' are treated as entries.
                    if (parts.Length >= 3 && (PdfValueParser.StartsWithChar(parts[2], 'n') || PdfValueParser.StartsWithChar(parts[2], 'f')))
                    {
                        var width = parts[0].Length;
                        long offset = PdfValueParser.ParseInt(parts[0]);
                        long shift = 0L;
                        foreach (var offsetShift in this.offsetShifts)
                        {
                            if (offsetShift[0] < offset)
                            {
                                shift += offsetShift[1];
                            }
                        }
                        offset += shift;
                        // Moves by sizeDelta only when the original offset lies past the
                        // placeholder's start.
                        if (offset - shift > start)
                        {
                            offset += sizeDelta;
                        }
                        if (offset < 0L)
                        {
                            offset = PdfValueParser.ParseInt(parts[0]);
                        }
                        parts[0] = offset.ToString();
                        while (parts[0].Length < width)
                        {
                            parts[0] = "0" + parts[0];
                        }
                        text = parts[0] + " " + parts[1] + " " + parts[2];
                    }
                    for (var n = 3; n < parts.Length; n++)
                    {
                        text = text + " " + parts[n];
                    }
                    this.OutputStream.Write(PdfValueParser.GetBytes(text), 0, text.Length);
                    line = this.ReadLine();
                }
                // Gathers the trailer through startxref or the next section's xref.
                while (!PdfValueParser.EndsWith(ref line, "xref"))
                {
                    line.WriteByte(ReadRequiredByte(this.Document.InputStream));
                }
                // The next section's 'xref' goes back to the input and is cut from line.
                if (!PdfValueParser.EndsWith(ref line, "startxref"))
                {
                    this.Document.InputStream.Seek(-4L, System.IO.SeekOrigin.Current);
                    line = PdfValueParser.Slice(line, 0, (int)line.Length - 4);
                }
                // Digits freed by patched trailer numbers, written later as spaces before '>>'.
                var padding = 0;
                if (xref.Dictionary["/Prev"] != null)
                {
                    long prev = PdfValueParser.ParseInt(xref.Dictionary["/Prev"]);
                    long shift = 0L;
                    foreach (var offsetShift in this.offsetShifts)
                    {
                        if (offsetShift[0] < prev)
                        {
                            shift += offsetShift[1];
                        }
                    }
                    // Old digit count added first; the new count is subtracted after the move.
                    padding += prev.ToString().Length;
                    prev += shift;
                    if (prev - shift > start)
                    {
                        prev += sizeDelta;
                    }
                    padding -= prev.ToString().Length;
                    if (prev < 0L)
                    {
                        padding += prev.ToString().Length;
                        prev = PdfValueParser.ParseInt(xref.Dictionary["/Prev"]);
                        padding -= prev.ToString().Length;
                    }
                    var prevPosition = PdfValueParser.IndexOf(ref line, "/Prev") + 5;
                    line.Seek(prevPosition, System.IO.SeekOrigin.Begin);
                    while ("1234567890".IndexOf(System.Convert.ToChar((byte)line.ReadByte())) < 0)
                    {
                    }
                    line.Seek(-1L, System.IO.SeekOrigin.Current);
                    var rest = PdfValueParser.SliceFrom(line, (int)line.Position);
                    line = PdfValueParser.Slice(line, 0, (int)line.Position);
                    rest.Seek(0L, System.IO.SeekOrigin.Begin);
                    while ("1234567890".IndexOf(System.Convert.ToChar((byte)rest.ReadByte())) > -1)
                    {
                    }
                    rest.Seek(-1L, System.IO.SeekOrigin.Current);
                    line.Seek(0L, System.IO.SeekOrigin.End);
                    var prevDigits = prev.ToString();
                    for (var n = 0; n < prevDigits.Length; n++)
                    {
                        var digit = prevDigits[n];
                        line.WriteByte(System.Convert.ToByte(digit));
                    }
                    while (rest.Position != rest.Length)
                    {
                        line.WriteByte((byte)rest.ReadByte());
                    }
                    rest.Close();
                }
                // /XRefStm is moved so the trailer still names the cross-reference stream.
                if (xref.Dictionary["/XRefStm"] != null)
                {
                    long xrefStm = PdfValueParser.ParseInt(xref.Dictionary["/XRefStm"]);
                    long shift = 0L;
                    foreach (var offsetShift in this.offsetShifts)
                    {
                        if (offsetShift[0] < xrefStm)
                        {
                            shift += offsetShift[1];
                        }
                    }
                    padding += xrefStm.ToString().Length;
                    if (xrefStm < 0L)
                    {
                        padding += xrefStm.ToString().Length;
                        xrefStm = PdfValueParser.ParseInt(xref.Dictionary["/XRefStm"]);
                        padding -= xrefStm.ToString().Length;
                    }
                    // Table shift first, then sizeDelta when the original value lies past start.
                    xrefStm += shift;
                    if (xrefStm - shift > start)
                    {
                        xrefStm += sizeDelta;
                    }
                    padding -= xrefStm.ToString().Length;
                    var xrefStmPosition = PdfValueParser.IndexOf(ref line, "/XRefStm") + 8;
                    line.Seek(xrefStmPosition, System.IO.SeekOrigin.Begin);
                    while ("1234567890".IndexOf(System.Convert.ToChar((byte)line.ReadByte())) < 0)
                    {
                    }
                    line.Seek(-1L, System.IO.SeekOrigin.Current);
                    var rest = PdfValueParser.SliceFrom(line, (int)line.Position);
                    line = PdfValueParser.Slice(line, 0, (int)line.Position);
                    rest.Seek(0L, System.IO.SeekOrigin.Begin);
                    while ("1234567890".IndexOf(System.Convert.ToChar((byte)rest.ReadByte())) > -1)
                    {
                    }
                    rest.Seek(-1L, System.IO.SeekOrigin.Current);
                    line.Seek(0L, System.IO.SeekOrigin.End);
                    var xrefStmDigits = xrefStm.ToString();
                    for (var n = 0; n < xrefStmDigits.Length; n++)
                    {
                        var digit = xrefStmDigits[n];
                        line.WriteByte(System.Convert.ToByte(digit));
                    }
                    while (rest.Position != rest.Length)
                    {
                        line.WriteByte((byte)rest.ReadByte());
                    }
                    rest.Close();
                }
                // Splits at the last '>>' so the spaces go before the closing brackets.
                var trailerEnd = PdfValueParser.LastIndexOf(ref line, ">>");
                var head = PdfValueParser.Slice(line, 0, trailerEnd);
                line = PdfValueParser.SliceFrom(line, trailerEnd);
                // Only a trailer followed by startxref has that number replaced.
                if (PdfValueParser.EndsWith(ref line, "startxref"))
                {
                    long startxref = PdfValueParser.ParseInt(xref.StartXref);
                    long shift = 0L;
                    foreach (var offsetShift in this.offsetShifts)
                    {
                        if (offsetShift[0] < startxref)
                        {
                            shift += offsetShift[1];
                        }
                    }
                    padding += startxref.ToString().Length;
                    startxref += shift;
                    if (startxref - shift > start)
                    {
                        startxref += sizeDelta;
                    }
                    padding -= startxref.ToString().Length;
                    if (startxref < 0L)
                    {
                        padding += startxref.ToString().Length;
                        startxref = PdfValueParser.ParseInt(xref.StartXref);
                        padding -= startxref.ToString().Length;
                    }
                    // Copies whitespace after the keyword, skips the old digits, steps back one
                    // byte and appends the new number.
                    var value = ' ';
                    while ("1234567890".IndexOf(value) < 0)
                    {
                        value = System.Convert.ToChar(this.Document.InputStream.ReadByte());
                        if ("1234567890".IndexOf(value) < 0)
                        {
                            line.WriteByte(System.Convert.ToByte(value));
                        }
                    }
                    while ("1234567890".IndexOf(value) > -1)
                    {
                        value = System.Convert.ToChar(this.Document.InputStream.ReadByte());
                    }
                    this.Document.InputStream.Seek(-1L, System.IO.SeekOrigin.Current);
                    line.Write(PdfValueParser.GetBytes(startxref.ToString()), 0, startxref.ToString().Length);
                }
                // Ten spaces are added on top of the padding in every table trailer.
                padding += 10;
                while (padding > 0)
                {
                    head.WriteByte(System.Convert.ToByte(' '));
                    padding--;
                }
                head.Seek(0L, System.IO.SeekOrigin.Begin);
                while (head.Position < head.Length)
                {
                    this.OutputStream.WriteByte((byte)head.ReadByte());
                }
                line.Seek(0L, System.IO.SeekOrigin.Begin);
                while (line.Position < line.Length)
                {
                    this.OutputStream.WriteByte((byte)line.ReadByte());
                }
                head.Close();
                line.Close();
            }
        }
        // After every section: if the placeholder was already written the rest is copied;
        // otherwise the object lies after the last section and is written now.
        if (this.Document.InputStream.Position > start || this.Document.InputStream.Position > start)
        {
            while (this.Document.InputStream.Position < this.Document.InputStream.Length)
            {
                chunk = (int)this.Document.InputStream.Length - (int)this.Document.InputStream.Position;
                if (chunk > bufferSize)
                {
                    chunk = bufferSize;
                }
                this.Document.InputStream.Read(buffer, 0, chunk);
                this.OutputStream.Write(buffer, 0, chunk);
            }
        }
        else
        {
            // Copies up to the old object's start when it lies after the last section.
            while (this.Document.InputStream.Position != start)
            {
                chunk = (int)(start - this.Document.InputStream.Position);
                if (chunk > bufferSize)
                {
                    chunk = bufferSize;
                }
                this.Document.InputStream.Read(buffer, 0, chunk);
                this.OutputStream.Write(buffer, 0, chunk);
            }
            // Skips the old object and writes the placeholder in its place.
            this.Document.InputStream.Position = end;
            this.OutputStream.Write(PdfValueParser.GetBytes(header), 0, header.Length);
            this.OutputStream.Write(new byte[]
            {
                byte.MaxValue
            }, 0, 1);
            this.OutputStream.Write(PdfValueParser.GetBytes(streamEnd), 0, streamEnd.Length);
        }
        // Copies everything left after the placeholder or the last section.
        while (this.Document.InputStream.Position < this.Document.InputStream.Length)
        {
            chunk = (int)this.Document.InputStream.Length - (int)this.Document.InputStream.Position;
            if (chunk > bufferSize)
            {
                chunk = bufferSize;
            }
            this.Document.InputStream.Read(buffer, 0, chunk);
            this.OutputStream.Write(buffer, 0, chunk);
        }
    }
}
