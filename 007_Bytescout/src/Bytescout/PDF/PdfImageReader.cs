/*
 * Reads a PNG file and turns it into a PDF image stream: the dictionary entries describe the
 * image, and the stream body holds the pixel data. The constructor calls ReadImage, which parses
 * IHDR and hands off to ReadChunks. ReadChunks turns PLTE and gAMA into a ColorSpace entry and
 * records where tRNS sits, then stops at the first IDAT or IEND header. A per-colour-type reader
 * then either passes the IDAT data through with PNG predictor parameters, or decompresses it,
 * unfilters and de-interlaces it into plain rows, and writes those rows. Alpha images are split
 * into a colour stream and a separate alpha stream.
 */
using System;
using Bytescout.PDF;
using System.Collections.Generic;
using System.IO;

namespace Bytescout.PDF
{
    internal class PdfImageReader : PdfStream
    {
        /// <summary>
        /// Header fields taken from the IHDR chunk; every later size and decoding step depends on
        /// them.
        /// </summary>
        int width;
        int height;
        byte bitDepth;
        byte colorType;
        byte compressionMethod;
        byte filterMethod;
        byte interlaceMethod;

        public int Width
        {
            get { return this.width; }
        }
        public int Height
        {
            get { return this.height; }
        }

        /// <summary>
        /// The next four tables describe the seven interlace passes, one entry per pass. Starts are
        /// one-based, so the code subtracts 1 when it turns them into pixel positions; steps give
        /// the spacing within a pass. For example, pass 0 takes every eighth pixel of every eighth
        /// row, starting at the top-left pixel.
        /// </summary>
        private readonly byte[] columnStart = new byte[7]
    {
      1,
      5,
      1,
      3,
      1,
      2,
      1
    };
        private readonly byte[] columnStep = new byte[7]
    {
      8,
      8,
      4,
      4,
      2,
      2,
      1
    };
        private readonly byte[] rowStart = new byte[7]
    {
      1,
      1,
      5,
      1,
      3,
      1,
      2
    };
        private readonly byte[] rowStep = new byte[7]
    {
      8,
      8,
      8,
      4,
      4,
      2,
      2
    };

        /// <summary>
        /// Sets two fixed dictionary entries, then parses the whole file at once; a malformed or
        /// unsupported image throws from here.
        /// </summary>
        public PdfImageReader(FileStream stream)
        {
            this.Dictionary.Set("ImageFlipH", new PdfName2("ColumnDirForward"));
            this.Dictionary.Set("ImageFlipV", new PdfName2("RowDirNegative"));
            this.ReadImage(stream);
        }

        private void ReadImage(FileStream stream)
        {
            byte[] sig = new byte[4];
            // Skips the 8-byte PNG signature and the 4-byte length of the first chunk, so the next
            // four bytes should be the chunk type IHDR.
            stream.Position = 12;
            stream.Read(sig, 0, sig.Length);
            string chunkType = ByteStringConverter.GetString(sig);

            if ("IHDR" == chunkType)
            {
                stream.Read(sig, 0, sig.Length);
                this.width = this.ReadBigEndianInt32(sig);

                stream.Read(sig, 0, sig.Length);
                this.height = this.ReadBigEndianInt32(sig);

                // These five single-byte fields come straight after width and height in the IHDR
                // data.
                this.bitDepth = (byte)stream.ReadByte();
                this.colorType = (byte)stream.ReadByte();
                this.compressionMethod = (byte)stream.ReadByte();
                this.filterMethod = (byte)stream.ReadByte();
                this.interlaceMethod = (byte)stream.ReadByte();

                if (this.width <= 0 || this.height <= 0)
                    throw new PDFUnsupportImageFormat();

                // Skips the IHDR CRC, which leaves the stream at the next chunk's length field,
                // where ReadChunks expects to start.
                stream.Position += 4;

                Dictionary.Set("Width", new PdfNumber(this.width));
                Dictionary.Set("Height", new PdfNumber(this.height));
                Dictionary.Set("BitsPerComponent", new PdfNumber(this.bitDepth));

                // Must run before the per-type readers, because it may set ColorSpace, and those
                // readers only fill ColorSpace in when it is still empty.
                long transparencyPosition = ReadChunks(stream);

                switch (this.colorType)
                {
                    case 0: ReadGrayImage(stream, transparencyPosition); break;
                    case 2: ReadRgbImage(stream, transparencyPosition); break;
                    case 3: ReadIndexedImage(stream, transparencyPosition); break;
                    case 4: ReadGrayAlphaImage(stream); break;
                    case 6: ReadRgbAlphaImage(stream); break;
                    default:
                        throw new PDFUnsupportImageFormat();
                }
            }
            else
            {
                throw new PDFUnsupportImageFormat();
            }
        }

        /// <summary>
        /// Walks the chunk headers that come after IHDR. Each header is a 4-byte big-endian length
        /// and a 4-byte type; each chunk's data is followed by a 4-byte CRC, which every branch
        /// skips. Returns the stream offset of the tRNS length field, or 0 when there is no tRNS,
        /// which the readers treat as none. On return the stream sits at the header of the first
        /// IDAT or IEND.
        /// </summary>
        private long ReadChunks(FileStream stream)
        {
            long transparencyPosition = 0;
            byte[] sig = new byte[4];

            int count = 0;
            string chunkType = "";

            do
            {
                stream.Read(sig, 0, sig.Length);
                count = this.ReadBigEndianInt32(sig);
                stream.Read(sig, 0, sig.Length);
                chunkType = ByteStringConverter.GetString(sig);
                // Rejects a negative length, or one that runs past the end of the file, before any
                // buffer is allocated from it.
                this.CheckChunkLength(stream, count);

                byte[] data = null;

                switch (chunkType)
                {
                    case "PLTE":
                        data = new byte[count];
                        stream.Read(data, 0, count);

                        IChainNode obj;
                        // If gAMA came earlier, its calibrated space becomes the base of the
                        // palette; otherwise the base is DeviceRGB.
                        if (this.Dictionary["ColorSpace"] != null)
                            obj = this.Dictionary["ColorSpace"];
                        else
                            obj = new PdfName2("DeviceRGB");

                        PdfArray indexed = new PdfArray();
                        indexed.Add(new PdfName2("Indexed"));
                        indexed.Add(obj);
                        // The highest palette index: three bytes per entry, so a 768-byte palette
                        // gives 255.
                        indexed.Add(new PdfNumber(count / 3 - 1));
                        indexed.Add(new PdfString(data, true));
                        this.Dictionary.Set("ColorSpace", indexed);
                        stream.Position += 4;
                        break;

                    case "gAMA":
                        data = new byte[count];
                        stream.Read(data, 0, count);

                        PdfArray calibrated = new PdfArray();
                        // Colour types 0 and 4 have a single grey channel, so they get a CalGray
                        // space; the other types get CalRGB.
                        if (this.colorType == 0 || this.colorType == 4)
                        {
                            // The gAMA value is read as a 4-byte big-endian integer. The builders
                            // take 1E+05 divided by that value, so a stored 45455 becomes about
                            // 2.2.
                            this.BuildGrayColorSpace(calibrated, ReadBigEndianInt32(data));
                        }
                        else
                        {
                            this.BuildRgbColorSpace(calibrated, ReadBigEndianInt32(data));
                        }

                        this.Dictionary.Set("ColorSpace", calibrated);
                        stream.Position += 4;
                        break;

                    case "tRNS":
                        // Eight bytes of header have already been read, so this points back at the
                        // chunk's length field for the readers to re-read later.
                        transparencyPosition = stream.Position - 8;
                        stream.Position += 4 + count;
                        break;

                    case "IDAT":
                    case "IEND":
                        // Rewinds over the header just read, so that CopyImageData starts on a
                        // whole chunk header.
                        stream.Position -= 8;
                        break;

                    default:
                        stream.Position += 4 + count;
                        break;
                }
            }
            while (chunkType != "IDAT" && chunkType != "IEND");

            return transparencyPosition;
        }

        // RGB
        private void BuildRgbColorSpace(PdfArray colorSpace, int num)
        {
            PdfDictionary2 atributesDict = new PdfDictionary2();
            colorSpace.Add(new PdfName2("CalRGB"));

            PdfArray adobe_value = new PdfArray();
            PdfArray translation = new PdfArray();

            adobe_value.Add(new PdfNumber(0.950439989566803)); //x

            adobe_value.Add(new PdfNumber(1.0)); //y

            adobe_value.Add(new PdfNumber(1.0889300107955933)); //z

            translation.Add(new PdfNumber(0.4124000072479248)); //0
            translation.Add(new PdfNumber(0.21264000236988068)); //1
            translation.Add(new PdfNumber(0.019339999184012413)); //2

            translation.Add(new PdfNumber(0.357589989900589)); //3
            translation.Add(new PdfNumber(0.7151700258255005)); //4
            translation.Add(new PdfNumber(0.11919999867677689)); //5

            translation.Add(new PdfNumber(0.18046000599861145)); //6
            translation.Add(new PdfNumber(0.07219000160694122)); //7
            translation.Add(new PdfNumber(0.9503999948501587)); //8

            atributesDict.Set("WhitePoint", adobe_value);
            atributesDict.Set("Matrix", translation);

            PdfArray gammaValues = new PdfArray();
            gammaValues.Add(new PdfNumber(1E+05f / (num)));
            gammaValues.Add(new PdfNumber(1E+05f / (num)));
            gammaValues.Add(new PdfNumber(1E+05f / (num)));
            atributesDict.Set("Gamma", gammaValues);

            colorSpace.Add(atributesDict);
        }

        // CIE
        private void BuildGrayColorSpace(PdfArray colorSpace, int num)
        {
            PdfDictionary2 atributesDict = new PdfDictionary2();
            colorSpace.Add(new PdfName2("CalGray"));

            PdfArray adobe_value = new PdfArray();

            adobe_value.Add(new PdfNumber(0.950439989566803)); //x

            adobe_value.Add(new PdfNumber(1.0)); //y

            adobe_value.Add(new PdfNumber(1.0889300107955933)); //z

            atributesDict.Set("WhitePoint", adobe_value);
            atributesDict.Set("Gamma", new PdfNumber(1E+05f / (num)));

            colorSpace.Add(atributesDict);
        }

        /// <summary>
        /// A tRNS chunk for a grey image becomes a colour-key Mask that matches exactly one grey
        /// value. The current position (at the first IDAT header) is saved and restored around the
        /// jump back to tRNS.
        /// </summary>
        private void ReadGrayImage(FileStream stream, long transparencyPosition)
        {
            if (transparencyPosition != 0L)
            {
                long pos = stream.Position;
                stream.Position = transparencyPosition;
                byte[] buffer2 = new byte[4];
                stream.Read(buffer2, 0, buffer2.Length);
                // Skips the chunk type; only the length and the data are needed.
                stream.Position += 4L;
                int length = this.ReadBigEndianInt32(buffer2);
                this.CheckChunkLength(stream, length);
                byte[] buffer3 = new byte[length];
                stream.Read(buffer3, 0, buffer3.Length);

                PdfArray colorKey = new PdfArray();
                for (int i = 0; i < 1; i++)
                {
                    // The tRNS sample is stored in two bytes. For depths below 16 only the low
                    // byte is used: bytes 00 80 give 128. At 16 bits both bytes are combined: 01
                    // 80 gives 384.
                    int color = buffer3[i * 2 + 1];
                    if (this.bitDepth == 16)
                        color = (buffer3[i * 2] << 8) | buffer3[i * 2 + 1];

                    colorKey.Add(new PdfNumber(color));
                    // A colour-key Mask wants a min/max pair; giving the same value twice masks
                    // exactly that value.
                    colorKey.Add(new PdfNumber(color));
                }
                Dictionary.Set("Mask", colorKey);

                stream.Position = pos;
            }

            this.WriteImageData(stream, "DeviceGray", 1);
        }

        /// <summary>
        /// Works like the grey reader, but the tRNS data holds three two-byte samples, so the Mask
        /// gets one pair per channel, six numbers in all.
        /// </summary>
        private void ReadRgbImage(FileStream stream, long transparencyPosition)
        {
            if (transparencyPosition != 0L)
            {
                long pos = stream.Position;
                stream.Position = transparencyPosition;
                byte[] buffer2 = new byte[4];
                stream.Read(buffer2, 0, buffer2.Length);
                stream.Position += 4L;
                int length = ReadBigEndianInt32(buffer2);
                this.CheckChunkLength(stream, length);
                byte[] buffer3 = new byte[length];
                stream.Read(buffer3, 0, buffer3.Length);

                PdfArray colorKey = new PdfArray();
                for (int i = 0; i < 3; i++)
                {
                    int color = buffer3[i * 2 + 1];
                    if (this.bitDepth == 16)
                        color = (buffer3[i * 2] << 8) | buffer3[i * 2 + 1];

                    colorKey.Add(new PdfNumber(color));
                    colorKey.Add(new PdfNumber(color));
                }
                Dictionary.Set("Mask", colorKey);

                stream.Position = pos;
            }

            this.WriteImageData(stream, "DeviceRGB", 3);
        }

        /// <summary>
        /// Palette images: when tRNS is present, its largest entry is written twice as Decode.
        /// Interlaced data is decoded in memory; other data is passed through with predictor
        /// parameters.
        /// </summary>
        private void ReadIndexedImage(FileStream stream, long transparencyPosition)
        {
            if (transparencyPosition != 0L)
            {
                long pos = stream.Position;
                stream.Position = transparencyPosition;
                byte[] buffer2 = new byte[4];
                stream.Read(buffer2, 0, buffer2.Length);
                stream.Position += 4L;
                int length = this.ReadBigEndianInt32(buffer2);
                this.CheckChunkLength(stream, length);
                byte[] buffer3 = new byte[length];
                stream.Read(buffer3, 0, buffer3.Length);
                // The position is restored straight away, because the loop below does not touch
                // the file.
                stream.Position = pos;
                byte maxValue = 0;

                int i = 0;
                while (i < buffer3.Length)
                {
                    if (maxValue < buffer3[i])
                        maxValue = buffer3[i];
                    i++;
                }

                PdfArray decodeValues = new PdfArray();
                decodeValues.Add(new PdfNumber(maxValue));
                decodeValues.Add(new PdfNumber(maxValue));
                Dictionary.Set("Decode", decodeValues);
            }
            if (this.interlaceMethod == 1)
            {
                MemoryStream memoryStream = new MemoryStream();
                memoryStream.Position = 0L;
                this.CopyImageData(memoryStream, stream);
                // Palette pixels are single samples, so 1 byte is handed to the decoder as the
                // pixel width used for unfiltering.
                byte[] buffer = this.DecodeImageData(StreamHelper.DecompressToMemory(memoryStream, null), 1);
                this.GetStream().Write(buffer, 0, buffer.Length);
            }
            else
            {
                // Non-interlaced data is copied still compressed. A reader undoes it with
                // FlateDecode and Predictor 15, which are the PNG row filters, using the Colors,
                // BitsPerComponent and Columns given here.
                this.CopyImageData(this.GetStream(), stream);
                PdfDictionary2 decodeParams = new PdfDictionary2();
                decodeParams.Set("Predictor", new PdfNumber(15.0));
                decodeParams.Set("Colors", new PdfNumber(1.0));
                decodeParams.Set("BitsPerComponent", new PdfNumber(this.bitDepth));
                decodeParams.Set("Columns", new PdfNumber(this.width));
                this.Dictionary.Set("Filter", new PdfName2("FlateDecode"));
                this.Dictionary.Set("DecodeParms", decodeParams);
            }
        }

        private void ReadGrayAlphaImage(FileStream stream)
        {
            this.ReadAlphaImage(stream, "DeviceGray", 1);
        }

        private void ReadRgbAlphaImage(FileStream stream)
        {
            this.ReadAlphaImage(stream, "DeviceRGB", 3);
        }

        /// <summary>
        /// Shared tail for grey and RGB images. colors is the number of samples per pixel, used
        /// both for the predictor parameters and for the unfiltering pixel width.
        /// </summary>
        private void WriteImageData(FileStream stream, string colorSpaceName, int colors)
        {
            if (this.Dictionary["ColorSpace"] == null)
                this.Dictionary.Set("ColorSpace", new PdfName2(colorSpaceName));

            if (this.interlaceMethod == 1)
            {
                MemoryStream compressed = new MemoryStream();
                compressed.Position = 0L;

                this.CopyImageData(compressed, stream);

                // Interlaced rows are re-assembled in memory and written uncompressed, so no
                // Filter or DecodeParms is set on this path. At 16 bits each sample takes two
                // bytes, which doubles the pixel width.
                byte[] buffer = this.DecodeImageData(StreamHelper.DecompressToMemory(compressed, null), (this.bitDepth == 16) ? colors * 2 : colors);
                this.GetStream().Write(buffer, 0, buffer.Length);
            }
            else
            {
                this.CopyImageData(this.GetStream(), stream);

                PdfDictionary2 dict = new PdfDictionary2();
                dict.Set("Predictor", new PdfNumber(15.0));
                dict.Set("Colors", new PdfNumber(colors));
                dict.Set("BitsPerComponent", new PdfNumber(this.bitDepth));
                dict.Set("Columns", new PdfNumber(this.width));
                this.Dictionary.Set("Filter", new PdfName2("FlateDecode"));
                this.Dictionary.Set("DecodeParms", dict);
            }
        }

        /// <summary>
        /// Starting at a chunk header, reads chunks until IEND and appends the data of every IDAT
        /// to output, giving one continuous zlib stream. Non-IDAT chunks and all CRCs are skipped.
        /// </summary>
        private void CopyImageData(MemoryStream output, FileStream input)
        {
            byte[] buffer = new byte[4];
            string chunkType;
            do
            {
                input.Read(buffer, 0, buffer.Length);
                int chunkLength = this.ReadBigEndianInt32(buffer);
                input.Read(buffer, 0, buffer.Length);
                chunkType = ByteStringConverter.GetString(buffer);
                this.CheckChunkLength(input, chunkLength);
                if (chunkType == "IDAT")
                {
                    byte[] buffer2 = new byte[chunkLength];
                    input.Read(buffer2, 0, buffer2.Length);
                    output.Write(buffer2, 0, buffer2.Length);
                    input.Position += 4;
                }
                else
                {
                    input.Position += 4 + chunkLength;
                }
            }
            while (chunkType != "IEND");
        }

        /// <summary>
        /// Splits interleaved colour and alpha samples. The colour bytes go to this stream and one
        /// alpha byte per pixel goes to a separate stream. Both are written uncompressed, and the
        /// data is decoded whether or not it is interlaced. It assumes a depth of 8 or 16, so that
        /// bitDepth / 8 is 1 or 2.
        /// </summary>
        private void ReadAlphaImage(FileStream stream, string colorSpaceName, int colors)
        {
            if (this.Dictionary["ColorSpace"] == null)
            {
                this.Dictionary.Set("ColorSpace", new PdfName2(colorSpaceName));
            }

            MemoryStream alpha = new MemoryStream();
            PdfStream alphaStream = new PdfStream(new PdfDictionary2(), alpha);

            this.InitAlphaStream(alphaStream);

            // The alpha stream is attached to this image's dictionary under ColorDecode.
            this.Dictionary.Set("ColorDecode", alphaStream);

            MemoryStream buffer = new MemoryStream();
            buffer.Position = 0L;
            this.CopyImageData(buffer, stream);
            byte[] buffer2 = this.DecodeImageData(StreamHelper.DecompressToMemory(buffer, null), (colors + 1) * (this.bitDepth / 8));
            // Stride is one full pixel, colour plus alpha. For 8-bit RGBA that is 4 bytes: 3 are
            // copied and byte 3 is the alpha. At 16 bits the stride is 8: 6 bytes are copied and
            // alpha sits at offset 6.
            for (int i2 = 0; i2 < buffer2.Length; i2 += (colors + 1) * (this.bitDepth / 8))
            {
                this.GetStream().Write(buffer2, i2, colors * (this.bitDepth / 8));
                byte index = buffer2[i2 + colors * (this.bitDepth / 8)];
                if (this.bitDepth == 16)
                {
                    // Joins the two alpha bytes and divides by 256, which keeps the high byte;
                    // 0x12 0x34 gives 0x12.
                    index = (byte)((index << 8 | buffer2[i2 + colors * (this.bitDepth / 8) + 1]) / 256);
                }
                alpha.WriteByte(index);
            }
        }

        /// <summary>
        /// Fills the alpha stream's dictionary with fixed entries plus this image's width and
        /// height.
        /// </summary>
        private void InitAlphaStream(PdfStream mask)
        {
            mask.Dictionary.Set("BitsPerComponent", new PdfName2("CCITTFaxDecode"));
            mask.Dictionary.Set("Width", new PdfName2("PNGWidth"));
            mask.Dictionary.Set("Width", new PdfNumber(this.width));
            mask.Dictionary.Set("Height", new PdfNumber(this.height));
            mask.Dictionary.Set("Gamma", new PdfNumber(8.0));
            mask.Dictionary.Set("Predictor", new PdfName2("PNGPredictor"));
        }

        /// <summary>
        /// Returns the whole image as unfiltered rows with no filter-type bytes, rowLength bytes
        /// per row. The data stream is modified in place while it is unfiltered.
        /// </summary>
        private byte[] DecodeImageData(MemoryStream data, int bytesPerPixel)
        {
            byte[] buffer = new byte[this.GetImageSize()];
            data.Position = 0L;
            if (this.interlaceMethod == 0)
            {
                // With no interlacing, each row in data is one filter byte followed by rowLength
                // bytes. For example, 10 pixels of 8-bit RGB give rowLength 30 and a stride of 31.
                int rowLength = buffer.Length / this.height;
                for (int i2 = 0; i2 < this.height; i2++)
                {
                    byte filterType = (byte)data.ReadByte();
                    // Unfilter leaves data positioned at the start of the row it has just
                    // reconstructed, so the Read copies the unfiltered bytes.
                    Unfilter(data, bytesPerPixel, i2 + 1, rowLength, filterType);
                    data.Read(buffer, rowLength * i2, rowLength);
                }
            }
            else
            {
                byte packed = 0;
                // rowBytes is the length of one output row; it is used to place each pass's pixels
                // at their final row.
                int rowBytes = this.GetDataSize(this.width, this.height) / this.height;
                for (int pass = 0; pass < 7; pass++)
                {
                    // Passes that have no rows or no columns for this image size hold no bytes,
                    // including no filter bytes, so they are skipped.
                    int passRows = this.CountPassRows(this.rowStep[pass], this.rowStart[pass]);
                    int passColumns = this.CountPassColumns(this.columnStep[pass], this.columnStart[pass]);
                    int passRowLength = 0;
                    if (passRows != 0)
                    {
                        passRowLength = this.GetDataSize(passRows, passColumns) / passRows;
                    }

                    int mask = 0;
                    for (int row = 0; row < passRows; row++)
                    {
                        if (passColumns != 0)
                        {
                            // Each non-empty row of a pass starts with its own filter byte. row +
                            // 1 restarts at 1 in every pass, so the first row of a pass is
                            // unfiltered without an up neighbour.
                            byte filterType = (byte)data.ReadByte();
                            this.Unfilter(data, bytesPerPixel, row + 1, passRowLength, filterType);
                            for (int column = 0; column < passColumns; column++)
                            {
                                if (this.bitDepth < 8)
                                {
                                    if ((column * this.bitDepth) % 8 == 0)
                                    {
                                        // The mask starts on the top bits of a packed byte: depth
                                        // 1 gives 0x80, depth 2 gives 3 shifted to 0xC0, depth 4
                                        // gives 15 shifted to 0xF0. A new source byte is read
                                        // whenever the column reaches a byte boundary.
                                        mask = (this.bitDepth == 1) ? 1 : ((this.bitDepth * this.bitDepth - 1));
                                        for (int shift = 0; shift < 8 / this.bitDepth - 1; shift++)
                                            mask <<= this.bitDepth;
                                        packed = (byte)data.ReadByte();
                                    }
                                    // pd is the output byte that holds the pixel's final position:
                                    // the row is found from the pass's row start and step, and the
                                    // byte within the row from its column start and step.
                                    int pd = (row * this.rowStep[pass] + this.rowStart[pass] - 1) * rowBytes;
                                    pd += (column * this.columnStep[pass] + this.columnStart[pass] - 1) * this.bitDepth / 8;
                                    byte sf = (byte)(packed & mask);
                                    // Moves the extracted bits up to the top of the byte, then
                                    // right to their bit offset in the output byte. At depth 1 in
                                    // pass 0, column 1 moves from source bit 6 to bit 7, then
                                    // lands on output byte 1 at offset 0, so it stays at bit 7.
                                    sf <<= column * this.bitDepth % 8;
                                    mask = mask >> this.bitDepth;
                                    sf >>= (column * this.columnStep[pass] + this.columnStart[pass] - 1) * this.bitDepth % 8;
                                    // OR is used because several pixels of a low-depth image share
                                    // one output byte; the buffer starts zeroed.
                                    buffer[pd] = (byte)((buffer[pd]) | sf);
                                }
                                else
                                {
                                    // At 8 bits and above, each pixel's bytes are copied straight
                                    // to their final offset.
                                    data.Read(buffer, (row * this.rowStep[pass] + this.rowStart[pass] - 1) * rowBytes + (column * this.columnStep[pass] + this.columnStart[pass] - 1) * bytesPerPixel, bytesPerPixel);
                                }
                            }
                        }
                    }
                }
            }
            return buffer;
        }

        /// <summary>
        /// Reverses the array in place, so the caller's buffer is left reversed. On a little-endian
        /// host BitConverter then reads the original bytes as a big-endian value: 00 00 01 00 gives
        /// 256.
        /// </summary>
        private int ReadBigEndianInt32(byte[] bytes)
        {
            int i = 0;
            while (i < bytes.Length / 2)
            {
                byte front = bytes[i];
                byte[] buffer = bytes;
                int index = i;
                byte back = bytes[bytes.Length - i - 1];
                buffer[index] = back;
                byte[] buffer2 = bytes;
                int index2 = bytes.Length - i - 1;
                byte frontValue = front;
                buffer2[index2] = frontValue;
                i++;
            }

            return BitConverter.ToInt32(bytes, 0);
        }

        /// <summary>
        /// Rows covered by a pass: the number of rows from start to height, divided by step and
        /// rounded up, or 0 when start lies beyond the image. For example, height 5 with start 5
        /// and step 8 gives 1 row; height 4 gives 0.
        /// </summary>
        private int CountPassRows(int step, int start)
        {
            int rows = 0;

            if (height >= start)
            {
                rows += (this.height - start + 1) / step;
                if ((this.height - start + 1) % step != 0)
                    rows++;
            }

            return rows;
        }

        /// <summary>
        /// The column version of CountPassRows, using width.
        /// </summary>
        private int CountPassColumns(int step, int start)
        {
            int columns = 0;
            if (this.width >= start)
            {
                columns += (this.width - start + 1) / step;
                if ((this.width - start + 1) % step != 0)
                    columns++;
            }

            return columns;
        }

        private int GetImageSize()
        {
            return this.GetDataSize(this.width, this.height);
        }

        /// <summary>
        /// Bytes needed for rows of the given pixel count: samples per pixel come from the colour
        /// type, and each row's bits are rounded up to whole bytes. Ten 1-bit grey pixels need 2
        /// bytes. It throws when the total would not fit in an int.
        /// </summary>
        private int GetDataSize(int columns, int rows)
        {
            int samples = 0;
            switch (this.colorType)
            {
                case 0: samples = 1; break;
                case 2: samples = 3; break;
                case 3: samples = 1; break;
                case 4: samples = 2; break;
                case 6: samples = 4; break;
            }

            long bits = (long)columns * samples * this.bitDepth;
            long rowSize = (bits + 7) / 8;
            if (rowSize < 0 || rows < 0 || (rows != 0 && rowSize > int.MaxValue / rows))
                throw new PDFUnsupportImageFormat();

            return (int)(rowSize * rows);
        }

        /// <summary>
        /// Throws unless length lies between 0 and the number of bytes left after the current
        /// position.
        /// </summary>
        private void CheckChunkLength(Stream stream, int length)
        {
            if (length < 0 || length > stream.Length - stream.Position)
                throw new PDFUnsupportImageFormat();
        }

        /// <summary>
        /// Reverses one PNG filter in place. It expects data to be positioned just after the row's
        /// filter byte, and the previous row, already unfiltered, to sit rowLength + 1 bytes back.
        /// The extra byte skips the current row's filter byte. Each byte is read, rebuilt and
        /// written back at the same position. Left, up and upper-left default to 0 on the first
        /// pixel and on row 1. Filter types other than 1 to 4 leave the bytes unchanged. The stream
        /// is returned to the start of the row.
        /// </summary>
        private void Unfilter(MemoryStream data, int bytesPerPixel, int rowNumber, int rowLength, int filterType)
        {
            if (filterType != 0)
            {
                long position = data.Position;
                int index1 = 0;
                while (index1 < rowLength / bytesPerPixel)
                {
                    int index2 = 0;
                    while (index2 < bytesPerPixel)
                    {
                        byte left = 0;
                        byte up = 0;
                        byte upLeft = 0;
                        byte current = 0;
                        if (index1 != 0)
                        {
                            // Each neighbour is read by stepping back, reading one byte, then
                            // stepping forward to the same current byte.
                            data.Position -= bytesPerPixel;
                            left = (byte)data.ReadByte();
                            data.Position += bytesPerPixel - 1;
                            if (rowNumber != 1)
                            {
                                data.Position -= bytesPerPixel + rowLength + 1;
                                upLeft = (byte)data.ReadByte();
                                data.Position += bytesPerPixel + rowLength;
                            }
                        }
                        if (rowNumber != 1)
                        {
                            data.Position -= rowLength + 1;
                            up = (byte)data.ReadByte();
                            data.Position += rowLength;
                        }
                        current = (byte)data.ReadByte();
                        // Steps back so that WriteByte overwrites the byte just read and moves on
                        // to the next one.
                        data.Position -= 1L;
                        switch (filterType)
                        {
                            case 1:
                                data.WriteByte(this.FilterSub(current, left));
                                break;
                            case 2:
                                data.WriteByte(this.FilterUp(current, up));
                                break;
                            case 3:
                                data.WriteByte(this.FilterAverage(current, left, up));
                                break;
                            case 4:
                                data.WriteByte(this.FilterPaeth(current, left, up, upLeft));
                                break;
                        }
                        ++index2;
                    }
                    ++index1;
                }
                data.Position = position;
            }
        }

        private byte FilterSub(byte value, byte left)
        {
            // The byte cast wraps the sum modulo 256, as PNG arithmetic requires: 200 + 100 gives
            // 44.
            return (byte)(value + left);
        }

        private byte FilterUp(byte value, byte up)
        {
            return (byte)(value + up);
        }

        private byte FilterAverage(byte value, byte left, byte up)
        {
            // The average is worked out as an int before it is halved, so 200 and 100 give 150
            // without overflow.
            return (byte)(value + (left + up) / 2);
        }

        private byte FilterPaeth(byte value, byte left, byte up, byte upLeft)
        {
            return (byte)(value + this.PaethPredictor(left, up, upLeft));
        }

        /// <summary>
        /// Chooses whichever neighbour is closest to left + up - upLeft, with ties going to left
        /// first, then up. For left 10, up 20, upLeft 15 the estimate is 15, the distances are 5, 5
        /// and 0, and upLeft wins.
        /// </summary>
        private byte PaethPredictor(byte left, byte up, byte upLeft)
        {
            int estimate = left + up - upLeft;
            int leftDistance = Math.Abs(estimate - left);
            int upDistance = Math.Abs(estimate - up);
            int upLeftDistance = Math.Abs(estimate - upLeft);
            if (leftDistance <= upDistance && leftDistance <= upLeftDistance)
                return left;
            if (upDistance <= upLeftDistance)
                return up;
            else
                return upLeft;
        }
    }
}
