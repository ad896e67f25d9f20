/*
 * Holds a PDF stream as a dictionary plus a MemoryStream of its bytes, and decodes, writes and
 * registers it. ApplyFilters takes the filter list from GetFilters and GetFilterKind and runs each
 * decoder in order, with parameters from GetDecodeParams. Subscribe may route the bytes through
 * the context's shared streamBuffer for compression or encryption, then sets the length entry and
 * writes the dictionary, keywords and data. Bind gives the stream one entry and binds its
 * dictionary values.
 */
using System;
using System.IO;

internal class PdfStream : IChainNode {
    private PdfDictionary2 streamDictionary;

    private MemoryStream streamData;

    /// <summary>
    /// The object index lives in the dictionary, so Bind's -1 check reads the dictionary's own
    /// index.
    /// </summary>
    public int Index {
        get { return streamDictionary.Index; }
        set { streamDictionary.Index = value; }
    }

    public PdfDictionary2 Dictionary {
        get { return streamDictionary; }
        set { streamDictionary = value; }
    }

    public PdfStream() {
        streamDictionary = new PdfDictionary2();
        streamData = new MemoryStream();
    }

    public PdfStream(PdfDictionary2 dictionary, MemoryStream srcStream) {
        streamDictionary = dictionary;
        streamData = srcStream;
    }

    public void ApplyFilters() {
        StepKind[] array = GetFilters();
        if (array.Length == 0) return;
        streamData.Position = 0L;
        try {
            // Filters run in listed order, each replacing streamData with its decoded output and
            // rewinding it for the next step; a kind without a case, such as Unknown, leaves the
            // bytes as they are.
            for (int i = 0; i < array.Length; i++) {
                switch (array[i]) {
                case StepKind.FlateDecode:
                    streamData = Ascii85Copier.CopyToMemory(streamData);
                    break;

                case StepKind.ASCIIHexDecode:
                    streamData = AsciiHexCopier.CopyToMemory(streamData);
                    break;

                case StepKind.DCTDecode:
                    streamData = RunLengthDecodeHelper.DecodeRunLengthToMemory(streamData);
                    break;

                case StepKind.LZWDecode:
                    streamData = DecodeHelper.DecodeToMemory(streamData);
                    break;

                case StepKind.LZWEncode:
                    streamData = FlateFilter.Decode(streamData, GetDecodeParams(i));
                    break;

                case StepKind.RLEEncode:
                    streamData = JpegImageWriter.DecodeToMemory(streamData, GetDecodeParams(i));
                    break;

                case StepKind.FlateEncode:
                    streamData = StreamHelper.DecompressToMemory(streamData, GetDecodeParams(i));
                    break;

                case StepKind.PNGEncode:
                    streamData = DctFilter.Decode(streamData, GetDecodeParams(i));
                    break;

                case StepKind.TIFFEncode:
                    streamData = LzwDecodeHelper.DecodeLzwToMemory(streamData, GetDecodeParams(i));
                    break;
                }

                streamData.Position = 0L;
            }
        } catch {
            return;
        }

        // The entries are removed only after every step succeeds, since the data is no longer
        // filtered.
        streamDictionary.Remove(StringLookup.Get("/Filter", 63465));
        streamDictionary.Remove(StringLookup.Get("/DecodeParms", 61640));
    }

    public MemoryStream GetStream() {
        return streamData;
    }

    public void Subscribe(WriteContext common) {
        // data starts as streamData and is swapped for the shared streamBuffer when the bytes must
        // be transformed; the rewind lets copies read from the start.
        streamData.Position = 0L;
        MemoryStream data = streamData;
        bool dataCopied = false;
        bool filterAdded = false;
        if (common.compression == Bytescout.PDF.Compression.Flate) {
            string filterName = "";
            PdfName2 filter = streamDictionary[StringLookup.Get("", 62251)] as PdfName2;
            if (filter != null) filterName = filter.GetValue();
            StepKind[] array = GetFilters();
            if (
                filterName == StringLookup.Get("", 62745) &&
                array.Length != 0 &&
                array[0] == StepKind.RLEEncode
            ) {
                // The bytes are copied unchanged into the shared buffer; dataCopied tells the
                // encryption step to work on that buffer.
                data = common.streamBuffer;
                data.SetLength(0L);
                streamData.WriteTo(data);
                dataCopied = true;
            }
            else if (common.compression != 0 && GetFilters().Length == 0) {
                data = common.streamBuffer;
                data.SetLength(0L);
                StreamHelper.CopyStream(streamData, data);
                streamDictionary.Set(StringLookup.Get("/Filter", 60751), new PdfName2(StringLookup.Get("FlateDecode", 60165)));
                dataCopied = true;
                filterAdded = true;
            }
        }

        if (common.encryptor != null) {
            // The per-object key comes from the object number and generation in the context, so
            // both must be set for the object being written.
            common.encryptor.ComputeObjectKey(common.objectNumber, common.generation, ToggleState.Content);
            // Bytes already in the shared buffer are read from its backing array and the result
            // goes back into the same stream; otherwise streamData is encrypted into the shared
            // buffer and stays unchanged.
            if (dataCopied) {
                byte[] buffer = data.GetBuffer();
                int count = (int) data.Length;
                data.SetLength(0L);
                common.encryptor.EncryptStreamForObject(buffer, 0, count, data, ToggleState.Content);
            }
            else {
                data = common.streamBuffer;
                data.SetLength(0L);
                common.encryptor.EncryptStreamForObject(
                    streamData.GetBuffer(), 0, (int) streamData.Length, data,
                    ToggleState.Content
                );
            }
        }

        data.Position = 0L;
        // Length is set after compression and encryption so it matches the bytes written below,
        // and before the dictionary is written.
        streamDictionary.Set(StringLookup.Get("/Length", 57354), new PdfNumber(data.Length));
        streamDictionary.Subscribe(common);
        common.output.Write(StreamKeyword, 0, StreamKeyword.Length);
        // GetBuffer can be longer than the content, so only data.Length bytes are written.
        common.output.Write(data.GetBuffer(), 0, (int) data.Length);
        common.output.Write(EndStreamKeyword, 0, EndStreamKeyword.Length);
        if (filterAdded) streamDictionary.Remove(StringLookup.Get("/Filter", 60751));
    }

    public IChainNode Clone() {
        // The copy has its own bytes and a cloned dictionary; rewinding the source is a side
        // effect.
        streamData.Position = 0L;
        MemoryStream copy = new MemoryStream();
        streamData.WriteTo(copy);
        return new PdfStream(streamDictionary.Clone() as PdfDictionary2, copy);
    }

    public override string ToString() {
        return StringLookup.Get("[Stream]", 60589);
    }

    public void Bind(CrossRefBuilder common) {
        // The -1 check registers the stream once, and Index is set before the values are bound, so
        // repeated or cyclic calls add no duplicate; with three entries listed, Index becomes 3.
        if (Index == -1) {
            ObjectEntry item = new ObjectEntry(0, 0) { Value = this };
            common.Entries.Add(item);
            Index = common.Entries.Count - 1;
            string[] array = streamDictionary.GetKeys();
            for (int i = 0; i < array.Length; i++) {
                IChainNode node = streamDictionary[array[i]];
                node.Bind(common);
            }
        }
    }

    private StepKind[] GetFilters() {
        IChainNode node = streamDictionary[StringLookup.Get("/Filter", 58489)];
        // A single name gives one kind, an array gives one kind per name element and skips other
        // elements, and any other value gives an empty list.
        if (node is PdfName2) return new[] { GetFilterKind((node as PdfName2).GetValue()) };
        if (!(node is PdfArray)) return new StepKind[0];
        PdfArray pdfArray = node as PdfArray;
        System.Collections.Generic.List<StepKind> list = new System.Collections.Generic.List<StepKind>();
        for (int i = 0; i < pdfArray.Count; i++) {
            PdfName2 name = pdfArray[i] as PdfName2;
            if (name != null) list.Add(GetFilterKind(name.GetValue()));
        }

        return list.ToArray();
    }

    private StepKind GetFilterKind(string name) {
        // The hash narrows the choice and the exact string compare confirms it, so a collision or
        // an unrecognized name falls through to Unknown.
        switch (NameHasher.Compute(name)) {
        case 356758843u:
            if (name == StringLookup.Get("/LZWDecode", 59111)) return StepKind.PNGEncode;
            break;

        case 323972855u:
            if (name == StringLookup.Get("/LZW", 60302)) return StepKind.LZWDecode;
            break;

        case 407375879u:
            if (name == StringLookup.Get("/FlateDecode", 63244)) return StepKind.FlateEncode;
            break;

        case 403494454u:
            if (name == StringLookup.Get("/Fl", 58958)) return StepKind.TIFFEncode;
            break;

        case 746344055u:
            if (name == StringLookup.Get("/RunLengthDecode", 60653)) return StepKind.ASCIIHexDecode;
            break;

        case 1556236523u:
            if (name == StringLookup.Get("/RunLengthEncode", 57367)) return StepKind.LZWEncode;
            break;

        case 1798291153u:
            if (name == StringLookup.Get("/ASCIIHexDecode", 60696)) return StepKind.FlateDecode;
            break;

        case 2729069446u:
            if (name == StringLookup.Get("/ASCIIHexEncode", 59384)) return StepKind.RLEEncode;
            break;

        case 4054904808u:
            if (name == StringLookup.Get("/AHx", 60653)) return StepKind.DCTDecode;
            break;
        }

        return StepKind.Unknown;
    }

    private PdfDictionary2 GetDecodeParams(int idx) {
        IChainNode node = streamDictionary[StringLookup.Get("/DecodeParms", 60223)];
        if (node == null) return null;
        // A lone parameter dictionary applies only to the first filter; with an array the element
        // at the filter's position is used, and a non-dictionary gives null.
        if (node is PdfDictionary2 && idx == 0) return node as PdfDictionary2;
        return node is PdfArray ? (node as PdfArray)[idx] as PdfDictionary2 : null;
    }

    private static readonly byte[] StreamKeyword = new byte[] { 10, 115, 116, 114, 101, 97, 109, 10, };
    private static readonly byte[] EndStreamKeyword = new byte[] { 10, 101, 110, 100, 115, 116, 114, 101, 97, 109, };
}
