/*
 * Copies a PDF from original.docstream into newdoc and swaps whole image objects for new bodies.
 * The replacement can be a caller-supplied image object, a 5x5 dummy image built by
 * PDFImageEncoder, or a one-byte stream with an empty dictionary. Each replace method first
 * measures the old object's byte span, from its offset through "endobj", and how much longer or
 * shorter its replacement is. When the document is flagged BadIndexes, the new object is spliced
 * in and everything else is copied verbatim. Otherwise every cross-reference section, including
 * streams named by /XRefStm, is gathered in file order, and PDFOffsetCalculator fills the shared
 * xxOffsets field. The copy then rewrites each section's stored byte offsets, /Prev, /XRefStm and
 * startxref values, and pads re-encoded xref streams and trailers to absorb size changes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Drawing;
using System.IO;
using PDFCore.Utils;
using PDFCore.CompressionCodecs.Zlib;

#pragma warning disable 1591

namespace PDFCore.Imaging
{
    /* This class will be used to replace an image in a PDF Document with another.
     * Mainly used when the other object is a PDFObject, but also there is the option
     * to replace a PDF Image with fake image
     */
    internal class PDFObjectWriter : IDisposable
    {
		/// <summary>
		/// Parameterless callback type. It returns nothing, so the only way it can affect a run is
		/// by throwing, and such an exception propagates out of ReplaceImages.
		/// </summary>
		public delegate void CancellationCheckingCallback();

		/// <summary>
		/// Optional hook. ReplaceImages checks it for null and then calls it on every tenth
		/// replaced image and periodically in its copy loop; the other replace methods never call
		/// it. Dispose sets it back to null.
		/// </summary>
		public CancellationCheckingCallback CheckCancellation;

        /// <summary>
        /// Destination stream. It is only ever written to and never sought, so output starts at
        /// whatever position it has when a replace method is called, and bytes go out strictly in
        /// file order.
        /// </summary>
        public Stream newdoc;
        /// <summary>
        /// Source document. Its docstream is read and repositioned by every method here, so its
        /// position before a call does not matter, but it is left at the end of the stream after a
        /// full copy.
        /// </summary>
        public PDFDocument original;
        /// <summary>
        /// Result of PDFOffsetCalculator for the current run, reassigned by each replace method
        /// before the copy phase. Each entry is read as {position, shift}: the shifts of all
        /// entries whose position lies before a stored offset are added to it. The entry at the
        /// same index as the current xref section also gives that section's padding width.
        /// </summary>
        List<int[]> xxOffsets;

        /// <summary>
        /// Only stores the two references; no reading happens until a replace method runs. The
        /// caller keeps ownership of both the document and the stream.
        /// </summary>
        public PDFObjectWriter(PDFDocument doc, Stream st)
        {
            this.original = doc;
            this.newdoc = st;
        }

#region IDisposable Members

        /// <summary>
        /// Only drops the cancellation callback. Neither docstream nor newdoc is closed here,
        /// because both belong to the caller.
        /// </summary>
        public void Dispose()
        {
			CheckCancellation = null;
		}

#endregion

        /// <summary>
        /// Tells whether the bytes just before ms.Position equal ca, and leaves the position
        /// unchanged. It is used as the stop test of loops that copy one byte and then check. The
        /// throw at end of stream is what ends such a loop when the keyword never appears, where
        /// returning false would loop forever. Example: ms holds "&lt;&lt;&gt;&gt;stream", position
        /// 10, ca "stream": it seeks back 6, compares six bytes, restores 10 and returns true.
        /// </summary>
        private bool msPositionEndswith(ref MemoryStream ms, string ca)
        {
            // Fewer bytes have been read than the pattern has, so no match is possible yet. The
            // end-of-stream check still applies, so an empty or too-short ms fails loudly instead
            // of spinning.
            if (ms.Position < ca.Length)
            {
                if (ms.Position >= ms.Length)
                    throw new EndOfStreamException();
                return false;
            }
            // The starting position is saved so that every return path can put the stream back
            // where the caller left it.
            int orignalpos = (int)ms.Position;
            byte[] baw = PDFUtils.StringtoBytes(ca);
            // Steps back by the pattern's byte length so that the next ReadByte calls cover
            // exactly the last ca.Length bytes read.
            ms.Seek((-1) * baw.Length, SeekOrigin.Current);
            for (int x = 0; x < baw.Length; x++)
            {
                // Each ReadByte advances the stream; on the first mismatch the original position
                // is restored before anything else.
                if (baw[x] != (byte)ms.ReadByte())
                {
                    // The position is restored first, so the end-of-stream test below looks at the
                    // caller's position and not at the partly compared one.
                    ms.Seek(orignalpos, SeekOrigin.Begin);
                    if (orignalpos >= ms.Length)
                        throw new EndOfStreamException();
                    return false;
                }
            }
            // All bytes matched; the position goes back to where the match ends, which is where
            // the caller's copy loop left off.
            ms.Seek(orignalpos, SeekOrigin.Begin);
            return true;
        }

        /// <summary>
        /// Reads one byte from the source. ReadByte signals end of stream with -1, and that value
        /// is turned into EndOfStreamException so keyword-scanning loops stop instead of writing
        /// 0xFF bytes forever.
        /// </summary>
        private byte ReadOldByte()
        {
            int b = original.docstream.ReadByte();
            // Negative means the source is exhausted; a byte value itself is always 0 to 255.
            if (b < 0)
                throw new EndOfStreamException();
            return (byte)b;
        }

        /// <summary>
        /// Reads one source line into a new MemoryStream, terminator included. A line may end in
        /// \r, \n or \r\n; the byte after the first terminator is peeked and kept only if it is \n.
        /// A line ending in \n that is followed by another \n therefore takes both. The returned
        /// stream is positioned at its end.
        /// </summary>
        private MemoryStream ReadoldLineMS()
        {
            MemoryStream ms = new MemoryStream();
            // ReadOldByte throws at end of stream, so a final line without any terminator ends in
            // EndOfStreamException.
            byte bch = ReadOldByte();
            while (bch != '\r' && bch != '\n')
            {
                ms.WriteByte(bch);
                bch = ReadOldByte();
            }
            // The terminator byte is kept so that the line can be written back unchanged.
            ms.WriteByte(bch);
            // Peeks one byte to join \r\n into one line; any other byte is pushed back with a
            // one-byte seek.
            if (original.docstream.ReadByte() == '\n')
                ms.WriteByte((byte)'\n');
            else
                original.docstream.Seek(-1, SeekOrigin.Current);
            return ms;
        }

        /// <summary>
        /// String form of the line reader. Each byte becomes the char with the same code, and the
        /// terminator rules match ReadoldLineMS. At end of stream ReadByte returns -1, which
        /// Convert.ToChar rejects with an exception.
        /// </summary>
        private string ReadoldLine()
        {
            StringBuilder sw = new StringBuilder();
            char ch = ' ';
            while (ch != '\r' && ch != '\n')
            {
                // The byte is read before the test, so the terminator is appended to the result as
                // well.
                ch = Convert.ToChar(original.docstream.ReadByte());
                sw.Append(ch);
            }
            // Same peek as ReadoldLineMS: a following \n joins the line, and any other byte is
            // stepped back over.
            if (Convert.ToChar(original.docstream.ReadByte()) == '\n')
                sw.Append('\n');
            else
                original.docstream.Seek(-1, SeekOrigin.Current);
            return sw.ToString();
        }

        #region PNG Predictor

		/// <summary>
		/// Applies the PNG Up filter (row tag 2) to orig in rows of columns bytes, one tag byte
		/// before each row. Each output byte is the input byte minus the byte above it, modulo 256.
		/// orig must hold a whole number of rows, at least one, or Array.Copy throws. Example with
		/// columns 3 and rows {1,0,16}, {1,0,40}: output is 2,1,0,16 and then 2,0,0,24. The
		/// returned stream is positioned at its end.
		/// </summary>
		public static MemoryStream predictorIt(byte[] orig, uint columns)
		{
			MemoryStream mems = new MemoryStream();
			// lastRow always holds the previous row's original (unfiltered) bytes, which is what
			// Up subtracts.
			byte[] lastRow = new byte[columns];
			byte[] row = new byte[columns];
			// The first row has no row above it, so Up leaves it as it is; it is written raw with
			// tag 2.
			Array.Copy(orig, 0, lastRow, 0, columns);
			mems.WriteByte(2);
			mems.Write(lastRow, 0, (int)columns);
			// x walks row starts: columns, 2*columns, and so on. The loop ends when no full row
			// remains.
			for (uint x = columns; x < orig.Length; x += columns)
			{
				Array.Clear(row, 0, (int)columns);
				Array.Copy(orig, (int)x, row, 0, (int)columns);
				// Byte subtraction wraps in the default unchecked context, for example 16 - 40
				// gives 232. This matches the modulo-256 difference the decoder adds back.
				for (int y = 0; y < columns; y++)
				{
					row[y] -= lastRow[y];
				}
				// Adding the difference back turns lastRow into the current original row, ready
				// for the next iteration, without keeping a second copy.
				for (int y = 0; y < columns; y++)
				{
					lastRow[y] += row[y];
				}
				mems.WriteByte(2);
				mems.Write(row, 0, (int)columns);
			}
			// The caller writes from this stream with ToArray, so its position at the end does not
			// matter.
			return mems;
		}

		#endregion

		/// <summary>
		/// Replaces every image whose usedImages flag is false with a 5x5 white dummy image built
		/// from the original's properties. usedImages must have at least images.Count elements,
		/// matched by index. A first pass measures each image's old span and size change. The
		/// second pass merges those spans with the sorted xref sections in one forward copy. Images
		/// sharing an Id make Hashtable.Add throw.
		/// </summary>
		public void ReplaceImages(List<PDFObject> images, bool[] usedImages)
        {
            // Closing text of every replacement object. Its length is part of newlen, so it must
            // be exactly what gets written later.
            string o = "\nendstream\nendobj";
            // One blank bitmap is the source for every dummy. Since the encoder settings are
            // identical each time, regenerating a dummy gives the same bytes that were measured
            // here.
            Bitmap fakeimage = new Bitmap(5, 5);
            // Each entry is {start offset, offset just past "endobj", object id, new length minus
            // old length}, sorted by start offset below.
            List<int[]> offsets = new List<int[]>();
            // Maps object id to the image, so the copy phase can rebuild each dummy from an
            // offsets entry.
            Hashtable ht = new Hashtable();
            // Counts only images actually replaced, so the callback fires on the 1st, 11th, 21st
            // and later replaced images.
            int idx = 0;
            //Identify the offsets for all the images to compress
            for (int x = 0; x < images.Count; x++)
            {
                // Images flagged as used keep their original bytes and get no offsets entry.
                if (usedImages[x]) continue;
                if ((idx++ % 10) == 0 && CheckCancellation != null) CheckCancellation();
                PDFObject img = images[x];
                //could use the Object Offset List, but this replacer works independtely of it.
                int pos = img.Offset;
                // AutoFit and KeepAspectRatio off with a white canvas: the 5x5 bitmap fills the
                // dummy exactly.
                PDFImageEncoder ienc = new PDFImageEncoder(fakeimage, PDFImageEncoder.Compression.Flate);
                ienc.AutoFit = false;
                ienc.CanvasColor = Color.White;
                ienc.KeepAspectRatio = false;
                // The dummy is generated only to learn its dictionary and data sizes. It is
                // rebuilt with the same inputs when it is actually written.
                PDFObject rimg = ienc.MakeCompatibleDummyImageObject(img, original, 5, 5);
                // Header text of the new object; the generation number is always written as 0.
                string t2 = img.Id + " 0 obj\n" + rimg.Dictionary + "\nstream\n";
                // String lengths are used as byte counts, since the write calls pass t2.Length and
                // o.Length as the number of bytes to write.
                int newlen = t2.Length + rimg.Data.Length + o.Length;
                // Number of stream data bytes in the old object, taken from its /Length. It is
                // used to jump over the data instead of scanning it.
                int objlen = original.findLength(img.Dictionary);
                //move to the length
                original.docstream.Seek(pos, SeekOrigin.Begin);
                // Scans forward from the object start to the first '<'; the step back leaves the
                // stream on it so that ReadBrackets consumes the whole dictionary.
                char ch = ' ';
                while ((ch = Convert.ToChar(original.docstream.ReadByte())) != '<') ;
                original.docstream.Seek(-1, SeekOrigin.Current);
                // Consumes the dictionary, including any nested brackets, which may themselves
                // contain the text "stream".
                original.ReadBrackets();
                MemoryStream stt = new MemoryStream();
                // Collects bytes until the "stream" keyword, then until the \n that ends that
                // line, so the stream is positioned on the first data byte.
                while (!PDFUtils.msEndswith(ref stt, "stream"))
                    stt.WriteByte(ReadOldByte());
                while (!PDFUtils.msEndswith(ref stt, "\n"))
                    stt.WriteByte(ReadOldByte());
                // Skips exactly objlen data bytes; "endstream" and "endobj" follow.
                original.docstream.Seek(objlen, SeekOrigin.Current);
                stt = new MemoryStream();
                // Fresh buffer; the scan stops after the "j" of "endobj", so endpos points just
                // past the old object.
                while (!PDFUtils.msEndswith(ref stt, "endobj"))
                    stt.WriteByte(ReadOldByte());
                int endpos = (int)original.docstream.Position;

                // Positive when the dummy is longer than the old object. Example: newlen 300 and
                // old span 1000 give -700, so everything after this image moves 700 bytes earlier.
                int offsetchange = newlen - (endpos - pos);
                stt.Close();

                // The same entries also drive the offset shifting: an entry counts toward any
                // stored offset greater than its start.
                offsets.Add(new int[] { pos, endpos, img.Id, offsetchange });
                ht.Add(img.Id, img);
            }
            // The copy phases walk the source forward only, so spans must be in ascending start
            // order.
            offsets.Sort(new OffsetsSort());

            //if the document has bad indexes...
            //we just keep reading thedoc unaltered till we find each image
            //then skip to the end of the image data...
            if (original.BadIndexes || offsets.Count < 1)
            {
                // Taken when the indexes are flagged bad or when no image needs replacing. In the
                // second case the loop writes nothing and the whole file is copied byte by byte.
                // No cross-reference data is changed on this path.
                original.docstream.Seek(0, SeekOrigin.Begin);
                for (int z = 0; z < offsets.Count; z++)
                {
                    // Uses the span index, so the callback fires on the 1st, 11th and later spans.
                    if ((z % 10) == 0 && CheckCancellation != null) CheckCancellation();
                    int[] entry = offsets[z];
                    // Copies up to the next span's start. If spans overlapped, the position would
                    // already be past the start, the loop would run to end of file, and
                    // ReadOldByte would throw.
                    while (original.docstream.Position != entry[0])
                        newdoc.WriteByte(ReadOldByte());

                    // Jumps over the old object entirely; the copy resumes just after its
                    // "endobj".
                    original.docstream.Seek(entry[1], SeekOrigin.Begin);
                    // Rebuilds the dummy with the same settings as in the first pass.
                    PDFObject img = (PDFObject)ht[entry[2]];
                    PDFImageEncoder ienc = new PDFImageEncoder(fakeimage, PDFImageEncoder.Compression.Flate);
                    ienc.AutoFit = false;
                    ienc.CanvasColor = Color.White;
                    ienc.KeepAspectRatio = false;
                    PDFObject rimg = ienc.MakeCompatibleDummyImageObject(img, original, 5, 5);
                    // Writes header, data and closing text in this order, matching the layout that
                    // newlen measured.
                    string t2 = img.Id + " 0 obj\n" + rimg.Dictionary + "\nstream\n";
                    newdoc.Write(PDFUtils.StringtoBytes(t2), 0, t2.Length);
                    newdoc.Write(rimg.Data, 0, rimg.Data.Length);
                    newdoc.Write(PDFUtils.StringtoBytes(o), 0, o.Length);
                }
                // Remainder after the last span, copied byte by byte until end of stream.
                while (original.docstream.Position != original.docstream.Length)
                    newdoc.WriteByte((byte)original.docstream.ReadByte());
                return;
            }

            //else we need to create a new set of xrefs
            //get the old xrefs...
            List<PDFXref> newxrefs = new List<PDFXref>();
            // Builds newxrefs in ascending Offset order by insertion, because the copy phase must
            // meet the sections in file order. A trailer with /XRefStm adds a second, stream-type
            // section decoded from the object at that offset.
            foreach (PDFXref x2 in original.xrefs)
            {
                int xidx = 0;
                for (int y = 0; y < newxrefs.Count; y++)
                {
                    // The new section goes before the first one at an equal or larger offset.
                    // Example: offsets {100, 500} and a new 300 give index 1.
                    if (x2.Offset <= newxrefs[y].Offset)
                        break;
                    xidx = y + 1;
                }
                newxrefs.Insert(xidx, x2);
                if (x2.Trailer["/XRefStm"] != null)
                {
                    // Byte offset of the xref stream named by the trailer, as written in the
                    // original file.
                    int xrpos2 = PDFUtils.IntParseFast(x2.Trailer["/XRefStm"]);
                    PDFXref x3 = new PDFXref(xrpos2);
                    x3.XReftype = PDFXref.XrefType.Stream;
                    // Reads the object header to get the dictionary and its /Length, then rewinds
                    // so ReadStream starts again at the object.
                    original.docstream.Seek(xrpos2, SeekOrigin.Begin);
                    int objid;
                    PDFDictionary stm;
                    original.ReadObjectHeader(out objid, out stm);
                    int xlen = original.findLength(stm);
                    original.docstream.Seek(xrpos2, SeekOrigin.Begin);
                    byte[] data = original.ReadStream(xlen);
                    PDFObject x4 = new PDFObject(xrpos2, objid, stm, data);
                    // The section returned by XrefDecode holds the decoded entries; its offset is
                    // used for sorting just below.
                    x3 = PDFObjectDecoder.XrefDecode(x4, original);
                    // The stream's own dictionary becomes the trailer, because /W, /Length, /Prev,
                    // /Filter and /DecodeParms are read from Trailer during rewriting.
                    x3.Trailer = stm;
                    xidx = 0;
                    for (int y = 0; y < newxrefs.Count; y++)
                    {
                        if (x3.Offset <= newxrefs[y].Offset)
                            break;
                        xidx = y + 1;
                    }
                    newxrefs.Insert(xidx, x3);
                }

            }

            #region Offset Corrections

            // The sorted sections and the image spans go to PDFOffsetCalculator. The result is
            // shared through the field, and entry i is also read as section i's padding width.
            xxOffsets = PDFOffsetCalculator.getOffsets2(ref newxrefs, offsets, this);

            #endregion

            #region Xref Updating and writing to newdoc

            // Second pass: a forward copy in 8192-byte blocks that merges image spans and xref
            // sections by position, like merging two sorted lists.
            original.docstream.Seek(0, SeekOrigin.Begin);
            int BLOCKSIZE = 8192;
            int bufferlen = 0;
            byte[] buffer = new byte[BLOCKSIZE];
            int imgidx = 0;
            int xrefidx = 0;
            // Both lists must be non-empty here. offsets cannot be, because that case left through
            // the fallback above; an empty newxrefs makes this indexer throw.
            PDFXref xref = newxrefs[xrefidx];
            int[] imgoffset = offsets[imgidx];
            // Runs until both lists are consumed. Once a list is exhausted, its index stops
            // growing and xref or imgoffset keeps its last value.
            while (xrefidx < newxrefs.Count || imgidx < offsets.Count)
            {
                // Keyed on imgidx, so the callback also fires on iterations that handle xref
                // sections while imgidx is a multiple of ten.
                if ((imgidx % 10) == 0 && CheckCancellation != null) CheckCancellation();
                if (xrefidx < newxrefs.Count)
                    xref = newxrefs[xrefidx];
                if (imgidx < offsets.Count)
                    imgoffset = offsets[imgidx];
                // imgpos and imgend are the old span's bounds in source coordinates.
                int imgpos = imgoffset[0];
                int imgend = imgoffset[1];
                // The image comes first when it starts before the current section and has not been
                // passed yet. After the last image, imgoffset still holds it, and the Position
                // test keeps it from being handled twice.
                if (imgpos < xref.Offset && original.docstream.Position <= imgpos)
                {
                    //move to the position of the image
                    while (original.docstream.Position != imgpos)
                    {
                        // Copies in blocks of at most BLOCKSIZE bytes, so the final block stops
                        // exactly at imgpos.
                        bufferlen = imgpos - (int)original.docstream.Position;
                        if (bufferlen > BLOCKSIZE)
                            bufferlen = BLOCKSIZE;
                        original.docstream.Read(buffer, 0, bufferlen);
                        newdoc.Write(buffer, 0, bufferlen);
                    }
                    // Jumps to just past the old "endobj"; the old object's bytes are never
                    // copied.
                    original.docstream.Position = imgend;
                    // Regenerates the dummy with the settings used when its size was measured, so
                    // the written length equals the measured one.
                    PDFObject img = (PDFObject)ht[imgoffset[2]];
                    PDFImageEncoder ienc = new PDFImageEncoder(fakeimage, PDFImageEncoder.Compression.Flate);
                    ienc.AutoFit = false;
                    ienc.CanvasColor = Color.White;
                    ienc.KeepAspectRatio = false;
                    PDFObject rimg = ienc.MakeCompatibleDummyImageObject(img, original, 5, 5);
                    string t2 = img.Id + " 0 obj\n" + rimg.Dictionary + "\nstream\n";
                    newdoc.Write(PDFUtils.StringtoBytes(t2), 0, t2.Length);
                    newdoc.Write(rimg.Data, 0, rimg.Data.Length);
                    newdoc.Write(PDFUtils.StringtoBytes(o), 0, o.Length);
                    // Only now does the merge move on to the next span.
                    imgidx++;
                }
                else if (original.docstream.Position <= xref.Offset)
                {
                    //read everythincg up the the xref offset unedited
                    while (original.docstream.Position != xref.Offset)
                    {
                        // Copies unchanged source bytes up to the current section's offset, in
                        // blocks, so that the section can be rewritten.
                        bufferlen = xref.Offset - (int)original.docstream.Position;
                        if (bufferlen > BLOCKSIZE)
                            bufferlen = BLOCKSIZE;
                        original.docstream.Read(buffer, 0, bufferlen);
                        newdoc.Write(buffer, 0, bufferlen);
                    }

                    // An xref stream object is rebuilt. The whole old object is read into ms, and
                    // new binary entries are made with an offset field of at least 4 bytes. These
                    // may pass through the Up predictor and Flate, and then /Prev, /W, /Columns
                    // and /Length in the dictionary text are patched. lenchange tracks the size
                    // difference, and trailing padding absorbs it.
                    if (xref.XReftype == PDFXref.XrefType.Stream)
                    {
                        //get the object as its gonig to differn in length now.
                        MemoryStream ms = new MemoryStream();
                        // Reads the whole old object, through its "endobj", into ms; the source
                        // position ends just after it.
                        while (!PDFUtils.msEndswith(ref ms, "endobj"))
                            ms.WriteByte(ReadOldByte());
                        //modify the... len its gonna beetc.
                        int origlen = (int)ms.Length;

                        //entry widths
                        string strwwid = xref.Trailer["/W"];
                        // Strips the brackets and collapses runs of spaces. Example: "[ 1  2 1 ]"
                        // becomes "1 2 1", so splitting on single spaces gives three widths.
                        strwwid = strwwid.Substring(1, strwwid.Length - 2).Trim();
                        while (strwwid.IndexOf("  ") > -1) strwwid = strwwid.Replace("  ", " ");
                        uint[] wwid = new uint[]{
                            (uint)PDFUtils.IntParseFast( strwwid.Split(' ')[0]),
                            (uint)PDFUtils.IntParseFast(strwwid.Split(' ')[1]),
                            (uint)PDFUtils.IntParseFast(strwwid.Split(' ')[2])};
                        // Bytes per rewritten entry; the middle field is never narrower than 4.
                        // Example: /W [1 2 1] gives 1 + 4 + 1 = 6.
                        uint xrlength = wwid[0] + (wwid[1] < 4 ? 4 : wwid[1]) + wwid[2];

                        MemoryStream mss = new MemoryStream();

                        //this will be all the crossreads..
                        foreach (XrefEntry xe in xref.XRefs)
                        {
                            byte[] b5 = new byte[wwid[0]];
                            byte[] b6 = new byte[wwid[1]];
                            // The offset field is widened to at least 4 bytes, so any shifted int
                            // offset fits regardless of the old width.
                            byte[] b61 = new byte[wwid[1] < 4 ? 4 : wwid[1]];
                            byte[] b7 = new byte[wwid[2]];
                            // The type goes in byte 0 and the reverse moves it to the last byte:
                            // big-endian, right-aligned. A zero type width writes nothing.
                            if (b5.Length > 0)
                                b5[0] = xe.TypeN;
                            Array.Reverse(b5);
                            // Fills the third field least significant byte first, then reverses it
                            // to big-endian. Example: GenNo 1 in 2 bytes gives {1,0}, then {0,1}.
                            uint r2 = (uint)xe.GenNo;
                            //got to convert to a byte array with 2 bytes
                            for (int y2 = 0; y2 < b7.Length; y2++)
                            {
                                b7[y2] = (byte)(r2 & 0xff);
                                r2 = r2 >> 8;
                            }
                            Array.Reverse(b7);

                            // Entries whose Type is 'c' keep this field unchanged; all others are
                            // treated as byte offsets and shifted.
                            r2 = (uint)xe.Offset;
                            if (xe.Type != 'c')
                            {
                                // Adds the calculator's shifts for every position before the
                                // offset. An offset equal to a position gets nothing.
                                int add = 0;
                                foreach (int[] cv in xxOffsets)
                                {
                                    if (cv[0] < r2)
                                        add += cv[1];
                                }
                                // Adds every image's size change for images starting before this
                                // offset, so objects after several replaced images move by the sum
                                // of the changes.
                                int imgadd = 0;
                                foreach (int[] cv in offsets)
                                {
                                    if (cv[0] < r2)
                                        imgadd += cv[3];
                                }
                                // Example: offset 5000, one xxOffsets pair {3000, 40} and one
                                // image at 1200 with change -700 give 5000 + 40 - 700 = 4340.
                                r2 = (uint)(r2 + add + imgadd);
                                if (r2 < 0)
                                    r2 = (uint)xe.Offset;
                            }
                            // Writes the offset into b61 least significant byte first; the reverse
                            // makes it big-endian. Example: 4340 in 4 bytes becomes 00 00 10 F4.
                            for (int y2 = 0; y2 < b61.Length; y2++)
                            {
                                b61[y2] = (byte)(r2 & 0xff);
                                r2 = r2 >> 8;
                            }
                            Array.Reverse(b61);
                            // Each entry is type, offset and third field, concatenated with no
                            // separator, matching the widened /W.
                            mss.Write(b5, 0, b5.Length);
                            mss.Write(b61, 0, b61.Length);
                            mss.Write(b7, 0, b7.Length);
                        }
                        // Name of the stream's filter, used below to decide whether to
                        // re-compress.
                        string flter = original.findFilter(xref.Trailer);
                        PDFDictionary subparms = null;
                        int pred = -1;
                        // Only the first DecodeParms dictionary is consulted for the predictor;
                        // without DecodeParms, pred stays -1.
                        if (xref.Trailer.DecodeParms != null)
                        {
                            subparms = xref.Trailer.DecodeParms[0];
                            pred = subparms.Predictor;
                        }

                        // Any predictor value of 10 or more leads to re-encoding with the Up
                        // filter on every row, with rows sized to the new entry width.
                        if (pred >= 10)
                        {
							mss = predictorIt(mss.ToArray(), xrlength);
						}

                        // Only /FlateDecode streams are re-compressed; with any other filter the
                        // raw entry bytes are written as they are.
                        if (flter == "/FlateDecode")
                        {
                            MemoryStream uncomp = new MemoryStream();
                            // Deflates into uncomp at level 5; the level does not need to match
                            // the original.
                            ZDeflaterOutputStream outputstream = new ZDeflaterOutputStream(uncomp, 5);
                            outputstream.Write(mss.ToArray(), 0, (int)mss.Length);
                            // Finish flushes the final compressed block; without it the data would
                            // be cut short.
                            outputstream.Finish();
                            mss = uncomp;
                        }
                        // lenchange adds up how many bytes shorter the rewritten object is than
                        // the original. The padding written after the object grows or shrinks by
                        // that amount.
                        int lenchange = 0;
                        string rrr = xref.Trailer["/Length"];
                        // Difference between the digit count of the old /Length text and that of
                        // the new data length.
                        lenchange += rrr.Length - mss.Length.ToString().Length;
                        // Difference between the old and new data lengths. Example: old 812 and
                        // new 790 add 22.
                        lenchange += PDFUtils.IntParseFast(rrr) - (int)mss.Length;
                        // A /Prev value points at an earlier section, so it is shifted with the
                        // same rule as the entry offsets.
                        if (xref.Trailer["/Prev"] != null)
                        {
                            string rr = xref.Trailer["/Prev"];

                            // The value is shifted by the calculator's shifts and the image
                            // changes that lie before it.
                            int rrr2 = PDFUtils.IntParseFast(xref.Trailer["/Prev"]);
                            int additions = 0;
                            foreach (int[] cv in xxOffsets)
                            {
                                if (cv[0] < rrr2)
                                    additions += cv[1];
                            }
                            int imgadditions = 0;
                            foreach (int[] cv in offsets)
                            {
                                if (cv[0] < rrr2)
                                    imgadditions += cv[3];
                            }
                            rrr2 += additions + imgadditions;
                            // Adds how many fewer digits the shifted /Prev needs. Example: 998
                            // becoming 1003 subtracts one.
                            lenchange += rr.Length - rrr2.ToString().Length;
                            // A negative shifted value is replaced by the original. The digit
                            // change counted just above is taken back first.
                            if (rrr2 < 0)
                            {
                                lenchange -= rr.Length - rrr2.ToString().Length;
                                rrr2 = PDFUtils.IntParseFast(xref.Trailer["/Prev"]);
                            }

                            // Finds "/Prev" inside the object text and moves past the key to the
                            // first digit of its value.
                            int p = PDFUtils.msIndexof(ref ms, "/Prev") + 5;
                            ms.Seek(p, SeekOrigin.Begin);
                            while ("1234567890".IndexOf(Convert.ToChar(ms.ReadByte())) < 0) ;
                            ms.Seek(-1, SeekOrigin.Current);
                            // Splits ms at the first digit: ss is the rest of the object and ms is
                            // everything before it.
                            MemoryStream ss = PDFUtils.msSubstring(ms, (int)ms.Position);
                            ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                            // Skips the old number in ss, then steps back one so the non-digit
                            // that ended it stays in the tail.
                            ss.Seek(0, SeekOrigin.Begin);
                            while ("1234567890".IndexOf(Convert.ToChar(ss.ReadByte())) > -1) ;
                            ss.Seek(-1, SeekOrigin.Current);
                            ms.Seek(0, SeekOrigin.End);
                            // Appends the new number and then the tail. Example: "/Prev 1234
                            // /Root" becomes "/Prev 1300 /Root".
                            foreach (char cch in rrr2.ToString())
                                ms.WriteByte(Convert.ToByte(cch));

                            while (ss.Position < ss.Length)
                                ms.WriteByte((byte)ss.ReadByte());
                            ss.Close();
                        }
                        // Reads /W again, this time dropping empty pieces, to test the declared
                        // middle width.
                        string strwid = xref.Trailer["/W"];
                        string[] wid = strwid.Substring(1, strwid.Length - 2).Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        // The rewritten entries use a 4-byte middle field, so a declared width
                        // under 4 must be changed to 4 in the dictionary text.
                        if (PDFUtils.IntParseFast(wid[1]) < 4)
                        {
                            // Finds the /W key, whether it is followed by a space or directly by
                            // '['.
                            int p = PDFUtils.msIndexof(ref ms, "/W ");
                            if (p == -1)
                                p = PDFUtils.msIndexof(ref ms, "/W[");
                            // Splits right after '['; ms keeps "/W[" and ss starts inside the
                            // array.
                            ms.Seek(p, SeekOrigin.Begin);
                            while (Convert.ToChar(ms.ReadByte()) != '[') ;
                            MemoryStream ss = PDFUtils.msSubstring(ms, (int)ms.Position);
                            ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                            ss.Seek(0, SeekOrigin.Begin);
                            // Collects the array text up to ']'; the step back leaves ']' at the
                            // start of the tail.
                            String strw = "";
                            char cha = Convert.ToChar(ss.ReadByte());
                            while (cha != ']')
                            {
                                strw += cha;
                                cha = Convert.ToChar(ss.ReadByte());
                            }
                            ss.Seek(-1, SeekOrigin.Current);
                            // Copies the leading separators, the first width and the separators
                            // after it unchanged.
                            string nn = "";
                            while ("1234567890".IndexOf(strw[0]) < 0)
                            {
                                nn += strw[0];
                                strw = strw.Substring(1);
                            }
                            while ("1234567890".IndexOf(strw[0]) > -1)
                            {
                                nn += strw[0];
                                strw = strw.Substring(1);
                            }
                            while ("1234567890".IndexOf(strw[0]) < 0)
                            {
                                nn += strw[0];
                                strw = strw.Substring(1);
                            }
                            // Replaces the first character of the middle width with "4" and keeps
                            // the rest. Example: " 1 2 1" becomes " 1 4 1".
                            nn += "4" + strw.Substring(1);
                            strw = nn;
                            ms.Seek(0, SeekOrigin.End);
                            // Appends the rebuilt widths and then the tail, which starts with ']'.
                            ms.Write(PDFUtils.StringtoBytes(strw), 0, strw.Length);
                            while (ss.Position < ss.Length)
                                ms.WriteByte((byte)ss.ReadByte());
                            ss.Close();
                            // With a predictor, /Columns must equal the new entry size, so it is
                            // recomputed as the sum of the rebuilt widths.
                            if (PDFUtils.msIndexof(ref ms, "/DecodeParms") != -1 && PDFUtils.msIndexof(ref ms, "/Predictor") != -1)
                            {
                                // Sums the widths. Example: " 1 4 1" gives 6.
                                string[] strr = strw.Split(' ');
                                int len = 0;
                                foreach (String s in strr)
                                    if (s != null && s != "")
                                        len += PDFUtils.IntParseFast(s);
                                // 12 is the length of "/DecodeParms" and 8 that of "/Columns", so
                                // the search resumes right after each key.
                                int ppp = PDFUtils.msIndexof(ref ms, "/DecodeParms") + 12;
                                ppp = PDFUtils.msIndexof(ref ms, "/Columns", ppp) + 8;
                                ms.Seek(ppp, SeekOrigin.Begin);
                                while ("1234567890".IndexOf(Convert.ToChar(ms.ReadByte())) < 0) ;
                                ms.Seek(-1, SeekOrigin.Current);
                                // Splits at the first digit of the old /Columns value, as with
                                // /Prev.
                                ss = PDFUtils.msSubstring(ms, (int)ms.Position);
                                ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                                ss.Seek(0, SeekOrigin.Begin);
                                // Subtracts one for each digit of the old /Columns value while
                                // skipping it.
                                while ("1234567890".IndexOf(Convert.ToChar(ss.ReadByte())) > -1)
                                    lenchange--;
                                ss.Seek(-1, SeekOrigin.Current);
                                // Adds the digit count of the new /Columns value.
                                lenchange += len.ToString().Length;
                                ms.Seek(0, SeekOrigin.End);
                                ms.Write(PDFUtils.StringtoBytes(len.ToString()), 0, len.ToString().Length);
                                while (ss.Position < ss.Length)
                                    ms.WriteByte((byte)ss.ReadByte());
                                ss.Close();
                            }

                        }
                        // Finds "/Length" (7 characters) and moves to the first digit of its
                        // value.
                        int p2 = PDFUtils.msIndexof(ref ms, "/Length") + 7;
                        ms.Seek(p2, SeekOrigin.Begin);
                        while ("1234567890".IndexOf(Convert.ToChar(ms.ReadByte())) < 0) ;
                        ms.Seek(-1, SeekOrigin.Current);
                        MemoryStream sss = PDFUtils.msSubstring(ms, (int)ms.Position);
                        ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                        int length = 0;
                        sss.Seek(0, SeekOrigin.Begin);
                        // Measures the old /Length token in the tail so that it can be replaced by
                        // the new data length.
                        try
                        {
                            // When /Length parses as a number, its digits are counted and skipped
                            // in the tail.
                            length += PDFUtils.IntParseFast(xref.Trailer["/Length"]).ToString().Length;
                            while ("1234567890".IndexOf(Convert.ToChar(sss.ReadByte())) > -1) ;
                            sss.Seek(-1, SeekOrigin.Current);
                        }
                        catch
                        {
                            // When parsing throws, the value is taken to run up to and including
                            // the next 'R'. The whole reference is counted and replaced by the
                            // direct number. Example: "12 0 R" counts 6 characters.
                            while (Convert.ToChar(sss.ReadByte()) != 'R')
                                length++;
                            length++;
                        }
                        // Removes the width of the old /Length token and adds that of the new
                        // number.
                        lenchange -= length;
                        // mss.Length is the new data length. It is written as a decimal number in
                        // place of the old token.
                        lenchange += mss.Length.ToString().Length;
                        ms.Seek(0, SeekOrigin.End);
                        foreach (char cch in mss.Length.ToString())
                            ms.WriteByte(Convert.ToByte(cch));
                        while (sss.Position < sss.Length)
                            ms.WriteByte((byte)sss.ReadByte());
                        sss.Close();
                        //move the position back to the stream so the xref chain can continue.
                        ms.Seek(0, SeekOrigin.Begin);
                        // Writes the patched dictionary through the "stream" keyword.
                        // msPositionEndswith throws if the keyword is missing, which ends the
                        // loop.
                        while (!msPositionEndswith(ref ms, "stream"))
                            newdoc.WriteByte((byte)ms.ReadByte());
                        //if the information has a \r\n and not a \n then we need to compensate for this!
                        if (ms.ReadByte() == '\r')
                            newdoc.WriteByte((byte)'\r');
                        else
                            ms.Seek(-1, SeekOrigin.Current);

                        // Copies whichever of \r and \n follow "stream", so the data starts after
                        // the same line ending as in the original.
                        if (ms.ReadByte() == '\n')
                            newdoc.WriteByte((byte)'\n');
                        else
                            ms.Seek(-1, SeekOrigin.Current);
                        // New entry data, predicted and/or compressed as above.
                        newdoc.Write(mss.ToArray(), 0, (int)mss.Length);
                        mss.Close();
                        //the full xref should be in the stream before the "endstream" tag. just move to it
                        ms.Seek(PDFUtils.IntParseFast(xref.Trailer["/Length"]), SeekOrigin.Current);
                        // Copies the rest of the old object: its "endstream" and "endobj" text.
                        while (ms.Position != ms.Length)
                            newdoc.WriteByte((byte)ms.ReadByte());
                        ms.Close();
                        //write the rest of the xref section
                        ms = new MemoryStream();
                        // "startxref" also ends with "xref", so a final startxref stops this scan
                        // as well as a table's "xref" keyword does.
                        while (!PDFUtils.msEndswith(ref ms, "xref") && !PDFUtils.msEndswith(ref ms, "obj")
                            && original.docstream.Position != original.docstream.Length)
                            ms.WriteByte((byte)original.docstream.ReadByte());
                        //had to do copy..
                        if (PDFUtils.msEndswith(ref ms, "startxref"))
                        {
                            // Reads through "%%EOF" so that the number between the keywords can be
                            // patched in memory.
                            while (!PDFUtils.msEndswith(ref ms, "%%EOF"))
                                ms.WriteByte(ReadOldByte());
                            ms.Seek(0, SeekOrigin.Begin);
                            // 9 is the length of "startxref"; the scan then skips whitespace to
                            // the first digit.
                            int p = PDFUtils.msIndexof(ref ms, "startxref") + 9;
                            ms.Seek(p, SeekOrigin.Begin);
                            while ("1234567890".IndexOf(Convert.ToChar(ms.ReadByte())) < 0) ;
                            ms.Seek(-1, SeekOrigin.Current);
                            // Splits at the first digit: ms keeps everything before the number and
                            // ss holds the number and the rest.
                            MemoryStream ss = PDFUtils.msSubstring(ms, (int)ms.Position);
                            ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                            ss.Seek(0, SeekOrigin.Begin);
                            char chf;
                            string maj = "";
                            // The do-while also collects the first non-digit; it is cut off below,
                            // and the stream steps back over it.
                            do
                            {
                                chf = Convert.ToChar(ss.ReadByte());
                                maj += chf;
                            }
                            while ("1234567890".IndexOf(chf) > -1);
                            ss.Seek(-1, SeekOrigin.Current);
                            maj = maj.Substring(0, maj.Length - 1);
                            // Old startxref value, shifted below with the same rule as the entry
                            // offsets.
                            int od = PDFUtils.IntParseFast(maj);
                            int additions = 0;
                            foreach (int[] sl in xxOffsets)
                            {
                                if (sl[0] < od)
                                    additions += sl[1];
                            }
                            int imgadditions = 0;
                            foreach (int[] sl in offsets)
                            {
                                if (sl[0] < od)
                                    imgadditions += sl[3];
                            }
                            // Adds the old digit count and subtracts the new one, so a longer
                            // number lowers lenchange.
                            lenchange += od.ToString().Length;
                            od += additions + imgadditions;
                            lenchange -= od.ToString().Length;
                            // A negative result falls back to the original value, and the digit
                            // bookkeeping is redone for it.
                            if (od < 0)
                            {
                                lenchange -= od.ToString().Length;
                                od = od = PDFUtils.IntParseFast(maj);
                                lenchange += od.ToString().Length;
                            }
                            // Appends the new number and the rest through "%%EOF", then writes the
                            // patched tail.
                            ms.Seek(0, SeekOrigin.End);
                            foreach (char cch in od.ToString())
                                ms.WriteByte(Convert.ToByte(cch));
                            while (ss.Position != ss.Length)
                                ms.WriteByte((byte)ss.ReadByte());
                            ms.Seek(0, SeekOrigin.Begin);
                            while (ms.Position < ms.Length)
                                newdoc.WriteByte((byte)ms.ReadByte());
                            ms.Close();
                        }
                        else
                            original.docstream.Seek((-1) * ms.Length, SeekOrigin.Current);

                        // Padding is "\r\n" plus (padding width - 2) spaces, where the width comes
                        // from this section's xxOffsets entry. lenchange then lengthens or
                        // shortens it. Example: width 12 and lenchange -3 give 9 characters.
                        int orgpadding =  xxOffsets[xrefidx][1] - 2;
                        string pad = "\r\n";
                        while (orgpadding > 0)
                        {
                            pad += " ";
                            orgpadding--;
                        }
                        // A negative lenchange trims the padding. A value below minus the padding
                        // length makes Substring throw.
                        if (lenchange < 0)
                        {
                            pad = pad.Substring(0, pad.Length + lenchange);
                        }
                        else
                            while (lenchange > 0)
                            {
                                pad += " ";
                                lenchange--;
                            }
                        // No padding is written when the source has been fully read.
                        if (original.docstream.Position != original.docstream.Length)
                            newdoc.Write(PDFUtils.StringtoBytes(pad), 0, pad.Length);
                    }
                    else if (xref.XReftype == PDFXref.XrefType.Table)
                    {
                        // A table section is rewritten line by line until the "trailer" line.
                        // Lines whose third space-separated field starts with 'n' or 'f' are
                        // entries, and their 10-digit offsets are shifted. Subsection headers and
                        // other lines are written back unchanged.
                        MemoryStream ms = ReadoldLineMS();
                        string strw = "";
                        // The loop ends on the line that starts with "trailer"; that line stays in
                        // ms for the trailer handling below.
                        while (!PDFUtils.msStartswith(ref ms, "trailer"))
                        {
                            strw = "";
                            foreach (byte b in ms.ToArray())
                                strw += Convert.ToChar(b);
                            // Splits only on spaces, so the line ending stays attached to the last
                            // field. Example: "0000001234 00000 n\r\n" gives "0000001234", "00000"
                            // and "n\r\n".
                            string[] strrr = strw.Split(' ');
                            // Both in-use ('n') and free ('f') entries have their first field
                            // shifted.
                            if (strrr.Length >= 3 && (strrr[2].StartsWith("n") || strrr[2].StartsWith("f")))
                            {
                                // The old field width is kept so that the new number can be
                                // left-padded with zeros to the same length.
                                int len = strrr[0].Length;
                                // Shift rule: add the calculator's shifts and every image size
                                // change whose position lies before this offset.
                                int addpos = PDFUtils.IntParseFast(strrr[0]);
                                int additions = 0;
                                foreach (int[] sl in xxOffsets)
                                {
                                    if (sl[0] < addpos)
                                        additions += sl[1];
                                }
                                int imgadditions = 0;
                                foreach (int[] sl in offsets)
                                {
                                    if (sl[0] < addpos)
                                        imgadditions += sl[3];
                                }
                                // Example: 1234, plus 56 from shifts before it, gives 1290 and is
                                // written as "0000001290".
                                addpos += additions + imgadditions;
                                // A negative shifted value keeps the original offset.
                                if (addpos < 0)
                                    addpos = PDFUtils.IntParseFast(strrr[0]);
                                // A number with more digits than the original is written in full,
                                // which makes the line longer.
                                strrr[0] = addpos.ToString();
                                // Left-pads with zeros back to the old width.
                                while (strrr[0].Length < len)
                                    strrr[0] = "0" + strrr[0];
                                strw = strrr[0] + " " + strrr[1] + " " + strrr[2];
                            }

                            // Any fields after the third, such as a line ending split off by a
                            // trailing space, are appended again with their separators.
                            for (int y = 3; y < strrr.Length; y++)
                                strw = strw + " " + strrr[y];
                            // The line goes out with its original line ending, which is still
                            // inside its last field.
                            newdoc.Write(PDFUtils.StringtoBytes(strw), 0, strw.Length);

                            // Reads the next line; an end of file before "trailer" makes
                            // ReadOldByte throw.
                            ms = ReadoldLineMS();
                        }

                        // Continues from the "trailer" line until "xref", which is either the
                        // final "startxref" or the next section's "xref" keyword.
                        while (!PDFUtils.msEndswith(ref ms, "xref"))
                            ms.WriteByte(ReadOldByte());
                        // The keyword is not "startxref", so it belongs to the next section. Its
                        // four bytes go back to the source and out of ms, and the next iteration
                        // copies them.
                        if (!PDFUtils.msEndswith(ref ms, "startxref"))
                        {
                            original.docstream.Seek(-4, SeekOrigin.Current);
                            ms = PDFUtils.msSubstring(ms, 0, (int)ms.Length - 4);
                        }
                        // Here lenchange counts digits saved in the trailer. Those bytes, plus
                        // ten, become spaces before the closing ">>".
                        int lenchange = 0;
                        // /Prev in the trailer gets the same shift as the entry offsets.
                        if (xref.Trailer["/Prev"] != null)
                        {
                            int rrr2 = PDFUtils.IntParseFast(xref.Trailer["/Prev"]);
                            int additions = 0;
                            foreach (int[] cv in xxOffsets){
                                if (cv[0] < rrr2)
                                    additions += cv[1];
                            }
                            int imgadditions = 0;
                            foreach (int[] cv in offsets)
                            {
                                if (cv[0] < rrr2)
                                    imgadditions += cv[3];
                            }
                            // Adds the old digit count and subtracts the new one after shifting,
                            // so a longer value reduces the spaces inserted later.
                            lenchange += rrr2.ToString().Length;
                            rrr2 += additions + imgadditions;
                            lenchange -= rrr2.ToString().Length;
                            // A negative result falls back to the unshifted value, and the digit
                            // count is redone for it.
                            if (rrr2 < 0)
                            {
                                lenchange += rrr2.ToString().Length;
                                rrr2 = PDFUtils.IntParseFast(xref.Trailer["/Prev"]);
                                lenchange -= rrr2.ToString().Length;
                            }

                            // Same splice as in the stream branch: split at the value's first
                            // digit, drop the old digits, append the new value and the tail.
                            int p = PDFUtils.msIndexof(ref ms, "/Prev") + 5;
                            ms.Seek(p, SeekOrigin.Begin);
                            while ("1234567890".IndexOf(Convert.ToChar(ms.ReadByte())) < 0) ;
                            ms.Seek(-1, SeekOrigin.Current);
                            MemoryStream ss = PDFUtils.msSubstring(ms, (int)ms.Position);
                            ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                            ss.Seek(0, SeekOrigin.Begin);
                            while ("1234567890".IndexOf(Convert.ToChar((byte)ss.ReadByte())) > -1) ;
                            ss.Seek(-1, SeekOrigin.Current);
                            ms.Seek(0, SeekOrigin.End);
                            foreach (char cch in rrr2.ToString())
                                ms.WriteByte(Convert.ToByte(cch));

                            while (ss.Position != ss.Length)
                                ms.WriteByte((byte)ss.ReadByte());
                            ss.Close();
                        }
                        if (xref.Trailer["/XRefStm"] != null)
                        {
                            // /XRefStm, the offset of the companion xref stream, is shifted so
                            // that it still points at that object.
                            int rrr2 = PDFUtils.IntParseFast(xref.Trailer["/XRefStm"]);
                            int additions = 0;
                            foreach (int[] cv in xxOffsets)
                            {
                                if (cv[0] < rrr2)
                                    additions += cv[1];
                            }
                            // The old value's digit count is added before shifting; the new count
                            // is subtracted after the shift below.
                            lenchange += rrr2.ToString().Length;
                            if (rrr2 < 0)
                            {
                                lenchange += rrr2.ToString().Length;
                                rrr2 = PDFUtils.IntParseFast(xref.Trailer["/XRefStm"]);
                                lenchange -= rrr2.ToString().Length;
                            }
                            int imgadditions = 0;
                            foreach (int[] cv in offsets)
                            {
                                if (cv[0] < rrr2)
                                    imgadditions += cv[3];
                            }
                            // The image size changes are added here.
                            rrr2 += additions + imgadditions;
                            lenchange -= rrr2.ToString().Length;
                            // 8 is the length of "/XRefStm"; the splice then replaces the old
                            // digits with the new value.
                            int p = PDFUtils.msIndexof(ref ms, "/XRefStm") + 8;
                            ms.Seek(p, SeekOrigin.Begin);
                            while ("1234567890".IndexOf(Convert.ToChar(ms.ReadByte())) < 0) ;
                            ms.Seek(-1, SeekOrigin.Current);
                            MemoryStream ss = PDFUtils.msSubstring(ms, (int)ms.Position);
                            ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                            ss.Seek(0, SeekOrigin.Begin);
                            while ("1234567890".IndexOf(Convert.ToChar((byte)ss.ReadByte())) > -1) ;
                            ss.Seek(-1, SeekOrigin.Current);
                            ms.Seek(0, SeekOrigin.End);
                            foreach (char cch in rrr2.ToString())
                                ms.WriteByte(Convert.ToByte(cch));

                            while (ss.Position != ss.Length)
                                ms.WriteByte((byte)ss.ReadByte());
                            ss.Close();
                        }

                        // Splits the trailer at its last ">>": ms2 is the dictionary body before
                        // it, and ms is ">>" and whatever follows.
                        int startxref = PDFUtils.msLastindexof(ref ms, ">>");

                        MemoryStream ms2 = PDFUtils.msSubstring(ms, 0, startxref);
                        ms = PDFUtils.msSubstring(ms, startxref);
                        // The last section ends in "startxref". Its number is still in the source,
                        // so it is read from there rather than from ms.
                        if (PDFUtils.msEndswith(ref ms, "startxref"))
                        {
                            // The startxref value stored in the section is shifted with the same
                            // rule and gets the same digit bookkeeping.
                            int rrr = PDFUtils.IntParseFast(xref.Startxref);
                            int additions = 0;
                            foreach (int[] cv in xxOffsets)
                            {
                                if (cv[0] < rrr)
                                    additions += cv[1];
                            }
                            lenchange += rrr.ToString().Length;
                            int imgadditions = 0;
                            foreach (int[] cv in offsets)
                            {
                                if (cv[0] < rrr)
                                    imgadditions += cv[3];
                            }
                            rrr += additions + imgadditions;
                            lenchange -= rrr.ToString().Length;
                            if (rrr < 0)
                            {
                                lenchange += rrr.ToString().Length;
                                rrr = PDFUtils.IntParseFast(xref.Startxref);
                                lenchange -= rrr.ToString().Length;
                            }

                            char ch2 = ' ';
                            // Copies the whitespace after "startxref" into ms and stops on the
                            // first digit without keeping it.
                            while ("1234567890".IndexOf(ch2) < 0)
                            {
                                ch2 = Convert.ToChar(original.docstream.ReadByte());
                                if ("1234567890".IndexOf(ch2) < 0)
                                    ms.WriteByte(Convert.ToByte(ch2));
                            }
                            // Skips the remaining digits of the old value; the step back leaves
                            // the first non-digit, usually the line before "%%EOF", in the source.
                            while ("1234567890".IndexOf(ch2) > -1)
                            {
                                ch2 = Convert.ToChar(original.docstream.ReadByte());
                            }
                            original.docstream.Seek(-1, SeekOrigin.Current);

                            // Appends the new value; the rest of the file is copied later from the
                            // source position.
                            ms.Write(PDFUtils.StringtoBytes(rrr.ToString()), 0, rrr.ToString().Length);
                        }
                        // Ten spaces plus the net digits saved are inserted before ">>". Example:
                        // /Prev gaining one digit gives 9 spaces; a value of -10 or less inserts
                        // none.
                        lenchange += 10;
                        while (lenchange > 0)
                        {
                            ms2.WriteByte(Convert.ToByte(' '));
                            lenchange--;
                        }
                        // Writes the padded dictionary body and then ">>" with its tail.
                        ms2.Seek(0, SeekOrigin.Begin);
                        while (ms2.Position < ms2.Length)
                            newdoc.WriteByte((byte)ms2.ReadByte());
                        ms.Seek(0, SeekOrigin.Begin);
                        while (ms.Position < ms.Length)
                            newdoc.WriteByte((byte)ms.ReadByte());
                        ms2.Close();
                        ms.Close();
                    }
                    // The section is done; the merge moves to the next one.
                    xrefidx++;
                }
                else if (original.docstream.Position <= imgpos)
                {
                    //move to the position of the image
                    while (original.docstream.Position != imgpos)
                    {
                        // Third case: every section has been written, and an image lies after the
                        // last one. The copy goes up to it and the dummy is spliced as in the
                        // first branch.
                        bufferlen = imgpos - (int)original.docstream.Position;
                        if (bufferlen > BLOCKSIZE)
                            bufferlen = BLOCKSIZE;
                        original.docstream.Read(buffer, 0, bufferlen);
                        newdoc.Write(buffer, 0, bufferlen);
                    }
                    // Skips the old object just as in the first branch.
                    original.docstream.Position = imgend;
                    PDFObject img = (PDFObject)ht[imgoffset[2]];
                    PDFImageEncoder ienc = new PDFImageEncoder(fakeimage, PDFImageEncoder.Compression.Flate);
                    ienc.AutoFit = false;
                    ienc.CanvasColor = Color.White;
                    ienc.KeepAspectRatio = false;
                    PDFObject rimg = ienc.MakeCompatibleDummyImageObject(img, original, 5, 5);
                    string t2 = img.Id + " 0 obj\n" + rimg.Dictionary + "\nstream\n";
                    newdoc.Write(PDFUtils.StringtoBytes(t2), 0, t2.Length);
                    newdoc.Write(rimg.Data, 0, rimg.Data.Length);
                    newdoc.Write(PDFUtils.StringtoBytes(o), 0, o.Length);
                    // If neither this nor the earlier branches apply, no index advances.
                    imgidx++;
                }
            }

            //write the rest
            while (original.docstream.Position < original.docstream.Length)
            {
                // Copies whatever is left after the last section or image, in blocks, until end of
                // stream.
                bufferlen = (int)original.docstream.Length - (int)original.docstream.Position;
                if (bufferlen > BLOCKSIZE)
                    bufferlen = BLOCKSIZE;
                original.docstream.Read(buffer, 0, bufferlen);
                newdoc.Write(buffer, 0, bufferlen);
            }

            #endregion
        }

        /// <summary>
        /// Replaces a single object with imageobject's dictionary and data under replaceobject's
        /// Id. It uses the same measure-then-copy scheme as ReplaceImages, but with one span. An
        /// offset is moved by offsetchange only when it lies strictly after imgpos, so the replaced
        /// object itself keeps its offset.
        /// </summary>
        public void ReplaceImage(PDFObject replaceobject, PDFObject imageobject)
        {
            // The new object keeps the old object number, so references elsewhere in the file stay
            // valid.
            int origimageid = replaceobject.Id;
            int imgpos = replaceobject.Offset;
            // Header of the new object; the generation is always 0.
            string t1 = origimageid + " 0 obj\n" + imageobject.Dictionary + "\nstream\n";
            // Closing text; its length is part of newlen.
            string o = "\nendstream\nendobj";
            // Byte length of the new object, taking one byte per character for the text parts.
            int newlen = t1.Length + imageobject.Data.Length + o.Length;
            // Old stream data length from /Length, used to skip the data instead of scanning it.
            int objlen = original.findLength(replaceobject.Dictionary);
            //move to the length
            original.docstream.Seek(imgpos, SeekOrigin.Begin);
            char ch = ' ';
            while ((ch = Convert.ToChar(original.docstream.ReadByte())) != '<') ;
            original.docstream.Seek(-1, SeekOrigin.Current);
            original.ReadBrackets();
            MemoryStream stt = new MemoryStream();
            while (!PDFUtils.msEndswith(ref stt, "stream"))
                stt.WriteByte(ReadOldByte());
            // Unlike ReplaceImages, this scan also accepts a lone \r after "stream". A \r is
            // followed by one more byte, which is kept if it is \n and pushed back otherwise.
            while (!PDFUtils.msEndswith(ref stt, "\n"))
            {
                // Checked before reading another byte, so a \r ending the line is not followed by
                // scanning into the data.
                if (PDFUtils.msEndswith(ref stt, "\r"))
                {
                    // Raw ReadByte here: at end of stream it gives -1, which the cast turns into
                    // 0xFF and the push-back undoes.
                    stt.WriteByte((Byte)original.docstream.ReadByte());
                    if (PDFUtils.msEndswith(ref stt, "\n"))
                        break;
                    // The byte after \r is data, so it is returned to the source.
                    original.docstream.Seek(-1, SeekOrigin.Current);
                    break;
                }

                stt.WriteByte(ReadOldByte());
            }

            // Skips the old data by its /Length; "endstream" and "endobj" follow.
            original.docstream.Seek(objlen, SeekOrigin.Current);
            stt = new MemoryStream();
            while (!PDFUtils.msEndswith(ref stt, "endobj"))
                stt.WriteByte(ReadOldByte());
            int endpos = (int)original.docstream.Position;

            // Example: new object 500 bytes, old span 1200 bytes: offsetchange is -700 for
            // everything after imgpos.
            int offsetchange = newlen - (endpos - imgpos);
            stt.Close();

            //if the document has bad indexes...
            //we just keep reading thedoc unaltered till we find the image
            //then keep reading till we hit the end of the image data...
            if (original.BadIndexes)
            {
                // Bad-index fallback: copy up to the object, write the new one, copy the rest. No
                // cross-reference data is touched.
                original.docstream.Seek(0, SeekOrigin.Begin);
                while (original.docstream.Position != imgpos)
                    newdoc.WriteByte(ReadOldByte());

                // Jumps just past the old "endobj" before writing, so the old body is never
                // copied.
                original.docstream.Seek(endpos, SeekOrigin.Begin);
                newdoc.Write(PDFUtils.StringtoBytes(t1), 0, t1.Length);
                newdoc.Write(imageobject.Data, 0, imageobject.Data.Length);
                newdoc.Write(PDFUtils.StringtoBytes(o), 0, o.Length);
                while (original.docstream.Position != original.docstream.Length)
                    newdoc.WriteByte((byte)original.docstream.ReadByte());
                return;
            }

            //else we need to create a new set of xrefs
            //get the old xrefs...
            List<PDFXref> newxrefs = new List<PDFXref>();
            // Collects the sections in ascending offset order, with hybrid /XRefStm streams
            // decoded and inserted as in ReplaceImages.
            foreach (PDFXref x in original.xrefs)
            {
                int idx = 0;
                for (int y = 0; y < newxrefs.Count; y++)
                {
                    if (x.Offset <= newxrefs[y].Offset)
                        break;
                    idx = y + 1;
                }
                newxrefs.Insert(idx, x);
                if (x.Trailer["/XRefStm"] != null)
                {
                    // Offset of the companion xref stream, as written in the original file.
                    int xrpos = PDFUtils.IntParseFast(x.Trailer["/XRefStm"]);
                    PDFXref x2 = new PDFXref(xrpos);
                    x2.XReftype = PDFXref.XrefType.Stream;
                    original.docstream.Seek(xrpos, SeekOrigin.Begin);
                    int ignored;
                    PDFDictionary stm;
                    original.ReadObjectHeader(out ignored, out stm);
                    int xlen = original.findLength(stm);
                    original.docstream.Seek(xrpos, SeekOrigin.Begin);
                    byte[] data = original.ReadStream(xlen);
                    // XrefDecode builds the section from this object, and its dictionary becomes
                    // the trailer used during rewriting.
                    PDFObject x3 = new PDFObject(xrpos, origimageid, stm, data);
                    x2 = PDFObjectDecoder.XrefDecode(x3, original);
                    x2.Trailer = stm;
                    idx = 0;
                    for (int y = 0; y < newxrefs.Count; y++)
                    {
                        if (x2.Offset <= newxrefs[y].Offset)
                            break;
                        idx = y + 1;
                    }
                    newxrefs.Insert(idx, x2);
                }

            }

            #region Offset Corrections

            // getOffsets receives the sections, the image position and the size change; its result
            // is shared through xxOffsets.
            xxOffsets = PDFOffsetCalculator.getOffsets(ref newxrefs, imgpos, this, offsetchange);

            #endregion

            #region Xref Updating and writing to newdoc

            // Forward copy in 8192-byte blocks, section by section. The new object is written
            // during the first section that lies after imgpos, or after the loop if no section
            // does.
            original.docstream.Seek(0, SeekOrigin.Begin);
            int BLOCKSIZE = 8192;
            int bufferlen = 0;
            byte[] buffer = new byte[BLOCKSIZE];
            // The index i also selects this section's padding entry in xxOffsets, so newxrefs and
            // xxOffsets must line up.
            for (int i = 0; i < newxrefs.Count; i++)
            {
                PDFXref xref = newxrefs[i];
                // The image is not written in this iteration when it lies after this section or
                // has already been written. Otherwise it is spliced in before the section.
                if (imgpos > xref.Offset || original.docstream.Position > imgpos)
                {
                    //read everythincg up the the xref offset unedited
                    while (original.docstream.Position != xref.Offset)
                    {
                        // Copies in blocks that stop exactly at the section offset.
                        bufferlen = xref.Offset - (int)original.docstream.Position;
                        if (bufferlen > BLOCKSIZE)
                            bufferlen = BLOCKSIZE;
                        original.docstream.Read(buffer, 0, bufferlen);
                        newdoc.Write(buffer, 0, bufferlen);
                    }
                }
                else
                {
                    // The image lies before this section and has not been written yet: copy up to
                    // it first.
                    while (original.docstream.Position != imgpos)
                    {
                        bufferlen = imgpos - (int)original.docstream.Position;
                        if (bufferlen > BLOCKSIZE)
                            bufferlen = BLOCKSIZE;
                        original.docstream.Read(buffer, 0, bufferlen);
                        newdoc.Write(buffer, 0, bufferlen);
                    }
                    // Skips the old body and continues from just past its "endobj".
                    original.docstream.Position = endpos;
                    // New header, data and closing text, matching newlen.
                    newdoc.Write(PDFUtils.StringtoBytes(t1), 0, t1.Length);
                    newdoc.Write(imageobject.Data, 0, imageobject.Data.Length);
                    newdoc.Write(PDFUtils.StringtoBytes(o), 0, o.Length);
                    //read the rest untill the xref offset
                    while (original.docstream.Position != xref.Offset)
                    {
                        // Then copies the bytes between the end of the old object and this
                        // section.
                        bufferlen = xref.Offset - (int)original.docstream.Position;
                        if (bufferlen > BLOCKSIZE)
                            bufferlen = BLOCKSIZE;
                        original.docstream.Read(buffer, 0, bufferlen);
                        newdoc.Write(buffer, 0, bufferlen);
                    }
                }

                // Xref stream rewrite, following the same steps as in ReplaceImages. Only the
                // shift rule differs: shifts from xxOffsets for positions before the offset, plus
                // offsetchange when the original value lies after imgpos.
                if (xref.XReftype == PDFXref.XrefType.Stream)
                {
                    //get the object as its gonig to differn in length now.
                    MemoryStream ms = new MemoryStream();
                    while (!PDFUtils.msEndswith(ref ms, "endobj"))
                        ms.WriteByte(ReadOldByte());
                    //modify the... len its gonna beetc.
                    int origlen = (int)ms.Length;

                    //entry widths
                    string strwwid = xref.Trailer["/W"];
                    strwwid = strwwid.Substring(1, strwwid.Length - 2).Trim();
                    while (strwwid.IndexOf("  ") > -1) strwwid = strwwid.Replace("  ", " ");
                    // Here the middle width itself is raised to at least 4, so the widened size is
                    // also what the arrays below use.
                    uint[] wwid = new uint[]{
                            (uint)PDFUtils.IntParseFast( strwwid.Split(' ')[0]),
                            (uint)PDFUtils.IntParseFast(strwwid.Split(' ')[1])<4?4:(uint)PDFUtils.IntParseFast(strwwid.Split(' ')[1]),
                            (uint)PDFUtils.IntParseFast(strwwid.Split(' ')[2])};

                    // Entry size used as the predictor row length. Example: /W [1 2 2] gives 1 + 4
                    // + 2 = 7.
                    uint xrlength = wwid[0] + (wwid[1] < 4 ? 4 : wwid[1]) + wwid[2];
                    MemoryStream mss = new MemoryStream();

                    //this will be all the crossreads..
                    foreach (XrefEntry xe in xref.XRefs)
                    {
                        // The type field has no zero-width check here, so a type width of 0 makes
                        // b5[0] throw.
                        byte[] b5 = new byte[wwid[0]];
                        byte[] b61 = new byte[wwid[1] < 4 ? 4 : wwid[1]];
                        byte[] b7 = new byte[wwid[2]];
                        // The type sits in byte 0, and the reverse makes it the last byte
                        // (big-endian).
                        b5[0] = xe.TypeN;
                        Array.Reverse(b5);
                        uint r2 = (uint)xe.GenNo;
                        //got to convert to a byte array with 2 bytes
                        for (int y2 = 0; y2 < b7.Length; y2++)
                        {
                            b7[y2] = (byte)(r2 & 0xff);
                            r2 = r2 >> 8;
                        }
                        Array.Reverse(b7);

                        r2 = (uint)xe.Offset;
                        // Entries with Type 'c' keep their value; the rest are shifted as byte
                        // offsets.
                        if (xe.Type != 'c')
                        {
                            int add = 0;
                            foreach (int[] cv in xxOffsets)
                            {
                                if (cv[0] < r2)
                                    add += cv[1];
                            }
                            // Adds the calculator's shifts for positions before the offset.
                            r2 += (uint)add;
                            // r2 - add is evaluated as a long and equals the original offset. A
                            // negative offsetchange wraps when added to the uint, which works out
                            // to a subtraction. Example: 5000 + 40 with image at 1200 and change
                            // -700 gives 4340.
                            if (r2 - add > imgpos)
                                r2 += (uint)offsetchange;
                            if (r2 < 0)
                                r2 = (uint)xe.Offset;
                        }
                        // Writes the offset big-endian into the widened field.
                        for (int y2 = 0; y2 < b61.Length; y2++)
                        {
                            b61[y2] = (byte)(r2 & 0xff);
                            r2 = r2 >> 8;
                        }
                        Array.Reverse(b61);

                        mss.Write(b5, 0, b5.Length);
                        mss.Write(b61, 0, b61.Length);
                        mss.Write(b7, 0, b7.Length);
                    }

                    string flter = original.findFilter(xref.Trailer);
                    PDFDictionary subparms = null;
                    int pred = -1;
                    if (xref.Trailer.DecodeParms != null)
                    {
                        subparms = xref.Trailer.DecodeParms[0];
                        pred = subparms.Predictor;
                    }
                    // Any predictor of 10 or more leads to re-encoding with the Up filter, one row
                    // per entry.
                    if (pred >= 10)
                    {
						mss = predictorIt(mss.ToArray(), xrlength);
					}

					// Only /FlateDecode streams are re-compressed, at level 5; with other filters
					// the raw entry bytes are written.
					if (flter == "/FlateDecode")
                    {
                        MemoryStream uncomp = new MemoryStream();
                        ZDeflaterOutputStream outputstream = new ZDeflaterOutputStream(uncomp, 5);
                        outputstream.Write(mss.ToArray(), 0, (int)mss.Length);
                        outputstream.Finish();
                        mss = uncomp;
                    }
                    // Positive lenchange means the object shrank, and the padding below grows by
                    // that much.
                    int lenchange = 0;
                    string rr = xref.Trailer["/Length"];
                    lenchange += rr.Length - mss.Length.ToString().Length;
                    lenchange += PDFUtils.IntParseFast(rr) - (int)mss.Length;
                    // /Prev is shifted with this method's rule, and its text is spliced in place
                    // of the old digits.
                    if (xref.Trailer["/Prev"] != null)
                    {
                        string rrr = xref.Trailer["/Prev"];
                        int rrr2 = PDFUtils.IntParseFast(xref.Trailer["/Prev"]);
                        int additions = 0;
                        foreach (int[] cv in xxOffsets)
                        {
                            if (cv[0] < rrr2)
                                additions += cv[1];
                        }
                        rrr2 += additions;
                        // The shift applies only when the unshifted value lies after the replaced
                        // object.
                        if (rrr2 - additions > imgpos)
                            rrr2 += offsetchange;
                        lenchange += rrr.Length - rrr2.ToString().Length;
                        if (rrr2 < 0)
                        {
                            lenchange -= rrr.Length - rrr2.ToString().Length;
                            rrr2 = PDFUtils.IntParseFast(xref.Trailer["/Prev"]);
                        }
                        int p = PDFUtils.msIndexof(ref ms, "/Prev") + 5;
                        ms.Seek(p, SeekOrigin.Begin);
                        while ("1234567890".IndexOf(Convert.ToChar(ms.ReadByte())) < 0) ;
                        ms.Seek(-1, SeekOrigin.Current);
                        MemoryStream ss = PDFUtils.msSubstring(ms, (int)ms.Position);
                        ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                        ss.Seek(0, SeekOrigin.Begin);
                        while ("1234567890".IndexOf(Convert.ToChar(ss.ReadByte())) > -1) ;
                        ss.Seek(-1, SeekOrigin.Current);
                        ms.Seek(0, SeekOrigin.End);
                        foreach (char cch in rrr2.ToString())
                            ms.WriteByte(Convert.ToByte(cch));

                        while (ss.Position < ss.Length)
                            ms.WriteByte((byte)ss.ReadByte());
                        ss.Close();
                    }
                    // /W is tested for a middle width under 4, as in ReplaceImages.
                    string strwid = xref.Trailer["/W"];
                    // Split on single spaces; the second piece is taken as the middle width.
                    string[] wid = strwid.Substring(1, strwid.Length - 2).Split(' ');
                    // Rewrites the middle width to 4 in the dictionary text so that it matches the
                    // entries written above.
                    if (PDFUtils.IntParseFast(wid[1]) < 4)
                    {
                        int p = PDFUtils.msIndexof(ref ms, "/W ");
                        if (p == -1)
                            p = PDFUtils.msIndexof(ref ms, "/W[");
                        ms.Seek(p, SeekOrigin.Begin);
                        while (Convert.ToChar(ms.ReadByte()) != '[') ;
                        MemoryStream ss = PDFUtils.msSubstring(ms, (int)ms.Position);
                        ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                        ss.Seek(0, SeekOrigin.Begin);
                        String strw = "";
                        char cha = Convert.ToChar(ss.ReadByte());
                        while (cha != ']')
                        {
                            strw += cha;
                            cha = Convert.ToChar(ss.ReadByte());
                        }
                        ss.Seek(-1, SeekOrigin.Current);
                        string nn = "";
                        while ("1234567890".IndexOf(strw[0]) < 0)
                        {
                            nn += strw[0];
                            strw = strw.Substring(1);
                        }
                        while ("1234567890".IndexOf(strw[0]) > -1)
                        {
                            nn += strw[0];
                            strw = strw.Substring(1);
                        }
                        while ("1234567890".IndexOf(strw[0]) < 0)
                        {
                            nn += strw[0];
                            strw = strw.Substring(1);
                        }
                        // Example: " 1 2 2" becomes " 1 4 2"; only the first character of the
                        // middle width is replaced.
                        nn += "4" + strw.Substring(1);
                        strw = nn;
                        ms.Seek(0, SeekOrigin.End);
                        ms.Write(PDFUtils.StringtoBytes(strw), 0, strw.Length);
                        while (ss.Position < ss.Length)
                            ms.WriteByte((byte)ss.ReadByte());
                        ss.Close();

                        // With a predictor, /Columns is set to the sum of the new widths, for
                        // example 7 for " 1 4 2".
                        if (PDFUtils.msIndexof(ref ms, "/DecodeParms") != -1 && PDFUtils.msIndexof(ref ms, "/Predictor") != -1)
                        {
                            string[] strr = strw.Split(' ');

                            int len = 0;
                            foreach (String s in strr)
                                if (s != null && s != "")
                                    len += PDFUtils.IntParseFast(s);
                            int ppp = PDFUtils.msIndexof(ref ms, "/DecodeParms") + 12;
                            ppp = PDFUtils.msIndexof(ref ms, "/Columns", ppp) + 8;
                            ms.Seek(ppp, SeekOrigin.Begin);
                            while ("1234567890".IndexOf(Convert.ToChar(ms.ReadByte())) < 0) ;
                            ms.Seek(-1, SeekOrigin.Current);
                            ss = PDFUtils.msSubstring(ms, (int)ms.Position);
                            ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                            ss.Seek(0, SeekOrigin.Begin);
                            while ("1234567890".IndexOf(Convert.ToChar(ss.ReadByte())) > -1)
                                lenchange--;
                            ss.Seek(-1, SeekOrigin.Current);
                            lenchange += len.ToString().Length;
                            ms.Seek(0, SeekOrigin.End);
                            ms.Write(PDFUtils.StringtoBytes(len.ToString()), 0, len.ToString().Length);
                            while (ss.Position < ss.Length)
                                ms.WriteByte((byte)ss.ReadByte());
                            ss.Close();
                        }
                    }
                    // Replaces the /Length token with the new data length; an indirect reference
                    // up to 'R' is replaced by the direct number.
                    int p2 = PDFUtils.msIndexof(ref ms, "/Length") + 7;
                    ms.Seek(p2, SeekOrigin.Begin);
                    while ("1234567890".IndexOf(Convert.ToChar(ms.ReadByte())) < 0) ;
                    ms.Seek(-1, SeekOrigin.Current);
                    MemoryStream sss = PDFUtils.msSubstring(ms, (int)ms.Position);
                    ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                    int length = 0;
                    sss.Seek(0, SeekOrigin.Begin);
                    // The try branch handles a direct number; a parse failure moves to counting
                    // characters up to 'R'.
                    try
                    {
                        length += PDFUtils.IntParseFast(xref.Trailer["/Length"]).ToString().Length;
                        while ("1234567890".IndexOf(Convert.ToChar(sss.ReadByte())) > -1) ;
                        sss.Seek(-1, SeekOrigin.Current);
                    }
                    catch
                    {
                        while (Convert.ToChar(sss.ReadByte()) != 'R')
                            length++;
                        length++;
                    }
                    lenchange -= length;
                    lenchange += mss.Length.ToString().Length;
                    ms.Seek(0, SeekOrigin.End);
                    foreach (char cch in mss.Length.ToString())
                        ms.WriteByte(Convert.ToByte(cch));
                    while (sss.Position < sss.Length)
                        ms.WriteByte((byte)sss.ReadByte());
                    sss.Close();
                    //move the position back to the stream so the xref chain can continue.
                    ms.Seek(0, SeekOrigin.Begin);
                    // Writes the dictionary through "stream", then the same line ending as the
                    // original.
                    while (!msPositionEndswith(ref ms, "stream"))
                        newdoc.WriteByte((byte)ms.ReadByte());
                    //if the information has a \r\n and not a \n then we need to compensate for this!
                    if (ms.ReadByte() == '\r')
                        newdoc.WriteByte((byte)'\r');
                    else
                        ms.Seek(-1, SeekOrigin.Current);

                    if (ms.ReadByte() == '\n')
                        newdoc.WriteByte((byte)'\n');
                    else
                        ms.Seek(-1, SeekOrigin.Current);
                    newdoc.Write(mss.ToArray(), 0, (int)mss.Length);
                    mss.Close();
                    //the full xref should be in the stream before the "endstream" tag. just move to it
                    ms.Seek(PDFUtils.IntParseFast(xref.Trailer["/Length"]), SeekOrigin.Current);
                    while (ms.Position != ms.Length)
                        newdoc.WriteByte((byte)ms.ReadByte());
                    ms.Close();
                    //write the rest of the xref section
                    ms = new MemoryStream();
                    // Reads ahead for a "startxref" tail right after this object; any other stop
                    // pushes the bytes back to the source.
                    while (!PDFUtils.msEndswith(ref ms, "xref") && !PDFUtils.msEndswith(ref ms, "obj")
                        && original.docstream.Position != original.docstream.Length)
                        ms.WriteByte((byte)original.docstream.ReadByte());
                    //had to do copy..
                    if (PDFUtils.msEndswith(ref ms, "startxref"))
                    {
                        while (!PDFUtils.msEndswith(ref ms, "%%EOF"))
                            ms.WriteByte(ReadOldByte());
                        ms.Seek(0, SeekOrigin.Begin);
                        int p = PDFUtils.msIndexof(ref ms, "startxref") + 9;
                        ms.Seek(p, SeekOrigin.Begin);
                        while ("1234567890".IndexOf(Convert.ToChar(ms.ReadByte())) < 0) ;
                        ms.Seek(-1, SeekOrigin.Current);
                        MemoryStream ss = PDFUtils.msSubstring(ms, (int)ms.Position);
                        ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                        ss.Seek(0, SeekOrigin.Begin);
                        char chf;
                        string maj = "";
                        do
                        {
                            chf = Convert.ToChar(ss.ReadByte());
                            maj += chf;
                        }
                        while ("1234567890".IndexOf(chf) > -1);
                        ss.Seek(-1, SeekOrigin.Current);
                        maj = maj.Substring(0, maj.Length - 1);
                        // The old startxref value; it is shifted with this method's rule below.
                        int od = PDFUtils.IntParseFast(maj);
                        int additions = 0;
                        foreach (int[] sl in xxOffsets)
                        {
                            if (sl[0] < od)
                                additions += sl[1];
                        }
                        lenchange += od.ToString().Length;
                        // The calculator's shifts come first; offsetchange is added only when the
                        // original value lies after imgpos.
                        od += additions;
                        // Example: startxref 9000, no calculator shift, image at 1200 with change
                        // -700: 8300, and the digit count is unchanged.
                        if (od - additions > imgpos)
                            od += offsetchange;
                        lenchange -= od.ToString().Length;
                        if (od < 0)
                        {
                            lenchange -= od.ToString().Length;
                            od = od = PDFUtils.IntParseFast(maj);
                            lenchange += od.ToString().Length;
                        }

                        ms.Seek(0, SeekOrigin.End);
                        foreach (char cch in od.ToString())
                            ms.WriteByte(Convert.ToByte(cch));
                        while (ss.Position != ss.Length)
                            ms.WriteByte((byte)ss.ReadByte());
                        ms.Seek(0, SeekOrigin.Begin);
                        while (ms.Position < ms.Length)
                            newdoc.WriteByte((byte)ms.ReadByte());
                        ms.Close();
                    }
                    else
                        original.docstream.Seek((-1) * ms.Length, SeekOrigin.Current);

                    // Base padding: "\r\n" plus (width - 2) spaces, the width coming from this
                    // section's xxOffsets entry.
                    int orgpadding =  xxOffsets[i][1] - 2;
                    string pad = "\r\n";
                    while (orgpadding > 0)
                    {
                        pad += " ";
                        orgpadding--;
                    }
                    // While lenchange exceeds the current number of spaces, one space is added and
                    // lenchange drops by one. Example: 10 spaces and lenchange 15 stop at 13
                    // spaces and lenchange 12.
                    while (lenchange > pad.Length - 2)
                    {
                        pad += " ";
                        lenchange--;
                    }
                    // Checked after the loop above has balanced the values; a value still above
                    // the spaces throws.
                    if (lenchange > pad.Length - 2)
                        throw new Exception("xrefstmpadding needs to be larger");
                    // A negative lenchange trims the padding, but never below the bare "\r\n".
                    if (lenchange < 0)
                    {
                        // Trimming that would cut into "\r\n" leaves just the line break instead.
                        if (pad.Length + lenchange < 2)
                            pad = "\r\n";
                        else
                            pad = pad.Substring(0, pad.Length + lenchange);
                    }
                    else
                        while (lenchange > 0)
                        {
                            pad += " ";
                            lenchange--;
                        }
                    // No padding is written when the source has been fully read.
                    if (original.docstream.Position != original.docstream.Length)
                        newdoc.Write(PDFUtils.StringtoBytes(pad), 0, pad.Length);
                }
                else if (xref.XReftype == PDFXref.XrefType.Table)
                {
                    // Table rewrite: lines up to "trailer" are copied, with the first field of
                    // each 'n' or 'f' entry shifted and zero-padded to its old width.
                    MemoryStream ms = ReadoldLineMS();
                    string strw = "";
                    while (!PDFUtils.msStartswith(ref ms, "trailer"))
                    {
                        strw = "";
                        foreach (byte b in ms.ToArray())
                            strw += Convert.ToChar(b);
                        string[] strrr = strw.Split(' ');
                        // Only lines with at least three fields whose third starts with 'n' or 'f'
                        // are treated as entries; headers such as "0 6" pass through.
                        if (strrr.Length >= 3 && (strrr[2].StartsWith("n") || strrr[2].StartsWith("f")))
                        {
                            int len = strrr[0].Length;
                            int addpos = PDFUtils.IntParseFast(strrr[0]);
                            int additions = 0;
                            foreach (int[] sl in xxOffsets)
                            {
                                if (sl[0] < addpos)
                                    additions += sl[1];
                            }
                            addpos += additions;
                            // An offset moves by offsetchange only when its original value lies
                            // after imgpos. The replaced object, which sits exactly at imgpos,
                            // keeps its entry unchanged.
                            if (addpos - additions > imgpos)
                                addpos += offsetchange;
                            if (addpos < 0)
                                addpos = PDFUtils.IntParseFast(strrr[0]);
                            strrr[0] = addpos.ToString();
                            while (strrr[0].Length < len)
                                strrr[0] = "0" + strrr[0];
                            strw = strrr[0] + " " + strrr[1] + " " + strrr[2];
                        }

                        for (int y = 3; y < strrr.Length; y++)
                            strw = strw + " " + strrr[y];
                        newdoc.Write(PDFUtils.StringtoBytes(strw), 0, strw.Length);
                        ms = ReadoldLineMS();
                    }

                    // Reads on to "xref". Unless it is "startxref", the four keyword bytes go back
                    // to the source for the next section.
                    while (!PDFUtils.msEndswith(ref ms, "xref"))
                        ms.WriteByte(ReadOldByte());
                    if (!PDFUtils.msEndswith(ref ms, "startxref"))
                    {
                        original.docstream.Seek(-4, SeekOrigin.Current);
                        ms = PDFUtils.msSubstring(ms, 0, (int)ms.Length - 4);
                    }
                    int lenchange = 0;
                    // /Prev in the trailer is shifted and spliced, with lenchange counting digits
                    // saved.
                    if (xref.Trailer["/Prev"] != null)
                    {
                        int rrr2 = PDFUtils.IntParseFast(xref.Trailer["/Prev"]);
                        int additions = 0;
                        foreach (int[] cv in xxOffsets)
                        {
                            if (cv[0] < rrr2)
                                additions += cv[1];
                        }

                        lenchange += rrr2.ToString().Length;
                        rrr2 += additions;

                        // As with the entries, only values after imgpos move by offsetchange.
                        if (rrr2 - additions > imgpos)
                            rrr2 += offsetchange;

                        lenchange -= rrr2.ToString().Length;
                        if (rrr2 < 0)
                        {
                            lenchange += rrr2.ToString().Length;
                            rrr2 = PDFUtils.IntParseFast(xref.Trailer["/Prev"]);
                            lenchange -= rrr2.ToString().Length;
                        }
                        int p = PDFUtils.msIndexof(ref ms, "/Prev") + 5;
                        ms.Seek(p, SeekOrigin.Begin);
                        while ("1234567890".IndexOf(Convert.ToChar(ms.ReadByte())) < 0) ;
                        ms.Seek(-1, SeekOrigin.Current);
                        MemoryStream ss = PDFUtils.msSubstring(ms, (int)ms.Position);
                        ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                        ss.Seek(0, SeekOrigin.Begin);
                        while ("1234567890".IndexOf(Convert.ToChar(ss.ReadByte())) > -1) ;
                        ss.Seek(-1, SeekOrigin.Current);
                        ms.Seek(0, SeekOrigin.End);
                        foreach (char cch in rrr2.ToString())
                            ms.WriteByte(Convert.ToByte(cch));

                        while (ss.Position != ss.Length)
                            ms.WriteByte((byte)ss.ReadByte());
                        ss.Close();
                    }
                    // /XRefStm is shifted and spliced the same way, so it still names the
                    // companion stream.
                    if (xref.Trailer["/XRefStm"] != null)
                    {
                        int rrr2 = PDFUtils.IntParseFast(xref.Trailer["/XRefStm"]);
                        int additions = 0;
                        foreach (int[] cv in xxOffsets)
                        {
                            if (cv[0] < rrr2)
                                additions += cv[1];
                        }
                        lenchange += rrr2.ToString().Length;
                        if (rrr2 < 0)
                        {
                            lenchange += rrr2.ToString().Length;
                            rrr2 = PDFUtils.IntParseFast(xref.Trailer["/XRefStm"]);
                            lenchange -= rrr2.ToString().Length;
                        }

                        // The calculator's shifts are applied first.
                        rrr2 += additions;
                        // offsetchange is added only when the original /XRefStm lies after imgpos.
                        if (rrr2 - additions > imgpos)
                            rrr2 += offsetchange;

                        lenchange -= rrr2.ToString().Length;
                        int p = PDFUtils.msIndexof(ref ms, "/XRefStm") + 8;
                        ms.Seek(p, SeekOrigin.Begin);
                        while ("1234567890".IndexOf(Convert.ToChar(ms.ReadByte())) < 0) ;
                        ms.Seek(-1, SeekOrigin.Current);
                        MemoryStream ss = PDFUtils.msSubstring(ms, (int)ms.Position);
                        ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                        ss.Seek(0, SeekOrigin.Begin);
                        while ("1234567890".IndexOf(Convert.ToChar(ss.ReadByte())) > -1) ;
                        ss.Seek(-1, SeekOrigin.Current);
                        ms.Seek(0, SeekOrigin.End);
                        foreach (char cch in rrr2.ToString())
                            ms.WriteByte(Convert.ToByte(cch));
                        while (ss.Position != ss.Length)
                            ms.WriteByte((byte)ss.ReadByte());
                        ss.Close();
                    }

                    // Splits at the last ">>": padding spaces go into the dictionary body before
                    // it.
                    int startxref = PDFUtils.msLastindexof(ref ms, ">>");

                    MemoryStream ms2 = PDFUtils.msSubstring(ms, 0, startxref);
                    ms = PDFUtils.msSubstring(ms, startxref);
                    // For the final section, the startxref number is read from the source, shifted
                    // and written in place of the old digits.
                    if (PDFUtils.msEndswith(ref ms, "startxref"))
                    {
                        int rrr = PDFUtils.IntParseFast(xref.Startxref);
                        int additions = 0;
                        foreach (int[] cv in xxOffsets)
                        {
                            if (cv[0] < rrr)
                                additions += cv[1];
                        }
                        lenchange += rrr.ToString().Length;
                        rrr += additions;
                        // The same position rule as for the entries: only values after imgpos are
                        // moved.
                        if (rrr - additions > imgpos)
                            rrr += offsetchange;
                        lenchange -= rrr.ToString().Length;
                        if (rrr < 0)
                        {
                            lenchange += rrr.ToString().Length;
                            rrr = PDFUtils.IntParseFast(xref.Startxref);
                            lenchange -= rrr.ToString().Length;
                        }

                        char ch2 = ' ';
                        while ("1234567890".IndexOf(ch2) < 0)
                        {
                            ch2 = Convert.ToChar(original.docstream.ReadByte());
                            if ("1234567890".IndexOf(ch2) < 0)
                                ms.WriteByte(Convert.ToByte(ch2));
                        }
                        while ("1234567890".IndexOf(ch2) > -1)
                        {
                            ch2 = Convert.ToChar(original.docstream.ReadByte());
                        }
                        original.docstream.Seek(-1, SeekOrigin.Current);

                        ms.Write(PDFUtils.StringtoBytes(rrr.ToString()), 0, rrr.ToString().Length);
                    }
                    // Ten spaces plus the net digits saved are inserted before ">>"; a value of
                    // -10 or less inserts none.
                    lenchange += 10;
                    while (lenchange > 0)
                    {
                        ms2.WriteByte(Convert.ToByte(' '));
                        lenchange--;
                    }
                    ms2.Seek(0, SeekOrigin.Begin);
                    while (ms2.Position < ms2.Length)
                        newdoc.WriteByte((byte)ms2.ReadByte());
                    ms.Seek(0, SeekOrigin.Begin);
                    while (ms.Position < ms.Length)
                        newdoc.WriteByte((byte)ms.ReadByte());
                    ms2.Close();
                    ms.Close();
                }
            }
            // No section lay after the image, so it has not been written yet. The copy goes up to
            // it and the new object is spliced in here.
            if (original.docstream.Position <= imgpos)
            {
                //move to the position of the image
                while (
                    original.docstream.Position != imgpos)
                {
                    bufferlen = imgpos - (int)original.docstream.Position;
                    if (bufferlen > BLOCKSIZE)
                        bufferlen = BLOCKSIZE;
                    original.docstream.Read(buffer, 0, bufferlen);
                    newdoc.Write(buffer, 0, bufferlen);
                }
                // Skips the old body; the remaining copy resumes after its "endobj".
                original.docstream.Position = endpos;
                newdoc.Write(PDFUtils.StringtoBytes(t1), 0, t1.Length);
                newdoc.Write(imageobject.Data, 0, imageobject.Data.Length);
                newdoc.Write(PDFUtils.StringtoBytes(o), 0, o.Length);
            }

            //write the rest
            while (original.docstream.Position < original.docstream.Length)
            {
                // Copies the remainder in blocks until end of stream.
                bufferlen = (int)original.docstream.Length - (int)original.docstream.Position;
                if (bufferlen > BLOCKSIZE)
                    bufferlen = BLOCKSIZE;
                original.docstream.Read(buffer, 0, bufferlen);
                newdoc.Write(buffer, 0, bufferlen);
            }

            #endregion

        }

        /// <summary>
        /// Replaces a single object with "N 0 obj &lt;&lt;&gt;&gt;" and a one-byte stream (0xFF),
        /// keeping the object number. Apart from that body and a stricter padding check, it follows
        /// ReplaceImage step by step, including the shift rule based on imgpos.
        /// </summary>
        public void ReplaceImageWithEmptyImage(PDFObject replaceobject)
        {
            int origimageid = replaceobject.Id;
            int imgpos = replaceobject.Offset;
            // The dictionary is empty, so the new object carries no /Length.
            string t1 = origimageid + " 0 obj\n" + "<<>>" + "\nstream\n";
            string o = "\nendstream\nendobj";
            // The 1 is the single data byte written between the header and the closing text.
            int newlen = t1.Length + 1 + o.Length;
            int objlen = original.findLength(replaceobject.Dictionary);
            //move to the length
            original.docstream.Seek(imgpos, SeekOrigin.Begin);
            char ch = ' ';
            while ((ch = Convert.ToChar(original.docstream.ReadByte())) != '<') ;
            original.docstream.Seek(-1, SeekOrigin.Current);
            original.ReadBrackets();
            MemoryStream stt = new MemoryStream();
            while (!PDFUtils.msEndswith(ref stt, "stream"))
                stt.WriteByte(ReadOldByte());
            // Only \n ends this scan; a lone \r after "stream" is not recognised here.
            while (!PDFUtils.msEndswith(ref stt, "\n"))
                stt.WriteByte(ReadOldByte());

			// Skips the old data by its /Length, then scans on to "endobj".
			original.docstream.Seek(objlen, SeekOrigin.Current);
            stt = new MemoryStream();
            while (!PDFUtils.msEndswith(ref stt, "endobj"))
                stt.WriteByte(ReadOldByte());
            int endpos = (int)original.docstream.Position;

            // Almost always negative, since the new object is only a few dozen bytes. Example: new
            // 40 bytes and old span 5000 give -4960.
            int offsetchange = newlen - (endpos - imgpos);
            stt.Close();

            //if the document has bad indexes...
            //we just keep reading thedoc unaltered till we find the image
            //then keep reading till we hit the end of the image data...
            if (original.BadIndexes)
            {
                // Bad-index fallback: copy, write the tiny object, copy the rest; no
                // cross-reference changes.
                original.docstream.Seek(0, SeekOrigin.Begin);
                while (original.docstream.Position != imgpos)
                    newdoc.WriteByte(ReadOldByte());

                original.docstream.Seek(endpos, SeekOrigin.Begin);
                newdoc.Write(PDFUtils.StringtoBytes(t1), 0, t1.Length);
                // The single data byte, 255.
                newdoc.Write(new byte[] { 255 }, 0, 1);
                newdoc.Write(PDFUtils.StringtoBytes(o), 0, o.Length);
                while (original.docstream.Position != original.docstream.Length)
                    newdoc.WriteByte((byte)original.docstream.ReadByte());
                return;
            }

            //else we need to create a new set of xrefs
            //get the old xrefs...
            List<PDFXref> newxrefs = new List<PDFXref>();
            // Sorted section list with hybrid /XRefStm streams decoded, as in ReplaceImage.
            foreach (PDFXref x in original.xrefs)
            {
                int idx = 0;
                for (int y = 0; y < newxrefs.Count; y++)
                {
                    if (x.Offset <= newxrefs[y].Offset)
                        break;
                    idx = y + 1;
                }
                newxrefs.Insert(idx, x);
                if (x.Trailer["/XRefStm"] != null)
                {
                    int xrpos = PDFUtils.IntParseFast(x.Trailer["/XRefStm"]);
                    PDFXref x2 = new PDFXref(xrpos);
                    x2.XReftype = PDFXref.XrefType.Stream;
                    original.docstream.Seek(xrpos, SeekOrigin.Begin);
                    int ignored;
                    PDFDictionary stm;
                    original.ReadObjectHeader(out ignored, out stm);
                    int xlen = original.findLength(stm);
                    original.docstream.Seek(xrpos, SeekOrigin.Begin);
                    byte[] data = original.ReadStream(xlen);
                    PDFObject x3 = new PDFObject(xrpos, origimageid, stm, data);
                    x2 = PDFObjectDecoder.XrefDecode(x3, original);
                    x2.Trailer = stm;
                    idx = 0;
                    for (int y = 0; y < newxrefs.Count; y++)
                    {
                        if (x2.Offset <= newxrefs[y].Offset)
                            break;
                        idx = y + 1;
                    }
                    newxrefs.Insert(idx, x2);
                }

            }

            #region Offset Corrections

            // The calculator result is stored in the shared field and used both for shifts and for
            // each section's padding width.
            xxOffsets = PDFOffsetCalculator.getOffsets(ref newxrefs, imgpos, this, offsetchange);

            #endregion

            #region Xref Updating and writing to newdoc

            original.docstream.Seek(0, SeekOrigin.Begin);
            int BLOCKSIZE = 8192;
            int bufferlen = 0;
            byte[] buffer = new byte[BLOCKSIZE];
            for (int i = 0; i < newxrefs.Count; i++)
            {
                PDFXref xref = newxrefs[i];
                // The same placement rule as ReplaceImage: the tiny object is written before the
                // first section that lies after imgpos.
                if (imgpos > xref.Offset || original.docstream.Position > imgpos)
                {
                    //read everythincg up the the xref offset unedited
                    while (original.docstream.Position != xref.Offset)
                    {
                        bufferlen = xref.Offset - (int)original.docstream.Position;
                        if (bufferlen > BLOCKSIZE)
                            bufferlen = BLOCKSIZE;
                        original.docstream.Read(buffer, 0, bufferlen);
                        newdoc.Write(buffer, 0, bufferlen);
                    }
                }
                else
                {
                    while (original.docstream.Position != imgpos)
                    {
                        bufferlen = imgpos - (int)original.docstream.Position;
                        if (bufferlen > BLOCKSIZE)
                            bufferlen = BLOCKSIZE;
                        original.docstream.Read(buffer, 0, bufferlen);
                        newdoc.Write(buffer, 0, bufferlen);
                    }
                    original.docstream.Position = endpos;
                    newdoc.Write(PDFUtils.StringtoBytes(t1), 0, t1.Length);
                    // Header, one 0xFF byte and closing text: exactly newlen bytes.
                    newdoc.Write(new byte[] { 255 }, 0, 1);
                    newdoc.Write(PDFUtils.StringtoBytes(o), 0, o.Length);
                    //read the rest untill the xref offset
                    while (original.docstream.Position != xref.Offset)
                    {
                        bufferlen = xref.Offset - (int)original.docstream.Position;
                        if (bufferlen > BLOCKSIZE)
                            bufferlen = BLOCKSIZE;
                        original.docstream.Read(buffer, 0, bufferlen);
                        newdoc.Write(buffer, 0, bufferlen);
                    }
                }

                // Xref stream rewrite with the ReplaceImage shift rule, the widened offset field
                // and optional predictor and Flate.
                if (xref.XReftype == PDFXref.XrefType.Stream)
                {
                    //get the object as its gonig to differn in length now.
                    MemoryStream ms = new MemoryStream();
                    while (!PDFUtils.msEndswith(ref ms, "endobj"))
                        ms.WriteByte(ReadOldByte());
                    //modify the... len its gonna beetc.
                    int origlen = (int)ms.Length;

                    //entry widths
                    string strwwid = xref.Trailer["/W"];
                    strwwid = strwwid.Substring(1, strwwid.Length - 2).Trim();
                    while (strwwid.IndexOf("  ") > -1) strwwid = strwwid.Replace("  ", " ");
                    // Unlike ReplaceImage, the middle width is kept as declared here, and only the
                    // array sizes widen it to 4.
                    uint[] wwid = new uint[]{
                            (uint)PDFUtils.IntParseFast( strwwid.Split(' ')[0]),
                            (uint)PDFUtils.IntParseFast(strwwid.Split(' ')[1]),
                            (uint)PDFUtils.IntParseFast(strwwid.Split(' ')[2])};
                    uint xrlength = wwid[0] + (wwid[1] < 4 ? 4 : wwid[1]) + wwid[2];
                    MemoryStream mss = new MemoryStream();

                    //this will be all the crossreads..
                    foreach (XrefEntry xe in xref.XRefs)
                    {
                        byte[] b5 = new byte[wwid[0]];
                        byte[] b6 = new byte[wwid[1]];
                        byte[] b61 = new byte[wwid[1] < 4 ? 4 : wwid[1]];
                        byte[] b7 = new byte[wwid[2]];
                        // No zero-width check: a type width of 0 makes this index throw.
                        b5[0] = xe.TypeN;
                        Array.Reverse(b5);
                        uint r2 = (uint)xe.GenNo;
                        //got to convert to a byte array with 2 bytes
                        for (int y2 = 0; y2 < b7.Length; y2++)
                        {
                            b7[y2] = (byte)(r2 & 0xff);
                            r2 = r2 >> 8;
                        }
                        Array.Reverse(b7);

                        r2 = (uint)xe.Offset;
                        // Entries with Type 'c' keep their value; others get the calculator shifts
                        // and, after imgpos, offsetchange.
                        if (xe.Type != 'c')
                        {
							int add = 0;
							foreach (int[] cv in xxOffsets)
							{
								if (cv[0] < r2)
									add += cv[1];
							}
							r2 += (uint)add;
							// The left side is a long equal to the original offset, so the test
							// compares the unshifted value with imgpos.
							if (r2 - add > imgpos)
                                r2 += (uint)offsetchange;
                            if (r2 < 0)
                                r2 = (uint)xe.Offset;
                        }
                        for (int y2 = 0; y2 < b61.Length; y2++)
                        {
                            b61[y2] = (byte)(r2 & 0xff);
                            r2 = r2 >> 8;
                        }
                        Array.Reverse(b61);

                        mss.Write(b5, 0, b5.Length);
                        mss.Write(b61, 0, b61.Length);
                        mss.Write(b7, 0, b7.Length);
                    }

                    string flter = original.findFilter(xref.Trailer);
                    PDFDictionary subparms = null;
                    int pred = -1;
                    if (xref.Trailer.DecodeParms != null)
                    {
                        subparms = xref.Trailer.DecodeParms[0];
                        pred = subparms.Predictor;
                    }
                    // Rows for the Up filter are xrlength bytes: one rewritten entry each.
                    if (pred >= 10)
                    {
                        mss = predictorIt(mss.ToArray(), xrlength);
					}

					if (flter == "/FlateDecode")
                    {
                        MemoryStream uncomp = new MemoryStream();
                        ZDeflaterOutputStream outputstream = new ZDeflaterOutputStream(uncomp, 5);
                        outputstream.Write(mss.ToArray(), 0, (int)mss.Length);
                        outputstream.Finish();
                        mss = uncomp;
                    }
                    int lenchange = 0;
                    string rr = xref.Trailer["/Length"];
                    lenchange += rr.Length - mss.Length.ToString().Length;
                    lenchange += PDFUtils.IntParseFast(rr) - (int)mss.Length;
                    if (xref.Trailer["/Prev"] != null)
                    {
                        string rrr = xref.Trailer["/Prev"];
                        int rrr2 = PDFUtils.IntParseFast(xref.Trailer["/Prev"]);
                        int additions = 0;
                        foreach (int[] cv in xxOffsets)
                        {
                            if (cv[0] < rrr2)
                                additions += cv[1];
                        }
                        rrr2 += additions;
                        // /Prev moves by offsetchange only when its original value lies after the
                        // replaced object.
                        if (rrr2 - additions > imgpos)
                            rrr2 += offsetchange;
                        lenchange += rrr.Length - rrr2.ToString().Length;
                        if (rrr2 < 0)
                        {
                            lenchange -= rrr.Length - rrr2.ToString().Length;
                            rrr2 = PDFUtils.IntParseFast(xref.Trailer["/Prev"]);
                        }
                        int p = PDFUtils.msIndexof(ref ms, "/Prev") + 5;
                        ms.Seek(p, SeekOrigin.Begin);
                        while ("1234567890".IndexOf(Convert.ToChar(ms.ReadByte())) < 0) ;
                        ms.Seek(-1, SeekOrigin.Current);
                        MemoryStream ss = PDFUtils.msSubstring(ms, (int)ms.Position);
                        ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                        ss.Seek(0, SeekOrigin.Begin);
                        while ("1234567890".IndexOf(Convert.ToChar(ss.ReadByte())) > -1) ;
                        ss.Seek(-1, SeekOrigin.Current);
                        ms.Seek(0, SeekOrigin.End);
                        foreach (char cch in rrr2.ToString())
                            ms.WriteByte(Convert.ToByte(cch));

                        while (ss.Position < ss.Length)
                            ms.WriteByte((byte)ss.ReadByte());
                        ss.Close();
                    }
                    // /W is re-read from the trailer to decide whether the dictionary text needs a
                    // 4 in the middle.
                    string strwid = xref.Trailer["/W"];
                    string[] wid = strwid.Substring(1, strwid.Length - 2).Split(' ');
                    // A declared middle width under 4 is rewritten to 4, and /Columns is updated
                    // if a predictor is present.
                    if (PDFUtils.IntParseFast(wid[1]) < 4)
                    {
                        int p = PDFUtils.msIndexof(ref ms, "/W ");
                        if (p == -1)
                            p = PDFUtils.msIndexof(ref ms, "/W[");
                        ms.Seek(p, SeekOrigin.Begin);
                        while (Convert.ToChar(ms.ReadByte()) != '[') ;
                        MemoryStream ss = PDFUtils.msSubstring(ms, (int)ms.Position);
                        ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                        ss.Seek(0, SeekOrigin.Begin);
                        String strw = "";
                        char cha = Convert.ToChar(ss.ReadByte());
                        while (cha != ']')
                        {
                            strw += cha;
                            cha = Convert.ToChar(ss.ReadByte());
                        }
                        ss.Seek(-1, SeekOrigin.Current);
                        string nn = "";
                        while ("1234567890".IndexOf(strw[0]) < 0)
                        {
                            nn += strw[0];
                            strw = strw.Substring(1);
                        }
                        while ("1234567890".IndexOf(strw[0]) > -1)
                        {
                            nn += strw[0];
                            strw = strw.Substring(1);
                        }
                        while ("1234567890".IndexOf(strw[0]) < 0)
                        {
                            nn += strw[0];
                            strw = strw.Substring(1);
                        }
                        // Example: " 1 3 1" becomes " 1 4 1".
                        nn += "4" + strw.Substring(1);
                        strw = nn;
                        ms.Seek(0, SeekOrigin.End);
                        ms.Write(PDFUtils.StringtoBytes(strw), 0, strw.Length);
                        while (ss.Position < ss.Length)
                            ms.WriteByte((byte)ss.ReadByte());
                        ss.Close();

                        if (PDFUtils.msIndexof(ref ms, "/DecodeParms") != -1 && PDFUtils.msIndexof(ref ms, "/Predictor") != -1)
                        {
                            string[] strr = strw.Split(' ');

                            int len = 0;
                            foreach (String s in strr)
                                if (s != null && s != "")
                                    len += PDFUtils.IntParseFast(s);
                            int ppp = PDFUtils.msIndexof(ref ms, "/DecodeParms") + 12;
                            ppp = PDFUtils.msIndexof(ref ms, "/Columns", ppp) + 8;
                            ms.Seek(ppp, SeekOrigin.Begin);
                            while ("1234567890".IndexOf(Convert.ToChar(ms.ReadByte())) < 0) ;
                            ms.Seek(-1, SeekOrigin.Current);
                            ss = PDFUtils.msSubstring(ms, (int)ms.Position);
                            ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                            ss.Seek(0, SeekOrigin.Begin);
                            while ("1234567890".IndexOf(Convert.ToChar(ss.ReadByte())) > -1)
                                lenchange--;
                            ss.Seek(-1, SeekOrigin.Current);
                            lenchange += len.ToString().Length;
                            ms.Seek(0, SeekOrigin.End);
                            ms.Write(PDFUtils.StringtoBytes(len.ToString()), 0, len.ToString().Length);
                            while (ss.Position < ss.Length)
                                ms.WriteByte((byte)ss.ReadByte());
                            ss.Close();
                        }
                    }
                    int p2 = PDFUtils.msIndexof(ref ms, "/Length") + 7;
                    ms.Seek(p2, SeekOrigin.Begin);
                    while ("1234567890".IndexOf(Convert.ToChar(ms.ReadByte())) < 0) ;
                    ms.Seek(-1, SeekOrigin.Current);
                    MemoryStream sss = PDFUtils.msSubstring(ms, (int)ms.Position);
                    ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                    int length = 0;
                    sss.Seek(0, SeekOrigin.Begin);
                    try
                    {
                        length += PDFUtils.IntParseFast(xref.Trailer["/Length"]).ToString().Length;
                        while ("1234567890".IndexOf(Convert.ToChar(sss.ReadByte())) > -1) ;
                        sss.Seek(-1, SeekOrigin.Current);
                    }
                    catch
                    {
                        while (Convert.ToChar(sss.ReadByte()) != 'R')
                            length++;
                        length++;
                    }
                    lenchange -= length;
                    lenchange += mss.Length.ToString().Length;
                    ms.Seek(0, SeekOrigin.End);
                    foreach (char cch in mss.Length.ToString())
                        ms.WriteByte(Convert.ToByte(cch));
                    while (sss.Position < sss.Length)
                        ms.WriteByte((byte)sss.ReadByte());
                    sss.Close();
                    //move the position back to the stream so the xref chain can continue.
                    ms.Seek(0, SeekOrigin.Begin);
                    while (!msPositionEndswith(ref ms, "stream"))
                        newdoc.WriteByte((byte)ms.ReadByte());
                    //if the information has a \r\n and not a \n then we need to compensate for this!
                    if (ms.ReadByte() == '\r')
                        newdoc.WriteByte((byte)'\r');
                    else
                        ms.Seek(-1, SeekOrigin.Current);

                    if (ms.ReadByte() == '\n')
                        newdoc.WriteByte((byte)'\n');
                    else
                        ms.Seek(-1, SeekOrigin.Current);
                    newdoc.Write(mss.ToArray(), 0, (int)mss.Length);
                    mss.Close();
                    //the full xref should be in the stream before the "endstream" tag. just move to it
                    ms.Seek(PDFUtils.IntParseFast(xref.Trailer["/Length"]), SeekOrigin.Current);
                    while (ms.Position != ms.Length)
                        newdoc.WriteByte((byte)ms.ReadByte());
                    ms.Close();
                    //write the rest of the xref section
                    ms = new MemoryStream();
                    while (!PDFUtils.msEndswith(ref ms, "xref") && !PDFUtils.msEndswith(ref ms, "obj")
                        && original.docstream.Position != original.docstream.Length)
                        ms.WriteByte((byte)original.docstream.ReadByte());
                    //had to do copy..
                    if (PDFUtils.msEndswith(ref ms, "startxref"))
                    {
                        while (!PDFUtils.msEndswith(ref ms, "%%EOF"))
                            ms.WriteByte(ReadOldByte());
                        ms.Seek(0, SeekOrigin.Begin);
                        int p = PDFUtils.msIndexof(ref ms, "startxref") + 9;
                        ms.Seek(p, SeekOrigin.Begin);
                        while ("1234567890".IndexOf(Convert.ToChar(ms.ReadByte())) < 0) ;
                        ms.Seek(-1, SeekOrigin.Current);
                        MemoryStream ss = PDFUtils.msSubstring(ms, (int)ms.Position);
                        ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                        ss.Seek(0, SeekOrigin.Begin);
                        char chf;
                        string maj = "";
                        do
                        {
                            chf = Convert.ToChar(ss.ReadByte());
                            maj += chf;
                        }
                        while ("1234567890".IndexOf(chf) > -1);
                        ss.Seek(-1, SeekOrigin.Current);
                        maj = maj.Substring(0, maj.Length - 1);
                        // The old startxref value, shifted below with the calculator shifts and,
                        // if after imgpos, offsetchange.
                        int od = PDFUtils.IntParseFast(maj);
                        int additions = 0;
                        foreach (int[] sl in xxOffsets)
                        {
                            if (sl[0] < od)
                                additions += sl[1];
                        }
                        lenchange += od.ToString().Length;
                        od += additions;
                        // Example: 7000 with image at 1200 and change -4960 gives 2040, which has
                        // the same digit count.
                        if (od - additions > imgpos)
                            od += offsetchange;
                        lenchange -= od.ToString().Length;
                        if (od < 0)
                        {
                            lenchange -= od.ToString().Length;
                            od = od = PDFUtils.IntParseFast(maj);
                            lenchange += od.ToString().Length;
                        }

                        ms.Seek(0, SeekOrigin.End);
                        foreach (char cch in od.ToString())
                            ms.WriteByte(Convert.ToByte(cch));
                        while (ss.Position != ss.Length)
                            ms.WriteByte((byte)ss.ReadByte());
                        ms.Seek(0, SeekOrigin.Begin);
                        while (ms.Position < ms.Length)
                            newdoc.WriteByte((byte)ms.ReadByte());
                        ms.Close();
                    }
                    else
                        original.docstream.Seek((-1) * ms.Length, SeekOrigin.Current);

                    // Padding width for this section: "\r\n" plus (entry value - 2) spaces.
                    int orgpadding = xxOffsets[i][1] - 2;
                    string pad = "\r\n";
                    while (orgpadding > 0)
                    {
                        pad += " ";
                        orgpadding--;
                    }
                    // Here the padding is not enlarged first; a lenchange beyond the available
                    // spaces throws at once.
                    if (lenchange > pad.Length - 2)
                        throw new Exception("xrefstmpadding needs to be larger");
                    // A negative lenchange trims the padding; going below minus the padding length
                    // makes Substring throw.
                    if (lenchange < 0)
                    {
                        pad = pad.Substring(0, pad.Length + lenchange);
                    }
                    else
                        while (lenchange > 0)
                        {
                            pad += " ";
                            lenchange--;
                        }
                    if (original.docstream.Position != original.docstream.Length)
                        newdoc.Write(PDFUtils.StringtoBytes(pad), 0, pad.Length);
                }
                else if (xref.XReftype == PDFXref.XrefType.Table)
                {
                    // Table rewrite, identical to ReplaceImage's: entries shifted and zero-padded,
                    // other lines passed through.
                    MemoryStream ms = ReadoldLineMS();
                    string strw = "";
                    while (!PDFUtils.msStartswith(ref ms, "trailer"))
                    {
                        strw = "";
                        foreach (byte b in ms.ToArray())
                            strw += Convert.ToChar(b);
                        string[] strrr = strw.Split(' ');
                        if (strrr.Length >= 3 && (strrr[2].StartsWith("n") || strrr[2].StartsWith("f")))
                        {
                            int len = strrr[0].Length;
                            int addpos = PDFUtils.IntParseFast(strrr[0]);
                            int additions = 0;
                            foreach (int[] sl in xxOffsets)
                            {
                                if (sl[0] < addpos)
                                    additions += sl[1];
                            }
                            addpos += additions;
                            // Only original offsets after imgpos move; the replaced object's own
                            // entry stays.
                            if (addpos - additions > imgpos)
                                addpos += offsetchange;
                            if (addpos < 0)
                                addpos = PDFUtils.IntParseFast(strrr[0]);
                            strrr[0] = addpos.ToString();
                            while (strrr[0].Length < len)
                                strrr[0] = "0" + strrr[0];
                            strw = strrr[0] + " " + strrr[1] + " " + strrr[2];
                        }

                        for (int y = 3; y < strrr.Length; y++)
                            strw = strw + " " + strrr[y];
                        newdoc.Write(PDFUtils.StringtoBytes(strw), 0, strw.Length);
                        ms = ReadoldLineMS();
                    }

                    // Reads up to "xref", pushing the keyword back unless it is the final
                    // "startxref".
                    while (!PDFUtils.msEndswith(ref ms, "xref"))
                        ms.WriteByte(ReadOldByte());
                    if (!PDFUtils.msEndswith(ref ms, "startxref"))
                    {
                        original.docstream.Seek(-4, SeekOrigin.Current);
                        ms = PDFUtils.msSubstring(ms, 0, (int)ms.Length - 4);
                    }
                    int lenchange = 0;
                    if (xref.Trailer["/Prev"] != null)
                    {
                        int rrr2 = PDFUtils.IntParseFast(xref.Trailer["/Prev"]);
                        int additions = 0;
                        foreach (int[] cv in xxOffsets)
                        {
                            if (cv[0] < rrr2)
                                additions += cv[1];
                        }

                        lenchange += rrr2.ToString().Length;
                        rrr2 += additions;

                        if (rrr2 - additions > imgpos)
                            rrr2 += offsetchange;

                        lenchange -= rrr2.ToString().Length;
                        if (rrr2 < 0)
                        {
                            lenchange += rrr2.ToString().Length;
                            rrr2 = PDFUtils.IntParseFast(xref.Trailer["/Prev"]);
                            lenchange -= rrr2.ToString().Length;
                        }
                        int p = PDFUtils.msIndexof(ref ms, "/Prev") + 5;
                        ms.Seek(p, SeekOrigin.Begin);
                        while ("1234567890".IndexOf(Convert.ToChar(ms.ReadByte())) < 0) ;
                        ms.Seek(-1, SeekOrigin.Current);
                        MemoryStream ss = PDFUtils.msSubstring(ms, (int)ms.Position);
                        ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                        ss.Seek(0, SeekOrigin.Begin);
                        while ("1234567890".IndexOf(Convert.ToChar(ss.ReadByte())) > -1) ;
                        ss.Seek(-1, SeekOrigin.Current);
                        ms.Seek(0, SeekOrigin.End);
                        foreach (char cch in rrr2.ToString())
                            ms.WriteByte(Convert.ToByte(cch));

                        while (ss.Position != ss.Length)
                            ms.WriteByte((byte)ss.ReadByte());
                        ss.Close();
                    }
                    if (xref.Trailer["/XRefStm"] != null)
                    {
                        int rrr2 = PDFUtils.IntParseFast(xref.Trailer["/XRefStm"]);
                        int additions = 0;
                        foreach (int[] cv in xxOffsets)
                        {
                            if (cv[0] < rrr2)
                                additions += cv[1];
                        }
                        lenchange += rrr2.ToString().Length;
                        if (rrr2 < 0)
                        {
                            lenchange += rrr2.ToString().Length;
                            rrr2 = PDFUtils.IntParseFast(xref.Trailer["/XRefStm"]);
                            lenchange -= rrr2.ToString().Length;
                        }

                        rrr2 += additions;
                        // offsetchange is added only when the original /XRefStm value lies after
                        // imgpos.
                        if (rrr2 - additions > imgpos)
                            rrr2 += offsetchange;

                        lenchange -= rrr2.ToString().Length;
                        int p = PDFUtils.msIndexof(ref ms, "/XRefStm") + 8;
                        ms.Seek(p, SeekOrigin.Begin);
                        while ("1234567890".IndexOf(Convert.ToChar(ms.ReadByte())) < 0) ;
                        ms.Seek(-1, SeekOrigin.Current);
                        MemoryStream ss = PDFUtils.msSubstring(ms, (int)ms.Position);
                        ms = PDFUtils.msSubstring(ms, 0, (int)ms.Position);
                        ss.Seek(0, SeekOrigin.Begin);
                        while ("1234567890".IndexOf(Convert.ToChar(ss.ReadByte())) > -1) ;
                        ss.Seek(-1, SeekOrigin.Current);
                        ms.Seek(0, SeekOrigin.End);
                        foreach (char cch in rrr2.ToString())
                            ms.WriteByte(Convert.ToByte(cch));
                        while (ss.Position != ss.Length)
                            ms.WriteByte((byte)ss.ReadByte());
                        ss.Close();
                    }

                    // Splits at the last ">>" so that spaces for saved digits can be inserted
                    // before it.
                    int startxref = PDFUtils.msLastindexof(ref ms, ">>");

                    MemoryStream ms2 = PDFUtils.msSubstring(ms, 0, startxref);
                    ms = PDFUtils.msSubstring(ms, startxref);
                    if (PDFUtils.msEndswith(ref ms, "startxref"))
                    {
                        int rrr = PDFUtils.IntParseFast(xref.Startxref);
                        int additions = 0;
                        foreach (int[] cv in xxOffsets)
                        {
                            if (cv[0] < rrr)
                                additions += cv[1];
                        }
                        lenchange += rrr.ToString().Length;
                        rrr += additions;
                        // startxref moves by offsetchange only when the original value lies after
                        // imgpos.
                        if (rrr - additions > imgpos)
                            rrr += offsetchange;
                        lenchange -= rrr.ToString().Length;
                        if (rrr < 0)
                        {
                            lenchange += rrr.ToString().Length;
                            rrr = PDFUtils.IntParseFast(xref.Startxref);
                            lenchange -= rrr.ToString().Length;
                        }

                        char ch2 = ' ';
                        while ("1234567890".IndexOf(ch2) < 0)
                        {
                            ch2 = Convert.ToChar(original.docstream.ReadByte());
                            if ("1234567890".IndexOf(ch2) < 0)
                                ms.WriteByte(Convert.ToByte(ch2));
                        }
                        while ("1234567890".IndexOf(ch2) > -1)
                        {
                            ch2 = Convert.ToChar(original.docstream.ReadByte());
                        }
                        original.docstream.Seek(-1, SeekOrigin.Current);

                        ms.Write(PDFUtils.StringtoBytes(rrr.ToString()), 0, rrr.ToString().Length);
                    }
                    // Ten spaces plus the net digits saved go before ">>".
                    lenchange += 10;
                    while (lenchange > 0)
                    {
                        ms2.WriteByte(Convert.ToByte(' '));
                        lenchange--;
                    }
                    ms2.Seek(0, SeekOrigin.Begin);
                    while (ms2.Position < ms2.Length)
                        newdoc.WriteByte((byte)ms2.ReadByte());
                    ms.Seek(0, SeekOrigin.Begin);
                    while (ms.Position < ms.Length)
                        newdoc.WriteByte((byte)ms.ReadByte());
                    ms2.Close();
                    ms.Close();
                }
            }
            // The object lies after every section, so it is written here after the loop.
            if (original.docstream.Position <= imgpos)
            {
                //move to the position of the image
                while (
                    original.docstream.Position != imgpos)
                {
                    bufferlen = imgpos - (int)original.docstream.Position;
                    if (bufferlen > BLOCKSIZE)
                        bufferlen = BLOCKSIZE;
                    original.docstream.Read(buffer, 0, bufferlen);
                    newdoc.Write(buffer, 0, bufferlen);
                }
                original.docstream.Position = endpos;
                newdoc.Write(PDFUtils.StringtoBytes(t1), 0, t1.Length);
                // The single 0xFF data byte.
                newdoc.Write(new byte[] { 255 }, 0, 1);
                newdoc.Write(PDFUtils.StringtoBytes(o), 0, o.Length);
            }

            //write the rest
            while (original.docstream.Position < original.docstream.Length)
            {
                // Copies the rest of the source in blocks up to its end.
                bufferlen = (int)original.docstream.Length - (int)original.docstream.Position;
                if (bufferlen > BLOCKSIZE)
                    bufferlen = BLOCKSIZE;
                original.docstream.Read(buffer, 0, bufferlen);
                newdoc.Write(buffer, 0, bufferlen);
            }

            #endregion

        }

        /// <summary>
        /// Orders span entries by their start offset, element 0, for the forward copy in
        /// ReplaceImages.
        /// </summary>
        private class OffsetsSort : IComparer<int[]>
        {
            #region IComparer<int[]> Members

            /// <summary>
            /// Negative, zero or positive as x starts before, at or after y.
            /// </summary>
            public int Compare(int[] x, int[] y)
            {
                // Subtraction cannot overflow for two non-negative int offsets, so its sign gives
                // the order directly.
                return x[0] - y[0];
            }

            #endregion
        }

    }
}
