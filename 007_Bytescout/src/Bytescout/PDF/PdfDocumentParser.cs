/*
 * Reads a PDF file's cross-reference data into a CrossRefBuilder and builds the merged trailer
 * dictionary. Open finds the start offset near the end of the file. ReadXref then parses either a
 * classic table or a cross-reference stream at that offset, recursing through FollowPrevious once
 * per older section. When neither form is found, it scans the whole file for cross-reference
 * streams instead. After the chain is read, Open sets up decryption if the trailer has an
 * encryption entry, then hands the trailer to the builder.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace Bytescout.PDF
{
    class PdfDocumentParser
    {
        readonly CrossRefBuilder crossRef;        
		/// <summary>
		/// Null until the first trailer is read. That trailer, from the newest section, becomes
		/// this object, and older trailers are merged into it.
		/// </summary>
		PdfDictionary2 documentTrailer;
        readonly PdfParser parser;
        /// <summary>
        /// List of cross reference streams offsets
        /// </summary>
        readonly List<int> xrefStreamOffsets = new List<int>();
        /// <summary>
        /// List of visited xref offsets
        /// </summary>
        readonly List<int> visitedOffsets = new List<int>();

        public PdfDocumentParser(Stream stream)
        {
            // The builder and the parser refer to each other, so the builder is created first,
            // passed to the parser, and then given the parser as its reader.
            crossRef = new CrossRefBuilder();
			parser=new PdfParser(stream, crossRef, null, 4096);
			crossRef.SetReader(parser);
        }

        /// <summary>
        /// Reads all PDF document entities. Throws exception if file has invalid format.
        /// </summary>
        /// <param name="password">Password for encrypted document</param>
		public void Open(string password)
        {
            // The whole chain must be read before the encryption entry is looked up, because that
            // entry is taken from the merged trailer.
            long p = ReadStartOffset();
			ReadXref(p);
            PdfDictionary2 encrypt = this.documentTrailer[StringLookup.agku("ۭ۬ࠫअه஥܎࠲ࡶख़ࠥअ", 60286)] as PdfDictionary2;
            if (encrypt != null)
            {
                // A PDFUndefinedEncryptorFilterException from the handler leaves n null, and the
                // document then opens with no decryptor attached.
                SecurityHandler n = null;
                try
                {
					n=new SecurityHandler(encrypt, this.documentTrailer[StringLookup.agku("ۭۮࠬअह૑ࠩઽ", 57995)] as PdfArray);
                }
                catch (PDFUndefinedEncryptorFilterException)
                {
                    n = null;
                }

                if(n != null)
                {
                    if (!n.TryAuthenticate(password))
                        throw new InvalidPasswordException(new PasswordManager(n));
                    
                    // The file key is computed only after authentication succeeds, and before the
                    // handler is given to the builder and the parser.
                    n.ComputeFileKey();

					crossRef.Security=n;
					parser.SetDecryptor(n);
                }
            }
			crossRef.Entries.TrimExcess();

			crossRef.LoadTrailerRefs(this.documentTrailer);
        }

        internal CrossRefBuilder GetContext()
        {
            return crossRef;
        }

		/// <summary>
		/// Finds the last occurrence of the start marker, moves 9 bytes past it and reads the
		/// integer there. A missing marker throws. An unreadable or negative number returns 0, so
		/// reading begins at offset 0.
		/// </summary>
		private long ReadStartOffset()
        {
			long offset = parser.FindLastIndex(StringLookup.agku("ۦ۠ࠫम۠ࠫઽక܏", 63124));
        	if (offset < 0L)
                throw new PDFInvalidDocumentException();

			parser.StreamPosition = offset + 9;
            bool valid;
            offset = parser.ReadInt(out valid);
            if (!valid || offset < 0L)
                return 0L;
            return offset;
        }

        /// <summary>
        /// Scans the whole file for one marker and collects every match position, with 0 as the
        /// first. It then searches each span between consecutive positions for a second marker and
        /// queues that position in xrefStreamOffsets unless it was already visited or queued. Text
        /// after the last match is not searched. Returns false only when both lists are empty, so
        /// an earlier visit makes it succeed even when nothing new was queued.
        /// </summary>
        private bool RecoverXrefStreams()
        {
            List<long> objects = new List<long>();
            long offset = 0L;
            objects.Add(offset);
            do
            {
                offset = parser.FindIndex(StringLookup.agku("۞ۍࠫअ۝ۏࠨૺ۬ࠪಮ۾ࠬॵم़۬ࠪࠧअྴۍࠨ।ۊࠫअ۞ۑࠥಮ۹ࠬॵم़۬ࠪ", 60460), offset, parser.Length);
                if (offset <= 0L)
                    break;

                objects.Add(offset);
                // Moves past the match so the next FindIndex call does not return the same
                // position. A result of 0 or below ends the scan.
                offset += 5L;
            }
            while (true);

            for(int i=0; i < objects.Count-1; ++i)
            {
                long objOffset = parser.FindIndex(StringLookup.agku("۹ۍࠪअ۳۔ࠪअ۞ۑࠪँྲۜࠥअۢࠦअۭۑ۩ۦ૆ࠩढ۝۵ࠫअ", 57795), objects[i], objects[i + 1]);
                if(objOffset > 0 && !visitedOffsets.Contains((int)objOffset) && !xrefStreamOffsets.Contains((int)objOffset))
                {
                    xrefStreamOffsets.Add((int)objOffset);
                }
            }

            return (xrefStreamOffsets.Count == 0) && (visitedOffsets.Count == 0) ? false : true;
        }

        private void ReadXref(long offset)
        {
            // The table keyword only counts when the byte before the token is whitespace or a
            // delimiter. Otherwise the stream form is tried.
            bool precededBySeparator = false;
			parser.StreamPosition=offset;
			parser.SkipWhitespace();
            // Steps back two bytes to read the preceding byte. Near the very start of the file no
            // step back is made.
            if (parser.StreamPosition > 1L)
                parser.StreamPosition -= 2L;
            int previous = parser.ReadByte();
            if (PdfParser.IsWhitespace(previous) || PdfParser.IsDelimiter(previous))
                precededBySeparator = true;

			parser.ReadToken();
			if (parser.BufferEquals(StringLookup.agku("۰۴࠱अ۰", 58182)) && precededBySeparator)
            {
                ReadXrefTable();
                ReadTrailer();
                FollowPrevious();
                return;
            }

            PdfStream stream;
            if (TryReadXrefStream(out stream))
            {
                ReadXrefStream(stream);
                MergeTrailer(stream.Dictionary);
                FollowPrevious();
                return;
            }

            // Only offsets queued by this recovery pass are read. A recursive call that fails
            // again finds nothing new to queue, and its loop then reads nothing, which ends the
            // recursion.
            int recovered = xrefStreamOffsets.Count;
            if (!RecoverXrefStreams())
                throw new PDFInvalidDocumentException();

            for (int i = recovered; i < xrefStreamOffsets.Count; i++)
                ReadXref(xrefStreamOffsets[i]);
        }

        private bool TryReadXrefStream(out PdfStream stream)
        {
            stream = this.parser.ReadStream();
            return stream != null;
        }

        private void FollowPrevious()
        {
            // Once recovery has queued any offsets, the links are not followed. The recovered
            // offsets are read by the loop in ReadXref instead.
            if (xrefStreamOffsets.Count != 0)
                return;

            // Both link values are captured before any recursion. Each key is removed from the
            // trailer before its target is read, so the older trailer's own entries can be merged
            // in. visitedOffsets stops a chain that loops back on itself. The stream link is
            // followed before the previous-section link.
            PdfNumber prev = documentTrailer[StringLookup.agku("۟ۏ࠰अ", 60482)] as PdfNumber;
            PdfNumber xrefStream = documentTrailer[StringLookup.agku("۷ۄࠩअ۾", 62383)] as PdfNumber;
            if (xrefStream != null)
            {
                int streamOffset = (int)xrefStream.GetValue();
                documentTrailer.Remove(StringLookup.agku("۷ۄࠩअ۾", 62383));
                if (!visitedOffsets.Contains(streamOffset))
                {
                    visitedOffsets.Add(streamOffset);
                    ReadXref(streamOffset);
                }
            }

            if (prev == null)
                return;

            int prevOffset = (int)prev.GetValue();
            documentTrailer.Remove(StringLookup.agku("۟ۏ࠰अ", 60482));
            if (!visitedOffsets.Contains(prevOffset))
            {
                visitedOffsets.Add(prevOffset);
                ReadXref(prevOffset);
            }
        }

		private void ReadXrefStream(PdfStream stream)
        {
            // Widths and index ranges come from the dictionary before ApplyFilters decodes the
            // data the entries are read from.
            int[] widths = GetFieldWidths(stream.Dictionary);
            int[] index = GetIndexRanges(stream.Dictionary);
            stream.ApplyFilters();
            Stream data = stream.GetStream();
            data.Position = 0L;
            if (widths[0] > data.Length || widths[1] > data.Length || widths[2] > data.Length)
                throw new PDFInvalidDocumentException();
            // Each entry is entrySize bytes. For W = [1, 2, 1] that is 4, so 40 remaining bytes
            // allow at most 10 entries in a section.
            long entrySize = (long)widths[0] + widths[1] + widths[2];
            byte[] typeField = new byte[widths[0]];
            byte[] offsetField = new byte[widths[1]];
            byte[] generationField = new byte[widths[2]];

            for (int section = 0; section < index.Length / 2; section++)
            {
                int first = index[2 * section];
                int count = index[2 * section + 1];
                // Rejects negative values and sections where first + count would overflow int. A
                // count larger than the remaining data is then cut to what fits, and an entry size
                // of 0 reads nothing. An odd final Index element is ignored by the index.Length /
                // 2 bound.
                if (first < 0 || count < 0 || count > int.MaxValue - first)
                    throw new PDFInvalidDocumentException();
                long available = entrySize == 0L ? 0L : Math.Max(data.Length - data.Position, 0L) / entrySize;
                if (count > available)
                    count = (int)available;
                EnsureEntryCount(first + count);
                for (int i = 0; i < count; i++)
                {
                    if (data.Read(typeField, 0, typeField.Length) < 0)
                        return;
                    int type = ToInt(typeField);
                    if (data.Read(offsetField, 0, offsetField.Length) < 0)
                        return;
                    int entryOffset = ToInt(offsetField);
                    if (data.Read(generationField, 0, generationField.Length) < 0)
                        return;
                    // A zero-width type field gives type 1 through ToInt, and a zero-width
                    // generation field gives 0.
                    int generation = widths[2] == 0 ? 0 : ToInt(generationField);
                    // Existing entries are kept. Because the newest section is read first, its
                    // entries take precedence over those of older sections.
                    if (crossRef.Entries[first + i] == null)
                        crossRef.Entries[first + i] = new ObjectEntry((byte)type, entryOffset, generation);
                }
            }
        }

        /// <summary>
        /// Reads subsection headers of a first object number and a count until the terminating
        /// keyword or an invalid header. The count is capped by the bytes left in the file, which
        /// keeps oversized counts from growing the entry list. Each entry is an offset, a
        /// generation and a third token that is read but not examined.
        /// </summary>
        private void ReadXrefTable()
        {
            while (true)
            {
				parser.ReadToken();
				if (parser.BufferEquals(StringLookup.agku("۶ۍࠪअ۳", 60023)))
                    return;

                bool valid;
                int first = parser.BufferAsInt(out valid);
                if (!valid || first < 0)
                    return;
                int count = parser.ReadInt(out valid);
                if (!valid || count < 0)
                    return;
                if (count > int.MaxValue - first)
                    return;
                long remaining = Math.Max(parser.Length - parser.StreamPosition, 0L);
                if (count > remaining)
                    count = (int)remaining;
                EnsureEntryCount(first + count);

                for (int i = 0; i < count; i++)
                {
                    int entryOffset = parser.ReadInt(out valid);
                    if (!valid)
                        return;
                    int generation = parser.ReadInt(out valid);
                    if (!valid)
                        return;
                    parser.ReadToken();
                    if (crossRef.Entries[first + i] == null)
                        crossRef.Entries[first + i] = new ObjectEntry(entryOffset, generation);
                }
            }
        }

        private void ReadTrailer()
        {
			PdfDictionary2 trailer = parser.ReadCurrentObject() as PdfDictionary2;
			MergeTrailer(trailer);
        }

        /// <summary>
        /// A null trailer throws. After the first trailer, one key is removed from the accumulated
        /// trailer, and then all entries of the older one are added with AddAll.
        /// </summary>
        private void MergeTrailer(PdfDictionary2 trailer)
        {
            if(trailer == null)
                throw new PDFInvalidDocumentException();

			if(documentTrailer == null)
				documentTrailer = trailer;
            else
            {
				documentTrailer.Remove(StringLookup.agku("۶ۊࠪअܒ࠴ࣧ।ۃࠪअ۾", 60617));
                documentTrailer.AddAll(trailer);
            }
        }

        /// <summary>
        /// The argument is a required entry count. For example, with 3 entries and a value of 10,
        /// capacity is raised to 10 once and 7 null slots are appended.
        /// </summary>
        private void EnsureEntryCount(int offset)
        {
            if (offset <= crossRef.Entries.Count)
                return;
            if (crossRef.Entries.Capacity < offset)
                crossRef.Entries.Capacity = offset;
            int count = offset - crossRef.Entries.Count;
            for (int i = 0; i < count; i++)
                crossRef.Entries.Add(null);
        }

        /// <summary>
        /// W must be present. Missing, non-numeric or negative elements keep the default width of
        /// 1, and elements past the third are ignored.
        /// </summary>
        private int[] GetFieldWidths(PdfDictionary2 xrefdic)
        {
            PdfArray tmp = xrefdic["W"] as PdfArray;
            if (tmp == null)
                throw new PDFInvalidDocumentException();
            int[] widths = new int[] { 1, 1, 1 };
            for (int i = 0; i < tmp.Count && i < widths.Length; i++)
            {
                PdfNumber val = tmp[i] as PdfNumber;
                if (val != null && val.GetValue() >= 0)
                    widths[i] = (int)val.GetValue();
            }
            return widths;
        }

        /// <summary>
        /// Uses the Index array as (first, count) pairs when present, and rejects non-numeric or
        /// negative elements. Otherwise it returns the single pair (0, Size), and Size must be
        /// positive.
        /// </summary>
        private int[] GetIndexRanges(PdfDictionary2 xrefdic)
        {
            PdfArray tmp = xrefdic["Index"] as PdfArray;
            int[] ranges;
            if (tmp != null)
            {
                ranges = new int[tmp.Count];
                for (int i = 0; i < tmp.Count; ++i)
                {
                    PdfNumber val = tmp[i] as PdfNumber;
                    if (val == null || val.GetValue() < 0)
                        throw new PDFInvalidDocumentException();
                    ranges[i] = (int)val.GetValue();
                }
                return ranges;
            }
            int[] index = new int[2];
            PdfNumber size = xrefdic["Size"] as PdfNumber;
            if (size == null || size.GetValue() <= 0)
                throw new PDFInvalidDocumentException();
            index[1] = (int)size.GetValue();

            return index;
        }

        /// <summary>
        /// Reads the bytes as a big-endian unsigned number: [0x01, 0x02] gives 2 + 1 * 256 = 258.
        /// An empty array gives 1.
        /// </summary>
        private static int ToInt(byte[] v)
        {
            if (v.Length == 0)
                return 1;
            int k = v[v.Length - 1];
            int j = 256;
            for (int i = v.Length - 2; i >= 0; --i)
            {
                k += v[i] * j;
                j <<= 8;
            }
            return k;
        }
    }
}
